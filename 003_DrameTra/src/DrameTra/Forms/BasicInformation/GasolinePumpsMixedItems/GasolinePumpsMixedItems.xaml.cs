/*
 * A window for creating, editing or deleting one record that links a gasoline item and a tank zone
 * with a whole-number ratio, for the pump held in gasoline_pump_id. The constructor fills both
 * combo boxes from the database. The owner then sets the record id and may call FillFormRecord to
 * load values. The save handler validates the form, builds a record through GetFormRecord and
 * inserts or updates it. Save and delete both refresh the owning GasolinePumps window, close this
 * one and hand focus back to the owner. Every step catches its own exceptions, logs them and shows
 * them in a message box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace DrameTra.Forms.BasicInformation.GasolinePumpsMixedItems
{
    /// <summary>
    /// Interaction logic for GasolinePumpsMixedItems.xaml
    /// </summary>
    public partial class GasolinePumpsMixedItems : Window
    {

        //Globals for this window
        public static DataRow ItemSelection;
        /// <summary>
        /// Both static selection rows are shared by every instance of this window, so with two
        /// windows open the most recent combo change from either one wins.
        /// </summary>
        public static DataRow ZoneSelection;
        /// <summary>
        /// Zero means a new record. ApplyPermissions reads this to pick the add or the edit rules,
        /// and the save handler reads it to choose insert or update. A successful insert overwrites
        /// it with the new id.
        /// </summary>
        public long gasoline_pump_mixed_item_id = 0;
        /// <summary>
        /// Copied into pump_nozzle_item_id on every record that GetFormRecord builds.
        /// </summary>
        public long gasoline_pump_id = 0;
        /// <summary>
        /// Reused on each save. FillValidationList clears and refills it, and ValidateForm receives
        /// it directly.
        /// </summary>
        public Dictionary<string, string> validation_dictionary = new Dictionary<string, string>();
        public static string list_search_string = "";

        /// <summary>
        /// If filling either combo throws, the error is reported inside that fill method and
        /// construction carries on, so the window can open with an empty combo.
        /// </summary>
        public GasolinePumpsMixedItems()
        {
            try
            {
                this.InitializeComponent();
                this.FillItemCombo();
                this.FillZoneCombo();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Fills the item combo from a query that excludes mixed items, scoped to the session
        /// company. The helper adds a placeholder row, and SelectedIndex 0 selects it so nothing
        /// real is chosen by default.
        /// </summary>
        private void FillItemCombo()
        {
            try
            {
                // The inner catch reports query errors, and the outer finally closes the shared
                // database connection whether the query succeeded or failed.
                try
                {
                    string sql_query = POSSPRO_Models.GasolineItems.GetComboSQLNonMixed(LorroNia.Session.company.id, out var parameters);
                    using (DataSet combo_ds = LorroNia.DBConnect.GenerateComboDataset(sql_query, "name", "--- Select Gasoline Item ---", true, "id", parameters))
                    {
                        item_cmb.ItemsSource = combo_ds.Tables[0].DefaultView;
                        // Resolves to the column name "name", so each entry displays its name
                        // column.
                        item_cmb.DisplayMemberPath = combo_ds.Tables[0].Columns["name"].ToString();
                        item_cmb.SelectedIndex = 0;
                    }
                }
                catch (Exception ex)
                {
                    LorroNia.Log.LogError(ex);
                    POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                }
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Fills the tank combo in the same way as the item combo, limited to zones of the
        /// warehouse set as the gasoline warehouse in session settings.
        /// </summary>
        private void FillZoneCombo()
        {
            try
            {
                try
                {
                    // Convert.ToInt64 throws if the warehouse setting is not numeric. The catch
                    // below reports that and leaves the combo unfilled.
                    string sql_query = POSSPRO_Models.Zones.GetComboSQL(LorroNia.Session.company.id, Convert.ToInt64(LorroNia.Session.settings.gasoline_warehouse_id));
                    using (DataSet combo_ds = LorroNia.DBConnect.GenerateComboDataset(sql_query, "name", "--- Select Tank ---", true, "id"))
                    {
                        zone_cmb.ItemsSource = combo_ds.Tables[0].DefaultView;
                        zone_cmb.DisplayMemberPath = combo_ds.Tables[0].Columns["name"].ToString();
                        zone_cmb.SelectedIndex = 0;
                    }
                }
                catch (Exception ex)
                {
                    LorroNia.Log.LogError(ex);
                    POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                }
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads an existing record into the controls. It must run after the constructor has filled
        /// the combos, otherwise there is no entry for SelectedValue to match.
        /// </summary>
        public void FillFormRecord(POSSPRO_Models.GasolinePumpMixedItem gasolinePumpMixedItem)
        {
            try
            {
                // Each id is narrowed to Int32 and passed as text. An id above 2147483647 makes
                // Convert.ToInt32 throw OverflowException, which is reported, and the later fields
                // are then not filled.
                this.item_cmb.SelectedValue = Convert.ToInt32(gasolinePumpMixedItem.item_id).ToString();
                this.zone_cmb.SelectedValue = Convert.ToInt32(gasolinePumpMixedItem.zone_id).ToString();
                this.ratio_txt.Text = gasolinePumpMixedItem.ratio.ToString();
                // Runs after the values are set so the buttons reflect
                // gasoline_pump_mixed_item_id, which the caller must set before calling this
                // method.
                this.ApplyPermissions();
                this.item_cmb.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Builds the record to save. It starts from whatever LoadRecordById returns for the
        /// current id, then overwrites every field the form controls. Unlike the other handlers it
        /// rethrows after reporting, so the save handler stops before writing anything.
        /// </summary>
        public POSSPRO_Models.GasolinePumpMixedItem GetFormRecord()
        {
            try
            {
                POSSPRO_Models.GasolinePumpMixedItem gasolinePumpMixedItem = POSSPRO_Models.GasolinePumpMixedItems.LoadRecordById(gasoline_pump_mixed_item_id);
                // Empty text or a non-integer such as "1.5" throws FormatException. The catch then
                // reports the error and rethrows it to the caller.
                gasolinePumpMixedItem.ratio = Convert.ToInt64(ratio_txt.Text);
                // The item id is read from the row's item_id column, but the zone id below comes
                // from its Id column.
                DataRow itemSelection = ((DataRowView)item_cmb.SelectedItem).Row;
                gasolinePumpMixedItem.item_id = Convert.ToInt64(itemSelection["item_id"]);
                DataRow zoneSelection = ((DataRowView)zone_cmb.SelectedItem).Row;
                gasolinePumpMixedItem.zone_id = Convert.ToInt64(zoneSelection["Id"]);
                // The record is tied to the session's POS id and to the pump id set on this
                // window, not to anything the user chooses.
                gasolinePumpMixedItem.pos_warehouse_id = LorroNia.Session.settings.pos_id;
                gasolinePumpMixedItem.pump_nozzle_item_id = gasoline_pump_id;
                return gasolinePumpMixedItem;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                throw;
            }
        }

        /// <summary>
        /// Enables the save and delete buttons from the user's add, edit and delete rights on the
        /// gasoline_pumps_nozzles module. For a new record delete is always disabled and save
        /// follows add. For an existing record save follows edit and delete follows delete. For
        /// example, a user with add but without edit, opening record 7, gets save disabled and
        /// delete set by the delete right.
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                //Apply Permissions
                List<POSSPRO_Models.UserPermission> userPermissions = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction("gasoline_pumps_nozzles", 0);
                bool add = SolleRia.permissions.SearchForPermission(userPermissions, "gasoline_pumps_nozzles", "add");
                bool edit = SolleRia.permissions.SearchForPermission(userPermissions, "gasoline_pumps_nozzles", "edit");
                bool delete = SolleRia.permissions.SearchForPermission(userPermissions, "gasoline_pumps_nozzles", "delete");

                if (this.gasoline_pump_mixed_item_id == 0)
                {
                    this.items_delete.IsEnabled = false;
                    if (add == false)
                    {
                        this.items_save.IsEnabled = false;
                    }
                    else
                    {
                        this.items_save.IsEnabled = true;
                    }
                }
                else
                {
                    if (delete == false)
                    {
                        this.items_delete.IsEnabled = false;
                    }
                    else
                    {
                        this.items_delete.IsEnabled = true;
                    }
                    if (edit == false)
                    {
                        this.items_save.IsEnabled = false;
                    }
                    else
                    {
                        this.items_save.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Collects the raw form values under item_id, zone_id and ratio for validation. Both combo
        /// ids are read from the Id column, and the ratio is passed as unparsed text. It returns
        /// the same instance as validation_dictionary.
        /// </summary>
        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                DataRow itemSelection = ((DataRowView)item_cmb.SelectedItem).Row;
                string itemID = itemSelection["Id"].ToString();
                DataRow zoneSelection = ((DataRowView)zone_cmb.SelectedItem).Row;
                string zoneID = zoneSelection["Id"].ToString();

                // Clearing is required because Dictionary.Add throws ArgumentException on a
                // duplicate key, and the keys already exist from any earlier save attempt.
                this.validation_dictionary.Clear();
                this.validation_dictionary.Add("item_id", itemID);
                this.validation_dictionary.Add("zone_id", zoneID);
                this.validation_dictionary.Add("ratio", ratio_txt.Text);
                return this.validation_dictionary;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Removes any error highlighting from the three inputs.
        /// </summary>
        private void ClearStyles()
        {
            try
            {
                EVBEVEL.UIComboBoxHelper.RemoveComboStyle(item_cmb);
                EVBEVEL.UIComboBoxHelper.RemoveComboStyle(zone_cmb);
                EVBEVEL.UITextBoxHelper.RemoveTextBoxStyle(ratio_txt);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Clears old highlights first, so a field corrected since the last attempt loses its mark.
        /// It then highlights only the controls whose error keys match "item", "zone" or
        /// "description". The ratio box is the control tied to "description", and any other key
        /// changes no style.
        /// </summary>
        private void ApplyValidationStyle(List<KeyValuePair<string, string>> validation_list)
        {
            try
            {
                this.ClearStyles();
                //Set up the style
                foreach (KeyValuePair<string, string> record in validation_list)
                {
                    if (record.Key.ToString() == "item")
                    {
                        EVBEVEL.UIComboBoxHelper.ChangeComboStyle(this.item_cmb);
                    }
                    if (record.Key.ToString() == "zone")
                    {
                        EVBEVEL.UIComboBoxHelper.ChangeComboStyle(this.zone_cmb);
                    }
                    if (record.Key.ToString() == "description")
                    {
                        EVBEVEL.UITextBoxHelper.ChangeTextBoxStyle(this.ratio_txt);
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Close raises Window_Closing, which already restores the owner. The block after it
        /// repeats that step.
        /// </summary>
        private void items_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Confirms, validates, then inserts or updates, refreshes the owner and closes. The button
        /// is disabled while this runs and re-enabled on every path that leaves the window open,
        /// including No, validation errors and exceptions.
        /// </summary>
        private void items_save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A disabled button stops a second click from starting another save while this one
                // is in progress.
                if (this.items_save.IsEnabled == true)
                {
                    this.items_save.IsEnabled = false;
                    string result = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Save?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (result == "No")
                    {
                        this.items_save.IsEnabled = true;
                        return;
                    }
                    // The return value is not used. The call fills validation_dictionary, which
                    // the next line passes to ValidateForm.
                    this.FillValidationList();
                    //Create Validation List
                    List<KeyValuePair<string, string>> validation_list = SolleRia.GasolinePumpsMixedItems.ValidateForm(this.validation_dictionary);
                    this.ApplyValidationStyle(validation_list);
                    // An empty list means every field passed validation.
                    if (validation_list.Count == 0)
                    {
                        if (this.gasoline_pump_mixed_item_id == 0)
                        {
                            // GetFormRecord can throw, for example on a bad ratio. The catch then
                            // reports it, and nothing is inserted.
                            Dictionary<string, Int64> inserted_id = POSSPRO_Models.GasolinePumpMixedItems.InsertRecord(this.GetFormRecord());
                            if (inserted_id["number_of_affected_rows"] <= 0)
                            {
                                POSSPRO_Notifications.Message.Notify("Insert Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                            }
                            // The new id is stored even when the affected-row count signals a
                            // failure, and the window then closes as if the save worked.
                            this.gasoline_pump_mixed_item_id = inserted_id["inserted_id"];
                        }
                        else
                        {
                            Dictionary<string, Int64> save_result = POSSPRO_Models.GasolinePumpMixedItems.UpdateRecord(this.gasoline_pump_mixed_item_id, this.GetFormRecord());
                            if (save_result["number_of_affected_rows"] <= 0)
                            {
                                POSSPRO_Notifications.Message.Notify("Edit Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                            }
                        }
                        ((BasicInformation.GasolinePumps.GasolinePumps)this.Owner).ShowHideDataGrid();
                        this.ApplyPermissions();
                        this.Close();
                        if (this.Owner != null)
                        {
                            this.Owner.IsEnabled = true;
                            this.Owner.Focusable = true;
                            this.Owner.Show();
                            this.Owner.Focus();
                        }
                    }
                    else if (validation_list.Count > 0)
                    {
                        // Joins each error text followed by a newline. For example, errors "Select
                        // item" and "Enter ratio" produce "Select item\nEnter ratio\n" in one
                        // toast.
                        string error_message_output = "";
                        foreach (KeyValuePair<string, string> error_message in validation_list)
                        {
                            error_message_output = error_message_output + error_message.Value.ToString() + Environment.NewLine;
                        }
                        POSSPRO_Notifications.Message.Notify(error_message_output, "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    }
                    this.items_save.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                this.items_save.IsEnabled = true;
            }
        }

        /// <summary>
        /// Deletes the record with the current id after confirmation. It reports success when at
        /// least one row was affected and failure otherwise. In both cases it refreshes the owner's
        /// grid and closes.
        /// </summary>
        private void items_delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.items_delete.IsEnabled == true)
                {
                    this.items_delete.IsEnabled = false;
                    string result = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Delete?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (result == "No")
                    {
                        this.items_delete.IsEnabled = true;
                        return;
                    }

                    // For a new record the delete button is disabled by ApplyPermissions, so this
                    // is normally reached only with a saved id.
                    Dictionary<string, Int64> result_of_delete = POSSPRO_Models.GasolinePumpMixedItems.DeleteRecord(this.gasoline_pump_mixed_item_id);
                    if (result_of_delete["number_of_affected_rows"] > 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Record Deleted!", "Success", POSSPRO_Notifications.ToastNotificationType.Success);
                    }
                    else
                    {
                        POSSPRO_Notifications.Message.Notify("Delete Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    }
                    ((BasicInformation.GasolinePumps.GasolinePumps)this.Owner).ShowHideDataGrid();
                    this.Close();
                    if (this.Owner != null)
                    {
                        this.Owner.IsEnabled = true;
                        this.Owner.Focusable = true;
                        this.Owner.Show();
                        this.Owner.Focus();
                    }
                    this.items_delete.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                this.items_delete.IsEnabled = true;
            }
        }

        /// <summary>
        /// Applying permissions again at load covers windows opened without FillFormRecord, where
        /// the id is still 0 and the add rules apply.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ApplyPermissions();
                this.item_cmb.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Runs on every close, including the title-bar button, so the owner is always re-enabled
        /// and shown again.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// SelectedItem is null when the combo has no selection, for example while its source is
        /// being replaced. In that case the stored row is left unchanged.
        /// </summary>
        private void item_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (((DataRowView)this.item_cmb.SelectedItem) != null)
                {
                    ItemSelection = ((DataRowView)this.item_cmb.SelectedItem).Row;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Same as the item handler, for the tank combo's static selection row.
        /// </summary>
        private void zone_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (((DataRowView)this.zone_cmb.SelectedItem) != null)
                {
                    ZoneSelection = ((DataRowView)this.zone_cmb.SelectedItem).Row;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }
    }
}
