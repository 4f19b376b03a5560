/*
 * Builds and saves a point-of-sale order. Scanned or picked items become OrderLine rows in the
 * shared orderlines collection, priced either from a caller-supplied price or from a
 * discount/sell-price lookup. SaveOrder runs a fixed chain of checks: valid customer, non-negative
 * total, at least one non-zero quantity, discounts between 0 and 100, and no end-of-invoice
 * discount alongside typed items. It then calls SaveOrderInTables, which writes one header plus
 * detail, extra and non-scannable rows, and reports success back through the orderSavedInTables
 * field. LoadHeaderData, LoadDetailData and LoadDetailDataNonScannable map window state into
 * database records, and they rethrow on error so a half-built record is never written.
 */
namespace DrameTra.Forms.Transactions.Order
{
    using Microsoft.Reporting.WinForms;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using LorroNia;
    using POSSPRO_Models;
    using POSSPRO_Notifications;
    using EVBEVEL;

    /// <summary>
    /// Interaction logic for Order.xaml
    /// </summary>
    public partial class Order : Window
    {
        /// <summary>
        /// Result flag that SaveOrderInTables sets and SaveOrder reads right after the call. It is
        /// reset to false at the start of each save and set to true only after every insert has
        /// run.
        /// </summary>
        private bool orderSavedInTables;

