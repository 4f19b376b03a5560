/*
 * Controls the payment part of the sales payment window. It shows and enables the payment panels
 * and card buttons according to the sale total, EBT mode, preferences, permissions and integration
 * flags. It also writes and removes the sale's header, detail, extra and reward-points records.
 * The methods share window state such as header_id, sales_payment_general_total, correctionItem,
 * IsEbtPaymentMode and the card amount box, so button methods build on each other;
 * EnableOrDisabledCreditCardButtons, for example, ends in EnabledSaveAndSaveAndPrintButtons.
 * InsertHeadersandDetails writes the header first and keys every child record and the
 * reward-points transaction with the id it returns, which DeleteHeaderandDetails later deletes by.
 * Most UI work runs inside Application.Current.Dispatcher.Invoke, and most methods catch their own
 * exceptions: the reward-points methods only log them, while the rest log them and show an error
 * dialog.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LorroNia;
using POSSPRO_Models;
using SolleRia;
using POSSPRO_Notifications;
using System.Linq;
using EVBEVEL;
using System.Reflection;
using System.Globalization;
using System.Threading;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    /// <summary>
    /// Interaction logic for SalesPayment.xaml
    /// </summary>
    public partial class SalesPayment : Window
    {
        /// <summary>
        /// Shows only the gift-card number panel and the save buttons, because
        /// HideAllPaymentOptions clears every other panel first. others_buttons_sp is set Hidden
        /// rather than Collapsed, so it still keeps its layout space.
        /// </summary>
        public void ShowGiftCardPaymentOptions()
        {
            try
            {
                // Dispatcher.Invoke runs the block synchronously on the UI thread, so this method
                // can be called from a background thread; an exception thrown inside the block
                // comes back out of Invoke and reaches the catch below.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    HideAllPaymentOptions();
                    received_gift_card_number_sp.Visibility = Visibility.Visible;

                    // Passing true does not force the save buttons on: with a non-zero number in
                    // the card amount box and no correction item, they stay disabled.
                    EnabledSaveAndSaveAndPrintButtons(true);

                    // Snack restaurant installations only get Save and Print; the plain Save
                    // button is collapsed there.
                    save_btn.Visibility = LorroNia.Session.isSnackRestaurantInstallation ? Visibility.Collapsed : Visibility.Visible;
                    save_and_print_btn.Visibility = Visibility.Visible;

                    buttons_sp.Visibility = Visibility.Visible;
                    others_buttons_sp.Visibility = Visibility.Hidden;
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                // Errors are logged first and then shown in a modal dialog whose title carries
                // this method's name, read through reflection.
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Shows the split layout: cash, card, other methods, gift card and optionally reward
        /// points, with total received, remaining and change rows. In EBT split mode it is reduced
        /// to the cash and card inputs, and the card amount box takes focus.
        /// </summary>
        public void ShowSplitTenderPaymentOptions()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    HideAllPaymentOptions();

                    // EBT split needs both EBT payment mode and the AllowEbtSplitTender preference
                    // equal to exactly "yes"; the comparison is case-sensitive, so "Yes" does not
                    // count.
                    bool ebtSplitIsActiveForThisPayment = IsEbtPaymentMode
                                                          && "yes" == preferences["AllowEbtSplitTender"].preferenceValue;

                    bool showPurchaseWithPointsButton = false;

                    // The pay-with-points panel needs all of these: no EBT split, a client other
                    // than the default cash client, a reachable server with sync not paused,
                    // existing definitions, and both preferences below present with non-empty
                    // values.
                    if (!ebtSplitIsActiveForThisPayment && sales_payment_client_id != LorroNia.Session.settings.default_cash_client_id) //the cash client cannot purchase with points
                    {
                        //eligibility is only guaranteed if internet is available (balance is checked with the server via api)
                        if (LorroNia.Internet.IsConnectionToServerAvailable() && !syncPaused)
                        {
                            if (POSSPRO_Models.RewardPointsDefinitions.RewardPointsDefinitionsExist())
                            {
                                //get the minimum balance needed to allow this button to be shown
                                POSSPRO_Models.SystemPreference minimumRewardPointsBalanceForPayment = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("minimumRewardPointsBalanceForPayment");
                                POSSPRO_Models.SystemPreference rewardPointsPaymentAccountNumber = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("rewardPointsPaymentAccountNumber");

                                // A preference counts as configured only when it has a positive id
                                // and a non-empty value; either check failing keeps the panel
                                // collapsed.
                                if (minimumRewardPointsBalanceForPayment.id > 0
                                    && !string.IsNullOrEmpty(minimumRewardPointsBalanceForPayment.preferenceValue)
                                    && rewardPointsPaymentAccountNumber.id > 0
                                    && !string.IsNullOrEmpty(rewardPointsPaymentAccountNumber.preferenceValue))
                                {
                                    showPurchaseWithPointsButton = true;
                                }
                            }
                        }
                    }

                    received_cash_sp.Visibility = Visibility.Visible;
                    // These three collapse under EBT split; the reward-points panel additionally
                    // needs showPurchaseWithPointsButton from the checks above.
                    received_others_sp.Visibility = ebtSplitIsActiveForThisPayment ? Visibility.Collapsed : Visibility.Visible;
                    received_gift_card_number_sp.Visibility = ebtSplitIsActiveForThisPayment ? Visibility.Collapsed : Visibility.Visible;
                    received_reward_points_sp.Visibility = ebtSplitIsActiveForThisPayment ? Visibility.Collapsed : (showPurchaseWithPointsButton ? Visibility.Visible : Visibility.Collapsed);

                    total_received_sp.Visibility = Visibility.Visible;
                    remaining_sp.Visibility = Visibility.Visible;
                    to_return_sp.Visibility = Visibility.Visible;

                    buttons_sp.Visibility = Visibility.Visible;

                    EnabledSaveAndSaveAndPrintButtons(true);

                    save_btn.Visibility = LorroNia.Session.isSnackRestaurantInstallation ? Visibility.Collapsed : Visibility.Visible;
                    save_and_print_btn.Visibility = Visibility.Visible;

                    received_credit_card_sp.Visibility = Visibility.Visible;
                    credit_card_sp.Visibility = Visibility.Visible;
                    credit_card_buttons_sp.Visibility = Visibility.Visible;

                    //Show Manual options
                    manual_credit_card_sp.Visibility = Visibility.Visible;
                    // Manual card entry is made available, while both terminal buttons and the
                    // card button panel start disabled; EnableOrDisabledCreditCardButtons is what
                    // enables them for a non-zero card amount.
                    PopulateManualCreditCards();

                    ShowFattmerchantPaymentSolutionButtonEnabled(false);
                    ShowVerifonePaymentSolutionButtonEnabled(false);
                    credit_card_buttons_sp.IsEnabled = false;

                    verifone_settings_btn.Visibility = verifoneIntegrationActive ? Visibility.Visible : Visibility.Collapsed;
                    // The card combo box is only shown for correction items.
                    credit_card_cmb.Visibility = correctionItem ? Visibility.Visible : Visibility.Collapsed;
                    separator_1.Visibility = Visibility.Visible;
                    separator_2.Visibility = Visibility.Visible;
                    separator_3.Visibility = Visibility.Visible;
                    separator_4.Visibility = Visibility.Visible;

                    others_buttons_sp.Visibility = ebtSplitIsActiveForThisPayment ? Visibility.Collapsed : Visibility.Collapsed;

                    // In EBT split the card amount box gets focus with its text selected, so the
                    // next keystrokes replace whatever it holds.
                    if (ebtSplitIsActiveForThisPayment)
                    {
                        received_credit_card_txt.Focus();
                        received_credit_card_txt.SelectAll();
                    }
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Locks the card inputs and both terminal buttons once creditCardPaymentCharged is set, so
        /// a second charge cannot be started. It enables the save buttons directly instead of
        /// through EnabledSaveAndSaveAndPrintButtons, whose non-zero-amount rule would keep them
        /// disabled. It touches controls without Dispatcher.Invoke, so it has to be called on the
        /// UI thread.
        /// </summary>
        private void DisablePaymentSolutionButtonsIfPaymentCharged()
        {
            //prevent the user from submiting another transaction when the payment solution has already charged
            try
            {
                if (creditCardPaymentCharged)
                {
                    ShowFattmerchantPaymentSolutionButtonEnabled(false);
                    ShowVerifonePaymentSolutionButtonEnabled(false);
                    credit_card_buttons_sp.IsEnabled = false;
                    authorization_number_txt.IsEnabled = false;
                    received_credit_card_txt.IsEnabled = false;
                    // Once charged, saving is enabled whatever the card amount is.
                    save_btn.IsEnabled = true;
                    save_and_print_btn.IsEnabled = true;

                    save_btn.Visibility = LorroNia.Session.isSnackRestaurantInstallation ? Visibility.Collapsed : Visibility.Visible;
                    save_and_print_btn.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Only sets creditCardPaymentStarted and touches no control, so it needs no dispatcher.
        /// </summary>
        public void SetCreditCardPaymentStarted(bool b)
        {
            try
            {
                creditCardPaymentStarted = b;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Adjusts the header payment buttons for returns and zero totals, and leaves every button
        /// as it is for a positive total. For a negative total such as -15.00, only the card button
        /// can stay enabled, and only with verifoneIntegrationActive and creditCardReturnsAllowed
        /// both true. Check and more-options are disabled, and cash is left unchanged. For exactly
        /// 0, all four buttons are disabled and the save buttons are enabled, since nothing is
        /// owed.
        /// </summary>
        private void ChangeHeaderButtonsIfSalesTotalIsNegativeOrZero()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (sales_payment_general_total < 0)
                    {
                        pay_with_credit_Card_btn.IsEnabled = verifoneIntegrationActive && creditCardReturnsAllowed;
                        pay_with_check_btn.IsEnabled = false;
                        pay_with_more_options_btn.IsEnabled = false;
                    }
                    else if (sales_payment_general_total == 0)
                    {
                        pay_with_credit_Card_btn.IsEnabled = false;
                        pay_with_check_btn.IsEnabled = false;
                        pay_with_more_options_btn.IsEnabled = false;
                        pay_with_cash_btn.IsEnabled = false;

                        buttons_sp.Visibility = Visibility.Visible;
                        buttons_sp.IsEnabled = true;
                        EnabledSaveAndSaveAndPrintButtons(true);
                    }
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Removes the sale's stored records by header_id, children first: non-scannable lines,
        /// detail extras, then details. The header is deleted only if the detail delete reported
        /// affected rows, so a sale with zero detail rows keeps its header and raises an error
        /// toast. A failed header delete returns before extra items and reward-points transactions
        /// are removed.
        /// </summary>
        private void DeleteHeaderandDetails()
        {
            try
            {
                //First Delete Child Records
                SalesDetailNonScannableItems.DeleteSalesDetails(header_id);
                //if we have sales detail extras delete them
                SalesDetailsExtra.DeleteRecordsByHeaderId(header_id);

                IDictionary<string, long> details_query = SalesDetails.DeleteSalesDetails(header_id);

                if (details_query["number_of_affected_rows"] > 0)
                {
                    IDictionary<string, long> header_query = SalesHeaders.DeleteRecord(header_id);

                    // Zero affected rows means the header row was not removed; a warning toast is
                    // shown and the later deletes are skipped.
                    if (header_query["number_of_affected_rows"] <= 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Delete Temporary Data Operation Failed", "Warning", ToastNotificationType.Warning);
                        return;
                    }

                    if (listSalesDetailExtra.Count > 0) SalesDetailsExtra.DeleteRecordsByHeaderId(header_id);
                    if (listSalesDetailExtraItem.Count > 0) SalesDetailExtraItems.DeleteRecordsByHeaderId(header_id);
                    // CalculateAndSaveRewardPoints stores header_id in the transaction's
                    // stock_mvtheader_id, and this call deletes by that same header_id.
                    RewardPointsTransactions.DeleteRecordsByHeaderId(header_id);
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify("Delete Temporary Data Operation Failed", "Error", ToastNotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Builds the header's free-text notes: the typed notes, then either an order line for
        /// snack restaurants, or one line per sales line that has a quantity reason or a bundle,
        /// followed by discount and EBT text. On an exception it shows the error and returns an
        /// empty string.
        /// </summary>
        private string GetHeaderNotes(ObservableCollection<SalesLine> saleslines)
        {
            try
            {
                string notes = "";
                // Typed notes come first on their own line; an empty value adds nothing.
                if (sales_payment_notes != string.Empty) { notes = sales_payment_notes + System.Environment.NewLine; }

                if (LorroNia.Session.isSnackRestaurantInstallation)
                {
                    // Example: orderNumber 57 and selectedSalesType Takeout give "Order # 57
                    // (Takeout)". Both keys have to be present in salesMetaData.
                    notes = notes + "Order # " + salesMetaData["orderNumber"].ToString() + " (" + salesMetaData["selectedSalesType"].ToString() + ")" + System.Environment.NewLine;
                }
                else
                {
                    int i = 0;
                    bool sales_percentage_applied = false;
                    foreach (SalesLine sl in saleslines)
                    {
                        i++;

                        // The percentage flag is set when any line's discount equals the applied
                        // sale percentage exactly, compared as doubles. For example, a percentage
                        // of 10 and a line discount of 10 set it, while 9.99 does not.
                        if (sales_payment_percentage_applied > 0)
                            if (Convert.ToDouble(sl.Discount) == sales_payment_percentage_applied) sales_percentage_applied = true;

                        if (!string.IsNullOrEmpty(sl.NegativeQtyReason))
                        {
                            string type = string.Empty;
                            if (sl.ITEMTYPE == "LotteryPayout" || sl.ITEMTYPE == "ScratchTicketPayout") type = "Positive";
                            else type = "Negative";

                            notes = notes + type + " QTY on line " + i + " for UPC: " + sl.UPC + " Reason: " + sl.NegativeQtyReason + System.Environment.NewLine;
                        }

                        if (sl.BundleNumber > 0) notes = notes + $"Item on Line {i} Included in Bundle ({sl.BundleName}) " + System.Environment.NewLine;
                    }

                    // N2 formats with two decimals, so 12.5 becomes "12.50 %". Neither this line
                    // nor the EBT line ends with a newline, so their text is written back to back
                    // at the end of the notes.
                    if (sales_percentage_applied) notes = notes + "Sales Percentage Discount for All Items Applied for: " + sales_payment_percentage_applied.ToString("N2") + " %";
                    if (IsEbtPaymentMode) notes = notes + "EBT " + EbtPaymentMode;
                }

                return notes;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Saves the sale. The header goes first because its inserted_id becomes header_id, the key
        /// that details, non-scannable lines, extras and extra items are written with. Details go
        /// in one batch, non-scannable lines one call each, and extras get header_id stamped on
        /// them in memory before their batches. Reward points come last so that their transaction
        /// can carry the header id. If the header insert affects no rows, an error toast is shown
        /// and nothing else is written.
        /// </summary>
        private void InsertHeadersandDetails()
        {
            try
            {
                insert_header = SalesHeaders.InsertRecord(LoadHeaderData());

                if (insert_header["number_of_affected_rows"] > 0)
                {
                    // header_id is a window field, so DeleteHeaderandDetails and the reward-points
                    // transaction later use the value set here.
                    header_id = (long)insert_header["inserted_id"];

                    List<SalesDetail> listToInsert = new List<SalesDetail>();

                    foreach (SalesLine sl in saleslines)
                    {
                        listToInsert.Add(LoadDetailData(sl, header_id));
                    }

                    SalesDetails.InsertBatch(listToInsert, true);

                    if (nonScannableItemLines.Count > 0)
                    {
                        foreach (NonScannableItemLine nsl in nonScannableItemLines)
                        {
                            SalesDetailNonScannableItems.InsertRecord(LoadDetailDataNonScannable(nsl, header_id));
                        }
                    }

                    if (listSalesDetailExtra.Count > 0)
                    {
                        foreach (SalesDetailExtra sde in listSalesDetailExtra)
                        {
                            // The in-memory extra records are changed here, so they keep this
                            // header_id after the batch insert.
                            sde.header_id = header_id;
                        }
                        SalesDetailsExtra.InsertBatch(listSalesDetailExtra);
                    }
                    if (listSalesDetailExtraItem.Count > 0)
                    {
                        foreach (SalesDetailExtraItem sde in listSalesDetailExtraItem)
                        {
                            sde.header_id = header_id;
                        }
                        SalesDetailExtraItems.InsertBatch(listSalesDetailExtraItem);
                    }
                    CalculateAndSaveRewardPoints();
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify("Insert Operation Failed", "Error", ToastNotificationType.Error);
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        //Add this method to check if reward points should be calculated
        private bool ShouldCalculateRewardPoints(bool showNotifications = true)
        {
            // Decides whether the sale earns points, checking in order: the client is not the
            // default cash client, rewardPointsActive has a value of exactly "1", a payment
            // account number is configured, and definitions exist. Only the missing account number
            // produces a toast, and only when showNotifications is true, which lets the display
            // refresh call this silently. Any exception is logged and treated as false, with no
            // dialog.
            try
            {
                // Check if it's a cash sale - cash sales should NEVER earn reward points
                if (sales_payment_client_id == LorroNia.Session.settings.default_cash_client_id)
                {
                    return false;
                }

                // Check if reward points are active
                var rewardPointsActive = SystemPreferences.LoadRecordByDescription("rewardPointsActive");
                if (rewardPointsActive.id == 0 || rewardPointsActive.preferenceValue != "1")
                {
                    return false;
                }

                // Check if payment account number is configured
                var paymentAccountSetting = SystemPreferences.LoadRecordByDescription("rewardPointsPaymentAccountNumber");
                if (paymentAccountSetting.id == 0 || string.IsNullOrEmpty(paymentAccountSetting.preferenceValue))
                {
                    if (showNotifications) Message.Notify("Reward Points Payment Account Number not configured. Please contact administrator.",
                        "Reward Points Configuration Error", ToastNotificationType.Warning);
                    return false;
                }

                // Check if there are any reward points definitions
                if (!RewardPointsDefinitions.RewardPointsDefinitionsExist())
                {
                    // No definitions exist, reward points are not configured
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Computes and stores the points for the saved sale once ShouldCalculateRewardPoints
        /// passes. Points are floor(total / amountToEarnOnePoint): a 47.80 total at 10.00 per point
        /// gives 4.78, floored to 4. A 7.50 total gives 0 and only an info toast. A -25.00 return
        /// gives -3, which also earns nothing. Exceptions are only logged and do not reach the
        /// caller.
        /// </summary>
        private void CalculateAndSaveRewardPoints()
        {
            try
            {
                if (!ShouldCalculateRewardPoints(true))
                {
                    return;
                }

                // Get reward points definition for sales date
                RewardPointsDefinition rewardPointsDefinition = RewardPointsDefinitions.GetRewardPointsDefinition(sales_date);

                // Store the reward points definition in metadata for later use (especially for reprints)
                salesMetaData.Add("rewardPointsDefinition", rewardPointsDefinition);

                if (rewardPointsDefinition.id == 0)
                {
                    // No active definition found for the current sales date
                    Message.Notify("No Reward Points Definition found for the current sales date. Please contact administrator.", "Reward Points Configuration Error", ToastNotificationType.Warning);
                    return;
                }

                // Calculate reward points based on amount to earn on one point
                long pointsEarned = (long)Math.Floor(sales_payment_general_total / rewardPointsDefinition.amountToEarnOnePoint);

                // Only a positive point count writes a transaction; zero and negative counts fall
                // to the info toast.
                if (pointsEarned > 0)
                {
                    // Validate sales date
                    if (string.IsNullOrEmpty(sales_date))
                    {
                        return;
                    }

                    // Parse the sales date with proper format
                    DateTime rewardDate;
                    // sales_date is parsed with UIDateTime.DateFormat under the invariant culture
                    // first and then under the current culture. The two differ only when the
                    // format uses culture-dependent parts such as the '/' date separator. If both
                    // fail, an error toast is shown and no transaction is written.
                    if (!DateTime.TryParseExact(sales_date, UIDateTime.DateFormat, CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out rewardDate))
                    {
                        // Try alternative parsing using current culture if invariant fails
                        if (!DateTime.TryParseExact(sales_date, UIDateTime.DateFormat, Thread.CurrentThread.CurrentCulture,
                            DateTimeStyles.None, out rewardDate))
                        {
                            Message.Notify("Invalid sales date format: " + sales_date + ". Expected format: MM/dd/yyyy", "Reward Points Error", ToastNotificationType.Error);
                            return;
                        }
                    }

                    // Get the activation days setting
                    var activationDaysSetting = SystemPreferences.LoadRecordByDescription("rewardPointsActiveAfterDays");
                    // A missing, empty or non-numeric rewardPointsActiveAfterDays leaves 0,
                    // because int.TryParse writes 0 on failure, and the value date then equals the
                    // reward date. A setting of 30 puts the value date 30 days after the sale
                    // date.
                    int activationDaysValue = 0;
                    if (activationDaysSetting.id > 0 && !string.IsNullOrEmpty(activationDaysSetting.preferenceValue))
                    {
                        int.TryParse(activationDaysSetting.preferenceValue, out activationDaysValue);
                    }

                    // Calculate value date (when points become active for redemption)
                    DateTime valueDate = rewardDate.AddDays(activationDaysValue);

                    // Get client info for cashClientCode
                    Client client = POSSPRO_Models.Clients.LoadRecordByID(sales_payment_client_id);

                    // Create reward points transaction
                    RewardPointsTransaction transaction = new RewardPointsTransaction
                    {
                        company_id = LorroNia.Session.company.id,
                        rewardDate = ToDBDateTime.FormatDateAsString(rewardDate),  // Date earned
                        valueDate = ToDBDateTime.FormatDateAsString(valueDate),  // Date active
                        cashClientCode = client.code,  // Client code
                        points = pointsEarned,  // Points earned
                        stock_mvtheader_id = header_id,  // Sales header ID
                        notes = rewardPointsDefinition.notes ?? ""  // Copy notes from definition
                    };

                    // Insert reward points transaction
                    RewardPointsTransactions.InsertRecord(transaction);
                }
                else
                {
                    // No points earned (amount less than threshold)
                    Message.Notify("No Reward Points earned for this transaction", "Info", ToastNotificationType.Information);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// Refreshes the points preview. The panel is collapsed first, then shown only if the same
        /// checks and the same floor(total / amountToEarnOnePoint) formula used when saving give
        /// more than zero points. Notifications are suppressed and nothing is stored.
        /// </summary>
        private void UpdateRewardPointsDisplay()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Always collapse first to avoid garbage data
                    reward_points_sp.Visibility = Visibility.Collapsed;

                    if (!ShouldCalculateRewardPoints(false))
                        return;

                    // Get reward points definition for sales date
                    RewardPointsDefinition rewardPointsDefinition = RewardPointsDefinitions.GetRewardPointsDefinition(sales_date);

                    // Without an active definition for sales_date, the panel stays collapsed.
                    if (rewardPointsDefinition.id == 0)
                        return;

                    // Calculate reward points based on total
                    long pointsEarned = (long)Math.Floor(sales_payment_general_total / rewardPointsDefinition.amountToEarnOnePoint);

                    if (pointsEarned > 0)
                    {
                        reward_points_value_lbl.Content = pointsEarned.ToString();
                        reward_points_sp.Visibility = Visibility.Visible;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// Sets visibility and enablement together: the button is shown only when visible is true
        /// and fattmerchantIntegrationActive is on. In EBT mode with ManualEbtActive exactly "yes",
        /// the argument is forced to false, which hides the button.
        /// </summary>
        private void ShowFattmerchantPaymentSolutionButton(bool visible)
        {
            try
            {
                if (IsEbtPaymentMode && "yes" == preferences["ManualEbtActive"].preferenceValue) visible = false;

                fattmerchant_pay_btn.IsEnabled = visible;

                fattmerchant_pay_btn.Visibility = visible && fattmerchantIntegrationActive ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Same rule as the method above, applied to verifone_pay_btn and
        /// verifoneIntegrationActive.
        /// </summary>
        private void ShowVerifonePaymentSolutionButton(bool visible)
        {
            try
            {
                if (IsEbtPaymentMode && "yes" == preferences["ManualEbtActive"].preferenceValue) visible = false;

                verifone_pay_btn.IsEnabled = visible;

                verifone_pay_btn.Visibility = visible && verifoneIntegrationActive ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Enables both save buttons only when enable is true and the card amount allows saving. A
        /// numeric card amount allows it only when it is zero or this is a correction item: "0"
        /// with enable true enables both, while "25.00" disables both for a normal item. Text that
        /// StringIsNumeric rejects skips the rule and uses enable as given. There is no dispatcher
        /// or try block here, so callers must be on the UI thread and handle its exceptions.
        /// </summary>
        private void EnabledSaveAndSaveAndPrintButtons(bool enable)
        {
            if (LorroNia.Validation.StringIsNumeric(received_credit_card_txt.Text))
            {
                save_btn.IsEnabled = (Convert.ToDouble(received_credit_card_txt.Text) == 0 || correctionItem) && enable;
                save_and_print_btn.IsEnabled = (Convert.ToDouble(received_credit_card_txt.Text) == 0 || correctionItem) && enable;
            }
            else
            {
                save_btn.IsEnabled = enable;
                save_and_print_btn.IsEnabled = enable;
            }
        }

        /// <summary>
        /// Unlike ShowFattmerchantPaymentSolutionButton, visibility depends only on the integration
        /// flag, so the button can be visible but disabled; manual EBT still forces enabled to
        /// false.
        /// </summary>
        private void ShowFattmerchantPaymentSolutionButtonEnabled(bool enabled)
        {
            try
            {
                if (IsEbtPaymentMode && "yes" == preferences["ManualEbtActive"].preferenceValue) enabled = false;

                fattmerchant_pay_btn.IsEnabled = enabled;

                fattmerchant_pay_btn.Visibility = fattmerchantIntegrationActive ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Counterpart of the method above for verifone_pay_btn and verifoneIntegrationActive.
        /// </summary>
        private void ShowVerifonePaymentSolutionButtonEnabled(bool enabled)
        {
            try
            {
                if (IsEbtPaymentMode && "yes" == preferences["ManualEbtActive"].preferenceValue) enabled = false;

                verifone_pay_btn.IsEnabled = enabled;

                verifone_pay_btn.Visibility = verifoneIntegrationActive ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Reacts to the card amount. A non-zero number enables the authorization box and enables
        /// the card button panel for non-correction items. Saving then follows correctionItem,
        /// because with a non-zero amount EnabledSaveAndSaveAndPrintButtons reduces to
        /// correctionItem. A zero amount disables the card inputs and both terminal buttons and
        /// enables saving. Text that is not numeric changes nothing.
        /// </summary>
        private void EnableOrDisabledCreditCardButtons()
        {
            try
            {
                if (LorroNia.Validation.StringIsNumeric(received_credit_card_txt.Text))
                {
                    if (Convert.ToDouble(received_credit_card_txt.Text) != 0)
                    {
                        UITextBoxHelper.EnableTextBox(authorization_number_txt);
                        credit_card_buttons_sp.IsEnabled = !correctionItem;

                        // fattmerchant_pay_btn needs a non-correction item and a total of zero or
                        // more, so it is never enabled for a return.
                        ShowFattmerchantPaymentSolutionButtonEnabled(!correctionItem && sales_payment_general_total >= 0);

                        //verifone charge is allowed
                        bool chargeAllowed = (sales_payment_general_total >= 0)
                            || SolleRia.permissions.SearchForPermission(permissions, "sales_payment", "can_refund_with_verifone");

                        ShowVerifonePaymentSolutionButtonEnabled(!correctionItem && chargeAllowed);
                        EnabledSaveAndSaveAndPrintButtons(correctionItem);
                    }
                    else
                    {
                        UITextBoxHelper.DisableTextBox(authorization_number_txt, true);
                        credit_card_buttons_sp.IsEnabled = false;
                        ShowFattmerchantPaymentSolutionButtonEnabled(false);
                        ShowVerifonePaymentSolutionButtonEnabled(false);
                        EnabledSaveAndSaveAndPrintButtons(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Checks the cash, check, tips 2 and gift-card accounts. Each missing account adds a line
        /// to errors and disables its own inputs. If any is missing, a single toast lists them all,
        /// every payment panel is hidden, and the cash, card and more-options header buttons are
        /// disabled. errors is captured by the lambda, so its lines build up across the checks
        /// inside the dispatcher call.
        /// </summary>
        private void CheckPaymentSettingsRecords()
        {
            try
            {
                string errors = "";

                Application.Current.Dispatcher.Invoke(() =>
                {
                    IDictionary<string, long> basicMethodsOfPayment = POSPaySettings.LoadBasicMethodsOfPayment();

                    // A value of 0 marks an account not set for that method; the keys "Cash",
                    // "Check" and "Tips 2" are read by index, so they have to be present in the
                    // returned dictionary.
                    if (basicMethodsOfPayment["Cash"] == 0)
                    {
                        errors += "Cash Account Not Set" + System.Environment.NewLine;
                        UITextBoxHelper.DisableTextBox(received_cash_txt, false);
                        cash_visual_btn.IsEnabled = false;
                        pay_with_cash_btn.IsEnabled = false;
                    }
                    if (basicMethodsOfPayment["Check"] == 0)
                    {
                        errors += "Check Account Not Set" + System.Environment.NewLine;
                        UITextBoxHelper.DisableTextBox(received_check_txt, false);
                        pay_with_check_btn.IsEnabled = false;
                    }
                    if (basicMethodsOfPayment["Tips 2"] == 0)
                    {
                        errors += "Tips 2 Account Not Set" + System.Environment.NewLine;
                        UITextBoxHelper.DisableTextBox(tips2_txt, false);
                        tips2_visual_btn.IsEnabled = false;
                    }

                    // The gift-card account comes from the giftCardAccountId field rather than
                    // from the basic methods dictionary.
                    if (giftCardAccountId == 0)
                    {
                        errors += "Gift Card Account Not Set" + System.Environment.NewLine;
                        UITextBoxHelper.DisableTextBox(received_gift_card_txt, false);
                        UITextBoxHelper.DisableTextBox(gift_card_number_txt, false);
                        pay_with_Gift_Card_btn.IsEnabled = false;
                    }

                    if (errors != "")
                    {
                        POSSPRO_Notifications.Message.Notify(errors, "Error - Account(s) Not Set", ToastNotificationType.Error);

                        HideAllPaymentOptions();
                        pay_with_cash_btn.IsEnabled = false;
                        pay_with_credit_Card_btn.IsEnabled = false;
                        pay_with_more_options_btn.IsEnabled = false;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Applies permissions. Discard is looked up under snack_sales on snack restaurant
        /// installations and under sales elsewhere, and discard_btn follows it. The gift-card
        /// manager permission is only stored in manager_can_fill_gift_card_without_barcode for
        /// later checks.
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var discardPermission = SolleRia.permissions.SearchForPermission(permissions, LorroNia.Session.isSnackRestaurantInstallation ? "snack_sales" : "sales", "discard");

                    manager_can_fill_gift_card_without_barcode = SolleRia.permissions.SearchForPermission(permissions, "pos_manager", "fill_gift_card_number_without_scanning");

                    if (!discardPermission)
                    {
                        discard_btn.IsEnabled = false;
                    }
                    else
                    {
                        discard_btn.IsEnabled = true;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Dual pricing needs every one of these: verifoneIntegrationActive, dualPricingEnabled, a
        /// positive percentage or amount, a positive fee account id, and in EBT mode a
        /// disableDualPricingEbtItems stock parameter not equal to "1". Example: in EBT mode with
        /// that parameter "1" the result is false even with everything else set, while outside EBT
        /// mode the parameter is ignored.
        /// </summary>
        private bool IsDualPricingActive()
        {
            return verifoneIntegrationActive && dualPricingEnabled && (dualPricingPercentage > 0 || dualPricingAmount > 0) &&
                    dualPricingProcessingFeesAccountId > 0 && (!IsEbtPaymentMode || ("1" != Session.stock_parameters.disableDualPricingEbtItems));
        }

        /// <summary>
        /// Shows the refund processing fees button in return mode and the card total otherwise;
        /// visible false collapses both. isReturnMode is compared through ToString(), so only a
        /// value whose text is exactly "True", as a bool true gives, counts as return mode.
        /// </summary>
        private void ToggleDualPricingTotals(bool visible)
        {
            try
            {
                total_due_credit_card_txt.Visibility = visible && "True" != salesMetaData["isReturnMode"].ToString() ? Visibility.Visible : Visibility.Collapsed;
                refund_processing_fees_btn.Visibility = visible && "True" == salesMetaData["isReturnMode"].ToString() ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Loads the sale into the window. UpdateClassVariables runs before sales_payment_client_id
        /// is read. The client, and then the client its client_id points to, are loaded into client
        /// and cash_group. On the UI thread it then sets the due texts and header label, enables
        /// totals calculation, recalculates the totals and refreshes the points preview.
        /// </summary>
        private void GetDataFromSales()
        {
            try
            {
                UpdateClassVariables();
                client = POSSPRO_Models.Clients.LoadRecordByID(sales_payment_client_id);
                cash_group = POSSPRO_Models.Clients.LoadRecordByID(Convert.ToInt64(client.client_id));

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ApplyEBTFormChanges();
                    // With OverrideEbtItemsNonTaxable the EBT total is shown instead of the
                    // general total, and the card fee below is computed from the same chosen
                    // amount.
                    double amount = OverrideEbtItemsNonTaxable ? sales_payment_general_total_ebt : sales_payment_general_total;
                    total_due_txt.Text = Session.primary_currency.nativeDescription + " " + amount.ToString("N2");
                    // Example: an amount of 100.00 with CalculateCreditCardFees returning 3.50
                    // gives "+ <currency> 3.50 Fee = <currency> 103.50 (Credit Card)"; the fee is
                    // computed twice from the same amount.
                    total_due_credit_card_txt.Text = "+ " + Session.primary_currency.nativeDescription + " " + CalculateCreditCardFees(amount).ToString("N2")
                                                        + " Fee = " + Session.primary_currency.nativeDescription + " " + (amount + CalculateCreditCardFees(amount)).ToString("N2") + " (Credit Card)";
                    sales_payment_lbl.Text = "Sales Number: " + sales_number.ToString() + ", Customer Name: " + sales_payment_client_name.ToString();
                    // CalculateTotalsAllowed is turned on just before the CalculateTotals call, so
                    // that call runs with the flag already true.
                    CalculateTotalsAllowed = true;
                    CalculateTotals();
                    // The points preview runs after CalculateTotals, so it uses
                    // sales_payment_general_total as it stands after the recalculation.
                    UpdateRewardPointsDisplay();
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
