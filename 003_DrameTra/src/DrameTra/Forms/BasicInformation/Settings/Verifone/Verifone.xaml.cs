/*
 * Drives a WPF settings window for a payment terminal. It loads three system preferences and hides
 * every setting behind a password prompt. Once the typed password matches the stored one, it fills
 * the IP and machine-label fields and enables the terminal commands. Each command handler follows
 * the same path: guard on its own button's IsEnabled and disable it, ask for confirmation, check
 * the form with FormIsValid, open a loader, run a VerifoneHelper call on a worker thread,
 * interpret the returned string dictionary with one of the response helpers, then close the
 * loader. Registration and unregistration also write the returned values into system preferences
 * and LorroNia.Session through UpdatePreference, then reload the form so button states follow the
 * stored machine label.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using POSSPRO_Verifone;

namespace DrameTra.Forms.BasicInformation.Settings.Verifone
{
    /// <summary>
    /// Interaction logic for Verifone.xaml
    /// </summary>
    public partial class Verifone : Window
    {
        /// <summary>
        /// Holds the preferences loaded by FetchPreferences, keyed by description. It starts empty,
        /// so reading a key such as "VerifoneSettingsFormPassword" before a load has filled it
        /// throws KeyNotFoundException, which the callers' catch blocks log and show.
        /// </summary>
        private Dictionary<string, POSSPRO_Models.SystemPreference> preferences = new Dictionary<string, POSSPRO_Models.SystemPreference>();

        /// <summary>
        /// Builds the window in the locked state. Components come first because the later steps
        /// touch named controls, then the preferences are loaded, then the password prompt
        /// collapses the settings panels and disables the command buttons.
        /// </summary>
        public Verifone()
        {
            try
            {
                //Intializing Form Components
                InitializeComponent();

                //Retrieving the System Preferences from the Database
                FetchPreferences();

                //Display Password Field
                ShowPasswordField(true);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                // Every catch block in this window follows this pattern: the exception is logged
                // through LorroNia.Log.LogError, then shown in a dialog whose title is the fixed
                // prefix followed by MethodBase.GetCurrentMethod().Name.
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Retrieving the System Preferences from the Databse.
        /// </summary>
        private void FetchPreferences()
        {
            // Errors here are caught locally, so the constructor and LoadFormData carry on with
            // whatever dictionary the field already held.
            try
            {
                // Only these three descriptions are requested, and later code reads exactly these
                // keys from the result, so any new key read elsewhere must also be added to this
                // list.
                List<string> requiredPreferences = new List<string> { "VerifoneIp", "VerifoneMacLabel", "VerifoneSettingsFormPassword" };
                // Replaces the whole dictionary rather than merging into it, so each call reflects
                // the database at that moment. If this call throws, the assignment does not happen
                // and the previous dictionary stays in place.
                preferences = POSSPRO_Models.SystemPreferences.LoadRecordsByDescription(requiredPreferences);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Handles Functionality When Back Button Click Event Fires
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes this window, then brings the owner back: it is re-enabled, made
                // focusable, shown and focused. With no owner, the window just closes.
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
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Shows/Hides the Password Field and Disables/Enables Rest of the elements in the Form.
        /// </summary>
        /// <param name="show"></param>
        private void ShowPasswordField(Boolean show)
        {
            // One flag drives the whole form. show = true disables the fourteen chained controls
            // (the IP box, the label box and the command buttons) and shows only the password
            // panel; show = false reverses both. Buttons outside the chain, such as
            // open_session_btn, get_counter_btn, capture_btn, get_param_btn and set_param_btn,
            // keep their current IsEnabled value either way.
            try
            {
                //Enabling/Disabling Fields
                save_btn.IsEnabled = ip_txt.IsEnabled = mac_label_txt.IsEnabled = register_btn.IsEnabled = unregister_btn.IsEnabled = unregister_all_btn.IsEnabled = test_mac_btn.IsEnabled = close_session_btn.IsEnabled = cancel_btn.IsEnabled = reboot_btn.IsEnabled = daily_report_btn.IsEnabled = status_btn.IsEnabled = set_time_btn.IsEnabled = last_trans_btn.IsEnabled = !show;

                //Showing/hiding Relevant Fields
                terminal_ip_sp.Visibility = machine_label_sp.Visibility = syncCode_lb_sp.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
                // The password panel is always set to the opposite of the three settings panels,
                // so after this call exactly one of the two groups is visible. Focus then goes to
                // the password box when locking and to the IP box when unlocking.
                password_sp.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

                //Setting Focus
                if (show)
                    password_txt.Focus();
                else
                    ip_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Loads Form Data on Form Load
        /// </summary>
        private void LoadFormData()
        {
            // Refreshes the preferences from the database first, so the fields show the stored
            // values, including any just written by a command handler, rather than the copy loaded
            // in the constructor.
            try
            {
                //Retrieving the System Preferences from the Database
                FetchPreferences();

                // Both lookups use the dictionary indexer, so a preference missing from the result
                // throws KeyNotFoundException here and leaves the fields and buttons as they were.
                ip_txt.Text = this.preferences["VerifoneIp"].preferenceValue;
                mac_label_txt.Text = this.preferences["VerifoneMacLabel"].preferenceValue;

                // The machine label decides the registration state. An empty label enables
                // register_btn and, through the next nine lines, disables unregister_btn and the
                // eight terminal commands; a non-empty label does the reverse. For example, after
                // a successful unregister writes "" to the label, register_btn becomes enabled and
                // the other nine become disabled.
                register_btn.IsEnabled = string.IsNullOrEmpty(mac_label_txt.Text);
                unregister_btn.IsEnabled = !string.IsNullOrEmpty(mac_label_txt.Text);
                test_mac_btn.IsEnabled = !string.IsNullOrEmpty(mac_label_txt.Text);
                close_session_btn.IsEnabled = !string.IsNullOrEmpty(mac_label_txt.Text);
                cancel_btn.IsEnabled = !string.IsNullOrEmpty(mac_label_txt.Text);
                reboot_btn.IsEnabled = !string.IsNullOrEmpty(mac_label_txt.Text);
                daily_report_btn.IsEnabled = !string.IsNullOrEmpty(mac_label_txt.Text);
                status_btn.IsEnabled = !string.IsNullOrEmpty(mac_label_txt.Text);
                set_time_btn.IsEnabled = !string.IsNullOrEmpty(mac_label_txt.Text);
                // save_btn, unregister_all_btn and the two text boxes are not touched here, so
                // they keep the enabled state that ShowPasswordField(false) gave them.
                last_trans_btn.IsEnabled = !string.IsNullOrEmpty(mac_label_txt.Text);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Checks only whether the text boxes are empty, so a whitespace-only value passes. On
        /// failure it shows a toast and re-enables the button passed as sender. Every caller
        /// disables its button before calling and passes that button, which is cast with as Button.
        /// </summary>
        private bool FormIsValid(object sender, bool machineLabelRequired)
        {
            Button btn = sender as Button;
            if (string.IsNullOrEmpty(ip_txt.Text))
            {
                POSSPRO_Notifications.Message.Notify("Terminal IP Cannot be Null", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                // Handlers without a finally block, such as test_mac_btn_Click and
                // register_btn_Click, depend on this line to get their button back after a
                // validation failure.
                btn.IsEnabled = true;
                return false;
            }

            else if (machineLabelRequired && string.IsNullOrEmpty(mac_label_txt.Text))
            {
                // The machine label is checked only when machineLabelRequired is true, which among
                // the handlers here is only unregister_btn_Click.
                POSSPRO_Notifications.Message.Notify($"Machine Label Cannot be Null{Environment.NewLine}POS Should be registered before attempting to Unregister!", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                btn.IsEnabled = true;
                return false;
            }

            // Returns true without touching the button, leaving it disabled for the caller's own
            // flow to re-enable.
            return true;
        }

        /// <summary>
        /// Writes the IP box to the "VerifoneIp" preference. This method copies the value into
        /// LorroNia.Session.VerifoneIP only when the database write reports success.
        /// </summary>
        private void UpdateVerifoneIP(bool showMessage = true)
        {
            if (UpdatePreference("VerifoneIp", ip_txt.Text, "Verifone IP Save Operation Failed"))
                LorroNia.Session.VerifoneIP = ip_txt.Text;
            // UpdateVerifonePreferences passes false so that registration shows only its overall
            // response toast; the save button passes true.
            if (showMessage)
                POSSPRO_Notifications.Message.Notify("IP Address Saved", "Saved", POSSPRO_Notifications.ToastNotificationType.Success);
        }

        /// <summary>
        /// Runs after a successful register response and writes four preferences in order: the
        /// current IP, MAC_KEY and MAC_LABEL from the response, and a counter reset to "1". Each
        /// write is independent, so one failure shows its own toast while the others still run. A
        /// key missing from the response is stored as an empty string.
        /// </summary>
        private void UpdateVerifonePreferences(Dictionary<string, string> verifoneResponse)
        {
            UpdateVerifoneIP(false);
            // The session value is set only after its preference write succeeds, which keeps
            // LorroNia.Session and the database in step for each key.
            if (UpdatePreference("VerifoneMacKey", verifoneResponse.ContainsKey("MAC_KEY") ? verifoneResponse["MAC_KEY"] : "", "Verifone MAC_KEY Save Operation Failed"))
                LorroNia.Session.VerifoneMacKey = verifoneResponse.ContainsKey("MAC_KEY") ? verifoneResponse["MAC_KEY"] : "";
            if (UpdatePreference("VerifoneMacLabel", verifoneResponse.ContainsKey("MAC_LABEL") ? verifoneResponse["MAC_LABEL"] : "", "Verifone MAC_LABEL Save Operation Failed"))
                LorroNia.Session.VerifoneMacLabel = verifoneResponse.ContainsKey("MAC_LABEL") ? verifoneResponse["MAC_LABEL"] : "";
            // The counter restarts at "1" on each registration. test_verifone_capture later
            // advances it through SystemPreferences.IncrementVerifoneCounter.
            if (UpdatePreference("VerifoneCounter", "1", "Verifone Counter Save Operation Failed"))
                LorroNia.Session.VerifoneCounter = "1";
        }

        /// <summary>
        /// Runs after a successful unregister or unregister-all. It clears the key, label and
        /// counter preferences and their session copies to empty strings but leaves the IP alone,
        /// so later commands still pass FormIsValid. Because the label becomes empty, the
        /// LoadFormData call that follows re-enables register_btn.
        /// </summary>
        private void RemoveVerifonePreferences(Dictionary<string, string> verifoneResponse)
        {
            if (UpdatePreference("VerifoneMacKey", "", "Verifone MAC_KEY Save Operation Failed"))
                LorroNia.Session.VerifoneMacKey = "";
            if (UpdatePreference("VerifoneMacLabel", "", "Verifone MAC_LABEL Save Operation Failed"))
                LorroNia.Session.VerifoneMacLabel = "";
            if (UpdatePreference("VerifoneCounter", "", "Verifone Counter Save Operation Failed"))
                LorroNia.Session.VerifoneCounter = "";
        }

        /// <summary>
        /// Updates System Preferences and Displays Message.
        /// </summary>
        /// <param name="preferenceName"></param>
        /// <param name="preferenceValue"></param>
        /// <param name="messageWhenUpdateFails"></param>
        /// <returns></returns>
        private bool UpdatePreference(string preferenceName, string preferenceValue, string messageWhenUpdateFails)
        {
            // Returns the result of SystemPreferences.UpdatePreference unchanged, adding an error
            // toast with messageWhenUpdateFails when it is false. That leaves callers to decide
            // only what to do with the session copy.
            if (POSSPRO_Models.SystemPreferences.UpdatePreference(preferenceName, preferenceValue))
                return true;
            else
            {
                POSSPRO_Notifications.Message.Notify(messageWhenUpdateFails, "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                return false;
            }
        }

        /// <summary>
        /// Judges a capture response. Success means RESULT_CODE equals the string "4", unlike the
        /// "-1" used by ResponseSuccessfull, so capture responses must go through this method. On
        /// success it shows a toast with RESPONSE_TEXT as text and TERMINATION_STATUS as title
        /// unless showSuccessNotification is false. Any other code, a missing RESULT_CODE or an
        /// exception gives an error dialog and false.
        /// </summary>
        private bool CaptureResponseSuccessfull(Dictionary<string, string> response, bool showSuccessNotification = true)
        {
            try
            {
                if (response.ContainsKey("RESULT_CODE"))
                {
                    // The string comparison is ordinal and exact, so " 4" or "04" counts as a
                    // failure.
                    if (response["RESULT_CODE"] == "4")
                    {
                        if (showSuccessNotification)
                            POSSPRO_Notifications.Message.Notify(LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT"), LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS"), POSSPRO_Notifications.ToastNotificationType.Success);
                        // Returns true even when the toast is suppressed, so a caller can act on
                        // the result without showing anything.
                        return true;
                    }
                    else
                    {
                        // The error text has four lines, RESULT_CODE, RESULT, RESPONSE_TEXT and
                        // TERMINATION_STATUS, each read through
                        // LorroNia.Dictionary.GetDictionaryEntry rather than the indexer.
                        string message1 = LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                        POSSPRO_Notifications.Message.Show(this, message1, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                        return false;
                    }
                }
                else
                {
                    // Reached when the response has no RESULT_CODE at all. The same four-line
                    // dialog is built, so its first line is whatever GetDictionaryEntry returns
                    // for that key.
                    string message2 = LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                            LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                            LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                            LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                    POSSPRO_Notifications.Message.Show(this, message2, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // A null response throws on ContainsKey and ends up here, so callers get false
                // instead of an exception.
                return false;
            }
        }

        /// <summary>
        /// The general success test for terminal commands, where RESULT_CODE "-1" means success.
        /// For example, RESULT_CODE "-1", RESPONSE_TEXT "A" and TERMINATION_STATUS "B" return true
        /// and show a success toast with text "A" under title "B". RESULT_CODE "5" returns false
        /// and shows a dialog with the lines "5", the RESULT value, "A" and "B".
        /// showSuccessNotification = false hides only the success toast, never the error dialog.
        /// </summary>
        private bool ResponseSuccessfull(Dictionary<string, string> response, bool showSuccessNotification = true)
        {
            try
            {
                if (response.ContainsKey("RESULT_CODE"))
                {
                    // Only the exact string "-1" counts here, so a RESULT_CODE of "4", which
                    // CaptureResponseSuccessfull accepts, is a failure in this method.
                    if (response["RESULT_CODE"] == "-1")
                    {
                        if (showSuccessNotification)
                            POSSPRO_Notifications.Message.Notify(LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT"), LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS"), POSSPRO_Notifications.ToastNotificationType.Success);
                        return true;
                    }
                    else
                    {
                        string message1 = LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                        POSSPRO_Notifications.Message.Show(this, message1, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                        return false;
                    }
                }
                else
                {
                    // Same dialog as the branch above, used when RESULT_CODE is missing entirely.
                    string message2 = LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                            LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                            LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                            LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                    POSSPRO_Notifications.Message.Show(this, message2, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
        }

        /// <summary>
        /// Status variant of ResponseSuccessfull. On RESULT_CODE "-1" it shows an information
        /// dialog instead of a toast, listing SECONDARY_DATA both raw and as decoded by
        /// VerifoneHelper.DecodeStatusDataCode, followed by the session and device fields. Other
        /// results get the same four-line error dialog.
        /// </summary>
        public bool DisplayStatusResponse(Dictionary<string, string> response)
        {
            try
            {
                if (response.ContainsKey("RESULT_CODE"))
                {
                    if (response["RESULT_CODE"] == "-1")
                    {
                        // SECONDARY_DATA is read twice, once to display it and once to pass it to
                        // the decoder, so both lines reflect the same value.
                        string message1 = "SECONDARY DATA CODE: " + LorroNia.Dictionary.GetDictionaryEntry(response, "SECONDARY_DATA") + Environment.NewLine +
                                    "SECONDARY DATA DESCRIPTION: " + VerifoneHelper.DecodeStatusDataCode(LorroNia.Dictionary.GetDictionaryEntry(response, "SECONDARY_DATA")) + Environment.NewLine +
                                    "MACHINE LABEL IN SESSION: " + LorroNia.Dictionary.GetDictionaryEntry(response, "MACLABEL_IN_SESSION") + Environment.NewLine +
                                    "SESSION DURATION: " + LorroNia.Dictionary.GetDictionaryEntry(response, "SESSION_DURATION") + Environment.NewLine +
                                    "INVOICE SESSION: " + LorroNia.Dictionary.GetDictionaryEntry(response, "INVOICE_SESSION") + Environment.NewLine +
                                    "DEVICE NAME: " + LorroNia.Dictionary.GetDictionaryEntry(response, "DEVICENAME") + Environment.NewLine +
                                "SERIAL NUMBER: " + LorroNia.Dictionary.GetDictionaryEntry(response, "SERIALNUMBER") + Environment.NewLine;
                        POSSPRO_Notifications.Message.Show(this, message1, "Status Information", MessageBoxButton.OK, MessageBoxImage.Information, "OK", "", "", "", false);
                        return true;
                    }
                    else
                    {
                        string message1 = LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                    LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                    LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                    LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                        POSSPRO_Notifications.Message.Show(this, message1, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                        return false;
                    }
                }
                else
                {
                    string message1 = LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                    POSSPRO_Notifications.Message.Show(this, message1, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
        }

        /// <summary>
        /// Cancel variant. Success shows only SECONDARY_DATA and its decoding by
        /// VerifoneHelper.DecodeCancelDataCode in an information dialog; failures and exceptions
        /// behave as in DisplayStatusResponse.
        /// </summary>
        public bool DisplayCancelResponse(Dictionary<string, string> response)
        {
            try
            {
                if (response.ContainsKey("RESULT_CODE"))
                {
                    if (response["RESULT_CODE"] == "-1")
                    {
                        string message1 = "SECONDARY DATA CODE: " + LorroNia.Dictionary.GetDictionaryEntry(response, "SECONDARY_DATA") + Environment.NewLine +
                                    "SECONDARY DATA DESCRIPTION: " + VerifoneHelper.DecodeCancelDataCode(LorroNia.Dictionary.GetDictionaryEntry(response, "SECONDARY_DATA")) + Environment.NewLine;
                        POSSPRO_Notifications.Message.Show(this, message1, "Cancel Information", MessageBoxButton.OK, MessageBoxImage.Information, "OK", "", "", "", false);
                        return true;
                    }
                    else
                    {
                        string message1 = LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                    LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                    LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                    LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                        POSSPRO_Notifications.Message.Show(this, message1, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                        return false;
                    }
                }
                else
                {
                    string message1 = LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                    POSSPRO_Notifications.Message.Show(this, message1, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
        }

        /// <summary>
        /// Reboot variant, decoding SECONDARY_DATA with VerifoneHelper.DecodeRebootDataCode;
        /// otherwise the same as DisplayCancelResponse.
        /// </summary>
        public bool DisplayRebootResponse(Dictionary<string, string> response)
        {
            try
            {
                if (response.ContainsKey("RESULT_CODE"))
                {
                    if (response["RESULT_CODE"] == "-1")
                    {
                        string message1 = "SECONDARY DATA CODE: " + LorroNia.Dictionary.GetDictionaryEntry(response, "SECONDARY_DATA") + Environment.NewLine +
                                    "SECONDARY DATA DESCRIPTION: " + VerifoneHelper.DecodeRebootDataCode(LorroNia.Dictionary.GetDictionaryEntry(response, "SECONDARY_DATA")) + Environment.NewLine;
                        POSSPRO_Notifications.Message.Show(this, message1, "Reboot Information", MessageBoxButton.OK, MessageBoxImage.Information, "OK", "", "", "", false);
                        return true;
                    }
                    else
                    {
                        string message1 = LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                    LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                    LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                    LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                        POSSPRO_Notifications.Message.Show(this, message1, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                        return false;
                    }
                }
                else
                {
                    string message1 = LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                LorroNia.Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                    POSSPRO_Notifications.Message.Show(this, message1, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
        }

        /// <summary>
        /// Checking IsEnabled and disabling at once keeps a second click from starting a second
        /// request while the first is awaited. This handler has no finally block: its button comes
        /// back through FormIsValid on bad input, or through LoadFormData, which enables it only
        /// when a machine label is stored.
        /// </summary>
        private async void test_mac_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (test_mac_btn.IsEnabled)
                {
                    test_mac_btn.IsEnabled = false;

                    if (!FormIsValid(test_mac_btn, false))
                        return;

                    // The loader is opened with this window as parent and is closed by passing the
                    // same object to CloseLoader.
                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, "TESTING MAC...");

                    // Task.Run moves the blocking terminal call off the UI thread. The await
                    // resumes on the UI thread, so the lines after it can touch controls.
                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.SendTestMacCommand());
                    // ResponseSuccessfull shows the outcome to the user as a success toast or an
                    // error dialog.
                    bool success = ResponseSuccessfull(verifoneResponse);

                    // Reloads preferences and recomputes button states, which also re-enables
                    // test_mac_btn when a label is stored.
                    LoadFormData();

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Synchronous handler. Its finally block re-enables save_btn on every path, including a
        /// declined confirmation, a failed validation and an exception.
        /// </summary>
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (save_btn.IsEnabled)
                {
                    save_btn.IsEnabled = false;
                    // UserValidatedAction receives save_btn along with the question. A false
                    // result returns early, and the finally block still re-enables the button.
                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Save IP Address?", this, save_btn))
                        return;

                    // Validation runs after the confirmation, so an empty IP is reported only once
                    // the user has agreed.
                    if (!FormIsValid(save_btn, false))
                        return;

                    // Writes the IP and shows the saved toast. LoadFormData then re-reads the
                    // preferences, so the box shows the value actually stored.
                    UpdateVerifoneIP(true);

                    LoadFormData();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                save_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Pairs this POS with the terminal in up to four steps, each run only if the one before
        /// succeeded: register with a random code, store the returned key, label and counter, send
        /// a MAC test, then set the terminal's date and time. With no finally block, register_btn
        /// gets its state from FormIsValid on bad input or from LoadFormData, which leaves it
        /// disabled once a label is stored.
        /// </summary>
        private async void register_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (register_btn.IsEnabled)
                {
                    register_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Register Current POS with Verifone Terminal?", this, register_btn))
                        return;

                    if (!FormIsValid(register_btn, false))
                        return;

                    // The same code appears in the loader text and in the registration label, so
                    // the operator can read it while the request below runs.
                    string randomCode = VerifoneRequests.GenerateRandomString();

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Registering POS with Verifone Terminal{Environment.NewLine}Please fill the code {Environment.NewLine}*** {randomCode} ***{Environment.NewLine} on the Terminal to Complete the Registration Process");

                    syncCode_lb.Content = $"Registration Code: {randomCode}";
                    // EVBEVEL.UiRefresh.Refresh is called on the label right after its content
                    // changes, before the long-running request starts.
                    EVBEVEL.UiRefresh.Refresh(syncCode_lb);
                    // The IP is copied into a local on the UI thread because the lambda runs on a
                    // worker thread, where reading ip_txt.Text would throw
                    // InvalidOperationException under WPF's thread affinity.
                    string ipAddress = ip_txt.Text;

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.SendRegisterCommand(randomCode, ipAddress));
                    bool success = ResponseSuccessfull(verifoneResponse);

                    if (success)
                    {
                        // Stored before the follow-up commands, so the key and label are saved
                        // even if the MAC test or the time sync then fails.
                        UpdateVerifonePreferences(verifoneResponse);
                        Dictionary<string, string> testMacResponse = await Task.Run(() => VerifoneHelper.SendTestMacCommand());
                        // A failed MAC test skips the time sync but keeps the registration already
                        // stored.
                        bool testMacSuccess = ResponseSuccessfull(testMacResponse);
                        if (testMacSuccess)
                        {
                            // Time sync runs only after a successful MAC test; its result is shown
                            // as a toast or dialog and changes nothing else.
                            Dictionary<string, string> setDateTimeResponse = await Task.Run(() => VerifoneHelper.SendSetDateTimeCommand());
                            ResponseSuccessfull(setDateTimeResponse);
                        }
                    }

                    // Runs whether or not registration succeeded, so the fields and button states
                    // match the database afterwards.
                    LoadFormData();

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Requires both the IP and the machine label, through FormIsValid with true. On success
        /// the key, label and counter are cleared, and LoadFormData then enables register_btn and
        /// disables the label-dependent commands.
        /// </summary>
        private async void unregister_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (unregister_btn.IsEnabled)
                {
                    unregister_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Unregister Current POS from Verifone Terminal?", this, unregister_btn))
                        return;

                    if (!FormIsValid(unregister_btn, true))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Unregistering Current POS from Verifone Terminal...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.SendUnRegisterCommand());
                    // Clearing depends on success, so after a failed unregister the stored label
                    // stays and LoadFormData keeps unregister_btn enabled.
                    bool success = ResponseSuccessfull(verifoneResponse);

                    if (success)
                    {
                        RemoveVerifonePreferences(verifoneResponse);
                    }

                    LoadFormData();

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Needs only the IP, so it runs even when this POS has no stored label. On success it also
        /// clears this POS's stored key, label and counter. The finally block re-enables
        /// unregister_all_btn on every path, after LoadFormData has run.
        /// </summary>
        private async void unregister_all_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (unregister_all_btn.IsEnabled)
                {
                    unregister_all_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Unregister All POS?", this, unregister_all_btn))
                        return;

                    if (!FormIsValid(unregister_all_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Unregistering All POS...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.SendUnRegisterAllCommand());
                    bool success = ResponseSuccessfull(verifoneResponse);

                    if (success)
                    {
                        RemoveVerifonePreferences(verifoneResponse);
                    }

                    LoadFormData();

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                unregister_all_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reboot, cancel and status show their outcome through their own Display*Response helper
        /// and leave preferences untouched. Their finally blocks re-enable the button on every
        /// path.
        /// </summary>
        private async void reboot_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (reboot_btn.IsEnabled)
                {
                    reboot_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Reboot the Terminal?", this, reboot_btn))
                        return;

                    if (!FormIsValid(reboot_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Rebooting POS ...");

                    // RebootCommand is awaited, so the loader stays open until the call returns.
                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.RebootCommand());
                    this.DisplayRebootResponse(verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                reboot_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same flow as reboot_btn_Click, using CancelCommand and DisplayCancelResponse.
        /// </summary>
        private async void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cancel_btn.IsEnabled)
                {
                    cancel_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Cancel Current Terminal Operation?", this, cancel_btn))
                        return;

                    if (!FormIsValid(cancel_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Cancelling Current Terminal Operation ...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.CancelCommand());
                    this.DisplayCancelResponse(verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                cancel_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Closes the terminal's open payment session. ResponseSuccessfull shows the result as a
        /// toast or error dialog, and the finally block re-enables the button.
        /// </summary>
        private async void close_session_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (close_session_btn.IsEnabled)
                {
                    close_session_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to close the current open payment session on the terminal?", this, close_session_btn))
                        return;

                    if (!FormIsValid(close_session_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Closing the current open payment session on the terminal ...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.CloseSessionCommand());
                    bool success = ResponseSuccessfull(verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                close_session_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Fetches terminal status and lays it out through DisplayStatusResponse.
        /// </summary>
        private async void status_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (status_btn.IsEnabled)
                {
                    status_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to check terminal Status?", this, status_btn))
                        return;

                    if (!FormIsValid(status_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Checking Terminal Status ...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.StatusCommand());
                    this.DisplayStatusResponse(verifoneResponse);
                    
                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                status_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// The daily report, last transaction and parameter handlers show the raw response
        /// dictionary through EVBEVEL.UIDictionaryHelper.DisplayDictionaryStringString instead of
        /// judging RESULT_CODE, so every returned key is visible.
        /// </summary>
        private async void daily_report_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (daily_report_btn.IsEnabled)
                {
                    daily_report_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to show report?", this, daily_report_btn))
                        return;

                    if (!FormIsValid(daily_report_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Fetching Report ...");

                    // The report is shown exactly as returned, with no RESULT_CODE check.
                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.DailyReportCommand());
                    EVBEVEL.UIDictionaryHelper.DisplayDictionaryStringString(this, verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                daily_report_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens a session through VerifoneHelper.OpenSessionCommandSample. open_session_btn is
        /// outside the ShowPasswordField chain and is not set in LoadFormData, so among these
        /// methods only this handler changes its IsEnabled.
        /// </summary>
        private async void open_session_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (open_session_btn.IsEnabled)
                {
                    open_session_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to open a new payment session on the terminal?", this, open_session_btn))
                        return;

                    if (!FormIsValid(open_session_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Opening session on the terminal ...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.OpenSessionCommandSample());
                    bool success = ResponseSuccessfull(verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                open_session_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sends the same date-and-time command that register_btn_Click sends after a successful
        /// MAC test.
        /// </summary>
        private async void set_time_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (set_time_btn.IsEnabled)
                {
                    set_time_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to sync time with the terminal?", this, set_time_btn))
                        return;

                    if (!FormIsValid(set_time_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Synching Time with the terminal ...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.SendSetDateTimeCommand());
                    bool success = ResponseSuccessfull(verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                set_time_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reads the counter from the terminal. The result is judged by ResponseSuccessfull and is
        /// not written to the stored VerifoneCounter preference.
        /// </summary>
        private async void get_counter_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (get_counter_btn.IsEnabled)
                {
                    get_counter_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to get counter from the terminal?", this, get_counter_btn))
                        return;

                    if (!FormIsValid(get_counter_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Getting Counter from the terminal ...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.GetCounterCommand());
                    bool success = ResponseSuccessfull(verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                get_counter_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Runs the capture sequence with a fixed amount of 1.55.
        /// </summary>
        private void capture_btn_Click(object sender, RoutedEventArgs e)
        {
            test_verifone_capture(1.55);
        }

        /// <summary>
        /// Runs session start, amount capture and session finish in that order, on the UI thread
        /// with no loader. The VerifoneRequests object is built from
        /// LorroNia.Session.GetVerifoneVariables(true). After each
        /// SystemPreferences.IncrementVerifoneCounter call, its counter is set again from
        /// LorroNia.Session.VerifoneCounter before the next command is sent.
        /// </summary>
        private void test_verifone_capture(double amount)
        {
            try
            {
                if (capture_btn.IsEnabled)
                {
                    capture_btn.IsEnabled = false;
                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Save IP Address?", this, capture_btn))
                        return;

                    if (!FormIsValid(capture_btn, false))
                        return;

                    //Creating The Verifone Object
                    POSSPRO_Verifone.VerifoneRequests verifone = new VerifoneRequests(LorroNia.Session.GetVerifoneVariables(true));

                    //Sending Session Start Command
                    Dictionary<string, string> sessionStartResponse = verifone.SessionStart("6010010001234", LorroNia.Session.user_profile.user_id.ToString(), LorroNia.Session.current_shift.shiftNumber.ToString());

                    //Incrementing the Counter
                    POSSPRO_Models.SystemPreferences.IncrementVerifoneCounter();
                    // Increment comes first and setCounter second, so setCounter reads
                    // LorroNia.Session.VerifoneCounter after the increment call.
                    verifone.setCounter(LorroNia.Session.VerifoneCounter);

                    //Sending Amount Capture Command
                    Dictionary<string, string> amountCaptureResponse = verifone.CaptureAmount(amount, "");

                    //Incrementing the Counter
                    POSSPRO_Models.SystemPreferences.IncrementVerifoneCounter();
                    // Same step again, so the session finish is sent after a second increment.
                    verifone.setCounter(LorroNia.Session.VerifoneCounter);

                    //Sending Session Finish Command
                    Dictionary<string, string> sessionFinishResponse = verifone.SessionFinish();

                    //Checking Response and Managing Errors
                    bool success = ResponseSuccessfull(sessionStartResponse, false);
                    // Responses are judged only after all three commands have been sent. The
                    // capture goes through CaptureResponseSuccessfull because its success code is
                    // "4", and only its success toast is shown; start and finish show errors only.
                    bool success1 = CaptureResponseSuccessfull(amountCaptureResponse, true);
                    bool success2 = ResponseSuccessfull(sessionFinishResponse, false);
                    // The full capture response is then shown as a key/value list, whatever the
                    // three checks returned.
                    EVBEVEL.UIDictionaryHelper.DisplayDictionaryStringString(this, amountCaptureResponse);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                // capture_btn is re-enabled on every path, including the early returns above.
                capture_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Fetches the terminal's last transaction and shows the raw dictionary.
        /// </summary>
        private async void last_trans_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (last_trans_btn.IsEnabled)
                {
                    last_trans_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to get last transaction from the terminal?", this, last_trans_btn))
                        return;

                    if (!FormIsValid(last_trans_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Getting Last Transaction from the terminal ...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.LastTransactionCommand());
                    EVBEVEL.UIDictionaryHelper.DisplayDictionaryStringString(this, verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                last_trans_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reads the "PARTIALAUTH_1" parameter and shows the raw response.
        /// </summary>
        private async void get_param_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (get_param_btn.IsEnabled)
                {
                    get_param_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to get parameters from the terminal?", this, get_param_btn))
                        return;

                    if (!FormIsValid(get_param_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Getting Counter from the terminal ...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.GetParameterCommand("PARTIALAUTH_1"));
                    EVBEVEL.UIDictionaryHelper.DisplayDictionaryStringString(this, verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                get_param_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sends "PARTIALAUTH_1=0" to the terminal as a name=value string and shows the raw
        /// response.
        /// </summary>
        private async void set_param_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (set_param_btn.IsEnabled)
                {
                    set_param_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to set parameter?", this, set_param_btn))
                        return;

                    if (!FormIsValid(set_param_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Getting Counter from the terminal ...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.SetParameterCommand("PARTIALAUTH_1=0"));
                    EVBEVEL.UIDictionaryHelper.DisplayDictionaryStringString(this, verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                set_param_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shows one toast of each ToastNotificationType used here, with Information shown twice,
        /// so each kind can be previewed.
        /// </summary>
        private void test_notification_Click(object sender, RoutedEventArgs e)
        {
            POSSPRO_Notifications.Message.Notify("Information", "Information", POSSPRO_Notifications.ToastNotificationType.Information);
            POSSPRO_Notifications.Message.Notify("Success", "Success", POSSPRO_Notifications.ToastNotificationType.Success);
            POSSPRO_Notifications.Message.Notify("Warning", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
            POSSPRO_Notifications.Message.Notify("Error", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
            POSSPRO_Notifications.Message.Notify("Notification", "Notification", POSSPRO_Notifications.ToastNotificationType.Information);
        }

        /// <summary>
        /// Unlocks the form. Only the Return key is acted on, and an empty or whitespace-only entry
        /// is ignored without a message. Both sides are trimmed, so "abc " matches a stored "abc".
        /// </summary>
        private void password_txt_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // IsNullOrWhiteSpace already covers what IsNullOrEmpty checks.
                if (e.Key == System.Windows.Input.Key.Return && !string.IsNullOrEmpty(password_txt.Password) && !string.IsNullOrWhiteSpace(password_txt.Password))
                {
                    // Reads the stored password from the dictionary loaded in the constructor. If
                    // that load failed, the key is missing, the indexer throws, and control ends
                    // in the catch below.
                    if (password_txt.Password.Trim() == preferences["VerifoneSettingsFormPassword"].preferenceValue.Trim())
                    {
                        // ShowPasswordField(false) first enables every chained control, then
                        // LoadFormData narrows register_btn and the label-dependent buttons to
                        // match the stored label. Swapping the two calls would leave every chained
                        // button enabled whatever the registration state.
                        this.ShowPasswordField(false);
                        this.LoadFormData();
                        POSSPRO_Notifications.Message.Notify($"Verifone Settings Password Correct", "Form Enabled", POSSPRO_Notifications.ToastNotificationType.Success);
                    }
                    else
                    {
                        // A wrong password clears the box so the next attempt starts empty, and
                        // the form stays locked.
                        password_txt.Password = "";
                        POSSPRO_Notifications.Message.Notify($"Verifone Settings Password Incorrect", "Wrong Password", POSSPRO_Notifications.ToastNotificationType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Sends "FULLLIDISPLAYENABLED=0" to the terminal and shows the raw response. It guards,
        /// disables and re-enables set_param_btn rather than a button of its own, so it and
        /// set_param_btn_Click share one busy flag.
        /// </summary>
        private async void set_param_full_line_item_display_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (set_param_btn.IsEnabled)
                {
                    set_param_btn.IsEnabled = false;

                    if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to set parameter?", this, set_param_btn))
                        return;

                    if (!FormIsValid(set_param_btn, false))
                        return;

                    DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, $"Getting Counter from the terminal ...");

                    Dictionary<string, string> verifoneResponse = await Task.Run(() => VerifoneHelper.SetParameterCommand("FULLLIDISPLAYENABLED=0"));
                    EVBEVEL.UIDictionaryHelper.DisplayDictionaryStringString(this, verifoneResponse);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                // Re-enables set_param_btn, the same button guarded at the top of this handler.
                set_param_btn.IsEnabled = true;
            }
        }
    }
}
