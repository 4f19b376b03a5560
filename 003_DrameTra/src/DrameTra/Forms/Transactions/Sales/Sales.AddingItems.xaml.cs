/*
 * Adds sale lines of four kinds (gift card, gasoline, bundled and ordinary items) to the shared
 * `saleslines` collection, opens the item and customer search dialogs, and gates the move to the
 * payment form. Every add method runs the same sequence: a legal-age check, building the price
 * text shown in the grid, appending a `SalesLine`, pushing the lines to the optional customer
 * display, recalculating totals, scrolling to the new row and refocusing the UPC box. Other forms
 * receive data through `Session` session and flash variables rather than parameters. Before the
 * payment form opens, `OpenPaymentForm` runs a chain of validations and then `ApplyMixandMatch`,
 * which groups lines sharing a mix-and-match rule code and proposes per-line discounts.
 */
using ZALTEVIK;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using POSSPRO_Verifone;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Label = System.Windows.Controls.Label;
using TextBox = System.Windows.Controls.TextBox;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for Sales.xaml
    /// </summary>
    public partial class Sales : Window
    {
        #region Sales Functions

        /// <summary>
        /// Builds the line from the item template held in `Session.gift_card_item`. The caller
        /// supplies the card number and amount. The amount becomes the unit price, and the card
        /// number is prefixed in brackets to the item name, so card "1234" gives a description
        /// starting with "[1234] ".
        /// </summary>
        public void AddGiftCardItemToGrid(string cardNumber, double cardAmount)
        {
            try
            {

                // When the age check fails, the UPC box is cleared and refocused and no line is
                // added. The other add methods handle a failed check the same way.
                if (!IsLegalAgeValidated(Session.gift_card_item))
                {
                    upc_txt.Text = null;
                    upc_txt.Focus();
                    return;
                }

                // The EBT suffix is always empty for gift cards, so the grid never shows "(EBT)"
                // on them, even though `IsEbt` is still copied onto the line.
                string EBT = "";

                // Grid price text has two decimals, plus " (T)" when the capitalised VAT flag is
                // "Yes". For example, an amount of 25 on a taxable item shows "25.00 (T)".
                string UPInGrid = StringManipulation.FirstCharToUpper(Session.gift_card_item.vat) == "Yes"
                    ? cardAmount.ToString("N2") + " (T)" + EBT
                    : cardAmount.ToString("N2") + EBT;

                // VATRate is "0" when the VAT flag is "No". Otherwise it is the item's rate
                // formatted to two decimals, or "0.00" when the rate is null. The same rule is
                // used in every add method.
                saleslines.Add(
                    new SalesLine()
                    {
                        ItemID = Session.gift_card_item.id.ToString(),
                        UPC = Session.gift_card_item.barCode,
                        Description = "[" + cardNumber + "] " + Session.gift_card_item.name,
                        UP = cardAmount.ToString("N2"),
                        UPInGrid = UPInGrid,
                        QTY = "1.00",
                        Taxable = StringManipulation.FirstCharToUpper(Session.gift_card_item.vat),
                        Unit = Session.gift_card_item.unit,
                        Discount = "0.00",
                        GiftCardNumber = cardNumber,
                        ITEMTYPE = "GiftCard",
                        TOTAL = (Convert.ToDouble("1.00") * Convert.ToDouble(Session.gift_card_item.sellingPriceSc)).ToString("N2"),
                        MainLineNbr = null,
                        AvCostPriceSc = Session.gift_card_item.avCostPriceSc.ToString(),
                        AvCostPriceLc = Session.gift_card_item.avCostPriceLc.ToString(),
                        AvCostPriceFc = Session.gift_card_item.avCostPriceFc.ToString(),
                        VATRate = StringManipulation.FirstCharToUpper(Session.gift_card_item.vat) != "No" ? (Session.gift_card_item.vatRate?.ToString("N2") ?? "0.00") : "0",
                        ImageUrl = FilesAndFolders.GetDefaultImageOrImage(Session.gift_card_item.itemPhoto),
                        IsEbt = Session.gift_card_item.isEbt
                    });

                // The customer display is optional and receives the whole collection.
                // CalculateTotals runs after the Add so that the totals include the new line.
                customerDisplay?.SetSalesLines(saleslines);
                CalculateTotals();

                // Index Count - 1 is the line just appended, so the grid scrolls to show it.
                UIDatagridHelper.ScrollDatagridIntoView(this.SalesDataGrid, saleslines.Count - 1);

                upc_txt.Text = "";
                upc_txt.Focus();

                //Move Focus back to this form if the Message creates loss of focus
                this.Focus();

                //Move Focus to UPC after every addition of Item
                upc_txt.Focus();
            }
            catch (Exception err)
            {
                // Errors are logged and the full exception text is shown, with the method name in
                // the title. Nothing is rethrown, so a failure after the Add leaves the line in
                // the collection.
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return;
            }
        }

        /// <summary>
        /// The caller supplies the unit price and quantity. Both are kept to four decimals, unlike
        /// the other line kinds. The zone, warehouse and pump ids are stored as strings, with the
        /// pump id in RELATEDTO.
        /// </summary>
        public void AddGasolineItemToGrid(Item item, double UP, double QTY, long zone_id, long warehouse_id, long pump_id, string negativeQtyReason = "")
        {
            try
            {

                if (!IsLegalAgeValidated(item))
                {
                    upc_txt.Text = null;
                    upc_txt.Focus();
                    return;
                }

                // The " (EBT)" marker is added only when isEbt is non-empty and not "0" and the
                // stock parameter ebtActive is "1"; all three conditions must hold.
                string EBT =
                    (!string.IsNullOrEmpty(item.isEbt) && (item.isEbt != "0") && ("1" == Session.stock_parameters.ebtActive)) ? " (EBT)" : "";

                // Four-decimal price text, for example UP 3.4999 on a taxable EBT item shows
                // "3.4999 (T) (EBT)".
                string UPInGrid = StringManipulation.FirstCharToUpper(item.vat) == "Yes"
                    ? UP.ToString("N4") + " (T)" + EBT
                    : UP.ToString("N4") + EBT;

                // TOTAL multiplies the four-decimal rounded values and formats the product to four
                // decimals. For example, QTY 10.123456 becomes 10.1235, and times UP 3.4999 that
                // gives "35.4312".
                saleslines.Add(
                    new SalesLine()
                    {
                        ItemID = item.id.ToString(),
                        UPC = item.barCode,
                        Description = item.name,
                        UP = UP.ToString("N4"),
                        UPInGrid = UPInGrid,
                        QTY = QTY.ToString("N4"),
                        Taxable = StringManipulation.FirstCharToUpper(item.vat),
                        Unit = item.unit,
                        Discount = "0.00",
                        TOTAL = (Convert.ToDouble(QTY.ToString("N4")) * Convert.ToDouble(UP.ToString("N4"))).ToString("N4"),
                        WAREHOUSEID = warehouse_id.ToString(),
                        ITEMTYPE = "Gasoline",
                        ZONEID = zone_id.ToString(),
                        RELATEDTO = pump_id.ToString(),
                        MainLineNbr = null,
                        AvCostPriceSc = item.avCostPriceSc.ToString(),
                        AvCostPriceLc = item.avCostPriceLc.ToString(),
                        AvCostPriceFc = item.avCostPriceFc.ToString(),
                        VATRate = StringManipulation.FirstCharToUpper(item.vat) != "No" ? (item.vatRate?.ToString("N2") ?? "0.00") : "0",
                        NegativeQtyReason = negativeQtyReason,
                        ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto),
                        IsEbt = item.isEbt
                    });

                // Same refresh order as the other add methods: display, totals, then scroll to the
                // last row.
                customerDisplay?.SetSalesLines(saleslines);
                CalculateTotals();

                UIDatagridHelper.ScrollDatagridIntoView(this.SalesDataGrid, saleslines.Count - 1);

                //Move Focus back to this form if the Message creates loss of focus
                this.Focus();

                //Move Focus to UPC after every addition of Item
                upc_txt.Text = "";
                // The UPC box is cleared and refocused after the form regains focus, so the next
                // scan goes into it.
                upc_txt.Focus();
            }
            catch (Exception err)
            {
                // The error is logged and shown, and the method returns without rethrowing.
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return;
            }
        }

        /// <summary>
        /// Bundled lines are priced at the item's sellingPriceSc, with the discount, bundle name
        /// and bundle number given by the caller. They are marked MMISkip, but ApplyMixandMatch
        /// resets MMISkip to false on every line before it runs.
        /// </summary>
        public void AddBundledItemToGrid(Item item, double qty, double discount, string bundleName, string bundleNumber)
        {
            try
            {
                // A bundle component that fails the age check is dropped on its own, without
                // stopping the caller.
                if (!IsLegalAgeValidated(item))
                {
                    upc_txt.Text = null;
                    upc_txt.Focus();
                    return;
                }

                // The EBT marker uses the same three-part condition as the gasoline and ordinary
                // lines.
                string EBT =
                    (!string.IsNullOrEmpty(item.isEbt) && (item.isEbt != "0") && ("1" == Session.stock_parameters.ebtActive)) ? " (EBT)" : "";

                // The grid price comes from the item's own sellingPriceSc, formatted to two
                // decimals.
                string UPInGrid = StringManipulation.FirstCharToUpper(item.vat) == "Yes"
                    ? item.sellingPriceSc.ToString("N2") + " (T)" + EBT
                    : item.sellingPriceSc.ToString("N2") + EBT;

                // Convert.ToInt64 throws on bundle-number text that is not numeric, which lands in
                // the catch below with no line added. TOTAL is quantity times price after both are
                // rounded to two decimals.
                saleslines.Add(
                    new SalesLine()
                    {
                        ItemID = item.id.ToString(),
                        UPC = item.barCode,
                        Description = item.name,
                        UP = item.sellingPriceSc.ToString("N2"),
                        UPInGrid = UPInGrid,
                        QTY = qty.ToString("N2"),
                        Taxable = StringManipulation.FirstCharToUpper(item.vat),
                        Unit = item.unit,
                        Discount = discount.ToString("N2"),
                        TOTAL = (Convert.ToDouble(qty.ToString("N2")) * Convert.ToDouble(item.sellingPriceSc.ToString("N2"))).ToString("N2"),
                        ITEMTYPE = "BundledItem",
                        MainLineNbr = null,
                        AvCostPriceSc = item.avCostPriceSc.ToString(),
                        AvCostPriceLc = item.avCostPriceLc.ToString(),
                        AvCostPriceFc = item.avCostPriceFc.ToString(),
                        VATRate = StringManipulation.FirstCharToUpper(item.vat) != "No" ? (item.vatRate?.ToString("N2") ?? "0.00") : "0",
                        NegativeQtyReason = "",
                        ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto),
                        IsEbt = item.isEbt,
                        MMISkip = true,
                        BundleNumber = Convert.ToInt64(bundleNumber),
                        BundleName = bundleName
                    });

                // Display, totals and scroll are refreshed after each component line, not once per
                // bundle.
                customerDisplay?.SetSalesLines(saleslines);
                CalculateTotals();

                UIDatagridHelper.ScrollDatagridIntoView(this.SalesDataGrid, saleslines.Count - 1);

                //Move Focus back to this form if the Message creates loss of focus
                this.Focus();

                //Move Focus to UPC after every addition of Item
                upc_txt.Text = "";
                // The UPC box is cleared and refocused for the next scan.
                upc_txt.Focus();
            }
            catch (Exception err)
            {
                // The error is logged and shown, and the method returns without rethrowing.
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return;
            }
        }

        /// <summary>
        /// Adds an ordinary, deli, non-scannable or sub-line item. The unit price is either the
        /// caller's override or is looked up from the discount matrix. The item may instead be
        /// handed to the bundle form, in which case no line is added here.
        /// </summary>
        public void AddItemToGrid(Item item, bool OverwriteDiscMatrix, double RetailUPOverwriteDiscMatrix, double QTY, string ItemType = "", NonScannableItemLine nonScannableItemLine = null, string mainLineNumber = null, string negativeQtyReason = "")
        {
            try
            {

                // Age validation comes first, before any price lookup.
                if (!IsLegalAgeValidated(item))
                {
                    upc_txt.Text = null;
                    upc_txt.Focus();
                    return;
                }

                double UP = 0;
                double Discount = 0;

                // When OverwriteDiscMatrix is set, the caller's price is used as is and Discount
                // stays 0.
                if (OverwriteDiscMatrix)
                {
                    UP = RetailUPOverwriteDiscMatrix;
                }
                else
                {
                    // A client id is sent to the lookup only when a loyalty card is loaded (card
                    // id not 0); otherwise 0 is passed.
                    long loginClientId = salesLoyaltyCard.id == 0 ? 0 : sales_client_id;

                    // The lookup returns a dictionary, and both the "item" and
                    // "discSellpriceMatrix" keys are needed below.
                    Dictionary<string, dynamic> tuple = Items.LoadItemWithDiscountByUPCorSKU(item.barCode, Session.company.id, loginClientId);

                    // If either key is missing, an error toast is shown and the UPC box is
                    // cleared, and the method returns without adding a line.
                    if (!tuple.ContainsKey("item") || !tuple.ContainsKey("discSellpriceMatrix"))
                    {
                        Message.Notify("Item Information Cannot be Found", "Error", ToastNotificationType.Error);
                        upc_txt.Text = "";
                        upc_txt.Focus();
                        upc_txt.Text = "";
                        upc_txt.Focus();
                        return;
                    }


                    Item itemWithPrices = tuple["item"];
                    DiscSellpriceMatrix discSellpriceMatrix = tuple["discSellpriceMatrix"];

                    // A null matrix discount or selling price is treated as 0.
                    Discount = discSellpriceMatrix.discount ?? 0;
                    var mixmatchSellingPrice = discSellpriceMatrix.sellingPrice ?? 0;
                    // A non-zero matrix selling price wins, and zero falls back to the looked-up
                    // item's sellingPriceSc. For example, a matrix price of 2.50 gives UP 2.50,
                    // while a null price gives the item's own price.
                    UP = !string.IsNullOrEmpty(mixmatchSellingPrice.ToString()) && (mixmatchSellingPrice != 0) ? mixmatchSellingPrice : Convert.ToDouble(itemWithPrices.sellingPriceSc);
                }

                // When the flash variable is "true" and the item belongs to a bundle, the item,
                // its discount and the next bundle number are stored as flash data. The BundleItem
                // form then opens and this method returns without adding a line.
                if (("true" == Session.GetFlashVariable("ApplyBundlesForSelectedItem")) && BundleItems.ItemExistsInBundles(item.id))
                {
                    Session.SetFlashObject("bundledItemSelected", item);
                    Session.SetFlashVariable("bundledItemDiscount", Discount.ToString());

                    // The next bundle number is the highest BundleNumber on any line plus one, or
                    // 1 for an empty sale. For example, existing numbers 0, 0 and 2 give 3.
                    long nextbundleNum = saleslines.Count > 0 ? (saleslines.Max(s => s.BundleNumber) + 1) : 1;
                    Session.SetFlashVariable("bundledItemNextNumber", nextbundleNum.ToString());

                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.BundleItem.BundleItem", this, false);
                    return;
                }

                string EBT =
                    (!string.IsNullOrEmpty(item.isEbt) && (item.isEbt != "0") && ("1" == Session.stock_parameters.ebtActive)) ? " (EBT)" : "";

                // Two-decimal price text with the " (T)" and EBT suffixes, the same as the other
                // line kinds.
                string UPInGrid = StringManipulation.FirstCharToUpper(item.vat) == "Yes"
                    ? UP.ToString("N2") + " (T)" + EBT
                    : UP.ToString("N2") + EBT;

                // Deli quantities are shown with five decimals, but TOTAL always uses the
                // two-decimal quantity. For example, QTY 1.23456 at UP 4.00 shows "1.23456" with a
                // TOTAL of 1.23 × 4.00 = "4.92".
                saleslines.Add(
                    new SalesLine()
                    {
                        ItemID = item.id.ToString(),
                        UPC = item.barCode,
                        Description = item.name,
                        UP = UP.ToString("N2"),
                        UPInGrid = UPInGrid,
                        QTY = ItemType == "DeliItem" ? QTY.ToString("N5") : QTY.ToString("N2"),
                        Taxable = StringManipulation.FirstCharToUpper(item.vat),
                        Unit = item.unit,
                        Discount = Discount.ToString("N2"),
                        TOTAL = (Convert.ToDouble(QTY.ToString("N2")) * Convert.ToDouble(UP.ToString("N2"))).ToString("N2"),
                        ITEMTYPE = ItemType,
                        MainLineNbr = mainLineNumber,
                        AvCostPriceSc = item.avCostPriceSc.ToString(),
                        AvCostPriceLc = item.avCostPriceLc.ToString(),
                        AvCostPriceFc = item.avCostPriceFc.ToString(),
                        VATRate = StringManipulation.FirstCharToUpper(item.vat) != "No" ? (item.vatRate?.ToString("N2") ?? "0.00") : "0",
                        NegativeQtyReason = negativeQtyReason,
                        ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto),
                        IsEbt = item.isEbt
                    });

                // The non-scannable detail is recorded only when one is passed and the type is
                // exactly "NonScannableItem". The list itself may be null.
                if (nonScannableItemLine != null && ItemType == "NonScannableItem") nonScannableItemLines?.Add(nonScannableItemLine);

                // Display, totals and scroll are refreshed after the line is added.
                customerDisplay?.SetSalesLines(saleslines);
                CalculateTotals();

                UIDatagridHelper.ScrollDatagridIntoView(this.SalesDataGrid, saleslines.Count - 1);

                upc_txt.Text = "";
                upc_txt.Focus();

                //Move Focus back to this form if the Message creates loss of focus
                this.Focus();

                //Move Focus to UPC after every addition of Item
                upc_txt.Focus();
            }
            catch (Exception err)
            {
                // The error is logged and shown, and the method returns without rethrowing.
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return;
            }
        }

        /// <summary>
        /// Opens the item list as a modal dialog for picking an item into this sale. The button
        /// stays disabled while the dialog is open.
        /// </summary>
        private async void search_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking IsEnabled ignores a second click that arrives while the first is still
                // awaiting the animation.
                if (search_items_btn.IsEnabled)
                {
                    search_items_btn.IsEnabled = false;

                    // Call the animation asynchronously
                    await System.Threading.Tasks.Task.Run(() => Application.Current.Dispatcher.Invoke(
                        new Action(() => AnimateCloseSliders())));

                    // This session flag tells the item list it was opened to select an item for
                    // the sale.
                    Session.SetSessionVariable("selectItemInSales", "true");

                    DrameTra.Forms.BasicInformation.Items.ItemsList itemslist = new DrameTra.Forms.BasicInformation.Items.ItemsList();
                    itemslist.Owner = this;
                    itemslist.search_items_txt.Focus();
                    // ShowDialog blocks until the list closes, and only then is the button
                    // re-enabled.
                    itemslist.ShowDialog();

                    search_items_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                // The button is re-enabled on failure so it is not left disabled.
                search_items_btn.IsEnabled = true;
                return;
            }
        }

        /// <summary>
        /// Same flow as the item search. The customer list is opened modally with the current sale
        /// lines passed through the "salesLines" flash object.
        /// </summary>
        private async void search_customers_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (search_customers_btn.IsEnabled)
                {
                    // Disabling the button blocks re-entry while the animation and dialog run.
                    search_customers_btn.IsEnabled = false;

                    // Call the animation asynchronously
                    await System.Threading.Tasks.Task.Run(() => Application.Current.Dispatcher.Invoke(
                        new Action(() => AnimateCloseSliders())));

                    // This flag marks the customer list as selecting a client for the sale. The
                    // lines go along as flash data.
                    Session.SetSessionVariable("selectClientInSales", "true");
                    Session.SetFlashObject("salesLines", saleslines);

                    DrameTra.Forms.BasicInformation.Clients.ClientsList customerslist = new DrameTra.Forms.BasicInformation.Clients.ClientsList();
                    customerslist.Owner = this;
                    customerslist.search_clients_txt.Focus();
                    // The button is re-enabled only after the modal dialog closes.
                    customerslist.ShowDialog();
                    search_customers_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                // The button is re-enabled on failure.
                search_customers_btn.IsEnabled = true;
                return;
            }
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure with a toast: valid client,
        /// client and cash group exist, non-negative total (unless allowed), at least one line, at
        /// least one non-zero quantity, discount validation, and no end-of-invoice discount with
        /// typed lines. Only then does it log the payment, apply mix and match, and open the
        /// payment form.
        /// </summary>
        private void OpenPaymentForm()
        {
            try
            {

                // Client validity is checked before existence, so a bad selection gets its own
                // message.
                if (!ClientIsValid())
                {
                    Message.Notify("Cusomter Selection is not Valid. Please select an existing Customer", "Error", ToastNotificationType.Error);
                    customer_txt.Focus();
                    return;
                }

                if (!ClientAndCashClientExist(sales_client_id))
                {
                    Message.Notify("Selected Client or Cash Group Not Found" + Environment.NewLine +"Please Delete Synched Data with POS from the ERP and Sync Before Trying Again", "Client/Cash Group Not Found", ToastNotificationType.Error);
                    customer_txt.Focus();
                    return;
                }

                // Unless the preference value is exactly "yes", the total plus the allowance must
                // not be below zero. For example, a total of -5.00 with an allowance of 8.00 gives
                // 3.00, which passes. With an allowance of 0, the plain message is shown.
                if (preferences["NegativeSalesAllowed"].preferenceValue != "yes")
                {
                    if (((Convert.ToDouble(sales_general_total) + amountAllowedNegativeToReachPayment) < 0))
                    {
                        if (amountAllowedNegativeToReachPayment == 0)
                        {
                            Message.Notify("Sales General Total cannot be Negative", "Error", ToastNotificationType.Error);
                        }
                        else
                        {
                            Message.Notify("Sales General Total Excluding Lottery and Scratch Ticket Payouts cannot be Negative", "Error", ToastNotificationType.Error);
                        }
                        return;
                    }
                }

                // An empty sale is rejected before the quantity filter runs.
                if (!(saleslines.Count > 0))
                {
                    Message.Notify("Cannot Continue with Empty Sales", "Error", ToastNotificationType.Error);
                    upc_txt.Focus();
                    return;
                }

                // Lines whose QTY text is exactly "0.00", "0" or empty are left out. ToList
                // materialises the remaining lines so they can be counted.
                IEnumerable<SalesLine> onlysaleslines = saleslines.Where(x => x.QTY != "0.00" && x.QTY != "0" && x.QTY != "");
                List<SalesLine> onlysaleslinesCopy = onlysaleslines.ToList();

                if (!(onlysaleslinesCopy.Count > 0))
                {
                    Message.Notify("Cannot Continue with Sales when no Item Has Quanity Different than Zero", "Error", ToastNotificationType.Error);
                    upc_txt.Focus();
                    return;
                }

                // DiscountValidation returns "Valid" on success. Any other string is shown as the
                // error text.
                string DiscountValidationResult = DiscountValidation();

                if (DiscountValidationResult != "Valid")
                {
                    Message.Notify(DiscountValidationResult, "Discount Error", ToastNotificationType.Error);
                    return;
                }

                if (Convert.ToDouble(discount_txt.Text) > 0)
                {
                    foreach (var line in saleslines)
                    {
                        if (line.ITEMTYPE != "")
                        {
                            Message.Notify("End of Invoice Discount is Not Allowed when " + StringManipulation.AddSpacesBeforeCapitals(line.ITEMTYPE) + " Items Exist in the Sales", "Error",
                                           ToastNotificationType.Error);
                            return;
                        }
                    }
                }

                // The loader stays open across three steps run in order: payment logs, then mix
                // and match (which can change lines), then opening the payment form.
                Loaders.Loader loader = UILoader.OpenLoader(this, "Processing Payment...");
                loader.SetDescription("Creating Payment Logs...");
                CreateLogPayment();
                loader.SetDescription("Applying Mix and Match...");
                ApplyMixandMatch();
                loader.SetDescription("Opening Payment Form...");
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.SalesPayment.SalesPayment", this, false, true);
                UILoader.CloseLoader(this, loader);

            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return;
            }

        }

        /// <summary>
        /// Groups lines that share an MMIRuleCode into sets of MMIRequiredQTY units, taking the
        /// highest effective price first. For each full set whose summed UP exceeds MMIPrice, it
        /// records a discount for every line in the set. The sales lines are changed only if
        /// GenerateUserMessage returns true.
        /// </summary>
        private void ApplyMixandMatch()
        {
            try
            {
                // Holds pairs of entries per matched line: "salesLine-..." maps to the line and
                // "Discount-..." maps to its new discount percentage.
                Dictionary<string, dynamic> newlinestodisplaycheckifexists = new Dictionary<string, dynamic>();

                // Random numbers only build the dictionary keys. One number per set ties its
                // entries together, and a second number per entry keeps the keys apart.
                Random numberUnique = new Random();

                foreach (var sline in saleslines)
                {
                    // Every line starts with its full quantity remaining and no skip mark, which
                    // also clears marks set earlier, including on bundled lines.
                    sline.MMIRemainingQTY = Convert.ToDouble(sline.QTY);
                    sline.MMISkip = false;
                }

                int trackerIndex = 0;

                foreach (var sline in saleslines)
                {
                    trackerIndex++;

                    if (sline.MMISkip)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(sline.MMIRuleCode))
                    {
                        continue;
                    }

                    // trackerIndex has already been incremented, so Skip passes over the current
                    // line and everything before it. For the first line, Skip(1) starts at the
                    // second line.
                    foreach (var othersline in saleslines.Skip(trackerIndex))
                    {
                        if (othersline.MMISkip)
                        {
                            continue;
                        }

                        if (string.IsNullOrEmpty(othersline.MMIRuleCode))
                        {
                            // Lines without a rule code are marked so the outer loop skips them
                            // quickly.
                            othersline.MMISkip = true;
                            continue;
                        }

                        if (othersline.MMIRuleCode != sline.MMIRuleCode)
                        {
                            continue;
                        }

                        // Every line of this rule with a positive quantity takes part, including
                        // lines already marked skip.
                        List<SalesLine> mixandmatchlines = saleslines.Where(r => r.MMIRuleCode == sline.MMIRuleCode
                                                                               && Convert.ToDouble(r.QTY) > 0).ToList();

                        List<string> allItems = mixandmatchlines
                            .Select(x => x.ItemID)
                            .Distinct().ToList();

                        // The number of distinct items must reach the required count. For example,
                        // a rule needing 3 with only two distinct items never matches, whatever
                        // the quantities, and all its lines are marked.
                        if (allItems.Count < (Convert.ToDouble(sline.MMIRequiredQTY)))
                        {
                            foreach (SalesLine sl in mixandmatchlines)
                            {
                                sl.MMISkip = true;
                            }
                            continue;
                        }

                        bool ruleFinished = false;

                        while (true)
                        {
                            // Identifies this set in the dictionary keys.
                            long uniqueNumber = numberUnique.Next();

                            // Orders lines by unit price after their existing discount. For
                            // example, UP 10.00 at 20% (8.00) ranks below UP 9.00 at 0%.
                            List<SalesLine> mixandmatchlinesOrdered = mixandmatchlines
                                .OrderByDescending(x => (Convert.ToDouble(x.UP) * (1.00 - Convert.ToDouble(x.Discount) / 100.00))).ToList();
                            List<SalesLine> matchedsalesline = new List<SalesLine>();

                            mixandmatchlinesOrdered = mixandmatchlinesOrdered.Where(x => x.MMIRemainingQTY > 0).ToList();

                            //Remove same item lines to avoid same item being part of different lines with required qty
                            long prevID = 0;
                            // Walks the list from the end and removes a line when the line after
                            // it has the same ItemID. Each adjacent run of one item keeps only its
                            // last entry, so an item fills at most one slot per set.
                            for (int i = mixandmatchlinesOrdered.Count - 1; i >= 0; i--)
                            {
                                if ((Convert.ToInt64(mixandmatchlinesOrdered[i].ItemID) == prevID))
                                {
                                    mixandmatchlinesOrdered.RemoveAt(i);
                                }
                                else
                                {
                                    prevID = Convert.ToInt64(mixandmatchlinesOrdered[i].ItemID);
                                    continue;
                                }
                            }

                            bool noMoreToUse = true;

                            // Takes one unit from each line in order until the set reaches the
                            // required count.
                            foreach (SalesLine smline in mixandmatchlinesOrdered)
                            {
                                if (smline.MMIRemainingQTY > 0)
                                {
                                    matchedsalesline.Add(smline);
                                    smline.MMIRemainingQTY--;
                                    noMoreToUse = false;
                                }
                                if (Convert.ToDouble(matchedsalesline.Count) == Convert.ToDouble(sline.MMIRequiredQTY))
                                {
                                    break;
                                }
                            }

                            // A full set is required. A short set means the rule's quantities are
                            // used up.
                            if ((Convert.ToDouble(matchedsalesline.Count) == Convert.ToDouble(sline.MMIRequiredQTY)))
                            {
                                // The sum uses plain UP, ignoring any existing line discount.
                                double TotalMixandMatch = matchedsalesline.Sum(x => (Convert.ToDouble(x.UP)));

                                // If the set already costs no more than the rule price, no
                                // discount applies and the rule ends.
                                if (TotalMixandMatch <= Convert.ToDouble(sline.MMIPrice))
                                {
                                    foreach (SalesLine sl in mixandmatchlinesOrdered)
                                    {
                                        sl.MMISkip = true;
                                    }
                                    ruleFinished = true;
                                    break;
                                }
                                else
                                {
                                    if (noMoreToUse)
                                    {
                                        break;
                                    }

                                    // The discount percentage brings the set's total down to the
                                    // rule price. For example, UPs 3.00 and 2.00 total 5.00, and a
                                    // price of 4.00 gives 20.00% on each line.
                                    double newdiscount = Math.Round(100.00 * (1.00 - Convert.ToDouble(sline.MMIPrice) / TotalMixandMatch), 2);

                                    foreach (SalesLine smline in matchedsalesline)
                                    {
                                        // Every matched line gets a line entry and a discount
                                        // entry. A line that fills several sets appears once per
                                        // set.
                                        newlinestodisplaycheckifexists.Add("salesLine-" + uniqueNumber.ToString() + "*" + numberUnique.Next().ToString(), smline);
                                        newlinestodisplaycheckifexists.Add("Discount-" + uniqueNumber.ToString() + "*" + numberUnique.Next().ToString(), newdiscount);
                                    }

                                    // Marks are set, but the while loop keeps forming sets from
                                    // the remaining quantities. For example, item A with qty 3 and
                                    // item B with qty 2, needing 2, give two sets and then stop,
                                    // because only A is left.
                                    foreach (SalesLine sl in mixandmatchlinesOrdered)
                                    {
                                        sl.MMISkip = true;
                                    }
                                }
                            }

                            else
                            {
                                // With too few units left for a set, the lines are marked and the
                                // rule ends.
                                foreach (SalesLine sl in mixandmatchlinesOrdered)
                                {
                                    sl.MMISkip = true;
                                }
                                ruleFinished = true;
                                break;
                            }
                        }

                        // Once the rule ends, the remaining later lines are not scanned. Their
                        // marks make the outer loop skip them.
                        if (ruleFinished)
                        {
                            break;
                        }
                    }

                }

                // Nothing is shown or changed when no set earned a discount.
                if (newlinestodisplaycheckifexists.Count > 0)
                {
                    // If GenerateUserMessage returns false, the method returns and the lines are
                    // left untouched.
                    if (!GenerateUserMessage(newlinestodisplaycheckifexists))
                    {
                        return;
                    }

                    // The current lines are saved before the discounts are applied to them.
                    SaveSalesLinesBeforeMixAndMatch();
                    ApplyMixAndMatchChangesToSales(newlinestodisplaycheckifexists);
                }



            }
            catch (Exception err)
            {
                // The error is logged and shown. Lines already changed by the earlier marking
                // steps stay changed.
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return;
            }
        }

        #endregion Sales Functions
    }
}
