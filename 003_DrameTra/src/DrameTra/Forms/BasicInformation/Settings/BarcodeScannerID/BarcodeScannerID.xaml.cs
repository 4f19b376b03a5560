/*
 * Edits the single system preference described as "BarcodeScannerID" through a text box that a
 * barcode scanner types into. The constructor loads the stored value; once the window has a native
 * handle the box is focused with its text selected. Releasing Return checks that the box is not
 * empty, writes the value back and closes the window. The closing handler can still keep the
 * window open. Each handler logs any exception and shows it in a message box rather than letting
 * it propagate.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DrameTra.Forms.BasicInformation.Settings.BarcodeScannerID
{
    /// <summary>
    /// Interaction logic for BarcodeScannerID.xaml
    /// </summary>
    public partial class BarcodeScannerID : Window
    {
        public BarcodeScannerID()
        {
            try
            {
                // The DataContext is set to the window itself before InitializeComponent, so
                // bindings declared in the XAML resolve against this instance.
                this.DataContext = this;
                InitializeComponent();

                // LoadFormData must follow InitializeComponent because it writes to
                // barcode_scanner_id_txt, which does not exist until the XAML has been loaded.
                LoadFormData();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            try
            {
                // This runs after the constructor, once the window has a native handle. The focus
                // and selection are applied before the base handler runs.
                StartWndProcHandler();
                base.OnSourceInitialized(e);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void StartWndProcHandler()
        {
            try
            {
                // The scanner types into the text box; the stored ID is selected so a scan
                // replaces it.
                this.barcode_scanner_id_txt.Focus();
                this.barcode_scanner_id_txt.SelectAll();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        private void OnKeyPressed(object sender)
        {
            try
            {
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, so a property setter
        /// can call this with no argument. The handler is copied to a local before the null check
        /// so that it cannot become null between the test and the call.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            try
            {
                var handler = this.PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //close the window
                this.Close();

                // Close raises Window_Closing, so its prompt appears before the owner is
                // restored.
                if(this.Owner != null)
                {
                    //show the parent window
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();

                }
            
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void LoadFormData()
        {
            try
            {   
                // The stored preference value is shown as is; the text box starts with whatever ID
                // was last saved.
                string key = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("BarcodeScannerID").preferenceValue;
                this.barcode_scanner_id_txt.Text = key;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Releasing Return, which the scanner sends after the code, triggers the save; other keys
        /// only type into the text box.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if(e.Key == Key.Return)
                {
                    // An empty box only raises a toast and returns, so nothing is written and the
                    // window stays open.
                    if (string.IsNullOrEmpty(barcode_scanner_id_txt.Text))
                    {
                        POSSPRO_Notifications.Message.Notify("Barcode Scanner ID Cannot be Null", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        return;
                    }

                    // The record is loaded fresh and only preferenceValue is changed, so the
                    // update carries the record's other fields exactly as they were read.
                    POSSPRO_Models.SystemPreference p = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("BarcodeScannerID");
                    p.preferenceValue = this.barcode_scanner_id_txt.Text;
                    var res = POSSPRO_Models.SystemPreferences.UpdateRecordByDescription(p);

                    // The result is a dictionary keyed by "number_of_affected_rows". A count of
                    // zero or less is treated as a failed save, and the window stays open for
                    // another attempt.
                    if(res["number_of_affected_rows"] <= 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Barcode Scanner ID Save Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        return;
                    } 
                    POSSPRO_Notifications.Message.Notify("Barcode Scanner ID Registered", "Success", POSSPRO_Notifications.ToastNotificationType.Success);

                    //close the window
                    this.Close();

                    // After a successful save the owner is re-enabled, made focusable, shown and
                    // focused, the same steps that back_btn_Click takes.
                    if(this.Owner != null)
                    {
                        //show the parent window
                        this.Owner.IsEnabled = true;
                        this.Owner.Focusable = true;
                        this.Owner.Show();
                        this.Owner.Focus();

                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// This runs on every close, whether from Back or after a save. Answering No keeps the
        /// window open so a scan can be registered.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {

            var ans = POSSPRO_Notifications.Message.Show(this, "Make sure you Registered a Scan from the Barcode Reader and not a Keyboard Click", "Alert", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, "", "", "Yes", "No");

            // Close is cancelled only when the answer is exactly "No"; any other returned string
            // lets the window close.
            e.Cancel = ans == "No";
            
        }
    }
}
