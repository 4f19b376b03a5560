/*
 * A WPF dialog for creating, editing or deleting one quick-note record: a description tied to a
 * parent item id. The caller passes the ids through SetRecordIdCategoryId and may fill the text
 * with FillFormRecord. When the window loads, ApplyPermissions enables the buttons based on
 * whether the record is new. Saving builds a validation list, checks it with SolleRia, and marks
 * any errors on the text box; if there are none, it saves the record, refreshes the owner's grid
 * and closes. Deleting asks for confirmation, deletes by record_id, refreshes the owner and
 * closes. Every method catches its own exceptions, logs them and shows an error box, so failures
 * never reach the caller.
 */
namespace DrameTra.Forms.BasicInformation.SnackItemCategoriesItemsQuickNotes
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using POSSPRO_Models;
    using LorroNia;
    using POSSPRO_Notifications;
    using EVBEVEL;

    /// <summary>
    /// Interaction logic for SnackItemCategoriesItemsQuickNotes.xaml
    /// </summary>
    public partial class SnackItemCategoriesItemsQuickNotes : Window
    {
        ///
        /// Form Wide Variables
        ///
        public long record_id = 0; // 0 = create
        /// <summary>
        /// Parent id written into every record that GetFormRecord returns; it stays 0 unless
        /// SetRecordIdCategoryId is called.
        /// </summary>
        public long snack_item_categories_items_id = 0;

        ///
        /// Constructor
        ///
        public SnackItemCategoriesItemsQuickNotes() {
            try {
                // If building the XAML fails, the error is logged and shown rather than thrown, so
                // the caller still receives a window instance.
                InitializeComponent();
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        ///
        /// Open The Form So that It Knows The Record Id
        ///
        /// <param name="recordId">The records id.</param>
        public void SetRecordIdCategoryId (long recordId, long snackItemCategoriesItemsId) {
            try {
                // These must be set before the window loads, because Window_Loaded runs
                // ApplyPermissions against record_id, and 0 makes the form behave as a create
                // form.
                record_id = recordId;
                snack_item_categories_items_id = snackItemCategoriesItemsId;
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        ///
        /// Fill The Form
        ///
        public void FillFormRecord (SnackItemCategoriesItemsQuickNote record) {
            try {
                //
                // Fill Form
                //
                description_txt.Text = record.description;

                // Permissions are recalculated from the current record_id; this happens here and
                // again in Window_Loaded.
                ApplyPermissions();
                description_txt.Focus();
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        ///
        /// Gets The Form Record
        ///
        public SnackItemCategoriesItemsQuickNote GetFormRecord () {
            try {
                // Starts from the object LoadRecordById returns for record_id, so only the
                // description and parent id are overwritten here, and any other fields it carries
                // pass to the save unchanged.
                SnackItemCategoriesItemsQuickNote recordToSave = POSSPRO_Models.SnackItemCategoriesItemsQuickNotes.LoadRecordById(record_id);
                //
                // Modify Record & Save
                //
                recordToSave.description = description_txt.Text;
                recordToSave.snack_item_categories_items_id = snack_item_categories_items_id;
                return recordToSave;
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // On failure an empty record is returned instead of null, so SaveRecord would
                // still hand an object to the save call.
                return new SnackItemCategoriesItemsQuickNote();
            }
        }

        ///
        /// Apply Permissions if Not POS_MASTER
        ///
        private void ApplyPermissions () {
            try {
                // The dictionary must hold the keys "add", "edit" and "delete"; a missing key
                // throws KeyNotFoundException, which the catch reports, leaving any buttons not
                // yet set in their previous state.
                Dictionary<string, bool> permissions = SolleRia.SnackItemCategoriesItemsQuickNotes.LoadPermissions();

                // Is New Record
                if (record_id == 0) {
                    // A new record has nothing stored yet, so delete is always off and only the
                    // add permission decides save.
                    delete_btn.IsEnabled = false;
                    save_btn.IsEnabled = permissions["add"];
                } else {
                    save_btn.IsEnabled = permissions["edit"];
                    delete_btn.IsEnabled = permissions["delete"];
                }

                // If Terminal Not POS_MASTER Only Allow VIEW
                if(!Session._POSMaster) {
                    // This overrides both buttons whatever the permissions say, and the label
                    // suffix is appended again on each call.
                    save_btn.IsEnabled = delete_btn.IsEnabled = false;
                    form_lbl.Content += " - MIRRORRED FROM SOURCE";
                }
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        ///
        /// Create A Validation List
        ///
        private Dictionary<string, string> FillValidationList () {
            try {
                // Keys are control names so validation results can be mapped back to the matching
                // text box; null text is sent as an empty string.
                Dictionary<string, string> validations = new Dictionary<string, string>() {
                    { "description_txt", description_txt.Text ?? "" }
                };

                return validations;
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, string>();
            }
        }

        //
        // Clear Validation Styles On Controls
        //
        private void ClearStyles () {
            try {
                // TextBox
                UITextBoxHelper.RemoveTextBoxStyle(description_txt);
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        //
        // Apply Validation Styles If Any.
        //
        private bool ErrorsExistShowValidationErrorApplyStyle (List<KeyValuePair<string, string>> validationList) {
            try {
                // Clearing first means a field that was fixed since the last attempt loses its
                // error style.
                ClearStyles();

                if(validationList.Count > 0) {
                    foreach(KeyValuePair<string, string> validation in validationList) {

                        // TextBox
                        if(validation.Key.ToString() == "description_txt") {
                           // Only the "description_txt" key gets a style; entries with other keys
                           // still reach the notification.
                           UITextBoxHelper.ChangeTextBoxStyle(description_txt);
                        }
                    }

                    ShowValidationErrorNotification(validationList);
                    return true;
                } else {
                    return false;
                }
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // Returning true on an exception makes SaveRecord treat the failure as a
                // validation error and skip the save.
                return true;
            }
        }

        ///
        /// Close This Form
        ///
        private void back_Click (object sender, RoutedEventArgs e) {
            try {
                CloseForm();
            } catch(Exception ecp) {
                Log.LogError(ecp);
                POSSPRO_Notifications.Message.Show(this, ecp.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        ///
        /// Show Validation Errors
        ///
        private void ShowValidationErrorNotification (List<KeyValuePair<string, string>> validationErrors) {
            try {
                if(validationErrors.Count > 0) {
                    string errors = "";
                    foreach(KeyValuePair<string, string> error in validationErrors) {
                        // Each message goes on its own line; for example, two errors "A" and "B"
                        // produce "A", a newline, "B", a newline.
                        errors += error.Value.ToString() + Environment.NewLine;
                    }

                    // Shown as a warning toast rather than a modal box, so the user can correct
                    // the field straight away.
                    POSSPRO_Notifications.Message.Notify(errors, "Warning", ToastNotificationType.Warning);
                }
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        //
        // Events, Saving, Deleting Etc
        //

        ///
        /// Save Button Event
        ///
        private void save_btn_Click (object sender, RoutedEventArgs e) {
            try {
                // Disabling the button while saving stops a second click from starting another
                // save before this one finishes.
                if(save_btn.IsEnabled) {
                    save_btn.IsEnabled = false;
                    SaveRecord();
                    save_btn.IsEnabled = true;
                }
            } catch(Exception ecp) {
                Log.LogError(ecp);
                POSSPRO_Notifications.Message.Show(this, ecp.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                save_btn.IsEnabled = true;
            }
        }

        ///
        /// Save The Current Record
        ///
        private void SaveRecord () {
            try {
                // ValidateForm returns pairs of control name and message; an empty list means the
                // input passed.
                List<KeyValuePair<string, string>> validations = SolleRia.SnackItemCategoriesItemsQuickNotes.ValidateForm(FillValidationList());

                if(!ErrorsExistShowValidationErrorApplyStyle(validations)) {
                    // The result dictionary is read for "saved", "error" and "id".
                    Dictionary<String, String> record = SolleRia.SnackItemCategoriesItemsQuickNotes.SaveRecord(GetFormRecord());

                    // Only the exact string "false" counts as failure, and any other value is
                    // handled as success; a missing "saved" key throws and is reported by the
                    // catch.
                    if(record["saved"] == "false") {
                        POSSPRO_Notifications.Message.Notify(Dictionary.GetDictionaryEntry(record, "error"), "Error", ToastNotificationType.Warning);
                    } else {
                        POSSPRO_Notifications.Message.Notify("Saved", "Success", ToastNotificationType.Success);

                        // Set Record Id
                        record_id = Convert.ToInt64(Dictionary.GetDictionaryEntry(record, "id"));
                        // The owner's grid is refreshed before this window closes so the list
                        // shows the saved note.
                        ReloadList();
                        // Reset Permissions & Form
                        ApplyPermissions();
                        CloseForm();
                    }
                }
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        ///
        /// Delete Button Event
        ///
        private void delete_btn_Click (object sender, RoutedEventArgs e) {
            try {
                if(delete_btn.IsEnabled) {
                    delete_btn.IsEnabled = false;
                    DeleteRecord();
                    delete_btn.IsEnabled = true;
                }
            } catch(Exception ecp) {
                Log.LogError(ecp);
                POSSPRO_Notifications.Message.Show(this, ecp.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                delete_btn.IsEnabled = true;
            }
        }

        ///
        /// Reload The List
        ///
        private void ReloadList () {
            try {
                // The cast requires Owner to be the SnackItemCategoriesItems form; any other owner
                // throws InvalidCastException, and a null owner throws on the next line, both
                // caught below.
                Forms.BasicInformation.SnackItemCategoriesItems.SnackItemCategoriesItems SnackItemCategoriesItems = (Forms.BasicInformation.SnackItemCategoriesItems.SnackItemCategoriesItems)this.Owner;
                SnackItemCategoriesItems.FillItemsQuickNotesDataGrid();
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                delete_btn.IsEnabled = true;
            }
        }

        ///
        /// Delete Currenet Records 
        ///
        private void DeleteRecord () {
            try {
                // The confirmation dialog is anchored to the delete button; declining returns
                // without any change.
                bool validatedByUser = POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Delete?", this, delete_btn);

                //
                // User Didnt Confirm
                //
                if(!validatedByUser) {
                    return;
                }

                // This is reached only for stored records through the button, since
                // ApplyPermissions disables delete when record_id is 0; false means the delete did
                // not happen and the form stays open.
                if(SolleRia.SnackItemCategoriesItemsQuickNotes.DeleteRecord(record_id)) {
                    POSSPRO_Notifications.Message.Notify("Record Deleted!", "Success", ToastNotificationType.Success);
                    // The grid is refreshed only after a successful delete, so a failed attempt
                    // leaves the owner's list untouched.
                    ReloadList();

                    CloseForm();
                } else {
                    POSSPRO_Notifications.Message.Notify("Delete Operation Failed", "Error", ToastNotificationType.Error);
                }
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        ///
        /// Perform All Needed Actions To Close This Form
        ///
        private void CloseForm () {
            // Close also raises Window_Closing, which performs the same owner restore, so the
            // steps below run twice; they only set state and show or focus the owner, so repeating
            // them changes nothing further.
            try {
                //
                // Close This Window
                //
                this.Close();

                //
                // Show Owner
                //
                if(this.Owner != null) {
                    // These undo a disabled, unfocusable or hidden owner so the user returns to a
                    // usable parent window.
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            } catch(Exception e) {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        ///
        /// Window Loaded
        ///
        private void Window_Loaded (object sender, RoutedEventArgs e) {
            try {
                // Permissions are evaluated once the window is shown, using whatever ids were set
                // before it opened.
                ApplyPermissions();
                description_txt.Focus();
            } catch(Exception ecp) {
                Log.LogError(ecp);
                POSSPRO_Notifications.Message.Show(this, ecp.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Runs for every close, including the title-bar button, so the owner is restored even when
        /// CloseForm is bypassed; e.Cancel is never set, so closing is never blocked.
        /// </summary>
        private void Window_Closing (object sender, System.ComponentModel.CancelEventArgs e) {
            try {
                //
                // Show Owner
                //
                if(this.Owner != null) {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            } catch(Exception ecp) {
                Log.LogError(ecp);
                POSSPRO_Notifications.Message.Show(this, ecp.ToString(), ("POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
