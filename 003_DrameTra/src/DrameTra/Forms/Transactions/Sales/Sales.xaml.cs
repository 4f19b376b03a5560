/*
 * Builds the sales and return register window: the constructor reads system preferences and stock
 * parameters into flags, sets up dual pricing, permissions and the line collections bound to the
 * grid, then shows warnings about the shift and the cash on hand. Dual pricing is set once in
 * InitializeDualPricing; ToggleDualPricingTotals lays out the totals from it, and
 * CalculateCreditCardTotal reads it, together with the return mode flag that SetIsReturnMode sets,
 * to add a card surcharge. Each method catches its own exceptions, logs them and shows an error
 * box, so a failure never leaves the method.
 */
using FontAwesome.WPF;
using MP7000;
using Newtonsoft.Json;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using POSSPRO_Verifone;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Markup;
using System.Security.Policy;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using WindowsInput;
using System.Threading.Tasks;

namespace DrameTra.Forms.Transactions.Sales
{
    public partial class Sales : Window
    {
        public long SalesMainLineNbr = 0;

        Item lotteryItem = new Item();
        List<Item> gasolineItems = null;
        /// <summary>
        /// Field initializers run before the constructor body, so the session's stock parameters
        /// must already be loaded when the window is created; an unset id becomes 0, and the value
        /// goes through Convert.ToInt32 before being stored as a long.
        /// </summary>
        long nonScannableItemTaxable = !Session.stock_parameters.nonscannable_vat_item_id.HasValue ? 0 : Convert.ToInt32(Session.stock_parameters.nonscannable_vat_item_id);
        long nonScannableItemNonTaxable = !Session.stock_parameters.nonscannable_item_id.HasValue ? 0 : Convert.ToInt32(Session.stock_parameters.nonscannable_item_id);
        long correctionItem = 0;
        long storeCreditReceiptItem = 0;

        public MP7000.MP7000ScannerScale mp7000ScannerScale;
        /// <summary>
        /// Static, so the value is shared by every Sales window, not kept per instance.
        /// </summary>
        static UIElement lastFocusedInputElement;

        bool ClientSelectionBarcodeOnly = true;
        bool AllowClientChangeAfterItemsAreFilled = false;

        bool manager_can_select_client_without_barcode = false;

        bool PinnedItemsExpanded = false;

        bool PinnedItemsAllowed = false;

        bool windowLoaded = false;

        bool PinnedItemsMarkedToBeRemoved = false;
        bool PinnedItemsMarkedToBeEdited = false;

        bool PinnedItemsCategoriesMarkedToBeRemoved = false;

        bool PinnedItemsMarkedToBeReordered = false;

        private PinnedItem pinnedItemToOrder = new PinnedItem();

        private PinnedItem pinnedItemOrderToPosition = new PinnedItem();
        private DispatcherTimer idleTimer = new DispatcherTimer();
        private DateTime lastActivityTime = DateTime.Now;
        /// <summary>
        /// Default idle timeout in minutes; the constructor replaces it only when the
        /// SyncIdleTimeout preference parses as an integer.
        /// </summary>
        private int syncIdleTimeoutMinutes = 30;

        #region Keypad

        private Grid kpd = null;
        /// <summary>
        /// The keypad fields start empty or null; the popup, its grid and the target line are
        /// assigned later, so code using them must allow for null.
        /// </summary>
        private string filledQtyText = "";
        private string filledDiscountText = "";
        private Popup popKpd = null;
        private SalesLine popupSalesLine = null;

        #endregion Keypad

