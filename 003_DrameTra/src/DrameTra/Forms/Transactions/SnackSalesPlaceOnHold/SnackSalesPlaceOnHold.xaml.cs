/*
 * Saves the current snack sale as a held order under a user-entered description. The sale itself
 * arrives through session flash values: the constructor reads a metadata dictionary, and the Hold
 * handler reads the sales lines, their extra items and a JSON serialization of the lines. Holding
 * builds one hold detail per sales line, inserts the header, stamps its new id onto every detail
 * and extra item, and batch-inserts them. It then closes, asks the owner to start a new sale, and
 * prints a receipt from the stored hold. Every metadata key read by LoadDetailData and the Hold
 * handler must be present, or the handler throws and reports the error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;

namespace DrameTra.Forms.Transactions.SnackSalesPlaceOnHold
{
    public partial class SnackSalesPlaceOnHold : Window
    {
        /// <summary>
        /// Set once in the constructor. LoadDetailData reads salesTotal and salesDiscount from it,
        /// and the Hold handler reads the remaining keys.
        /// </summary>
        Dictionary<string, object> salesMetaData = new Dictionary<string, object>();

        public SnackSalesPlaceOnHold()
        {
            try
            {
                InitializeComponent();
                FillDefaultValues();
                description_txt.Focus();

                // If the metadata already carries a holdDescription, the description box is
                // prefilled with it.
                salesMetaData = LorroNia.Session.GetFlashObject("snackSalesMetaData");
                if (salesMetaData.ContainsKey("holdDescription"))
                {
                    description_txt.Text = salesMetaData["holdDescription"].ToString();
                }

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        private void FillDefaultValues()
        {
            try
            {
                // These fields show the current time. The hold record's time comes from salesDate
                // and salesTime in the metadata, not from these fields.
                date_txt.Text = LorroNia.UIDateTime.FormatDateAsString(System.DateTime.Now);
                time_txt.Text = LorroNia.UIDateTime.FormatTimeAsString(System.DateTime.Now);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Converts one sales line into an unsaved hold detail. The caller passes 0 for header_id
        /// and overwrites it after the header insert. Returns null after reporting any failure.
        /// </summary>
        private POSSPRO_Models.SnackSalesHoldDetail LoadDetailData(POSSPRO_Models.SalesLine salesline, long header_id)
        {
            try
            {
                POSSPRO_Models.SnackSalesHoldDetail model_local = new POSSPRO_Models.SnackSalesHoldDetail();

                // Dispatcher.Invoke runs synchronously on the UI thread, so model_local is filled
                // before it is returned. Exceptions thrown inside are rethrown to the catch below.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    model_local.header_id = header_id;
                    model_local.company_id = LorroNia.Session.company.id;
                    model_local.item_id = Convert.ToInt64(salesline.ItemID);

                    //MARK - MULTIPLE LOCATIONS
                    if (salesline.WAREHOUSEID != "0")
                    {
                        model_local.warehouse_id = (Convert.ToInt64(salesline.WAREHOUSEID));

                    }
                    else
                    {
                        // A line warehouse of "0" falls back to the session's default warehouse,
                        // and zones follow the same rule below.
                        model_local.warehouse_id = LorroNia.Session.settings.warehouse_id;
                    }

                    //MARK - MULTIPLE LOCATIONS
                    if (salesline.ZONEID != "0")
                    {
                        model_local.zone_id = (Convert.ToInt64(salesline.ZONEID));
                    }
                    else
                    {
                        model_local.zone_id = LorroNia.Session.settings.zone_id;
                    }

                    model_local.inOut = -1;
                    model_local.qty = Convert.ToDouble(salesline.QTY);
                    // All three unit prices take the same line price UP, with no currency
                    // conversion applied here.
                    model_local.unitPriceFC = Convert.ToDouble(salesline.UP);
                    model_local.unitPriceLC = Convert.ToDouble(salesline.UP);
                    model_local.unitPriceSC = Convert.ToDouble(salesline.UP);
                    model_local.costPriceFC = Convert.ToDouble(salesline.AvCostPriceFc);
                    model_local.costPriceLC = Convert.ToDouble(salesline.AvCostPriceLc);
                    model_local.costPriceSC = Convert.ToDouble(salesline.AvCostPriceSc);
                    model_local.discRate = 0;
                    model_local.disc1 = 0;
                    model_local.disc2 = 0;

                    // A line discount between 0 and 100, exclusive of 0, becomes disc1, and the
                    // sale-level discount as a percentage of the total becomes disc2. For example,
                    // a line discount of 10 with salesDiscount 5 and salesTotal 100 gives disc1 =
                    // 10 and disc2 = 5.
                    if (Convert.ToDouble(salesline.Discount) > 0 && Convert.ToDouble(salesline.Discount) <= 100)
                    {
                        model_local.disc1 = Convert.ToDouble(salesline.Discount);
                        if (Convert.ToDouble(salesline.Discount) != 100)
                        {
                            // A zero sales total leaves disc2 at 0 instead of dividing by zero.
                            if (Convert.ToDouble(salesMetaData["salesTotal"]) == 0)
                            {
                                model_local.disc2 = 0;
                            }
                            else
                            {
                                model_local.disc2 = 100 * (Convert.ToDouble(salesMetaData["salesDiscount"]) / Convert.ToDouble(salesMetaData["salesTotal"]));
                            }
                        }
                        else
                        {
                            if (Convert.ToDouble(salesMetaData["salesDiscount"]) != 0)
                            {
                                // With a full line discount and any nonzero sale discount, disc2
                                // is set to this tiny fixed value instead of a computed share.
                                // calculatedDisc is 0 either way, because disc1 is 100.
                                model_local.disc2 = 0.0000001;
                            }
                        }
                    }
                    else
                    {
                        // Lines with no discount, or one outside 0–100, take the sale-level
                        // percentage as disc1 and leave disc2 at 0. For example, 5 / 100 gives
                        // disc1 = 5.
                        if (Convert.ToDouble(salesMetaData["salesTotal"]) != 0)
                        {
                            model_local.disc1 = 100 * (Convert.ToDouble(salesMetaData["salesDiscount"]) / Convert.ToDouble(salesMetaData["salesTotal"]));
                        }
                    }

                    model_local.disc3 = 0;
                    model_local.disc4 = 0;
                    model_local.disc5 = 0;
                    model_local.disc6 = 0;
                    model_local.disc7 = 0;
                    model_local.disc8 = 0;
                    model_local.disc9 = 0;
                    model_local.disc10 = 0;
                    // Combined price multiplier. With disc1 = 10 and disc2 = 5 it is 0.9 × 0.95 =
                    // 0.855.
                    model_local.calculatedDisc = (1 - (model_local.disc1 / 100)) * (1 - (model_local.disc2 / 100));
                    model_local.origCalcDisc = 0;
                    model_local.vatRate = Convert.ToDouble(salesline.VATRate);
                    model_local.batch = LorroNia.Config.default_batch;
                    model_local.batchInput = LorroNia.Config.default_batch_input;

                    model_local.giftCardNumber = salesline.GiftCardNumber;
                    // relatedTo and mainLineNbr are set only when the line carries a non-empty
                    // value; "0" also counts as empty for relatedTo. Otherwise they keep the
                    // model's default.
                    if (!String.IsNullOrEmpty(salesline.RELATEDTO) && salesline.RELATEDTO != "0")
                    {
                        model_local.relatedTo = Convert.ToInt64(salesline.RELATEDTO);
                    }

                    if (salesline.MainLineNbr != null && !String.IsNullOrEmpty(salesline.MainLineNbr))
                    {
                        model_local.mainLineNbr = Convert.ToInt64(salesline.MainLineNbr);
                    }
                    model_local.hasChanges = salesline.HASCHANGES;
                }));

                return model_local;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // On failure null is returned, and the caller then stores nothing.
                return null;
            }
        }

        private void hold_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hold is disabled at the start so repeated clicks are ignored while a hold is
                // processed. Every exit from this block, including validation failure, a null
                // detail, success, insert failure and exceptions, enables it again.
                if (hold_btn.IsEnabled)
                {
                    hold_btn.IsEnabled = false;

                    if (description_txt.Text.Length <= 0)
                    {
                        description_txt.Focus();
                        POSSPRO_Notifications.Message.Notify("Fill Description", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                        hold_btn.IsEnabled = true;
                        return;
                    }

                    hold_btn.IsEnabled = false;
                    // Stored verbatim on the header as the serialized form of the lines.
                    String salesLinesSerializedJSON = LorroNia.Session.GetFlashVariable("serializedJSONSnackSalesLines");

                    // The hold counts as modified only when the sale was both restored and
                    // modified. Both values must be Booleans or the cast throws. The flag sets the
                    // header's modified column and the receipt's ORDER MODIFIED heading.
                    Boolean detail_modified = (Boolean)salesMetaData["salesRestored"] && (Boolean)salesMetaData["salesModified"];

                    var item_details = new List<POSSPRO_Models.SnackSalesHoldDetail>();
                    // If either flash object is missing or has a different type, the cast, the
                    // foreach or the Count check throws, and the handler reports the error.
                    ObservableCollection<POSSPRO_Models.SalesLine> salesLines = (ObservableCollection<POSSPRO_Models.SalesLine>)LorroNia.Session.GetFlashObject("snackSalesLines");
                    List<POSSPRO_Models.SalesDetailExtraItem> salesLinesExtraItems = (List<POSSPRO_Models.SalesDetailExtraItem>)LorroNia.Session.GetFlashObject("snackSalesLinesExtraItems");

                    foreach (POSSPRO_Models.SalesLine sl in salesLines)
                    {
                        // 0 is a placeholder id, replaced once the header has been inserted.
                        item_details.Add(LoadDetailData(sl, 0));
                    }
                    // A line that could not be built has already been reported, so nothing is
                    // written.
                    if (item_details.Contains(null))
                    {
                        hold_btn.IsEnabled = true;
                        return;
                    }

                    // The header is inserted first because its generated id is needed by every
                    // detail and extra item.
                    Dictionary<string, long> result = POSSPRO_Models.SnackSalesHolds.InsertRecord(new POSSPRO_Models.SnackSalesHold
                    {
                        description = description_txt.Text,
                        jsonSerializedSalesLines = salesLinesSerializedJSON,
                        notes = salesMetaData["notes"].ToString(),
                        salesType = salesMetaData["selectedSalesType"].ToString(),
                        orderNumber = Convert.ToInt64(salesMetaData["orderNumber"].ToString()),
                        time = salesMetaData["salesDate"].ToString() + " " + salesMetaData["salesTime"].ToString(),
                        status = "Sent to Kitchen",
                        total = Convert.ToDouble(salesMetaData["salesTotal"]),
                        taxTotal = Convert.ToDouble(salesMetaData["salesTotalTax"]),
                        modified = detail_modified ? "1" : "0",
                    });

                    // When no row is affected, an error is shown and no details or extra items are
                    // written.
                    if (result["number_of_affected_rows"] > 0)
                    {
                        long inserted_id = result["inserted_id"];

                        // Each detail built above is given the new header id before the batch
                        // insert.
                        foreach (POSSPRO_Models.SnackSalesHoldDetail detail in item_details)
                        {
                            detail.header_id = inserted_id;
                        }

                        POSSPRO_Models.SnackSalesHoldDetails.InsertBatch(item_details, true);

                        // The extra-items batch is skipped when there are no extra items.
                        if (salesLinesExtraItems.Count > 0)
                        {
                            foreach (POSSPRO_Models.SalesDetailExtraItem ei in salesLinesExtraItems)
                            {
                                ei.header_id = inserted_id;
                            }

                            POSSPRO_Models.SnackSalesHoldDetailExtraItems.InsertBatch(salesLinesExtraItems);
                        }

                        POSSPRO_Notifications.Message.Notify("Sales Placed on Hold!", "Success", POSSPRO_Notifications.ToastNotificationType.Success);

                        // The dialog closes first, and the owner is then reset for a new sale
                        // while the receipt is still printed from the stored hold.
                        Close();

                        ((DrameTra.Forms.Transactions.SalesSnackRestaurant.SalesSnackRestaurant)this.Owner).NewSales(true, "");

                        // The receipt is printed with zero tips, payment amounts, eoiDisc and
                        // footer padding. Its extra heading marks modified orders.
                        var parameters = new Dictionary<string, double>()
                        {
                            { "tips2_txt", 0 },
                            { "received_cash_txt", 0 },
                            { "amount_returned_txt", 0 },
                            { "received_check_txt", 0 },
                            { "received_credit_card_txt", 0 },
                            { "received_others_txt", 0 },
                            { "received_gift_card_txt", 0 },
                            { "eoiDisc", 0 },
                            { "FooterImageLeftPadding(pt)", 0 },
                        };
                        var dependencies = new Dictionary<string, string>()
                        {
                            { "extraHeader", detail_modified ? "ORDER MODIFIED" : "" },
                        };

                        // The receipt is built from the newly inserted hold id, so it reflects
                        // what was actually stored.
                        SolleRia.PrintSalesFromHold.PrintSalesReceiptFromHold(inserted_id, parameters, dependencies, false, true);
                    }
                    else
                    {
                        POSSPRO_Notifications.Message.Notify("Error Placing Sales On Hold", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    }

                    hold_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // Enables Hold again after an exception, so the user can retry.
                this.hold_btn.IsEnabled = true;
            }
        }

    }

}
