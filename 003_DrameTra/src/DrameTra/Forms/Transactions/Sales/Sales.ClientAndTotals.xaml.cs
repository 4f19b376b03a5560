/*
 * Runs the client and totals side of the sales window: it sets up a new sale, shows or enables
 * buttons from preferences and permissions, picks and checks the sale's client, and recomputes
 * every running total from the sales lines. NewSales is the reset path. It clears the shared sales
 * fields and line collections, then calls FillDefaultValues, SelectClient, ApplyPermissions and
 * the screen refresh in turn. CalculateTotals reads the shared saleslines collection and the
 * discount and tips boxes, writes the sales_* fields and total text boxes, and mirrors them to the
 * customer display when one is open. Each method logs its own exceptions and shows them in a
 * message box titled with its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorroNia;
using POSSPRO_Models;
using SolleRia;
using System.Windows.Interop;
using POSSPRO_Notifications;
using System.Windows.Controls;
using EVBEVEL;
using System.Threading.Tasks;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for Sales.xaml
    /// </summary>
    public partial class Sales : Window
    {
        #region Main Methods
        /// <summary>
        /// Adds a line to the notice area and makes the label, icon and panel visible; nothing here
        /// hides them again or clears earlier text.
        /// </summary>
        private void SetWarning(string warningMessage)
        {
            try
            {
                // A newline is added only when text is already there, so warnings A then B show as
                // "A", newline, "B", with no blank first line.
                notice_lbl.Text += notice_lbl.Text == "" ? warningMessage : System.Environment.NewLine + warningMessage;
                notice_lbl.Visibility = Visibility.Visible;
                notice_icon.Visibility = Visibility.Visible;
                notice_panel.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shows each optional feature button only when its switch is on, and disables a shown
        /// button when the user lacks the matching sales permission. It only ever sets IsEnabled to
        /// false, so a button enabled by ApplyPermissions can be turned off here but never back on.
        /// </summary>
        private void EnableDisableFormButtons()
        {
            try
            {
                //Search items in SalesFormVisible
                if (preferences.ContainsKey("ItemSearchInSalesFormAllowed") && preferences["ItemSearchInSalesFormAllowed"].preferenceValue == "yes")
                {
                    // The preference must exist and hold exactly lowercase "yes"; a missing key or
                    // another value such as "Yes" collapses the button.
                    search_items_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "sales", "search_for_items");
                    if (!hasPermission) { search_items_btn.IsEnabled = false; }
                }
                else { search_items_btn.Visibility = Visibility.Collapsed; }

                //Gift card sales in SalesFormVisible
                if (preferences.ContainsKey("GiftCardSalesVisible") && preferences["GiftCardSalesVisible"].preferenceValue == "yes")
                {
                    gift_card_sales_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "sales", "gift_card_sales");
                    if (!hasPermission) { gift_card_sales_btn.IsEnabled = false; }
                }
                else { gift_card_sales_btn.Visibility = Visibility.Collapsed; }

                //Gasoline Sales if enableFuelSales is True
                if (Session.stock_parameters.enableFuelSales == "1")
                {
                    // Fuel sales are switched by the stock parameter text "1" rather than by a
                    // preference.
                    gasoline_sales_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "sales", "gasoline_items_sales");
                    if (!hasPermission) { gasoline_sales_btn.IsEnabled = false; }
                }
                else { gasoline_sales_btn.Visibility = Visibility.Collapsed; }

                //Lottery Sales in SalesFormVisible
                if (preferences.ContainsKey("LotterySalesVisible") && preferences["LotterySalesVisible"].preferenceValue == "yes")
                {
                    lottery_sales_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "sales", "lottery_sales");
                    if (!hasPermission) { lottery_sales_btn.IsEnabled = false; }
                }
                else { lottery_sales_btn.Visibility = Visibility.Collapsed; }

                //Lottery Payout in SalesFormVisible
                if (preferences.ContainsKey("LotteryPayoutVisible") && preferences["LotteryPayoutVisible"].preferenceValue == "yes")
                {
                    lottery_payout_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "sales", "lottery_payout");
                    if (!hasPermission) { lottery_payout_btn.IsEnabled = false; }
                }
                else { lottery_payout_btn.Visibility = Visibility.Collapsed; }

                //Scratch Ticket Payout in SalesFormVisible
                if (preferences.ContainsKey("ScratchTicketPayoutVisible") && preferences["ScratchTicketPayoutVisible"].preferenceValue == "yes")
                {
                    scratch_ticket_payout_btn.Visibility = Visibility.Visible;
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "sales", "scratch_tickets_payout");
                    if (!hasPermission) { scratch_ticket_payout_btn.IsEnabled = false; }
                }
                else { scratch_ticket_payout_btn.Visibility = Visibility.Collapsed; }

                //Pinned Item
                if (preferences.ContainsKey("PinnedItemsAllowed") && preferences["PinnedItemsAllowed"].preferenceValue == "yes")
                { pinned_items_btn.Visibility = Visibility.Visible; }
                else { pinned_items_btn.Visibility = Visibility.Collapsed; }

                //EBT Balance Button Visibility Toggle
                ebt_balance_btn.Visibility = "1" == Session.stock_parameters.ebtActive ?
                    Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Loads values the sales screen needs later into fields of the form: the gift card prepaid
        /// sales account number, the lottery item record and the company's gasoline items.
        /// </summary>
        private void GetExtraInformation()
        {
            try
            {
                giftCardSalesAccNum = Convert.ToInt64(Session.stock_parameters.prepaidSalesAccForGiftCard);
                // A null lottery item id is passed on as 0, so LoadRecordByID is called either
                // way.
                Int64 lottery_item_id = Session.stock_parameters.lotteryItem_id == null ? 0 : Convert.ToInt32(Session.stock_parameters.lotteryItem_id);
                lotteryItem = POSSPRO_Models.Items.LoadRecordByID(lottery_item_id);
                // Gasoline items are loaded for the session's company only.
                gasolineItems = POSSPRO_Models.GasolineItems.LoadAllGasolineItems(Session.company.id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// When the Tips 1 method is present but mapped to account 0, the tips box is locked and
        /// the cashier is warned; a missing Tips 1 key leaves the box as it is.
        /// </summary>
        private void CheckPaymentSettingsRecords()
        {
            try
            {
                Dictionary<string, Int64> bmops = POSPaySettings.LoadBasicMethodsOfPayment();
                if (bmops.ContainsKey("Tips 1") && bmops["Tips 1"] == 0)
                {
                    UITextBoxHelper.DisableTextBox(tips1_txt, false);
                    Message.Notify("Tips 1 Account Not Set", "Warning", ToastNotificationType.Warning);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sets each sales button's IsEnabled straight from the user's permissions, so unlike
        /// EnableDisableFormButtons it can turn buttons back on as well as off. It leaves
        /// Visibility alone, so a button collapsed by a preference stays hidden even when enabled
        /// here.
        /// </summary>
        public void ApplyPermissions()
        {
            try
            {
                // The four payment buttons share the single "payment" permission.
                bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "sales", "payment");
                payment_btn.IsEnabled = hasPermission;
                cash_btn.IsEnabled = hasPermission;
                credit_card_btn.IsEnabled = hasPermission;
                other_btn.IsEnabled = hasPermission;
                sales_place_on_hold_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "place_on_hold");
                restore_sales_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "restore");
                discard_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "discard");
                search_customers_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "search_for_customers");
                search_items_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "search_for_items");
                payment_correction_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "correct_payments");
                store_credit_receipt_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "add_store_credit_receipts");
                // The order button is checked against the "order" area instead of "sales".
                order_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "order", "access");
                discount_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "apply_sales_discount_percentage");
                gift_card_sales_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "gift_card_sales");
                gasoline_sales_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "gasoline_items_sales");
                lottery_sales_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "lottery_sales");
                lottery_payout_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "lottery_payout");
                scratch_ticket_payout_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "scratch_tickets_payout");
                // Stores a flag on the form rather than setting a control.
                manager_can_select_client_without_barcode = SolleRia.permissions.SearchForPermission(permissions, "pos_manager", "select_client_without_scanning_loyalty_card");
                reprint_sales_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "sales", "reprint_sales");

                // The end-of-invoice discount box is both disabled and made read-only when the
                // permission is missing, and both are restored when it is present.
                bool discountAllowed = SolleRia.permissions.SearchForPermission(permissions, "sales", "apply_end_of_invoice_discount");
                discount_txt.IsEnabled = discountAllowed;
                discount_txt.IsReadOnly = !discountAllowed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Makes client_id the sale's client, sets the name shown in the customer box and loads the
        /// client's active loyalty card allocation. With an empty client_name the record is loaded
        /// and its name used; with a name given, that name is used and no record is read. A failed
        /// existence check only raises an error toast, and the client stays selected.
        /// </summary>
        public void SelectClient(Int64 client_id, string client_name = "")
        {
            try
            {
                sales_client_id = client_id;
                Client client = string.IsNullOrEmpty(client_name) ? POSSPRO_Models.Clients.LoadRecordByID(sales_client_id) : new Client();
                sales_client_name = string.IsNullOrEmpty(client_name) ? client.name : client_name;
                customer_txt.Text = string.IsNullOrEmpty(client_name) ? client.name : client_name;
                salesLoyaltyCard = LoyaltyCardAllocations.LoadActiveLoyaltyCardAllocationByClient(client_id);
                if (!ClientAndCashClientExist(sales_client_id)) { Message.Notify("Selected Client or Cash Group Not Found" + Environment.NewLine + "Please Delete Synched Data with POS from the ERP and Sync Before Trying Again", "Client/Cash Group Not Found", ToastNotificationType.Error); }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns true only when clientId is non-zero, its record is found, and the record its
        /// client_id points to, when set, is found too. A lookup that yields id 0 counts as not
        /// found, and an exception returns false after the error box.
        /// </summary>
        private bool ClientAndCashClientExist(Int64 clientId)
        {
            try
            {
                if (clientId == 0) { return false; }
                Client client = POSSPRO_Models.Clients.LoadRecordByID(clientId);
                if (client.id == 0) { return false; }
                // A null client_id counts as unequal to 0 here, so it is looked up through
                // GetValueOrDefault as ID 0, and the check fails when no record has that ID.
                if ((long)0 != client.client_id && POSSPRO_Models.Clients.LoadRecordByID(client.client_id.GetValueOrDefault()).id == 0) { return false; }
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Puts a fresh sale's header on screen: current date and time as field and text, no posted
        /// order, the number from SalesHeaders.GetMaxSalesNumber, the point of sale's warehouse
        /// name and the register number. It also zeroes every total, the discount and the tips box.
        /// </summary>
        private void FillDefaultValues()
        {
            try
            {
                isReturnMode = false;
                sales_date = UIDateTime.FormatDateAsString(DateTime.Now);
                date_txt.Text = sales_date;
                sales_time = UIDateTime.FormatTimeAsString(DateTime.Now);
                time_txt.Text = sales_time;

                posted_order_id = 0;

                sales_number = SalesHeaders.GetMaxSalesNumber();
                sales_number_txt.Text = sales_number.ToString();
                
                // The POS id from settings is used as a warehouse ID to look up the name field.
                pos_txt.Text = Warehouses.GetFieldbyID("name", Session.settings.pos_id);
                register_txt.Text = Session.settings.register_number.ToString();

                total_items_txt.Text = "0.00";
                total_qty_txt.Text = "0.00";
                total_txt.Text = "0.00";
                discount_txt.Text = "0.00";
                tips1_txt.Text = "0.00";
                // Money totals carry the primary currency's native description before the amount,
                // while counts and the discount and tips boxes hold a bare number.
                total_after_discount_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                tax_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                general_total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                credit_card_general_total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// scrollToEnd scrolls the grid to the last line after the totals are shown; callers that
        /// scroll the grid themselves pass false. loadingSalesFromExistingTransticket is passed as
        /// false by its only caller, and the calculation is the same for either value.
        /// </summary>
        private void CalculateTotals(bool OverrideEbtTax = false, bool scrollToEnd = false, bool loadingSalesFromExistingTransticket = false)
        {
            try
            {
                // Every running total starts from zero, so each call rebuilds all of them from
                // saleslines and the two text boxes instead of adjusting the last result.
                sales_total = 0;
                sales_ebt_items_total = 0;
                sales_total_qty = 0;
                sales_total_tax = 0;
                sales_total_tax_ebt = 0;
                sales_discount = 0;
                sales_tips1 = 0;
                sales_total_after_discount = 0;
                sales_tax = 0;
                sales_tax_ebt = 0;
                sales_ebt_items_tax = 0;
                sales_general_total = 0;
                sales_general_total_ebt = 0;
                amountAllowedNegativeToReachPayment = 0;

                if (saleslines != null)
                {
                    int int_total_items_txt = 0;
                    foreach (SalesLine salesLine in saleslines)
                    {
                        //Minor edit on the values if contains empty or non-numeric values
                        if (String.IsNullOrEmpty(salesLine.QTY) || !LorroNia.Validation.StringIsNumeric(salesLine.QTY)) { salesLine.QTY = "0.00"; }
                        // As with QTY, an empty or non-numeric discount is written back to the
                        // line as 0.00, so the grid shows the cleaned value after this call.
                        if (String.IsNullOrEmpty(salesLine.Discount) || !LorroNia.Validation.StringIsNumeric(salesLine.Discount)) { salesLine.Discount = "0.00"; }

                        ++int_total_items_txt;
                        sales_total_qty += Convert.ToDouble(salesLine.QTY);
                        salesLine.TOTAL = (Convert.ToDouble(salesLine.QTY) * Convert.ToDouble(salesLine.UP) * (1 - (Convert.ToDouble(salesLine.Discount)/100))).ToString("N2");
                        // Only lines marked "Yes" or "yes" add tax; any other spelling counts as
                        // untaxed.
                        if (salesLine.Taxable == "Yes" || salesLine.Taxable == "yes")
                        {
                            if (!LorroNia.Validation.StringIsEmptyOrNull(salesLine.TOTAL) && !LorroNia.Validation.StringIsEmptyOrNull(salesLine.VATRate))
                            {
                                // Three tax sums are kept: plain tax on every taxable line, tax
                                // with EBT lines at rate 0 when both EBT stock parameters are "1",
                                // and that adjusted tax for EBT lines alone. With the parameters
                                // on, a taxable EBT line of 10.00 at 8% adds 0.80 to the first sum
                                // and nothing to the other two.
                                sales_total_tax += Convert.ToDouble(salesLine.TOTAL) * (Convert.ToDouble(salesLine.VATRate) / 100);
                                var isEbtTaxable = "1" == Session.stock_parameters.ebtActive && "1" == Session.stock_parameters.overrideEbtItemsToNonTaxable;
                                sales_total_tax_ebt += Convert.ToDouble(salesLine.TOTAL) * (Convert.ToDouble("1" == salesLine.IsEbt & isEbtTaxable ? "0" : salesLine.VATRate) / 100);
                                sales_ebt_items_tax += "1" == salesLine.IsEbt ? Convert.ToDouble(salesLine.TOTAL) * (Convert.ToDouble("1" == salesLine.IsEbt & isEbtTaxable ? "0" : salesLine.VATRate) / 100) : 0;
                            }
                            // With OverrideEbtTax set, the plain tax is replaced by the
                            // EBT-adjusted sum after each taxable line, so at the end
                            // sales_total_tax equals the EBT-adjusted tax.
                            if (OverrideEbtTax) { sales_total_tax = sales_total_tax_ebt;}
                        }
                        sales_total += Convert.ToDouble(salesLine.TOTAL);
                        // EBT lines are also summed on their own from the same line total.
                        sales_ebt_items_total += "1" == salesLine.IsEbt ? Convert.ToDouble(salesLine.TOTAL) : 0;
                        if (salesLine.ITEMTYPE == "LotteryPayout" || salesLine.ITEMTYPE == "ScratchTicketPayout")
                        {
                            // Payout lines add their absolute total whatever its sign, so a payout
                            // line of -50.00 adds 50.00 here.
                            amountAllowedNegativeToReachPayment += Math.Abs(Convert.ToDouble(salesLine.TOTAL));
                        }
                    }
                    total_txt.Text = Session.primary_currency.nativeDescription + " " + sales_total.ToString("N2");

                    //Minor edit to the values of discount textbox
                    if (!LorroNia.Validation.StringIsNumeric(discount_txt.Text) || discount_txt.Text == "" || String.IsNullOrEmpty(discount_txt.Text)) { discount_txt.Text = "0.00"; } //If discount text contains non-numeric value

                    //Minor edit to the values of tips1 textbox
                    if (!LorroNia.Validation.StringIsNumeric(tips1_txt.Text) || tips1_txt.Text == "" || String.IsNullOrEmpty(tips1_txt.Text)) { tips1_txt.Text = "0.00"; } //If tips 1 text contains non-numeric value                    

                    // The discount box holds an amount of money, not a percentage, and is put back
                    // to 0.00 when it exceeds the items total.
                    sales_discount = Convert.ToDouble(discount_txt.Text);
                    if (sales_discount > sales_total) { sales_discount = 0; discount_txt.Text = "0.00"; }
                    sales_tips1 = Convert.ToDouble(tips1_txt.Text);
                    
                    sales_total_after_discount = sales_total - sales_discount;
                    total_after_discount_txt.Text = Session.primary_currency.nativeDescription + " " + sales_total_after_discount.ToString("N2");

                    // Tax is scaled down by the share of the total that the discount removes; the
                    // zero-total guard avoids dividing by zero. Total 100.00, tax 8.00 and
                    // discount 10.00 give 8.00 × (1 − 0.10) = 7.20.
                    sales_tax = sales_total != 0 ? sales_total_tax * (1 - (sales_discount / sales_total)) : sales_total_tax;
                    sales_tax_ebt = sales_total != 0 ? sales_total_tax_ebt * (1 - (sales_discount / sales_total)) : sales_total_tax_ebt;
                    sales_ebt_items_tax = sales_total != 0 ? sales_ebt_items_tax * (1 - (sales_discount / sales_total)) : sales_ebt_items_tax;

                    tax_txt.Text = Session.primary_currency.nativeDescription + " " + sales_tax.ToString("N2");

                    // Tax, discounted total and tips are added; continuing the example with tips
                    // 5.00 gives 7.20 + 90.00 + 5.00 = 102.20. The EBT variant uses the
                    // EBT-adjusted tax instead.
                    sales_general_total = sales_tax + sales_total_after_discount + sales_tips1;
                    sales_general_total_ebt = sales_tax_ebt + sales_total_after_discount + sales_tips1;

                    general_total_txt.Text = Session.primary_currency.nativeDescription + " " + sales_general_total.ToString("N2");

                    // The card total shown is derived from the general total by
                    // CalculateCreditCardTotal.
                    credit_card_general_total_txt.Text = Session.primary_currency.nativeDescription + " " + CalculateCreditCardTotal(sales_general_total).ToString("N2");

                    // The line count is shown with two decimals, so three lines read 3.00.
                    total_items_txt.Text = int_total_items_txt.ToString("N2");
                    total_qty_txt.Text = sales_total_qty.ToString("N2");
                }
                else
                {
                    // With no line collection every display goes to zero; the tips box is left as
                    // it is and the sales_* fields keep the zeros set above.
                    total_txt.Text = "0.00";
                    total_after_discount_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                    tax_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                    general_total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                    credit_card_general_total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                    total_items_txt.Text = "0.00";
                    total_qty_txt.Text = "0.00";
                    discount_txt.Text = "0.00";
                }

                // off-by-one rounding error fix
                var fudge = 0.00001;
                var generalTotalFudge = 0.0001;
                // Each field is nudged up by a tiny amount before rounding to two places, so a
                // value stored just under a half cent, such as 2.344999…, becomes 2.345009… and
                // rounds to 2.35 rather than 2.34. The text boxes were filled earlier from the
                // unrounded values.
                sales_total = Math.Round(fudge + sales_total, 2);
                sales_ebt_items_total = Math.Round(fudge + sales_ebt_items_total, 2);
                sales_discount = Math.Round(fudge + sales_discount, 2);
                sales_tips1 = Math.Round(fudge + sales_tips1, 2);
                sales_total_after_discount = Math.Round(fudge + sales_total_after_discount, 2);
                sales_tax = Math.Round(fudge + sales_tax, 2);
                sales_tax_ebt = Math.Round(fudge + sales_tax_ebt, 2);
                sales_ebt_items_tax = Math.Round(fudge + sales_ebt_items_tax, 2);
                // General totals take a larger nudge whose sign follows return mode, so a negative
                // return total such as -2.344999… becomes -2.345099… and rounds to -2.35.
                sales_general_total = Math.Round(sales_general_total + (isReturnMode ? -generalTotalFudge : generalTotalFudge), 2);
                sales_general_total_ebt = Math.Round(sales_general_total_ebt + (isReturnMode ? -generalTotalFudge : generalTotalFudge), 2);

                // The customer display receives the same text as the form's boxes, not the rounded
                // fields.
                if (customerDisplay != null)
                    customerDisplay.CalculateTotals(
                        total_txt.Text, discount_txt.Text, tips1_txt.Text, total_after_discount_txt.Text, tax_txt.Text,
                        general_total_txt.Text, credit_card_general_total_txt.Text, total_items_txt.Text, total_qty_txt.Text
                    );

                // Scrolls to the last row, index Count − 1, only when asked and at least one row
                // exists.
                if (scrollToEnd && saleslines != null && saleslines.Count > 0)
                    UIDatagridHelper.ScrollDatagridIntoView(SalesDataGrid, saleslines.Count - 1);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns true only when a client ID is set; with none it moves focus to the customer box
        /// and returns false.
        /// </summary>
        private bool ClientIsValid()
        {
            try
            {
                Boolean returnValue = false;
                if (sales_client_id == 0)
                {
                    customer_txt.Focus();
                }
                else
                {
                    returnValue = true;
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Sets the percentage discount on every line except BundledItem lines, which keep their
        /// own, then recalculates the totals. The percentage kept in sales_percentage_applied
        /// passes through N2 text, so 7.5 is stored as 7.50 and extra decimals are rounded to two.
        /// A warning follows when any bundled line was skipped.
        /// </summary>
        public void ApplyDiscountForAllItems(Double discount)
        {
            try
            {
                var countOfBundledItems = saleslines.Count(s => s.ITEMTYPE == "BundledItem");

                foreach (SalesLine item in saleslines) { item.Discount = item.ITEMTYPE == "BundledItem" ? item.Discount : discount.ToString("N2"); }
                CalculateTotals();
                sales_percentage_applied = Convert.ToDouble(discount.ToString("N2"));

                if (countOfBundledItems > 0) { Message.Notify("Discount NOT Applied to Bundled Items", "Bundled Items", ToastNotificationType.Warning); }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Selects the client whose ID and name are enclosed by ► and ◄ in the customer text
        /// </summary>
        private void ExctractIDFromClientAutocomplete()
        {
            try
            {
                // Nothing happens unless the text begins with ►◄. Splitting on both characters and
                // dropping empty pieces leaves the ID first and the name second, so ►◄42►Walk In◄
                // yields "42" and "Walk In".
                string inputText = customer_txt.Text;
                if (inputText.StartsWith("►◄"))
                {
                    string[] likeClientIDAndName = inputText.Split(new char[] { '►', '◄' }, StringSplitOptions.RemoveEmptyEntries);
                    Client client = POSSPRO_Models.Clients.LoadRecordByID(Convert.ToInt64(likeClientIDAndName[0]));
                    // A client with priority "0" is blocked: the sale falls back to the default
                    // cash client and an error toast is shown.
                    if (client.priority == "0")
                    {
                        SelectClient(Session.settings.default_cash_client_id);
                        Message.Notify("Customer is Blocked from Sales", "Error", ToastNotificationType.Error);
                    }
                    else
                    {
                        // The name from the text is passed on, so SelectClient uses it without
                        // loading the record again.
                        SelectClient(Convert.ToInt64(likeClientIDAndName[0]), likeClientIDAndName[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Resets the form for the next sale. When asked and the user was changed, it first clears
        /// the permissions, redraws the pinned item categories and drops the userChanged flag from
        /// the session. Because the method is async void, its caller carries on as soon as that
        /// await yields and cannot wait for the reset that follows.
        /// </summary>
        public async void NewSales(bool removeUserChangedFromSession, bool clearEbtSalesLines = true)
        {
            try
            {
                if (removeUserChangedFromSession && userChanged)
                {
                    SetPermissions(null);

                    // Task.Run only waits on the dispatcher; DrawPinnedItemCategories itself runs
                    // on the UI thread through Dispatcher.Invoke.
                    await System.Threading.Tasks.Task.Run(() => System.Windows.Application.Current.Dispatcher.Invoke(() => DrawPinnedItemCategories(false)));

                    userChanged = false;
                    Session.RemoveSessionVariable("userChanged");
                }

                // Every sale field is cleared here; the client stays 0 until SelectClient below
                // sets the default cash client.
                sales_date = sales_time = sales_notes = sales_client_name = "";
                legal_age_txt.Content = string.Empty;
                sales_total = sales_ebt_items_total = sales_total_qty = sales_total_tax = sales_total_tax_ebt = sales_discount = sales_tips1 =
                    sales_total_after_discount = sales_tax = sales_tax_ebt = sales_ebt_items_tax = sales_general_total = sales_general_total_ebt =
                    sales_percentage_applied = sales_client_id = sales_number = SalesMainLineNbr = posted_order_id = 0;
                salesLoyaltyCard = new LoyaltyCardAllocation();
                isReturnMode = false;

                // Clear keeps the same collection object, which is then bound to the grid again.
                saleslines.Clear();

                // With clearEbtSalesLines false, the EBT and non-EBT split lists survive the reset
                // while everything else is cleared.
                if (clearEbtSalesLines)
                {
                    saleslines_ebt.Clear();
                    saleslines_non_ebt.Clear();
                }

                salesLinesBeforeMixAndMatch.Clear();
                listSalesDetailExtra.Clear();
                nonScannableItemLines.Clear();

                //Sets the binding
                SalesDataGrid.ItemsSource = saleslines;

                HideLegalAge();
                // FillDefaultValues sets date, time and sales number again after the zeroing
                // above; SelectClient then sets the default cash client and its loyalty card.
                FillDefaultValues();
                SelectClient(Session.settings.default_cash_client_id);
                upc_txt.Focus();
                RemoveEmptyDatagridSalesLine();
                ShowWarnings();
                if (customerDisplay != null) { customerDisplay.NewSales(); }
                SetIsReturnMode(false);
                // Runs after SetIsReturnMode, so for the buttons it covers, any enabled state
                // SetIsReturnMode set is overwritten by the permissions.
                ApplyPermissions();
                RefreshScreenAndUIElements();

                // Pumps pending UI work, then forces a full garbage collection and waits for
                // finalizers before the next sale starts.
                UILoader.DoEvents();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Lets pending dispatcher work run and then marks the window for re-rendering, so changes
        /// made during the reset appear on screen.
        /// </summary>
        private void RefreshScreenAndUIElements() {
            try {
                UILoader.DoEvents();
                this.InvalidateVisual();
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
