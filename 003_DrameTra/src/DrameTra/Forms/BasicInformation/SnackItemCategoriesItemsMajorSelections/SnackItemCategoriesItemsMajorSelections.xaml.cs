/*
 * A WPF dialog for editing one major selection that belongs to a snack item category item, with a
 * single description field. The caller sets the record id and parent id first, then the window
 * fills the field, enables buttons from permissions and lets the user save or delete. Save runs
 * validation, writes the record and refreshes the owner's grid; delete asks for confirmation and
 * also refreshes the owner. Both then close the dialog and hand focus back to the owner window.
 * Each method catches its own exceptions, logs them and shows an error box titled with the method
 * name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;

namespace DrameTra.Forms.BasicInformation.SnackItemCategoriesItemsMajorSelections
{
    public partial class SnackItemCategoriesItemsMajorSelections : Window
    {
        /// <summary>
        /// Id of the record being edited; 0 marks a new record, which ApplyPermissions and
        /// GetFormRecord rely on. SaveRecord replaces it with the id returned by the save.
        /// </summary>
        public long record_id = 0;
        /// <summary>
        /// Parent id copied into every record built by GetFormRecord, so a saved selection stays
        /// linked to the item it was opened from.
        /// </summary>
        public long snack_item_categories_items_id = 0;

        /// <summary>
        /// Must run before the window loads and before FillFormRecord, because ApplyPermissions and
        /// GetFormRecord read both fields.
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
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public SnackItemCategoriesItemsMajorSelections()
        {
            try
            {
                // Builds the XAML controls (description_txt, save_btn, delete_btn, form_lbl) that
                // every other method uses.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Copies only the description into the form; record_id is not set here, so the caller's
        /// earlier SetRecordIdCategoryId decides whether permissions treat this as an add or an
        /// edit.
        /// </summary>
        public void FillFormRecord(SnackItemCategoriesItemsMajorSelection record)
        {
            try
            {
                description_txt.Text = record.description;

                // Re-run after filling, so the buttons match the current record_id rather than
                // whatever state the window opened with.
                ApplyPermissions();

                description_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Loads the stored record by record_id and overwrites only its description and parent id,
        /// so any other fields of an existing record are kept as loaded when it is saved back.
        /// </summary>
        public SnackItemCategoriesItemsMajorSelection GetFormRecord()
        {
            try
            {
                SnackItemCategoriesItemsMajorSelection record = POSSPRO_Models.SnackItemCategoriesItemsMajorSelections.LoadRecordById(record_id);
                record.description = description_txt.Text;
                record.snack_item_categories_items_id = snack_item_categories_items_id;
                return record;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new SnackItemCategoriesItemsMajorSelection();
            }
        }

        /// <summary>
        /// Sets the button states from the permission dictionary. For example, with record_id 0 and
        /// "add" true, save is enabled and delete is disabled. With record_id 5, "edit" false and
        /// "delete" true, save is disabled and delete is enabled.
        /// </summary>
        void ApplyPermissions()
        {
            try
            {
                // Indexing a key missing from this dictionary throws KeyNotFoundException, which
                // lands in the catch below with the buttons only partly set.
                Dictionary<string, bool> permissions = SolleRia.SnackItemCategoriesItemsMajorSelections.LoadPermissions();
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
                // When Session._POSMaster is false, this overrides every permission above, so
                // neither button can be used, and the label gets a suffix.
                if (!Session._POSMaster)
                {
                    save_btn.IsEnabled = delete_btn.IsEnabled = false;
                    form_lbl.Content += " - MIRRORRED FROM SOURCE";
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The key must be the control name "description_txt", because
        /// ErrorsExistShowValidationErrorApplyStyle matches on that same string to decide which box
        /// to highlight.
        /// </summary>
        Dictionary<string, string> FillValidationList()
        {
            try
            {
                Dictionary<string, string> validationList = new Dictionary<string, string>();
                // Null text is sent as an empty string, so the validator always receives a value
                // for the field.
                validationList.Add("description_txt", description_txt.Text == null ? "" : description_txt.Text);
                return validationList;
            } catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, string>();
            }
        }

        void ClearStyles()
        {
            try
            {
                UITextBoxHelper.RemoveTextBoxStyle(description_txt);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Returns true when saving must stop. Styles are cleared first so a field fixed since the
        /// last attempt loses its error highlight. Then each failing field is highlighted and all
        /// messages are shown together.
        /// </summary>
        bool ErrorsExistShowValidationErrorApplyStyle(List<KeyValuePair<string, string>> validationList)
        {
            try
            {
                ClearStyles();

                if (validationList.Count > 0)
                {
                    foreach (KeyValuePair<string, string> entry in validationList)
                    {
                        if (entry.Key.ToString() == "description_txt")
                        {
                            UITextBoxHelper.ChangeTextBoxStyle(description_txt);
                        }
                    }
                    ShowValidationErrorNotification(validationList);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // Returning true on an exception keeps SaveRecord from saving after a validation
                // step that did not finish.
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
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Joins every error message with a line break after each, so errors "A" and "B" become one
        /// warning toast reading "A", newline, "B", newline.
        /// </summary>
        void ShowValidationErrorNotification(List<KeyValuePair<string, string>> validationErrors)
        {
            try
            {
                if (validationErrors.Count > 0)
                {
                    string message = "";
                    foreach (KeyValuePair<string, string> keyValuePair in validationErrors)
                    {
                        message = message + keyValuePair.Value.ToString() + Environment.NewLine;
                    }
                    Message.Notify(message, "Warning", ToastNotificationType.Warning);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The button is disabled while saving so a second click during the save finds IsEnabled
        /// false and is ignored. The IsEnabled check also keeps the handler from saving when
        /// permissions have disabled the button.
        /// </summary>
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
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
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // SaveRecord handles its own exceptions, so this path only runs if something
                // outside it throws; re-enabling keeps the button usable.
                save_btn.IsEnabled = true;
            }
        }

        void SaveRecord()
        {
            try
            {
                // Validation happens before any write; GetFormRecord is only called once the form
                // has passed.
                List<KeyValuePair<string, string>> validationResults = SolleRia.SnackItemCategoriesItemsMajorSelections.ValidateForm(FillValidationList());
                if (!ErrorsExistShowValidationErrorApplyStyle(validationResults))
                {
                    Dictionary<string, string> saveResults = SolleRia.SnackItemCategoriesItemsMajorSelections.SaveRecord(GetFormRecord());
                    // The result is checked as the string "false"; on failure the error entry is
                    // shown and the form stays open for correction.
                    if (saveResults["saved"] == "false")
                    {
                        Message.Notify(Dictionary.GetDictionaryEntry(saveResults, "error"), "Error", ToastNotificationType.Warning);
                        return;
                    } 

                    Message.Notify("Saved", "Success", ToastNotificationType.Success);
                    // Storing the returned id makes the following ApplyPermissions treat the form
                    // as an existing record.
                    record_id = Convert.ToInt64(Dictionary.GetDictionaryEntry(saveResults, "id"));
                    // Refreshes the owner's grid before closing, so the new or changed row is
                    // visible when focus returns there.
                    ReloadList();
                    ApplyPermissions();
                    CloseForm();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Same re-entry guard as save_btn_Click, applied to the delete button.
        /// </summary>
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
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
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                delete_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Casts Owner to the SnackItemCategoriesItems window to refresh its major-selections grid.
        /// An owner of another type, or none, throws and is caught here, so the dialog still
        /// closes.
        /// </summary>
        void ReloadList()
        {
            try
            {
                ((Forms.BasicInformation.SnackItemCategoriesItems.SnackItemCategoriesItems)this.Owner).FillItemsMajorSelectionsDataGrid();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                delete_btn.IsEnabled = true;
            }
        }

        void DeleteRecord()
        {
            try
            {
                // Asks the user to confirm; if they decline, nothing is deleted and the form stays
                // open.
                if (!Message.UserValidatedAction("Are you sure you want to Delete?", this, delete_btn))
                {
                    return;
                }
                // Deletes by record_id. On success the owner grid is refreshed and the dialog
                // closes; on failure only an error toast is shown and the form stays open.
                if (SolleRia.SnackItemCategoriesItemsMajorSelections.DeleteRecord(record_id))
                {
                    Message.Notify("Record Deleted!", "Success", ToastNotificationType.Success);
                    ReloadList();
                    CloseForm();
                }
                else
                {
                    Message.Notify("Delete Operation Failed", "Error", ToastNotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Closes this window, then re-enables, shows and focuses the owner so control passes back
        /// to the list window.
        /// </summary>
        void CloseForm()
        {
            try
            {
                this.Close();
                // A dialog opened without an owner just closes.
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
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }



        /// <summary>
        /// Applies permissions on load using the ids set before Show, then puts the cursor in the
        /// description box.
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
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Repeats the owner restore from CloseForm, so any close that raises this handler also
        /// hands control back to the owner, not only closes through back, save or delete.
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
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
