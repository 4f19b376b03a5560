/*
 * Drives a WPF editor window for one snack item category, whose description and on-screen order
 * are edited here and whose items and add-ons are listed in two grids. The category's id lives in
 * record_id: zero means nothing is saved yet, so only adding is allowed and the add-item and
 * add-on buttons stay off. Once a save returns a new id, those buttons open the child editors,
 * which receive this id as their category id. Saving an existing record, or deleting one,
 * refreshes the owning list window with its own search filter and closes this window. The grids
 * are filled by building SQL from a search string and record_id.
 */
using System;
using System.Windows;
using DrameTra.Forms.BasicInformation.SnackItemCategoriesAddOns;
using DrameTra.Forms.BasicInformation.SnackItemCategoriesItems;
using DrameTra.Forms.BasicInformation.SnackItemCategoriesList;
using LorroNia;
using EVBEVEL;
using POSSPRO_Models;
using SolleRia;
using POSSPRO_Notifications;
using System.Data;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using System.Reflection;

namespace DrameTra.Forms.BasicInformation.SnackItemCategories
{
    public partial class SnackItemCategories
    {
        /// <summary>
        /// Static, so one value is shared by every open instance; it holds the list window's
        /// filter, copied in on load, and is used to refresh that window on save, delete and close.
        /// </summary>
        public static string list_search_string = "";
        /// <summary>
        /// Static like the others; the key-up handler stores the items search text here on every
        /// keystroke.
        /// </summary>
        public static string items_list_search_string = "";
        public static string addons_list_search_string = "";

        /// <summary>
        /// Id of the category being edited; zero means add mode, and ApplyPermissions and
        /// EnableAddItems gate the buttons on it.
        /// </summary>
        public long record_id = 0;
        public long category_id = 0;

