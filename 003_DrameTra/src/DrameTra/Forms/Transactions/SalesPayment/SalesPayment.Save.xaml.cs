/*
 * Handles the save path of the sales payment window, along with discard, the visual entry dialogs,
 * the tip and returned-amount fields, and a few helpers. Save_btn_Click validates the gift card
 * amount and calls SaveSales, passing any card transaction id from fattmerchantPayment. SaveSales
 * recalculates totals, validates the form, and inserts one payment row per non-zero tender unless
 * the header already has payments. It then confirms that rows exist, tells the owner sales window
 * to start a new sale, prints or passes on the receipt, triggers a background sync and closes. The
 * saveStarted, giftCardPaymentCharged and creditCardPaymentCharged fields are shared state: they
 * block repeated saves and stop the window from being discarded once a charge has gone through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading;
using System.Windows;
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using ZALTEVIK;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    /// <summary>
    /// Interaction logic for SalesPayment.xaml
    /// </summary>
    public partial class SalesPayment : Window
    {
		/// <summary>
		/// Normalises the returned amount when the field loses focus. Text that is not numeric or
		/// is below zero, for example "-3" or "abc", becomes "0.00". Any other value is rewritten
		/// by Formatting.FormatNumber.
		/// </summary>
		private void Amount_returned_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Validation.StringIsNumeric(amount_returned_txt.Text) || System.Convert.ToDouble(amount_returned_txt.Text) < 0)
                {
                    amount_returned_txt.Text = "0.00";
                }
                else
                {
                    amount_returned_txt.Text = Formatting.FormatNumber(amount_returned_txt.Text);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Same normalisation as the returned-amount field, applied to the second tip field. A
        /// negative tip such as "-1.00" is reset to "0.00" rather than rejected.
        /// </summary>
        private void Tips2_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Validation.StringIsNumeric(tips2_txt.Text) || System.Convert.ToDouble(tips2_txt.Text) < 0)
                {
                    tips2_txt.Text = "0.00";
                }
                else
                {
                    tips2_txt.Text = Formatting.FormatNumber(tips2_txt.Text);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Entry point for Save Only. It passes printReceipt false to SaveSales, so the receipt
        /// printer is told not to print. The saveStarted flag stops a second click from starting
        /// another save while one is running.
        /// </summary>
        private void Save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!saveStarted)
                {
                    // The key is read directly from preferences, so it must be present in the
                    // preferences dictionary or the lookup throws and is reported by the catch
                    // below.
                    if (preferences["ShowConfirmationForSaveAndSaveAndPrintInSalesPayment"].preferenceValue == "yes")
                    {
                        bool userResponse = POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Save?", this);

                        if (!userResponse)
                        {
                            return;
                        }
                    }

                    LogPayment("Save Only Clicked", true);
                    // The flag is set before the gift card check, so each early return after this
                    // point has to reset it or Save stays dead until the window is reopened.
                    saveStarted = true;
                    // A non-numeric gift card amount is treated as no gift card payment rather
                    // than as an error.
                    if (!Validation.StringIsNumeric(received_gift_card_txt.Text))
                    {
                        received_gift_card_txt.Text = "0.00";
                    }
                    else
                    {
                        // Rejects an amount above the known card balance. For example, with
                        // giftCardBalance 20.00 and 25.00 entered, the user is warned, the field
                        // resets to "0.00" and saving can be retried.
                        if (System.Convert.ToDouble(received_gift_card_txt.Text) > giftCardBalance)
                        {
                            POSSPRO_Notifications.Message.Notify("Amount Filled is Greater Than Gift Card Balance", "Warning - Insufficient Balance", ToastNotificationType.Warning);
                            received_gift_card_txt.Text = "0.00";
                            saveStarted = false;
                            return;
                        }
                        else
                        {
                            received_gift_card_txt.Text = Formatting.FormatNumber(received_gift_card_txt.Text);
                        }
                    }

                    // A non-empty "id" in fattmerchantPayment is used as the card transaction id.
                    // Otherwise SaveSales falls back to the text in authorization_number_txt.
                    if (fattmerchantPayment.ContainsKey("id") && !string.IsNullOrEmpty(fattmerchantPayment["id"]))
                    {
                        LogPayment("Calling Save Payment - Fattmerchant", true);
                        SaveSales(0, fattmerchantPayment["id"], true, false, "");
                    }
                    else
                    {
                        LogPayment("Calling Save Payment", true);
                        SaveSales(0, "", true, false, "");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Central save routine shared by the save buttons. paymentId and transactionId tag the
        /// credit card rows. ValidateForm false skips IsFormValid, and verifoneTips, when not
        /// empty, adds a negative "Tips 2" row tied to the card transaction. Any exception lands in
        /// the catch, which re-enables the window and clears saveStarted.
        /// </summary>
        private void SaveSales(long paymentId = 0, string transactionId = "", bool ValidateForm = true, bool printReceipt = true, string verifoneTips = "")
        {
            try
            {
                LogPayment("Save Started", true);
                // The returned amount is overwritten with the computed change before
                // CalculateTotals, so any manual entry in that field is replaced.
                amount_returned_txt.Text = to_return_txt.Text;
                CalculateTotals();

                double received_cash = System.Convert.ToDouble(received_cash_txt.Text);
                double gift_card = System.Convert.ToDouble(received_gift_card_txt.Text);
                double received_reward_points_amt = System.Convert.ToDouble(reward_pts_amount_txt.Text);
                long reward_points_to_pay = 0;
                // The points count uses TryParse, so text that does not parse leaves it at 0.
                // Later this means no reward points row is written.
                long.TryParse(reward_pts_to_pay_txt.Text, out reward_points_to_pay);
                double amount_returned = System.Convert.ToDouble(amount_returned_txt.Text);
                // Tip 1 comes from the sales_payment_tips1 field, not from a text box on this
                // window.
                double tips1 = System.Convert.ToDouble(sales_payment_tips1);
                double tips2 = System.Convert.ToDouble(tips2_txt.Text);
                double credit_card = System.Convert.ToDouble(received_credit_card_txt.Text);
                double credit_card_fees = CalculateCreditCardFees(System.Convert.ToDouble(received_credit_card_txt.Text));
                double other = System.Convert.ToDouble(received_others_txt.Text);
                double check = System.Convert.ToDouble(received_check_txt.Text);
                // The timestamp plus a trailing space prefixes each line of the multi-line log
                // entry, so every value reads as its own timestamped line.
                string dt = ToDBDateTime.FormatDateTimeAsString(DateTime.Now) + " ";

                // When OverrideEbtItemsNonTaxable is set, tax and general total are logged from
                // the EBT variants, the same choice used later for printing.
                string logEntryPayment = "Sales Payment Total:" + sales_payment_total.ToString() + System.Environment.NewLine
                                        + dt + "Sales Payment Discount:" + sales_payment_discount.ToString() + System.Environment.NewLine
                                        + dt + "Sales Payment Total After Discount:" + sales_payment_total_after_discount.ToString() + System.Environment.NewLine
                                        + dt + "Sales Payment Tax:" + (OverrideEbtItemsNonTaxable ? sales_payment_tax_ebt : sales_payment_tax).ToString() + System.Environment.NewLine
                                        + dt + "Sales Payment General Total:" + (OverrideEbtItemsNonTaxable ? sales_payment_general_total_ebt : sales_payment_general_total).ToString() + System.Environment.NewLine
                                        + dt + "Cash Amount:" + received_cash.ToString() + System.Environment.NewLine
                                        + dt + "Gift Card Amount:" + gift_card.ToString() + System.Environment.NewLine
                                        + dt + "Reward Points Amount:" + received_reward_points_amt.ToString() + System.Environment.NewLine
                                        + dt + "Reward Points Paid:" + reward_points_to_pay.ToString() + System.Environment.NewLine
                                        + dt + "Amount Returned:" + amount_returned.ToString() + System.Environment.NewLine
                                        + dt + "Tips 1:" + tips1.ToString() + System.Environment.NewLine
                                        + dt + "Tips 2:" + tips2.ToString() + System.Environment.NewLine
                                        + dt + "Credit Card:" + credit_card.ToString() + System.Environment.NewLine
                                        + dt + "Others:" + other.ToString() + System.Environment.NewLine
                                        + dt + "Check:" + check.ToString();
                LogPayment("=================================" + System.Environment.NewLine + dt + logEntryPayment, true);

                // On validation failure the window has not been disabled yet, so only the returned
                // amount and saveStarted need resetting.
                if (ValidateForm)
                {
                    if (!IsFormValid())
                    {
                        LogPayment("Form Not Validated", true);
                        amount_returned_txt.Text = "0.00";
                        saveStarted = false;
                        return;
                    }
                }

                // Buttons and the window are disabled before any database write, so the user
                // cannot discard or go back while rows are being inserted.
                EnabledSaveAndSaveAndPrintButtons(false);
                discard_btn.IsEnabled = false;
                sales_payment_back_btn.IsEnabled = false;
                UILoader.DoEvents();
                this.IsEnabled = false;
                LogPayment("Checking if Sales Already Has Payments", true);

                // Check If the Header_Id Already has SalesPayments records
                bool hasPayments = SalesPayments.PaymentsForHeaderExist(header_id);

                // Rows are inserted only when the header has no payments yet. A repeat save after
                // a partial success skips all inserts and goes straight to the success path
                // instead of duplicating rows.
                if (!hasPayments)
                {
                    LogPayment("Sales does not have Payments", true);
                    if (!string.IsNullOrEmpty(received_gift_card_txt.Text) && Convert.ToDouble(received_gift_card_txt.Text) != 0)
                    {
                        // giftCardPaymentCharged means the card was already charged, so
                        // GiftCardSaved is not called again. On failure every control disabled
                        // above is re-enabled before returning.
                        if (!giftCardPaymentCharged)
                        {
                            if (!GiftCardSaved())
                            {
                                LogPayment("Gift Card Payment cannot be processed - Gift Card Payment Error", true);
                                POSSPRO_Notifications.Message.Notify("Gift Card Payment cannot be processed", "Error", ToastNotificationType.Error);
                                EnabledSaveAndSaveAndPrintButtons(true);
                                discard_btn.IsEnabled = true;
                                sales_payment_back_btn.IsEnabled = true;
                                UILoader.DoEvents();
                                this.IsEnabled = true;
                                amount_returned_txt.Text = "0.00";
                                saveStarted = false;
                                return;
                            }
                        }
                    }
                    LogPayment("Saving Payment Record", true);
                    // Each tender with a non-zero amount gets its own row. Incoming money is
                    // positive, and returned change and tips are negated further down.
                    if (received_cash != 0)
                    {
                        SalesPayments.InsertRecord(LoadPaymentData(header_id, received_cash, "Cash", "", "Cash"));
                    }
                    if (check != 0)
                    {
                        SalesPayments.InsertRecord(LoadPaymentData(header_id, check, "Check", check_number_txt.Text, "Check"));
                    }
                    if (credit_card != 0)
                    {
                        string ccTransactionId = "";
                        // An empty transactionId means no id came from the card flow, so the typed
                        // authorization number becomes the reference for the card, fee and tip
                        // rows.
                        if (transactionId == "")
                        {
                            ccTransactionId = authorization_number_txt.Text;
                        }
                        else
                        {
                            ccTransactionId = transactionId;
                        }

                        SalesPayments.InsertRecord(LoadPaymentData(header_id, credit_card, "Credit Card", ccTransactionId, "", paymentId));
                        // The fee row reuses the card's reference and paymentId so it can be
                        // matched to the same card transaction. A fee of 0 writes no row.
                        if (credit_card_fees != 0) SalesPayments.InsertRecord(LoadPaymentData(header_id, credit_card_fees, "Processing Fees", ccTransactionId, "", paymentId));
                        if (string.Empty != verifoneTips)
                        {
                            // Outflows are stored as negative amounts so the payment rows add up
                            // to what was actually kept. For example, cash 50.00 with 7.25
                            // returned gives rows +50.00 and -7.25, and verifoneTips "3.50" gives
                            // -3.50.
                            double verifoneTipsAmount = -1 * System.Convert.ToDouble(verifoneTips);
                            SalesPayments.InsertRecord(LoadPaymentData(header_id, verifoneTipsAmount, "Tips 2", ccTransactionId, "", paymentId));
                        }
                    }
                    if (other != 0)
                    {
                        string notesDescription = "";
                        // SelectedItem is cast to DataRowView, so an other-payment amount needs a
                        // selected combo item. A null selection throws and aborts the save through
                        // the catch.
                        DataRow dr = ((DataRowView)other_payment_type_cmb.SelectedItem).Row;
                        if (dr["description"] != null)
                        {
                            notesDescription = dr["description"].ToString();
                        }
                        SalesPayments.InsertRecord(LoadPaymentData(header_id, other, "Other Payment Type", "", notesDescription));
                    }
                    if (gift_card != 0)
                    {
                        string notesDescription = "Gift Card # " + gift_card_number_txt.Text;
                        // The gift card row stores giftCardPaymentId as its reference and the card
                        // number in the notes.
                        SalesPayments.InsertRecord(LoadPaymentData(header_id, gift_card, "Gift Card", giftCardPaymentId.ToString(), notesDescription));
                        // The header is reloaded by sales_number to store giftCardInfo. If the
                        // update reports no affected rows, an error toast is shown, but the save
                        // still continues.
                        if (!string.IsNullOrEmpty(giftCardInfo))
                        {
                            SalesHeader saleHeader = SalesHeaders.LoadRecordBySalesNumber(sales_number);
                            saleHeader.giftCardInfo = giftCardInfo;
                            var saveGiftCardInfo = SalesHeaders.UpdateRecord(saleHeader);
                            if (saveGiftCardInfo["number_of_affected_rows"] <= 0)
                            {
                                POSSPRO_Notifications.Message.Notify("Gift Card Information Save Operation Failed", "Error", ToastNotificationType.Error);
                            }
                        }
                    }
                    // Both a non-zero amount and a positive point count are required. For example,
                    // amount 5.00 with 0 points writes nothing, and SaveRewardPointsPayment is
                    // skipped as well.
                    if (received_reward_points_amt != 0 && reward_points_to_pay > 0)
                    {
                        string notesDescription = "Reward Points";
                        SalesPayments.InsertRecord(LoadPaymentData(header_id, received_reward_points_amt, "Reward Points", reward_points_to_pay.ToString(), notesDescription));
                        SaveRewardPointsPayment(reward_points_to_pay);
                    }
                    if (amount_returned != 0)
                    {
                        SalesPayments.InsertRecord(LoadPaymentData(header_id, (-1) * amount_returned, "Returned", "", "Returned"));
                    }
                    if (tips1 != 0)
                    {
                        SalesPayments.InsertRecord(LoadPaymentData(header_id, (-1) * tips1, "Tips 1", "", "Tips 1"));
                    }
                    if (tips2 != 0)
                    {
                        SalesPayments.InsertRecord(LoadPaymentData(header_id, (-1) * tips2, "Tips 2", "", "Tips 2"));
                    }
                }

                // Checks again whether rows exist after inserting, polling up to 15 times. With an
                // 83 ms sleep each time, that gives roughly 1.25 seconds of waiting, plus the time
                // spent on DoEvents and garbage collection.
                bool paymentsSaved = false;
                if (!hasPayments)
                {
                    LogPayment("Sales does not have Payments -1 - Forced for Validity Checks", true);
                    for (var i = 0; i < 15; i++)
                    {
                        if (!SalesPayments.PaymentsForHeaderExist(header_id))
                        {
                            LogPayment("Sales does not have Payments - " + i, true);
                            UILoader.DoEvents();
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            Thread.Sleep(83);
                        }
                        else
                        {
                            LogPayment("Payment Records Found After Loop", true);
                            paymentsSaved = true;
                            break;
                        }
                    }
                }
                else
                {
                    // The header already had payments at the start, so it counts as saved without
                    // polling.
                    LogPayment("Payment Records Found", true);
                    paymentsSaved = true;
                }

                // If no records were saved and the sales has a general total, do not proceed with the save and print
                // TELBEVIO-5197
                if (!paymentsSaved && sales_payment_general_total != 0)
                {
                    // A sale whose general total is 0 passes this check even with no rows. Only a
                    // non-zero total with no rows reopens the window for another attempt. The
                    // check uses sales_payment_general_total, not the EBT variant.
                    EnabledSaveAndSaveAndPrintButtons(true);
                    discard_btn.IsEnabled = true;
                    sales_payment_back_btn.IsEnabled = true;
                    UILoader.DoEvents();
                    this.IsEnabled = true;
                    saveStarted = false;
                    LogMissingPayment();
                    LogPayment("Payment Records Not Saved for the Current Sales", true);
                    amount_returned_txt.Text = "0.00";
                    POSSPRO_Notifications.Message.Notify("Payment Records Not Saved for the Current Sales." + System.Environment.NewLine +
                    "Please Save Again", "Something Went Wrong!", ToastNotificationType.Error);
                    return;
                }

                // From here on the sale counts as saved.
                POSSPRO_Notifications.Message.Notify("Sales Saved!", "Success", ToastNotificationType.Success);
                // Clearing these flags means closing the window no longer deletes the sale, and
                // Discard is no longer blocked by a charged card.
                DeleteHeadersandDetailsWhenClosing = false;
                creditCardPaymentCharged = false;
                giftCardPaymentCharged = false;

                if (sales_payment_posted_order_id != 0) OrderHeaders.SetOrderAsPosted(System.Convert.ToInt64(sales_payment_posted_order_id), header_id);

                // The number is kept in a local before the owner starts a new sale, and it is the
                // value passed to TriggerBackgroundSync at the end.
                long lastSalesNumber = sales_number;

                LogPayment("New Sales", true);
                UILoader.EnableOwner(this.Owner);

                // Owner is cast by installation type, so it must be the matching sales window or
                // the cast throws. skipNewSalesAfterPayment leaves the owner's current sale
                // untouched.
                if (LorroNia.Session.isSnackRestaurantInstallation)
                {
                    if (!skipNewSalesAfterPayment)
                        ((SalesSnackRestaurant.SalesSnackRestaurant)this.Owner).NewSales(true);
                }
                else
                {
                    if (!skipNewSalesAfterPayment)
                        ((Sales.Sales)this.Owner).NewSales(true, true);
                }

                // Values for the receipt printer are read back through
                // Numbers.SafeConvertToDouble. Flags are encoded as 1 or 0 because the dictionary
                // holds only doubles.
                LogPayment("Printing " + printReceipt.ToString(), true);
                // TELBEVIO-6987 - Add general total of the process to the object
                Dictionary<string, double> printValues = new Dictionary<string, double>
                {
                    { "tips2_txt", Numbers.SafeConvertToDouble(tips2_txt.Text) },
                    { "received_cash_txt", Numbers.SafeConvertToDouble(received_cash_txt.Text) },
                    { "amount_returned_txt", Numbers.SafeConvertToDouble(amount_returned_txt.Text) },
                    { "received_check_txt", Numbers.SafeConvertToDouble(received_check_txt.Text) },
                    { "received_credit_card_txt", Numbers.SafeConvertToDouble(received_credit_card_txt.Text) },
                    { "received_credit_card_fees_txt", CalculateCreditCardFees(Numbers.SafeConvertToDouble(received_credit_card_txt.Text)) },
                    { "received_others_txt", Numbers.SafeConvertToDouble(received_others_txt.Text) },
                    { "received_gift_card_txt", Numbers.SafeConvertToDouble(received_gift_card_txt.Text) },
                    { "eoiDisc", SalesHeaders.GetSalesEOIDiscount(header_id) },
                    { "received_reward_points_txt", Numbers.SafeConvertToDouble(reward_pts_amount_txt.Text) },
                    { "reward_points_to_pay", Numbers.SafeConvertToDouble(reward_pts_to_pay_txt.Text) },
                    { "verifoneIntegrationActive", verifoneIntegrationActive ? 1 : 0 },
                    { "FooterImageLeftPadding(pt)", Numbers.SafeConvertToDouble(preferences["FooterImageLeftPadding(pt)"].preferenceValue) },
                    { "ShowInvoiceFooter", preferences["ShowInvoiceFooter"].preferenceValue == "yes" ? 1 : 0 },
                    { "sales_number", sales_number },
                    { "sales_payment_general_total", OverrideEbtItemsNonTaxable ? sales_payment_general_total_ebt : sales_payment_general_total },
                    { "openDrawerAfterEachSalesIfNoReceiptPrinted", openDrawerAfterEachSalesIfNoReceiptPrinted ? 1 : 0 }
                };

                // The && short-circuit means the salesRestored and salesModified keys are read and
                // cast only on snack restaurant installations.
                bool isReceiptModified = LorroNia.Session.isSnackRestaurantInstallation &&
                                                (bool)salesMetaData["salesRestored"] &&
                                                (bool)salesMetaData["salesModified"];

                // Amounts are formatted with "N2", so 1234.5 becomes "1,234.50" under a culture
                // that uses a comma for thousands.
                Dictionary<string, string> metadataValues = new Dictionary<string, string>
                {
                    { "sales_date", sales_date },
                    { "sales_time", sales_time },
                    { "sales_payment_client_name", sales_payment_client_name },
                    { "sales_payment_total", sales_payment_total.ToString("N2") },
                    { "sales_payment_discount", sales_payment_discount.ToString("N2") },
                    { "sales_payment_tips1", sales_payment_tips1.ToString("N2") },
                    { "sales_payment_total_after_discount", sales_payment_total_after_discount.ToString("N2") },
                    { "sales_payment_tax", (OverrideEbtItemsNonTaxable ? sales_payment_tax_ebt : sales_payment_tax).ToString("N2") },
                    { "giftCardInfo", giftCardInfo.Trim() },
                    { "InvoiceFooterText", preferences["InvoiceFooterText"].preferenceValue },
                    { "ebtNotes", IsEbtPaymentMode ? "EBT " + EbtPaymentMode : "" },
                    { "extraHeader", isReceiptModified ? "ORDER MODIFIED" : "" }
                };

                // The balance stays null when no receipt is printed or on a snack restaurant
                // installation, and the printer receives null in those cases.
                RewardPointsBalanceResponse rewardPointsResponse = null;
                if (printReceipt && !LorroNia.Session.isSnackRestaurantInstallation) // TELBEVIO-6850 skip for S&R
                {
                    try
                    {
                        rewardPointsResponse = ZALTEVIK.RequestController.FetchRewardPointsBalance(client.code);
                        if (rewardPointsResponse != null && Numbers.SafeConvertToDouble(reward_pts_to_pay_txt.Text) > 0 )
                        {
                            long claimedPoints = Convert.ToInt64(reward_pts_to_pay_txt.Text);
                            // Points claimed in this sale are taken off the fetched balance, with
                            // a floor of zero. For example, active 500 with 200 claimed gives 300,
                            // and active 120 with 150 claimed gives 0.
                            rewardPointsResponse.active = Math.Max(0, rewardPointsResponse.active - claimedPoints);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed lookup does not stop the save. Whatever rewardPointsResponse
                        // holds at that point is still passed to the printer.
                        LogPayment("Error calculating reward points balance: " + ex.Message, true);
                        Log.LogError(ex);
                    }
                }

                // Called even when printReceipt is false, so the printer helper receives the flag
                // and decides what to do.
                PrintSalesFromPaymentScreen.PrintSalesReceipt(printReceipt,
                                                               header_id,
                                                               printValues,
                                                               salesMetaData,
                                                               metadataValues,
                                                               rewardPointsResponse);

				
				// Return the value of creditCardPaymentStarted back to default
				creditCardPaymentStarted = false;
				// Resets the card state for the next payment before the window closes.
				creditCardLine = null;

				// The sync runs only when syncPaused is false, and it uses the number captured
				// before the owner started a new sale.
				if (!syncPaused)
                {
                    LogPayment(string.Format("Triggering Background Sync for Sales Number: {0}", lastSalesNumber), true);
                    // And then call sync
                    TriggerBackgroundSync(lastSalesNumber);
                }
                // Closing comes last, after the owner has moved on to a new sale and printing has
                // been handed off.
                this.Close();
            }
            catch (Exception ex)
            {
                // Restores the controls disabled during the save and clears saveStarted, so the
                // user can try again after the error is shown.
                Log.LogError(ex);
                EnabledSaveAndSaveAndPrintButtons(true);
                discard_btn.IsEnabled = true;
                sales_payment_back_btn.IsEnabled = true;
                this.IsEnabled = true;
                saveStarted = false;
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }
        
		/// <summary>
		/// Discard is refused while a credit or gift card charge is recorded, because closing would
		/// leave a charge with no payment rows. Otherwise the window closes and the owner starts a
		/// new sale.
		/// </summary>
		private void Discard_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
				// Verifone Integration 
				// Check if payment method is credit card then block the close
				if (creditCardPaymentCharged)
				{
					POSSPRO_Notifications.Message.Notify("Credit Card Payment Already Processed with Payment Solution, Cannot Close", "Error", ToastNotificationType.Error);
					return;
				}

				if (giftCardPaymentCharged)
                {
                    POSSPRO_Notifications.Message.Notify("Gift Card Payment Already Processed on ERP, Cannot Close." + 
                        Environment.NewLine + "Please Match the Payment Records and Click on Save or Save and Print",
                        "Error", ToastNotificationType.Error);
                    return;
                }
                this.Close();
                // The owner cast depends on the installation type, the same way as in the save
                // path.
                if (LorroNia.Session.isSnackRestaurantInstallation)
                    ((SalesSnackRestaurant.SalesSnackRestaurant)this.Owner).NewSales(true);
                else
                    ((Sales.Sales)this.Owner).NewSales(true, true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }
        
		/// <summary>
		/// Opens the visual cash entry dialog modally, owned by this window. fill_visual "cash"
		/// selects which amount it fills.
		/// </summary>
		private void Cash_visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual cashReceivingVisual = new DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual();
                cashReceivingVisual.Owner = this;
                cashReceivingVisual.fill_visual = "cash";
                cashReceivingVisual.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }
        
		/// <summary>
		/// Opens the return visual form by its type name through UIFormsHelper.OpenForm, with this
		/// window as the owner.
		/// </summary>
		private void Return_visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.ReturnVisual.ReturnVisual", this, false, true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }
        
		/// <summary>
		/// Same visual dialog as the cash button, with fill_visual set to "returned".
		/// </summary>
		private void Returned_visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual cashReceivingVisual = new DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual();
                cashReceivingVisual.Owner = this;
                cashReceivingVisual.fill_visual = "returned";
                cashReceivingVisual.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Same visual dialog again, with fill_visual set to "tips2" for the second tip.
        /// </summary>
        private void Tips2_visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual cashReceivingVisual = new DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual();
                cashReceivingVisual.Owner = this;
                cashReceivingVisual.fill_visual = "tips2";
                cashReceivingVisual.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /** Fattmerchant Validation function
         *
         *  -1 - not processed
         *  0  - no transactionId available
         *  1  - validated and transactionId available
         *
         */
        int IsFattmerchantPaymentPending(Dictionary<string, string> payment)
        {
            // For example, an "id" with success "true" gives 1. An "id" with success "false" and
            // message "Please wait" gives -1, and "Declined" gives 0.
            try
            {
                // check if id of the payment has value
                if (!payment.ContainsKey("id") || string.IsNullOrEmpty(payment["id"]))
                {
                    // A missing or empty id returns 0 before "success" or "message" is read.
                    return 0;
                }

                // check if success is true
                if(Convert.ToBoolean(payment["success"]) == true)
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case. Any other text, or
                    // a missing "success" key, throws and ends in the catch, which returns 0.
                    return 1;
                }

                // check if message is empty or contains 'wait'
                if(string.IsNullOrEmpty(payment["message"].ToLower()) || payment["message"].ToLower().IndexOf("wait", 0, payment["message"].ToLower().Length, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    // A message containing "wait" in any case means the payment is still in
                    // progress.
                    return -1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name);
                // Errors are reported and treated as having no transaction id.
                return 0;
            }
        }
        /**
         * Access only from Fattmerchant operations
         */
        private void UpdateLoaderTimeToShow()
        {
            // Gives the loader the seconds elapsed since _startFattmerchant. For example, a start
            // 4.5 seconds ago yields 4.5.
            UILoader.timeToShow = DateTime.Now.Subtract(_startFattmerchant).TotalSeconds;
            UILoader.DoEvents();
        }

        /// <summary>
        /// Thin wrapper around Thread.Sleep that swallows any exception it throws, such as an
        /// interrupt or an invalid negative interval, so the caller continues.
        /// </summary>
        private void Sleep(int waitInterval)
        {
            try
            {
                Thread.Sleep(waitInterval);
            }
            catch
            {
                // Do nothing
            }
        }
    }
}