        public Sales()
        {
            try
            {
                // Automatic connection closing is turned off before any of the record loads in
                // this constructor run.
                DBConnect.SetAutoCloseConnection(false);

                InitializeComponent();

                // Every preference the window reads is loaded in this one call, keyed by
                // description; a description with no stored record is simply absent from the
                // dictionary, which is why each lookup below checks ContainsKey first.
                preferences = SystemPreferences.LoadRecordsByDescription(new List<string> { "ClientSelectionAllowedOnlyWithBarcodeScannerOnLoyaltyCard", "PinnedItemsExpanded", "PinnedItemsAllowed", "SyncPaused", "LogSalesPayments", "CorrectionItemSku", "StoreCreditReceiptItemSku", "NotifyUsersForSafeDropAfterSalesOf", "ItemSearchInSalesFormAllowed", "GiftCardSalesVisible", "LotterySalesVisible", "ScratchTicketPayoutVisible", "LotteryPayoutVisible", "NegativeSalesAllowed", "OpenDrawerPassword", "ScaleModel", "DeliScaleActive", "DeliScaleItemUpcDigits", "DeliScaleSkipDigitsAfterItemUpc", "DeliScaleAmountDigits", "DeliScaleAmountAccuracyLastDigits", "DeliScaleSkipLastAmountAccuracyDigits", "AllowClientChangeAfterItemsAreFilled", "SyncIdleTimeout" });


                // Each yes/no flag is true only when its key exists and the value is exactly the
                // lowercase "yes"; a missing key, "Yes" or any other text gives false.
                AllowClientChangeAfterItemsAreFilled = preferences.ContainsKey("AllowClientChangeAfterItemsAreFilled") && preferences["AllowClientChangeAfterItemsAreFilled"].preferenceValue == "yes";

                ClientSelectionBarcodeOnly = preferences.ContainsKey("ClientSelectionAllowedOnlyWithBarcodeScannerOnLoyaltyCard") && preferences["ClientSelectionAllowedOnlyWithBarcodeScannerOnLoyaltyCard"].preferenceValue == "yes";

                PinnedItemsExpanded = preferences.ContainsKey("PinnedItemsExpanded") && preferences["PinnedItemsExpanded"].preferenceValue == "yes";

                PinnedItemsAllowed = preferences.ContainsKey("PinnedItemsAllowed") && preferences["PinnedItemsAllowed"].preferenceValue == "yes";

                syncPaused = preferences.ContainsKey("SyncPaused") && preferences["SyncPaused"].preferenceValue == "yes";

                logSalesPayments = preferences.ContainsKey("LogSalesPayments") && preferences["LogSalesPayments"].preferenceValue == "yes";

                // A missing or empty SKU leaves the item id at 0; a set SKU is looked up and its
                // id taken, so the lookup must return a record for this to succeed.
                correctionItem = ((preferences.ContainsKey("CorrectionItemSku") && !String.IsNullOrEmpty(preferences["CorrectionItemSku"].preferenceValue)) ? POSSPRO_Models.Items.LoadRecordBySKU(preferences["CorrectionItemSku"].preferenceValue).id : 0);

                storeCreditReceiptItem = ((preferences.ContainsKey("StoreCreditReceiptItemSku") && !String.IsNullOrEmpty(preferences["StoreCreditReceiptItemSku"].preferenceValue)) ? POSSPRO_Models.Items.LoadRecordBySKU(preferences["StoreCreditReceiptItemSku"].preferenceValue).id : 0);

                // A non-numeric value such as "abc" fails TryParse and keeps the 30 minute
                // default.
                if (preferences.ContainsKey("SyncIdleTimeout") && int.TryParse(preferences["SyncIdleTimeout"].preferenceValue, out int timeout))
                {
                    syncIdleTimeoutMinutes = timeout;
                }

                // The timer is switched on and the activity clock reset to the time the window is
                // built, so idle time is counted from creation.
                idleTimer.IsEnabled = true;
                lastActivityTime = DateTime.Now;

                HideLegalAge();
                notice_panel.Visibility = Visibility.Collapsed;

                FillDefaultValues();

                // InitializeDualPricing must run before ToggleDualPricingTotals, because the
                // latter reads the flags and the extra height it sets.
                InitializeDualPricing();

                ToggleDualPricingTotals();

                // After Change User its permissions are kept; NewSales reloads the logged-in user's.
                if (Session.GetSessionVariable("userChanged") != "true") SetPermissions(null);

                // Permissions are set above before they are applied here; when the user was
                // changed the existing permission list is applied unchanged.
                ApplyPermissions();

                // Collections are created before the grid is bound; the grid observes this exact
                // saleslines instance, so later changes must modify it in place for the grid to
                // update.
                saleslines = new ObservableCollection<SalesLine>();
                saleslines_ebt = new ObservableCollection<SalesLine>();
                saleslines_non_ebt = new ObservableCollection<SalesLine>();
                salesLinesBeforeMixAndMatch = new ObservableCollection<SalesLine>();

                nonScannableItemLines = new List<NonScannableItemLine>();
                listSalesDetailExtra = new List<SalesDetailExtra>();
                sales_notes = String.Empty;

                SalesDataGrid.ItemsSource = saleslines;

                upc_txt.Focus();

                // Warnings run after the preferences are loaded, because the safe drop check reads
                // the NotifyUsersForSafeDropAfterSalesOf preference.
                CheckPaymentSettingsRecords();
                GetExtraInformation();
                EnableDisableFormButtons();
                ShowWarnings();

                pinned_items_scroll_view.Height = 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Active only when a mode is on and its rate is positive; for example mode "per" with a
        /// stored number of 0 counts as inactive.
        /// </summary>
        private bool IsDualPricingActive()
        {
            return dualPricingEnabled && (dualPricingPercentage > 0 || dualPricingAmount > 0);
        }

        private void InitializeDualPricing()
        {
            try
            {
                // Only the modes "per" (percentage) and "amt" (fixed amount) enable dual pricing;
                // the stored number goes to exactly one of the two fields and a null number
                // becomes 0.
                dualPricingEnabled = Session.stock_parameters.dualPricingMode == "per" || Session.stock_parameters.dualPricingMode == "amt";
                dualPricingPercentage = Session.stock_parameters.dualPricingMode == "per" ? Session.stock_parameters.dualPricingNmbr.GetValueOrDefault() : 0;
                dualPricingAmount = Session.stock_parameters.dualPricingMode == "amt" ? Session.stock_parameters.dualPricingNmbr.GetValueOrDefault() : 0;

                Dictionary<string, long> basicMethodsOfPayment = POSPaySettings.LoadBasicMethodsOfPayment();

                // A missing "Processing Fees" payment method leaves the account id at 0, which the
                // check below reports.
                dualPricingProcessingFeesAccountId = basicMethodsOfPayment.ContainsKey("Processing Fees") ? basicMethodsOfPayment["Processing Fees"] : 0;

                // 48 extra pixels are reserved for the card total row only when dual pricing is
                // active.
                dualPricingExtraHeight = IsDualPricingActive() ? 48 : 0;

                // The missing account is reported as a toast notification only; dual pricing stays
                // active.
                if (IsDualPricingActive() && dualPricingProcessingFeesAccountId <= 0)
                    Message.Notify("Processing Fees Account Not Defined. Payment Cannot Process Fees.", "Dual Pricing Error", ToastNotificationType.Error);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ToggleDualPricingTotals()
        {
            try
            {
                credit_card_total_grid.Visibility = IsDualPricingActive() ? Visibility.Visible : Visibility.Collapsed;
                
                general_total_lbl.Text = IsDualPricingActive() ? "Cash Total" : "General Total";

                // Three 40-pixel rows plus 12 of padding give 132; with dual pricing active this
                // grows to 180.
                totals_grid.Height = IsDualPricingActive() ? 40 * 3 + 12 + dualPricingExtraHeight : 40 * 3 + 12;

                // The grid gets the container height minus the notice panel, 75 fixed pixels and
                // the dual pricing row; before the window is laid out ActualHeight is 0, so the
                // result is negative and the height is clamped to 0.
                double ss = datagrid_container.ActualHeight - notice_panel.ActualHeight - 10 - 60 - 5 - dualPricingExtraHeight;
                SalesDataGrid.Height = ss >= 0 ? ss : 0;

                if (customerDisplay != null)
                    customerDisplay.ToggleDualPricingTotals(IsDualPricingActive());
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Returns cashTotal unchanged when dual pricing is inactive, in return mode, or when an
        /// exception occurs before the surcharge is applied.
        /// </summary>
        private double CalculateCreditCardTotal(double cashTotal)
        {
            var creditCardTotal = cashTotal;

            try
            {
                if (IsDualPricingActive() && !isReturnMode)
                {
                    // A fixed amount is rounded to cents and added; InitializeDualPricing sets
                    // only one of amount or percentage, so just one of these branches adds a
                    // surcharge.
                    if (dualPricingAmount > 0)
                        creditCardTotal = cashTotal + Math.Round(dualPricingAmount, 2);

                    // Example: a cash total of 20.00 at 3.5 percent adds Math.Round(0.70, 2),
                    // giving 20.70.
                    if (dualPricingPercentage > 0)
                        creditCardTotal = cashTotal + Math.Round(cashTotal * dualPricingPercentage / 100, 2);

                    // Math.Round defaults to banker's rounding, and a value such as x.xx5 may be
                    // stored slightly below the midpoint; adding 0.00001 moves such values up
                    // before rounding to cents, so 20.70 stays 20.70.
                    creditCardTotal = Math.Round(0.00001 + creditCardTotal, 2);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

            return creditCardTotal;
        }
        /// <summary>
        /// async void, so callers cannot await it; the try block catches any exception thrown after
        /// the awaits as well.
        /// </summary>
        public async void SetIsReturnMode(bool enabled)
        {
            try
            {
                isReturnMode = enabled;

                // The nine left and eleven right buttons in these lists are disabled in return
                // mode and enabled again when it is turned off.
                var leftNavigationButtons = new List<System.Windows.Controls.Button>() { search_customers_btn, open_drawer_btn, discount_btn, sales_place_on_hold_btn, restore_sales_btn, scan_item_btn, payment_correction_btn, store_credit_receipt_btn, order_btn };
                var rightNavigationButtons = new List<System.Windows.Controls.Button>() { search_items_btn, gift_card_sales_btn, gasoline_sales_btn, lottery_sales_btn, lottery_payout_btn, scratch_ticket_payout_btn, nonscannable_item_btn, change_user_btn, ebt_balance_btn, misc_sales_btn, pinned_items_btn };

                if (enabled)
                {
                    header_lbl.Content = "Return";
                    header_lbl.FontSize = 23;
                    header_lbl_sp.Background = (SolidColorBrush)(new BrushConverter().ConvertFromString("#FFCB2525"));

                    // The animation is marshalled back to the UI thread through the dispatcher and
                    // awaited, so the pinned items are collapsed before the flag is cleared.
                    await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimatePinnedItems(false)));
                    // Pinned items are collapsed only when entering return mode; leaving it does
                    // not expand them again.
                    PinnedItemsExpanded = false;

                    return_reset_btn.Visibility = Visibility.Visible;
                }
                else
                {
                    header_lbl.Content = "Sales";
                    header_lbl.FontSize = 25;
                    header_lbl_sp.Background = (SolidColorBrush)(new BrushConverter().ConvertFromString("#FF8D6C9F"));

                    return_reset_btn.Visibility = Visibility.Collapsed;
                }

                // Open sliders are closed on both transitions, before the buttons change state.
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));

                foreach (System.Windows.Controls.Button button in leftNavigationButtons)
                    button.IsEnabled = !enabled;

                foreach (System.Windows.Controls.Button button in rightNavigationButtons)
                    button.IsEnabled = !enabled;

                // The scan box, tips and discount fields and other_btn follow the same rule as the
                // navigation buttons.
                upc_txt.IsEnabled = other_btn.IsEnabled = tips1_txt.IsEnabled = discount_txt.IsEnabled = !enabled;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void SetPermissions(List<UserPermission> permissionsList)
        {
            try
            {
                // A null list means the permissions for the listed actions are loaded from the
                // database; any other list, including an empty one, is used as given.
                if (permissionsList == null)
                    permissions = UserPermissions.LoadRecordsByUserIdandAction("sales, pos_manager, order, sales_payment, reprint_sales", 0);
                else
                    permissions = permissionsList;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void SetOrderId(long order_id)
        {
            try
            {
                posted_order_id = order_id;
                // The customer display, if present, is given the current lines before totals are
                // recalculated for the order.
                customerDisplay?.SetSalesLines(saleslines);
                CalculateTotals(loadingSalesFromExistingTransticket: false);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        private void showLegalAge()
        {
            try
            {
                legal_age_lbl.Visibility = legal_age_txt.Visibility = Visibility.Visible;
                // The field is shown but disabled, so the cashier can read it and cannot edit it.
                legal_age_txt.IsEnabled = false;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void HideLegalAge()
        {
            try
            {
                // Hidden rather than Collapsed keeps the space of the label and field in the
                // layout, so the surrounding controls do not move when it is shown.
                legal_age_lbl.Visibility = legal_age_txt.Visibility = Visibility.Hidden;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        public void SetSalesNotes(string salesNotes)
        {
            try
            {
                sales_notes = salesNotes;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void ShowWarnings()
        {
            try
            {
                // The notice area is cleared first; each check that fails then calls SetWarning
                // and increments the counter.
                HideWarning();
                string warningTxt = "";
                long warnings = 0;

                // Check Open shift opened on different date than Current Date
                if (Session.current_shift.id != 0)
                {
                    // Dates are compared as formatted strings, so only the calendar day matters
                    // and the time of day is ignored.
                    if (ToDBDateTime.FormatDateAsString(DateTime.Now) != ToDBDateTime.FormatStringDashSeperatedAsDateString(Session.current_shift.openedOnDate))
                    {
                        warningTxt = "Caution!!! Current shift has date " + UIDateTime.FormatStringDashSeperatedAsDateString(Session.current_shift.openedOnDate, "yyyy-MM-dd") + " which is Different than Current Date";
                        SetWarning(warningTxt);
                        warnings++;
                    }
                }
                // Check Open Day opened on different date than Current Date
                if (Session.current_shift.id != 0)
                {
                    if (ToDBDateTime.FormatDateAsString(DateTime.Now) != ToDBDateTime.FormatStringDashSeperatedAsDateString(Session.current_shift.dayOpenedOnDate))
                    {
                        warningTxt = "Caution!!! Current shift belongs to day with date " + UIDateTime.FormatStringDashSeperatedAsDateString(Session.current_shift.dayOpenedOnDate, "yyyy-MM-dd") + " which is Different than Current Date";
                        SetWarning(warningTxt);
                        warnings++;
                    }
                }

                // Check UnClosed Day opened on different date than Current Date
                PosShift posShift = PosShifts.LoadMinUnclosedDayForCurrentPOSandRegister(Session.company.id, Session.settings.pos_id, Session.settings.register_number);
                if (posShift.id != 0)
                {
                    if (ToDBDateTime.FormatDateAsString(DateTime.Now) != ToDBDateTime.FormatStringDashSeperatedAsDateString(posShift.openedOnDate))
                    {
                        warningTxt = "Caution!!! A shift with date " + UIDateTime.FormatStringDashSeperatedAsDateString(posShift.openedOnDate, "yyyy-MM-dd") + " exists without a day closing!";
                        SetWarning(warningTxt);
                        warnings++;
                    }
                }

                // Check Shift opened by different user
                if (Session.current_shift.id != 0)
                {
                    if (Session.current_shift.user_o_id != Session.user_profile.user_id)
                    {
                        // The profile of the user who opened the shift is loaded only to show that
                        // user's name.
                        UserProfile user = UserProfiles.LoadRecordByUserId(Session.current_shift.user_o_id);
                        warningTxt = "Current shift was Open by " + user.firstName + " " + user.lastName;
                        SetWarning(warningTxt);
                        warnings++;
                    }
                }

                // Cash, returned and check payments of the current shift are summed, then the
                // register's cash outs are subtracted; for example 400 + 0 + 100 − 150 gives 350.
                double currentTotal = POSSPRO_Models.SalesPayments.GetTotalByTypeForShift(Session.current_shift.id, "Cash", Session.company.id) +
                                       POSSPRO_Models.SalesPayments.GetTotalByTypeForShift(Session.current_shift.id, "Returned", Session.company.id) +
                                       POSSPRO_Models.SalesPayments.GetTotalByTypeForShift(Session.current_shift.id, "Check", Session.company.id);
                double cashoutsTotal = CashOutHeaders.GetTotalCashoutsForShift(Session.current_shift.id, Session.company.id, Session.settings.register_number);

                double total = currentTotal - cashoutsTotal;

                double notifyUsersForSafeDropAfterSalesOf = preferences.ContainsKey("NotifyUsersForSafeDropAfterSalesOf") ? Convert.ToDouble(preferences["NotifyUsersForSafeDropAfterSalesOf"].preferenceValue) : 0;

                // The comparison is inclusive, so a net total equal to the threshold already asks
                // for a safe drop.
                if (total >= notifyUsersForSafeDropAfterSalesOf)
                {
                    warningTxt = "Safe Drop is Required! Net Total Received is Greater than " + notifyUsersForSafeDropAfterSalesOf.ToString() +" "+ Session.primary_currency.nativeDescription;
                    SetWarning(warningTxt);
                    warnings++;
                }

                // The notice area is hidden again only when no check added a warning.
                if (warnings == 0) HideWarning();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    
        private void HideWarning()
        {
            try
            {
                notice_lbl.Visibility = Visibility.Collapsed;
                notice_icon.Visibility = Visibility.Collapsed;
                notice_panel.Visibility = Visibility.Collapsed;
                // The text is cleared as well as hidden, so the next SetWarning starts from an
                // empty notice.
                notice_lbl.Text = "";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #region Preferences

        /// <summary>
        /// Starts as an empty dictionary, so lookups made before the constructor loads the
        /// preferences find nothing instead of failing on null.
        /// </summary>
        Dictionary<string, POSSPRO_Models.SystemPreference> preferences = new Dictionary<string, POSSPRO_Models.SystemPreference>();

        #endregion Preferences
    }
}
