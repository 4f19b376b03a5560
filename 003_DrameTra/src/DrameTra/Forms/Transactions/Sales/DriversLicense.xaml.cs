/*
 * Collects a patron's name, license number and date of birth, either parsed from text a scanner
 * types into scan_txt or entered by hand after fill_manual_btn switches modes. The data is handed
 * on through Session flash storage. Each keystroke in scan_txt restarts a one-second
 * System.Threading.Timer. When typing pauses, the timer callback marshals back to the UI thread,
 * splits the text by field markers and fills the form. Saving requires all three fields, stores
 * the computed age and a license record whose type depends on the LicenseInOrder flag read at
 * construction, then closes the window.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for DriversLicense.xaml
    /// </summary>
    public partial class DriversLicense : Window
    {
        /// <summary>
        /// Set once in the constructor; decides whether save_btn_Click stores an OrderDetailExtra
        /// or a SalesDetailExtra.
        /// </summary>
        bool LicenseInOrder = false;
        /// <summary>
        /// Set by the manual-fill button and never cleared, so after a switch to manual entry the
        /// saved record says manually filled even if text was scanned earlier.
        /// </summary>
        bool manuallyFilled = false;
        /// <summary>
        /// Milliseconds of scanner silence before parsing; used as both the due time and the period
        /// of the timer.
        /// </summary>
        private static int VALIDATION_DELAY = 1000;
        /// <summary>
        /// Holds at most one pending parse timer; it is replaced on every keystroke and nulled by
        /// DisposeTimer.
        /// </summary>
        private Timer timer = null;

        #region Constructor 

        public DriversLicense()
        {
            try
            {
                InitializeComponent();
                DisableFormInput();
                scan_txt.Focus();

                // Only the exact string "true" turns the flag on; a missing or differently cased
                // value leaves it false.
                LicenseInOrder = Session.GetFlashVariable("LicenseInOrder") == "true" ? true : false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region HELPER METHODS 

        /// <summary>
        /// Despite the name, puts the window in scan mode: the scan box and validate button are
        /// usable and the three detail fields are locked.
        /// </summary>
        private void DisableFormInput()
        {
            try
            {
                scan_txt.IsEnabled = true;
                validate_btn.IsEnabled = true;

                name_txt.IsEnabled = false;
                license_id_number_txt.IsEnabled = false;
                date_of_birth_txt.IsEnabled = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Switches to manual mode: clears every field and the age label, locks the scan controls
        /// and unlocks the detail fields for typing.
        /// </summary>
        private void EnableFormInput()
        {
            try
            {
                age_lbl.Content = "N/A";
                scan_txt.Text = string.Empty;
                name_txt.Text = string.Empty;
                license_id_number_txt.Text = string.Empty;
                date_of_birth_txt.Text = string.Empty;

                scan_txt.IsEnabled = false;
                validate_btn.IsEnabled = false;

                name_txt.IsEnabled = true;
                license_id_number_txt.IsEnabled = true;
                date_of_birth_txt.IsEnabled = true;

                name_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Checks the fields in order and reports only the first that is empty; with name and date
        /// both blank, only the name warning appears.
        /// </summary>
        private bool FormIsValid()
        {
            try
            {
                if (String.IsNullOrEmpty(name_txt.Text))
                {
                    Message.Notify("Name is Required", "Warning", ToastNotificationType.Warning);
                    return false;
                }
                else if (String.IsNullOrEmpty(license_id_number_txt.Text))
                {
                    Message.Notify("License ID # is Required", "Warning", ToastNotificationType.Warning);
                    return false;
                }
                else if (String.IsNullOrEmpty(date_of_birth_txt.Text))
                {
                    Message.Notify("Date of Birth is Required", "Warning", ToastNotificationType.Warning);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        #endregion

        #region EVENTS 

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Guards against a second click while the first is still being handled; the button
                // is switched off at once and back on before leaving.
                if (save_btn.IsEnabled)
                {
                    save_btn.IsEnabled = false;
                    if (FormIsValid())
                    {
                        //Calculate Age of Patron
                        DateTime _dob = DateTime.Parse(date_of_birth_txt.Text);
                        // DateTime.Parse reads the picker text with the current culture, so the
                        // text must be in a form that culture accepts.
                        Int32 _age = DateTimeHelper.CalculateAge(_dob);
                        // Stored as text under the key driversLicenseAge, alongside the record
                        // saved below.
                        Session.SetFlashVariable("driversLicenseAge", _age.ToString());

                        //Create Drivers License Extra Models
                        //Save License Info
                        if (LicenseInOrder)
                        {
                            OrderDetailExtra driversLicenseRecord = new OrderDetailExtra();
                            driversLicenseRecord.extraType = "DriversLicense";
                            // Both branches use the same flash key and the same detail strings;
                            // only the model type differs.
                            driversLicenseRecord.extraDetails = manuallyFilled ? "Manually Filled and Verified" : "Scanned and Verified";
                            Session.SetFlashObject("driversLicenseRecord", driversLicenseRecord);
                        }
                        else
                        {
                            SalesDetailExtra driversLicenseRecord = new SalesDetailExtra();
                            driversLicenseRecord.extraType = "DriversLicense";
                            driversLicenseRecord.extraDetails = manuallyFilled ? "Manually Filled and Verified" : "Scanned and Verified";
                            Session.SetFlashObject("driversLicenseRecord", driversLicenseRecord);
                        }

                        //Close This Forms
                        this.Close();
                    }
                    else
                    {
                        save_btn.IsEnabled = true;
                    }
                    // Runs on both the valid and invalid paths, so the button is usable again
                    // whenever the block finishes without an exception; the catch below does the
                    // same after a failure.
                    save_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
                save_btn.IsEnabled = true;
            }
        }
        private void fill_manual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EnableFormInput();
                manuallyFilled = true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Refreshes the age label whenever the picker's selected date changes, whether picked by
        /// hand or set from a scan.
        /// </summary>
        private void date_of_birth_txt_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DisplayAge();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void DisplayAge()
        {
            try
            {
                if (string.IsNullOrEmpty(date_of_birth_txt.Text))
                    return;
                DateTime _dob = DateTime.Parse(date_of_birth_txt.Text);
                // A birth date in the future gives a negative age, which is shown as 0; text that
                // cannot be parsed throws and is reported by the catch.
                age_lbl.Content = DateTimeHelper.CalculateAge(_dob) < 0 ? "0" : DateTimeHelper.CalculateAge(_dob).ToString();
            }
            catch (Exception ex)
            { 
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Scan Validation 

        /// <summary>
        /// Called from the validate button on the UI thread or from the timer on a pool thread, so
        /// all control access goes through the dispatcher.
        /// </summary>
        private void FillFormFromScannedText()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    age_lbl.Content = "N/A";
                    name_txt.Text = string.Empty;
                    license_id_number_txt.Text = string.Empty;
                    date_of_birth_txt.Text = string.Empty;

                    // Line breaks are dropped so each field value sits directly before the next
                    // marker; for example "DAQD1234\nDCFX" becomes "DAQD1234DCFX", and the text
                    // between DAQ and DCF is "D1234".
                    string _scanText = scan_txt.Text.Replace("\n", "").Replace("\r", "");
                    // If extraction throws, the dictionary is empty, the key lookups below throw
                    // too, and the empty catch at the end of this method ends the attempt without
                    // a message.
                    Dictionary<string, string> _licenseDetailsExtracted = FetchLicenseDetailsFromScannedInput(_scanText);

                    name_txt.Text = string.IsNullOrEmpty(_licenseDetailsExtracted["name"]) ? string.Empty : _licenseDetailsExtracted["name"];
                    license_id_number_txt.Text = string.IsNullOrEmpty(_licenseDetailsExtracted["licenseId"]) ? string.Empty : _licenseDetailsExtracted["licenseId"];
                    string _dob = _licenseDetailsExtracted["dob"];
                    // Only an eight-digit value is used, read as month, day and four-digit year:
                    // "01151990" becomes 15 January 1990. Anything else leaves the date blank.
                    if (!string.IsNullOrEmpty(_dob) && LorroNia.Validation.StringIsNumeric(_dob) && _dob.Length == 8)
                        date_of_birth_txt.Text = (DateTimeHelper.ConvertStringDateToDateTime(_licenseDetailsExtracted["dob"], "MMddyyyy")).ToString();

                    //--Auto-Populate if all fields are filled. 
                    if (age_lbl.Content.ToString() != "N/A" && 
                        !String.IsNullOrEmpty(name_txt.Text) && 
                        !String.IsNullOrEmpty(license_id_number_txt.Text) && 
                        !String.IsNullOrEmpty(date_of_birth_txt.Text))
                    {
                        // Reached only when the age label has changed from the N/A set above,
                        // which needs the date picker's change handler to have run, and all three
                        // fields are non-empty; the scan panel is then hidden and focus moves to
                        // save.
                        scan_pnl.Visibility = Visibility.Collapsed;
                        save_btn.Focus();
                    }
                }));
            }
            catch 
            {
                
            }
        }
        /// <summary>
        /// Each value is the text between two markers. The keys name, licenseId and dob are added
        /// together, or none at all on an exception.
        /// </summary>
        private Dictionary<string, string> FetchLicenseDetailsFromScannedInput(string scanText)
        {
            try
            {
                Dictionary<string, string> _licenseDetailsExtracted = new Dictionary<string, string>();

                //NAME 
                string name = StringManipulation.ExtractStringBetweenStrings(scanText, "DAC", "DAD") + " " +
                              StringManipulation.ExtractStringBetweenStrings(scanText, "DAD", "DBD") + " " +
                              StringManipulation.ExtractStringBetweenStrings(scanText, "DCS", "DAC");
                // The three segments are joined with spaces, so name is never empty even when no
                // marker is found; a scanned name therefore always passes the emptiness checks.
                _licenseDetailsExtracted.Add("name", name);

                //DRIVERS LICENSE ID #
                string licenseId = StringManipulation.ExtractStringBetweenStrings(scanText, "DAQ", "DCF");
                _licenseDetailsExtracted.Add("licenseId", licenseId);

                //DOB
                string dob = StringManipulation.ExtractStringBetweenStrings(scanText, "DBB", "DBC");
                _licenseDetailsExtracted.Add("dob", dob);

                return _licenseDetailsExtracted;
            }
            catch (Exception ex)
            {
                return new Dictionary<string, string>();            //Empty Dictionary
            }
        }

        /// <summary>
        /// Parses the current scan text at once, without waiting for the timer.
        /// </summary>
        private void validate_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FillFormFromScannedText();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Listens to each character as it is read from the scanner.
        /// After 1 second without keystrokes, it then tries to parse the complete license info.  
        /// </summary>
        private void scan_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var _text = sender as TextBox;
                // Text changes while the box is not focused start no timer. Otherwise the pending
                // timer is discarded and a new one is created, so parsing waits for one full
                // second with no keystroke. A scanner typing a long string triggers one parse, not
                // one per character.
                if (!_text.IsFocused)
                    return;

                // Cancel the previous timer, if any
                DisposeTimer();

                //Create a new one if nothing has happened after 1 second
                timer = new Timer(TimerElapsed, null, VALIDATION_DELAY, VALIDATION_DELAY);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Because the timer was created with a period, it is
        /// disposed here after the parse so it does not fire again every second.
        /// </summary>
        private void TimerElapsed(object obj)
        {
            FillFormFromScannedText();
            DisposeTimer();
        }

        /// <summary>
        /// Called from the UI thread on each keystroke and from the timer thread after a parse.
        /// </summary>
        private void DisposeTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        #endregion
    }
}
