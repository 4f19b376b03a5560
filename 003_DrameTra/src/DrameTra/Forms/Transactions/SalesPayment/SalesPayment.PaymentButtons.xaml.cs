/*
 * Handles the payment-method buttons of the sales payment window and the steps that follow them.
 * Each "pay with" handler first refuses to act once a credit card or gift card charge has already
 * gone through (creditCardPaymentCharged / giftCardPaymentCharged). It then zeroes the other
 * amount boxes and puts the full total into the chosen method's box. GiftCardSaved charges a gift
 * card through RequestController and reads the results back from Session flash values. Reward
 * points run in order: validation on the calling thread, a balance fetch on a worker task, then a
 * dispatcher update of the panel. Save and Print checks the gift card amount against
 * giftCardBalance before handing off to SaveSales, using saveStarted to ignore repeated clicks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using FileMode = System.IO.FileMode;
using System.IO;
using POSSPRO_Models;
using LorroNia;
using ZALTEVIK;
using POSSPRO_Notifications;
using EVBEVEL;
using System.Windows.Documents;
using System.Reflection;
using System.Windows.Interop;
using WindowsInput;
using static LorroNia.Session;
using static DrameTra.Forms.Transactions.Sales.Sales;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    /// <summary>
    /// Interaction logic for SalesPayment.xaml
    /// </summary>
    public partial class SalesPayment : Window
    {
        /// <summary>
        /// Charges the entered gift card amount online and returns true only when a payment record
        /// with a non-zero id comes back. On every false path it shows the reason in
        /// gift_card_information_lbl, sets giftCardBalance to 0.00 and resets
        /// received_gift_card_txt to "0.00". On success it stores giftCardPaymentId and sets
        /// giftCardPaymentCharged, which then blocks every other payment button in this window.
        /// </summary>
        public bool GiftCardSaved()
        {
            // Declared outside the try so the catch block can still close the loader; it stays
            // null if opening it threw.
            dynamic loader = null;
            try
            {
                UILoader.loader_description = "Fetching Gift Card Information...";
                loader = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", this);
                // Lets the UI repaint so the loader and its description appear before the blocking
                // work below.
                UILoader.DoEvents();

                gift_card_information_lbl.Text = "Loading Data from Online System ... Please wait ...";

                // An empty or non-numeric card number is rejected before any network call.
                if (string.IsNullOrEmpty(gift_card_number_txt.Text) || !LorroNia.Validation.StringIsNumeric(gift_card_number_txt.Text))
                {
                    gift_card_information_lbl.Text = "Gift Card Not Valid";
                    giftCardBalance = 0.00;
                    received_gift_card_txt.Text = "0.00";

                    loader.Close();
                    return false;
                } else if (!Internet.IsConnectionToServerAvailable())
                {
                    // With no server connection the card number is cleared and the information
                    // area is given the "noInternet" mode.
                    gift_card_number_txt.Text = null;
                    DisplayGiftCardInformation(new GiftCard(), "", "noInternet");
                    giftCardBalance = 0.00;
                    received_gift_card_txt.Text = "0.00";

                    loader.Close();
                    return false;
                }
                
                RequestController.SaveGiftCardPayment(gift_card_number_txt.Text, sales_payment_client_id, Convert.ToDouble(received_gift_card_txt.Text), Clients.LoadRecordByID(sales_payment_client_id).currency_id);

                // Flash values are read right after the request that filled them, so nothing else
                // may run between the request and these reads.
                GiftCard giftCard = Session.GetFlashObject("giftCard");
                GiftCardPayment giftCardPayment = Session.GetFlashObject("giftCardPayment");
                string giftCardError = Session.GetFlashVariable("giftCardError");
                string giftCardRequestStatus = Session.GetFlashVariable("giftCardRequestStatus");

                // A reported error takes precedence over the payment record. Without an error, a
                // record id of 0 means no payment was created.
                if (!string.IsNullOrEmpty(giftCardError))
                {
                    gift_card_information_lbl.Text = "Gift Card Error - " + giftCardError;
                    giftCardBalance = 0.00;
                    received_gift_card_txt.Text = "0.00";

                    loader.Close();
                    return false;
                } else if(giftCardPayment.id == 0)
                {
                    gift_card_information_lbl.Text = "Gift Card Error - Payment Record Cannot be retreived from the Online System";
                    giftCardBalance = 0.00;
                    received_gift_card_txt.Text = "0.00";

                    loader.Close();
                    return false;
                }

                // The card details are shown in the client's currency code, looked up from the
                // client's currency_id.
                Currency currency = Currencies.LoadRecordByID(Clients.LoadRecordByID(sales_payment_client_id).currency_id);
                DisplayGiftCardInformation(giftCard, currency.code);

                giftCardPaymentId = giftCardPayment.id;

                // Once this is true, the cash, card, check, gift card and reward points handlers
                // refuse to change the payment mix.
                giftCardPaymentCharged = true;
                DisableGiftCardPaymentIfProcessedOnERP();

                loader.Close();
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                giftCardBalance = 0.00;
                received_gift_card_txt.Text = "0.00";
                if (loader != null)
                {
                    loader.Close();
                }
                // Shows the full exception text to the user, titled with this method's name.
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);

                return false;
            }
        }

        /// <summary>
        /// Starts saving the sale, with or without a receipt print depending on what SaveSales
        /// does. While saveStarted is true, later clicks do nothing.
        /// </summary>
        private void Save_and_print_btn_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!saveStarted)
                {
                    // The confirmation prompt is shown only when this preference is exactly "yes";
                    // declining returns before saveStarted is set.
                    if (preferences["ShowConfirmationForSaveAndSaveAndPrintInSalesPayment"].preferenceValue == "yes")
                    {
                        if (!Message.UserValidatedAction("Are you sure you want to Save and Print?", this))
                        {
                            return;
                        }
                    }

                    LogPayment("Save and Print Clicked");
                    // Set before validation and saving so that a second click during the save is
                    // ignored. The insufficient-balance branch resets it so the user can correct
                    // the amount and retry.
                    saveStarted = true;

                    // A non-numeric gift card amount is treated as no gift card payment, not as an
                    // error.
                    if (!LorroNia.Validation.StringIsNumeric(received_gift_card_txt.Text))
                    {
                        received_gift_card_txt.Text = "0.00";
                    } else
                    {
                        // Example: with giftCardBalance 20.00, an entry of 25 is rejected and
                        // reset to "0.00", while 15 passes and is reformatted before saving.
                        if (Convert.ToDouble(received_gift_card_txt.Text) > giftCardBalance)
                        {
                            Message.Notify("Insufficient Balance - Amount Filled is Greater Than Gift Card Balance", "Error", ToastNotificationType.Error);
                            received_gift_card_txt.Text = "0.00";
                            saveStarted = false;
                            return;
                        }

                        received_gift_card_txt.Text = Formatting.FormatNumber(received_gift_card_txt.Text);
                    }

                    // If an external card processor payment id was recorded, it is passed to
                    // SaveSales along with 0. Otherwise SaveSales runs with its defaults.
                    if (fattmerchantPayment.ContainsKey("id") && !string.IsNullOrEmpty(fattmerchantPayment["id"]))
                    {
                        LogPayment("Calling Save Payment - Fattmerchant");

                        SaveSales(0, fattmerchantPayment["id"]);
                    }
                    else
                    {
                        LogPayment("Calling Save Payment");

                        SaveSales();
                    }


                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// When the window closes, focus goes back to the owning sales window. The owner's type
        /// depends on the installation kind, so the cast must match isSnackRestaurantInstallation.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // For the standard sales screen, the lines saved before the mix-and-match step are
                // restored, if any exist, and the cursor returns to the UPC box for the next scan.
                if (!Session.isSnackRestaurantInstallation)
                {
                    ((Sales.Sales)Owner).GetSalesLinesBeforeMixAndMatchIfExists();
                    ((Sales.Sales)Owner).Focus();
                    ((Sales.Sales)Owner).upc_txt.Focus();
                } else
                {
                    ((SalesSnackRestaurant.SalesSnackRestaurant)Owner).Focus();
                }
            } catch(Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Pay_with_cash_btn_Click(object sender, RoutedEventArgs e)
        {
            CashButtonClicked();
        }

        /// <summary>
        /// Work runs through Dispatcher.Invoke, so this method can be called from any thread while
        /// its control updates still happen on the UI thread.
        /// </summary>
        private void CashButtonClicked()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    LogPayment("Cash Payment Button Clicked");

                    // A charge already made with the card processor or on the gift card system
                    // cannot be replaced by cash. The user must match the records and save
                    // instead.
                    if (creditCardPaymentCharged)
                    {
                        Message.Notify($"Credit Card Payment Already Processed with Payment Solution, Cannot Apply.{Environment.NewLine}Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    }
                    else if (giftCardPaymentCharged)
                    {
                        Message.Notify($"Gift Card Payment Already Processed on ERP, Cannot Apply.{Environment.NewLine}Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    }
                    else
                    {
                        ShowCashPaymentOptions();

                        // A negative total means money goes back to the customer. For example,
                        // -12.50 puts "12.50" in to_return_txt and "0.00" in received cash. A
                        // positive 12.50 puts "12.50" in received cash.
                        if (sales_payment_general_total < 0)
                        {
                            to_return_txt.Text = Math.Abs(sales_payment_general_total).ToString("N2");
                            received_cash_txt.Text = "0.00";
                        }
                        else
                        {
                            received_cash_txt.Text = sales_payment_general_total.ToString("N2");
                        }

                        received_check_txt.Text = "0.00";
                        received_credit_card_txt.Text = "0.00";
                        credit_card_fees_txt.Text = "";
                        received_gift_card_txt.Text = "0.00";
                        received_others_txt.Text = "0.00";
                        gift_card_information_lbl.Text = "";
                        gift_card_number_txt.Text = "";
                        // Dual pricing totals are hidden for cash and shown for card payments only
                        // when dual pricing is active.
                        ToggleDualPricingTotals(false);

                        received_cash_txt.Focus();
                        // Selecting the prefilled amount lets the cashier overwrite it by typing a
                        // tendered amount.
                        received_cash_txt.SelectAll();
                    }
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void Pay_with_credit_Card_btn_Click(object sender, RoutedEventArgs e)
        {
            CreditCardButtonClicked();
        }

        /// <summary>
        /// Like the cash path, but the whole amount goes to the credit card box and the card fee
        /// line is filled in.
        /// </summary>
        private void CreditCardButtonClicked()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    LogPayment("Credit Card Payment Button Clicked");

                    if (creditCardPaymentCharged)
                    {
                        Message.Notify($"Credit Card Payment Already Processed with Payment Solution, Cannot Apply.{Environment.NewLine}Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    }
                    else if (giftCardPaymentCharged)
                    {
                        Message.Notify($"Gift Card Payment Already Processed on ERP, Cannot Apply.{Environment.NewLine}Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    }
                    else
                    {
                        ShowCreditCardPaymentOptions();

                        received_cash_txt.Text = "0.00";
                        received_check_txt.Text = "0.00";
                        // When OverrideEbtItemsNonTaxable is set, the card amount is the
                        // EBT-variant total instead of the general total.
                        double ccTotal = OverrideEbtItemsNonTaxable ? sales_payment_general_total_ebt : sales_payment_general_total;
                        received_credit_card_txt.Text = ccTotal.ToString("N2");
                        // Example: with nativeDescription "$", ccTotal 100 and fees of 3.00, the
                        // text reads "+ $ 3.00 Fee = $ 103.00 (Credit Card)". The fee is computed
                        // twice from the same ccTotal.
                        credit_card_fees_txt.Text = "+ " + Session.primary_currency.nativeDescription + " " + CalculateCreditCardFees(ccTotal).ToString("N2") + " Fee = " + Session.primary_currency.nativeDescription + " " + (ccTotal + CalculateCreditCardFees(ccTotal)).ToString("N2") + " (Credit Card)";
                        received_gift_card_txt.Text = "0.00";
                        received_others_txt.Text = "0.00";
                        gift_card_information_lbl.Text = "";
                        gift_card_number_txt.Text = "";
                        ToggleDualPricingTotals(IsDualPricingActive());


                        received_credit_card_txt.Focus();
                        received_credit_card_txt.SelectAll();
                    }
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Moves the whole general total into the check box and focuses the check number field,
        /// since a check payment needs its number.
        /// </summary>
        private void Pay_with_check_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogPayment("Check Payment Button Clicked");

                if (creditCardPaymentCharged)
                {
                    Message.Notify($"Credit Card Payment Already Processed with Payment Solution, Cannot Apply.{Environment.NewLine}Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    return;
                }

                if (giftCardPaymentCharged)
                {
                    Message.Notify($"Gift Card Payment Already Processed on ERP, Cannot Apply.{Environment.NewLine}Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    return;
                }

                received_cash_txt.Text = "0.00";
                // Unlike the cash path, a negative total is copied into the check box as it is.
                received_check_txt.Text = sales_payment_general_total.ToString("N2");
                received_credit_card_txt.Text = "0.00";
                credit_card_fees_txt.Text = "";
                received_gift_card_txt.Text = "0.00";
                received_others_txt.Text = "0.00";
                gift_card_information_lbl.Text = "";
                gift_card_number_txt.Text = "";

                check_number_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shows the gift card panel with all amounts at "0.00". The amount is only charged later,
        /// through GiftCardSaved, once a card number is entered.
        /// </summary>
        private void Pay_with_Gift_Card_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogPayment("Gift Card Payment Button Clicked");

                if (creditCardPaymentCharged)
                {
                    Message.Notify($"Credit Card Payment Already Processed with Payment Solution, Cannot Apply.{Environment.NewLine}Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    return;
                }

                if (giftCardPaymentCharged)
                {
                    Message.Notify($"Gift Card Payment Already Processed on ERP, Cannot Apply.{Environment.NewLine}Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    return;
                }

                ShowGiftCardPaymentOptions();

                received_cash_txt.Text = "0.00";
                received_check_txt.Text = "0.00";
                received_credit_card_txt.Text = "0.00";
                credit_card_fees_txt.Text = "";
                received_gift_card_txt.Text = "0.00";
                received_others_txt.Text = "0.00";
                gift_card_information_lbl.Text = "";
                gift_card_number_txt.Text = "";

                gift_card_number_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Pay_with_reward_points_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogPayment("Reward Points Payment Button Clicked");
                RewardPointsButtonClicked();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs the same charged-payment guards as the other methods, then the reward points
        /// prerequisite checks. The balance fetch runs on a worker task so the window stays
        /// responsive.
        /// </summary>
        private void RewardPointsButtonClicked()
        {
            try
            {
                if (creditCardPaymentCharged)
                {
                    Message.Notify($"Credit Card Payment Already Processed with Payment Solution, Cannot Apply.{Environment.NewLine}Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    return;
                }

                if (giftCardPaymentCharged)
                {
                    Message.Notify($"Gift Card Payment Already Processed on ERP, Cannot Apply.{Environment.NewLine}Please Match the Payment Records and Click on Save or Save and Print", "Error", ToastNotificationType.Error);
                    return;
                }

                if (!ValidateRewardPointsPaymentPrerequisites())
                {
                    return;
                }

                // The continuation runs after FetchAndDisplayRewardPointsBalance finishes and
                // marshals back to the UI thread to show the panel, because control access needs
                // the dispatcher.
                Task.Run(() => FetchAndDisplayRewardPointsBalance())
                    .ContinueWith(task =>
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            ShowRewardPointsPaymentOptions();

                            received_cash_txt.Text = "0.00";
                            received_check_txt.Text = "0.00";
                            received_credit_card_txt.Text = "0.00";
                            credit_card_fees_txt.Text = "";
                            received_gift_card_txt.Text = "0.00";
                            received_others_txt.Text = "0.00";
                            reward_pts_amount_txt.Text = "0.00";
                            // The points field is prefilled with the points needed only if the
                            // active balance covers them. For example, 21 required with 15 active
                            // gives "0", and 21 required with 40 active gives "21".
                            reward_pts_to_pay_txt.Text = rewardPointsRequired <= rewardPointsActiveBalance ? rewardPointsRequired.ToString() : "0";
                            
                            reward_pts_to_pay_txt.Focus();
                            reward_pts_to_pay_txt.SelectAll();
                        });
                    }
                );
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns true only if every check passes, in this order: not the default cash client,
        /// server reachable, sync running, at least one points definition, and both reward
        /// preferences set. The first failure notifies the user and returns false. An exception is
        /// logged and also returns false, with no message box.
        /// </summary>
        private bool ValidateRewardPointsPaymentPrerequisites()
        {
            try
            {
                // The default cash client stands for walk-in sales with no customer account, so
                // there is no points balance to draw on.
                if (sales_payment_client_id == LorroNia.Session.settings.default_cash_client_id)
                {
                    Message.Notify("Reward Points payment is not available for walk-in customers.", "Reward Points Payment", ToastNotificationType.Warning);
                    return false;
                }

                if (!Internet.IsConnectionToServerAvailable())
                {
                    Message.Notify("No internet connection. Reward Points payment requires internet connectivity.", "Reward Points Payment", ToastNotificationType.Error);

                    return false;
                }

                // If sync is paused, the user may resume it here. The paused state is cleared only
                // when the preference update reports at least one affected row. Otherwise the
                // payment is cancelled.
                if (syncPaused)
                {
                    string sync_response = Message.Show(this, $"Sync is currently paused. Reward Points payment requires sync to be enabled.{Environment.NewLine}{Environment.NewLine}Do you want to resume sync now?", "Reward Points Payment", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (sync_response == "No")
                    {
                        Message.Notify("Reward Points payment cancelled. Sync must be enabled to use reward points.", "Reward Points Payment", ToastNotificationType.Warning);

                        return false;
                    }

                    // The in-memory preference is changed before the database update and is not
                    // reverted if that update fails.
                    preferences["SyncPaused"].preferenceValue = "no";
                    if (SystemPreferences.UpdateRecordByDescription(preferences["SyncPaused"])["number_of_affected_rows"] > 0)
                    {
                        Message.Notify("Sync resumed successfully. Proceeding with reward points payment.", "Reward Points Payment", ToastNotificationType.Success);
                        syncPaused = false;
                    }
                    else
                    {
                        Message.Notify("Failed to resume sync. Please contact administrator.", "Reward Points Payment", ToastNotificationType.Error);
                        return false;
                    }
                }

                if (!RewardPointsDefinitions.RewardPointsDefinitionsExist())
                {
                    Message.Notify("No reward points definitions are configured. Please contact administrator.", "Reward Points Payment", ToastNotificationType.Error);
                    return false;
                }

                SystemPreference min_balance = SystemPreferences.LoadRecordByDescription("minimumRewardPointsBalanceForPayment");
                SystemPreference reward_account = SystemPreferences.LoadRecordByDescription("rewardPointsPaymentAccountNumber");

                // A preference counts as missing when its loaded record has id 0 or its value is
                // empty.
                if ((min_balance.id == 0) || string.IsNullOrEmpty(min_balance.preferenceValue))
                {
                    Message.Notify("Minimum reward points balance for payment preference is not configured. Please contact administrator.", "Reward Points Payment", ToastNotificationType.Error);
                    return false;
                }

                if ((reward_account.id == 0) || string.IsNullOrEmpty(reward_account.preferenceValue))
                {
                    Message.Notify("Reward points payment account number preference is not configured. Please contact administrator.", "Reward Points Payment", ToastNotificationType.Error);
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
        /// Runs on a worker thread. It reads the points definition for the sales date, fetches the
        /// client's active and inactive balances, works out the points needed and
        /// rewardPointsPaymentAllowed, and updates the labels through the dispatcher.
        /// </summary>
        private void FetchAndDisplayRewardPointsBalance()
        {
            DrameTra.Forms.Loaders.Loader loader = null;
            try
            {
                RewardPointsDefinition def = RewardPointsDefinitions.GetRewardPointsDefinition(sales_date);
                // With no definition for sales_date, it returns before any loader opens, leaving
                // rewardPointsPaymentAllowed false.
                if (def.id == 0)
                {
                    Message.Notify("No reward points definition applicable for the current sales date. Please contact administrator.", "Reward Points Payment", ToastNotificationType.Error);
                    rewardPointsPaymentAllowed = false;
                    return;
                }

                rewardPointsAmountPaidWithOnePoint = def.amountPaidWithOnePoint;

                // The loader is a window, so it must be opened on the UI thread. Assigning it
                // inside the invoked delegate makes it visible to this worker thread after Invoke
                // returns.
                Application.Current.Dispatcher.Invoke(() => { loader = UILoader.OpenLoader(this, "Fetching Reward Points Balance ..."); });

                RewardPointsBalanceResponse balance_response = RequestController.FetchRewardPointsBalance(client.code);
                rewardPointsActiveBalance = balance_response.active;
                rewardPointsInactiveBalance = balance_response.inactive;

                SystemPreference min_balance_pref = SystemPreferences.LoadRecordByDescription("minimumRewardPointsBalanceForPayment");
                long min_balance = 0;
                if ((min_balance_pref.id > 0) && !string.IsNullOrEmpty(min_balance_pref.preferenceValue))
                {
                    // If parsing fails, TryParse sets min_balance to 0, so any non-negative
                    // balance qualifies.
                    long.TryParse(min_balance_pref.preferenceValue, out min_balance);
                }

                if (rewardPointsActiveBalance < min_balance)
                {
                    Message.Notify($"Insufficient active reward points balance. Minimum required: {min_balance}. Current active balance: {rewardPointsActiveBalance}", "Reward Points Payment", ToastNotificationType.Warning);
                    rewardPointsPaymentAllowed = false;
                }

                // Points needed are rounded up so the points cover the whole total. For example,
                // 10.25 at 0.50 per point gives 20.5, which becomes 21. A per-point value of 0 or
                // less yields 0.
                rewardPointsRequired = rewardPointsAmountPaidWithOnePoint > 0 ? (long)Math.Ceiling(sales_payment_general_total / rewardPointsAmountPaidWithOnePoint) : 0;
                // Recomputed from the same comparison, so the flag ends true whenever the active
                // balance meets the minimum, even though the warning above was shown when it did
                // not.
                rewardPointsPaymentAllowed = rewardPointsActiveBalance >= min_balance;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    reward_pts_active_value_lbl.Content = rewardPointsActiveBalance.ToString();
                    reward_pts_inactive_value_lbl.Content = rewardPointsInactiveBalance.ToString();
                    // Shows the currency value of one point. For example, a nativeDescription of
                    // "$" and 0.50 per point gives "$0.50".
                    reward_pts_conversion_value_lbl.Content = Session.primary_currency.nativeDescription + rewardPointsAmountPaidWithOnePoint.ToString("N2");
                    reward_pts_required_value_lbl.Content = rewardPointsRequired.ToString();
                    
                    reward_pts_active_value_lbl.UpdateLayout();
                    reward_pts_inactive_value_lbl.UpdateLayout();
                });

                if (loader != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        UILoader.CloseLoader(this, loader);
                    });
                }
            }
            catch (Exception ex)
            {
                // The loader may already be open when an exception occurs, so it is closed here as
                // well, before logging and showing the error.
                if (loader != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        UILoader.CloseLoader(this, loader);
                    });
                }

                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
                rewardPointsPaymentAllowed = false;
            }
        }

        /// <summary>
        /// Swaps the visible payment panel to reward points by hiding every panel first, then
        /// showing the points entry, change area and save buttons. The plain Save button stays
        /// collapsed on snack restaurant installations.
        /// </summary>
        public void ShowRewardPointsPaymentOptions()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    HideAllPaymentOptions();

                    received_reward_points_sp.Visibility = Visibility.Visible;
                    to_return_sp.Visibility = Visibility.Visible;

                    EnabledSaveAndSaveAndPrintButtons(true);
                    save_btn.Visibility = Session.isSnackRestaurantInstallation ? Visibility.Collapsed : Visibility.Visible;
                    save_and_print_btn.Visibility = Visibility.Visible;
                    buttons_sp.Visibility = Visibility.Visible;

                    // The other-methods buttons are collapsed while the points panel is open.
                    others_buttons_sp.Visibility = Visibility.Collapsed;
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
