using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DrameTra.Forms.BasicInformation.SalesTypes
{
    /// <summary>
    /// This is the main controller class for the SalesTypes.xaml user interface
    /// 
    /// </summary>
    public partial class SalesTypes : Window
    {
        /// <summary>
        /// This is static, so every SalesTypes window shares one value. It keeps the list's
        /// quick-search text so that reloading the list reapplies the same filter.
        /// </summary>
        public static string list_search_string = "";
        /// <summary>
        /// Zero marks a new record. Any other value is treated as an existing record for
        /// permissions, loading and delete.
        /// </summary>
        public long record_id = 0;

        /// <summary>
        /// This is the main start up procedure for the SalesTypes.xaml
        /// </summary>
        public SalesTypes()
        {
            // Every method here catches its own exceptions, logs them and shows them in a message
            // box. A failure therefore never reaches the caller, and the calling code carries on
            // with its next step.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This method is called by the SalesTypes_List.xaml dataGrid via the SalesTypes_List.xaml edit_Button. 
        /// It stores the quick search search string to be used when reloading the SalesTypes_List.xaml dataGrid.
        /// </summary>
        private void GetListSearchString()
        {
            try
            {
                // The search text is copied once when the window loads. Later changes to the
                // list's search text are not picked up while this window is open.
                list_search_string = SalesTypesList.list_search_string;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This method is called by LoadData method in this controller class.
        /// It takes the POSSPRO_Models.SalesType record and transfers it to the 
        /// data fields in the SalesTypes.xaml form.
        /// </summary>
        /// <param name="record"></param>
        public void FillFormRecord(POSSPRO_Models.SalesType record)
        {
            try
            {
                description_txt.Text = record.description;
                // The flag is stored as the text "1" or "0". Any other value, including null,
                // shows as unchecked.
                default_selection_chkbx.IsChecked = (record.defaultSelection == "1") ? true : false;

                // ApplyPermissions reads record_id, so record_id must be set before this method is
                // called. Otherwise a loaded record gets the add rules.
                ApplyPermissions();

                description_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This method is called by the SaveRecord method in this controller class
        /// before the record is sent to the SolleRia.SalesTypes.SaveRecord for testing and saving.
        /// </summary>
        /// <returns></returns>
        public POSSPRO_Models.SalesType GetFormRecord()
        {
            try
            {
                // The form starts from the stored record for record_id, so any field not shown on
                // this form keeps its stored value. Only description and defaultSelection are
                // overwritten from the controls.
                POSSPRO_Models.SalesType record = POSSPRO_Models.SalesTypes.LoadRecordById(record_id);

                record.description = description_txt.Text;
                // IsChecked is a nullable bool. An indeterminate (null) state is stored as "0",
                // the same as unchecked.
                record.defaultSelection = default_selection_chkbx.IsChecked.GetValueOrDefault() ? "1" : "0";

                return record;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

            return new POSSPRO_Models.SalesType();
        }

        /// <summary>
        /// This method applies the user permissions that enable and disable the 
        /// buttons on the form based on user permissions.
        ///
        /// If and "add" is Loaded the records id = 0 and the delete button will 
        /// be disabled and the save button will be set based on "add" permission
        /// for this users permission level.
        ///
        /// After a record is either saved or loaded into the form with a valid id,
        /// the permissions will be enabled or disabled based on user permissions.
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                Dictionary<string, bool> permissions = SolleRia.SalesTypes.LoadPermissions();

                // An id of 0 means the record has not been saved yet, so there is nothing to
                // delete. Each permission key must be present; a missing key throws, the error is
                // logged, and the buttons keep their earlier state.
                if (record_id == 0)
                {
                    delete_btn.IsEnabled = false;
                    save_btn.IsEnabled = permissions["add"];
                }
                else
                {
                    save_btn.IsEnabled = permissions["edit"];
                    delete_btn.IsEnabled = permissions["delete"];
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This method fills a Dictionary that contains the text values of any controls that
        /// require validation criteria. The key is always the name of the control and the 
        /// value is default text from the data fields set in the FillFormRecord method.
        /// 
        /// The Dictionary is then sent to the SolleRia.SalesTypes.ValidateForm method
        /// to test the validation criteria for each control. The validation method will return a
        /// List of KeyValuePair items.
        ///  
        /// </summary>
        /// <returns>
        /// Each control has a key value pair when the ValidateForm method returns it shows if there
        /// are errors and if there are what are they.
        /// </returns>
        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // Null text is sent as an empty string so validation always receives a value. The
                // key must match the control name that the error styling checks for.
                dictionary.Add("description_txt", description_txt.Text ?? "");

                return dictionary;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

            return new Dictionary<string, string>();
        }

        /// <summary>
        /// This method is called before the validation check is done to ensure that each control is 
        /// set to the default style.
        /// </summary>
        private void ClearStyles()
        {
            try
            {
                EVBEVEL.UITextBoxHelper.RemoveTextBoxStyle(description_txt);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This method clears the styles and compares the List of validation results to see if any controls
        /// have failed a test. This is done by looping through the List and checking which control name is 
        /// associated with the error. When a control is found it is looked up in the method and the style is
        /// changed to the error style.
        /// </summary>
        /// <param name="validationList"></param>
        /// <returns></returns>
        private bool ErrorsExistShowValidationErrorApplyStyle(List<KeyValuePair<string, string>> validationList)
        {
            try
            {
                // Styles are reset first so a field that has been corrected since the last attempt
                // loses its error style.
                ClearStyles();

                if (validationList.Count > 0)
                {
                    foreach (KeyValuePair<string, string> item in validationList)
                    {
                        // Result keys are control names. Only description_txt gets the error
                        // style, but every entry, whatever its key, still appears in the warning.
                        if (item.Key.ToString() == "description_txt")
                        {
                            EVBEVEL.UITextBoxHelper.ChangeTextBoxStyle(description_txt);
                        }
                    }

                    ShowValidationErrorNotification(validationList);

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

            // If checking or styling throws, this reports that errors exist, so SaveRecord does
            // not go on to save.
            return true;
        }

        /// <summary>
        /// This is the click to close the form even if there are no records
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseForm();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// When a List is returned from the ErrorsExistShowValidationErrorApplyStyle to 
        /// show the validation errors this method is called. The list is returned to it in
        /// the form of a KeyValuePair that the template is expecting to show the validation issue.
        /// </summary>
        /// <param name="validationErrors"></param>
        private void ShowValidationErrorNotification(List<KeyValuePair<string, string>> validationErrors)
        {
            try
            {
                if (validationErrors.Count > 0)
                {
                    string errorBody = "";

                    foreach (KeyValuePair<string, string> item in validationErrors)
                    {
                        // Each error message goes on its own line, in the order the validation
                        // returned them. For example, two errors give two lines in one warning.
                        errorBody = errorBody + item.Value.ToString() + Environment.NewLine;
                    }

                    POSSPRO_Notifications.Message.Notify(errorBody, "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This is the save button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is switched off while the save runs so a second click cannot start
                // another save. Both the normal path and the catch turn it back on.
                if (save_btn.IsEnabled == true)
                {
                    save_btn.IsEnabled = false;

                    SaveRecord();

                    save_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                save_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// This method saves the record by sending the SalesType model
        /// to the SolleRia.SalesTypes.SaveRecord(model) method.
        /// </summary>
        private void SaveRecord()
        {
            try
            {
                List <KeyValuePair<string, string>> validationList = SolleRia.SalesTypes.ValidateForm(FillValidationList());

                // Validation runs on the raw control text before any record is built. Nothing is
                // sent to SaveRecord while the list holds any entry.
                if (ErrorsExistShowValidationErrorApplyStyle(validationList) == false)
                {
                    Dictionary<string, string> result = SolleRia.SalesTypes.SaveRecord(GetFormRecord());

                    // Only the exact string "false" counts as a failed save. Any other value is
                    // treated as saved. A result without a "saved" key throws and is logged.
                    if (result["saved"] == "false")
                    {
                        POSSPRO_Notifications.Message.Notify(LorroNia.Dictionary.GetDictionaryEntry(result, "error"), "Error", POSSPRO_Notifications.ToastNotificationType.Warning);
                    }
                    else
                    {
                        POSSPRO_Notifications.Message.Notify("Saved", "Success", POSSPRO_Notifications.ToastNotificationType.Success);

                        // The id returned by the save replaces record_id. After this, a record
                        // that was just added counts as existing, and ApplyPermissions applies the
                        // edit and delete rules instead of the add rule. The conversion throws if
                        // the entry is not numeric text.
                        record_id = Convert.ToInt64(LorroNia.Dictionary.GetDictionaryEntry(result, "id"));

                        // The list is reloaded before the form closes, so the owner's grid is
                        // refreshed with list_search_string while this window still holds its
                        // Owner reference.
                        ReloadList();
                        ApplyPermissions();
                        CloseForm();
                    }    
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This is the delete button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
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
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                delete_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// This method casts the Owner property of the form into the related List control and executes 
        /// the list_data_grid.FillDataGrid(list_search_string); to reload the list control after an add,
        /// edit or delete.
        /// </summary>
        private void ReloadList()
        {
            try
            {
                // The cast requires the owner to be a SalesTypesList. Any other owner throws here,
                // and a null owner fails on the next line. Either error is logged and shown, and
                // the form still closes afterwards.
                SalesTypesList list = (SalesTypesList)this.Owner;

                list.FillDataGrid(list_search_string);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                delete_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// This method is called by the delete_btn_Click method to delete the record from the database.
        /// It UserValidatesAction and then passes the record to the DeleteRecord method.
        /// </summary>
        private void DeleteRecord()
        {
            try
            {
                // Declining the confirmation returns before anything is deleted. The caller then
                // turns the delete button back on.
                if (POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Delete?", this, delete_btn) == false)
                {
                    return;
                }

                Dictionary<string, dynamic> result = SolleRia.SalesTypes.DeleteRecord(record_id);

                // The result is dynamic, so "success" must hold a bool at run time. Any other type
                // fails at this point and is logged.
                if (result["success"])
                {
                    // Deletion succeeded, so the list is refreshed before the form closes, the
                    // same order as after a save.
                    POSSPRO_Notifications.Message.Notify("Record Deleted!", "Success", POSSPRO_Notifications.ToastNotificationType.Success);

                    ReloadList();
                    CloseForm();
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify(result["error"], "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This procedure closes the form
        /// </summary>
        private void CloseForm()
        {
            try
            {
                this.Close();

                // Close raises Closing, and Window_Closing does the same owner restore. These
                // steps therefore run twice when the form closes from here, and once when the user
                // closes the window directly.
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

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This event procedure executes when the windows finished loading
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GetListSearchString();
                // On first load record_id is still 0 unless it was set beforehand, so the add
                // permission decides the save button.
                ApplyPermissions();

                description_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The form is closing, make sure parent is enabed and focused
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The owner is made enabled, focusable, visible and focused again so the list can
                // be used once this window is gone.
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

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
