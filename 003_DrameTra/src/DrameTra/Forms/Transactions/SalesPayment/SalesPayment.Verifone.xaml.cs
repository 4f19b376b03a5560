/*
 * Runs a card payment on a Verifone terminal from the sales payment window. The click handler
 * blocks a second run with creditCardPaymentStarted, checks demo mode and the terminal settings,
 * then sends session start, capture or credit, and session finish on worker threads, and passes
 * the replies to VerifoneResponseReceived. That method asks CaptureResponseSuccessfull whether the
 * money was taken. When the first reply is not decisive, that check asks the terminal for its last
 * transaction, matches it by invoice and amount, and stores a matched reply in the session object
 * "captureLastTransactionDictionary" for use in place of the capture reply. On success the receipt
 * text is built and SaveSales runs on the UI dispatcher, and StopVerifonePayment closes the loader
 * and resets the shared payment state.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using UITouchBox;
using EVBEVEL;
using ZALTEVIK;
using POSSPRO_Notifications;
using POSSPRO_Verifone;
using System.Windows.Threading;
using DrameTra.Forms.Loaders;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    //SALES PAYMENT UI
    //VERIFONE PAYMENT REQUEST
    public partial class SalesPayment : Window
    {
        //STANDALONE VERIFONE PAYMENT
        private async void Verifone_pay_btn_Click(object sender, RoutedEventArgs e)
        {
            // Any exception in the sequence is caught below, and the finally block force-closes
            // the loader window on every exit, including the early returns and the branches that
            // never open it.
            try
            {
                // Re-entry guard: while a payment is in progress the flag stays true, so further
                // clicks do nothing until a reset path sets it back to false.
                if (!creditCardPaymentStarted)
                {
                    // The flag is set before any check, so each rejection branch below must clear
                    // it again along with creditCardLine.
                    LogPayment("Process with Verifone Clicked", true);
                    creditCardPaymentStarted = true;
                    creditCardLine = ScmCreditCardAccounts.LoadRecordByProvider("Verifone");
                    // Only the exact string "yes" counts as demo mode; any other value, including
                    // "Yes", lets the payment go on.
                    if (Session.isDemoInstallation == "yes")
                    {
                        //Credit Card Payments are not allowed when in DEMO Mode
                        LogPayment("Credit Card Payments are not allowed when in DEMO Mode", true);
                        Message.Notify("Credit Card Payments are not allowed when in DEMO Mode", "Warning", ToastNotificationType.Warning);
                        creditCardPaymentStarted = false;
                        creditCardLine = null;
                    }
                    else if (string.IsNullOrEmpty(Session.VerifoneIP) || string.IsNullOrEmpty(Session.VerifoneMacKey) || string.IsNullOrEmpty(Session.VerifoneMacLabel) || string.IsNullOrEmpty(Session.VerifoneCounter))
                    {
                        // Reached when any one of the terminal IP, MAC key, MAC label or counter
                        // is null or empty; all four must be set to go on.
                        LogPayment("Verifone Payment Solution is not configured", true);
                        //Verifone Payment Solution is not configured
                        Message.Notify("Verifone Payment Solution is not configured", "Warning", ToastNotificationType.Warning);
                        creditCardPaymentStarted = false;
                        creditCardLine = null;
                    }
                    else if (IsFormValid())
                    {
                        // Reached only when IsFormValid passes. The charged total is the entered
                        // card amount plus its fee, stored in the session together with the sales
                        // number before the terminal is contacted.
                        double camount = (Convert.ToDouble(received_credit_card_txt.Text) + CalculateCreditCardFees(Convert.ToDouble(received_credit_card_txt.Text)));
                        Session.SetSessionVariable("received_credit_card_txt", camount.ToString());
                        Session.SetSessionVariable("sales_number", sales_number.ToString());

                        // The loader stays open for the whole terminal exchange and is closed by
                        // StopVerifonePayment, by the early-return paths, or by the forced close
                        // in finally.
                        VerifoneLoader loader = UILoader.OpenVerifoneLoader(this, "Connecting to Verifone Payment Solution ..." + Environment.NewLine + "Please process the payment on Verifone hardware...");

                        //start monitoring for loader, which might silently close
                        verifoneHeartBeatCheckTimer.Interval = TimeSpan.FromSeconds(30);
                        // The heartbeat timer ticks every 30 seconds while the terminal exchange
                        // runs; it is stopped once the capture reply arrives, in
                        // StopVerifonePayment, in VerifoneResponseReceived and in the catch block.
                        verifoneHeartBeatCheckTimer.Tick += VerifoneHeartBeatCheckTimer_Tick;
                        verifoneHeartBeatCheckTimer.Start();

                        // One request object serves start, capture and finish, so the counter
                        // updates pushed into it below carry over between the calls.
                        VerifoneRequests request = new VerifoneRequests(Session.GetVerifoneVariables(true));

                        //Session Start
                        Dictionary<string, string> start;
                        // Each log write and terminal call is awaited through Task.Run, so the UI
                        // thread and the loader stay responsive while the terminal waits for the
                        // customer.
                        await Task.Run(() => LogPayment("==================================================================", true));
                        await Task.Run(() => LogPayment("Send Start Sessions Request", true));
                        // The session is opened with the sales number, the logged-in user id and
                        // the current shift number as strings.
                        start = await Task.Run(() => request.SessionStart(sales_number.ToString(), Session.user_profile.user_id.ToString(), Session.current_shift.shiftNumber.ToString()));
                        await Task.Run(() => LogPayment("Response", true));
                        await Task.Run(() => LogPayment("==================================================================", true));
                        await Task.Run(() => LogPayment(Dictionary.ConvertDictionaryStringStringToString(start), true));
                        // The counter is advanced after the start reply and again after the
                        // capture reply, and the new Session.VerifoneCounter is handed to the
                        // request before its next call.
                        await Task.Run(() => SystemPreferences.IncrementVerifoneCounter());
                        await Task.Run(() => request.setCounter(Session.VerifoneCounter));
                        // If the start reply is not judged successful, the whole capture and
                        // finish block is skipped and control goes straight to
                        // StopVerifonePayment.
                        bool startSuccess = await Task.Run(() => VerifoneHelper.ResponseSuccessfull(start, false) == true);
                        if (startSuccess)
                        {
                            // Separator line in the payment log, marking the end of the start
                            // exchange before the capture request.
                            await Task.Run(() => LogPayment("==================================================================", true));

                            //Send Transaction
                            double captureAmount = ((Convert.ToDouble(received_credit_card_txt.Text) + CalculateCreditCardFees(Convert.ToDouble(received_credit_card_txt.Text))));
                            // Starts as an empty reply so the variable is set even before either
                            // branch fills it.
                            Dictionary<string, string> capture = new Dictionary<string, string>();
                            // Example: 20.00 entered with a 0.60 fee gives 20.60, which goes to
                            // CaptureAmount. A total of -15.00 goes to the credit branch as 15.00.
                            // A total of exactly 0 also takes the credit branch, with an amount of
                            // 0.
                            if (captureAmount > 0)
                            {
                                await Task.Run(() => LogPayment("Send Capture Request", true));
                                // In EBT mode the EBT payment mode string is passed with the
                                // capture; otherwise an empty string is passed.
                                capture = await Task.Run(() => request.CaptureAmount(captureAmount, IsEbtPaymentMode ? EbtPaymentMode : ""));
                                // The stop flag is read only after the awaited call returns. When
                                // it is set, the loader is closed and the handler returns without
                                // logging, finishing the session or calling StopVerifonePayment.
                                if (verifoneStopCaptureAndFinish)
                                {
                                    //Verifone Capture
                                    UILoader.ResetWindowStyleToDefault();
                                    UILoader.CloseVerifoneLoader(this, loader);
                                    return;
                                }
                            }
                            else
                            {
                                await Task.Run(() => LogPayment("Send Credit Request", true));
                                // Math.Abs turns the negative or zero total into the amount sent
                                // in the credit request.
                                capture = await Task.Run(() => request.CreditAmount(Math.Abs(captureAmount)));
                                // Same stop check as after the capture request, so the credit path
                                // can also end here before the finish request is sent.
                                if (verifoneStopCaptureAndFinish)
                                {
                                    //Verifone Capture
                                    UILoader.ResetWindowStyleToDefault();
                                    UILoader.CloseVerifoneLoader(this, loader);
                                    return;
                                }
                            }

                            //stop monitoring for loader, since it is no longer needed
                            StopVerifoneHeartBeatCheckTimer();

                            // By this point the heartbeat timer has been stopped, since the
                            // terminal has already answered the capture or credit request.
                            await Task.Run(() => LogPayment("Response", true));
                            await Task.Run(() => LogPayment("==================================================================", true));
                            await Task.Run(() => LogPayment(Dictionary.ConvertDictionaryStringStringToString(capture), true));
                            // Second counter advance, made after the capture reply and before the
                            // finish request uses the request object again.
                            await Task.Run(() => SystemPreferences.IncrementVerifoneCounter());
                            await Task.Run(() => request.setCounter(Session.VerifoneCounter));

                            //Session Finish
                            await Task.Run(() => LogPayment("==================================================================", true));
                            await Task.Run(() => LogPayment("Send finish Request", true));
                            // The session is finished whether the capture succeeded or not;
                            // VerifoneResponseReceived later checks this reply and may send a
                            // second finish.
                            Dictionary<string, string> finish = await Task.Run(() => request.SessionFinish());
                            // Third stop check, made after the finish request; when set, the
                            // capture and finish replies are never handed to
                            // VerifoneResponseReceived.
                            if (verifoneStopCaptureAndFinish)
                            {
                                //Verifone Capture
                                UILoader.ResetWindowStyleToDefault();
                                UILoader.CloseVerifoneLoader(this, loader);
                                return;
                            }
                            // The finish reply is logged in full before both replies are passed on
                            // for evaluation.
                            await Task.Run(() => LogPayment("Response", true));
                            await Task.Run(() => LogPayment("==================================================================", true));
                            await Task.Run(() => LogPayment(Dictionary.ConvertDictionaryStringStringToString(finish), true));

                            // Runs on a worker thread, which is why VerifoneResponseReceived and
                            // the checks it calls reach controls and the session through
                            // Application.Current.Dispatcher.Invoke.
                            await Task.Run(() => VerifoneResponseReceived(capture, finish));
                        }

                        // Reached whether the start request succeeded or failed, so the loader is
                        // closed and the flags are reset in both cases.
                        StopVerifonePayment(loader);
                    }
                    else
                    {
                        creditCardPaymentStarted = false;
                        creditCardLine = null;
                    }
                }
            }
            catch (Exception err)
            {
                // Stops the heartbeat timer first, then logs and shows the full exception, resets
                // the payment flags and lets the button state follow any charge that was already
                // recorded.
                StopVerifoneHeartBeatCheckTimer();
                Log.LogError(err);
                // The caption names the handler through reflection; the same error display pattern
                // is used by every method in this class.
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                creditCardPaymentStarted = false;
                creditCardLine = null;
                DisablePaymentSolutionButtonsIfPaymentCharged();
            }
            finally
            {
                // ForceCloseVerifoneLoaderWindow runs on every exit, so a loader left open by an
                // exception or an early return does not stay on screen.
                UIFormsHelper.ForceCloseVerifoneLoaderWindow();
            }
        }
        /// <summary>
        /// Normal teardown after a payment attempt: closes the given loader, clears
        /// creditCardPaymentStarted and creditCardLine, updates the payment buttons from the
        /// charged state, and stops the heartbeat timer. Errors are logged and shown, not rethrown.
        /// </summary>
        public void StopVerifonePayment(DrameTra.Forms.Loaders.VerifoneLoader loader)
        {
            try
            {
                UILoader.ResetWindowStyleToDefault();
                UILoader.CloseVerifoneLoader(this, loader);
                creditCardPaymentStarted = false;
                creditCardLine = null;
                // Comes after the flags are cleared, so the buttons reflect
                // creditCardPaymentCharged, which VerifoneResponseReceived sets only when the
                // capture succeeds.
                DisablePaymentSolutionButtonsIfPaymentCharged();

                //stop monitoring for loader, since it is no longer needed
                StopVerifoneHeartBeatCheckTimer();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        /// <summary>
        /// Judges the capture reply, saves the sale when money was taken, and cleans up the
        /// terminal session when the finish reply failed. Called from a worker thread, so UI and
        /// session access go through the dispatcher.
        /// </summary>
        public void VerifoneResponseReceived(Dictionary<string, string> capture, Dictionary<string, string> finish)
        {
            try
            {
                //stop monitoring for loader, since it is no longer needed
                StopVerifoneHeartBeatCheckTimer();

                // The success toast is turned off here, so CaptureResponseSuccessfull shows toasts
                // only for errors; it may store a matched last-transaction reply in the session
                // before returning.
                bool success = CaptureResponseSuccessfull(capture, false);

                Application.Current.Dispatcher.Invoke(new Action(() => {
                    // When CaptureResponseSuccessfull stored a matched last-transaction reply,
                    // that reply takes the place of the capture reply for the receipt, tip and
                    // balance fields read below.
                    if (Session.GetSessionObject("captureLastTransactionDictionary") != null)
                    {
                        capture = ((Dictionary<string, string>)Session.GetSessionObject("captureLastTransactionDictionary"));
                        // The stored reply belongs to this payment only.
                        Session.SetSessionObject("captureLastTransactionDictionary", null);
                    }
                }));

                // Only on success is creditCardPaymentCharged set and the sale saved; on failure
                // the code goes straight to the finish check.
                if (success)
                {
                    LogPayment("Payment Captured", true);
                    LogPayment("==================================================================", true);
                    Application.Current.Dispatcher.Invoke(new Action(() => Message.Notify("Payment Captured!", "Success", ToastNotificationType.Success)));
                    creditCardPaymentCharged = true;
                    LogPayment("Pending User Input for: Do you want to Print a Receipt?", true);
                    // Snack restaurant installations always print without asking; otherwise the
                    // Yes/No question is shown on the UI thread and only the exact answer "Yes"
                    // turns printing on.
                    string print_receipt = Session.isSnackRestaurantInstallation ? "Yes" : Application.Current.Dispatcher.Invoke(() => Message.Show(this, "Do you want to Print a Receipt?", "Print Receipt?", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false));
                    bool printReceipt = false;
                    if (print_receipt == "Yes")
                    {
                        LogPayment("Print Receipt = True", true);
                        printReceipt = true;
                    }
                    LogPayment("Calling Save Payment", true);
                    // Builds the receipt text: the masked account number and payment media, then
                    // each optional field with its label and a line break, added only when
                    // non-empty. The last field has no trailing line break.
                    string verifoneAuthInfo = GetVisibleAccountNumber(Dictionary.GetDictionaryEntry(capture, "ACCT_NUM")) + " " + Dictionary.GetDictionaryEntry(capture, "PAYMENT_MEDIA") + Environment.NewLine
                    + (!string.IsNullOrEmpty(Dictionary.GetDictionaryEntry(capture, "CARD_ENTRY_MODE")) ? Dictionary.GetDictionaryEntry(capture, "CARD_ENTRY_MODE") + Environment.NewLine : string.Empty)
                    + (!string.IsNullOrEmpty(Dictionary.GetDictionaryEntry(capture, "AUTH_CODE")) ? "Appr Code:" + Dictionary.GetDictionaryEntry(capture, "AUTH_CODE") + Environment.NewLine : string.Empty)
                    + (!string.IsNullOrEmpty(Dictionary.GetDictionaryEntry(capture, "REFERENCE")) ? "Ref:" + Dictionary.GetDictionaryEntry(capture, "REFERENCE") + Environment.NewLine : string.Empty)
                    + (!string.IsNullOrEmpty(Dictionary.GetDictionaryEntry(capture, "RESPONSE_TEXT")) ? "Response:" + Dictionary.GetDictionaryEntry(capture, "RESPONSE_TEXT") + Environment.NewLine : string.Empty)
                    + (!string.IsNullOrEmpty(Dictionary.GetDictionaryEntry(capture, "EMV_TAG_50")) ? Dictionary.GetDictionaryEntry(capture, "EMV_TAG_50") + Environment.NewLine : string.Empty)
                    + (!string.IsNullOrEmpty(Dictionary.GetDictionaryEntry(capture, "EMV_TAG_4F")) ? "AID: " + Dictionary.GetDictionaryEntry(capture, "EMV_TAG_4F") + Environment.NewLine : string.Empty)
                    + (!string.IsNullOrEmpty(Dictionary.GetDictionaryEntry(capture, "EMV_TAG_9F26")) ? "AC: " + Dictionary.GetDictionaryEntry(capture, "EMV_TAG_9F26") + Environment.NewLine : string.Empty)
                    + (!string.IsNullOrEmpty(Dictionary.GetDictionaryEntry(capture, "EMV_TAG_9F10")) ? "LAD: " + Dictionary.GetDictionaryEntry(capture, "EMV_TAG_9F10") : string.Empty);

                    // The EBT balance block is added only in EBT mode with a mode set. It runs on
                    // the dispatcher because it reads the amount text box.
                    if (IsEbtPaymentMode && !string.IsNullOrEmpty(EbtPaymentMode))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            // "CASH" reads the CB_AVAIL_BALANCE field; any other mode reads
                            // FS_AVAIL_BALANCE.
                            string balanceKey = EbtPaymentMode == "CASH" ? "CB_AVAIL_BALANCE" : "FS_AVAIL_BALANCE";
                            string availableBalance = !string.IsNullOrEmpty(Dictionary.GetDictionaryEntry(capture, balanceKey)) ? Dictionary.GetDictionaryEntry(capture, balanceKey) : "0.00";
                            double balance = Convert.ToDouble(string.IsNullOrEmpty(availableBalance) ? "0.00" : availableBalance);
                            double amount = (Convert.ToDouble(received_credit_card_txt.Text) + CalculateCreditCardFees(Convert.ToDouble(received_credit_card_txt.Text)));
                            // The amount just charged is subtracted from the balance in the reply.
                            // Example: a balance of 50.00 and a charge of 20.60 print 29.40; a
                            // missing balance counts as 0.00 and prints -20.60.
                            balance = balance - amount;
                            verifoneAuthInfo += Environment.NewLine + Environment.NewLine + "EBT " + EbtPaymentMode + " Balance as of " + Environment.NewLine + UIDateTime.FormatDateAndTimeAsString(DateTime.Now) + ":" + Environment.NewLine + "******************************" + Environment.NewLine + balance.ToString("N2") + Environment.NewLine + "******************************" + Environment.NewLine;
                        }));
                    }

                    // The tip comes from the same reply used for the receipt, which may be the
                    // matched last-transaction reply.
                    string verifoneTips = Dictionary.GetDictionaryEntry(capture, "TIP_AMOUNT");
                    // SaveSales runs on the UI thread with the receipt text, the print choice and
                    // the tip string.
                    Application.Current.Dispatcher.Invoke(new Action(() => SaveSales(0, verifoneAuthInfo, false, printReceipt, verifoneTips)));
                }
                // Checked on both success and failure of the capture.
                bool finishSucceeded = VerifoneHelper.ResponseSuccessfull(finish, false, false);
                // The flash variable must read exactly "true" to skip the second finish.
                bool skipCloseSession = Session.GetFlashVariable("VerifoneLoaderCommErrSkipCloseSession") == "true";
                // When the finish failed and no skip was asked for, a new request object sends
                // another SessionFinish, and the payment flags are reset here as well.
                if (!finishSucceeded && !skipCloseSession)
                {
                    //We need to clean the verifone terminal from the previous partial transaction.
                    VerifoneRequests request = new VerifoneRequests(Session.GetVerifoneVariables(true));
                    Dictionary<string, string> sessionFinish = request.SessionFinish();
                    bool verifoneCleanUpSuccessfull = VerifoneHelper.ResponseSuccessfull(sessionFinish, false, false);
                    UILoader.ResetWindowStyleToDefault();
                    creditCardPaymentStarted = false;
                    creditCardLine = null;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        /// <summary>
        /// Masks an account number down to its last four characters. Example: "1234567890" gives
        /// twelve asterisks followed by "7890". Null, empty or any value of five characters or
        /// fewer gives an empty string.
        /// </summary>
        private string GetVisibleAccountNumber(string accountNumber)
        {
            try
            {
                string visibleNumber = "";
                if (!string.IsNullOrEmpty(accountNumber) && accountNumber.Length > 5)
                {
                    // The asterisk prefix is always twelve characters long, whatever the length of
                    // the input.
                    visibleNumber = "************" + accountNumber.Substring(accountNumber.Length - 4, 4);
                }
                return visibleNumber;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
        }
        /// <summary>
        /// Decides whether a capture reply means money was taken. A RESULT_CODE of "4" is success,
        /// and a decisive non-4 code is failure. A non-decisive code leads to a last-transaction
        /// query matched by invoice and amount. Paths that open the communication error form return
        /// whether the flash variable "VerifoneLoaderCommErrResult" reads "true".
        /// </summary>
        private bool CaptureResponseSuccessfull(Dictionary<string, String> response, bool showSuccessNotification = true)
        {
            try
            {
                // A reply with no RESULT_CODE at all skips every check and goes straight to the
                // communication error form at the bottom.
                if (response.ContainsKey("RESULT_CODE"))
                {
                    if (response["RESULT_CODE"] == "4")
                    {
                        if (showSuccessNotification)
                        {
                            // Shown only when the caller asks for it; VerifoneResponseReceived
                            // passes false.
                            Application.Current.Dispatcher.Invoke(new Action(() => Message.Notify(Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT"), Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS"), ToastNotificationType.Success)));
                        }
                        return (true);
                    }
                    else
                    {
                        // A non-4 code that VerifoneHelper.DecisiveResultCode accepts is treated
                        // as a final answer, with no last-transaction query.
                        if (VerifoneHelper.DecisiveResultCode(response["RESULT_CODE"]))
                        {
                            // The error toast joins RESULT_CODE, RESULT, RESPONSE_TEXT and
                            // TERMINATION_STATUS, each followed by " / ".
                            string message = Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + " / " +
                                Dictionary.GetDictionaryEntry(response, "RESULT") + " / " +
                                Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + " / " +
                                Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + " / ";
                            Application.Current.Dispatcher.Invoke(new Action(() => Message.Notify(message, "Error (1)", ToastNotificationType.Error)));
                            return (false);
                        }
                        else
                        {
                            // If the terminal cannot be reached, the code skips to the
                            // communication error form and the retry flag.
                            if (VerifoneHelper.CanCommunicateWithTerminal())
                            {
                                // Asks the terminal for its last transaction to learn whether the
                                // unclear capture actually went through.
                                Dictionary<string, string> lastTransactionResponse = VerifoneHelper.LastTransactionCommand();
                                // Opens the error form when the last result is neither "4" nor "6"
                                // and is decisive; every other result goes to the else branch.
                                if ((Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT_CODE") != "4" && Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT_CODE") != "6") && VerifoneHelper.DecisiveResultCode(Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT_CODE")))
                                {
                                    // this block should never execute because the "if (Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT_CODE") != "-50")" block below is suppossed to take care of that
                                    Application.Current.Dispatcher.Invoke(new Func<Object>(() => UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.VerifoneLoaderCommErr", this, false, true)));
                                }
                                else
                                {
                                    // A last-transaction reply that itself carries the
                                    // communication error code goes to the error form instead of
                                    // being matched.
                                    if (Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT_CODE") != VerifoneHelper.CommunicationErrorCode)
                                    {
                                        // Matching runs on the dispatcher because it reads the
                                        // amount text box.
                                        if (Application.Current.Dispatcher.Invoke(() => LastTransactionMatches(lastTransactionResponse)))
                                        {
                                            // A matched reply is stored so
                                            // VerifoneResponseReceived can use it in place of the
                                            // capture reply.
                                            Application.Current.Dispatcher.Invoke(new Action(() => Session.SetSessionObject("captureLastTransactionDictionary", lastTransactionResponse)));

                                            // For the last-transaction reply, success is read from
                                            // STATUS_CODE "4" rather than RESULT_CODE.
                                            if (Dictionary.GetDictionaryEntry(lastTransactionResponse, "STATUS_CODE") == "4")
                                            {
                                                if (showSuccessNotification)
                                                {
                                                    Application.Current.Dispatcher.Invoke(new Action(() => Message.Notify("LAST TRANSACTION Matched and successful - " + Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESPONSE_TEXT"), Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT"), ToastNotificationType.Success)));
                                                }
                                                return (true);
                                            }
                                            else
                                            {
                                                // The indexer throws when STATUS_CODE is missing;
                                                // the catch below then logs and shows the error, and
                                                // the method returns false.
                                                if (VerifoneHelper.DecisiveResultCode(lastTransactionResponse["STATUS_CODE"]))
                                                {
                                                    string message = "--- SHOWING LAST TRANSACTION ERROR AFTER CHECKING LAST TRANSACTION (MATCHED) ---" + Environment.NewLine + Dictionary.GetDictionaryEntry(lastTransactionResponse, "STATUS_CODE") + " / " +
                                                        Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESULT") + " / " +
                                                        Dictionary.GetDictionaryEntry(lastTransactionResponse, "RESPONSE_TEXT") + " / ";
                                                    Application.Current.Dispatcher.Invoke(new Action(() => Message.Notify(message, "Error (2)", ToastNotificationType.Error)));
                                                    return (false);
                                                }
                                                else
                                                {
                                                    Application.Current.Dispatcher.Invoke(new Func<Object>(() => UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.VerifoneLoaderCommErr", this, false, true)));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // When the terminal's last transaction is not this
                                            // sale, the toast shows the original capture reply,
                                            // not the last-transaction reply.
                                            string message = "--- SHOWING INITIAL ERROR AFTER CHECKING LAST TRANSACTION (UNMATCHED) ---" + Environment.NewLine + Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + " / " +
                                                Dictionary.GetDictionaryEntry(response, "RESULT") + " / " +
                                                Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + " / " +
                                                Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + " / ";
                                            Application.Current.Dispatcher.Invoke(new Action(() => Message.Notify(message, "Error (3)", ToastNotificationType.Error)));
                                            return (false);
                                        }
                                    }
                                    else
                                    {
                                        Application.Current.Dispatcher.Invoke(new Func<Object>(() => UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.VerifoneLoaderCommErr", this, false, true)));
                                    }
                                }
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(new Func<Object>(() => UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.VerifoneLoaderCommErr", this, false, true)));
                            }

                            // Shared exit for the error-form paths: the result is true only when
                            // the flash variable reads exactly "true".
                            bool retry = Session.GetFlashVariable("VerifoneLoaderCommErrResult") == "true";
                            return (retry);
                        }
                    }
                }
                else
                {
                    // Missing RESULT_CODE is handled the same way as a non-decisive code with no
                    // usable last transaction.
                    Application.Current.Dispatcher.Invoke(new Func<Object>(() => UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.VerifoneLoaderCommErr", this, false, true)));
                    bool retry = Session.GetFlashVariable("VerifoneLoaderCommErrResult") == "true";
                    return (retry);
                }
            }
            catch (Exception err)
            {
                // Any exception, including a missing STATUS_CODE, is logged and shown here, and
                // control falls through to the false return below.
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            return (false); //this shouldn't be returned, but we should flag an unknown behavior here just in case      
        }
        /// <summary>
        /// Compares the terminal's last transaction with this sale. The invoice must equal
        /// sales_number as a string, and the amounts must agree to two decimals. Example: an
        /// entered total of 20.604 rounds to 20.60 and matches a TRANS_AMOUNT of "20.6".
        /// </summary>
        private bool LastTransactionMatches(Dictionary<string, string> lastTransactionResponse)
        {
            try
            {
                double amount = (Convert.ToDouble(received_credit_card_txt.Text) + CalculateCreditCardFees(Convert.ToDouble(received_credit_card_txt.Text)));
                string invoiceNumber = sales_number.ToString();
                // If the amount text does not convert to a number, the catch logs and shows the
                // error and the method returns false, so the sale counts as unmatched.
                double lastTransactionAmount = Convert.ToDouble(Dictionary.GetDictionaryEntry(lastTransactionResponse, "TRANS_AMOUNT"));
                string lastTransactionInvoiceNumber = Dictionary.GetDictionaryEntry(lastTransactionResponse, "INVOICE");
                // Both conditions must hold; an invoice match with a different amount still
                // returns false.
                return (lastTransactionInvoiceNumber == invoiceNumber && Math.Round(lastTransactionAmount, 2) == Math.Round(amount, 2));
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return (false);
            }
        }
        //CONTROLS EVENTS
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Form data is loaded once the window has loaded; any failure is logged and shown,
                // and the window stays open.
                InitializeFormData();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
    }
}
