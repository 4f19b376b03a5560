using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data;
using LorroNia;
using SolleRia;
using POSSPRO_Models;
using EVBEVEL;
using POSSPRO_Notifications;

namespace DrameTra.Forms.BasicInformation.SnackItemCategoriesItems
{
    /// <summary>
    /// Interaction logic for SnackItemCategoriesItems.xaml
    /// </summary>
    public partial class SnackItemCategoriesItems : Window
    {
        #region PROPERTIES
        // SET RECORD ID AND CATEGORY ID DATA
        public long record_id = 0;
        /// <summary>
        /// Parent category, written into the record on every save.
        /// </summary>
        public long category_id = 0;

        // SET SELECTED ITEM ID DATA
        public long item_id = 0;

        // SET THIS FORM'S LIST FORM SEARCH STRING DATA
        public static string list_search_string = "";

        #endregion

        #region METHODS (CREATIVE)
        public SnackItemCategoriesItems()
        {
            // Only builds the controls. The ids come later through SetRecordIdCategoryId.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Every catch in this form logs the exception and shows its full text, with the
                // method name in the title.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // EXTERNAL METHOD - SET RECORD ID AND CATEGORY ID
        public void SetRecordIdCategoryId(long recordId, long categoryId)
        {
            try
            {
                record_id = recordId;
                category_id = categoryId;
                // record_id is set first because each grid query is built from it. In add mode the
                // grids query with 0.
                FillFormLabel();
                FillItemsMajorSelectionsDataGrid();
                FillItemsDefaultIngredientsDataGrid();
                FillItemsQuickNotesDataGrid();

                // OPEN THE ITEM SELECTION FORM WHEN IN ADD MODE
                if (record_id == 0)
                {
                    // In add mode the item picker opens at once, since a new record needs an item.
                    SelectItem();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // EXTERNAL METHOD - GET LIST SEARCH STRING
        private void GetListSearchString()
        {
            try
            {
                // Copies the list form's static search string so ReloadLists refreshes the owner
                // with the filter the user had applied.
                list_search_string = BasicInformation.SnackItemCategories.SnackItemCategories.items_list_search_string;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // EXTERNAL METHOD - SET FORM LABEL
        public void FillFormLabel()
        {
            try
            {
                // Shows the category description. On a non-master terminal it also marks the
                // record as mirrored.
                form_lbl.Content = "Item - (" + POSSPRO_Models.SnackItemCategories.GetFieldById("description", category_id) + ")" + (!Session._POSMaster ? " - MIRRORRED FROM SOURCE" : "");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // EXTERNAL METHOD - SET SELECTED ITM
        public void SetSelectedItem(long itemId)
        {
            try
            {
                item_id = itemId;
                // item_id holds what is validated and saved. The text box is display only.
                item_txt.Text = POSSPRO_Models.Items.GetItemSelectionString(itemId);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // EXTERNAL METHOD - FILL FORM RECORD
        public void FillFormRecord(SnackItemCategoriesItem record)
        {
            try
            {
                // ApplyPermissions below reads record_id, so SetRecordIdCategoryId must run before
                // this. Otherwise the buttons get add-mode permissions.
                SetSelectedItem(record.item_id);
                // Matches on the "id" column set as SelectedValuePath in XAML. An id not in the
                // list leaves no row selected.
                printer_cmb.SelectedValue = record.printer_setup_id;
                // Flags are stored as "1"/"0" strings. Anything other than "1", including null,
                // unchecks the box.
                customizable_chkbx.IsChecked =  (record.customizable == "1");
                auto_open_customization_screen_chkbx.IsChecked = (record.autoOpenCustomizationScreen == "1");
                FillFormLabel();
                ApplyPermissions();
                printer_cmb.Focus();
                // A loaded record already has an id, so child rows can be added.
                EnableAddItems(true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // RETURN THE FORM RECORD
        public SnackItemCategoriesItem GetFormRecord()
        {
            // Only the five fields below are set here. Every other field stays as LoadRecordById
            // returns it.
            try
            {
                // GET A COPY OF THE SELECTED RECORD (IF IT EXISTS)
                SnackItemCategoriesItem record = POSSPRO_Models.SnackItemCategoriesItems.LoadRecordById(record_id);
                // SET RECORD VALUES
                record.item_id = item_id;
                // Uses the selected row's "id" value. A non-numeric value throws and falls to the
                // catch.
                record.printer_setup_id = Convert.ToInt64(UIComboBoxHelper.GetComboBoxValue(printer_cmb, "id"));
                // An unchecked or indeterminate box saves as "0".
                record.customizable = customizable_chkbx.IsChecked == true ?  "1": "0";
                record.autoOpenCustomizationScreen = auto_open_customization_screen_chkbx.IsChecked == true ?  "1": "0";
                // The category always comes from this form and overwrites whatever the loaded
                // record held.
                record.snack_item_categories_id = category_id;
                
                return record;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // Returns an unfilled record rather than null once the error has been shown.
                return new SnackItemCategoriesItem();
            }
        }

        // SET DATAGRIDS HEADERS
        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                // DATAGRID HEADER SET
                dg.Columns[1].Header = "ID";
                dg.Columns[1].IsReadOnly = true;
                dg.Columns[1].Visibility = Visibility.Hidden;

                dg.Columns[2].Header = "snack_item_categories_items_id";
                dg.Columns[2].Visibility = Visibility.Hidden;

                dg.Columns[3].Header = "Description";
                dg.Columns[3].IsReadOnly = true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        #endregion

        #region METHODS (PERMISSIONS)
        // APPLY PERMISSIONS
        private void ApplyPermissions()
        {
            try
            {
                // GET THE APPLICABLE PERMISSIONS
                Dictionary<string, bool> permissions = SolleRia.SnackItemCategoriesItems.LoadPermissions();

                // APPLY PERMISSION SETTINGS
                if (record_id == 0)
                {
                    // ADD MODE CONTROLS
                    delete_btn.IsEnabled = false;
                    // The dictionary must hold "add", "edit" and "delete". A missing key throws
                    // and leaves the buttons as they were.
                    save_btn.IsEnabled = permissions["add"];
                }
                else
                {
                    // EDIT MODE CONTROLS
                    save_btn.IsEnabled = permissions["edit"];
                    delete_btn.IsEnabled = permissions["delete"];
                }

                // DISABLE THE SAVE BUTTON IF THIS IS NOT THE APPLICATION MASTER
                if (!Session._POSMaster)
                {
                    // This must stay after the permission block. A non-master terminal gets both
                    // buttons off whatever the permissions say.
                    save_btn.IsEnabled = delete_btn.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        #endregion

        #region METHODS (VALIDATION)
        // FILL VALIDATION LIST (METHOD TO MASSAGE THE DATA BEFORE METHOD IS CALLED)
        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                // CREATE VALIDATION LIST
                Dictionary<string, string> validationList = new Dictionary<string, string>();

                // APPEND UI CONTROLS TO VALIDATION LIST
                validationList.Add("item_id", item_id.ToString() ?? "");
                // A null combo value becomes "" so the validation list never holds null.
                validationList.Add("printer_cmb", UIComboBoxHelper.GetComboBoxValue(printer_cmb, "id") ?? "");

                // RETURN VALIDATION LIST
                return validationList;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this,ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // Returns an empty list once the error has been shown.
                return new Dictionary<string, string>();
            }
        }

        // CLEAR FORM STYLES
        private void ClearStyles()
        {
            try
            {
                // Clears highlights from an earlier attempt, so only controls failing this time
                // stay marked.
                UIComboBoxHelper.RemoveComboStyle(printer_cmb);   // Printer
                UITextBoxHelper.RemoveTextBoxStyle(item_txt);           // Item
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // PROCESS ERROR MESSAGE BACK FROM VALIDATION (CHANGE STYLING AND SHOW ERROR)
        private bool ErrorsExistShowValidationErrorApplyStyle(List<KeyValuePair<string, string>> validationList)
        {
            try
            {
                // CLEAR ALL STYLES ON THE FORM
                ClearStyles();

                // IF ANY VALIDATION FAILED HIGHLIGHT THOSE CONTROLS
                if (validationList.Count > 0)
                {
                    // PRINTER AND ITEM ID
                    foreach (KeyValuePair<string, string> entry in validationList)
                    {
                        // Only these two keys highlight a control. Any other key still appears in
                        // the notification.
                        if (entry.Key.ToString() == "printer_cmb")
                        {
                            UIComboBoxHelper.ChangeComboStyle(printer_cmb);
                        }
                        if (entry.Key.ToString() == "item_id")
                        {
                            UITextBoxHelper.ChangeTextBoxStyle(item_txt);
                        }
                    }

                    // SHOW ERRORS
                    ShowValidationErrorNotification(validationList);

                    // RETURN THAT ERRORS DID EXIST
                    return true;
                }
                // No validation messages, so SaveRecord goes on to save.
                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // Reports errors when validation handling fails, so SaveRecord skips the save.
                return true;
            }
        }
        #endregion

        #region EVENTS (CRUD METHODS)
        // BACK BUTTON CLICK METHOD TO CLOSE CURRENT FORM
        private void back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseForm();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // SHOW BUSINESS RULE VALIDATION METHOD ERRORS
        private void ShowValidationErrorNotification(List<KeyValuePair<string, string>> validationErrors)
        {
            try
            {
                if (validationErrors.Count > 0)
                {
                    string notification = "";

                    foreach (KeyValuePair<string, string> entry in validationErrors)
                    {
                        // Puts one message on each line of the notification.
                        notification += entry.Value.ToString() + Environment.NewLine;
                    }

                    // SHOW NOTIFICATION
                    Message.Notify(notification, "Warning", ToastNotificationType.Warning);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // SAVE BUTTON CLICK
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabling during the save stops a second click from saving twice. The IsEnabled
                // check makes a click on a disabled button do nothing.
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
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // Restores the button after an error so the user can retry.
                save_btn.IsEnabled = true;
            }
        }

        // SAVE RECORD
        private void SaveRecord()
        {
            try
            {
                // DETERMINE IF ADD MODE
                bool isAddMode = SolleRia.SnackItemCategoriesItems.IsAddMode(record_id);

                // VALIDATE THE FORM
                List<KeyValuePair<string, string>> validationResults = SolleRia.SnackItemCategoriesItems.ValidateForm(FillValidationList());

                // IF FORM VALIDATION ERRORS EXIST THEN DISPLAY ERROR MESSAGE
                if (!ErrorsExistShowValidationErrorApplyStyle(validationResults))
                {
                    // CALL THE SAVE RECORD METHOD
                    Dictionary<string, string> results = SolleRia.SnackItemCategoriesItems.SaveRecord(GetFormRecord());

                    // CHECK IF THE RECORD DID NOT SAVE, THEN SHOW ERROR
                    if (results["saved"] == "false")
                    {
                        // On a failed save the form stays open with the entered values. The
                        // message comes from the "error" entry.
                        Message.Notify(LorroNia.Dictionary.GetDictionaryEntry(results, "error"), "Error", ToastNotificationType.Warning);
                        return;
                    }

                    // SAVE SUCCESSFUL
                    Message.Notify("Saved", "Success", ToastNotificationType.Success);

                    // SET THE RECORD ID
                    record_id = Convert.ToInt64(LorroNia.Dictionary.GetDictionaryEntry(results, "id"));
                    // record_id now holds the id returned by the save, so the add buttons come on
                    // only once a parent id exists. The close decision below still uses isAddMode,
                    // which was taken before the save changed record_id.
                    EnableAddItems(record_id != 0);

                    // RELOAD THIS FORM'S DYNAMIC PERMISSIONS
                    ApplyPermissions();

                    // CLOSE THE FORM (ON EDIT MODE) - LEAVE FORM OPEN WHEN IN ADD MODE
                    if (!isAddMode)
                    {
                        // RELOAD LIST FORMS
                        ReloadLists();

                        // CLOSE THE FORM
                        CloseForm();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // DELETE BUTTON CLICK
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (delete_btn.IsEnabled == true)
                {
                    delete_btn.IsEnabled = false;
                    DeleteRecord();
                    // After a successful delete the window has already closed by this point.
                    delete_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                delete_btn.IsEnabled = true;
            }
        }

        // RELOAD LISTS
        private void ReloadLists()
        {
            try
            {
                // RELOAD ITEM DATAGRID
                BasicInformation.SnackItemCategories.SnackItemCategories itemCategoriesList = (BasicInformation.SnackItemCategories.SnackItemCategories)Owner;
                // Owner must be the SnackItemCategories list form; any other owner fails the cast,
                // and the error is logged and shown. Both the items and add-ons grids reload with
                // the stored search string.
                itemCategoriesList.FillItemsDataGrid(list_search_string);
                itemCategoriesList.FillAddOnsDataGrid(list_search_string);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                delete_btn.IsEnabled = true;
            }
        }

        // DELETE METHOD
        private void DeleteRecord()
        {
            try
            {
                // DISPLAY CONFIRMATION BEFORE PROCEEDING
                if (!Message.UserValidatedAction("Are you sure you want to Delete the Current Item and All Related Data?", this, delete_btn))
                {
                    // The user declined, so nothing is deleted.
                    return;
                }

                // DELETE THE RECORD
                if (SolleRia.SnackItemCategoriesItems.DeleteRecord(record_id))
                {
                    // SHOW SUCCESS NOTIFICATION
                    Message.Notify("Record Deleted!", "Success", ToastNotificationType.Success);

                    // RELOAD MATRIX LIST FORM
                    ReloadLists();

                    // CLOSE THE FORM
                    CloseForm();
                }
                else
                {
                    // SHOW WARNING NOTIFICATION
                    Message.Notify("Delete Operation Failed", "Error", ToastNotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // CLOSE THIS FORM METHOD
        private void CloseForm()
        {
            try
            {
                // Close raises Window_Closing, which also reloads the owner's lists and restores
                // the owner. After a save or delete in edit mode the lists therefore reload twice,
                // and the owner steps below run after the window has closed.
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
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        #endregion

        #region EVENTS FORM CONTROLLER METHODS
        // WINDOW LOADED METHOD
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The search string is read first so every later reload uses it. Add buttons start off
            // because child rows need a saved parent id. The item picker button works only on the
            // master terminal.
            try
            {
                // SET THE LIST SEARCH STRING FOR FUTURE REFRESHES
                GetListSearchString();

                // APPLY FORM PEMISSIONS
                ApplyPermissions();

                // FILL THE FORM DATA
                FillPrinterTypeCombo();

                // FILL DEFAULT VALUES FOR THIS FORM
                FillDefaultValues();

                // FORCE FOCUS ON LIST BUTTON SO KEY PRESS DOES NOT OCCUR
                select_item_btn.Focus();

                // DISABLE ADD ITEM TO RECORD UNTIL A RECORD EXISTS
                EnableAddItems(false);

                // SET THE SELECT ITEM BUTTON TO DISABLED IF THIS IS NOT THE POS MASTER OR USER
                select_item_btn.IsEnabled = (Session._POSMaster == true ? true : false);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // ENABLE OR DISABLE ADD ITEM TO RECORD BASED ON PASSED VALUE
        private void EnableAddItems(bool enable)
        {
            try
            {
                // On a non-master terminal the add buttons stay off whatever is passed.
                add_ms_btn.IsEnabled = Session._POSMaster == false ? false : enable;
                add_di_btn.IsEnabled = Session._POSMaster == false ? false : enable;
                add_qn_btn.IsEnabled = Session._POSMaster == false ? false : enable;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // FILL DEFAULT VALUES FOR THIS FORM
        private void FillDefaultValues()
        {
            try
            {
                // A new item starts with both options checked.
                customizable_chkbx.IsChecked = true;
                auto_open_customization_screen_chkbx.IsChecked = true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // FILL PRINTER TYPE COMBO BOX
        private void FillPrinterTypeCombo()
        {
            try
            {
                // wrapping the data portion in a using,  will make sure that the object is closed at the end of the operation
                using (DataSet printerDS = DBConnect.GenerateComboDatasetWithId(POSSPRO_Models.PrinterSetups.GetComboSQL(2), "description", "--- Select Printer ---", 989898))
                {
                    // The combo binds to the table's DefaultView, which keeps the rows reachable
                    // after the using block ends.
                    printer_cmb.ItemsSource = printerDS.Tables[0].DefaultView;
                    printer_cmb.DisplayMemberPath = printerDS.Tables[0].Columns["description"].ToString();
                    // Selects the first row. Later SelectedValue assignments match on the "id"
                    // column.
                    printer_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                // Runs even after a failure, so the shared connection is always closed.
                DBConnect.CloseDBConnection();
            }
        }

        // WINDOW CLOSING METHOD
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // RELOAD LISTS
                ReloadLists();

                // RE-ENABLE THE CALLING FORM
                if (this.Owner != null)
                {
                    // Closing by any route, including Back and the title bar, reloads the owner's
                    // lists and gives focus back to the owner.
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // SELECT ITEM METHOD
        private void SelectItem()
        {
            // The session value is set before the selection form opens, so it is present when that
            // form starts.
            try
            {
                // SET SESSION VARIABLE BEFORE OPENING THE SELECTION FORM
                Session.SetSessionVariable("ItemSelectionMode", "SnackItemCategoriesItems");

                // OPEN ITEM SELECTION FORM
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Items.ItemSelection", this, false, true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // SELECT ITEM BUTTON
        private void select_item_btn_Click(object sender, RoutedEventArgs e)
        {
            // No try is needed here, because SelectItem catches its own errors.
            SelectItem();
        }
        #endregion

        #region EVENTS (DATAGRIDS)
        // MAJOR SELECTIONS DATA GRID - HANDLE DOUBLE CLICK FOR EDIT MODE
        private void Major_Selections_DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Errors are swallowed here. The method called returns when no row is selected and
                // shows its own errors.
                EditSelectedItemsMajorSelectionRecord();
            }
            catch
            {
                // DO NOTHING ON ERROR - THIS IS TYPICALLY NOT CAUSED BY ACTUAL ERROR - USER JUST DID NOT CLICK ROW TO BE EDITED
            }
        }

        // FORMAT NUMERIC DATAGRID COLUMNS
        private void Major_Selections_DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var textColumn = e.Column as DataGridTextColumn;

            // Only Double columns get two decimals, e.g. 1234.5 shows as 1,234.50 under the
            // default en-US binding language. Other numeric types keep the default format.
            if (textColumn != null && e.PropertyType == typeof(System.Double))
            {
                // SET TO 2 DECIMALS
                textColumn.Binding = new Binding(e.PropertyName) { StringFormat = "N2" };
            }
        }

        // DEFAULT INGREDIENT DATA GRID - HANDLE DOUBLE CLICK FOR EDIT MODE
        private void Default_Ingredients_DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same as the major selections grid: errors are ignored on double-click.
                EditSelectedItemsDefaultIngredientRecord();
            }
            catch
            {
                // DO NOTHING ON ERROR - THIS IS TYPICALLY NOT CAUSED BY ACTUAL ERROR - USER JUST DID NOT CLICK ROW TO BE EDITED
            }
        }

        // FORMAT NUMERIC DATAGRID COLUMNS
        private void Default_Ingredients_DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var textColumn = e.Column as DataGridTextColumn;

            // Same two-decimal rule as the major selections grid.
            if (textColumn != null && e.PropertyType == typeof(System.Double))
            {
                // SET TO 2 DECIMALS
                textColumn.Binding = new Binding(e.PropertyName) { StringFormat = "N2" };
            }
        }

        // QUICK NOTES DATA GRID - HANDLE DOUBLE CLICK FOR EDIT MODE
        private void Quick_Notes_DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same as the major selections grid: errors are ignored on double-click.
                EditSelectedItemsQuickNoteRecord();
            }
            catch
            {
                // DO NOTHING ON ERROR - THIS IS TYPICALLY NOT CAUSED BY ACTUAL ERROR - USER JUST DID NOT CLICK ROW TO BE EDITED
            }
        }

        // FORMAT NUMERIC DATAGRID COLUMNS
        private void Quick_Notes_DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var textColumn = e.Column as DataGridTextColumn;

            // Same two-decimal rule as the major selections grid.
            if (textColumn != null && e.PropertyType == typeof(System.Double))
            {
                // SET TO 2 DECIMALS
                textColumn.Binding = new Binding(e.PropertyName) { StringFormat = "N2" };
            }
        }
        #endregion

        #region EVENTS (ADD, EDIT, DELETE)
        // MAJOR SELECTION MODS METHOD - VIEW SELECTED RECORD DETAILS
        private void ms_view_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSelectedItemsMajorSelectionRecord();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // EDIT SELECTED ROW RECORD
        private void EditSelectedItemsMajorSelectionRecord()
        {
            try
            {
                // ENSURE A ROW EXISTS TO EDIT
                if (Major_Selections_DataGrid.SelectedItem == null)
                    return;

                // GET SELECTED RECORD
                DataRowView rowSelected = (DataRowView)Major_Selections_DataGrid.SelectedItems[0];
                // Reads the data column named "ID" from the query result. The header text set in
                // SetDataGridHeaders is display only, so renaming the SQL alias breaks this
                // lookup.
                string id = rowSelected["ID"].ToString();

                // LOAD THE RECORD
                SnackItemCategoriesItemsMajorSelection record = POSSPRO_Models.SnackItemCategoriesItemsMajorSelections.LoadRecordById(Convert.ToInt64(id));

                // OPEN THE FORM
                BasicInformation.SnackItemCategoriesItemsMajorSelections.SnackItemCategoriesItemsMajorSelections form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategoriesItemsMajorSelections.SnackItemCategoriesItemsMajorSelections", this, false, false);

                // SET THE CATEGORY ID IN THE OPENED FORM
                form.SetRecordIdCategoryId(record.id, record.snack_item_categories_items_id);

                // FILL THE FORM WITH THE SELECTED RECORD DATA
                form.FillFormRecord(record);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // FILL MAJOR SELECTION MODS DATAGRID
        public void FillItemsMajorSelectionsDataGrid()
        {
            // Lists child rows whose parent is record_id. The label count uses Items.Count, which
            // has no blank new-row because CanUserAddRows is False.
            try
            {
                // FILL THE DATAGRID WITH THE LIST OF RECORDS
                Major_Selections_DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.SnackItemCategoriesItemsMajorSelections.GetDataGridSQL(record_id), true);
                // Closed right after each fetch, before the headers are set.
                DBConnect.CloseDBConnection();

                // SET THE DATAGRID HEADERS
                SetDataGridHeaders(Major_Selections_DataGrid);

                // SET THE LABEL COUNT TO NUMBER OF RECORDS
                major_selections_lbl.Content = "Major Selections (Only 1 Selection Allowed in Sales) - " + Major_Selections_DataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // DEFAULT INGREDIENTS METHOD - VIEW SELECTED RECORD DETAILS
        private void di_view_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSelectedItemsDefaultIngredientRecord();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // EDIT SELECTED ROW RECORD
        private void EditSelectedItemsDefaultIngredientRecord()
        {
            try
            {
                // ENSURE A ROW EXISTS TO EDIT
                if (Default_Ingredients_DataGrid.SelectedItem == null)
                    return;

                // GET SELECTED RECORD
                DataRowView rowSelected = (DataRowView)Default_Ingredients_DataGrid.SelectedItems[0];
                // Looks up the "ID" data column, not the header text.
                string id = rowSelected["ID"].ToString();

                // LOAD THE RECORD
                SnackItemCategoriesItemsDefaultIngredient record = POSSPRO_Models.SnackItemCategoriesItemsDefaultIngredients.LoadRecordById(Convert.ToInt64(id));

                // OPEN THE FORM
                BasicInformation.SnackItemCategoriesItemsDefaultIngredients.SnackItemCategoriesItemsDefaultIngredients form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategoriesItemsDefaultIngredients.SnackItemCategoriesItemsDefaultIngredients", this, false, false);

                // SET THE CATEGORY ID IN THE OPENED FORM
                form.SetRecordIdCategoryId(record.id, record.snack_item_categories_items_id);

                // FILL THE FORM WITH THE SELECTED RECORD DATA
                form.FillFormRecord(record);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // FILL DEFAULT INGREDIENTS DATAGRID
        public void FillItemsDefaultIngredientsDataGrid()
        {
            try
            {
                // FILL THE DATAGRID WITH THE LIST OF RECORDS
                Default_Ingredients_DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.SnackItemCategoriesItemsDefaultIngredients.GetDataGridSQL(record_id), true);
                // Closed right after each fetch, before the headers are set.
                DBConnect.CloseDBConnection();

                // SET THE DATAGRID HEADERS
                SetDataGridHeaders(Default_Ingredients_DataGrid);

                // SET THE LABEL COUNT TO NUMBER OF RECORDS
                default_ingredients_lbl.Content = "Default Ingredients - " + Default_Ingredients_DataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // QUICK NOTES METHOD - VIEW SELECTED RECORD DETAILS
        private void qn_view_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSelectedItemsQuickNoteRecord();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // EDIT SELECTED ROW RECORD
        private void EditSelectedItemsQuickNoteRecord()
        {
            try
            {
                // ENSURE A ROW EXISTS TO EDIT
                if (Quick_Notes_DataGrid.SelectedItem == null)
                    return;

                // GET SELECTED RECORD
                DataRowView rowSelected = (DataRowView)Quick_Notes_DataGrid.SelectedItems[0];
                // Looks up the "ID" data column, not the header text.
                string id = rowSelected["ID"].ToString();

                // LOAD THE RECORD
                SnackItemCategoriesItemsQuickNote record = POSSPRO_Models.SnackItemCategoriesItemsQuickNotes.LoadRecordById(Convert.ToInt64(id));

                // OPEN THE FORM
                BasicInformation.SnackItemCategoriesItemsQuickNotes.SnackItemCategoriesItemsQuickNotes form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategoriesItemsQuickNotes.SnackItemCategoriesItemsQuickNotes", this, false, false);

                // SET THE CATEGORY ID IN THE OPENED FORM
                form.SetRecordIdCategoryId(record.id, record.snack_item_categories_items_id);

                // FILL THE FORM WITH THE SELECTED RECORD DATA
                form.FillFormRecord(record);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // FILL QUICK NOTES DATAGRID
        public void FillItemsQuickNotesDataGrid()
        {
            try
            {
                // FILL THE DATAGRID WITH THE LIST OF RECORDS
                Quick_Notes_DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.SnackItemCategoriesItemsQuickNotes.GetDataGridSQL(record_id), true);
                // Closed right after each fetch, before the headers are set.
                DBConnect.CloseDBConnection();

                // SET THE DATAGRID HEADERS
                SetDataGridHeaders(Quick_Notes_DataGrid);

                // SET THE LABEL COUNT TO NUMBER OF RECORDS
                quick_notes_lbl.Content = "Quick Notes - " + Quick_Notes_DataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        #endregion

        #region EVENTS (ADD RECORD TO SNACK ITEM METHODS)
        // ADD MAJOR SELECTION TO RECORD
        private void add_ms_btn_Click(object sender, RoutedEventArgs e)
        {
            // A new child gets id 0 and this record's id as its parent. The button is enabled only
            // once record_id is non-zero.
            try
            {
                // OPEN THE FORM
                BasicInformation.SnackItemCategoriesItemsMajorSelections.SnackItemCategoriesItemsMajorSelections form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategoriesItemsMajorSelections.SnackItemCategoriesItemsMajorSelections", this, false, false);

                // SET THE CATEGORY ID IN THE OPENED FORM
                form.SetRecordIdCategoryId(0, record_id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // ADD DEFAULT INGREDIENT TO RECORD
        private void add_di_btn_Click(object sender, RoutedEventArgs e)
        {
            // A new child gets id 0 and this record's id as its parent.
            try
            {
                // OPEN THE FORM
                BasicInformation.SnackItemCategoriesItemsDefaultIngredients.SnackItemCategoriesItemsDefaultIngredients form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategoriesItemsDefaultIngredients.SnackItemCategoriesItemsDefaultIngredients", this, false, false);

                // SET THE CATEGORY ID IN THE OPENED FORM
                form.SetRecordIdCategoryId(0, record_id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // ADD QUICK NOTE TO RECORD
        private void add_qn_btn_Click(object sender, RoutedEventArgs e)
        {
            // A new child gets id 0 and this record's id as its parent.
            try
            {
                // OPEN THE FORM
                BasicInformation.SnackItemCategoriesItemsQuickNotes.SnackItemCategoriesItemsQuickNotes form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategoriesItemsQuickNotes.SnackItemCategoriesItemsQuickNotes", this, false, false);

                // SET THE CATEGORY ID IN THE OPENED FORM
                form.SetRecordIdCategoryId(0, record_id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        #endregion

        #region EVENTS (FORM RESIZE)
        // WINDOW RESIZED
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // No try is needed here, because ResizeDataGridsAndButtons catches its own errors.
            ResizeDataGridsAndButtons();
        }

        // RESIZE THE STACK PANEL ELEMENTS
        private void ResizeDataGridsAndButtons()
        {
            try
            {
                // Takes the window height minus 155 and splits it equally. A 700-high window gives
                // 545, so each grid is about 181.67. Below 155 the height would be negative, which
                // WPF rejects, and the catch shows the error.
                dataGrids_sp.Height = this.Height - 155;
                // Reapplies the margin set in XAML.
                dataGrids_sp.Margin = new Thickness(172, 117, 0, 0);

                ms_grid.Height = di_grid.Height = qn_grid.Height = dataGrids_sp.Height / 3;
                
                // The labels stretch with the window: a width of 1100 gives 730.
                major_selections_lbl.Width = default_ingredients_lbl.Width = quick_notes_lbl.Width = this.Width - 370;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        #endregion
    }
}
