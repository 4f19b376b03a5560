using LorroNia;
using POSSPRO_Notifications;
using EVBEVEL;
using POSSPRO_Verifone;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace DrameTra.Forms.Loaders
{
    /// <summary>
    /// Interaction logic for VerifoneLoaderCommErr.xaml
    /// </summary>
    public partial class VerifoneLoaderCommErr : Window
    {
        // Constructor
        public VerifoneLoaderCommErr()
        {
            // Initialize form
            InitializeComponent();
        }

        #region PUBLIC VARIABLES
        /// <summary>
        /// When true, Window_Closing cancels every close request on this window. When false,
        /// closing re-enables the owner.
        /// </summary>
        private bool dialogue = false;
        #endregion

        #region PUBLIC FUNCTIONS
        /// <summary>
        /// The label is updated and UILoader.DoEvents runs before returning to the caller.
        /// </summary>
        public void SetDescription(string text)
        {
            // Set loader description
            description_lbl.Content = text;

            // Update descriptiton
            UILoader.DoEvents();
        }

        /// <summary>
        /// Passing true keeps the window open through every Close call. See Window_Closing.
        /// </summary>
        public void SetDialogue(bool d)
        {
            // Set dialogue flag
            dialogue = d;
        }
        #endregion

        #region EVENTS
        // Sets the proper focus on the window sometimes they lose focus and a notification is piled up
        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus bubbles up from child elements, so this also runs when one of the buttons
            // loses focus. Focus is taken back for the window each time.
            try
            {
                // Set focus
                this.Focus();
            }
            catch (Exception ex)
            {
                // Log error
                Log.LogError(ex);

                // Notify user
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // We can move the window if we drag the mouse
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The title panel is nested in the outer panel with this same handler, and the event
            // is not marked handled. A click on the title therefore arrives here twice. The second
            // DragMove runs after the button is already released and throws, and that is swallowed
            // here.
            try
            {
                // Move window
                this.DragMove();
            }
            catch
            {
                // Silence is golden
            }
        }

        // Closing form
        // Closing loader will close OWNED PARENT WINDOW
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With dialogue set, every close is cancelled, but owned windows are still closed
            // below. Without it, the owner is refocused and re-enabled before this window goes.
            try
            {
                // If parent, do not close it
                if (dialogue)
                {
                    // This also cancels the this.Close() calls in CheckStatus and
                    // cancel_btn_Click. Those paths still set their flash results and force-close
                    // the loader window.
                    e.Cancel = true;
                }
                else
                {
                    // If owner exists
                    if (Owner != null)
                    {
                        // Set focus to parent form
                        Owner.Focus();

                        // Enable parent form
                        UILoader.EnableOwner(Owner);
                    }
                }

                // Loop through all owned windows
                // This fixed selected item on Verifone Settings
                // It closes nested modal-ness
                foreach (Window w in this.OwnedWindows)
                {
                    // Close window
                    w.Close();
                }
            }
            catch (Exception ex)
            {
                // Log error
                Log.LogError(ex);

                // Notify user
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        // Check Status Button
        private void status_btn_Click(object sender, RoutedEventArgs e)
        {
            // Check verifone status
            CheckStatus();
        }
        #endregion

        #region FUNCTIONS
        // Check status
        private void CheckStatus()
        {
            // Buttons are disabled for the whole check, and the IsEnabled guard stops a second
            // check from starting while one is running. The outer finally re-enables all three
            // buttons on every path, including after this.Close(). RESULT_CODE "4" and "6" are
            // never treated as an error here. Any other code that DecisiveResultCode reports as
            // decisive shows an error and leaves this window open. "-50" is treated as a timeout,
            // and the window also stays open. Every other code falls through to matching against
            // the current sale. VerifoneLoaderCommErrResult is set only on the paths that close
            // the window: "true" for a matched STATUS_CODE "4", and "false" for a matched decisive
            // failure or a mismatch. A matched non-decisive failure leaves the window open so the
            // check can be retried. A missing STATUS_CODE key makes the indexer throw, which ends
            // in the error dialog below.
            try
            {
                // Loader opened by this check, if any
                Loader loader = null;

                // Try to
                try
                {
                    // If button enabled
                    if (status_btn.IsEnabled)
                    {
                        // Disable button
                        status_btn.IsEnabled = false;

                        // Disable cancel button
                        cancel_btn.IsEnabled = false;

                        // Disable settings button
                        settings_btn.IsEnabled = false;

                        // Open loader
                        loader = UILoader.OpenLoader(this, "Checking last transaction on Verifone hardware...");

                        // Testing Communication
                        if (VerifoneHelper.CanCommunicateWithTerminal())
                        {
                            // Request last transaction
                            Dictionary<string, string> lastTransactionResponse = VerifoneHelper.LastTransactionCommand();

                            // If result is an ERROR
                            if ((Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT_CODE") != "4"
                                && Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT_CODE") != "6"
                                && VerifoneHelper.DecisiveResultCode(Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT_CODE"))))
                            {
                                // Notify user
                                string msg = "LAST TRANSACTION ERROR / " + Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT_CODE")
                                    + " / " + Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT")
                                    + " / " + Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESPONSE_TEXT")
                                    + " / ";

                                // Notify user
                                System.Windows.Application.Current.Dispatcher.Invoke(() => Message.Notify(msg,
                                    "Error (4)", ToastNotificationType.Error));

                                // Close loader
                                UILoader.CloseLoader(this, loader);
                            }
                            // If no comm error occurred
                            else if (Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT_CODE") != VerifoneHelper.CommunicationErrorCode)
                            {
                                // If last transaction matches current
                                if (LastTransactionMatches(lastTransactionResponse))
                                {
                                    // Save last transaction command response
                                    Session.SetSessionObject("captureLastTransactionDictionary", lastTransactionResponse);

                                    // If this last transaction was a success
                                    if (Dictionary.GetDictionaryEntry(lastTransactionResponse, "STATUS_CODE") == "4")
                                    {
                                        // Set success result
                                        Session.SetFlashVariable("VerifoneLoaderCommErrResult", "true");

                                        // Close loader
                                        UILoader.CloseLoader(this, loader);

                                        // Force close loader window
                                        UIFormsHelper.ForceCloseVerifoneLoaderWindow();

                                        // Close check status window
                                        this.Close();
                                    }
                                    // If this last transaction was a DECISIVE FAILURE
                                    else if (VerifoneHelper.DecisiveResultCode(lastTransactionResponse["STATUS_CODE"]))
                                    {
                                        // Notify user
                                        string msg = "--- SHOWING LAST TRANSACTION ERROR AFTER CHECKING LAST TRANSACTION (MATCHED) ---" + Environment.NewLine
                                            + Dictionary.GetDictionaryEntry(lastTransactionResponse, "STATUS_CODE")
                                            + " / " + Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT")
                                            + " / " + Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESPONSE_TEXT")
                                            + " / ";

                                        // Notify user
                                        System.Windows.Application.Current.Dispatcher.Invoke(() => Message.Notify(msg,
                                            "Error (5)", ToastNotificationType.Error));

                                        // Set success result
                                        Session.SetFlashVariable("VerifoneLoaderCommErrResult", "false");

                                        // Close loader
                                        UILoader.CloseLoader(this, loader);

                                        // Force close loader window
                                        UIFormsHelper.ForceCloseVerifoneLoaderWindow();

                                        // Close check status window
                                        this.Close();
                                    }
                                    // If failure is not decisive
                                    else
                                    {
                                        // Notify user
                                        string msg = "--- SHOWING LAST TRANSACTION ERROR AFTER CHECKING LAST TRANSACTION (MATCHED) ---" + Environment.NewLine
                                            + Dictionary.GetDictionaryEntry(lastTransactionResponse, "STATUS_CODE")
                                            + " / " + Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT")
                                            + " / " + Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESPONSE_TEXT")
                                            + " / ";

                                        // Notify user
                                        System.Windows.Application.Current.Dispatcher.Invoke(() => Message.Notify(msg,
                                            "Error (6)", ToastNotificationType.Error));

                                        // Close loader
                                        UILoader.CloseLoader(this, loader);
                                    }
                                }
                                // If last transaction does NOT match
                                else
                                {
                                    // Notify user
                                    string msg = "--- LAST TRANSACTION ON VERIFONE TERMINAL DOES NOT MATCH CURRENT TRANSACTION ---" + Environment.NewLine
                                        + "Transaction FAILED";

                                    // Notify user
                                    System.Windows.Application.Current.Dispatcher.Invoke(() => Message.Notify(msg,
                                        "Error (7)", ToastNotificationType.Error));

                                    // Set success result
                                    Session.SetFlashVariable("VerifoneLoaderCommErrResult", "false");

                                    // Close loader
                                    UILoader.CloseLoader(this, loader);

                                    // Force close loader window
                                    UIFormsHelper.ForceCloseVerifoneLoaderWindow();

                                    // Close check status window
                                    this.Close();
                                }
                            }
                            // If last transaction timed out
                            else
                            {
                                // Notify user
                                string msg = "--- Last Transaction Report Timedout ";

                                // Notify user
                                System.Windows.Application.Current.Dispatcher.Invoke(() => Message.Notify(msg,
                                    "Error (8)", ToastNotificationType.Error));

                                // Close loader
                                UILoader.CloseLoader(this, loader);
                            }
                        }
                        // If cannot communicate with terminal
                        else
                        {
                            // Notify user
                            string msg = "--- Cannot Communicate with Terminal (Timeout) ---";

                            // Notify user
                            System.Windows.Application.Current.Dispatcher.Invoke(() => Message.Notify(msg,
                                "Error (9)", ToastNotificationType.Error));

                            // Close loader
                            UILoader.CloseLoader(this, loader);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Log error
                    Log.LogError(ex);

                    // Close loader
                    if (loader != null) UILoader.CloseLoader(this, loader);

                    // Notify user
                    Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                        MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                }
            }
            finally
            {
                // Enable button
                status_btn.IsEnabled = true;

                // Enable cancel button
                cancel_btn.IsEnabled = true;

                // Enable settings button
                settings_btn.IsEnabled = true;
            }
        }

        // Check last transaction
        private bool LastTransactionMatches(Dictionary<string, string> lastTransactionResponse)
        {
            // A match needs both conditions. INVOICE must equal sales_number as a string, and
            // TRANS_AMOUNT and received_credit_card_txt must parse to doubles that are equal once
            // rounded to 2 decimals. For example, "12.50" and "12.5" both give 12.5 and match, but
            // "12.51" does not. Parsing uses the current culture. Any exception shows the error
            // and returns false, which CheckStatus treats as a mismatch and closes with result
            // "false".
            try
            {
                // Get credit card received amount
                double receivedCreditCard = Convert.ToDouble(Session.GetSessionVariable("received_credit_card_txt"));

                // Get transaction number
                string salesNumber = Session.GetSessionVariable("sales_number").ToString();

                // Get stored amount
                double storedAmount = Convert.ToDouble(Dictionary.GetDictionaryEntry(lastTransactionResponse, "TRANS_AMOUNT"));

                // Get stored invoice
                string storedInvoice = Dictionary.GetDictionaryEntry(lastTransactionResponse, "INVOICE");

                // If they match, return true
                return storedInvoice == salesNumber && Math.Round(storedAmount, 2) == Math.Round(receivedCreditCard, 2);
            }
            catch (Exception ex)
            {
                // Log error
                Log.LogError(ex);

                // Notify user
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK");

                // Return error
                return false;
            }
        }

        // Cancel manual payment button
        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            // Confirmation comes first, so declining returns with the buttons untouched, and the
            // finally still re-enables them. On confirm, the result is "false" and closing the
            // session is skipped. The buttons are re-enabled in the finally even after Close.
            try
            {
                // Try to
                try
                {
                    // If button enabled
                    if (cancel_btn.IsEnabled)
                    {
                        // Ask user if sure user wants to cancel
                        if (!Message.UserValidatedAction("Are you sure the transaction was NOT PAID?", this, cancel_btn))
                            return;

                        // Disable button
                        cancel_btn.IsEnabled = false;

                        // Disable check status button
                        status_btn.IsEnabled = false;

                        // Disable button
                        settings_btn.IsEnabled = false;

                        // Set success result
                        Session.SetFlashVariable("VerifoneLoaderCommErrResult", "false");

                        // Skip closing session
                        Session.SetFlashVariable("VerifoneLoaderCommErrSkipCloseSession", "true");

                        // Force close loader window
                        UIFormsHelper.ForceCloseVerifoneLoaderWindow();

                        // Close window
                        this.Close();

                        // Show owner window
                        this.Owner.Focus();
                    }
                }
                catch (Exception ex)
                {
                    // Log error
                    Log.LogError(ex);

                    // Notify user
                    Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                        MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                }
            }
            finally
            {
                // Enable button
                cancel_btn.IsEnabled = true;

                // Enable check status button
                status_btn.IsEnabled = true;

                // Enable button
                settings_btn.IsEnabled = true;
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                // Log error
                Log.LogError(ex);

                // Notify user
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void settings_btn_Click(object sender, RoutedEventArgs e)
        {
            // The settings form is named by its full type name as a string, so renaming or moving
            // that class is not caught at compile time.
            UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Settings.Verifone.Verifone", this);
        }
        #endregion
    }
}