        /// <summary>
        /// The static search strings are reset here, so a newly opened editor does not inherit
        /// filters typed into an earlier instance.
        /// </summary>
        public SnackItemCategories()
        {
            try
            {
                InitializeComponent();
                list_search_string = string.Empty;
                items_list_search_string = string.Empty;
                addons_list_search_string = string.Empty;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// record_id must be set before the grids are filled, because both grid queries are built
        /// from it; both grids start unfiltered.
        /// </summary>
        public void SetRecordId(long recordId)
        {
            try
            {
                this.record_id = recordId;
                FillItemsDataGrid("");
                FillAddOnsDataGrid("");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Columns are addressed by position, so this assumes the items query yields at least eight
        /// columns; column 0 is left as generated and column 1, the ID, is hidden but still read by
        /// EditSelectedItemRecord. If fewer columns come back, the index throws, the catch logs it,
        /// and headers already set stay set.
        /// </summary>
        private void SetItemsDataGridHeaders(DataGrid dg)
        {
            try
            {
                dg.Columns[1].Header = "ID";
                dg.Columns[1].IsReadOnly = true;
                dg.Columns[1].Visibility = Visibility.Collapsed;
                dg.Columns[2].Header = "Item Description";
                dg.Columns[2].IsReadOnly = true;
                dg.Columns[2].Width = 250;
                dg.Columns[3].Header = "Prints On";
                dg.Columns[3].IsReadOnly = true;
                dg.Columns[4].Header = "Customizable";
                dg.Columns[4].IsReadOnly = true;
                dg.Columns[5].Header = "Auto-Open Customization Screen";
                dg.Columns[5].IsReadOnly = true;
                dg.Columns[6].Header = "Major Selections";
                dg.Columns[6].IsReadOnly = true;
                dg.Columns[7].Header = "Default Ingredients";
                dg.Columns[7].IsReadOnly = true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Same positional scheme as the items grid, but only columns 1 to 3 are set, so the
        /// add-ons query needs at least four columns.
        /// </summary>
        private void SetAddOnsDataGridHeaders(DataGrid dg)
        {
            try
            {
                dg.Columns[1].Header = "ID";
                dg.Columns[1].IsReadOnly = true;
                dg.Columns[1].Visibility = Visibility.Collapsed;
                dg.Columns[2].Header = "Item Description";
                dg.Columns[2].IsReadOnly = true;
                dg.Columns[2].Width = 500;
                dg.Columns[3].Header = "Selling Price";
                dg.Columns[3].IsReadOnly = true;
                dg.Columns[3].Width = 150;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Headers are applied after ItemsSource is assigned because the columns they index are
        /// generated from the new source. The label shows the row count after the query, e.g. 12
        /// rows gives "Items List - 12 Record(s)".
        /// </summary>
        public void FillItemsDataGrid(string searchString)
        {
            try
            {
                // The connection is closed right after the source is built, so every refill opens
                // and closes its own connection.
                Items_DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.SnackItemCategoriesItems.GetDataGridSQL(searchString, this.record_id));
                DBConnect.CloseDBConnection();
                SetItemsDataGridHeaders(Items_DataGrid);
                items_lbl.Content = "Items List - " + Items_DataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        public void FillAddOnsDataGrid(string searchString)
        {
            try
            {
                AddOns_DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.SnackItemCategoriesAddOns.GetDataGridSQL(searchString, this.record_id));
                DBConnect.CloseDBConnection();
                SetAddOnsDataGridHeaders(AddOns_DataGrid);
                addOns_lbl.Content = "AddOns List - " + AddOns_DataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Does nothing when no row is selected; with several rows selected only the first is
        /// opened.
        /// </summary>
        private void EditSelectedItemRecord()
        {
            try
            {
                if (Items_DataGrid.SelectedItem == null)
                {
                    return;
                }
                DataRowView dataRow = (DataRowView)Items_DataGrid.SelectedItems[0];
                // Reads the hidden "ID" column through the DataRowView, so the edit works even
                // though that column is collapsed.
                var record_id = dataRow["ID"].ToString();
                SnackItemCategoriesItem record = POSSPRO_Models.SnackItemCategoriesItems.LoadRecordById(Convert.ToInt64(record_id));
                SnackItemCategoriesItems.SnackItemCategoriesItems item = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategoriesItems.SnackItemCategoriesItems", this, true, false);
                // The category id passed on comes from the loaded record rather than from this
                // form's record_id, and it is set before the fields are filled.
                item.SetRecordIdCategoryId(record.id, record.snack_item_categories_id);
                item.FillFormRecord(record);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Mirrors EditSelectedItemRecord for the add-ons grid, opening the add-ons editor with its
        /// own OpenForm flags.
        /// </summary>
        private void EditSelectedAddOnsRecord()
        {
            try
            {
                if (AddOns_DataGrid.SelectedItem == null)
                {
                    return;
                }
                DataRowView dataRow = (DataRowView)AddOns_DataGrid.SelectedItems[0];
                var record_id = dataRow["ID"].ToString();
                SnackItemCategoriesAddOn record = POSSPRO_Models.SnackItemCategoriesAddOns.LoadRecordById(Convert.ToInt64(record_id));
                SnackItemCategoriesAddOns.SnackItemCategoriesAddOns item = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategoriesAddOns.SnackItemCategoriesAddOns", this, false, false);
                item.SetRecordIdCategoryId(record.id, record.snack_item_categories_id);
                item.FillFormRecord(record);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Copies the list window's current filter so that later refreshes of that window keep
        /// showing what the user had searched for.
        /// </summary>
        private void GetListSearchString()
        {
            try
            {
                list_search_string = SnackItemCategoriesList.SnackItemCategoriesList.list_search_string;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Fields are filled before ApplyPermissions runs, and EnableAddItems(true) runs last, so
        /// for a POS master the add buttons end up enabled here even if ApplyPermissions turned
        /// them off for lack of the add permission.
        /// </summary>
        public void FillFormRecord(SnackItemCategory record)
        {
            try
            {
                description_txt.Text = record.description;
                onscreen_order_txt.Text = record.onScreenOrder.ToString();
                ApplyPermissions();
                description_txt.Focus();
                EnableAddItems(true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Starts from the record stored under record_id so that fields this form does not show
        /// keep their stored values; only description and on-screen order are overwritten.
        /// </summary>
        public SnackItemCategory GetFormRecord()
        {
            try
            {
                SnackItemCategory record = POSSPRO_Models.SnackItemCategories.LoadRecordById(this.record_id);
                record.description = description_txt.Text;
                // Non-numeric or empty text makes Convert.ToInt64 throw; the catch shows the error
                // and rethrows, so the caller in SaveRecord never gets a half-built record.
                record.onScreenOrder = Convert.ToInt64(onscreen_order_txt.Text);
                return record;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
                throw;
            }
        }


        /// <summary>
        /// Only in add mode is the order field prefilled with the next free on-screen order; an
        /// existing record keeps the value FillFormRecord put there.
        /// </summary>
        private void FillDefaultValues()
        {
            try
            {
                if (SolleRia.SnackItemCategories.IsAddMode(this.record_id) == true)
                {
                    onscreen_order_txt.Text = SolleRia.SnackItemCategories.GetNextOnScreenOrder().ToString();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The permission lookups need the keys "add", "edit" and "delete"; a missing key throws
        /// and is caught below, leaving the buttons as they were. Note the dictionary comes from
        /// the items class in SolleRia, not the categories class.
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                Dictionary<string, bool> permissions = SolleRia.SnackItemCategoriesItems.LoadPermissions();
                // An unsaved record cannot be deleted, and saving it counts as an add rather than
                // an edit.
                if (this.record_id == 0)
                {
                    delete_btn.IsEnabled = false;
                    save_btn.IsEnabled = permissions["add"];
                }
                else
                {
                    save_btn.IsEnabled = permissions["edit"];
                    delete_btn.IsEnabled = permissions["delete"];
                }
                add_item_btn.IsEnabled = ((Session._POSMaster == true) && permissions["add"]);
                add_addOn_btn.IsEnabled = ((Session._POSMaster == true) && permissions["add"]);
                // Runs after every other button rule, so when _POSMaster is false save and delete
                // are off whatever the permissions say, and the header reads as mirrored.
                if (Session._POSMaster == false)
                {
                    save_btn.IsEnabled = delete_btn.IsEnabled = false;
                    form_lbl.Content = "Category - MIRRORRED FROM SOURCE";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Keys are the control names, which ErrorsExistShowValidationErrorApplyStyle later matches
        /// to highlight fields; null text becomes "" so the validator always gets a string.
        /// </summary>
        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                Dictionary<string, string> validationList = new Dictionary<string, string>();
                validationList.Add("description_txt", description_txt.Text ?? "");
                validationList.Add("onscreen_order_txt", onscreen_order_txt.Text ?? "");
                return validationList;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
                // On failure an empty dictionary is handed to the validator rather than null.
                return new Dictionary<string, string>();
            }
        }


        private void ClearStyles()
        {
            try
            {
                UITextBoxHelper.RemoveTextBoxStyle(description_txt);
                UITextBoxHelper.RemoveTextBoxStyle(onscreen_order_txt);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Returns true when the save must stop. Styles are cleared first so a field corrected
        /// since the last attempt loses its highlight; then each error key naming a control
        /// restyles that control and all messages are shown together.
        /// </summary>
        private bool ErrorsExistShowValidationErrorApplyStyle(List<KeyValuePair<string, string>> validationList)
        {
            try
            {
                ClearStyles();
                if (validationList.Count > 0)
                {
                    foreach (var item in validationList)
                    {
                        if (item.Key.ToString() == "description_txt")
                        {
                            UITextBoxHelper.ChangeTextBoxStyle(description_txt);
                        }
                        if (item.Key.ToString() == "onscreen_order_txt")
                        {
                            UITextBoxHelper.ChangeTextBoxStyle(onscreen_order_txt);
                        }
                    }
                    ShowValidationErrorNotification(validationList);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
                // An exception here also returns true, so a failed check blocks the save instead
                // of letting it through.
                return true;
            }
        }

        private void back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseForm();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Each message gets its own line; two errors "A" and "B" give "A", newline, "B", newline,
        /// in one warning toast.
        /// </summary>
        private void ShowValidationErrorNotification(List<KeyValuePair<string, string>> validationErrors)
        {
            try
            {
                if (validationErrors.Count > 0)
                {
                    string errors = "";
                    foreach (var item in validationErrors)
                    {
                        errors = errors + item.Value.ToString() + System.Environment.NewLine;
                    }
                    Message.Notify(errors, "Warning", ToastNotificationType.Warning);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The button is turned off first so a second click cannot start another save;
        /// ApplyPermissions then sets it back by permission. SaveRecord handles its own errors, so
        /// the catch here mainly covers ApplyPermissions.
        /// </summary>
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (save_btn.IsEnabled == true)
                {
                    save_btn.IsEnabled = false;
                    SaveRecord();
                    ApplyPermissions();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
                save_btn.IsEnabled = true;
            }
        }

        private void SaveRecord()
        {
            try
            {
                // Add mode is captured before saving because a successful save replaces record_id,
                // and the later branch must know what kind of save this was.
                bool isAddMode = SolleRia.SnackItemCategories.IsAddMode(this.record_id);
                List<KeyValuePair<string, string>> errorsList = SolleRia.SnackItemCategories.ValidateForm(FillValidationList());
                if (ErrorsExistShowValidationErrorApplyStyle(errorsList) == false)
                {
                    Dictionary<string, string> results = SolleRia.SnackItemCategories.SaveRecord(GetFormRecord());
                    // The save result is a string dictionary; only the exact value "false" counts
                    // as failure, and its "error" entry becomes the toast text.
                    if (results["saved"] == "false")
                    {
                        Message.Notify(Dictionary.GetDictionaryEntry(results, "error"), "Error", ToastNotificationType.Warning);
                        return;
                    }
                    Message.Notify("Saved", "Success", ToastNotificationType.Success);
                    // After an add the new id is stored, e.g. a new category saved as 42 sets
                    // record_id to 42, which enables the add buttons and switches ApplyPermissions
                    // to edit rules while the form stays open for adding items.
                    this.record_id = Convert.ToInt64(Dictionary.GetDictionaryEntry(results, "id"));
                    EnableAddItems(this.record_id != 0);
                    ApplyPermissions();
                    // Only edits refresh the list and close; a freshly added category stays open
                    // so items and add-ons can be attached.
                    if (isAddMode == false)
                    {
                        ReloadList();
                        CloseForm();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The button is held disabled during the confirmation and the delete, and turned back on
        /// afterwards whether or not anything was deleted.
        /// </summary>
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (delete_btn.IsEnabled == true)
                {
                    delete_btn.IsEnabled = false;
                    DeleteRecord();
                    delete_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
                delete_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Casts the owner to the list window and refills it with the filter copied at load time.
        /// </summary>
        private void ReloadList()
        {
            try
            {
                ((SnackItemCategoriesList.SnackItemCategoriesList)Owner).FillDataGrid(list_search_string);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
                delete_btn.IsEnabled = true;
            }
        }


        /// <summary>
        /// Nothing happens unless the user confirms. The result dictionary is dynamic: "success" is
        /// used directly as a condition and "error" as the toast message, so both must hold
        /// suitable types.
        /// </summary>
        private void DeleteRecord()
        {
            try
            {
                if (Message.UserValidatedAction("Are you sure you want to Delete?", this, delete_btn) == false)
                {
                    return;
                }
                Dictionary<string, dynamic> results = SolleRia.SnackItemCategories.DeleteRecord(record_id);
                if (results["success"])
                {
                    Message.Notify("Record Deleted!", "Success", ToastNotificationType.Success);
                    ReloadList();
                    CloseForm();
                }
                else
                {
                    Message.Notify(results["error"], "Error", ToastNotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Closes this window, then re-enables, shows and focuses the owner so the user returns to
        /// it.
        /// </summary>
        private void CloseForm()
        {
            try
            {
                Close();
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
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Order matters: the list filter is copied before anything can trigger a refresh,
        /// permissions are set before defaults are filled, and the add buttons start off because an
        /// unsaved category has no id for children to attach to.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GetListSearchString();
                ApplyPermissions();
                FillDefaultValues();
                description_txt.Focus();
                EnableAddItems(false);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// A non-master session never gets the add buttons, whatever value is passed.
        /// </summary>
        private void EnableAddItems(bool enable)
        {
            try
            {
                add_item_btn.IsEnabled = (Session._POSMaster == false) ? false : enable;
                add_addOn_btn.IsEnabled = (Session._POSMaster == false) ? false : enable;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Restores the owner window the same way CloseForm does and then refreshes it with
        /// list_search_string. The refresh expects the owner to be the category list window; any
        /// exception from it is logged and shown.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (Owner != null)
                {
                    Owner.IsEnabled = true;
                    Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
                ((SnackItemCategoriesList.SnackItemCategoriesList)Owner).FillDataGrid(list_search_string);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// A new item gets record id 0 and this category's id as its parent.
        /// </summary>
        private void add_item_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SnackItemCategoriesItems.SnackItemCategoriesItems item = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategoriesItems.SnackItemCategoriesItems", this, true, false);
                item.SetRecordIdCategoryId(0, this.record_id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Clears the "Search..." placeholder on focus so it is not typed into or searched for;
        /// other text is kept.
        /// </summary>
        private void search_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (search_txt.Text == "Search...")
                {
                    search_txt.Text = "";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The search text is stored on every key, but the grid is only queried when Return is
        /// pressed.
        /// </summary>
        private void search_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                items_list_search_string = search_txt.Text;
                if (e.Key == Key.Return)
                {
                    FillItemsDataGrid(search_txt.Text);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void edit_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSelectedItemRecord();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Any exception reaching this handler is swallowed without a message;
        /// EditSelectedItemRecord already logs and shows its own errors.
        /// </summary>
        private void Items_DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                EditSelectedItemRecord();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A new add-on gets record id 0 and this category's id as its parent, like
        /// add_item_btn_Click.
        /// </summary>
        private void add_addOn_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SnackItemCategoriesAddOns.SnackItemCategoriesAddOns addons = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategoriesAddOns.SnackItemCategoriesAddOns", this, false, false);
                addons.SetRecordIdCategoryId(0, this.record_id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void AddOns_DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                EditSelectedAddOnsRecord();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same placeholder clearing as search_txt_GotFocus, for the add-ons search box.
        /// </summary>
        private void addOns_search_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (addOns_search_txt.Text == "Search...")
                {
                    addOns_search_txt.Text = "";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Like search_txt_KeyUp, the text is stored on every key and only Return refills the
        /// add-ons grid.
        /// </summary>
        private void addOns_search_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                addons_list_search_string = addOns_search_txt.Text;
                if (e.Key == Key.Return)
                {
                    FillAddOnsDataGrid(addOns_search_txt.Text);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void addOns_view_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSelectedAddOnsRecord();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Only generated text columns of type double are rebound with "N2", giving two decimals
        /// with group separators per the current culture, e.g. 1234.5 shows as "1,234.50" in en-US;
        /// other columns keep their default binding.
        /// </summary>
        private void AddOns_DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn textColumn = e.Column as DataGridTextColumn;
            if (textColumn != null && e.PropertyType == typeof(double))
            {
                textColumn.Binding = new System.Windows.Data.Binding(e.PropertyName) { StringFormat = "N2" };
            }
        }

        /// <summary>
        /// Same double formatting as the add-ons grid, applied to the items grid's generated
        /// columns.
        /// </summary>
        private void Items_DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn textColumn = e.Column as DataGridTextColumn;
            if (textColumn != null && e.PropertyType == typeof(double))
            {
                textColumn.Binding = new System.Windows.Data.Binding(e.PropertyName) { StringFormat = "N2" };
            }
        }
    }
}
