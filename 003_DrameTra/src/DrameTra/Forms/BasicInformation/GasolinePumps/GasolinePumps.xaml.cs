/*
 * Provides a WPF window for creating, editing and deleting one gasoline pump or nozzle record,
 * which ties a gasoline item, a tank zone and a description to the current point of sale. The
 * public gasoline_pump_id field selects the mode: 0 means a new record, and any other value means
 * the stored pump with that id. The constructor fills both combos and hides the mixture grid, and
 * Window_Loaded copies the owner list's search string and sets the buttons from user permissions.
 * Save validates the fields, rejects a repeated item and description pair, then inserts or
 * updates, refreshes the owning GasolinePumpsList and closes. When the item is mixed, the window
 * stays open and shows the pump's mixture rows, which open in a GasolinePumpsMixedItems child
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using POSSPRO_Models;
using static SolleRia.GasolinePumps;
using static LorroNia.DBConnect;
using static LorroNia.Log;
using static LorroNia.Session;
using static POSSPRO_Models.GasolineItems;
using static POSSPRO_Models.GasolinePumps;
using static POSSPRO_Models.GasolinePumpMixedItems;
using static POSSPRO_Models.UserPermissions;
using static POSSPRO_Notifications.Message;
using static EVBEVEL.UIComboBoxHelper;
using static EVBEVEL.UIFormsHelper;
using static EVBEVEL.UITextBoxHelper;

namespace DrameTra.Forms.BasicInformation.GasolinePumps
{
    public partial class GasolinePumps : Window
    {
        /// <summary>
        /// Static, so every instance of this window shares it. Window_Loaded copies it from
        /// GasolinePumpsList, and it is passed back to the owner's FillDataGrid after a save or
        /// delete so the list reloads with the same filter.
        /// </summary>
        public static string list_search_string = "";
        /// <summary>
        /// 0 means the pump has not been saved yet. ApplyPermissions, ShowHideDataGrid,
        /// GetFormRecord, the duplicate check and the delete all branch on or use this value. After
        /// a successful insert it takes the new id, so a second Save on the same window updates the
        /// record instead of inserting again.
        /// </summary>
        public long gasoline_pump_id = 0;

        /// <summary>
        /// Each holds the DataRow behind the current combo selection, and the selection-changed
        /// handlers refresh it. Being static, it is shared by every open instance of this window.
        /// </summary>
        public static DataRow ItemSelection;
        public static DataRow ZoneSelection;

        /// <summary>
        /// Rebuilt on every save attempt by FillValidationList, with the keys item_id, zone_id and
        /// description, and then handed to ValidateForm.
        /// </summary>
        public Dictionary<string, string> validation_dictionary = new Dictionary<string, string>();

        public GasolinePumps()
        {
            try
            {
                InitializeComponent();

                // Both combos are filled before ShowHideDataGrid runs. gasoline_pump_id is still 0
                // at this point, so the mixture grid always starts hidden for a newly constructed
                // window.
                FillItemCombo();
                FillZoneCombo();
                ShowHideDataGrid();
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        public void ShowHideDataGrid()
        {
            try
            {
                // Only a stored pump can own mixture rows. The check uses the item saved on the
                // pump record, not the combo's current selection, so picking another item in the
                // combo does not change the grid until Save writes it.
                if (gasoline_pump_id != 0)
                {
                    GasolinePump pump = POSSPRO_Models.GasolinePumps.LoadRecordById(gasoline_pump_id);
                    // The pump keeps the item's item_id, not the gasoline item's own key. For
                    // example, if pump.item_id is 42, this finds the gasoline item whose item_id
                    // field equals "42" and returns that row's id, which is then used to load the
                    // full record.
                    long item_id = POSSPRO_Models.GasolineItems.GetIdByFieldValue(LorroNia.Session.company.id, "item_id", pump.item_id.ToString());
                    GasolineItem item = POSSPRO_Models.GasolineItems.LoadRecordById(item_id);
                    // isMixed is compared as the string "1". Any other value, including null, is
                    // treated as not mixed.
                    if (item.isMixed == "1")
                    {
                        // Mixture rows are filtered by the current point of sale and this pump's
                        // id. The connection is closed right after the data is read, and the
                        // headers are set only after ItemsSource is assigned, because the columns
                        // exist only once they have been generated.
                        DataGrid.ItemsSource = GenerateDataGridSource(POSSPRO_Models.GasolinePumpMixedItems.GetDataGridSQL(settings.pos_id, "", pump.id), true, false, "");
                        CloseDBConnection();
                        SetDataGridHeaders(DataGrid);
                        DataGrid.Visibility = Visibility.Visible;
                        mixture_lbl.Visibility = Visibility.Visible;
                        mixture_add_btn.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        DataGrid.Visibility = Visibility.Hidden;
                        mixture_lbl.Visibility = Visibility.Hidden;
                        mixture_add_btn.Visibility = Visibility.Hidden;
                        // Clearing the source means no rows from an earlier mixed item stay behind
                        // in a hidden grid.
                        DataGrid.ItemsSource = null;
                    }
                }
                else
                {
                    DataGrid.Visibility = Visibility.Hidden;
                    mixture_lbl.Visibility = Visibility.Hidden;
                    mixture_add_btn.Visibility = Visibility.Hidden;
                    // A new pump has no id for mixture rows to refer to, so the grid and its add
                    // button stay hidden until the first save.
                    DataGrid.ItemsSource = null;
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                // Column index 1 is treated as the record id column: it is renamed, made read-only
                // and collapsed. EditSelectedRecord still reads the id from the row data, so
                // hiding the column does not affect editing. If the grid has fewer than two
                // columns, the index throws and the catch block reports the error.
                dg.Columns[1].Header = "id";
                dg.Columns[1].IsReadOnly = true;
                dg.Columns[1].Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void GetListSearchString()
        {
            try
            {
                // This reads a static on the list form, so it returns whatever that form last
                // stored.
                list_search_string = GasolinePumpsList.items_list_search_string;
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void FillItemCombo()
        {
            try
            {
                // The SQL comes with its parameter set through the out argument.
                // GenerateComboDataset is given a placeholder caption and "id" as the value
                // column, and index 0 then selects that placeholder, so a new form starts with no
                // real item chosen.
                string sql = POSSPRO_Models.GasolineItems.GetComboSQL(LorroNia.Session.company.id, out var parameters);

                using (DataSet ds = GenerateComboDataset(sql, "name", "--- Select Gasoline Item ---", true, "id", parameters))
                {
                    item_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    this.item_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    this.item_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
            finally
            {
                // This runs on success and on failure, so the connection opened by
                // GenerateComboDataset is always closed.
                CloseDBConnection();
            }
        }

        private void FillZoneCombo()
        {
            try
            {
                // Tanks are limited to the current company and to the gasoline warehouse id held
                // in settings, which is converted to long first.
                string sql = POSSPRO_Models.Zones.GetComboSQL(LorroNia.Session.company.id, Convert.ToInt64(settings.gasoline_warehouse_id));

                using (DataSet ds = GenerateComboDataset(sql, "name", "--- Select Tank ---", true, "id"))
                {
                    zone_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    this.zone_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    this.zone_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
            finally
            {
                CloseDBConnection();
            }
        }

        public void FillFormRecord(GasolinePump pump)
        {
            try
            {
                // Each id is converted through Int32 and then to a string, so for example 7L
                // becomes "7" and can match the combo's value as text. An id beyond the Int32
                // range throws an OverflowException, which the catch block reports.
                this.item_cmb.SelectedValue = Convert.ToInt32(pump.item_id).ToString();

                this.zone_cmb.SelectedValue = Convert.ToInt32(pump.zone_id).ToString();

                this.description_txt.Text = pump.description;

                // ApplyPermissions reads gasoline_pump_id. That field should therefore be set
                // before this call, or the buttons will be configured for a new record.
                ApplyPermissions();

                this.description_txt.Focus();
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        public GasolinePump GetFormRecord()
        {
            try
            {
                // The result starts from the stored record, so any column not shown on the form
                // keeps its saved value, and only the description, item, zone and point of sale
                // are overwritten.
                GasolinePump result = POSSPRO_Models.GasolinePumps.LoadRecordById(gasoline_pump_id);

                result.description = this.description_txt.Text;

                DataRow row = ((DataRowView)(item_cmb.SelectedItem)).Row;
                // The item combo row is read through its item_id column, which is the value the
                // pump stores. The zone row below is read through its Id column.
                result.item_id = Convert.ToInt64(row["item_id"]);

                DataRow rows = ((DataRowView)(zone_cmb.SelectedItem)).Row;
                result.zone_id = Convert.ToInt64(rows["Id"]);

                // The point of sale always comes from the current settings, never from the stored
                // record.
                result.pos_warehouse_id = settings.pos_id;

                return result;
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                // After the error is reported, the caller still receives a GasolinePump object,
                // and items_save_Click goes on with it.
                return new GasolinePump();
            }
        }

        private void ApplyPermissions()
        {
            try
            {
                // Loads the current user's permissions for the gasoline_pumps_nozzles action. The
                // three flags below are taken from that single list.
                List<POSSPRO_Models.UserPermission> permissions = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction("gasoline_pumps_nozzles", 0);

                bool add_permission = SolleRia.permissions.SearchForPermission(permissions, "gasoline_pumps_nozzles", "add");
                bool edit_permission = SolleRia.permissions.SearchForPermission(permissions, "gasoline_pumps_nozzles", "edit");
                bool delete_permission = SolleRia.permissions.SearchForPermission(permissions, "gasoline_pumps_nozzles", "delete");

                // For a new record, delete is always off and save depends on the add right. For a
                // stored record, delete depends on the delete right and save depends on the edit
                // right. For example, with id 0 and no add right, both buttons end up disabled.
                if (gasoline_pump_id == 0)
                {
                    items_delete.IsEnabled = false;

                    if (!add_permission)
                    {
                        items_save.IsEnabled = false;
                    }
                    else
                    {
                        items_save.IsEnabled = true;
                    }
                }
                else
                {
                    if (!delete_permission)
                    {
                        items_delete.IsEnabled = false;
                    }
                    else
                    {
                        items_delete.IsEnabled = true;
                    }

                    if (!edit_permission)
                    {
                        items_save.IsEnabled = false;
                    }
                    else
                    {
                        items_save.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                // The Id column of whichever row is selected is read, including the placeholder
                // row. ValidateForm decides whether that value is acceptable.
                DataRow item = ((DataRowView)item_cmb.SelectedItem).Row;
                string item_value = item["Id"].ToString();

                DataRow zone = ((DataRowView)zone_cmb.SelectedItem).Row;
                string zone_value = zone["Id"].ToString();

                // Clearing first is needed because Dictionary.Add throws on a duplicate key, and
                // this method runs on every Save click.
                validation_dictionary.Clear();
                validation_dictionary.Add("item_id", item_value);
                validation_dictionary.Add("zone_id", zone_value);
                validation_dictionary.Add("description", description_txt.Text);

                return validation_dictionary;
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, string>();
            }
        }

        private void ClearStyles()
        {
            try
            {
                RemoveComboStyle(item_cmb);
                RemoveComboStyle(zone_cmb);
                RemoveTextBoxStyle(description_txt);
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void ApplyValidationStyle(List<KeyValuePair<string, string>> validation_list)
        {
            try
            {
                // Highlights from the previous attempt are removed first, so only the fields that
                // fail now stay marked.
                ClearStyles();

                foreach (KeyValuePair<string, string> pair in validation_list)
                {
                    // Only the keys "item", "zone" and "description" returned by ValidateForm mark
                    // a control. Any other key marks nothing, although its message still appears
                    // in the save warning.
                    if (pair.Key.ToString() == "item")
                    {
                        ChangeComboStyle(item_cmb);
                    }

                    if (pair.Key.ToString() == "zone")
                    {
                        ChangeComboStyle(zone_cmb);
                    }

                    if (pair.Key.ToString() == "description")
                    {
                        ChangeTextBoxStyle(description_txt);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void items_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The owner is restored after Close here and again in Window_Closing, so these
                // steps run twice on this path.
                this.Close();

                if (Owner != null)
                {
                    Owner.IsEnabled = true;
                    Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void items_save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is disabled while the confirmation dialog and the database calls run,
                // which blocks a second click from starting another save. Every exit path below
                // turns it back on, including the catch block.
                if (items_save.IsEnabled == true)
                {
                    items_save.IsEnabled = false;

                    // Show returns the caption of the chosen button, and only "No" cancels.
                    string val = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Save?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);

                    if (val == "No")
                    {
                        items_save.IsEnabled = true;
                        return;
                    }

                    // The return value is not used, because ValidateForm reads the
                    // validation_dictionary field directly.
                    FillValidationList();

                    List<KeyValuePair<string, string>> validate_list = SolleRia.GasolinePumps.ValidateForm(validation_dictionary);

                    ApplyValidationStyle(validate_list);

                    if (validate_list.Count == 0)
                    {
                        GasolinePump pump = GetFormRecord();

                        if (gasoline_pump_id == 0)
                        {
                            // This blocks the same item from appearing twice under one description
                            // at this point of sale. For a new record the last argument is 0,
                            // while the edit branch passes the pump's own id.
                            long records = POSSPRO_Models.GasolinePumps.CountItemsForPump(LorroNia.Session.settings.pos_id, pump.item_id, pump.description, 0);
                            if (records != 0)
                            {
                                string message;
                                message = "Pump / Nozzle Desciption and Item Selection already found" + Environment.NewLine + "Same Item cannot exist under the same Pump / Nozzle Description" + Environment.NewLine + "Please Consider Detailing the Nozzles and Items sold Per Nozzle";
                                POSSPRO_Notifications.Message.Notify(message, "Save Not Allowed", POSSPRO_Notifications.ToastNotificationType.Error);
                                items_save.IsEnabled = true;
                                return;
                            }

                            // The result carries number_of_affected_rows and inserted_id. A failed
                            // insert shows a toast, but the code still goes on, and
                            // gasoline_pump_id still takes inserted_id.
                            Dictionary<string, long> result = POSSPRO_Models.GasolinePumps.InsertRecord(pump);

                            if (result["number_of_affected_rows"] <= 0)
                            {
                                POSSPRO_Notifications.Message.Notify("Insert Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                            }

                            gasoline_pump_id = result["inserted_id"];
                        }
                        else
                        {
                            // The same duplicate rule applies when editing, with this pump's id as
                            // the last argument.
                            long records = POSSPRO_Models.GasolinePumps.CountItemsForPump(LorroNia.Session.settings.pos_id, pump.item_id, pump.description, gasoline_pump_id);
                            if (records != 0)
                            {
                                string message;
                                message = "Pump / Nozzle Desciption and Item Selection already found" + Environment.NewLine + "Same Item cannot exist under the same Pump / Nozzle Description" + Environment.NewLine + "Please Consider Detailing the Nozzles and Items sold Per Nozzle";
                                POSSPRO_Notifications.Message.Notify(message, "Save Not Allowed", POSSPRO_Notifications.ToastNotificationType.Error);
                                items_save.IsEnabled = true;
                                return;
                            }

                            // A failed update shows a toast, and the code still goes on to refresh
                            // the owner's list.
                            Dictionary<string, long> result = POSSPRO_Models.GasolinePumps.UpdateRecord(gasoline_pump_id, pump);

                            if (result["number_of_affected_rows"] <= 0)
                            {
                                POSSPRO_Notifications.Message.Notify("Edit Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                            }
                        }

                        ((GasolinePumpsList)Owner).FillDataGrid(list_search_string);

                        // After an insert gasoline_pump_id is no longer 0, so this call switches
                        // the buttons to edit mode. ShowHideDataGrid can then show the mixture
                        // grid, because it now has a stored pump.
                        ApplyPermissions();

                        ShowHideDataGrid();

                        // The item is looked up the same way as in ShowHideDataGrid. A non-mixed
                        // pump closes the window. A mixed pump keeps it open, so mixture rows can
                        // be added against the id that now exists.
                        long item_id = POSSPRO_Models.GasolineItems.GetIdByFieldValue(LorroNia.Session.company.id, "item_id", pump.item_id.ToString());
                        GasolineItem item = POSSPRO_Models.GasolineItems.LoadRecordById(item_id);
                        if (item.isMixed != "1")
                        {
                            this.Close();

                            if (Owner != null)
                            {
                                Owner.IsEnabled = true;
                                Owner.Focusable = true;
                                Owner.Show();
                                Owner.Focus();
                            }
                        }
                    }
                    else if (validate_list.Count > 0)
                    {
                        // Each validation message goes on its own line in a single warning toast.
                        string message = "";

                        foreach (KeyValuePair<string, string> pair in validate_list)
                        {
                            message += pair.Value.ToString() + Environment.NewLine;
                        }

                        POSSPRO_Notifications.Message.Notify(message, "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    }

                    items_save.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                items_save.IsEnabled = true;
            }
        }

        private void items_delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This uses the same re-entry guard as Save. The button is only enabled for a
                // stored pump when the user has the delete right.
                if (items_delete.IsEnabled == true)
                {
                    items_delete.IsEnabled = false;

                    string val = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Delete?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);

                    if (val == "No")
                    {
                        items_delete.IsEnabled = true;
                        return;
                    }

                    // The owner's list is refreshed and this window is closed whether or not the
                    // delete affected any row.
                    Dictionary<string, long> result = POSSPRO_Models.GasolinePumps.DeleteRecord(gasoline_pump_id);

                    if (result["number_of_affected_rows"] > 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Record Deleted!", "Success", POSSPRO_Notifications.ToastNotificationType.Information);
                    }
                    else
                    {
                        POSSPRO_Notifications.Message.Notify("Delete Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    }

                    ((GasolinePumpsList)Owner).FillDataGrid(list_search_string);

                    this.Close();

                    if (Owner != null)
                    {
                        Owner.IsEnabled = true;
                        Owner.Focusable = true;
                        Owner.Show();
                        Owner.Focus();
                    }

                    // This runs after Close and only restores the button's state on the closed
                    // window.
                    items_delete.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                items_delete.IsEnabled = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded runs after the constructor, so the search string is copied and the
                // permissions are set once the window is shown.
                GetListSearchString();

                ApplyPermissions();

                this.description_txt.Focus();
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Closing fires on every way the window closes, including the title bar, so the
                // owner is always enabled, shown and focused again.
                if (Owner != null)
                {
                    Owner.IsEnabled = true;
                    Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void item_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (item_cmb.SelectedItem != null)
                {
                    // The handler can fire while the source is empty or being replaced, so the row
                    // is cached only when a selection exists. ShowHideDataGrid still runs in both
                    // cases.
                    ItemSelection = ((DataRowView)item_cmb.SelectedItem).Row;
                }

                ShowHideDataGrid();
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void zone_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (zone_cmb.SelectedItem != null)
                {
                    // The zone has no effect on the mixture grid, so here only the selected row is
                    // cached.
                    ZoneSelection = ((DataRowView)zone_cmb.SelectedItem).Row;
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                EditSelectedRecord();
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void edit_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSelectedRecord();
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void mixture_add_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The child form gets this pump's id before ShowDialog, which keeps this window
                // blocked until the child closes.
                GasolinePumpsMixedItems.GasolinePumpsMixedItems px = new GasolinePumpsMixedItems.GasolinePumpsMixedItems();
                px.Owner = this;
                px.gasoline_pump_id = gasoline_pump_id;
                px.ShowDialog();
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        #region Methods

        private void EditSelectedRecord()
        {
            try
            {
                // A double click on an empty area or an edit with no row selected does nothing.
                if (DataGrid.SelectedItem == null)
                {
                    return;
                }

                // Only the first selected row is used. Its hidden "id" field is the mixed item's
                // key, and it is converted to long before loading.
                DataRowView row = (DataRowView)DataGrid.SelectedItems[0];

                string row_id = row["id"].ToString();

                GasolinePumpMixedItem mix = POSSPRO_Models.GasolinePumpMixedItems.LoadRecordById(Convert.ToInt64(row_id));

                // The form is opened by its type name and typed as dynamic, so the members below
                // are bound at run time. A misspelt member throws at run time, and the catch block
                // reports it.
                dynamic form = OpenForm("DrameTra.Forms.BasicInformation.GasolinePumpsMixedItems.GasolinePumpsMixedItems", this, false, false);
                form.gasoline_pump_mixed_item_id = mix.id;
                // Both ids are set before FillFormRecord, so the child form knows which pump and
                // which mixed item it is editing.
                form.gasoline_pump_id = gasoline_pump_id;
                form.FillFormRecord(mix);
            }
            catch (Exception ex)
            {
                LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        #endregion

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Only text columns holding double values are reformatted, using the current culture's
            // N2 format. For example, 3.14159 shows as 3.14 and 1234.5 shows as 1,234.50 in an
            // English culture.
            if (e.Column is DataGridTextColumn column && e.PropertyType == typeof(double))
                column.Binding = new Binding(e.PropertyName) { StringFormat = "N2" };
        }
    }
}
