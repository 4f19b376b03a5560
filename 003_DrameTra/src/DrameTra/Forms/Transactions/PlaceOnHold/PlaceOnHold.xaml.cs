/*
 * Turns the sale open in the Sales window into a held sale: the constructor copies that window's
 * static totals, lines and loyalty card into this class's static fields and shows a summary. The
 * hold button then builds one header and one detail per sales line, and writes them to the hold
 * tables. The header is inserted first so that its new id can be stamped onto each detail and
 * non-scannable line before those are inserted. After a successful hold the shared sales lines are
 * cleared, the dialog closes and the owning Sales window starts a new sale. Each method logs an
 * error and shows it in a message box instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using POSSPRO_Models;
using LorroNia;
using POSSPRO_Notifications;
using System.Reflection;

namespace DrameTra.Forms.Transactions.PlaceOnHold
{
    /// <summary>
    /// Interaction logic for PlaceOnHold.xaml
    /// </summary>
    public partial class PlaceOnHold : Window
    {
        /// <summary>
        /// These fields are static, so they are shared by every instance and overwritten each time
        /// the dialog is constructed.
        /// </summary>
        public static Int64 sales_payment_client_id = 0;
        public static Int64 sales_number = 0;
        public static string sales_date = "";
        public static string sales_time = "";
        public static string sales_payment_client_name = "";
        public static double sales_payment_total = 0;
        public static double sales_payment_discount = 0;
        public static double sales_payment_tips1 = 0;
        public static double sales_payment_total_after_discount = 0;
        public static double sales_payment_tax = 0;
        public static double sales_payment_general_total = 0;
        public static List<NonScannableItemLine> nonScannableItemLines = new List<NonScannableItemLine>();
        public static LoyaltyCardAllocation salesPaymentLoyaltyCard = new LoyaltyCardAllocation();
        /// <summary>
        /// Assigned the same collection reference as the Sales window's saleslines, so clearing it
        /// here also empties the Sales window's list.
        /// </summary>
        public static ObservableCollection<SalesLine> saleslines;
        /// <summary>
        /// Id of the last hold header inserted; set only after a header insert reports affected
        /// rows.
        /// </summary>
        public static Int64 header_id = 0;

        /// <summary>
        /// The order matters: InitializeComponent creates the controls that GetDataFromSales writes
        /// to, and FillDefaultValues reads the date and time that GetDataFromSales has just copied.
        /// </summary>
        public PlaceOnHold()
        {
            try
            {
                InitializeComponent();

                GetDataFromSales();

                FillDefaultValues();

                description_txt.Focus();
            }
            catch (Exception ex)
            {
                // A failure is reported but not rethrown, so the window is still created and may
                // hold partly copied data.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Copies the Sales window's current static values into this class's fields, then writes a
        /// two-line summary into the label.
        /// </summary>
        private void GetDataFromSales()
        {
            try
            {
                sales_payment_client_id = DrameTra.Forms.Transactions.Sales.Sales.sales_client_id;
                sales_payment_client_name = DrameTra.Forms.Transactions.Sales.Sales.sales_client_name;
                sales_payment_total = DrameTra.Forms.Transactions.Sales.Sales.sales_total;
                sales_payment_discount = DrameTra.Forms.Transactions.Sales.Sales.sales_discount;
                sales_payment_tips1 = DrameTra.Forms.Transactions.Sales.Sales.sales_tips1;
                sales_payment_total_after_discount = DrameTra.Forms.Transactions.Sales.Sales.sales_total_after_discount;
                sales_payment_tax = DrameTra.Forms.Transactions.Sales.Sales.sales_tax;
                sales_payment_general_total = DrameTra.Forms.Transactions.Sales.Sales.sales_general_total;
                sales_payment_client_name = DrameTra.Forms.Transactions.Sales.Sales.sales_client_name;
                sales_number = DrameTra.Forms.Transactions.Sales.Sales.sales_number;
                saleslines = DrameTra.Forms.Transactions.Sales.Sales.saleslines;
                sales_date = DrameTra.Forms.Transactions.Sales.Sales.sales_date;
                sales_time = DrameTra.Forms.Transactions.Sales.Sales.sales_time;
                // As with saleslines, the list reference itself is taken, so this list and the
                // Sales window's list are the same object.
                nonScannableItemLines = DrameTra.Forms.Transactions.Sales.Sales.nonScannableItemLines;
                salesPaymentLoyaltyCard = DrameTra.Forms.Transactions.Sales.Sales.salesLoyaltyCard;

                // The total shown is the general total. N2 gives two decimals with group
                // separators, so 1234.5 shows as 1,234.50 in a culture that uses commas for
                // grouping.
                sales_payment_lbl.Text = "Sales Number: " + sales_number.ToString() + ", Customer Name: " + sales_payment_client_name.ToString() + Environment.NewLine + "Sales Total " + Session.primary_currency.nativeDescription + ": " + sales_payment_general_total.ToString("N2") + ", Discount " + Session.primary_currency.nativeDescription + ": " + sales_payment_discount.ToString("N2") + ", Tips 1 " + Session.primary_currency.nativeDescription + ": " + sales_payment_tips1.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Pre-fills the date and time boxes with the sale's own date and time as copied from the
        /// Sales window.
        /// </summary>
        private void FillDefaultValues()
        {
            try
            {
                date_txt.Text = sales_date;
                time_txt.Text = sales_time;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Builds the hold header from the copied sale values and session settings; returns null on
        /// any failure, which hold_btn_Click checks before writing anything.
        /// </summary>
        private SalesHeaderHold LoadHeaderData()
        {
            try
            {
                POSSPRO_Models.Client client = new POSSPRO_Models.Client();
                POSSPRO_Models.Client cash_client = new POSSPRO_Models.Client();

                // The client is looked up by the sale's client id. The currency then comes from a
                // second record, loaded by that client's client_id.
                client = POSSPRO_Models.Clients.LoadRecordByID(sales_payment_client_id);
                cash_client = POSSPRO_Models.Clients.LoadRecordByID(Convert.ToInt64(client.client_id));

                SalesHeaderHold header = new SalesHeaderHold();
                header.company_id = Session.company.id;
                header.currency_id = cash_client.currency_id;
                // The header's client_id is the configured default cash group, while the sale's
                // own client goes into cashClient_id.
                header.client_id = Session.settings.default_cash_group_id;
                header.user_id = Session.user_profile.user_id;
                // created stores the current time rather than the sale's time, and movementDate
                // stores today's date.
                header.created = ToDBDateTime.FormatDateTimeAsString(DateTime.Now, false);
                header.type = "I";
                header.mvtNumber = sales_number;
                header.movementDate =  ToDBDateTime.FormatDateAsString(DateTime.Now);
                header.eoiDiscount = sales_payment_discount;
                // The sale's tips1 amount is stored in clientBalanceRisk.
                header.clientBalanceRisk = sales_payment_tips1;
                header.vat = sales_payment_tax;
                header.modeOfPay = "cash";
                header.export = "No";
                header.posWarehouse_id = Session.settings.pos_id;
                header.cashClient_id = sales_payment_client_id;
                header.salesman_id = Session.user_salesman.id;
                header.salesAcc_id = Config.salesAcc_id;
                header.notes = "Local POS Sales";
                header.clientLimit = Convert.ToInt64(client.limit);
                header.clientOverLimit = Convert.ToInt64(client.overLimitAmount);
                header.taxable = "Yes";
                // The hold description typed by the user is what identifies the held sale;
                // hold_btn_Click refuses to save when it is empty.
                header.hold_description = description_txt.Text;
                header.register_number = Session.settings.register_number;

                return header;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return null;
            }
        }

        /// <summary>
        /// Maps one sales line to a hold detail. The caller passes header_id 0 while building and
        /// sets the real id after the header insert. Returns null on failure, which stops the whole
        /// hold.
        /// </summary>
        private SalesDetailHold LoadDetailData(SalesLine salesline, Int64 header_id)
        {
            try
            {
                Item item = Items.LoadRecordByID(Convert.ToInt64(salesline.ItemID));

                SalesDetailHold line = new SalesDetailHold();
                line.header_id = header_id;
                line.company_id = Session.company.id;
                line.item_id = Convert.ToInt64(salesline.ItemID);
                // The string "0" means the line has no warehouse of its own, so the session's
                // default warehouse is used; the zone below follows the same rule.
                if (salesline.WAREHOUSEID != "0")
                    line.warehouse_id = Convert.ToInt64(salesline.WAREHOUSEID);
                else
                    line.warehouse_id = Session.settings.warehouse_id;
                if (salesline.ZONEID != "0")
                    line.zone_id = Convert.ToInt64(salesline.ZONEID);
                else
                    line.zone_id = Session.settings.zone_id;
                // inOut is fixed at -1 for every held line.
                line.inOut = -1;
                line.qty = Convert.ToDouble(salesline.QTY);
                // The unit price is stored unchanged in the FC, LC and SC price columns.
                line.unitPriceFC = Convert.ToDouble(salesline.UP);
                line.unitPriceLC = Convert.ToDouble(salesline.UP);
                line.unitPriceSC = Convert.ToDouble(salesline.UP);
                line.costPriceFC = item.avCostPriceFc.GetValueOrDefault();
                line.costPriceLC = item.avCostPriceLc.GetValueOrDefault();
                line.costPriceSC = item.avCostPriceSc.GetValueOrDefault();
                line.discRate = 0;
                // A line discount in (0, 100] goes into disc1. The sale-level discount is then
                // added as a percentage in disc2, unless the line is fully discounted. Otherwise
                // disc1 holds the sale-level percentage. With total 200 and discount 20 the
                // sale-level rate is 10, so a line discount of 5 gives disc1 5 and disc2 10, while
                // a line discount of 0 gives disc1 10.
                if (Convert.ToDouble(salesline.Discount) > 0 && Convert.ToDouble(salesline.Discount) <= 100)
                {
                    line.disc1 = Convert.ToDouble(salesline.Discount);
                    if (Convert.ToDouble(salesline.Discount) != 100)
                        line.disc2 = sales_payment_total == 0 ? 0 : 100 * (sales_payment_discount / sales_payment_total);
                }
                else
                    line.disc1 = sales_payment_total == 0 ? 0 : 100 * (sales_payment_discount / sales_payment_total);
                line.disc3 = 0;
                line.disc4 = 0;
                line.disc5 = 0;
                line.disc6 = 0;
                line.disc7 = 0;
                line.disc8 = 0;
                line.disc9 = 0;
                line.disc10 = 0;
                // The net multiplier combines both discounts. With total 200, discount 20 and line
                // discount 5, it is (1 - 0.1) * (1 - 0.05) = 0.855. A line discount of 100 gives
                // 0.
                if (sales_payment_total == 0)
                    line.calculatedDisc = 1 - Convert.ToDouble(salesline.Discount) / 100;
                else
                    line.calculatedDisc = (1 - sales_payment_discount / sales_payment_total) * (1 - Convert.ToDouble(salesline.Discount) / 100);
                line.origCalcDisc = 0;
                // The null-conditional plus GetValueOrDefault yields 0 when the item or its
                // vatRate is null.
                line.vatRate = (item?.vatRate).GetValueOrDefault();
                line.batch = Config.default_batch;
                line.batchInput = Config.default_batch_input;
                line.giftCardNumber = salesline.GiftCardNumber;
                line.negativeQtyReason = salesline.NegativeQtyReason;
                line.bundleNumber = salesline.BundleNumber;
                line.bundleName = salesline.BundleName;
                line.itemType = salesline.ITEMTYPE;
                // A RELATEDTO that is empty or "0" leaves relatedTo at its default.
                if (!string.IsNullOrEmpty(salesline.RELATEDTO) && salesline.RELATEDTO != "0")
                {
                    line.relatedTo = Convert.ToInt64(salesline.RELATEDTO);
                }
                // The card number is stamped on the line only when a loyalty card allocation with
                // a nonzero id is attached to the sale.
                if (!string.IsNullOrEmpty(salesPaymentLoyaltyCard.id.ToString()) && salesPaymentLoyaltyCard.id != 0)
                    line.loyaltyCardNumber = salesPaymentLoyaltyCard.cardNbr;
                // mainLineNbr is converted only when the text is non-empty; a non-numeric value
                // would throw and fail the line.
                if (salesline.MainLineNbr != null && !string.IsNullOrEmpty(salesline.MainLineNbr))
                    line.mainLineNbr = Convert.ToInt64(salesline.MainLineNbr);

                return line;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return null;
            }
        }

        /// <summary>
        /// Builds a payment record linked to a movement header. The single amount is written to the
        /// FC, SC and LC columns, and account_id is 0. On failure it returns an empty payment, not
        /// null.
        /// </summary>
        private POSSPRO_Models.SalesPayment LoadPaymentData(Int64 header_id, double amount, string cltPaymentType, string cltPaymentNumber, string cltBankName)
        {
            try
            {
                POSSPRO_Models.SalesPayment line = new POSSPRO_Models.SalesPayment();
                line.company_id = Session.company.id;
                line.stock_mvtheader_id = header_id;
                line.account_id = 0;
                line.amountFC = amount;
                line.amountSC = amount;
                line.amountLC = amount;
                line.cltPaymentType = cltPaymentType;
                line.cltPaymentNumber = cltPaymentNumber;
                line.cltBankName = cltBankName;

                return line;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new POSSPRO_Models.SalesPayment();
            }
        }

        private void sales_payment_back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing without holding leaves the Sales window's lines untouched.
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Maps a non-scannable item line to its hold row. A null input or a failure returns an
        /// empty row rather than null, and the caller inserts whatever is returned.
        /// </summary>
        private SalesDetailNonScannableItemHold LoadDetailDataNonScannable(NonScannableItemLine nonScannableItemLine, long header_id)
        {
            try
            {

                if (nonScannableItemLine == null)
                    return new SalesDetailNonScannableItemHold();
                Item item = Items.LoadRecordByID(Convert.ToInt64(nonScannableItemLine.item_id));

                SalesDetailNonScannableItemHold line = new SalesDetailNonScannableItemHold
                {
                    header_id = header_id,
                    company_id = Session.company.id,
                    item_id = Convert.ToInt64(nonScannableItemLine.item_id),
                    itemCode = nonScannableItemLine?.UPC ?? "",
                    description = nonScannableItemLine.description,
                    qty = nonScannableItemLine.qty,
                    unitPriceLC = nonScannableItemLine.up,
                    vatRate = (item?.vatRate).GetValueOrDefault(),
                    notes = nonScannableItemLine.notes,
                    mainLineNbr = nonScannableItemLine.mainLineNbr

                };

                return line;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new SalesDetailNonScannableItemHold();
            }
        }

        private void hold_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The IsEnabled check and the immediate disable keep a second click from starting
                // a second hold while this one runs.
                if (hold_btn.IsEnabled)
                {
                    hold_btn.IsEnabled = false;
                    // An empty description stops the hold; the button is re-enabled so the user
                    // can type one and retry.
                    if (!(description_txt.Text.Length > 0))
                    {
                        description_txt.Focus();
                        Message.Notify("Fill Description", "Warning", ToastNotificationType.Warning);
                        hold_btn.IsEnabled = true;
                        return;
                    }
                    hold_btn.IsEnabled = false;

                    SalesHeaderHold header = LoadHeaderData();
                    List<SalesDetailHold> details = new List<SalesDetailHold>();
                    // Every detail is built before any insert, so a failure in one line leaves the
                    // database untouched.
                    foreach (SalesLine line in saleslines)
                        details.Add(LoadDetailData(line, 0));
                    // A header or line that could not be built has already been reported, so
                    // nothing is written.
                    if (header == null || details.Contains(null))
                    {
                        hold_btn.IsEnabled = true;
                        return;
                    }
                    // InsertRecord returns a dictionary; number_of_affected_rows tells whether the
                    // header was written, and inserted_id carries its new key.
                    Dictionary<string, Int64> result = SalesHeadersHold.InsertRecord(header);
                    if (result["number_of_affected_rows"] > 0)
                    {
                        header_id = result["inserted_id"];
                        // Details are inserted only after the header exists, so each one can carry
                        // the real header id instead of the 0 used while building.
                        foreach (SalesDetailHold detail in details)
                        {
                                detail.header_id = header_id;
                                SalesDetailsHold.InsertRecord(detail);
                            
                        }

                        // Non-scannable lines are built and inserted one at a time with the new
                        // header id, after all regular details.
                        if (nonScannableItemLines.Count > 0)
                        {
                            foreach (NonScannableItemLine nonScannableItemLine in nonScannableItemLines)
                                SalesDetailNonScannableItemsHold.InsertRecord(LoadDetailDataNonScannable(nonScannableItemLine, header_id));
                        }

                        Message.Notify("Sales Placed on Hold!", "Success", ToastNotificationType.Success);
                        // Clearing the shared collection empties the Sales window's lines, so the
                        // held sale is not left on screen.
                        saleslines.Clear();

                        // The owner must be the Sales window. Any other owner makes the cast
                        // throw, which the catch below reports after the dialog has already
                        // closed.
                        this.Close();
                        ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).NewSales(true, true);
                    }
                    else
                    {
                        Message.Notify("Insert Operation Failed", "Error", ToastNotificationType.Error);
                        hold_btn.IsEnabled = true;
                        return;
                    }

                    // Re-enabling here is reached only on the success path, after the dialog has
                    // been closed.
                    hold_btn.IsEnabled = true;

                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // The button is re-enabled after any exception so the user can try again.
                hold_btn.IsEnabled = true;
            }
        }
    }
}
