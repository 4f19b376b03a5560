/*
 * Drives the extra payment choices of the sales payment window. It replays a payment mode stored
 * in the session as if its button had been pressed, switches the panel between cash, card,
 * more-options, other-method and split-tender views, and toggles whether card processing fees are
 * refunded. An EBT balance inquiry runs a terminal session on worker tasks and bumps the shared
 * terminal counter before and after the balance command. It finishes the session whether or not
 * the balance reply is accepted. After a sale, a background sync sends the sale to the server,
 * guarded by a lock and a flag so only one sync runs at a time, and reports progress through the
 * owning sales window's sync indicator. Most methods catch exceptions, log them and show them in
 * an error dialog.
 */
using FontAwesome.WPF;
using Microsoft.Win32;
using DrameTra.Forms.Loaders;
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using POSSPRO_Verifone;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UITouchBox;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    /// <summary>
    /// Interaction logic for SalesPayment.xaml
    /// </summary>
    public partial class SalesPayment : Window
    {
        /// <summary>
        /// Applies the payment mode preselected in the session's flash variables by simulating the matching payment option click.
        /// </summary>
        private void SimulateUserPaymentOption()
        {
            try
            {
                // The whole switch runs through the dispatcher because the click helpers touch
                // controls. Invoke blocks until the chosen helper returns and rethrows its
                // exceptions here, so the catch below also covers failures inside the lambda.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Both flash values are read before any branch runs. A mode value other than
                    // the four matched below leaves the window as it is.
                    var paymentModeSelected = Session.GetFlashVariable("paymentModeSelected");
                    var paymentModeSelectedSplitTenderOnly = Session.GetFlashVariable("paymentModeSelectedSplitTenderOnly");

                    // The comparisons are case-sensitive, so a stored value such as Cash matches
                    // no branch.
                    if ("cash" == paymentModeSelected)
                    {
                        this.CashButtonClicked();
                    }
                    else if ("creditCard" == paymentModeSelected)
                    {
                        this.CreditCardButtonClicked();
                    }
                    else if ("more" == paymentModeSelected)
                    {
                        // A more-options request only opens that view when there is a positive
                        // total to pay. For example, a total of 12.50 opens more options, while
                        // 0.00 or a negative total opens the cash view instead.
                        if (SalesPayment.sales_payment_general_total > 0)
                        {
                            this.MoreOptionsButtonClicked();
                        }
                        else
                        {
                            this.CashButtonClicked();
                        }
                    }
                    else if ("splitTender" == paymentModeSelected)
                    {
                        this.SplitTenderButtonClicked();
                        // Split tender only disables the three single-mode buttons, so the cashier
                        // stays in the split view. The others amount box then gets focus with its
                        // text selected, so typing replaces it.
                        if ("yes" == paymentModeSelectedSplitTenderOnly)
                        {
                            this.pay_with_cash_btn.IsEnabled = false;
                            this.pay_with_credit_Card_btn.IsEnabled = false;
                            this.pay_with_more_options_btn.IsEnabled = false;
                        }
                        this.received_others_txt.Focus();
                        this.received_others_txt.SelectAll();
                    }
                });
            }
            catch (Exception er)
            {
                Log.LogError(er);
                Message.Show(this, er.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles the Verifone settings button click, opening the Verifone settings form.
        /// </summary>
        /// <param name="sender">The button that triggered the event.</param>
        /// <param name="e">Event data.</param>
        private void Verifone_settings_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Settings.Verifone.Verifone", this, false, false);
            }
            catch (Exception er)
            {
                Log.LogError(er);
                Message.Show(this, er.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles the cash amount input field key up event, moving focus to save button when Enter is pressed.
        /// </summary>
        /// <param name="sender">The text box that triggered the event.</param>
        /// <param name="e">Event data.</param>
        private void Received_cash_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // This handler fires on key up, while the gift card box reacts on key down. Only
                // Enter moves focus; every other key is left to the text box.
                if (e.Key == Key.Return)
                {
                    this.save_btn.Focus();
                }
            }
            catch (Exception er)
            {
                Log.LogError(er);
                Message.Show(this, er.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles gift card amount input field key down events for quick payment submission.
        /// </summary>
        /// <param name="sender">The text box that triggered the event.</param>
        /// <param name="e">Event data containing information about the key that was pressed.</param>
        /// <remarks>
        /// When Enter is pressed in the amount field, focus moves to the save button.
        /// </remarks>
        private void Received_gift_card_txt_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // This is the same Enter-to-save step as the cash box, but on key down, so focus
                // leaves the box before the key is released.
                if (e.Key == Key.Return)
                {
                    this.save_btn.Focus();
                }
            }
            catch (Exception er)
            {
                Log.LogError(er);
                Message.Show(this, er.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles credit card selection change events, loading the selected credit card account.
        /// </summary>
        /// <param name="sender">The combo box that triggered the selection change.</param>
        /// <param name="e">Event data containing information about the selection change.</param>
        /// <remarks>
        /// Loads the selected credit card account from the database using the combo box value.
        /// </remarks>
        private void Credit_card_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                // The combo items are DataRowView rows, and the row's id column is converted to a
                // long to load the account into creditCardLine. With no selection, SelectedItem is
                // null and reading Row throws. That exception, or a null id that can't convert,
                // ends in the error dialog below.
                var row = ((DataRowView)(this.credit_card_cmb.SelectedItem)).Row;
                creditCardLine = ScmCreditCardAccounts.LoadRecordByID(Convert.ToInt64(row["id"]));
            }
            catch (Exception er)
            {
                Log.LogError(er);
                Message.Show(this, er.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles the "More Payment Options" button click, calling the extracted method.
        /// </summary>
        /// <param name="sender">The button that triggered the event.</param>
        /// <param name="e">Event data.</param>
        private void Pay_with_more_options_btn_Click(object sender, RoutedEventArgs e)
        {
            MoreOptionsButtonClicked();
        }

        /// <summary>
        /// Handles the "More Payment Options" button click logic. Hides all payment options and shows advanced payment options like split tender and EBT-specific controls.
        /// </summary>
        private void MoreOptionsButtonClicked()
        {
            // Correction and store credit items keep their current view. Dual pricing totals are
            // still switched off at the end for every item.
            if (false == correctionItem && false == storeCreditItem)
            {
                this.HideAllPaymentOptions();
                // String equality is ordinal and case-sensitive, so only the exact value yes turns
                // EBT split tender on; Yes or true count as off.
                bool allowEbtsplitTender = "yes" == this.preferences["AllowEbtSplitTender"].preferenceValue;
                // The others button panel is hidden only for EBT without split tender allowed. In
                // every other case, including non-EBT sales, it is shown.
                if (IsEbtPaymentMode && !allowEbtsplitTender)
                {
                    this.others_buttons_sp.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.others_buttons_sp.Visibility = Visibility.Visible;
                }

                // With EBT and split tender allowed, gift card, other and reward point payments
                // are disabled and split tender is explicitly enabled, leaving split tender as the
                // only extra route.
                if (IsEbtPaymentMode && allowEbtsplitTender) // When Split Tender is On, we might disable some buttons for EBT
                {
                    this.pay_with_Gift_Card_btn.IsEnabled = false;
                    this.pay_with_others_btn.IsEnabled = false;
                    this.pay_with_reward_points_btn.IsEnabled = false;
                    this.pay_with_split_tender_btn.IsEnabled = true;
                }
            }

            ToggleDualPricingTotals(false);
        }

        /// <summary>
        /// Handles the "Others Payment Method" button click, calling the extracted method.
        /// </summary>
        /// <param name="sender">The button that triggered the event.</param>
        /// <param name="e">Event data.</param>
        private void Pay_with_others_btn_Click(object sender, RoutedEventArgs e)
        {
            OthersButtonClicked();
        }

        private void OthersButtonClicked()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The log entry is written before the checks, so refused attempts are logged
                    // too.
                    LogPayment("Others Payment Button Clicked");
                    // Once a card or gift card charge has gone through, switching to another
                    // method is refused with a toast and the entered amounts stay untouched. When
                    // both flags are set, the card message wins.
                    if (creditCardPaymentCharged)
                    {
                        Message.Notify("Credit Card Payment Already Processed with Payment Solution, Cannot Apply." + Environment.NewLine + "Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    }
                    else if (giftCardPaymentCharged)
                    {
                        Message.Notify("Gift Card Payment Already Processed on ERP, Cannot Apply." + Environment.NewLine + "Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    }
                    else
                    {
                        // Otherwise the whole balance moves to the other-method box. Every other
                        // amount is zeroed, the fee and gift card fields are cleared, and the
                        // others box gets the total formatted N2. For example, 1234.5 becomes
                        // 1,234.50 under an en-US culture.
                        this.FillOtherPaymentCombo();
                        this.ShowOtherPaymentOptions();
                        this.received_cash_txt.Text = "0.00";
                        this.received_check_txt.Text = "0.00";
                        this.received_credit_card_txt.Text = "0.00";
                        this.credit_card_fees_txt.Text = "";
                        this.received_gift_card_txt.Text = "0.00";
                        this.received_others_txt.Text = SalesPayment.sales_payment_general_total.ToString("N2");
                        this.gift_card_information_lbl.Text = "";
                        this.gift_card_number_txt.Text = "";
                        // Focus with the text selected lets the cashier overwrite the prefilled
                        // total at once.
                        this.received_others_txt.Focus();
                        this.received_others_txt.SelectAll();
                    }
                });
            }
            catch (Exception er)
            {
                Log.LogError(er);
                Message.Show(this, er.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles the refund processing fees button click, toggling fee refund status and updating processing fee calculations.
        /// </summary>
        /// <param name="sender">The button that triggered the event.</param>
        /// <param name="e">Event data.</param>
        private void Refund_processing_fees_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is created as false on first use so the toggle below always has a value
                // to flip. The first click therefore turns refunding on.
                if (!salesMetaData.ContainsKey("refundProcessingFees")) salesMetaData.Add("refundProcessingFees", false);
                salesMetaData["refundProcessingFees"] = !(bool)salesMetaData["refundProcessingFees"];
                // When refunding is on, the announced amount is the card amount plus its fee
                // rounded to cents. For example, 100.00 with a calculated fee of 3.456 gives 100 +
                // 3.46 = 103.46. When refunding is off, only the card amount is announced, as a
                // warning toast.
                if ((bool)salesMetaData["refundProcessingFees"])
                {
                    // The check icon and background brush change together with the flag, so the
                    // button shows its current state.
                    this.refund_processing_fees_img.Source = new BitmapImage(new Uri("pack://application:,,,/DrameTra;component/Public/Images/2_White/Check.png"));
                    this.refund_processing_fees_btn.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 21, 149, 71));
                    Double baseAmount = Convert.ToDouble(this.received_credit_card_txt.Text);
                    var calculatedFee = this.CalculateCreditCardFees(baseAmount);
                    var total = baseAmount + Math.Round(calculatedFee, 2);
                    Message.Notify("Will be Refunded", Session.primary_currency.nativeDescription + " " + total.ToString("N2"), ToastNotificationType.Information);
                }
                else
                {
                    this.refund_processing_fees_img.Source = new BitmapImage(new Uri("pack://application:,,,/DrameTra;component/Public/Images/2_White/Cross.png"));
                    this.refund_processing_fees_btn.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 170, 102, 102));
                    Double CreditGiven2 = Convert.ToDouble(this.received_credit_card_txt.Text);
                    Message.Notify("Will be Refunded", Session.primary_currency.nativeDescription + " " + CreditGiven2.ToString("N2"), ToastNotificationType.Warning);
                }
                // Totals are recalculated in both branches, only after the flag, icon and toast
                // have been updated.
                this.CalculateTotals();
            }
            catch (Exception er)
            {
                Log.LogError(er);
                Message.Show(this, er.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles the EBT balance button click, processing balance inquiry requests through Verifone integration.
        /// </summary>
        /// <param name="sender">The button that triggered the event.</param>
        /// <param name="e">Event data.</param>
        private async void Ebt_balance_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Outside EBT mode the click does nothing, and no loader is shown.
                if (IsEbtPaymentMode)
                {
                    LogPayment("===============");
                    LogPayment("Fetching EBT Balance");
                    // The loader is closed in the finally block, so it goes away even when a
                    // terminal step throws.
                    var loader = UILoader.OpenLoader(this, "Fetching EBT Balance ...");
                    try
                    {
                    // A new request object is built from the session's terminal settings. Each
                    // blocking terminal call runs on a worker task and is awaited, so the window
                    // stays responsive while the terminal answers.
                    var request = new VerifoneRequests(Session.GetVerifoneVariables());
                    LogPayment("Start Session");
                    var startTask = Task.Run(() => request.SessionStart(sales_number.ToString(), Session.user_profile.user_id.ToString(), Session.current_shift.shiftNumber.ToString()));
                    var start = await startTask;

                    // The shared counter is incremented and the new session value is handed to the
                    // request before the start reply is checked, so the counter moves even when
                    // the start failed.
                    await Task.Run(() => SystemPreferences.IncrementVerifoneCounter());
                    await Task.Run(() => request.setCounter(Session.VerifoneCounter));
                    bool startSuccess = await Task.Run(() => VerifoneHelper.ResponseSuccessfull(start));
                    // If the session fails to start, no balance command is sent and no finish is
                    // attempted.
                    if (startSuccess)
                    {
                        LogPayment("Session Started-Sending EBT Balance Command");
                        // EbtPaymentMode selects the balance kind. The reply is read field by
                        // field through Dictionary.GetDictionaryEntry.
                        var balanceRequest = Task.Run(() => VerifoneHelper.EBTBalanceCommand(EbtPaymentMode));
                        var verifoneResponse = await balanceRequest;
                        string ResultCode = Dictionary.GetDictionaryEntry(verifoneResponse, "RESULT_CODE");

                        // Only result codes 4 and 5 are treated as a balance reply. Anything else
                        // is logged and shown as an error toast built from the code, result,
                        // response text and termination status, joined by slashes.
                        if (ResultCode == "4" || ResultCode == "5")
                        {
                            LogPayment("Balance Received");
                            // CASH mode reads CB_AVAIL_BALANCE; every other mode reads
                            // FS_AVAIL_BALANCE. The value is shown as returned, without parsing.
                            string BalanceType = EbtPaymentMode == "CASH" ? "CB_AVAIL_BALANCE" : "FS_AVAIL_BALANCE";
                            string StringBalance = Dictionary.GetDictionaryEntry(verifoneResponse, BalanceType);
                            // The dialog's Yes and No buttons are relabeled Print and Close, so a
                            // Yes result means print and any other result just closes.
                            var MessageResult = POSSPRO_Notifications.Message.Show(this, EbtPaymentMode + " Balance: " + StringBalance, "EBT " + EbtPaymentMode + " Balance", MessageBoxButton.YesNo, MessageBoxImage.Asterisk, OK_button_text: "", Cancel_button_text: "", Yes_button_text: "Print", No_button_text: "Close");
                            if ("Yes" == MessageResult)
                            {
                                LogPayment("Printing Balance");
                                // The receipt text carries the account number and auth code as
                                // returned, a timestamp taken at print time, and the balance
                                // string after the currency description, with separator rules
                                // between blocks.
                                string PrintString = "EBT " + EbtPaymentMode + " Balance" + Environment.NewLine +
                                    "____________________________" + Environment.NewLine +
                                    Environment.NewLine +
                                    "Account Number: " + Dictionary.GetDictionaryEntry(verifoneResponse, "ACCT_NUM") + Environment.NewLine +
                                    "Auth Code: " + Dictionary.GetDictionaryEntry(verifoneResponse, "AUTH_CODE") + Environment.NewLine +
                                    "____________________________" + Environment.NewLine +
                                    Environment.NewLine +
                                    "Balance as of " + Environment.NewLine +
                                    UIDateTime.FormatDateAndTimeAsString(DateTime.Now)
                                    + ":" + Environment.NewLine +
                                    Session.primary_currency.nativeDescription + " " + StringBalance + Environment.NewLine +
                                    "____________________________";
                                await Task.Run(() => PrintReports.PrintEBTBalanceReceipt(PrintString));
                                LogPayment("Printed");
                            }
                        }
                        else
                        {
                            string message = ResultCode + " / " + Dictionary.GetDictionaryEntry(verifoneResponse, "RESULT") + " / " + Dictionary.GetDictionaryEntry(verifoneResponse, "RESPONSE_TEXT") + " / " + Dictionary.GetDictionaryEntry(verifoneResponse, "TERMINATION_STATUS") + " / ";
                            LogPayment("EBT Balance Request Error " + Environment.NewLine + Environment.NewLine + message + Environment.NewLine + Environment.NewLine);
                            // The toast is marshalled to the dispatcher thread before it is shown.
                            Application.Current.Dispatcher.Invoke(() => POSSPRO_Notifications.Message.Notify(message, "Error (20)", POSSPRO_Notifications.ToastNotificationType.Error));
                        }

                        // The counter is incremented again before finishing, so an inquiry that
                        // reaches this point advances it twice.
                        LogPayment("Increment Verifone Counter");
                        await Task.Run(() => SystemPreferences.IncrementVerifoneCounter());
                        await Task.Run(() => request.setCounter(Session.VerifoneCounter));
                        LogPayment("Finishing Session");
                        var finishTask = Task.Run(() => request.SessionFinish());
                        var finish = await finishTask;
                        bool finishSuccess = VerifoneHelper.ResponseSuccessfull(finish, false, false);
                        LogPayment("Session Finished: " + finishSuccess);
                        // If finishing fails, a fresh request object built from the same settings
                        // tries to finish again. The original request's finish is then called once
                        // more, and its reply is ignored.
                        if (!finishSuccess)
                        {
                            LogPayment("Finishing Session Again");
                            var finishRequest = new VerifoneRequests(Session.GetVerifoneVariables());
                            var finishRequestT = Task.Run(() => finishRequest.SessionFinish());
                            var finishRequestD = await finishRequestT;
                            bool finishRequestDSuccess = VerifoneHelper.ResponseSuccessfull(finishRequestD, false, false);
                            LogPayment("Session Finished: " + finishRequestDSuccess);
                            await Task.Run(() => request.SessionFinish());
                        }
                    }
                    }
                    finally
                    {
                        UILoader.CloseLoader(this, loader);
                    }
                }
            }
            catch (Exception er)
            {
                Log.LogError(er);
                Message.Show(this, er.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Triggers background synchronization with duplicate prevention.
        /// </summary>
        /// <param name="salesNumber">The sales number to sync.</param>
        private async void TriggerBackgroundSync(long salesNumber)
        {
            try
            {
                // Check if sync is already in progress
                lock (syncLock)
                {
                    // The flag is checked and set under the same lock, so two quick calls can't
                    // both start a sync. A call made while one runs is skipped and logged, not
                    // queued.
                    if (backgroundSyncInProgress)
                    {
                        LogPayment($"Background sync already in progress - skipping sync for sales #{salesNumber}");
                        return;
                    }
                    // From here on the flag must be cleared on every path. The worker's finally
                    // block and the outer catch both clear it.
                    backgroundSyncInProgress = true;
                }

                // Show syncing indicator
                var owner = this.Owner;
                // The syncing indicator appears only when the owner is a Sales window; otherwise
                // the sync runs without any indicator.
                if (owner is Sales.Sales salesForm)
                {
                    Application.Current.Dispatcher.Invoke(() => salesForm.ShowSyncIndicator("syncing"));
                }

                await Task.Run(() =>
                {
                    try
                    {
                        // With no server connection the indicator shows error and the worker
                        // returns without syncing. Its finally block still clears the flag.
                        if (!Internet.IsConnectionToServerAvailable())
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Owner is read again inside each dispatcher call rather than
                                // reusing the earlier local.
                                if (Owner is Sales.Sales offlineSalesForm) offlineSalesForm.ShowSyncIndicator("error");
                            });
                            return;
                        }

                        // Disable auto-close to keep connection open for sync
                        DBConnect.SetAutoCloseConnection(false);
                        // Auto-close is switched off for the duration of this sync call and
                        // switched back on once it returns.
                        ZALTEVIK.RequestController.SyncAfterTransactions("SendDataToServer", salesNumber, false);
                        DBConnect.SetAutoCloseConnection(true);

                        // Show success indicator
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (Owner is Sales.Sales syncedSalesForm) syncedSalesForm.ShowSyncIndicator("success");
                        });

                        // Success is logged only after the sync call returns and the indicator has
                        // been switched.
                        LogPayment("Background Sync Completed Successfully");
                    }
                    catch (Exception er)
                    {
                        // A sync failure is logged and turns the indicator to error instead of
                        // reaching the caller. No dialog is shown for it.
                        Log.LogError(er);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (Owner is Sales.Sales failedSalesForm) failedSalesForm.ShowSyncIndicator("error");
                        });
                        LogPayment("Background Sync Error: " + er.Message);
                    }
                    finally
                    {
                        lock (syncLock)
                        {
                            backgroundSyncInProgress = false;
                        }
                    }
                });
            }
            catch (Exception er)
            {
                // This catch covers failures outside the worker task, such as the first indicator
                // call. It clears the flag so later syncs are not blocked, and because the method
                // is async void, nothing escapes to the caller.
                Log.LogError(er);
                LogPayment("Background Sync Trigger Error: " + er.Message);
                lock (syncLock)
                {
                    backgroundSyncInProgress = false;
                }
            }
        }
    }
}
