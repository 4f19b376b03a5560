/*
 * Handles several parts of the split-tender payment screen. It validates reward points that the
 * customer redeems and posts them as a negative points entry. It resets and shows the split-tender
 * inputs, and it checks gift card numbers for scanner-speed entry before looking them up. It
 * starts a terminal card charge behind a loader window. It also writes payment trace logs and
 * missing-payment snapshots. Flags on the class, such as creditCardPaymentStarted,
 * creditCardPaymentCharged, giftCardPaymentCharged and creditCardLine, are shared across these
 * handlers and decide which actions are still allowed.
 */
using ZALTEVIK;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using POSSPRO_Verifone;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    public partial class SalesPayment
    {
        #region Reward Points Logic

        /// <summary>
        /// Live preview of the money value while the cashier types; e.g. 250 points at 0.01 per
        /// point shows 2.50. Range and balance checks wait until LostFocus, so a negative number
        /// still produces a negative preview here.
        /// </summary>
        private void Reward_pts_to_pay_txt_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                long pointsToUse;
                // Any unparsable text, including an empty box, shows 0.00 instead of throwing, so
                // CalculateTotals still runs on every keystroke.
                if (long.TryParse(reward_pts_to_pay_txt.Text, out pointsToUse))
                {
                    double amountFromPoints = pointsToUse * rewardPointsAmountPaidWithOnePoint;
                    // The amount box is written through the Dispatcher so the update lands on the
                    // UI thread.
                    Application.Current.Dispatcher.Invoke(() => {
                        reward_pts_amount_txt.Text = amountFromPoints.ToString("N2");
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => {
                        reward_pts_amount_txt.Text = "0.00";
                    });
                }
                CalculateTotals();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
            }
        }

        /// <summary>
        /// Final check of the redeemed points when the box loses focus. On any failed rule the
        /// points drop to 0, the box is reset and a warning toast names the rule; on success the
        /// parsed value is written back, so "007" becomes "7". In both cases the amount box and the
        /// totals are then recalculated from the final value.
        /// </summary>
        private void Reward_pts_to_pay_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                long requestedPointsToUse;
                bool isValid = true;
                string validationError = "";

                // Rejects non-numeric and negative input first, so the later checks only see a
                // whole number of zero or more.
                if (!long.TryParse(reward_pts_to_pay_txt.Text, out requestedPointsToUse) || requestedPointsToUse < 0)
                {
                    isValid = false;
                    validationError = "Invalid points value.";
                }
                else
                {
                    // Check minimum redeemable balance
                    var minBalancePref = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("minimumRewardPointsBalanceForPayment");
                    // With no preference record, an empty value or an unparsable value, minBalance
                    // stays 0, which means no minimum threshold.
                    long minBalance = 0;
                    if (minBalancePref.id > 0 && !string.IsNullOrEmpty(minBalancePref.preferenceValue))
                    {
                        long.TryParse(minBalancePref.preferenceValue, out minBalance);
                    }

                // The checks run in a fixed order and only the first failing one is reported: over
                // required points, then an active balance below the minimum, then over the active
                // balance, then over what the sale needs.
                if (requestedPointsToUse > rewardPointsRequired)
                {
                    isValid = false;
                    validationError = $"Points cannot exceed required points ({rewardPointsRequired}).";
                }
                else if (rewardPointsActiveBalance < minBalance)
                {
                    // Client doesn't have enough to redeem (below minimum threshold)
                    isValid = false;
                    validationError = $"Insufficient active reward points balance. Minimum required: {minBalance}. Current active balance: {rewardPointsActiveBalance}";
                }
                else if (requestedPointsToUse > rewardPointsActiveBalance)
                {
                    isValid = false;
                    validationError = $"Insufficient active balance. Available: {rewardPointsActiveBalance}.";
                }
                    else
                    {
                        // The EBT-adjusted grand total is used when EBT items are treated as
                        // non-taxable, matching the total the rest of the screen charges against.
                        double amountToBePaidValue = OverrideEbtItemsNonTaxable ? sales_payment_general_total_ebt : sales_payment_general_total;
                        // When the point value is zero or less, the amount-based cap is skipped,
                        // because dividing by it would not give a usable limit.
                        if (rewardPointsAmountPaidWithOnePoint > 0)
                        {
                            // Rounds up so the last partial unit can still be covered; e.g. a
                            // total of 10.00 at 0.03 per point gives 333.33, which allows up to
                            // 334 points.
                            double maxPointsForPayment = Math.Ceiling(amountToBePaidValue / rewardPointsAmountPaidWithOnePoint);
                            if (requestedPointsToUse > maxPointsForPayment)
                            {
                                isValid = false;
                                validationError = "Points exceed amount needed for payment.";
                            }
                        }
                    }
                }

                if (!isValid)
                {
                    // Resetting the local variable as well as the text keeps the amount and totals
                    // computed below at zero.
                    requestedPointsToUse = 0;
                    reward_pts_to_pay_txt.Text = "0";
                    if(!string.IsNullOrEmpty(validationError))
                        Message.Notify(validationError, "Invalid Points", ToastNotificationType.Warning);
                }
                else
                {
                    reward_pts_to_pay_txt.Text = requestedPointsToUse.ToString();
                }

                double amountFromPoints = requestedPointsToUse * rewardPointsAmountPaidWithOnePoint;
                reward_pts_amount_txt.Text = amountFromPoints.ToString("N2");
                CalculateTotals();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }
        
        /// <summary>
        /// Selecting all text lets the next typed value replace the old one. The control is also
        /// recorded as the last focused input for other code on this form that reads
        /// LastFocusedControl.
        /// </summary>
        private void Reward_pts_to_pay_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                LastFocusedControl = sender as System.Windows.IInputElement;
                reward_pts_to_pay_txt.SelectAll();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Records a redemption as a ledger entry with negative points, e.g. 500 points used
        /// becomes -500, linked to the stock movement header of this sale. Errors are logged and
        /// shown but not rethrown, so the caller's save continues even if this insert fails.
        /// </summary>
        private void SaveRewardPointsPayment(long pointsUsed)
        {
            try
            {
                // The reward date and the value date both take the same current time, formatted
                // for the database.
                var newPointsTrx = new POSSPRO_Models.RewardPointsTransaction
                {
                    company_id = LorroNia.Session.company.id,
                    rewardDate = LorroNia.ToDBDateTime.FormatDateAsString(DateTime.Now),
                    valueDate = LorroNia.ToDBDateTime.FormatDateAsString(DateTime.Now),
                    cashClientCode = client.code,
                    points = -1 * pointsUsed,
                    stock_mvtheader_id = header_id,
                    notes = "Payment using reward points"
                };
                POSSPRO_Models.RewardPointsTransactions.InsertRecord(newPointsTrx);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        #endregion

        /// <summary>
        /// Clears every split-tender input back to zero or blank and removes any dual-pricing
        /// totals. It then puts focus on the other-payment amount and refills that payment-type
        /// list. All of this runs inside one Dispatcher call, so the method can be called from
        /// either thread.
        /// </summary>
        private void SplitTenderPaymentsClick()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() => {
                    received_cash_txt.Text = "0.00"; 
                    received_check_txt.Text = "0.00"; 
                    received_credit_card_txt.Text = "0.00"; 
                    credit_card_fees_txt.Text = ""; 
                    received_gift_card_txt.Text = "0.00"; 
                    gift_card_number_txt.Text = "";
                    gift_card_information_lbl.Text = "";
                    received_others_txt.Text = "0.00"; 
                    reward_pts_to_pay_txt.Text = "0"; 
                    reward_pts_amount_txt.Text = "0.00";
                    ToggleDualPricingTotals(false);

                    // The card-fee box is shown only when dual pricing is active and the sale is
                    // not a correction, so fees are never entered for corrections.
                    credit_card_fees_txt.Visibility = IsDualPricingActive() && !correctionItem ? Visibility.Visible : Visibility.Collapsed;

                    received_others_txt.Focus();
                    received_others_txt.SelectAll();
                    FillOtherPaymentCombo();
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Focus goes to the other-payment box even when SplitTenderButtonClicked refused because a
        /// charge was already processed.
        /// </summary>
        private void Pay_with_split_tender_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SplitTenderButtonClicked();
                received_others_txt.Focus();
                received_others_txt.SelectAll();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Entry point for split tender. It refuses once a card or gift card charge has gone
        /// through, because clearing the fields would lose the amounts that already match that
        /// external charge. Otherwise it resets the inputs, shows the split options and, if the
        /// reward points panel is visible, loads the balance.
        /// </summary>
        private void SplitTenderButtonClicked()
        {
            try
            {
                LogPayment("Split Tender Payment Button Clicked");
                if (creditCardPaymentCharged)
                {
                    Message.Notify("Credit Card Payment Already Processed with Payment Solution, Cannot Apply.\r\nPlease Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    return;
                }
                if (giftCardPaymentCharged)
                {
                    Message.Notify("Gift Card Payment Already Processed on ERP, Cannot Apply.\r\nPlease Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    return;
                }
                // The reset must come before the options are shown, so the panels appear with
                // zeroed values.
                SplitTenderPaymentsClick();
                ShowSplitTenderPaymentOptions();
                
                // Fetch reward points balance in background
                if (received_reward_points_sp.Visibility == System.Windows.Visibility.Visible)
                {
                    // The balance fetch runs on a thread-pool thread and is not awaited, so the
                    // screen stays responsive. Any screen updates it makes have to go through the
                    // Dispatcher.
                    _ = System.Threading.Tasks.Task.Run(() => FetchAndDisplayRewardPointsBalance());
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// CheckIfAllowed runs first and may clear the box when the number was typed by hand. In
        /// that case the text is empty afterwards and no lookup happens. A number that is not
        /// numeric or not above zero clears the box and resets the balance to zero.
        /// </summary>
        private void Gift_card_number_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckIfAllowed();
                if (!string.IsNullOrEmpty(gift_card_number_txt.Text) && !string.IsNullOrWhiteSpace(gift_card_number_txt.Text))
                {
                    if (!Validation.StringIsNumericAndLargerThanZero(gift_card_number_txt.Text))
                    {
                        gift_card_information_lbl.Text = "Gift Card Not Valid";
                        gift_card_number_txt.Text = null;
                        giftCardBalance = 0.00d;
                    }
                    else
                    {
                        GetGiftCardInformation();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Only the Return key acts. A numeric number is checked for scan speed and then looked up.
        /// A non-numeric one is marked invalid and its balance zeroed, but unlike LostFocus the
        /// text stays in the box.
        /// </summary>
        private void Gift_card_number_txt_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Return && Validation.StringIsNumeric(gift_card_number_txt.Text))
                {
                    LogPayment("Gift Card Number Changed to:" + gift_card_number_txt.Text);
                    CheckIfAllowed();
                    GetGiftCardInformation();
                }
                else if (e.Key == System.Windows.Input.Key.Return && !Validation.StringIsNumeric(gift_card_number_txt.Text))
                {
                    LogPayment("Gift Card Number Changed to:" + gift_card_number_txt.Text);
                    gift_card_information_lbl.Text = "Gift Card Not Valid";
                    giftCardBalance = 0.00d;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Times the entry of the card number for IsInputScannedOrAllowed. When the box holds one
        /// character or none, a new entry starts: the start is now and the end is two seconds
        /// later. Later keys only move the end time forward.
        /// </summary>
        private void Gift_card_number_txt_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (gift_card_number_txt.Text.Length <= 1)
                {
                    CardStartInputTime = System.DateTime.Now;
                    CardEndInputTime = System.DateTime.Now.AddSeconds(2);
                }
                else
                {
                    // Year 1 means the start time still holds the default DateTime value and was
                    // never set, so the first key seen here sets it.
                    if (CardStartInputTime.Year == 1)
                    {
                        CardStartInputTime = System.DateTime.Now;
                    }
                    CardEndInputTime = System.DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Decides whether the card number came from a scanner, using the average time per
        /// character between start and end. For example, 13 digits in 300 ms give 300 / 13 = 23 ms
        /// per character with integer division, which counts as scanned. A single character keeps
        /// the two-second end set in KeyUp and gives 2000 ms, which counts as typed by hand.
        /// </summary>
        private void IsInputScannedOrAllowed()
        {
            try
            {
                TimeSpan ts = new TimeSpan();
                long totalMilliseconds = 0;
                double averageStroke = 0;
                bool showInfo = false;
                if (gift_card_number_txt.Text.Length == 0)
                {
                    CardInputScannedOrAllowed = false;
                }
                else
                {
                    ts = CardEndInputTime - CardStartInputTime;
                    // The absolute value keeps the result positive even if the end time is earlier
                    // than the start.
                    totalMilliseconds = Math.Abs((long)ts.TotalMilliseconds);
                    averageStroke = totalMilliseconds / gift_card_number_txt.Text.Length;
                    if (averageStroke > 32)
                    {
                        //then it is manually keyed in, show msgbox and clear textbox for them to scan the card properly
                        CardInputScannedOrAllowed = false;
                    }
                    else
                    {
                        //then it is keyed in very fast, and that is allowed, they used the sales screen barcode to load the customer
                        CardInputScannedOrAllowed = true;
                    }

                    if (showInfo)
                    {
                        string str = "Length: " + gift_card_number_txt.Text.Length.ToString() + Environment.NewLine + 
                        "Start: " + CardStartInputTime.ToString() + Environment.NewLine +
                        "End: " + CardEndInputTime.ToString() + Environment.NewLine +
                        "Timespan: " + ts.ToString() + Environment.NewLine +
                        "Total Milliseconds: " + totalMilliseconds.ToString() + Environment.NewLine +
                        "Average Key Stroke: " + averageStroke.ToString() + Environment.NewLine +
                        "Allowed: " + CardInputScannedOrAllowed.ToString();
                        Message.Show(this, str, "Statistics", MessageBoxButton.OK, MessageBoxImage.Asterisk, "OK", "", "Yes", "No", true);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Enforces barcode-only gift card entry. When that setting is on, no manager override
        /// applies and the input was typed by hand, the box is cleared. A warning appears only if
        /// there was text to clear.
        /// </summary>
        private void CheckIfAllowed()
        {
            try
            {
                IsInputScannedOrAllowed();
                if (GiftCardSelectionBarcodeOnly && !manager_can_fill_gift_card_without_barcode && !CardInputScannedOrAllowed)
                {
                    // The length is taken before clearing, because the warning depends on whether
                    // anything had been typed.
                    long length = gift_card_number_txt.Text.Length;
                    gift_card_number_txt.Text = string.Empty;
                    if (length > 0)
                    {
                        //they may be just tabbing in and tabbing out to move to another textbox
                        Message.Notify("Keyboard Input not allowed. Please Scan the Loyalty Card Using a Scanner or Try Again if you are using a Barcode Scanner", "Warning", ToastNotificationType.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Blocks copy, cut and paste in the card box, so the number can only arrive by key
        /// strokes, which is what the timing check measures.
        /// </summary>
        private void Gift_card_number_txt_PreviewExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                if (e.Command == System.Windows.Input.ApplicationCommands.Copy || e.Command == System.Windows.Input.ApplicationCommands.Cut || e.Command == System.Windows.Input.ApplicationCommands.Paste)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Blocks the store-credit payment type for the default cash client and for clients of
        /// another company. It then resets the list to its first item and stops. When no client is
        /// loaded (id 0), no checks run.
        /// </summary>
        private void Other_payment_type_cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (client.id != 0)
                {
                    if (client.id == Session.settings.default_cash_client_id)
                    {
                        // The preference lookup uses the indexer directly, so the
                        // StoreCreditOtherPaymentMethod key has to be present in preferences. A
                        // table_id of 0 means no store-credit method is set, and then nothing is
                        // blocked.
                        long storeCreditPaymentMethodId = preferences["StoreCreditOtherPaymentMethod"].table_id;
                        var row = ((DataRowView)other_payment_type_cmb.SelectedItem)?.Row;
                        long selectedId = row == null ? 0 : Convert.ToInt64(row["id"]);
                        if (storeCreditPaymentMethodId != 0 && storeCreditPaymentMethodId == selectedId)
                        {
                            //for default client no store credit is allowed.
                            Message.Notify("Cannot Add Store Credit Payment Type to the default cash client", "Error", ToastNotificationType.Error);
                            // Changing SelectedIndex raises this handler again for the first item.
                            // That second pass goes through unless the first item is the
                            // store-credit method.
                            other_payment_type_cmb.SelectedIndex = 0;
                            return;
                        }
                    }
                    if (!(client.company_id == Session.company.id))
                    {
                        long storeCreditPaymentMethodId = preferences["StoreCreditOtherPaymentMethod"].table_id;
                        var row = ((DataRowView)other_payment_type_cmb.SelectedItem)?.Row;
                        long selectedId = row == null ? 0 : Convert.ToInt64(row["id"]);
                        if (storeCreditPaymentMethodId != 0 && storeCreditPaymentMethodId == selectedId)
                        {
                            //for other clients new or old not belonging to this company, no store credit is allowed.
                            Message.Notify("Cannot Add Store Credit Payment Type to the cash client not belonging to current company", "Error", ToastNotificationType.Error);
                            other_payment_type_cmb.SelectedIndex = 0;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Sends the entered card amount to the payment terminal and waits for the result while the
        /// window is disabled behind a loader. creditCardPaymentStarted guards against a second
        /// click during a charge. Every exit path clears it and creditCardLine again, including
        /// validation failure and exceptions.
        /// </summary>
        private void Fattmerchant_pay_btn_Click(object sender, RoutedEventArgs e)
        {
            dynamic loader = null;
            try
            {
                if (!creditCardPaymentStarted)
                {
                    LogPayment("Process with Fattmerchant Clicked");
                    creditCardPaymentStarted = true;
                    // The processor account has to be loaded before IsFormValid runs, because the
                    // form check rejects a non-zero card amount when creditCardLine is null or has
                    // id 0.
                    creditCardLine = POSSPRO_Models.ScmCreditCardAccounts.LoadRecordByProvider("Fattmerchant");
                    if (Session.isDemoInstallation == "yes")
                    {
                        LogPayment("Credit Card Payments are not allowed when in DEMO Mode");
                        Message.Notify("Credit Card Payments are not allowed when in DEMO Mode", "Warning", ToastNotificationType.Warning);
                        creditCardPaymentStarted = false;
                        creditCardLine = null;
                        return;
                    }
                    if (string.IsNullOrEmpty(Session.FattmerchantAPIKey) || string.IsNullOrEmpty(Session.FattmerchantApiBaseUrl) || string.IsNullOrEmpty(Session.FattmerchantTerminalId))
                    {
                        LogPayment("Fattmerchant Payment Solution is not configured");
                        Message.Notify("Fattmerchant Payment Solution is not configured", "Warning", ToastNotificationType.Warning);
                        creditCardPaymentStarted = false;
                        creditCardLine = null;
                        return;
                    }
                    if (IsFormValid())
                    {
                        IsEnabled = false;
                        Focusable = false;
                        UILoader.loader_description = "Connecting to Fattmerchant Payment Solution ... Charge Queue\r\nPlease process the payment on Fattmerchant hardware...";
                        UpdateLoaderTimeToShow();
                        loader = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", this);
                        UILoader.DoEvents();
                        LogPayment("==================================================================");
                        LogPayment("Send API Request TerminalChargeQueue");

                        // The start time and a cleared msg are set before the call, so the status
                        // check afterwards reads only what this attempt produced.
                        _startFattmerchant = DateTime.Now;
                        msg = string.Empty;

                        // The call blocks the UI thread until the terminal request returns. The
                        // loader is closed only after that.
                        fattmerchantPayment = FattmerchantChargeQueue();                        
                        loader.Close();
                        LogPayment("Checking Fattmerchant Payment Status");
                        // The second argument is false for this direct charge. The status check
                        // turns the response into the charged flags that
                        // DisablePaymentSolutionButtonsIfPaymentCharged reads next.
                        CheckFattmerchantPaymentStatus(fattmerchantPayment, false);
                        creditCardPaymentStarted = false;
                        creditCardLine = null;
                        DisablePaymentSolutionButtonsIfPaymentCharged();
                        UILoader.timeToShow = 0;
                        IsEnabled = true;
                        Focusable = true;
                    }
                    else
                    {
                        creditCardPaymentStarted = false;
                        creditCardLine = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                // loader is still null if the failure came before the form was opened, so the
                // close is guarded.
                if (loader != null)
                {
                    loader.Close();
                }
                UILoader.timeToShow = 0;
                IsEnabled = true;
                Focusable = true;
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
                creditCardPaymentStarted = false;
                creditCardLine = null;
                DisablePaymentSolutionButtonsIfPaymentCharged();
            }
        }

        /// <summary>
        /// Builds the terminal charge request. The total is the entered card amount plus the fees
        /// on it; e.g. 100.00 with fees of 3.00 sends 103.00. The tax sent follows the EBT
        /// override. Each response pair is written to the payment log.
        /// </summary>
        private Dictionary<string, string> FattmerchantChargeQueue()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (Internet.IsInternetAvailable())
            {
                result = FattmerchantAPI.TerminalChargeQueue(Convert.ToDouble(received_credit_card_txt.Text) + CalculateCreditCardFees(Convert.ToDouble(received_credit_card_txt.Text)), OverrideEbtItemsNonTaxable ? sales_payment_tax_ebt : sales_payment_tax, sales_number.ToString(), printFattmerchantReceiptOnTerminal);
                LogPayment("---------------------Start TerminalChargeQueue Response----------------------------");
                foreach (KeyValuePair<string, string> entry in result)
                {
                    LogPayment("Key: " + entry.Key.ToString() + " | " + entry.Value.ToString());
                }
                LogPayment("----------------------End TerminalChargeQueue Response---------------------------");
            }
            else
            {
                LogPayment("Internet Connection Not Available");
                msg = "Internet Connection Not Available";
            }
            return result;
        }

        private bool OtherPaymentTypeFilledWhenAmountExists()
        {
            Double received_others = Convert.ToDouble(received_others_txt.Text);
            if (received_others != 0.00) // means they entered an amount
            {
                //other_payment_type_cmb should have been filled with a valid option
                var row = ((DataRowView)other_payment_type_cmb.SelectedItem)?.Row;
                if (row == null) // NULL ROW
                {
                    // means they entered no option selected
                    Message.Notify("Please Select Other Payment Type", "Warning", ToastNotificationType.Warning);
                    other_payment_type_cmb.Focus();
                    return false;
                }
                else
                {

                    if (Convert.ToInt64(row["id"]) == 0) // means they entered the dummy select all option
                    {
                        Message.Notify("Please Select Other Payment Type", "Warning", ToastNotificationType.Warning);
                        other_payment_type_cmb.Focus();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the entered payment before a charge, in this order: return and remaining amounts,
        /// the other-payment type, the check number and the card processor. Any exception, such as
        /// non-numeric amount text, counts as invalid. The finally block refreshes the
        /// payment-solution and gift card controls on every path, including early returns.
        /// </summary>
        private bool IsFormValid()
        {
            try
            {
                Double received_credit_card = Convert.ToDouble(received_credit_card_txt.Text);
                Double received_check = Convert.ToDouble(received_check_txt.Text);

                if (!IsReturnAndRemainingValidated())
                {
                    return false;
                }
                if (!OtherPaymentTypeFilledWhenAmountExists())
                {
                    return false;
                }
                if (received_check != 0.00) // means they entered an amount
                {
                    if (string.IsNullOrEmpty(check_number_txt.Text))
                    {
                        Message.Notify("Please Fill the Check Number", "Warning", ToastNotificationType.Warning);
                        check_number_txt.Focus();
                        return false;
                    }
                }
                // A card amount needs a processor account. Fattmerchant_pay_btn_Click loads
                // creditCardLine before calling this method.
                if (received_credit_card != 0.00) //user entered non-zero amount to be paid using credit card
                {
                    if (creditCardLine == null || creditCardLine.id == 0) //means they didn't select credit card payment solution
                    {
                        Message.Notify("Credit Card Processor Not Selected", "Warning", ToastNotificationType.Warning);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
                return false;
            }
            finally
            {
                DisablePaymentSolutionButtonsIfPaymentCharged();
                DisableGiftCardPaymentIfProcessedOnERP();
            }
        }

        /// <summary>
        /// Locks the gift card number and amount once the gift card charge has gone through, and
        /// unlocks them otherwise, so the two states cannot drift apart.
        /// </summary>
        private void DisableGiftCardPaymentIfProcessedOnERP()
        {
            try
            {
                if (giftCardPaymentCharged)
                {
                    gift_card_number_txt.IsEnabled = false;
                    received_gift_card_txt.IsEnabled = false;
                }
                else
                {
                    gift_card_number_txt.IsEnabled = true;
                    received_gift_card_txt.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Appends one timestamped line to the payment log, only when payment logging is on. By
        /// default a newline goes before the entry, so each entry starts on its own line. Every
        /// error is swallowed, so logging can never interrupt a payment.
        /// </summary>
        private void LogPayment(string logText, bool newLineBefore = true)
        {
            try
            {
                if (logSalesPayments)
                {
                    var date = LorroNia.ToDBDateTime.FormatDateTimeAsString(DateTime.Now, false) + " ";
                    if (newLineBefore)
                    {
                        File.AppendAllText(logFileName, $"{Environment.NewLine}{date}{logText}");
                    }
                    else
                    {
                        File.AppendAllText(logFileName, $"{date}{logText}");
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes a snapshot of the sale totals and all entered tender amounts to its own file.
        /// Each line except the first starts with the same timestamp prefix. The file name joins
        /// the sales number with Unix seconds, so repeated snapshots for one sale get separate
        /// files unless they fall in the same second.
        /// </summary>
        private void LogMissingPayment()
        {
            try
            {
                // Whole seconds since 1970 in UTC. This is used only to keep the file name unique.
                int num = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                var date = LorroNia.ToDBDateTime.FormatDateTimeAsString(DateTime.Now, false) + " ";
                double cash = Convert.ToDouble(received_cash_txt.Text);
                double giftCard = Convert.ToDouble(received_gift_card_txt.Text);
                double returned = Convert.ToDouble(amount_returned_txt.Text);
                double tips1 = Convert.ToDouble(sales_payment_tips1);
                double tips2 = Convert.ToDouble(tips2_txt.Text);
                double creditCard = Convert.ToDouble(received_credit_card_txt.Text);
                double otherPayment = Convert.ToDouble(received_others_txt.Text);
                double check_amount = Convert.ToDouble(received_check_txt.Text);

                StringBuilder stringBuilder = new StringBuilder();
                string str = "Sales Number:" + sales_number.ToString() + Environment.NewLine +
                    date + "Sales Date:" + sales_date + Environment.NewLine +
                    date + "Sales Time:" + sales_time + Environment.NewLine + Environment.NewLine +
                    date + "Sales Payment Total:" + sales_payment_total.ToString() + Environment.NewLine +
                    date + "Sales Payment Discount:" + sales_payment_discount.ToString() + Environment.NewLine +
                    date + "Sales Payment Total After Discount:" + sales_payment_total_after_discount.ToString() + Environment.NewLine +
                    date + "Sales Payment Tax:" + (OverrideEbtItemsNonTaxable ? sales_payment_tax_ebt : sales_payment_tax).ToString() + Environment.NewLine +
                    date + "Sales Payment General Total:" + (OverrideEbtItemsNonTaxable ? sales_payment_general_total_ebt : sales_payment_general_total).ToString() + Environment.NewLine + Environment.NewLine +
                    date + "Cash Amount:" + cash.ToString() + Environment.NewLine +
                    date + "Gift Card Amount:" + giftCard.ToString() + Environment.NewLine +
                    date + "Amount Returned:" + returned.ToString() + Environment.NewLine +
                    date + "Tips 1:" + tips1.ToString() + Environment.NewLine +
                    date + "Tips 2:" + tips2.ToString() + Environment.NewLine +
                    date + "Credit Card:" + creditCard.ToString() + Environment.NewLine +
                    date + "Others:" + otherPayment.ToString() + Environment.NewLine +
                    date + "Check:" + check_amount.ToString();
                stringBuilder.AppendLine(str);
                File.WriteAllText(FilesAndFolders.GetMissingPaymentLogFilePath("Missing_Payment_" + sales_number.ToString() + "_" + num.ToString() + ".log"), stringBuilder.ToString());
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Stops the terminal heartbeat timer and replaces it with a new DispatcherTimer. The new
        /// timer has no Tick handler or interval set here, so any code that starts it again must
        /// attach them first.
        /// </summary>
        private void StopVerifoneHeartBeatCheckTimer()
        {
            try
            {
                verifoneHeartBeatCheckTimer.Stop();
                verifoneHeartBeatCheckTimer = new System.Windows.Threading.DispatcherTimer();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// On each tick, checks whether the payment terminal can still be reached. If it cannot,
        /// the timer stops and the stop-and-finish flag is set. Empty request and response
        /// dictionaries are then passed to the response handler, so the pending payment ends as if
        /// it got no response.
        /// </summary>
        private void VerifoneHeartBeatCheckTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!VerifoneHelper.CanCommunicateWithTerminal())
                {
                    StopVerifoneHeartBeatCheckTimer();
                    verifoneStopCaptureAndFinish = true;
                    VerifoneResponseReceived(new Dictionary<string, string>(), new Dictionary<string, string>());
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
        }
    }
}
