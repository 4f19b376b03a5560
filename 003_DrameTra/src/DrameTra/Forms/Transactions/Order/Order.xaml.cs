/*
 * Runs the code-behind of a point-of-sale order window: the constructor fills header defaults,
 * loads the user's permissions for "order" and "pos_manager", binds an observable collection of
 * order lines to the grid, and reads system preferences and stock parameters into fields. The
 * permissions then decide which action buttons are enabled, and preferences decide which are
 * shown. CalculateTotals turns the lines and the discount and tip boxes into line totals, prorated
 * tax and a general total, and mirrors them to the customer display when one is attached. Client
 * selection sets the client id, name and active loyalty card together. Every method catches its
 * own exceptions, logs them and shows an error dialog instead of rethrowing.
 */
using ZALTEVIK;
using SolleRia;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DrameTra.Forms.Transactions.Order
{
    /// <summary>
    /// Interaction logic for Order.xaml
    /// </summary>
    public partial class Order : Window
    {
        #region "Class variables"

        public long OrderMainLineNbr = 0;

        /// <summary>
        /// Starts as an empty item and is replaced by the record that GetExtraInformation loads
        /// from the lottery item id in the stock parameters.
        /// </summary>
        private POSSPRO_Models.Item lotteryItem = new POSSPRO_Models.Item();
        /// <summary>
        /// Stays null until GetExtraInformation loads the company's gasoline items, and stays null
        /// if that load throws.
        /// </summary>
        private List<POSSPRO_Models.Item> gasolineItems = null;

        /// <summary>
        /// A null id in the stock parameters maps to 0. Field initializers run before the
        /// constructor body, so a failure here is not caught by the constructor's try block.
        /// </summary>
        private long nonScannableItemTaxable = LorroNia.Session.stock_parameters.nonscannable_vat_item_id == null ? 0 : Convert.ToInt32(LorroNia.Session.stock_parameters.nonscannable_vat_item_id);
        private long nonScannableItemNonTaxable = LorroNia.Session.stock_parameters.nonscannable_item_id == null ? 0 : Convert.ToInt32(LorroNia.Session.stock_parameters.nonscannable_item_id);

        /// <summary>
        /// The default of true only holds until the constructor reads the preference, or if the
        /// constructor throws before reaching that step.
        /// </summary>
        private bool ClientSelectionBarcodeOnly = true;
        private bool AllowClientChangeAfterItemsAreFilled = false;
        /// <summary>
        /// Set by ApplyPermissions from the "pos_manager" permission set rather than the "order"
        /// set.
        /// </summary>
        private bool manager_can_select_client_without_barcode = false;
        private bool PinnedItemsExpanded = false;
        private bool PinnedItemsAllowed = false;
        private bool windowLoaded = false;
        private bool PinnedItemsMarkedToBeRemoved = false;
        private bool PinnedItemsCategoriesMarkedToBeRemoved = false;
        private bool PinnedItemsMarkedToBeReordered = false;
        private bool OpenFromSales = false;

        POSSPRO_Models.PinnedItem pinnedItemToOrder = new POSSPRO_Models.PinnedItem();
        POSSPRO_Models.PinnedItem pinnedItemOrderToPosition = new POSSPRO_Models.PinnedItem();

        #endregion "Class variables"

        #region "Class constructor"
        public Order()
        {
            try
            {
                // InitializeComponent must run first, because every later step reads or writes the
                // window's named controls.
                InitializeComponent();
                HideLegalAge();
                FillDefaultValues();
                // Permissions must be loaded before ApplyPermissions and EnableDisableFormButtons,
                // because both of them look up entries in this list.
                permissions = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction("order, pos_manager", 0);
                ApplyPermissions();

                // Creating the collection and binding it to the grid means later adds and removes
                // appear in the grid without rebinding.
                orderlines = new ObservableCollection<POSSPRO_Models.OrderLine>();
                nonScannableItemLines = new List<POSSPRO_Models.NonScannableItemLine>();
                OrderDataGrid.ItemsSource = orderlines;
                upc_txt.Focus();
                // All these steps share one try block, so an exception at any step skips the rest.
                // The preference flags then keep their field defaults, and
                // ClientSelectionBarcodeOnly, for example, stays true.
                CheckPaymentSettingsRecords();
                GetExtraInformation();
                // Runs after ApplyPermissions and can only hide buttons or disable them further. A
                // preference set to anything other than "yes" collapses its button even when the
                // user holds the permission.
                EnableDisableFormButtons();
                // Each preference counts as on only when its stored value is exactly "yes". Any
                // other value, including "Yes", counts as off.
                ClientSelectionBarcodeOnly = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("ClientSelectionAllowedOnlyWithBarcodeScannerOnLoyaltyCard").preferenceValue == "yes" ? true : false;
                AllowClientChangeAfterItemsAreFilled = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("AllowClientChangeAfterItemsAreFilled").preferenceValue == "yes" ? true : false;
                // Clears this session flash variable each time the window is built, so a value
                // left by an earlier window is not carried into this one.
                LorroNia.Session.SetFlashVariable("ReprintOrderOpenedFromMenu", string.Empty);
                PinnedItemsExpanded = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("PinnedItemsExpanded").preferenceValue == "yes" ? true : false;
                PinnedItemsAllowed = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("PinnedItemsAllowed").preferenceValue == "yes" ? true : false;
                OpenFromSales = (LorroNia.Session.GetFlashVariable("OrderOpenFromSales") == "yes") ? true : false;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #endregion "Class constructor"

        #region "Public Methods"

        #region "Manipulating extra information"
        private void showLegalAge()
        {
            try
            {
                // The age field is shown but disabled, so the cashier can read the value but not
                // edit it.
                legal_age_lbl.Visibility = Visibility.Visible;
                legal_age_txt.Visibility = Visibility.Visible;
                legal_age_txt.IsEnabled = false;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void setOrderNumberAndDate(POSSPRO_Models.OrderHeader header)
        {
            try
            {
                // The number and date come from the given header instead of the defaults set by
                // FillDefaultValues. The chained assignments below keep the backing fields and the
                // text boxes equal.
                order_number = header.mvtNumber;
                order_number_txt.Text = order_number.ToString();
                date_txt.Text = order_date = LorroNia.UIDateTime.FormatStringDashSeperatedAsDateString(header.movementDate, "yyyy-MM-dd");
                // The stored creation stamp is parsed as "yyyy-MM-dd HH:mm:ss" and re-rendered in
                // the UI time format.
                time_txt.Text = order_time = LorroNia.DateTimeHelper.ConvertStringDateTimeToString(header.created, "yyyy-MM-dd HH:mm:ss", LorroNia.UIDateTime.TimeFormat);
                notes_txt.Text = header.user_notes;
                // The customer display is updated only when one is attached, so the header it
                // shows matches this window.
                if (customerDisplay != null)
                {
                    customerDisplay.setOrderNumberAndDate(header);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void HideLegalAge()
        {
            try
            {
                // Hidden keeps the space these controls take in the layout, where Collapsed would
                // release it. showLegalAge can make them visible again in the same place.
                legal_age_lbl.Visibility = Visibility.Hidden;
                legal_age_txt.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void SetOrderNotes(string orderNotes)
        {
            try
            {
                // Only the backing field changes here; notes_txt is not updated by this method.
                order_notes = orderNotes;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void RemoveEmptyDatagridOrderLine()
        {
            try
            {
                // A DataGrid's Items is an ItemCollection, which implements
                // IEditableCollectionView. Setting the placeholder position to None removes the
                // blank new-item row that the grid shows for user entry.
                IEditableCollectionView editableView = OrderDataGrid.Items;
                if (editableView != null)
                {
                    editableView.NewItemPlaceholderPosition = NewItemPlaceholderPosition.None;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #endregion "Manipulating extra information"

        #endregion

        #region "Private Methods"

        #region "Manipulating extra information"

        private void EnableDisableFormButtons()
        {
            try
            {
                // Each optional button follows the same two steps: show it only if its switch is
                // on, then disable it if the permission is missing. Nothing here re-enables a
                // button, so the result combines with what ApplyPermissions set earlier.
                if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("ItemSearchInSalesFormAllowed").preferenceValue == "yes")
                {
                    search_items_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "search_for_items");
                    if (!hasPermission) { search_items_btn.IsEnabled = false; }
                }
                else { search_items_btn.Visibility = Visibility.Collapsed; }

                if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("GiftCardSalesVisible").preferenceValue == "yes")
                {
                    gift_card_order_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "gift_card_sales");
                    if (!hasPermission) { gift_card_order_btn.IsEnabled = false; }
                }
                else { gift_card_order_btn.Visibility = Visibility.Collapsed; }

                // Fuel sales are switched by the stock parameter being exactly "1" rather than by
                // a system preference.
                if (LorroNia.Session.stock_parameters.enableFuelSales == "1")
                {
                    gasoline_order_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "gasoline_items_sales");
                    if (!hasPermission) { gasoline_order_btn.IsEnabled = false; }
                }
                else { gasoline_order_btn.Visibility = Visibility.Collapsed; }

                if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("LotterySalesVisible").preferenceValue == "yes")
                {
                    lottery_order_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "lottery_sales");
                    if (!hasPermission) { lottery_order_btn.IsEnabled = false; }
                }
                else { lottery_order_btn.Visibility = Visibility.Collapsed; }

                if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("LotteryPayoutVisible").preferenceValue == "yes")
                {
                    lottery_payout_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "lottery_payout");
                    if (!hasPermission) { lottery_payout_btn.IsEnabled = false; }
                }
                else { lottery_payout_btn.Visibility = Visibility.Collapsed; }

                if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("ScratchTicketPayoutVisible").preferenceValue == "yes")
                {
                    scratch_ticket_payout_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "scratch_tickets_payout");
                    if (!hasPermission) { scratch_ticket_payout_btn.IsEnabled = false; }
                }
                else { scratch_ticket_payout_btn.Visibility = Visibility.Collapsed; }

                // The pinned-items button depends only on the preference and is not checked
                // against any permission.
                if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("PinnedItemsAllowed").preferenceValue == "yes")
                {
                    pinned_items_btn.Visibility = Visibility.Visible;
                }
                else { pinned_items_btn.Visibility = Visibility.Collapsed; }

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void GetExtraInformation()
        {
            try
            {
                // If this conversion throws, the two loads below are skipped, leaving lotteryItem
                // as an empty item and gasolineItems as null.
                giftCardOrderAccNum = Convert.ToInt64(LorroNia.Session.stock_parameters.prepaidSalesAccForGiftCard);
                // A null lottery item id becomes 0, and record 0 is then requested from the items
                // store.
                long lotteryItemID = LorroNia.Session.stock_parameters.lotteryItem_id == null ? 0 : Convert.ToInt32(LorroNia.Session.stock_parameters.lotteryItem_id);
                lotteryItem = POSSPRO_Models.Items.LoadRecordByID(lotteryItemID);
                gasolineItems = POSSPRO_Models.GasolineItems.LoadAllGasolineItems(LorroNia.Session.company.id);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void CheckPaymentSettingsRecords()
        {
            try
            {
                // A 0 in the returned map stands for an account that has not been set. A missing
                // "Tips 1" key makes the Dictionary indexer throw KeyNotFoundException, which the
                // catch below shows as an error dialog.
                Dictionary<string, Int64> dictionary = POSSPRO_Models.POSPaySettings.LoadBasicMethodsOfPayment();
                if (dictionary["Tips 1"] == 0)
                {
                    // Disabling the tips box stops tips from being entered. CalculateTotals then
                    // reads its "0.00" default as no tip.
                    EVBEVEL.UITextBoxHelper.DisableTextBox(tips1_txt, false);
                    POSSPRO_Notifications.Message.Notify("Tips 1 Account Not Set", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ApplyPermissions()
        {
            try
            {
                // Each button below is enabled exactly when its matching "order" permission is
                // found, so calling this again fully resets the enabled state from the permissions
                // list.
                bool discardPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "discard");
                bool searchForCustomersPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "search_for_customers");
                bool searchForItemsPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "search_for_items");
                bool giftCardsPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "gift_card_sales");
                bool gasolineItemsPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "gasoline_items_sales");
                bool lotterySalesPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "lottery_sales");
                bool lotteryPayoutPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "lottery_payout");
                bool scratchTicketsPayoutPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "scratch_tickets_payout");
                // Stored in a field rather than applied to a control, so that client-selection
                // code can consult it.
                manager_can_select_client_without_barcode = SolleRia.permissions.SearchForPermission(permissions, "pos_manager", "select_client_without_scanning_loyalty_card");
                if (!searchForItemsPermission) { search_items_btn.IsEnabled = false; }
                else { search_items_btn.IsEnabled = true; }

                if (!searchForCustomersPermission) { search_customers_btn.IsEnabled = false; }
                else { search_customers_btn.IsEnabled = true; }

                if (!discardPermission) { discard_btn.IsEnabled = false; }
                else { discard_btn.IsEnabled = true; }

                if (!giftCardsPermission) { gift_card_order_btn.IsEnabled = false; }
                else { gift_card_order_btn.IsEnabled = true; }

                if (!gasolineItemsPermission) { gasoline_order_btn.IsEnabled = false; }
                else { gasoline_order_btn.IsEnabled = true; }

                if (!lotterySalesPermission) { lottery_order_btn.IsEnabled = false; }
                else { lottery_order_btn.IsEnabled = true; }

                if (!lotteryPayoutPermission) { lottery_payout_btn.IsEnabled = false; }
                else { lottery_payout_btn.IsEnabled = true; }

                if (!scratchTicketsPayoutPermission) { scratch_ticket_payout_btn.IsEnabled = false; }
                else { scratch_ticket_payout_btn.IsEnabled = true; }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void SelectClient(long client_id, string client_name = "")
        {
            try
            {
                // Setting the id here is what makes ClientIsValid pass, because it only checks for
                // a non-zero id.
                order_client_id = client_id;

                // With no name supplied, the client record is loaded to get the name. A supplied
                // name is trusted as is and saves the lookup.
                if (String.IsNullOrEmpty(client_name))
                {
                    POSSPRO_Models.Client client = POSSPRO_Models.Clients.LoadRecordByID(order_client_id);
                    order_client_name = client.name;
                    customer_txt.Text = client.name;
                }
                else
                {
                    order_client_name = client_name;
                    customer_txt.Text = client_name;
                }

                // The loyalty card is always looked up again for the new client, so a card from
                // the previous client is not kept.
                orderLoyaltyCard = POSSPRO_Models.LoyaltyCardAllocations.LoadActiveLoyaltyCardAllocationByClient(client_id);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void FillDefaultValues()
        {
            try
            {
                order_date = LorroNia.UIDateTime.FormatDateAsString(DateTime.Now);
                date_txt.Text = order_date;

                order_time = LorroNia.UIDateTime.FormatTimeAsString(DateTime.Now);
                time_txt.Text = order_time;

                // The number shown is whatever GetMaxOrderNumber returns. setOrderNumberAndDate
                // replaces it when an existing header is loaded.
                order_number = POSSPRO_Models.OrderHeaders.GetMaxOrderNumber();
                order_number_txt.Text = (order_number).ToString();

                pos_txt.Text = POSSPRO_Models.Warehouses.GetFieldbyID("name", LorroNia.Session.settings.pos_id);
                register_txt.Text = LorroNia.Session.settings.register_number.ToString();

                /* Initialize numbers */
                total_items_txt.Text = "0.00";
                // Counts are set as plain numbers, while the money totals below carry the primary
                // currency's native description as a prefix. CalculateTotals later gives total_txt
                // that prefix as well.
                total_qty_txt.Text = "0.00";
                total_txt.Text = "0.00";
                discount_txt.Text = "0.00";
                tips1_txt.Text = "0.00";
                total_after_discount_txt.Text = LorroNia.Session.primary_currency.nativeDescription + " 0.00";
                tax_txt.Text = LorroNia.Session.primary_currency.nativeDescription + " 0.00";
                general_total_txt.Text = LorroNia.Session.primary_currency.nativeDescription + " 0.00";
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void CalculateTotals()
        {
            try
            {
                // All accumulators are reset first, so each call recomputes everything from the
                // current lines and text boxes rather than adding to earlier results.
                order_total = 0;
                order_total_qty = 0;
                order_total_tax = 0;
                order_discount = 0; ;
                order_tips1 = 0;
                order_total_after_discount = 0;
                order_tax = 0;
                order_general_total = 0;
                amountAllowedNegativeToReachPayment = 0;

                if (orderlines != null)
                {
                    int total_items = 0;
                    foreach (POSSPRO_Models.OrderLine orderline in orderlines)
                    {
                        // An empty or non-numeric quantity or discount is written back to the line
                        // as "0.00". The line then adds nothing to the totals, and the grid shows
                        // the corrected value.
                        if (string.IsNullOrEmpty(orderline.QTY) || !LorroNia.Validation.StringIsNumeric(orderline.QTY))
                        {
                            orderline.QTY = "0.00";
                        }
                        if (string.IsNullOrEmpty(orderline.Discount) || !LorroNia.Validation.StringIsNumeric(orderline.Discount))
                        {
                            orderline.Discount = "0.00";
                        }
                        total_items++;
                        order_total_qty += Convert.ToDouble(orderline.QTY);
                        // The line discount is a percentage. For example, QTY 2, UP 10 and
                        // Discount 15 give 2 × 10 × (1 − 0.15) = "17.00". The N2 string is parsed
                        // again below, so the totals use the value rounded to two decimals.
                        orderline.TOTAL = (Convert.ToDouble(orderline.QTY) * Convert.ToDouble(orderline.UP) * (1 - Convert.ToDouble(orderline.Discount) / 100)).ToString("N2");

                        // Only "Yes" or "yes" counts as taxable. Any other spelling, such as
                        // "YES", adds no tax.
                        if (orderline.Taxable == "Yes" || orderline.Taxable == "yes")
                        {
                            if (!LorroNia.Validation.StringIsEmptyOrNull(orderline.TOTAL) && !LorroNia.Validation.StringIsEmptyOrNull(orderline.VATRate))
                            {
                                // Tax is taken per line from the rounded line total. For example,
                                // 17.00 at a VATRate of 10 adds 1.70.
                                order_total_tax += Convert.ToDouble(orderline.TOTAL) * Convert.ToDouble(orderline.VATRate) / 100;
                            }
                        }

                        order_total += Convert.ToDouble(orderline.TOTAL);

                        // Payout lines are still added to order_total above. Their absolute totals
                        // are also summed into the amount by which the order may go negative. For
                        // example, a line total of −50 adds 50.
                        if (orderline.ITEMTYPE == "LotteryPayout" || orderline.ITEMTYPE == "ScratchTicketPayout")
                        {
                            amountAllowedNegativeToReachPayment += Math.Abs(Convert.ToDouble(orderline.TOTAL));
                        }
                    }

                    total_txt.Text = LorroNia.Session.primary_currency.nativeDescription + " " + order_total.ToString("N2");

                    if (!(LorroNia.Validation.StringIsNumeric(discount_txt.Text) && !discount_txt.Text.Equals("")) || string.IsNullOrEmpty(discount_txt.Text))
                    {
                        discount_txt.Text = "0.00";
                    }
                    if (!(LorroNia.Validation.StringIsNumeric(tips1_txt.Text) && !tips1_txt.Text.Equals("")) || string.IsNullOrEmpty(tips1_txt.Text))
                    {
                        tips1_txt.Text = "0.00";
                    }

                    // The order-level discount is an amount in currency, unlike the percentage
                    // discount on each line.
                    order_discount = Convert.ToDouble(discount_txt.Text);

                    // A discount larger than the order total is dropped to 0 and the box is
                    // cleared, so the total after discount is never pushed below zero by the
                    // discount alone.
                    if (order_discount > order_total)
                    {
                        order_discount = 0;
                        discount_txt.Text = "0.00";
                    }

                    order_tips1 = Convert.ToDouble(tips1_txt.Text);
                    order_total_after_discount = order_total - order_discount;
                    total_after_discount_txt.Text = LorroNia.Session.primary_currency.nativeDescription + " " + order_total_after_discount.ToString("N2");

                    // The zero check avoids dividing by zero. With no total, the tax is left as it
                    // was summed.
                    if (order_total == 0)
                    {
                        order_tax = order_total_tax;
                    }
                    else
                    {
                        // Tax is reduced in proportion to the discount's share of the total. For
                        // example, a total of 100, line tax of 10 and a discount of 20 give 10 ×
                        // (1 − 20/100) = 8.
                        order_tax = order_total_tax * (1 - order_discount / order_total);
                    }
                    tax_txt.Text = LorroNia.Session.primary_currency.nativeDescription + " " + order_tax.ToString("N2");

                    // Tips are added after tax and are not taxed. For example, 8 tax + 80 after
                    // discount + 5 tips gives 93.
                    order_general_total = order_tax + order_total_after_discount + order_tips1;
                    general_total_txt.Text = LorroNia.Session.primary_currency.nativeDescription + " " + order_general_total.ToString("N2");
                    // The line count is formatted with N2, so three lines show as "3.00".
                    total_items_txt.Text = total_items.ToString("N2");
                    total_qty_txt.Text = order_total_qty.ToString("N2");
                }
                else
                {
                    // With no collection, the boxes are reset to zero. tips1_txt keeps its text in
                    // this branch.
                    total_txt.Text = "0.00";
                    total_after_discount_txt.Text = LorroNia.Session.primary_currency.nativeDescription + " 0.00";
                    tax_txt.Text = LorroNia.Session.primary_currency.nativeDescription + " 0.00";
                    general_total_txt.Text = LorroNia.Session.primary_currency.nativeDescription + " 0.00";
                    total_items_txt.Text = "0.00";
                    total_qty_txt.Text = "0.00";
                    discount_txt.Text = "0.00";
                }
                // Math.Round rounds exact midpoints to even by default. The small offset pushes
                // them upward instead: 2.125 becomes 2.13 rather than 2.12. The text boxes were
                // already filled before this step, and the tax, quantity and payout accumulators
                // are not rounded here.
                order_total = Math.Round(0.00001 + order_total, 2);
                order_discount = Math.Round(0.00001 + order_discount, 2);
                order_tips1 = Math.Round(0.00001 + order_tips1, 2);
                order_total_after_discount = Math.Round(0.00001 + order_total_after_discount, 2);
                order_tax = Math.Round(0.00001 + order_tax, 2);
                order_general_total = Math.Round(0.00001 + order_general_total, 2);

                // The customer display runs its own totals calculation after this window's fields
                // are final.
                if (customerDisplay != null)
                {
                    customerDisplay.CalculateTotals();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        bool ClientIsValid()
        {
            try
            {
                bool valid = false;
                // A client id of 0 means no client is selected. Focus is moved to the customer box
                // so the cashier can pick one.
                if (order_client_id == 0)
                {
                    customer_txt.Focus();
                }
                else
                {
                    valid = true;
                }
                return valid;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
        }

        private void ExctractIDFromClientAutocomplete()
        {
            try
            {
                string str = customer_txt.Text;
                // Only text starting with "►◄" is parsed. Any other text leaves the current client
                // unchanged.
                if (str.StartsWith("►◄"))
                {
                    char[] delimiterChars = { '►', '◄' };
                    // Both markers act as separators and empty pieces are dropped, so for instance
                    // "►◄42►Acme" gives the tokens "42" and "Acme". With fewer than two tokens,
                    // the index below throws, and the catch shows the error.
                    string[] tokens = str.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    POSSPRO_Models.Client client = POSSPRO_Models.Clients.LoadRecordByID(Convert.ToInt64(tokens[0]));
                    // A client whose priority is "0" is blocked. The default cash client is
                    // selected in its place and a toast explains why.
                    if (client.priority == "0")
                    {
                        SelectClient(LorroNia.Session.settings.default_cash_client_id);
                        POSSPRO_Notifications.Message.Notify("Customer is Blocked from Order", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    }
                    else
                    {
                        // The name comes from the parsed text, not from the record loaded above,
                        // so SelectClient skips a second lookup.
                        SelectClient(Convert.ToInt64(tokens[0]), tokens[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, (ex.ToString()), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion "Manipulating extra information"

        #endregion
    }
}
