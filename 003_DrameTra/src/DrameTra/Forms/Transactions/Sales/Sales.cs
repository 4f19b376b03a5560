/*
 * Handles item entry for the sales window. Codes typed into the UPC box, sent by a scanner
 * callback or supplied by the gift card shortcut all go through AddItemToGridIfValid. That method
 * moves onto the UI dispatcher, refuses entry in return mode and looks the code up with its price
 * matrix. It then either adds a SalesLine or hands the item to a specialised form, and unknown
 * codes are tried as deli scale barcodes before the non-scannable item form opens. Child forms
 * exchange data through Session flash variables and objects, which are read right after
 * UIFormsHelper.OpenForm returns.
 */
using DrameTra.Forms.Transactions.SalesCustomerDisplay;
using DrameTra.Forms.Transactions.ScaleACS15JZS;
using DrameTra.Forms.Transactions.ScaleZebraMP7000;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using static MP7000.MP7000ScannerScale;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for Sales.xaml
    /// </summary>
    public partial class Sales : Window
    {
        /// <summary>
        /// Sends the configured gift card item's barcode through the normal entry path, so it gets
        /// the same validation and routing as a scanned code; the box is then cleared and refocused
        /// for the next entry.
        /// </summary>
        private void SimulateGiftCardItemFilled()
        {
            try
            {
                upc_txt.Text = Session.gift_card_item.barCode;

                AddItemToGridIfValid(upc_txt.Text);

                upc_txt.Text = "";
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Entry point for scanned barcodes: the text goes into the UPC box and then through
        /// AddItemToGridIfValid on the calling thread, which does its own switch to the UI
        /// dispatcher.
        /// </summary>
        public void SimulateScannerItemFilled(String barcode, String symbology)
        {
            try
            {
                string upc = barcode;
                upc_txt.Text = upc;

                AddItemToGridIfValid(upc_txt.Text);

                upc_txt.Text = "";
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void upc_txt_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Enter with non-blank text starts a lookup; IsNullOrWhiteSpace already
                // covers the empty case, so a box holding only spaces is ignored.
                if (e.Key == Key.Enter && !string.IsNullOrEmpty(upc_txt.Text) && !string.IsNullOrWhiteSpace(upc_txt.Text))
                {
                    // The text is copied into a local before the box is cleared, because the
                    // background task runs later and would otherwise read the emptied box.
                    string upc = upc_txt.Text;
                    // Task.Run keeps the key handler from waiting on the lookup; errors raised
                    // inside it are handled by AddItemToGridIfValid's own catch, not the one
                    // below.
                    Task.Run(() => AddItemToGridIfValid(upc));
                    upc_txt.Text = "";
                    upc_txt.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Classifies an item for special handling. The checks run in sequence and later matches
        /// overwrite earlier ones, so gasoline outranks the fixed special items and both prize sub
        /// groups outrank everything. For example, a gasoline item whose sub group equals
        /// Session.scratchPrizeTicketSubGroup yields "ScratchTicketPayout", while an ordinary item
        /// yields the empty string. An omitted sub_group_id is 0, which matches a prize sub group
        /// only if that session value is also 0.
        /// </summary>
        private String GetItemType(long item_id, long sub_group_id = 0)
        {
            String ItemType = string.Empty;
            if (item_id == Session.gift_card_item.id)
            {
                ItemType = "GiftCard";
            }
            else if (item_id == lotteryItem.id)
            {
                ItemType = "Lottery";
            }
            else if (item_id == nonScannableItemTaxable || item_id == nonScannableItemNonTaxable)
            {
                ItemType = "NonScannableItem";
            }
            else if (item_id == correctionItem)
            {
                ItemType = "CorrectionItem";
            }
            else if (item_id == storeCreditReceiptItem)
            {
                ItemType = "StoreCreditReceiptItem";
            }

            // Gasoline is checked outside the if/else chain, so it can replace any earlier result.
            Item gasolineItem = gasolineItems.Find(x => x.id == item_id);
            if (gasolineItem != null) ItemType = "Gasoline";

            if (sub_group_id == Session.lotteryPrizeSubGroup) ItemType = "LotteryPayout";
            if (sub_group_id == Session.scratchPrizeTicketSubGroup) ItemType = "ScratchTicketPayout";
            return ItemType;
        }


        /// <summary>
        /// Compares the sub group's required age with the age already verified for this sale, which
        /// is kept in legal_age_txt. A requirement of 0 or none passes at once, and so does a
        /// verified age at or above it: with 21 required, "21" passes, while "18" or blank brings
        /// up the prompt. The method returns true only when the sale may continue; cancelling, a
        /// failed licence check or any exception returns false.
        /// </summary>
        private Boolean IsLegalAgeValidated(Item item)
        {
            try
            {
                long legalAge = SubGroups.LoadRecordByid(item.sub_group_id).requiredLegalAgeForSales.GetValueOrDefault();
                if (legalAge != 0)
                {
                    // Blank content means no age has been verified in this sale yet; non-numeric
                    // content makes Convert.ToInt64 throw, which ends in the catch block returning
                    // false.
                    if (string.IsNullOrEmpty(legal_age_txt.Content.ToString()) || legalAge > Convert.ToInt64(legal_age_txt.Content))
                    {
                        string msg = "The Legal Age Required for Sales of the Selected Item is " + Environment.NewLine +
                            $@"{legalAge}" + Environment.NewLine +
                            Environment.NewLine + Environment.NewLine
                            + "1-Aged Verified by User: " + Environment.NewLine
                            + "User Verified the Customer's Age and Takes Full Responsibility of the Sales" + Environment.NewLine + Environment.NewLine
                            + "2-Driver's License: " + Environment.NewLine
                            + "Scan/Fill Driver's License Record to Verify Customer's Age" + Environment.NewLine + Environment.NewLine
                            + "3-Cancel: " + Environment.NewLine
                            + "Cancel Adding the Selected Item to the Sales" + Environment.NewLine + Environment.NewLine;

                        // Message.Show returns the chosen button as a string; "Yes" and "No" are
                        // handled below, and any other result falls through to return false.
                        string messageBoxResult = Message.Show(this, msg, "Legal Age Verification Required",
                            MessageBoxButton.YesNoCancel,
                            MessageBoxImage.Question,
                            "", "Cancel", "Aged Verified by User", "Driver's License", false);
                        // Manual verification records a DriversLicense extra marked as manually
                        // verified. It also stores the required age as the verified age, so later
                        // items needing the same or a lower age pass without a prompt.
                        if (messageBoxResult == "Yes")
                        {
                            showLegalAge();
                            listSalesDetailExtra.Add(new SalesDetailExtra
                            {
                                extraType = "DriversLicense",
                                extraDetails = "Manually Verified"
                            });
                            legal_age_txt.Content = legalAge.ToString();
                            return true;
                        }
                        else if (messageBoxResult == "No")
                        {
                            // The flag is reset before the licence form opens; the form's outcome
                            // is then read from driversLicenseAge and driversLicenseRecord right
                            // after the call.
                            Session.SetFlashVariable("LicenseInOrder", "false");
                            UIFormsHelper.OpenForm(
                                           "DrameTra.Forms.Transactions.Sales.DriversLicense",
                                           this,
                                           show: false,
                                           ownerInvisible: true
                                       );
                            string age = Session.GetFlashVariable("driversLicenseAge");
                            if (string.IsNullOrEmpty(age))
                            {
                                Message.Notify("Cannot Calculate Age", "Error", ToastNotificationType.Error);
                                return false;
                            }
                            else if (Convert.ToInt32(age) >= legalAge)
                            {
                                // A licence age such as "25" against a requirement of 21 becomes
                                // the verified age, and the licence record is attached to the
                                // sale's extras.
                                showLegalAge();
                                listSalesDetailExtra.Add(Session.GetFlashObject("driversLicenseRecord"));
                                legal_age_txt.Content = age;
                                return true;
                            }
                            else
                            {
                                Message.Notify($@"Customer Age of {age} does not qualify for sales.{Environment.NewLine}Minimum Legal Age Required is {legalAge}", "Error", ToastNotificationType.Error);
                                return false;
                            }
                        }
                        // Reached for any result other than Yes or No.
                        return false;
                    }
                    else return true;
                }
                else return true;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }


        /**
         * Load deli scale options and if the barcode is for deli scale item, return the item and qty
         * @return null if not a deli weigh, otherwise Item and Qty in Dictionary
         */
        private Dictionary<String, object> GetDeliScaleItemAndQty(String upc)
        {
            // Empty codes return null without reading any preferences; null from this method means
            // the code is not a deli scale barcode.
            if (string.IsNullOrEmpty(upc)) return null;

            Dictionary<String, object> result = null;

            try
            {
                if ("yes" == preferences["DeliScaleActive"].preferenceValue)
                {
                    // Missing digit settings become 0 through the ?? "0" fallbacks.
                    int deliScaleItemUpcDigits = Convert.ToInt32(preferences["DeliScaleItemUpcDigits"]?.preferenceValue ?? "0");

                    // The code must be longer than the item part, or nothing is left to hold an
                    // amount.
                    if (upc.Length > deliScaleItemUpcDigits)
                    {
                        int deliScaleSkipDigits = Convert.ToInt32(preferences["DeliScaleSkipDigitsAfterItemUpc"]?.preferenceValue ?? "0");
                        int deliScaleAmountDigits = Convert.ToInt32(preferences["DeliScaleAmountDigits"]?.preferenceValue ?? "0");

                        // Worked example with 7 item digits, 0 skipped digits, 5 amount digits, 2
                        // accuracy digits and 1 skipped accuracy digit: the 12-character code
                        // "201234500123" passes, since 7+0+5 = 12 is at least its length.
                        if (deliScaleItemUpcDigits + deliScaleSkipDigits + deliScaleAmountDigits >= upc.Length)
                        {
                            // The leading item digits ("2012345" in the example) are looked up as
                            // a UPC; an item id of 0 means no match, and result stays null.
                            string deliUpc = upc.Substring(0, deliScaleItemUpcDigits);
                            Item item = Items.LoadRecordByUPC(deliUpc);
                            if (item.id != 0)
                            {
                                var amountAccuracy = Convert.ToInt32(preferences["DeliScaleAmountAccuracyLastDigits"]?.preferenceValue ?? "0");
                                var skipAmountDigit = Convert.ToInt32(preferences["DeliScaleSkipLastAmountAccuracyDigits"]?.preferenceValue ?? "0");
                                // The amount starts after the item and skipped digits and drops
                                // the skipped accuracy digits from its end: Substring(7, 5-1)
                                // gives "0012".
                                string qty = upc.Substring(deliScaleItemUpcDigits + deliScaleSkipDigits, deliScaleAmountDigits- skipAmountDigit);
                                // The amount is scaled by the remaining accuracy digits: 12 /
                                // 10^(2-1) = 1.2.
                                double amount = Convert.ToDouble(qty) / Math.Pow(10, (amountAccuracy- skipAmountDigit));

                                result = new Dictionary<string, object>();
                                result["Item"] = item;
                                // The barcode carries a price, so the quantity is that amount
                                // divided by the item's unit price: 1.2 at 2.40 gives 0.5.
                                result["Qty"] = amount / item.sellingPriceSc;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After an error the message is shown and null is returned, because result is
                // assigned only once all parsing has succeeded.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return result;
        }

        private void AddItemToGridIfValid(String upc)
        {
            try
            {
                // Dispatcher.Invoke runs the body on the UI thread and blocks the caller until it
                // finishes, so this works both from the UI thread and from the Task.Run in
                // upc_txt_KeyDown. Exceptions raised inside are rethrown here and reach the catch
                // below.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Return mode blocks every kind of addition, special items included, before
                    // any lookup.
                    if (isReturnMode)
                    {
                        Message.Notify("Cannot Add Items to Sales in Return Mode", "Return Mode", ToastNotificationType.Error);
                        return;
                    }
                    // The customer-specific price matrix is used only when a loyalty card with a
                    // non-zero id is attached; otherwise client 0 is passed.
                    long clientIDForPriceMatrix = salesLoyaltyCard.id == 0 ? 0 : sales_client_id;
                    Dictionary<string, dynamic> itemAndPriceMatrix = Items.LoadItemWithDiscountByUPCorSKU(upc, Session.company.id, clientIDForPriceMatrix);
                    if (!itemAndPriceMatrix.ContainsKey("item")
                    || !itemAndPriceMatrix.ContainsKey("discSellpriceMatrix"))
                    {
                        Message.Notify("Item Information Cannot be Found", "Error", ToastNotificationType.Error);
                        return;
                    }

                    Item item = itemAndPriceMatrix["item"];
                    DiscSellpriceMatrix discSellpriceMatrix = itemAndPriceMatrix["discSellpriceMatrix"];
                    MixAndMatchItem mixAndMatchItem = itemAndPriceMatrix["mixAndMatchItem"];
                    // An item id of 0 means the lookup found nothing, so the code is tried as a
                    // deli scale barcode whose quantity comes from the price it carries.
                    if (item.id == 0)
                    {
                        // check deli scale barcode
                        Dictionary<String, dynamic> itemAndQty = GetDeliScaleItemAndQty(upc);
                        if (itemAndQty != null)
                        {
                            // Deli lines go through AddItemToGrid with the "DeliItem" type, not
                            // through the inline SalesLine built further down.
                            AddItemToGrid(itemAndQty["Item"], false, 0, itemAndQty["Qty"], "DeliItem");
                            customerDisplay?.SetSalesLines(saleslines);
                            CalculateTotals(scrollToEnd: false);
                            UIDatagridHelper.ScrollDatagridIntoView(SalesDataGrid, saleslines.Count - 1);
                        }
                        else
                        {
                            Message.Notify(upc + " UPC/SKU NOT FOUND", "Error", ToastNotificationType.Error);
                            // The unknown code is handed to the non-scannable item form through a
                            // flash variable.
                            Session.SetFlashVariable("UPCNonScannableItem", upc);
                            UIFormsHelper.OpenForm(
                                               "DrameTra.Forms.Transactions.NonScannableItems.NonScannableItems",
                                               this,
                                               show: false,
                                               ownerInvisible: true
                                           );

                        }

                    }
                    else
                    {
                        // The legal age check runs before any routing, so restricted items are
                        // gated whether they go to a form or straight onto the grid.
                        if (!IsLegalAgeValidated(item)) return;

                        // A blank vat becomes "No"; otherwise its first letter is capitalised, so
                        // "yes" becomes "Yes", which the comparisons with "Yes" below depend on.
                        String Taxable = string.IsNullOrEmpty(item.vat) || string.IsNullOrWhiteSpace(item.vat) ? "No" : StringManipulation.FirstCharToUpper(item.vat);
                        // Special items are routed in a fixed order and the first match wins,
                        // unlike GetItemType, where later checks override earlier ones. These
                        // branches open their own forms or helper methods and add no line or
                        // refresh here.
                        if (item.id == Session.gift_card_item.id)
                        {
                            // Gift cards need both a configured sales account and a defined gift
                            // card item before the gift card form opens.
                            if (giftCardSalesAccNum <= 0)
                            {
                                Message.Notify("Cannot Add Gift Card to the Sales. Contact your system administrator." + Environment.NewLine
                                    + "Gift Card Sales Account was Not Defined", "Error", ToastNotificationType.Error);
                            }
                            else if (Session.gift_card_item.id <= 0)
                            {
                                Message.Notify("Cannot Add Gift Card to the Sales. Contact your system administrator." + Environment.NewLine
                                    + "Gift Card Item was Not Defined", "Error", ToastNotificationType.Error);
                            }
                            else
                            {
                                UIFormsHelper.OpenForm(
                                "DrameTra.Forms.Transactions.GiftCardSales.GiftCardSales",
                                this,
                                show: false,
                                ownerInvisible: true
                                );

                            }
                        }
                        else if (item.id == lotteryItem.id)
                        {
                            // The lottery form opens only when the stock parameters define a
                            // lottery item id.
                            if (Session.stock_parameters.lotteryItem_id <= 0)
                            {
                                Message.Notify("Cannot Add Lottery to the Sales. Contact your system administrator." + Environment.NewLine
                                    + "Lottery Item was Not Defined", "Error", ToastNotificationType.Error);
                            }
                            else
                                UIFormsHelper.OpenForm(
                                "DrameTra.Forms.Transactions.LotterySales.LotterySales",
                                this,
                                show: false,
                                ownerInvisible: true
                            );
                        }
                        else if (item.id == nonScannableItemTaxable || item.id == nonScannableItemNonTaxable)
                        {
                            UIFormsHelper.OpenForm(
                                "DrameTra.Forms.Transactions.NonScannableItems.NonScannableItems",
                                this,
                                show: false,
                                ownerInvisible: true
                            );
                        }
                        else if (item.id == correctionItem)
                        {
                            AddCorrectionItemOpenPayment();
                        }
                        else if (item.id == storeCreditReceiptItem)
                        {
                            AddStoreCreditReceiptItemOpenPayment();
                        }
                        else if (gasolineItems.Find(x => x.id == item.id) != null)
                        {
                            UIFormsHelper.OpenForm(
                                "DrameTra.Forms.Transactions.GasolineSales.GasolineSales",
                                this,
                                show: false,
                                ownerInvisible: true
                            );
                        }
                        else if (item.sub_group_id == Session.lotteryPrizeSubGroup)
                        {
                            UIFormsHelper.OpenForm(
                                "DrameTra.Forms.Transactions.LotteryPayout.LotteryPayout",
                                this,
                                show: false,
                                ownerInvisible: true
                            );
                        }
                        else if (item.sub_group_id == Session.scratchPrizeTicketSubGroup)
                        {
                            UIFormsHelper.OpenForm(
                                "DrameTra.Forms.Transactions.ScratchTicketPayout.ScratchTicketPayout",
                                this,
                                show: false,
                                ownerInvisible: true
                            );
                        }
                        else if (POSSPRO_Models.BundleItems.ItemExistsInBundles(item.id))
                        {
                            // Bundled items are handed to the bundle form together with the item,
                            // its matrix discount and the next bundle number.
                            Session.SetFlashObject("bundledItemSelected", item);
                            Session.SetFlashVariable("bundledItemDiscount", discSellpriceMatrix.discount.GetValueOrDefault().ToString());
                            // The next bundle number is one above the highest already on the grid,
                            // or 1 on an empty grid: lines numbered 0, 2 and 0 give 3.
                            var bundledItemNextNumber = saleslines.Count > 0 ?
                                saleslines.Max(s => s.BundleNumber) + 1
                                : 1;
                            Session.SetFlashVariable("bundledItemNextNumber", bundledItemNextNumber.ToString());
                            UIFormsHelper.OpenForm(
                                "DrameTra.Forms.Transactions.BundleItem.BundleItem",
                                this,
                                show: false,
                                ownerInvisible: true
                            );
                        }
                        else
                        {
                            // A missing matrix discount or price counts as 0, and a zero matrix
                            // price falls back to the item's own selling price.
                            double Discount = discSellpriceMatrix.discount ?? 0;
                            double sellingPrice = discSellpriceMatrix.sellingPrice ?? 0;
                            double itemSellingPrice = string.IsNullOrEmpty(sellingPrice.ToString()) || sellingPrice == 0 ? Convert.ToDouble(item.sellingPriceSc) : sellingPrice;
                            // The " (EBT)" suffix appears only when isEbt holds something other
                            // than "0" and EBT is active in the stock parameters.
                            String ebt = string.IsNullOrEmpty(item.isEbt) || item.isEbt == "0" || Session.stock_parameters.ebtActive != "1" ? "" : " (EBT)";
                            // Taxable items also get " (T)", so a taxable EBT item at 3.5 shows
                            // "3.50 (T) (EBT)".
                            String UPInGrid = Taxable == "Yes" ? itemSellingPrice.ToString("N2") + " (T)" + ebt : itemSellingPrice.ToString("N2") + ebt;

                            // Weighed items may open a scale form, which reports back through
                            // scaleQty and scaleCancel; an empty scaleQty gives a quantity of
                            // "1.00".
                            OpenScaleWindow(item);
                            String scaleQty = Session.GetFlashVariable("scaleQty");
                            String scaleCancel = Session.GetFlashVariable("scaleCancel");

                            String qty = string.IsNullOrEmpty(scaleQty) ? "1.00" : scaleQty;

                            // A cancelled weighing adds no line, but the display, totals and
                            // scroll below still run.
                            if (scaleCancel != "true")
                            {
                                // TOTAL is computed as 1 × item.sellingPriceSc × (1 −
                                // Discount/100), so 10.00 with a 15 percent discount gives 8.50.
                                // VATRate is "0" for untaxed items and "0.00" when the rate is
                                // null.
                                saleslines.Add(
                                    new SalesLine()
                                    {
                                        ItemID = item.id.ToString(),
                                        UPC = item.barCode,
                                        Description = item.name,
                                        UP = itemSellingPrice.ToString("N2"),
                                        UPInGrid = UPInGrid,
                                        QTY = qty,
                                        Taxable = Taxable,
                                        Unit = item.unit,
                                        Discount = Discount.ToString("N2"),
                                        TOTAL = (Convert.ToDouble("1.00") * Convert.ToDouble(item.sellingPriceSc) * (1 - Discount / 100)).ToString("N2"),
                                        ITEMTYPE = "",
                                        MainLineNbr = null,
                                        AvCostPriceSc = item.avCostPriceSc.ToString(),
                                        AvCostPriceLc = item.avCostPriceLc.ToString(),
                                        AvCostPriceFc = item.avCostPriceFc.ToString(),
                                        VATRate = Taxable == "No" ? "0" : (item.vatRate?.ToString("N2") ?? "0.00"),
                                        ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto),
                                        MMIRuleCode = mixAndMatchItem.mmiRuleCode,
                                        MMIPrice = mixAndMatchItem.mixAndMatchPrice.ToString(),
                                        MMIRequiredQTY = mixAndMatchItem.requiredQty.ToString(),
                                        IsEbt = item.isEbt,
                                    }
                                );
                            }
                            // Same refresh sequence as the deli path: customer display, then
                            // totals, then scroll to the last line.
                            customerDisplay?.SetSalesLines(saleslines);
                            CalculateTotals(scrollToEnd: false);
                            UIDatagridHelper.ScrollDatagridIntoView(SalesDataGrid, saleslines.Count - 1);
                        }

                    }
                })
                );


            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Adds a line that uses the given amount as its unit price, with quantity 1, no discount,
        /// no EBT suffix and no mix-and-match fields, then refreshes like the scan path. Unlike
        /// AddItemToGridIfValid, it skips the legal age check and does not go through the
        /// dispatcher, so it runs on whichever thread calls it.
        /// </summary>
        public void AddItemWithAmountToSalesLines(Item item, double amount)
        {
            try
            {
                String Taxable = string.IsNullOrEmpty(item.vat) || string.IsNullOrWhiteSpace(item.vat) ? "No" : StringManipulation.FirstCharToUpper(item.vat);
                String UPInGrid = Taxable == "Yes" ? amount.ToString("N2") + " (T)" : amount.ToString("N2");


                // TOTAL works out to the amount itself: 0 / 100 is integer division giving 0, so
                // the discount factor is 1.
                saleslines.Add(
                    new SalesLine()
                    {
                        ItemID = item.id.ToString(),
                        UPC = item.barCode,
                        Description = item.name,
                        UP = amount.ToString("N2"),
                        UPInGrid = UPInGrid,
                        QTY = "1.00",
                        Taxable = Taxable,
                        Unit = item.unit,
                        Discount = "0.00",
                        TOTAL = (Convert.ToDouble("1.00") * amount * (1 - 0 / 100)).ToString("N2"),
                        ITEMTYPE = "",
                        MainLineNbr = null,
                        AvCostPriceSc = item.avCostPriceSc.ToString(),
                        AvCostPriceLc = item.avCostPriceLc.ToString(),
                        AvCostPriceFc = item.avCostPriceFc.ToString(),
                        VATRate = Taxable == "No" ? "0" : (item.vatRate?.ToString("N2") ?? "0.00"),
                        ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto),
                        IsEbt = item.isEbt,
                    }
                );
                customerDisplay?.SetSalesLines(saleslines);
                CalculateTotals(scrollToEnd: false);
                UIDatagridHelper.ScrollDatagridIntoView(SalesDataGrid, saleslines.Count - 1);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Opens a scale form only for items measured by weight that have a uomIsu, and only
        /// outside return mode. The ScaleModel preference picks the form, and any other value opens
        /// nothing. IsFormOpen stops a second scale window from opening, and the item is passed to
        /// the form through a flash object.
        /// </summary>
        private void OpenScaleWindow(Item item)
        {
            if (!isReturnMode && item.uomType == "weight" && !string.IsNullOrEmpty(item.uomIsu))
            {
                if (preferences["ScaleModel"].preferenceValue == "ACS-15-JZ")
                {
                    bool IsScaleFormOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.ScaleACS15JZS.ScaleACS15JZS");
                    if (!IsScaleFormOpen)
                    {
                        Session.SetFlashObject("scaleACS15JZItem", item);
                        ScaleACS15JZS.ScaleACS15JZS frmInstance = UIFormsHelper.OpenForm(
                                "DrameTra.Forms.Transactions.ScaleACS15JZS.ScaleACS15JZS",
                                this,
                                show: false,
                                ownerInvisible: true
                            );
                    }
                }
                else if (preferences["ScaleModel"].preferenceValue == "Zebra-MP7000")
                {
                    bool IsScaleFormOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.ScaleZebraMP7000.ScaleZebraMP7000");
                    if (!IsScaleFormOpen)
                    {
                        // The disable and enable calls bracket OpenForm, with the item handed over
                        // through the scaleMP7000Item flash object in between.
                        mp7000ScannerScale.OnDisableScanner(); // on open scale zebra mp7000 the scanner will be reset
                        Session.SetFlashObject("scaleMP7000Item", item);
                        ScaleZebraMP7000.ScaleZebraMP7000 frmInstance = UIFormsHelper.OpenForm(
                                "DrameTra.Forms.Transactions.ScaleZebraMP7000.ScaleZebraMP7000",
                                this,
                                show: false,
                                ownerInvisible: true
                            );
                        mp7000ScannerScale.OnEnableScanner();// on close scale zebra mp7000 the scanner will be restored
                    }
                }
            }
        }


    }
}
