using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;
using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    /// <summary>
    /// Static data access for stock_mvtdetails, the lines of the sales in stock_mvtheaders. Snack
    /// sales keep main lines numbered (mainLineNbr) and their add-on lines unnumbered; the extras
    /// printed under a main line are in stock_mvtdetails_extra_items.
    /// </summary>
    public static class SalesDetails
    {
        public static string table_name = "stock_mvtdetails";

        /// <summary>
        /// Zero in these columns is stored as NULL (a non-taxable line has a NULL vatRate, which
        /// the receipt prints as not taxable).
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>()
            {"costcenter_id","transferToWarehouse_id" ,"transferToZone_id", "recPercentage","discRate","disc1","disc2",
            "disc3","disc4","disc5","disc6","disc7","disc8","disc9","disc10","origCalcDisc","mainLineNbr","rewardPoints","vatRate","updatedAvgItemPriceLC",
            "updatedAvgItemPriceSC","updatedAvgItemPriceFC","relatedTo"};

        /// <summary>
        /// An empty or blank value in these columns is stored as NULL.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>()
            { "batchInput", "batch", "loyaltyCardNumber", "giftCardNumber" };

        /// <summary>
        /// SalesDetail properties filled from joins, with no column in the table.
        /// </summary>
        public static List<string> fieldsNotInTable = new List<string>() { "mmiRuleCode", "requiredQty", "mixAndMatchPrice", "sub_group_id" };

        /// <summary>
        /// How many sold lines carry this gift card number.
        /// </summary>
        public static long CountRecordsByGiftCardNumber(string giftCardNumber)
        {
            try
            {
                var parameters = new Dictionary<string, string> { { "@giftCardNumber", giftCardNumber ?? "" } };
                return Convert.ToInt64(Records.LoadValue("SELECT COUNT(id) AS 'count' FROM [" + table_name + "] WHERE giftCardNumber = @giftCardNumber", parameters));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Removes every line of the sale.
        /// </summary>
        public static Dictionary<string, long> DeleteSalesDetails(long header_id)
        {
            try
            {
                return DBConnect.ExecuteQuery("DELETE FROM [" + table_name + "] WHERE header_id = @header_id", new Dictionary<string, string> { { "@header_id", header_id.ToString() } });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The value stored for a column: NULL for a zero in numeric_fields_allowed_null and for a
        /// blank in string_fields_allowed_null, otherwise the value itself.
        /// </summary>
        private static object NullIfAllowed(string name, object value)
        {
            if ((numeric_fields_allowed_null.Contains(name) && Convert.ToDouble(value ?? 0) == 0)
                || (string_fields_allowed_null.Contains(name) && string.IsNullOrWhiteSpace((string)value)))
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// Inserts the lines in one transaction; with skipInsertingId the ids are assigned by
        /// SQLite. Both counts of the result are 0; an empty result marks an error.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<SalesDetail> list, bool skipInsertingId)
        {
            try
            {
                return Records.InsertBatch(table_name, list, skipId: skipInsertingId, skip: fieldsNotInTable, toColumnValue: NullIfAllowed);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The lines of a sale in line order, each with the mix-and-match rule valid today for its
        /// item and the item's sub_group_id.
        /// </summary>
        public static List<SalesDetail> LoadDetailsByHeaderID(long header_id)
        {
            try
            {
                string sql = "SELECT mmi.mmiRuleCode, mmi.requiredQty, mmi.mixAndMatchPrice, items.sub_group_id, [" + table_name + "].* FROM [" + table_name + "] " +
                    "INNER JOIN items ON items.id = [" + table_name + "].item_id " +
                    "LEFT JOIN mix_and_match_items AS mmi ON mmi.item_id = [" + table_name + "].item_id AND mmi.fromDate <= @currentDate AND mmi.toDate >= @currentDate " +
                    "WHERE [" + table_name + "].header_id = @header_id ORDER BY [" + table_name + "].id";
                var parameters = new Dictionary<string, string>
                {
                    { "@header_id", header_id.ToString() },
                    { "@currentDate", ToDBDateTime.FormatDateAsString(DateTime.Now) }
                };
                return Records.LoadList<SalesDetail>(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<SalesDetail>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The main lines of a snack sale (numbered mainLineNbr) for returning it: "details" maps
        /// line id to SalesDetail with its quantity negated, "items" maps item id to Item.
        /// </summary>
        public static Dictionary<string, dynamic> LoadMainItemDetailsByHeaderIDSnackSales(long header_id)
        {
            Dictionary<long, SalesDetail> details = new Dictionary<long, SalesDetail>();
            Dictionary<long, Item> items = new Dictionary<long, Item>();
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE header_id = @header_id AND mainLineNbr IS NOT NULL AND mainLineNbr <> 0 ORDER BY mainLineNbr";
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, new Dictionary<string, string> { { "@header_id", header_id.ToString() } }))
                {
                    while (reader.Read())
                    {
                        SalesDetail detail = Records.ReadRecord<SalesDetail>(reader);
                        detail.qty = -1 * detail.qty;
                        details.Add(detail.id, detail);
                    }
                }

                foreach (SalesDetail detail in details.Values)
                {
                    if (!items.ContainsKey(detail.item_id))
                    {
                        items.Add(detail.item_id, LoadItem(detail.item_id));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                details = new Dictionary<long, SalesDetail>();
                items = new Dictionary<long, Item>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
            return new Dictionary<string, dynamic> { { "details", details }, { "items", items } };
        }

        /// <summary>
        /// The item of a sold line, inactive ones included (Items.LoadRecordByID skips those).
        /// </summary>
        private static Item LoadItem(long item_id)
        {
            return Records.LoadRecordByID<Item>("items", item_id);
        }

        /// <summary>
        /// The printers (printer_setup) that the main lines of a snack sale go to, each once, by
        /// way of their category item's printer_setup_id. With modifiedItemsOnly only lines
        /// changed since the last kitchen print (hasChanges 1) count.
        /// </summary>
        public static List<PrinterSetup> GetSnackSalesDistinctPrinters(long header_id, bool modifiedItemsOnly)
        {
            try
            {
                string sql = "SELECT DISTINCT p.id, p.printerName, p.printerType, p.description, p.enabled FROM [" + table_name + "] AS d " +
                    "INNER JOIN snack_item_categories_items AS ci ON ci.item_id = d.item_id " +
                    "INNER JOIN printer_setup AS p ON p.id = ci.printer_setup_id " +
                    "WHERE d.header_id = @header_id AND d.mainLineNbr IS NOT NULL AND d.mainLineNbr <> 0" +
                    (modifiedItemsOnly ? " AND d.hasChanges = 1" : "") + " ORDER BY p.id";
                return Records.LoadList<PrinterSetup>(sql, new Dictionary<string, string> { { "@header_id", header_id.ToString() } });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<PrinterSetup>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The lines of the session company's sales not yet confirmed by the server, at most limit
        /// rows; salesNumber above 0 keeps only sales up to that number.
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSyncSCMDetails(long salesNumber = 0, string limit = "5000")
        {
            try
            {
                string sql = "SELECT d.id, d.header_id, d.company_id, d.item_id, d.warehouse_id, d.zone_id, d.batch, d.qty, " +
                    "d.unitPriceFC, d.unitPriceLC, d.unitPriceSC, d.inOut, d.disc1, d.disc2, d.calculatedDisc, d.mainLineNbr, d.rewardPoints, " +
                    "d.vatRate, d.loyaltyCardNumber, d.giftCardNumber, d.relatedTo " +
                    "FROM [" + table_name + "] AS d INNER JOIN [stock_mvtheaders] AS s ON s.id = d.header_id " +
                    "WHERE d.company_id = @CompanyId AND '0' <> COALESCE(s.toSync, '1') " +
                    (salesNumber > 0 ? "AND s.mvtNumber <= @MvtNumber " : "") +
                    "LIMIT 0,@Limit;";

                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = sql;
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));
                if (salesNumber > 0)
                {
                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@MvtNumber", salesNumber));
                }
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
