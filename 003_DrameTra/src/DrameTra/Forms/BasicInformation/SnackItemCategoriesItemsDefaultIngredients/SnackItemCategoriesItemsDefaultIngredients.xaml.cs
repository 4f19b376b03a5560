/*
 * A WPF dialog that edits one default-ingredient record, which holds a description and belongs to
 * a snack item category item. The opener sets the record and parent ids with SetRecordIdCategoryId
 * and may fill the description with FillFormRecord. On load, ApplyPermissions decides whether save
 * and delete are enabled. Saving validates the description, highlights failed fields, and then
 * saves the stored record with the form's values laid over it. A successful save or a confirmed
 * delete refreshes the owner's grid and closes the dialog. Every method catches its own
 * exceptions, logs them and shows them in a message box, so no exception reaches the caller.
 */
using Microsoft.Win32;
using ZALTEVIK;
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace DrameTra.Forms.BasicInformation.SnackItemCategoriesItemsDefaultIngredients
{
    /// <summary>
    /// Interaction logic for SnackItemCategoriesItemsDefaultIngredients.xaml
    /// </summary>
    public partial class SnackItemCategoriesItemsDefaultIngredients : Window
    {
        /// <summary>
        /// A record_id of 0 puts the form in add mode; ApplyPermissions and GetFormRecord both read
        /// it, and SaveRecord replaces it with the id the save returns.
        /// </summary>
        public long record_id = 0, snack_item_categories_items_id = 0;
        /// <summary>
        /// Only assigns the two ids, so it must run before the window loads; ApplyPermissions reads
        /// record_id in Window_Loaded.
        /// </summary>
        public void SetRecordIdCategoryId(long recordId, long snackItemCategoriesItemsId)
        {
            try
            {
                record_id = recordId;
                snack_item_categories_items_id = snackItemCategoriesItemsId;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// If InitializeComponent throws, the error is shown but construction still completes.
        /// </summary>
        public SnackItemCategoriesItemsDefaultIngredients()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Copies only the description into the form, then reapplies permissions so the buttons
        /// match the current record_id, which should already be set.
        /// </summary>
        public void FillFormRecord(SnackItemCategoriesItemsDefaultIngredient record)
        {
            try
            {
                description_txt.Text = record.description;
                ApplyPermissions();

                description_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Loads the stored record by record_id and overwrites only the description and parent id,
        /// so every other field keeps its stored value.
        /// </summary>
        public SnackItemCategoriesItemsDefaultIngredient GetFormRecord()
        {
            try
            {
                SnackItemCategoriesItemsDefaultIngredient record = POSSPRO_Models.SnackItemCategoriesItemsDefaultIngredients.LoadRecordById(record_id);
                record.description = description_txt.Text;
                record.snack_item_categories_items_id = snack_item_categories_items_id;
                return record;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // On failure an empty record is returned, and SaveRecord passes it to the save
                // call as it would any other record.
                return new SnackItemCategoriesItemsDefaultIngredient();
            }
        }

        /// <summary>
        /// Sets the buttons for the current mode. In add mode, delete is off and save follows
        /// "add". In edit mode, save and delete follow "edit" and "delete". A missing key throws
        /// and is caught below.
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                var permissions = SolleRia.SnackItemCategoriesItemsDefaultIngredients.LoadPermissions();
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

                // A session that is not the master locks both buttons whatever the permissions
                // say, and marks the title as mirrored.
                if (!Session._POSMaster)
                {
                    save_btn.IsEnabled = delete_btn.IsEnabled = false;
                    form_lbl.Content += " - MIRRORRED FROM SOURCE";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Each key is the control's name so that ErrorsExistShowValidationErrorApplyStyle can
        /// match a reported error back to its text box. A null Text is sent as "".
        /// </summary>
        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("description_txt", description_txt.Text == null ? "" : description_txt.Text);
                return dict;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, string>();
            }
        }
        private void ClearStyles()
        {
            try
            {
                UITextBoxHelper.RemoveTextBoxStyle(description_txt);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Returns true when there are errors and also when an exception occurs, so SaveRecord
        /// skips the save in both cases.
        /// </summary>
        private bool ErrorsExistShowValidationErrorApplyStyle(List<KeyValuePair<string, string>> validationList)
        {
            try
            {
                // Styles are cleared first so a field that now passes loses the highlight from the
                // previous attempt.
                ClearStyles();
                if (validationList.Count > 0)
                {
                    foreach (var validationItem in validationList)
                    {
                        // Only the description_txt key is highlighted, but every entry, whatever
                        // its key, still appears in the notification.
                        if (validationItem.Key.ToString() == "description_txt") { UITextBoxHelper.ChangeTextBoxStyle(description_txt); }
                    }

                    ShowValidationErrorNotification(validationList);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return true;
            }
        }

        /// <summary>
        /// Closing also restores the owner window through CloseForm and Window_Closing.
        /// </summary>
        private void back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseForm();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Joins every error message into one warning toast, each followed by a newline; errors "A"
        /// and "B" give "A\nB\n".
        /// </summary>
        private void ShowValidationErrorNotification(List<KeyValuePair<string, string>> validationErrors)
        {
            try
            {
                if (validationErrors.Count > 0)
                {
                    string notificationMessages = "";
                    foreach (var validationError in validationErrors)
                    {
                        notificationMessages += validationError.Value.ToString() + System.Environment.NewLine;
                    }
                    Message.Notify(notificationMessages, "Warning", ToastNotificationType.Warning);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The IsEnabled check makes a click on a locked button do nothing, and disabling
                // the button during the save blocks a second click from starting another one.
                if (save_btn.IsEnabled)
                {
                    save_btn.IsEnabled = false;
                    SaveRecord();
                    save_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // SaveRecord catches its own exceptions, so this path runs only if an error occurs
                // outside it.
                save_btn.IsEnabled = true;
            }
        }

        private void SaveRecord()
        {
            try
            {
                // The validator returns a list of key and message pairs, and an empty list means
                // the form passes.
                List<KeyValuePair<string, string>> validationList = SolleRia.SnackItemCategoriesItemsDefaultIngredients.ValidateForm(FillValidationList());

                if (!ErrorsExistShowValidationErrorApplyStyle(validationList))
                {
                    Dictionary<string, string> saveResults = SolleRia.SnackItemCategoriesItemsDefaultIngredients.SaveRecord(GetFormRecord());
                    // The result must contain "saved", or the indexer throws. The string "false"
                    // marks a rejected save, and its "error" entry is shown to the user.
                    if (saveResults["saved"] == "false")
                    {
                        Message.Notify(Dictionary.GetDictionaryEntry(saveResults, "error"), "Error", ToastNotificationType.Warning);
                        return;
                    }
                    Message.Notify("Saved", "Success", ToastNotificationType.Success);
                    // The returned id is kept so the following ApplyPermissions sees edit mode
                    // instead of add mode.
                    record_id = Convert.ToInt64(Dictionary.GetDictionaryEntry(saveResults, "id"));
                    // The grid is refreshed before CloseForm while Owner is still in use.
                    ReloadList();
                    ApplyPermissions();
                    CloseForm();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the same guard as the save button, so a locked or already-running delete
                // does nothing.
                if (delete_btn.IsEnabled)
                {
                    delete_btn.IsEnabled = false;
                    DeleteRecord();
                    delete_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                delete_btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// Owner must be the SnackItemCategoriesItems window. Any other owner makes the cast throw,
        /// and a null owner makes the call throw; either way the error is caught and shown here.
        /// </summary>
        private void ReloadList()
        {
            try
            {
                ((SnackItemCategoriesItems.SnackItemCategoriesItems)this.Owner).FillItemsDefaultIngredientsDataGrid();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                delete_btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// Nothing is deleted unless the user confirms. A false result from the delete call leaves
        /// the form open with an error toast.
        /// </summary>
        private void DeleteRecord()
        {
            try
            {
                bool confirmed = Message.UserValidatedAction("Are you sure you want to Delete?", this, delete_btn);
                if (!confirmed) { return; }

                if (SolleRia.SnackItemCategoriesItemsDefaultIngredients.DeleteRecord(record_id))
                {
                    Message.Notify("Record Deleted!", "Success", ToastNotificationType.Success);
                    ReloadList();
                    CloseForm();
                }
                else { Message.Notify("Delete Operation Failed", "Error", ToastNotificationType.Error); }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Close raises Window_Closing, which already restores the owner. The same steps repeat
        /// here, and setting the same values twice has no further effect.
        /// </summary>
        private void CloseForm()
        {
            try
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
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Runs after the opener has set the ids, so the first ApplyPermissions call sees the right
        /// mode.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ApplyPermissions();
                description_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Runs on every close, including the title-bar button, so the owner is re-enabled and
        /// refocused even when the dialog is not closed through CloseForm. The close is never
        /// cancelled.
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
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
