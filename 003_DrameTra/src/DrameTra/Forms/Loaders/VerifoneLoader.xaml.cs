/*
 * Shows a wait window while a Verifone terminal operation runs, and offers status, cancel and
 * force-close controls that unlock on timers after the window loads. Window_Loaded disables the
 * three buttons and starts three timers: after 10 seconds cancel and status are enabled, after 25
 * seconds force close is enabled, and a one-second timer counts down a label. The status and
 * cancel buttons run terminal commands on a worker thread and pass the returned key/value
 * dictionaries to display methods, which treat a RESULT_CODE of "-1" as success. The dialogue
 * flag, set through SetDialogue, decides whether Window_Closing refuses a close request.
 */
using LorroNia;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace DrameTra.Forms.Loaders
{
    /// <summary>
    /// Interaction logic for VerifoneLoader.xaml
    /// </summary>
    public partial class VerifoneLoader : Window
    {
        /// <summary>
        /// One-shot timer that unlocks the cancel and status buttons; its interval (10 seconds) and
        /// handler are set in Window_Loaded, and it stops itself on its first tick.
        /// </summary>
        private DispatcherTimer displayTimer = new DispatcherTimer();
        /// <summary>
        /// One-shot timer that unlocks the force close button after 25 seconds; it also stops
        /// itself on its first tick.
        /// </summary>
        private DispatcherTimer displayTimerForceClose = new DispatcherTimer();
        /// <summary>
        /// Repeating one-second timer that drives the countdown in timerLbl until the value reaches
        /// zero.
        /// </summary>
        private DispatcherTimer displayTimerLbl = new DispatcherTimer();

        /// <summary>
        /// While true, Window_Closing cancels every close request, so the window can only be closed
        /// after this is set back to false.
        /// </summary>
        private bool dialogue = false;

        public VerifoneLoader()
        {
            InitializeComponent();
        }

        #region Methods

        public void SetDescription(string text)
        {
            this.description_lbl.Content = text;
            UILoader.DoEvents();
        }

        /// <summary>
        /// Controls whether the window may be closed; passing true makes Window_Closing set
        /// e.Cancel on any close attempt, including calls to Close().
        /// </summary>
        public void SetDialogue(bool d)
        {
            dialogue = d;
        }

        #endregion

        #region Events

        /// <summary>
        /// Takes focus back every time the window loses it, so the loader stays the focused window
        /// while the terminal operation is pending.
        /// </summary>
        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Lets the user drag the borderless window by its panel; DragMove throws if the left
        /// button is not held down, which lands in the catch block.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // A blocked close leaves the timers running, so a later close attempt can still
                // succeed once dialogue is cleared.
                if (dialogue)
                {
                    e.Cancel = true;
                }
                else
                {
                    // Focus goes back to the owner before this window disappears, so input lands
                    // on the calling form rather than elsewhere.
                    if (Owner != null)
                    {
                        Owner.Focus();
                    }

                    displayTimer.Stop();
                    displayTimerForceClose.Stop();
                    displayTimerLbl.Stop();
                }

                // Owned windows are closed in both branches, even when this window's own close was
                // cancelled.
                foreach (Window window in OwnedWindows)
                {
                    window.Close();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private async void status_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The IsEnabled check together with disabling both buttons keeps a second status
                // or cancel request from starting while one is still awaiting the terminal.
                if (status_btn.IsEnabled == true)
                {
                    status_btn.IsEnabled = false;
                    cancel_btn.IsEnabled = false;

                    // StatusCommand runs on the thread pool so the window keeps repainting while
                    // it waits for the terminal; after the await, execution returns to the UI
                    // thread, so DisplayStatusResponse can touch controls.
                    Dictionary<string, string> verifoneResponse = await Task.Run(() => POSSPRO_Verifone.VerifoneHelper.StatusCommand());
                    DisplayStatusResponse(verifoneResponse);
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                // Runs on success, failure and exception alike, so both buttons always end up
                // enabled after a status request.
                status_btn.IsEnabled = true;
                cancel_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns true only when RESULT_CODE is exactly "-1"; in that case it shows a dialog with
        /// the status details, and otherwise an error dialog. For example, a response with
        /// RESULT_CODE "-1" and SECONDARY_DATA set shows that code next to its decoded description
        /// from DecodeStatusDataCode, together with session, device and serial fields.
        /// </summary>
        public bool DisplayStatusResponse(Dictionary<string, string> response)
        {
            try
            {
                if (response.ContainsKey("RESULT_CODE"))
                {
                    // The comparison is an exact string match, so a code like " -1" or "-01" falls
                    // through to the error path.
                    if (response["RESULT_CODE"] == "-1")
                    {
                        string msg = "SECONDARY DATA CODE: " + Dictionary.GetDictionaryEntry(response, "SECONDARY_DATA") + Environment.NewLine +
                                          "SECONDARY DATA DESCRIPTION: " + POSSPRO_Verifone.VerifoneHelper.DecodeStatusDataCode(Dictionary.GetDictionaryEntry(response, "SECONDARY_DATA")) + Environment.NewLine +
                                          "MACHINE LABEL IN SESSION: " + Dictionary.GetDictionaryEntry(response, "MACLABEL_IN_SESSION") + Environment.NewLine +
                                          "SESSION DURATION: " + Dictionary.GetDictionaryEntry(response, "SESSION_DURATION") + Environment.NewLine +
                                          "INVOICE SESSION: " + Dictionary.GetDictionaryEntry(response, "INVOICE_SESSION") + Environment.NewLine +
                                          "DEVICE NAME: " + Dictionary.GetDictionaryEntry(response, "DEVICENAME") + Environment.NewLine +
                                          "SERIAL NUMBER: " + Dictionary.GetDictionaryEntry(response, "SERIALNUMBER") + Environment.NewLine;

                        Message.Show(this, msg, "Status Information", MessageBoxButton.OK, MessageBoxImage.Information, "OK", "", "", "", false);
                        return true;
                    }

                    // Error text lists RESULT_CODE, RESULT, RESPONSE_TEXT and TERMINATION_STATUS
                    // on separate lines; the same four fields are used for a response that has no
                    // RESULT_CODE at all.
                    string messSC = Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                          Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                          Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                          Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                    Message.Show(this, messSC, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);

                    // This is a substring test, so any RESULT_CODE containing the communication
                    // error code opens the Verifone settings form, letting the user correct the
                    // terminal connection after reading the error.
                    if (Dictionary.GetDictionaryEntry(response, "RESULT_CODE").Contains(POSSPRO_Verifone.VerifoneHelper.CommunicationErrorCode))
                    {
                        UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Settings.Verifone.Verifone", this, true);
                    }
                    return false;
                }

                // Reached when the response has no RESULT_CODE key; it is treated as a failure and
                // returns false.
                string mess = Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                Message.Show(this, mess, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                return false;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported, and the method returns false, so callers
                // see it the same way as a failed response.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
        }

        private async void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cancel_btn.IsEnabled == true)
                {
                    // The user must confirm first; declining returns before any button is disabled
                    // or any terminal command is sent.
                    if (Message.UserValidatedAction("Are you sure you want to Cancel Current Terminal Operation?", this, cancel_btn) == false) return;

                    cancel_btn.IsEnabled = false;
                    status_btn.IsEnabled = false;

                    // Like the status request, the cancel command runs on the thread pool, and the
                    // result is shown back on the UI thread.
                    Dictionary<string, string> cancelResponse = await Task.Run(() => POSSPRO_Verifone.VerifoneHelper.CancelCommand());
                    // The returned bool is ignored, so the session is closed next whether the
                    // cancel succeeded or failed.
                    DisplayCancelResponse(cancelResponse);

                    // Closing the session comes after the cancel response has been displayed, so
                    // the terminal receives cancel first and close second.
                    await Task.Run(() => POSSPRO_Verifone.VerifoneHelper.CloseSessionCommand());
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                // Both buttons are re-enabled however the cancel sequence ends, including after an
                // exception from either terminal command.
                cancel_btn.IsEnabled = true;
                status_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same decision rules as DisplayStatusResponse, but success is reported as a toast
        /// notification with the secondary code decoded by DecodeCancelDataCode, instead of a modal
        /// dialog.
        /// </summary>
        public bool DisplayCancelResponse(Dictionary<string, string> response)
        {
            try
            {
                if (response.ContainsKey("RESULT_CODE"))
                {
                    if (response["RESULT_CODE"] == "-1")
                    {
                        string msg = "SECONDARY DATA CODE: " + Dictionary.GetDictionaryEntry(response, "SECONDARY_DATA") + Environment.NewLine +
                                          "SECONDARY DATA DESCRIPTION: " + POSSPRO_Verifone.VerifoneHelper.DecodeCancelDataCode(Dictionary.GetDictionaryEntry(response, "SECONDARY_DATA")) + Environment.NewLine;

                        Message.Notify(msg, "Cancel Information", ToastNotificationType.Information);
                        return true;
                    }

                    string messSC = Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                          Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                          Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                          Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                    Message.Show(this, messSC, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);

                    if (Dictionary.GetDictionaryEntry(response, "RESULT_CODE").Contains(POSSPRO_Verifone.VerifoneHelper.CommunicationErrorCode))
                    {
                        // On a communication error the communication-error loader is opened
                        // instead of the settings form, and with different OpenForm arguments than
                        // the status path.
                        UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.VerifoneLoaderCommErr", this, false, true);
                    }
                    return false;
                }

                string mess = Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                Message.Show(this, mess, "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", false);
                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
        }

        /// <summary>
        /// Toast-only variant of the response check: "-1" returns true and, when
        /// showSuccessNotification is true, shows RESPONSE_TEXT titled with TERMINATION_STATUS;
        /// every other case shows the four-field error text as an error toast and returns false.
        /// </summary>
        private bool ResponseSuccessfull(Dictionary<string, string> response, bool showSuccessNotification = true)
        {
            try
            {
                if (response.ContainsKey("RESULT_CODE"))
                {
                    if (response["RESULT_CODE"] == "-1")
                    {
                        if (showSuccessNotification == true)
                        {
                            // Passing showSuccessNotification as false gives a silent success
                            // check, while failures still produce a toast.
                            Message.Notify(Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT"), Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS"), ToastNotificationType.Success);
                        }
                        return true;
                    }
                    string mess = Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                    Message.Notify(mess, "Error", ToastNotificationType.Error);
                    return false;
                }

                string messng = Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "RESULT") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + Environment.NewLine +
                                            Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + Environment.NewLine;
                Message.Notify(messng, "Error", ToastNotificationType.Error);
                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
        }

        /// <summary>
        /// Everything starts locked so the operator cannot cancel, query or force close in the
        /// first seconds after the terminal operation begins.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.cancel_btn.IsEnabled = false;
                this.status_btn.IsEnabled = false;
                this.force_close_btn.IsEnabled = false;

                // Cancel and status unlock 10 seconds after load, well before force close unlocks
                // at 25 seconds.
                double delay = 10; //seconds
                displayTimer.Interval = TimeSpan.FromSeconds(delay);
                // Handlers are attached on each Loaded event; the timers are fields created with
                // the window.
                displayTimer.Tick += displayTimer_Tick;
                displayTimer.Start();

                displayTimerForceClose.Interval = TimeSpan.FromSeconds(25);
                displayTimerForceClose.Tick += displayTimerForceClose_Tick;
                displayTimerForceClose.Start();

                displayTimerLbl.Interval = TimeSpan.FromSeconds(1);
                displayTimerLbl.Tick += displayTimerLbl_Tick;
                displayTimerLbl.Start();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Fires once: it enables cancel and status, then stops its timer so the buttons are not
        /// re-enabled after later clicks disable them.
        /// </summary>
        void displayTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.cancel_btn.IsEnabled = true;
                this.status_btn.IsEnabled = true;
                displayTimer.Stop();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Fires once, enabling force close and stopping its timer.
        /// </summary>
        void displayTimerForceClose_Tick(object sender, EventArgs e)
        {
            try
            {
                this.force_close_btn.IsEnabled = true;
                displayTimerForceClose.Stop();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Treats the label text as a whole number and lowers it by one each second; for example
        /// "3" becomes "2", then "1", then "0", at which point the timer stops and the label is
        /// cleared. Text that is not a number makes Convert throw, which is logged and shown on
        /// every tick.
        /// </summary>
        void displayTimerLbl_Tick(object sender, EventArgs e)
        {
            try
            {
                timerLbl.Text = (Convert.ToInt64(timerLbl.Text) - 1).ToString();

                // Only an exact zero stops the countdown, so a start value of zero or below keeps
                // counting down into negative numbers.
                if (Convert.ToInt64(timerLbl.Text) == 0)
                {
                    displayTimerLbl.Stop();
                    timerLbl.Text = "";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void force_close_btn_Click(object sender, RoutedEventArgs e)
        {
            // The warning spells out that force closing while a payment is in progress leaves it
            // open on the terminal, and nothing happens unless the user confirms.
            if (Message.UserValidatedAction("Are you sure you want to Force Close and Disregard the Payment? " +
                                                                    "Force Closing while a payment is processing will keep the payment hanging" +
                                                                    " and requires an administrator to cancel the payment and close the session. " +
                                                                    "Do not use unless Verifone Terminal crashed and the System is kept Hanging!", this) == false) { return; }
            // Close() runs while dialogue still has its earlier value, and dialogue is set to
            // false only afterwards.
            Close();
            SetDialogue(false);

            // The owner is cast to SalesPayment and given this loader, so the payment form can
            // stop the Verifone payment it started.
            if (this.Owner != null)
            {
                ((DrameTra.Forms.Transactions.SalesPayment.SalesPayment)Owner).StopVerifonePayment(this);
            }
        }

        #endregion
    }
}
