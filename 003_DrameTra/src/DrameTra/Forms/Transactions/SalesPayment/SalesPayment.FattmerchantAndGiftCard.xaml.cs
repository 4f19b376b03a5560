/*
 * Runs the card-terminal side of the payment window: it checks a card charge through the
 * FattmerchantAPI calls, polls its status, asks the cashier to confirm unclear outcomes, and saves
 * the sale once the charge is accepted. It also checks the amount typed in the gift card box,
 * looks up and shows the gift card balance, and decides whether the window may close. These
 * methods share window fields: msg holds the reason text shown to the cashier,
 * creditCardPaymentCharged and giftCardPaymentCharged stop Window_Closing from closing the window,
 * and giftCardBalance, set by GetGiftCardInformation, is the limit that
 * Received_gift_card_txt_LostFocus checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System.Windows.Controls;
using System.Reflection;
using UITouchBox;
using System.Threading.Tasks;
using ZALTEVIK;
using static EVBEVEL.UILoader;
using static LorroNia.Session;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    public partial class SalesPayment : Window
    {
        /// <summary>
        /// Works out a status code (0 cancelled, 2 error, negative still waiting, positive
        /// charged), then acts on it. A reply with no id is first recovered through
        /// SearchFattmerchantLastTransaction and the cashier's answers. A still-negative status
        /// starts polling by id. Both retry answers call this method again with the latest
        /// dictionary and rechargeQueue false, so a retry only re-checks and never queues a new
        /// charge.
        /// </summary>
        private void CheckFattmerchantPaymentStatus(Dictionary<string, string> payment, bool rechargeQueue = false)
        {
            // Starts as null so the catch block can tell whether the loader form was opened before
            // the failure.
            dynamic loader = null;
            try
            {
                string theMsg = "Please process the payment on Fattmerchant hardware...";
                UILoader.loader_description = theMsg;
                UpdateLoaderTimeToShow();
                loader = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", this);
                UILoader.DoEvents();

                // When true, the dictionary passed in is replaced by the reply to a newly queued
                // charge, so it is only used on the first call and not on retries.
                if (rechargeQueue)
                {
                    payment = FattmerchantChargeQueue();
                }

                // The interval is in milliseconds, as the log line divides it by 1000 to show
                // seconds.
                int fmIntervalTime = Config.GetFattmerchantRecheckInterval();
                // -1 means "keep polling"; it stays negative only if none of the recovery branches
                // below settles the outcome.
                int PaymentStatus = -1;
                // A reply with no usable id cannot be polled, so the code decides the outcome here
                // or recovers the transaction by searching.
                if (!payment.ContainsKey("id") || string.IsNullOrEmpty(payment["id"]))
                {
                    // Case-insensitive substring match, so a message such as "User Cancelled" or
                    // "cancelled by user" counts as a cancel.
                    if (payment.ContainsKey("message") && payment["message"].IndexOf("cancel", 0, payment["message"].Length, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        Session.LogPayment("Fattmerchant Transaction Cancelled (No ID and Message = User Cancelled)");
                        msg = "No Transaction ID Received from Fattmerchant - User Cancelled";
                        PaymentStatus = 0;
                    }
                    else
                    {
                        Session.LogPayment("Searching for Last Fattmerchant Transaction");
                        // The original reply message is kept in msg before payment is overwritten
                        // by the search result, so it can still be shown if the search finds
                        // nothing.
                        msg = payment.ContainsKey("message") ? payment["message"] : string.Empty;
                        payment = SearchFattmerchantLastTransaction();
                    }

                    // Skipped when the reply was already classed as cancelled, since no search ran
                    // and payment still holds the charge reply.
                    if (PaymentStatus != 0)
                    {
                        // The search returns an empty dictionary when offline or on an exception,
                        // which lands here as an error the cashier can retry.
                        if (!payment.ContainsKey("id"))
                        {
                            Session.LogPayment("Last Fattmerchant Transaction Not Found");
                            msg = (msg != string.Empty) ? msg : "No Transaction ID Received from Fattmerchant";
                            PaymentStatus = 2;
                        }
                        else if (Convert.ToBoolean(payment["success"]))
                        {
                            // A successful transaction whose id is already stored as a payment
                            // number belongs to an earlier sale, so it is treated as an error and
                            // not collected twice.
                            if (SalesPayments.cltPaymentNumberExists(payment["id"]))
                            {
                                Session.LogPayment("Last Fattmerchant Transaction Already Collected and Existing in POSSPRO DB - Fattmerchant Did not queue the Charge");
                                msg = "Transaction ID Received Already Processed Previously";
                                PaymentStatus = 2;
                            }
                            else
                            {
                                // The found transaction may be the last charge on the account
                                // rather than this sale's, so the cashier must confirm the amount
                                // against its auth code and reference.
                                Session.LogPayment("Pending User Input for: Did you receive the Amount of " + received_credit_card_txt.Text + " having \"Code: " + payment["authcode"] + "\" and \"Ref: " + payment["pnref"] + "\"?");
                                var returnLastTransaction = Message.Show(this, "Did you receive the Amount of " + received_credit_card_txt.Text + " having \"Code: " + payment["authcode"] + "\" and \"Ref: " + payment["pnref"] + "\"?", "Confirm Fattmerchant Collection", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (returnLastTransaction == "Yes")
                                {
                                    Session.LogPayment("Last Fattmerchant Transaction Already Collected and NOT Existing in POSSPRO - Confirmed as Received by User");
                                    msg = payment.ContainsKey("message") ? payment["message"] : string.Empty;
                                    // The confirmed transaction goes through the same check as a
                                    // polled reply; if that check still returns negative, the loop
                                    // below polls it by id.
                                    PaymentStatus = IsFattmerchantPaymentPending(payment);
                                }
                                else
                                {
                                    Session.LogPayment("Last Fattmerchant Transaction Already Collected and NOT Existing in POSSPRO - NOT Confirmed as Received by User");
                                    msg = "Transaction ID Received is Collected and NOT Confirmed as Received by User";
                                    PaymentStatus = 2;
                                }
                            }
                        }
                        else if (payment["message"].IndexOf("cancel", 0, payment["message"].Length, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            // Only the answer "No" gives an error; any other answer is taken as a
                            // confirmed cancel.
                            Session.LogPayment("Pending User Input for: Did you Cancel the Payment?");
                            var cancelled = Message.Show(this, "Did you Cancel the Payment?", "Payment Cancelled", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (cancelled == "No")
                            {
                                Session.LogPayment("Last Fattmerchant Transaction Cancelled - NOT Confirmed as Cancelled by User");
                                msg = "Transaction ID Received Cancelled and was NOT Confirmed as Cancelled by User";
                                PaymentStatus = 2;
                            }
                            else
                            {
                                Session.LogPayment("Last Fattmerchant Transaction Cancelled - Confirmed as Cancelled by User");
                                msg = "Transaction ID Received Cancelled and was Confirmed as Cancelled by User";
                                PaymentStatus = 0;                            
                            }
                        }
                        //Else you will have to ask for Retry

                    }
                }

                // Polling stops at three replies carrying the no-message marker or six iterations,
                // whichever comes first. A reply that is still pending at that point is turned
                // into a cancel.
                int noResponseCounter = 0;
                int maximumNoResponses = 3;
                int countCalls = 0;
                int maximumCalls = 6;
                while (PaymentStatus < 0)
                {
                    countCalls++;
                    UpdateLoaderTimeToShow();
                    // When the caller adds this key, the first pass evaluates the dictionary it
                    // already has without waiting or fetching. The key is then removed, so later
                    // passes fetch.
                    if (payment.ContainsKey("skipFattmerchantPaymentStatusFetch"))
                    {
                        payment.Remove("skipFattmerchantPaymentStatusFetch");
                    }
                    else
                    {

                        Session.LogPayment("Waiting for " + (fmIntervalTime / 1000) + " seconds");
                        Sleep(fmIntervalTime);
                        // Shows both counters against their limits on the loader so the cashier
                        // can see how close polling is to giving up.
                        loader.SetDescription(theMsg + System.Environment.NewLine + System.Environment.NewLine + "Number of Status Requests:                                                                      " + countCalls + " (Stops At " + maximumCalls + ")" + System.Environment.NewLine + "Number of Status Requests Without Response After Charge:           " + noResponseCounter + " (Stops At " + maximumNoResponses + ")");
                        UpdateLoaderTimeToShow();
                        Session.LogPayment("Awaiting Response - Payment Status: " + PaymentStatus.ToString());

                        // Each fetch uses the id from the previous reply, and the new reply
                        // replaces the whole dictionary.
                        payment = FetchFattmerchantPaymentStatus(payment["id"]);
                        // This exact message marks a reply with no content and counts only toward
                        // the no-response limit.
                        if (payment.ContainsKey("message") && payment["message"] == "wait, response has no message")
                        {
                            noResponseCounter++;
                        }
                        UpdateLoaderTimeToShow();
                    }
                    

                    Session.LogPayment("---------------------Start Payment Status Response----------------------------");
                    // Every key and value of each reply is logged so the payment log keeps the
                    // full raw status history.
                    foreach (KeyValuePair<string, string> entry in payment)
                    {
                        Session.LogPayment("Key: " + entry.Key.ToString() + " | " + entry.Value.ToString());
                    }

                    Session.LogPayment("---------------------End Payment Status Response----------------------------");
                    // The reply is evaluated first; reaching a limit sets status 0 only when the
                    // reply is still pending.
                    PaymentStatus = IsFattmerchantPaymentPending(payment);
                    if(PaymentStatus < 0 && (noResponseCounter >= maximumNoResponses || countCalls >= maximumCalls))
                    {
                        // When both limits are reached together, the no-response reason is the one
                        // reported; for example, on the sixth call with three empty replies msg
                        // becomes "No Response Limit Reached".
                        msg = noResponseCounter >= maximumNoResponses ? "No Response Limit Reached" : "Wait Response Limit Reached";
                        PaymentStatus = 0;
                    }
                    
                }

                // Refreshes timeToShow so the logged total wait covers the whole polling phase.
                UpdateLoaderTimeToShow();
                Session.LogPayment("==================================================================");
                Session.LogPayment("Total Wait Time with Fattmerchant API = " + timeToShow.ToString("N2") + " Seconds");
                Session.LogPayment("==================================================================");


                // The loader is closed before any dialog below so it does not stay on screen
                // behind the prompts.
                UILoader.DoEvents();

                //Close Loader -- In order to Prevent loader show always if there is any Error Dialog or Prompt
                loader.Close();

                // The last reply's message replaces msg unless a limit was reached, so the limit
                // reason is never hidden by a reply text.
                if (payment.ContainsKey("message") && payment["message"] != string.Empty && msg != "No Response Limit Reached" && msg != "Wait Response Limit Reached")
                    msg = payment["message"];

                // A non-empty error text stored in this flash variable takes priority over the
                // reply message, again except when a limit was reached.
                var FMErrorMessge = Session.GetFlashVariable("fmRequestErrorExceptionMessage");
                if (FMErrorMessge != string.Empty && msg != "No Response Limit Reached" && msg != "Wait Response Limit Reached")
                    msg = FMErrorMessge;

                //Status: 0 Cancelled, 2 Error, Negative to Wait for Response and Positive Charged
                if (PaymentStatus == 2)
                {
                    Session.LogPayment("Payment Status = 2");
                    Message.Notify("Communication Error", "Error", ToastNotificationType.Error);
                    Session.LogPayment("Pending User Input for: A Communication Error with Fattmerchant Occurred." + System.Environment.NewLine + System.Environment.NewLine + "COMMUNICATION ERROR --- " + msg + " ---" + System.Environment.NewLine + System.Environment.NewLine + "Do you want to check again if the payment was charged?");
                    var returnValue = Message.Show(this, "A Communication Error with Fattmerchant Occurred." + System.Environment.NewLine + System.Environment.NewLine + "COMMUNICATION ERROR --- " + msg + " ---" + System.Environment.NewLine + System.Environment.NewLine + "Do you want to check again if the payment was charged?", "Communication Error. Retry?", MessageBoxButton.YesNo, MessageBoxImage.Hand, "OK");
                    if (returnValue == "Yes")
                    {
                        Session.LogPayment("Retry Check Payment Status");
                        // The start time is reset so the retry's wait time is measured from now;
                        // the recursive call runs its own loader, polling and prompts before this
                        // call returns.
                        _startFattmerchant = DateTime.Now;
                        CheckFattmerchantPaymentStatus(payment);
                    }
                    else
                    {
                        Session.LogPayment("Payment Cancelled by User After Communication Error");
                        Message.Notify("Credit Card Payment was Cancelled!", "Warning", ToastNotificationType.Warning);
                    }
                }
                else if (PaymentStatus == 0)
                {
                    Session.LogPayment("Payment Status = 0");
                    Session.LogPayment("Pending User Input for: Payment was not Processed or Cancelled. Fattmerchant Reply: " + System.Environment.NewLine + System.Environment.NewLine + "CANCELLED --- " + msg + " ---" + System.Environment.NewLine + System.Environment.NewLine + "Do you want to check again if the payment was charged?");
                    var returnValue = Message.Show(this, "Payment was not Processed or Cancelled. Fattmerchant Reply: " + System.Environment.NewLine + System.Environment.NewLine + "CANCELLED --- " + msg + " ---" + System.Environment.NewLine + System.Environment.NewLine + "Do you want to check again if the payment was charged?", "Payment Cancelled. Retry?", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (returnValue == "Yes")
                    {
                        Session.LogPayment("Retry Check Payment Status");
                        // Same retry path as the error case: a fresh start time, and the current
                        // dictionary is re-evaluated without charging again.
                        _startFattmerchant = DateTime.Now;
                        CheckFattmerchantPaymentStatus(payment);
                    }
                    else
                    {
                        Session.LogPayment("Payment Cancelled by User After Being Cancelled from Fattmerchant");
                        Message.Notify("Credit Card Payment was Cancelled", "Error", ToastNotificationType.Error);
                    }

                }
                else
                {
                    //Load Default Function to Save Sales and Payments
                    Session.LogPayment("Payment Charged");
                    Session.LogPayment("==================================================================");
                    Message.Notify("Payment Charged!", "Success", ToastNotificationType.Success);
                    // Set before saving so that Window_Closing refuses to close the window while
                    // the charged payment has no saved sale.
                    creditCardPaymentCharged = true;
                    Session.LogPayment("Pending User Input for: Do you want to Print a Receipt?");
                    // Snack-restaurant installations skip the prompt and always print.
                    string messageBoxResult = Session.isSnackRestaurantInstallation ? "Yes" : Message.Show(this, "Do you want to Print a Receipt?", "Print Receipt?", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    bool printReceipt = false;
                    if (messageBoxResult == "Yes")
                    {
                        Session.LogPayment("Print Receipt = True");
                        printReceipt = true;
                    }
                    Session.LogPayment("Calling Save Payment");
                    // The transaction id is passed to SaveSales as the payment reference; in later
                    // calls cltPaymentNumberExists finds this stored id and blocks a second
                    // collection.
                    SaveSales(0, payment["id"], false, printReceipt);
                }

            }
            catch (Exception error)
            {
                // Any exception, including a missing key in the reply dictionary, ends here: it is
                // logged, an opened loader is closed, and the full exception text is shown.
                Log.LogError(error);
                if (loader != null)
                {
                    loader.Close();
                }
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Returns an empty dictionary when offline (and sets msg) or on an exception, and the
        /// polling loop evaluates that empty reply like any other. The API call runs in a Task that
        /// is started and waited on inside Dispatcher.Invoke, so the caller blocks until the result
        /// is assigned to the captured local.
        /// </summary>
        Dictionary<string, string> FetchFattmerchantPaymentStatus(string payId)
        {
            try
            {
                Dictionary<string, string> payment = new Dictionary<string, string>();

                if (Internet.IsInternetAvailable())
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    { 
                        var task = new Task((obj) => {
                            payment = FattmerchantAPI.GetTransactionById(payId);
                        }, string.Empty);
                        task.Start();
                        task.Wait();
                    }));
                }
                else
                {
                    Session.LogPayment("Internet Connection Not Available");
                    msg ="Internet Connection Not Available";
                }

                // Because task.Wait completes before this line, payment holds the API result or,
                // if offline, the empty dictionary.
                return payment;
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Looks up the most recent transaction matching the amount in the credit card box, using
        /// the same offline and exception handling as FetchFattmerchantPaymentStatus.
        /// </summary>
        Dictionary<string, string> SearchFattmerchantLastTransaction()
        {
            try
            {
                Dictionary<string, string> payment = new Dictionary<string, string>();

                if (Internet.IsInternetAvailable())
                {
                    double creditCardAmt = Convert.ToDouble(received_credit_card_txt.Text);
                    payment = new Dictionary<string, string>();
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        var task = new Task((obj) => {
                            payment = FattmerchantAPI.SearchLastTransaction(creditCardAmt);
                        }, string.Empty);
                        task.Start();
                        task.Wait();
                    }));
                }
                else
                {
                    Session.LogPayment("Internet Connection Not Available");
                    msg = "Internet Connection Not Available";
                }

                return payment;
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// The checks run in order: an in-progress card payment blocks closing silently, and a
        /// charged card or gift card blocks it with a message. Only after that does cleanup run, so
        /// no records are deleted while a charge is unsaved.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (creditCardPaymentStarted)
                {
                    e.Cancel = true;
                    return;
                }

                if (creditCardPaymentCharged)
                {
                    Message.Notify("Credit Card Payment Already Processed with Payment Solution, Cannot Close." + System.Environment.NewLine + "Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    e.Cancel = true;
                    return;
                }
                else if (giftCardPaymentCharged)
                {
                    Message.Notify("Gift Card Payment Already Processed on ERP, Cannot Close." + System.Environment.NewLine + "Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    e.Cancel = true;
                    return;
                }

                if (DeleteHeadersandDetailsWhenClosing)
                {
                    // Removes the sale header and detail rows when the flag says the sale should
                    // not be kept.
                    DeleteHeaderandDetails();
                }

                // Correction and store-credit sales make the owner window start a new sale; the
                // owner is cast to a different window type depending on the installation.
                if (correctionItem || storeCreditItem)
                {
                    if (Session.isSnackRestaurantInstallation) ((SalesSnackRestaurant.SalesSnackRestaurant)Owner).NewSales(true);
                    else ((Sales.Sales)Owner).NewSales(true);
                }
                // Tells the owner, through a flash variable, whether the sale was left unpaid.
                Session.SetFlashVariable("unpaidSales", DeleteHeadersandDetailsWhenClosing ? "true" : "false");
                if(!Session.isSnackRestaurantInstallation) ((Sales.Sales)Owner).RemoveEmptyDatagridSalesLine();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void Received_gift_card_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Totals are recalculated on every keystroke, before the amount is checked on
                // LostFocus.
                CalculateTotals();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void Received_gift_card_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Non-numeric or negative input is reset to 0.00 without a message.
                if (!LorroNia.Validation.StringIsNumeric(received_gift_card_txt.Text) || Convert.ToDouble(received_gift_card_txt.Text) < 0)
                {
                    received_gift_card_txt.Text = "0.00";
                }
                else
                {
                    // Checks run in order and the first failure resets the box. For example, with
                    // a balance of 20 and a sales total of 35, entering 25 fails the balance
                    // check; with a balance of 50 and a total of 15, entering 20 fails the total
                    // check.
                    if (Convert.ToDouble(received_gift_card_txt.Text) != 0 && isDemoInstallation == "yes")
                    {
                        Message.Notify("Gift Card Payments are not Allowed in DEMO MODE", "Error", ToastNotificationType.Error);
                        received_gift_card_txt.Text = "0.00";
                        return;
                    }
                    else if (Convert.ToDouble(received_gift_card_txt.Text) > giftCardBalance)
                    {
                        Message.Notify("Amount Filled is Greater Than Gift Card Balance", "Error", ToastNotificationType.Error);
                        received_gift_card_txt.Text = "0.00";
                        return;
                    }
                    else if (Convert.ToDouble(received_gift_card_txt.Text) > sales_payment_general_total)
                    {
                        Message.Notify("Amount Filled is Greater Than Sales Total", "Error", ToastNotificationType.Error);
                        received_gift_card_txt.Text = "0.00";
                        return;
                    }
                    else if (Convert.ToDouble(received_gift_card_txt.Text) < 0)
                    {
                        Message.Notify("Gift Card Amount cannot be Negative", "Warning", ToastNotificationType.Warning);
                        received_gift_card_txt.Text = "0.00";
                        return;
                    }

                    // Only an amount that passes every check is reformatted and kept.
                    received_gift_card_txt.Text = Formatting.FormatNumber(received_gift_card_txt.Text);
                }
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void Received_gift_card_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a card number the amount cannot be checked against a balance, so focus
                // is sent to the card number box.
                if (string.IsNullOrEmpty(gift_card_number_txt.Text))
                {
                    gift_card_number_txt.Focus();
                }
                // Records the amount box as the last focused control even when focus was moved to
                // the card number box.
                LastFocusedControl = sender as TextBox;
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Order: validate the number, check the server connection, run
        /// DisableGiftCardPaymentIfProcessedOnERP, fetch the balance in the client's currency, then
        /// display it. Each early exit sets giftCardBalance to 0, so any later amount above zero
        /// fails the balance check in LostFocus.
        /// </summary>
        public void GetGiftCardInformation()
        {
            dynamic loader = null;
            try
            {
                UILoader.loader_description = "Fetching Gift Card Information...";
                loader = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", this);

                UILoader.DoEvents();
                gift_card_information_lbl.Text = "Loading Data from Online System ... Please wait ...";
                if (string.IsNullOrEmpty(gift_card_number_txt.Text) || !LorroNia.Validation.StringIsNumeric(gift_card_number_txt.Text))
                {
                    gift_card_information_lbl.Text = "Gift Card Not Valid";
                    giftCardBalance = 0;
                    //Close Loader - In order to Prevent loader show always
                    loader.Close();
                    return;
                }

                //If Connection not available display error
                if (!Internet.IsConnectionToServerAvailable())
                {
                    // Clears the number before showing the no-internet text, so a card cannot be
                    // used while the balance is unknown.
                    gift_card_number_txt.Text = null;
                    DisplayGiftCardInformation(new GiftCard(), "", "noInternet");
                    giftCardBalance = 0;

                    //Close Loader - In order to Prevent loader show always
                    loader.Close();
                    return;
                }

                DisableGiftCardPaymentIfProcessedOnERP();

                //Fetch Client Forex
                Currency cur = Currencies.LoadRecordByID(Clients.LoadRecordByID(sales_payment_client_id).currency_id);
                // The currency code comes from the sale's client record and is passed to both the
                // balance lookup and the display.
                GiftCard GCObj = RequestController.FetchGiftCardBalance(gift_card_number_txt.Text, cur.code);
                // An empty or different card number in the reply means the lookup failed or
                // returned another card, so the amount box is disabled and the balance zeroed.
                if (GCObj.cardNumber == "" || GCObj.cardNumber != gift_card_number_txt.Text)
                {
                    received_gift_card_txt.IsEnabled = false;
                    giftCardBalance = 0;
                }
                else
                {
                    received_gift_card_txt.IsEnabled = true;
                    giftCardBalance = GCObj.cardBalance;
                }

                //Close Loader
                loader.Close();

                // Called after the loader is closed, because the display moves focus to the amount
                // box.
                DisplayGiftCardInformation(GCObj, cur.code);
            }
            catch (Exception error)
            {
                Log.LogError(error);
                if (loader != null)
                {
                    loader.Close();
                }
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Builds the on-screen label and the giftCardInfo text side by side, but they differ: the
        /// label shows total payments and a potential balance, while giftCardInfo splits payments
        /// into previous and current. For example, totalPaid 30 with 10 in the amount box gives
        /// previous 20 and current 10.
        /// </summary>
        public void DisplayGiftCardInformation(GiftCard giftCard, string currencyCode = "", string status = "")
        {
            try
            {
                gift_card_information_lbl.Visibility = Visibility.Visible;

                if (status == "noInternet")
                {
                    gift_card_information_lbl.Text = "Internet Connection Not Available." + System.Environment.NewLine + "Gift Card Payments Cannot be Processed without an Internet Connection.";
                    return;
                }
                // Uses the same number-match rule as GetGiftCardInformation, so a mismatched reply
                // shows "not found".
                if (giftCard.cardNumber == "" || giftCard.cardNumber != gift_card_number_txt.Text)
                {
                    gift_card_information_lbl.Text = "Gift Card Information Not Found." + System.Environment.NewLine + "Please Check that you Filled the Correct Gift Card Number.";
                    return;
                }
                gift_card_information_lbl.Text = "Card Number: " + giftCard.cardNumber + System.Environment.NewLine;
                giftCardInfo = "Card Number: " + giftCard.cardNumber + System.Environment.NewLine;
                gift_card_information_lbl.Text += "Purchased on " + giftCard.salesDate + " from " + giftCard.companyName + System.Environment.NewLine;
                giftCardInfo +=  "Purchased on " + giftCard.salesDate + " from " + giftCard.companyName + System.Environment.NewLine;
                gift_card_information_lbl.Text += "Initial Amount: " + giftCard.cardAmount.ToString() + " " + currencyCode + " | Total Payments: " + giftCard.totalPaid.ToString() + " " + currencyCode + System.Environment.NewLine;
                giftCardInfo += "Initial Amount: " + giftCard.cardAmount.ToString() + " " + currencyCode + System.Environment.NewLine;
                giftCardInfo += "Previous Total Payments: " + (giftCard.totalPaid - Convert.ToDouble(received_gift_card_txt.Text)).ToString() + " " + currencyCode + System.Environment.NewLine;
                giftCardInfo += "Current Payment: " + Convert.ToDouble(received_gift_card_txt.Text).ToString() + " " + currencyCode + System.Environment.NewLine;

                gift_card_information_lbl.Inlines.Add(new Run("Balance: " + giftCard.cardBalance.ToString() + " " + currencyCode) { Foreground = Brushes.Red });
                giftCardInfo += "Balance: " + giftCard.cardBalance.ToString() + " " + currencyCode;
                // Potential balance is the card balance minus the whole sales total, for example
                // 50 − 35 = 15, even if only part of the total is paid by gift card.
                gift_card_information_lbl.Inlines.Add(new Run(" | Potential Balance: " + (giftCard.cardBalance - sales_payment_general_total).ToString() + " " + currencyCode) { Foreground = Brushes.Red });
                
                // Focus moves to the amount box; its GotFocus handler leaves it there because the
                // card number is filled.
                received_gift_card_txt.Focus();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

    }
}
