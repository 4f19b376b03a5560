/*
 * Edits one printer setup in a window opened over the printer setup list. The editable fields are
 * an installed printer, a receipt or kitchen type, a description and an enabled flag. On load it
 * copies the list's search text, sets the save and delete buttons from permissions, checks the
 * enabled box and fills both combo boxes, and FillFormRecord puts a stored record into the
 * controls. Saving sends the control values to SolleRia.PrinterSetups for validation, then either
 * highlights the failing controls and lists their messages, or saves the record, refreshes the
 * owner list with the copied search text and closes. Deleting asks for confirmation first, and the
 * methods catch their exceptions, log them and show them in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using POSSPRO_Notifications;
using EVBEVEL;
using static EVBEVEL.UIComboBoxHelper;
using static EVBEVEL.UITextBoxHelper;
using static SolleRia.PrinterSetups;
using static LorroNia.Dictionary;
using SolleRia;
using LorroNia;
using static LorroNia.DBConnect;
using System.Data.SqlClient;
using POSSPRO_Models;
using System.Printing;
using System.Linq.Expressions;

namespace DrameTra.Forms.BasicInformation.PrinterSetups
{
    /// <summary>
    /// Interaction logic for PrinterSetups.xaml
    /// </summary>
    public partial class PrinterSetups : Window
    {
        /// <summary>
        /// Static, so all open instances share it. It holds the list's search text copied at load,
        /// and ReloadList passes it back to the owner's FillDataGrid so the grid keeps its filter
        /// after a save or delete.
        /// </summary>
        public static string list_search_string = "";

        /// <summary>
        /// Zero means a new record, so ApplyPermissions disables delete and uses the "add" right.
        /// GetFormRecord loads by this id, and SaveRecord replaces it with the id the save returns.
        /// </summary>
        public long record_id = 0;
        /// <summary>
        /// A failure while building the XAML controls is logged and shown rather than thrown out of
        /// the constructor.
        /// </summary>
        public PrinterSetups()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }
        /// <summary>
        /// Copies PrinterSetupsList's static search string into this window's static copy. It runs
        /// first in Window_Loaded so that ReloadList later refills the grid with the same filter.
        /// </summary>
        private void GetListSearchString()
        {
            try
            {
                list_search_string = PrinterSetupsList.list_search_string;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// The saved printer name is selected among the installed printers added in Window_Loaded,
        /// so a name not in that list leaves the combo with no selection. Type 1 shows as "Receipt
        /// Printer" and any other number as "Kitchen Printer". The box is checked only for the
        /// string "1". ApplyPermissions runs again so the buttons follow the current record_id.
        /// </summary>
        public void FillFormRecord(POSSPRO_Models.PrinterSetup record)
        {
            try
            {
                printer_cmb.SelectedValue = record.printerName;
                printer_type_cmb.SelectedValue = record.printerType == 1 ? "Receipt Printer" : "Kitchen Printer";
                description_txt.Text = record.description;
                enabled_chkbx.IsChecked = record.enabled == "1";
                ApplyPermissions();
                printer_cmb.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Starts from the object LoadRecordById returns for record_id and overwrites only the four
        /// edited fields, so any other field keeps the value that call gave it. "Receipt Printer"
        /// maps to 1 and anything else to 2, and the check box maps to "1" or "0", mirroring
        /// FillFormRecord. If a combo has no selection, SelectedValue is null, so ToString throws
        /// and an empty PrinterSetup is returned after the error is shown.
        /// </summary>
        public POSSPRO_Models.PrinterSetup GetFormRecord()
        {
            try
            {
                POSSPRO_Models.PrinterSetup record = POSSPRO_Models.PrinterSetups.LoadRecordById(record_id);
                record.printerName = printer_cmb.SelectedValue.ToString();
                record.printerType = printer_type_cmb.SelectedValue.ToString() == "Receipt Printer" ? 1 : 2;
                record.description = description_txt.Text;
                record.enabled = enabled_chkbx.IsChecked == true ? "1" : "0";
                return record;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new POSSPRO_Models.PrinterSetup();
            }
        }
        /// <summary>
        /// Only the enabled box has a default, so a new record starts enabled until FillFormRecord
        /// sets a stored value.
        /// </summary>
        private void FillDefaultValues()
        {
            try
            {
                enabled_chkbx.IsChecked = true;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Expects the permission dictionary to hold the keys "add", "edit" and "delete". With
        /// record_id 0, delete stays off and save follows "add"; otherwise save follows "edit" and
        /// delete follows "delete". A missing key throws, and the catch shows the error, leaving
        /// any button not yet set as it was.
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                Dictionary<string, bool> permissions = SolleRia.PrinterSetups.LoadPermissions();
                if (record_id == 0)//must be a new record
                {
                    delete_btn.IsEnabled = false;
                    save_btn.IsEnabled = permissions["add"];
                    return;
                }
                //else record already exists
                save_btn.IsEnabled = permissions["edit"];
                delete_btn.IsEnabled = permissions["delete"];
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// The keys are control names, which ErrorsExistShowValidationErrorApplyStyle later matches
        /// to pick the control to highlight. A null selection or null text becomes an empty string,
        /// so the validator gets "" rather than null for an empty field.
        /// </summary>
        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                return new Dictionary<string, string>
                {
                    {"printer_cmb",printer_cmb.SelectedValue?.ToString() ?? "" },
                    {"printer_type_cmb",printer_type_cmb.SelectedValue?.ToString() ?? ""},
                    {"description_txt",description_txt.Text??""}
                };
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, string>();
            }
        }
        /// <summary>
        /// Removes the error style from all three validated controls, so a control fixed since the
        /// last attempt loses its highlight.
        /// </summary>
        private void ClearStyles()
        {
            try
            {
                RemoveComboStyle(printer_cmb);
                RemoveComboStyle(printer_type_cmb);
                RemoveTextBoxStyle(description_txt);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Returns true when the save must stop. Styles are cleared first, then each error whose
        /// key names one of the three controls restyles that control; other keys only add their
        /// message to the toast. An exception also returns true, so a failed check blocks the save
        /// instead of letting it through.
        /// </summary>
        private bool ErrorsExistShowValidationErrorApplyStyle(List<KeyValuePair<string, string>> validationList)
        {
            try
            {
                ClearStyles();
                if (validationList.Count > 0)
                {
                    //Apply Styles to properties that have issues
                    foreach (KeyValuePair<string, string> keyValuePair in validationList)
                    {
                        if (keyValuePair.Key.ToString() == "printer_cmb")
                            ChangeComboStyle(printer_cmb);
                        if (keyValuePair.Key.ToString() == "printer_type_cmb")
                            ChangeComboStyle(printer_type_cmb);
                        if (keyValuePair.Key.ToString() == "description_txt")
                            ChangeTextBoxStyle(description_txt);
                    }
                    ShowValidationErrorNotification(validationList);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return true;
            }
        }
        /// <summary>
        /// Closes without saving, and closing brings the owner window back.
        /// </summary>
        private void back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseForm();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Appends each pair's Value followed by a line break, so two errors give one warning toast
        /// with two lines. An empty list shows nothing.
        /// </summary>
        private void ShowValidationErrorNotification(List<KeyValuePair<string, string>> validationErrors)
        {
            try
            {
                if (validationErrors.Count > 0)
                {
                    string error_text = "";
                    foreach (KeyValuePair<string, string> keyValuePair in validationErrors)
                    {
                        error_text += keyValuePair.Value.ToString() + Environment.NewLine;
                    }
                    Message.Notify(error_text, "Warning", ToastNotificationType.Warning);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// The IsEnabled check makes a click do nothing while permissions have the button turned
        /// off. The button is off while SaveRecord runs, and the catch turns it back on so an
        /// exception does not leave it disabled.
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
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                save_btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// Nothing is sent to the controller unless validation returns no errors. On a result with
        /// "saved" equal to "false", the "error" entry is shown and the form stays open with its
        /// values for correction.
        /// </summary>
        private void SaveRecord()
        {
            try
            {
                //Validate The Form Before Inserting / Updating
                List<KeyValuePair<string, string>> validationList = SolleRia.PrinterSetups.ValidateForm(FillValidationList());
                if (ErrorsExistShowValidationErrorApplyStyle(validationList) == false)
                {
                    Dictionary<string, string> dictionary = SolleRia.PrinterSetups.SaveRecord(GetFormRecord());
                    if (dictionary["saved"] == "false")
                    {
                        Message.Notify(LorroNia.Dictionary.GetDictionaryEntry(dictionary, "error"), "Error", ToastNotificationType.Warning);
                        return;
                    }
                    Message.Notify("Saved", "Success", ToastNotificationType.Success);
                    // The returned id turns a new record (id 0) into an existing one, so the
                    // ApplyPermissions call below uses the edit and delete rights.
                    record_id = Convert.ToInt64(LorroNia.Dictionary.GetDictionaryEntry(dictionary, "id"));
                    ReloadList();
                    ApplyPermissions();
                    CloseForm();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Uses the same guard as the save button: it ignores clicks while delete is off, keeps the
        /// button off during DeleteRecord, and re-enables it if an exception escapes.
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
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                delete_btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// Owner must be the PrinterSetupsList window. With no owner or another window type, the
        /// cast or the call throws and the catch shows the error.
        /// </summary>
        private void ReloadList()
        {
            try
            {
                ((PrinterSetupsList)Owner).FillDataGrid(list_search_string);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                delete_btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// Nothing is deleted unless the user confirms the prompt. The controller returns a dynamic
        /// dictionary whose "success" entry is used as a bool and whose "error" entry is shown on
        /// failure. On success the list refreshes before the window closes; on failure the window
        /// stays open.
        /// </summary>
        private void DeleteRecord()
        {
            try
            {
                if (Message.UserValidatedAction("Are you sure you want to Delete?", this, delete_btn) == false)
                {
                    return;
                }

                //Delete the record via the controller
                Dictionary<string, dynamic> dictionary = SolleRia.PrinterSetups.DeleteRecord(record_id);
                if (dictionary["success"])
                {
                    Message.Notify("Record Deleted!", "Success", ToastNotificationType.Success);
                    ReloadList();
                    CloseForm();
                }
                else
                {
                    Message.Notify(dictionary["error"], "Error", ToastNotificationType.Error);
                }

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Close raises Window_Closing, which already restores the owner. The same steps then
        /// repeat here after Close returns, re-enabling, showing and focusing the owner.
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
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// The search text is read first, then permissions are set for the current record_id, the
        /// enabled default applied and the type choices added. Installed printers are enumerated by
        /// name through System.Drawing.Printing, so printer_cmb holds plain name strings that
        /// FillFormRecord can select directly.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GetListSearchString();
                ApplyPermissions();
                FillDefaultValues();
                FillPrinterTypeCombo();
                // Loaded runs inside Show, before the list's FillFormRecord selects the saved name.
                foreach (string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                    printer_cmb.Items.Add(printer);
                printer_cmb.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Items are added in the order the record mapping assumes: "Receipt Printer" is index 0,
        /// the default selection, and matches printer type 1. The finally block calls
        /// CloseDBConnection whether or not the items were added.
        /// </summary>
        private void FillPrinterTypeCombo()
        {
            try
            {
                try
                {
                    printer_type_cmb.Items.Add("Receipt Printer");
                    printer_type_cmb.Items.Add("Kitchen Printer");
                    printer_type_cmb.SelectedIndex = 0;
                }
                catch (Exception ex)
                {
                    Log.LogError(ex);
                    POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                }
            }
            finally
            {
                CloseDBConnection();
            }
        }

        /// <summary>
        /// Runs on any close, including the title bar button, so the owner is re-enabled, shown and
        /// focused even when CloseForm is not used.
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
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