        /// <summary>
        /// Appends one line to the order grid. The unit price is RetailUPOverwriteDiscMatrix when
        /// OverwriteDiscMatrix is true; otherwise it comes from the discount matrix lookup.
        /// Afterwards it refreshes totals, updates the customer display and selects the new row.
        /// Any exception is logged and shown, not passed on, so callers get no failure signal.
        /// </summary>
        public void AddItemToGrid(Item item, bool OverwriteDiscMatrix, double RetailUPOverwriteDiscMatrix, double QTY, string ItemType = "", NonScannableItemLine nonScannableItemLine = null, string mainLineNumber = null, string negativeQtyReason = "")
        {
            try {
                // A failed age check clears the scan box and returns before any price lookup, so
                // no line is added.
                if (IsLegalAgeValidated(item) == false)
                {
                    upc_txt.Text = null;
                    upc_txt.Focus();
                    return;
                }

                double retailPrice = 0;
                double discountItem = 0;
                double general_discount = 0;
                
                // The override path skips the lookup entirely, so the line's discount stays 0.
                if (OverwriteDiscMatrix)
                {
                    retailPrice = RetailUPOverwriteDiscMatrix;
                }
                else
                {
                    long orderCustId = 0;

                    // The customer id goes to the price lookup only when a loyalty card is
                    // attached; otherwise 0 is passed, even if a customer is selected.
                    if (orderLoyaltyCard.id == 0)
                    {
                        orderCustId = 0;
                    }
                    else
                    {
                        orderCustId = order_client_id;
                    }

                    Dictionary<string, dynamic> data_item = Items.LoadItemWithDiscountByUPCorSKU(item.barCode, Session.company.id, orderCustId);

                    // Both keys are required because the code reads the item row and the discount
                    // row from them. If either is absent, nothing is added and the scan box is
                    // cleared.
                    if (!(data_item.ContainsKey("item")) || !(data_item.ContainsKey("discSellpriceMatrix")))
                    {
                        Message.Notify("Item Information Cannot be Found", "Error", ToastNotificationType.Error);
                        upc_txt.Text = "";
                        upc_txt.Focus();
                        upc_txt.Text = "";
                        upc_txt.Focus();
                        return;
                    }



                    Item data_item_item = data_item["item"];
                    DiscSellpriceMatrix data_item_Disc = data_item["discSellpriceMatrix"];

                    // A null discount becomes 0. The same value is written to the line's Discount
                    // column.
                    discountItem = data_item_Disc.discount ?? 0;
                    general_discount = discountItem;

                    // A non-zero matrix selling price wins. Otherwise the item's own
                    // sellingPriceSc is used; for example, a matrix price of 0 with sellingPriceSc
                    // 4.99 gives 4.99.
                    if (!string.IsNullOrEmpty(data_item_Disc.sellingPrice.ToString()) && data_item_Disc.sellingPrice != 0)
                    {
                        retailPrice = data_item_Disc.sellingPrice ?? 0;
                    }
                    else
                    {
                        retailPrice = Convert.ToDouble(data_item_item.sellingPriceSc);
                    }
                }

                // Display price for the grid: taxable items get a " (T)" suffix, for example 2.5
                // shown as "2.50 (T)". UP keeps the plain two-decimal string.
                string RetailUP = (StringManipulation.FirstCharToUpper(item.vat) == "Yes") ? (retailPrice).ToString("N2") + " (T)" : (retailPrice).ToString("N2");

                // Every numeric field is stored as a string, and TOTAL multiplies quantity and
                // price only after each is rounded to two decimals. For example, QTY 2 and price
                // 3.456 give "2.00" × "3.46" = "6.92". VATRate is "0" for non-taxable items and
                // "0.00" when the item has no rate.
                orderlines.Add(new OrderLine()
                {
                    ItemID = item.id.ToString(),
                    UPC = item.barCode,
                    Description = item.name,
                    UP = retailPrice.ToString("N2"),
                    UPInGrid = RetailUP,
                    QTY = QTY.ToString("N2"),
                    Taxable = StringManipulation.FirstCharToUpper(item.vat),
                    VATRate = (StringManipulation.FirstCharToUpper(item.vat) == "No") ? "0" : item.vatRate?.ToString("N2") ?? "0.00",
                    Unit = item.unit,
                    Discount = general_discount.ToString("N2"),
                    ITEMTYPE = ItemType,
                    TOTAL = (Convert.ToDouble(QTY.ToString("N2")) * Convert.ToDouble((retailPrice).ToString("N2"))).ToString("N2"),
                    MainLineNbr = mainLineNumber,
                    AvCostPriceSc = item.avCostPriceSc.ToString(),
                    AvCostPriceLc = item.avCostPriceLc.ToString(),
                    AvCostPriceFc = item.avCostPriceFc.ToString(),
                    NegativeQtyReason = negativeQtyReason,
                    ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto)
                });

                // Non-scannable details are kept in a separate list and are saved to their own
                // table by SaveOrderInTables.
                if (nonScannableItemLine != null)
                {
                    nonScannableItemLines.Add(nonScannableItemLine);
                }

                // The display receives the updated line list first. Its own CalculateTotals is
                // called only after this window's CalculateTotals has run.
                if (customerDisplay != null)
                {
                    customerDisplay.SetOrderLines(orderlines);
                }

                upc_txt.Text = "";
                upc_txt.Focus();
                CalculateTotals();

                if (customerDisplay != null)
                {
                    customerDisplay.CalculateTotals();
                }

                // Selects the just-added line, which is always last because Add appends to the
                // end.
                UIDatagridHelper.SelectRowByIndex(OrderDataGrid, (orderlines.Count - 1));
                this.Focus();
                upc_txt.Focus();
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Opens the item list as a modal dialog owned by this window. The button is disabled while
        /// the dialog is open, which blocks a second click from opening another one.
        /// </summary>
        private void search_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try {
                if (search_items_btn.IsEnabled)
                {
                    search_items_btn.IsEnabled = false;
                    AnimateCloseSliders();
                    // The session flag is set before the dialog is created.
                    Session.SetSessionVariable("selectItemInOrder", "true");
                    DrameTra.Forms.BasicInformation.Items.ItemsList itemsList = new BasicInformation.Items.ItemsList();
                    itemsList.Owner = this;
                    itemsList.search_items_txt.Focus();
                    // ShowDialog blocks until the list closes, so the button is re-enabled only
                    // afterwards.
                    itemsList.ShowDialog();
                    search_items_btn.IsEnabled = true;
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // Re-enabled here as well so the button does not stay disabled after an error.
                search_items_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the client list modally. It first stores the session flag and passes the current
        /// order lines as a flash object.
        /// </summary>
        private void search_customers_btn_Click(object sender, RoutedEventArgs e)
        {
            try {
                if (search_customers_btn.IsEnabled)
                {
                    search_customers_btn.IsEnabled = false;
                    AnimateCloseSliders();
                    Session.SetSessionVariable("selectClientInOrder", "true");
                    // The live orderlines collection is handed over, not a snapshot.
                    Session.SetFlashObject("orderLines", orderlines);
                    DrameTra.Forms.BasicInformation.Clients.ClientsList clientsList = new BasicInformation.Clients.ClientsList();
                    clientsList.Owner = this;
                    clientsList.search_clients_txt.Focus();
                    clientsList.ShowDialog();
                    search_customers_btn.IsEnabled = true;
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                search_customers_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// A save from the button resets the window on success and offers to print.
        /// </summary>
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            SaveOrder(showNewOrder: true, askUserToPrintOrder: true);
        }

        /// <summary>
        /// Returns true only when every check passes and SaveOrderInTables reports success. Each
        /// failed check shows a notification and returns false before anything is written.
        /// Exceptions are logged and shown, and the method returns false.
        /// </summary>
        private bool SaveOrder(bool showNewOrder, bool askUserToPrintOrder)
        {
            try {
                if (ClientIsValid() == false)
                {
                    Message.Notify("Cusomter Selection is not Valid. Please select an existing Customer", "Error", ToastNotificationType.Error);
                    customer_txt.Focus();
                    return false;
                }

                // Restrict negative order to be saved
                bool negativeOrderAllowed = SystemPreferences.LoadRecordByDescription("NegativeOrderAllowed").preferenceValue == "yes";
                // Payout lines can drive the total negative, so
                // amountAllowedNegativeToReachPayment is added before the comparison. For example,
                // a total of -3 with an allowance of 5 gives 2 and passes, while -3 with an
                // allowance of 0 is rejected.
                if (!negativeOrderAllowed)
                {
                    double generalTotalOrderExcludingLottery = Convert.ToDouble(order_general_total) + amountAllowedNegativeToReachPayment;
                    if (generalTotalOrderExcludingLottery < 0)
                    {
                        // When the allowance is non-zero, the message names lottery and scratch
                        // ticket payouts.
                        if (amountAllowedNegativeToReachPayment == 0)
                        {
                            Message.Notify("Order General Total cannot be Negative", "Error", ToastNotificationType.Error);
                        }
                        else
                        {
                            Message.Notify("Order General Total Excluding Lottery and Scratch Ticket Payouts cannot be Negative", "Error", ToastNotificationType.Error);
                        }                            
                        return false;
                    }
                }

                // Runs after the negative-total check, so an empty order with a zero total reaches
                // this warning.
                if (!(orderlines.Count > 0))
                {
                    Message.Notify("Cannot Continue with Empty Order", "Warning", ToastNotificationType.Warning);
                    upc_txt.Focus();
                    return false;
                }

                //check for empty/invalid qty line/lines
                var inValidQtyOrderLines = from x in orderlines
                                           where
                                           x.QTY != "0.00" &&
                                           x.QTY != "0" && x.QTY != ""
                                           select x;
                // The query collects the lines whose quantity is not zero or blank. Saving
                // continues only if at least one exists, so an order where every line is 0 is
                // rejected.
                var invalidQtyOrderLinesList = inValidQtyOrderLines.ToList();

                if (!(invalidQtyOrderLinesList.Count > 0))
                {
                    Message.Notify("Cannot Continue with Order when no Item Has Quanity Different than Zero", "Warning", ToastNotificationType.Warning);
                    upc_txt.Focus();
                    return false;
                }

                // Any result other than exactly "Valid" blocks the save, including the "Error"
                // string DiscountValidation returns on an exception.
                string discountValidationMsg = DiscountValidation();

                if (discountValidationMsg != "Valid")
                {
                    Message.Notify("Error in Discount", "Error", ToastNotificationType.Error);
                    return false;
                }

                // An end-of-invoice discount above 0 is refused as soon as any line carries a
                // non-empty ITEMTYPE. The type name is spaced out for the message.
                if (Convert.ToDouble(discount_txt.Text) > 0)
                {
                    // Say to user the order need to have all discount by item line
                    foreach (OrderLine orderLine in orderlines)
                    {
                        if (orderLine.ITEMTYPE != "")
                        {
                            Message.Notify("End of Invoice Discount is Not Allowed when " + StringManipulation.AddSpacesBeforeCapitals(orderLine.ITEMTYPE) + " Items Exist in the Order", "Error", ToastNotificationType.Error);
                            return false;
                        }
                    }
                }

                // The loader window stays open during the database writes. It is closed on both
                // the failure and success paths below.
                UILoader.loader_description = "Saving Order";
                dynamic loader = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", this);
                UILoader.DoEvents();

                // SaveOrderInTables catches its own exceptions and reports failures itself. So
                // true from this method means every check passed and the order was saved.
                SaveOrderInTables(askUserToPrintOrder);

                // Reading the flag is the only way to learn the outcome, because SaveOrderInTables
                // returns nothing.
                if (!orderSavedInTables)
                {
                    loader.Close();
                    return false;
                }

                // NewOrder runs only after a successful save, and only when requested. Callers
                // passing false keep the current order in the window.
                if (showNewOrder)
                {
                    NewOrder();
                }

                loader.Close();
                return true;
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
        }

        /// <summary>
        /// Upserts the order by its order number. An existing header is updated and all of its
        /// child rows are deleted and reinserted from the current collections; otherwise a new
        /// header is inserted. It sets orderSavedInTables, optionally asks to print, and logs and
        /// shows any exception without passing it on.
        /// </summary>
        private void SaveOrderInTables(bool askUserToPrintOrder)
        {
            try {
                orderSavedInTables = false;
                Dictionary<string, long> insertedRecord = new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                // The lookup is keyed by company, POS, register and order number. A returned id of
                // 0 means no saved record exists yet.
                OrderHeader orderHeaderRecord = OrderHeaders.LoadRecordByOrderNumber(Session.company.id, Session.settings.pos_id, Session.settings.register_number, order_number);
                OrderHeader orderHeaderForPrint = new OrderHeader();

                bool recordExist = ((orderHeaderRecord.id == 0) ? false : true);

                if (recordExist)
                {
                    // When updating, LoadHeaderData receives the loaded record, keeps its stored
                    // fields and refreshes only the customer, tax and notes fields.
                    orderHeaderForPrint = LoadHeaderData(orderHeaderRecord);
                    insertedRecord = OrderHeaders.UpdateRecord(orderHeaderForPrint);
                }
                else
                {
                    orderHeaderForPrint = LoadHeaderData(new OrderHeader());
                    insertedRecord = OrderHeaders.InsertRecord(orderHeaderForPrint);
                }

                long header_id = 0;

                // Child rows are written only when the header write affected at least one row.
                // Otherwise only an error notification is shown.
                if (insertedRecord["number_of_affected_rows"] > 0)
                {
                    if (recordExist)
                    {
                        header_id = orderHeaderRecord.id;
                        // Deleting every detail, extra and non-scannable row first makes the
                        // reinsertion below replace the saved lines instead of adding to them.
                        OrderDetails.DeleteOrderDetails(orderHeaderRecord.id);
                        OrderDetailsExtra.DeleteRecordsByHeaderId(orderHeaderRecord.id);
                        OrderDetailNonScannableItems.DeleteOrderDetails(orderHeaderRecord.id);
                    }
                    else
                    {
                        header_id = insertedRecord["inserted_id"];
                        // The print header is given the new id so PrintOrder sees the stored
                        // record's id.
                        orderHeaderForPrint.id = header_id;
                    }

                    foreach (OrderLine orderline in orderlines)
                    {
                        // Lines are inserted in collection order, each mapped by LoadDetailData.
                        OrderDetails.InsertRecord(LoadDetailData(orderline, header_id));
                    }

                    if(nonScannableItemLines.Count > 0)
                    {
                        foreach (NonScannableItemLine nonScannableItemLine in nonScannableItemLines)
                        {
                            OrderDetailNonScannableItems.InsertRecord(LoadDetailDataNonScannable(nonScannableItemLine, header_id));
                        }
                    }

                    if (listOrderDetailExtra.Count > 0)
                    {
                        foreach (OrderDetailExtra orderDetailExtra in listOrderDetailExtra)
                        {
                            // Each extra row is stamped with the header id in place before the
                            // single batch insert.
                            orderDetailExtra.header_id = header_id;
                        }

                        OrderDetailsExtra.InsertBatch(listOrderDetailExtra);
                    }

                    // Set only after every insert has completed. An exception before this point
                    // leaves the flag false.
                    orderSavedInTables = true;
                    Message.Notify("Order Saved!", "Success", ToastNotificationType.Success);

                    if (askUserToPrintOrder)
                    {
                        // Message.Show returns the caption of the clicked button, and only "Yes"
                        // triggers printing.
                        string selectedButton = Message.Show(this, "Print Order?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No");

                        // Printing Section
                        if (selectedButton == "Yes")
                        {
                            UILoader.loader_description = "Printing Order...";
                            dynamic loader = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", this);
                            UILoader.DoEvents();
                            LocalReport report = new LocalReport();
                            // PrintOrder receives the loader so it can work with the progress
                            // window. The loader is closed here after PrintOrder returns.
                            DrameTra.FormControllers.Transactions.Orders.PrintOrder(orderHeaderForPrint, loader);
                            loader.Close();
                        }
                    }
                }
                else
                {
                    Message.Notify("Insert Operation Failed", "Error", ToastNotificationType.Error);
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Builds the header to write. An existing header (non-zero id) is reused as-is; otherwise
        /// a fresh one is filled with session defaults. In both cases the customer, tax, limit and
        /// notes fields are then overwritten from the window's current state.
        /// </summary>
        private OrderHeader LoadHeaderData(OrderHeader order_header)
        {
            try {
                // Two lookups: the selected customer, then the record its client_id points to. The
                // second record supplies the header's client_id and currency, while the selected
                // one supplies cashClient_id and the limits.
                Client clientFromCostumerSelected = Clients.LoadRecordByID(order_client_id);
                Client clientFromCompany = Clients.LoadRecordByID(Convert.ToInt64(clientFromCostumerSelected.client_id));

                OrderHeader header = new OrderHeader();

                if(order_header.id != 0)
                {
                    // Not overwriting (edit)
                    header = order_header;
                }
                else
                {
                    // Overwriting (from $$ Invoice)
                    header.company_id = Session.company.id;
                    header.currency_id = clientFromCompany.currency_id;
                    header.user_id = Session.user_profile.user_id;
                    // Creation and movement dates are stamped only for new headers, so updates
                    // keep their original dates.
                    header.created = ToDBDateTime.FormatDateTimeAsString(DateTime.Now, false);
                    header.type = "I";
                    header.mvtNumber = order_number;
                    header.movementDate = ToDBDateTime.FormatDateAsString(DateTime.Now);
                    header.eoiDiscount = order_discount;
                    header.modeOfPay = "Cash";
                    header.export = "No";
                    header.posWarehouse_id = Session.settings.pos_id;
                    header.salesman_id = Session.user_salesman.id;
                    header.salesAcc_id = Config.salesAcc_id;
                    header.taxable = "Yes";
                    header.shift_id = Session.current_shift.id;
                    header.register_number = Session.settings.register_number;
                    header.posCashSales = "1";
                    header.toSync = "1";
                }

                header.client_id = clientFromCompany.id;
                header.vat = order_tax;
                header.cashClient_id = order_client_id;
                // A null limit becomes 0. overLimitAmount goes through Convert.ToInt64, which
                // drops any fraction by rounding.
                header.clientLimit = (clientFromCostumerSelected.limit == null) ? 0 : Convert.ToDouble(clientFromCostumerSelected.limit);
                header.clientOverLimit = Convert.ToInt64(clientFromCostumerSelected.overLimitAmount);
                // Notes combine the order notes with one line per reasoned quantity change,
                // rebuilt on every save.
                header.notes = GetHeaderNotes(orderlines);
                header.user_notes = notes_txt.Text;

                return header;
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // On failure the exception is passed on, so no header is written.
                throw;
            }
        }

        /// <summary>
        /// Maps one grid line to a detail record. String fields are parsed with Convert, so a
        /// non-numeric QTY, UP or cost throws. The throw is rethrown to SaveOrderInTables and stops
        /// the rest of the save.
        /// </summary>
        private OrderDetail LoadDetailData(OrderLine orderline, long header_id)
        {
            try {
                OrderDetail order_detail = new OrderDetail();

                order_detail.header_id = header_id;
                order_detail.company_id = Session.company.id;
                order_detail.item_id = Convert.ToInt64(orderline.ItemID);

                // A warehouse or zone id of "0" falls back to the session's default.
                if(orderline.WAREHOUSEID != "0")
                {
                    order_detail.warehouse_id = Convert.ToInt64(orderline.WAREHOUSEID);
                }
                else
                {
                    order_detail.warehouse_id = Session.settings.warehouse_id;
                }

                if (orderline.ZONEID != "0")
                {
                    order_detail.zone_id = Convert.ToInt64(orderline.ZONEID);
                }
                else
                {
                    order_detail.zone_id = Session.settings.zone_id;
                }

                // Every line is written with inOut -1, and the single UP value fills the FC, LC
                // and SC unit prices.
                order_detail.inOut = -1;
                order_detail.qty = Convert.ToDouble(orderline.QTY);
                order_detail.unitPriceFC = Convert.ToDouble(orderline.UP);
                order_detail.unitPriceLC = Convert.ToDouble(orderline.UP);
                order_detail.unitPriceSC = Convert.ToDouble(orderline.UP);
                order_detail.costPriceFC = Convert.ToDouble(orderline.AvCostPriceFc);
                order_detail.costPriceLC = Convert.ToDouble(orderline.AvCostPriceLc);
                order_detail.costPriceSC = Convert.ToDouble(orderline.AvCostPriceSc);
                order_detail.discRate = 0;
                order_detail.disc1 = 0;
                order_detail.disc2 = 0;

                // A line discount in (0, 100] goes to disc1, and the order-level discount becomes
                // a percentage in disc2. For example, order_discount 5 on order_total 50 gives
                // disc2 = 10. A zero order_total leaves disc2 at 0, which avoids dividing by zero.
                if (Convert.ToDouble(orderline.Discount) > 0 && Convert.ToDouble(orderline.Discount) <= 100)
                {
                    order_detail.disc1 = Convert.ToDouble(orderline.Discount);

                    if (Convert.ToDouble(orderline.Discount) != 100)
                    {
                        if (order_total == 0)
                        {
                            order_detail.disc2 = 0;
                        }
                        else
                        {
                            order_detail.disc2 = (100 * (order_discount / order_total));
                        }
                    }
                    else
                    {
                        // With a 100% line discount, disc2 is set only when an order-level
                        // discount exists.
                        if (0 != order_discount)
                        {
                            order_detail.disc2 = 0.0000001; // This is used even when we use a tiny amount to outpass the calc in db that make a discount of 100% to overwrite discount2 and make it 0
                        }
                    }
                }
                else if (order_total != 0)
                {
                    order_detail.disc1 = (100 * (order_discount / order_total));
                }

                order_detail.disc3 = 0;
                order_detail.disc4 = 0;
                order_detail.disc5 = 0;
                order_detail.disc6 = 0;
                order_detail.disc7 = 0;
                order_detail.disc8 = 0;
                order_detail.disc9 = 0;
                order_detail.disc10 = 0;
                // The combined factor multiplies the two discounts. For example, disc1 20 and
                // disc2 10 give 0.8 × 0.9 = 0.72 of the price.
                order_detail.calculatedDisc = (1 - (order_detail.disc1 / 100)) * (1 - (order_detail.disc2 / 100));
                order_detail.origCalcDisc = 0;
                order_detail.vatRate = Convert.ToDouble(orderline.VATRate);
                order_detail.batch = Config.default_batch;
                order_detail.batchInput = Config.default_batch_input;
                order_detail.giftCardNumber = orderline.GiftCardNumber;

                // relatedTo and mainLineNbr are set only when present and non-zero, so lines
                // without a parent keep the record's default.
                if (!string.IsNullOrEmpty(orderline.RELATEDTO) && orderline.RELATEDTO != "0")
                {
                    order_detail.relatedTo = Convert.ToInt64(orderline.RELATEDTO);
                }

                // The loyalty card number is copied to every line whenever a card is attached to
                // the order.
                if (!string.IsNullOrEmpty(orderLoyaltyCard.id.ToString()) && orderLoyaltyCard.id != 0)
                {
                    order_detail.loyaltyCardNumber = orderLoyaltyCard.cardNbr;
                }
                if (orderline.MainLineNbr != null && !(string.IsNullOrEmpty(orderline.MainLineNbr)))
                {
                    order_detail.mainLineNbr = Convert.ToInt64(orderline.MainLineNbr);
                }

                return order_detail;
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                throw;
            }
        }

        /// <summary>
        /// Returns the order notes followed by one line per order line that has a
        /// NegativeQtyReason. On error it returns an empty string instead of throwing.
        /// </summary>
        private string GetHeaderNotes(ObservableCollection<OrderLine> orderlines)
        {
            try {
                string notes = "";
                
                if (order_notes != string.Empty)
                {
                    notes = order_notes + Environment.NewLine;
                }

                int i = 0;
                foreach (OrderLine orderline in orderlines)
                {
                    // The counter advances for every line, so the reported number is the 1-based
                    // grid position, not a count of reasoned lines.
                    i++;

                    if (!string.IsNullOrEmpty(orderline.NegativeQtyReason))
                    {
                        string negativeQty = string.Empty;
                        // Select negative or positive qty
                        if (orderline.ITEMTYPE == "LotteryPayout" ||
                            orderline.ITEMTYPE == "ScratchTicketPayout")
                        {
                            negativeQty = "Positive";
                        }
                        else
                        {
                            negativeQty = "Negative";
                        }

                        if (string.IsNullOrEmpty(notes))
                        {
                            notes = negativeQty + " QTY on line " + i.ToString() + " for UPC: " + orderline.UPC + " Reason: " + orderline.NegativeQtyReason + Environment.NewLine;
                        }
                        else
                        {
                            notes = notes + negativeQty + " QTY on line " + i.ToString() + " for UPC: " + orderline.UPC + " Reason: " + orderline.NegativeQtyReason + Environment.NewLine;
                        }
                    }
                }

                return notes;
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Maps a non-scannable line to its table row. Only the VAT rate is read from the item
        /// record, and it becomes 0 when the item or its rate is null.
        /// </summary>
        private OrderDetailNonScannableItem LoadDetailDataNonScannable(NonScannableItemLine nonScannableItemLine, long header_id)
        {
            try {
                Item item = Items.LoadRecordByID(Convert.ToInt64(nonScannableItemLine.item_id));
                OrderDetailNonScannableItem order_detailNonScannable = new OrderDetailNonScannableItem();

                order_detailNonScannable.header_id = header_id;
                order_detailNonScannable.company_id = Session.company.id;
                order_detailNonScannable.item_id = Convert.ToInt64(nonScannableItemLine.item_id);
                order_detailNonScannable.itemCode = nonScannableItemLine.UPC;
                order_detailNonScannable.description = nonScannableItemLine.description;
                order_detailNonScannable.qty = nonScannableItemLine.qty;
                order_detailNonScannable.unitPriceLC = nonScannableItemLine.up;
                order_detailNonScannable.vatRate = item?.vatRate ?? 0;
                order_detailNonScannable.notes = nonScannableItemLine.notes;
                order_detailNonScannable.mainLineNbr = nonScannableItemLine.mainLineNbr;

                return order_detailNonScannable;
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                throw;
            }
        }

        /// <summary>
        /// Returns exactly "Valid" when every line discount is between 0 and 100 inclusive.
        /// Otherwise it returns a message listing the offending 1-based rows with their UPCs, such
        /// as "Discount(s) Not Allowed on Line(s) 2 (111),5 (222)". SaveOrder only compares the
        /// result against "Valid" and shows a generic error, not this text.
        /// </summary>
        private string DiscountValidation()
        {
            try {
                string message = "Valid";
                int invalidAmountOfDiscount = 0;
                int row = 0;
                List<string> lines = new List<string>();

                //Search for discounts less than 0 and more than 100
                foreach (OrderLine orderline in orderlines)
                {
                    row++;
                    if (Convert.ToDouble(orderline.Discount) < 0 || Convert.ToDouble(orderline.Discount) > 100)
                    {
                        invalidAmountOfDiscount++;
                        lines.Add(row.ToString() + " (" + orderline.UPC + ")");
                    }
                }

                if (invalidAmountOfDiscount > 0)
                {
                    string str_lines = "";
                    foreach (string line in lines)
                    {
                        str_lines += line + ",";
                    }
                    // The trailing comma left by the loop is removed.
                    str_lines = str_lines.TrimEnd(',');

                    message = "Discount(s) Not Allowed on Line(s) " + str_lines;
                }

                return message;
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return "Error";
            }
        }

        /// <summary>
        /// Discards the current order by resetting the window through NewOrder, with no save and no
        /// confirmation. The button is disabled while this runs and re-enabled afterwards,
        /// including after an error.
        /// </summary>
        private void discard_btn_Click(object sender, RoutedEventArgs e)
        {
            try {
                if (discard_btn.IsEnabled)
                {
                    discard_btn.IsEnabled = false;
                    AnimateCloseSliders();
                    NewOrder();
                    discard_btn.IsEnabled = true;
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                discard_btn.IsEnabled = true;
            }
        }
    }
}
