/*
 * Builds SQLite query text for printing sales receipts and runs one of these queries to find out
 * whether any changed lines exist. The plain receipt query lists the detail lines of one header.
 * The snack query unions main lines with their extra items, with optional filters for printer,
 * changed lines and a session-held item. SnackSalesReceiptHasModifiedItems builds the snack query
 * with its change filters on and checks whether any row comes back. Every method logs and shows
 * any exception and closes the shared database connection in finally.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;

namespace POSSPRO_Models
{
    public class SalesPrint
    {
        public static string GetSalesReceiptSQL(long header_id, double eoiDisc)
        {
            try
            {
                // When bundleName is non-empty, it is added after the item name on a new line in
                // parentheses. For example, "Cola" with bundle "Menu" prints as "Cola" followed by
                // "(Menu)".
                string lQuery = "SELECT items.name || (CASE WHEN LENGTH(stock_mvtdetails.bundleName) > 0 THEN \" \n(\" || stock_mvtdetails.bundleName || \")\" ELSE \"\" END)  AS name, ";
                lQuery += "items.barCode UPC, COALESCE(stock_mvtdetails.qty, 0) QTY, items.unit UOM, COALESCE(stock_mvtdetails.unitPriceSC, 0) UP, stock_mvtdetails.giftCardNumber, ";
                // A non-zero eoiDisc changes how disc1 is counted: it applies only to lines whose
                // disc2 is non-zero, and other lines show a discount of 0 at full price.
                if(eoiDisc != 0) {
                    // For example, qty 2, unitPriceSC 10 and disc1 15 give TOTAL 2*10*(1-15/100) =
                    // 17 when disc2 is non-zero, and 20 when disc2 is 0. The 0.00001 lifts values
                    // that lie just under a half-cent before rounding to two decimals.
                    lQuery += "ROUND(0.00001+(CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END),2) Discount, (COALESCE(stock_mvtdetails.qty, 0) * COALESCE(stock_mvtdetails.unitPriceSC, 0) * (1-(CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END)/100)) TOTAL, ";
                } else {
                    lQuery += "ROUND(0.00001 + COALESCE(stock_mvtdetails.disc1, 0),2) Discount, (COALESCE(stock_mvtdetails.qty, 0) * COALESCE(stock_mvtdetails.unitPriceSC, 0) * (1-(COALESCE(stock_mvtdetails.disc1, 0)/100))) TOTAL, ";
                }
                // A line is marked taxable when vatRate is merely non-null, so a rate of 0 still
                // shows 'T'. The LEFT JOIN keeps lines whose item is missing, and their item
                // columns come back null.
                lQuery += "(case when stock_mvtdetails.vatRate IS NOT NULL THEN 'T' ELSE '' END) Taxable FROM stock_mvtdetails LEFT JOIN items on stock_mvtdetails.item_id = items.id WHERE header_id = " + header_id + " ORDER BY stock_mvtdetails.id";

                return lQuery;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name);

                // On failure the caller gets an empty string instead of a query.
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static string GetSnackSalesReceiptSQL(long header_id, long printerId = 0, bool skipItemsNotToBePrinted = false, bool FROMHold = false, bool modifiedItemsOnly = false, bool skipPriceChangeItems = false)
        {
            try
            {
                // Both halves of the UNION must keep the same twelve columns in the same order,
                // because UNION matches the columns by position.
                string lQuery = "SELECT details.id AS id, details.mainLineNbr AS mainLineNbr, items.name AS name, items.barCode AS UPC, COALESCE(details.qty, 0) AS QTY, items.unit AS UOM, COALESCE(details.unitPriceSC, 0) AS UP, details.giftCardNumber AS giftCardNumber, ROUND(0.00001 + COALESCE(details.disc1, 0),2) AS Discount, (COALESCE(details.qty, 0) * COALESCE(details.unitPriceSC, 0) * (1-(COALESCE(details.disc1, 0)/100))) AS TOTAL, (CASE WHEN details.vatRate IS NOT NULL THEN 'T' ELSE '' END) AS Taxable, details.hasChanges ";

                if(FROMHold)
                {
                    lQuery += "FROM snack_sales_hold_details AS details LEFT JOIN items ON details.item_id = items.id LEFT JOIN snack_item_categories_items AS ci ON ci.item_id = details.item_id ";
                } else
                {
                    lQuery += "FROM stock_mvtdetails AS details LEFT JOIN items ON details.item_id = items.id LEFT JOIN snack_item_categories_items AS ci ON ci.item_id = details.item_id ";
                }

                // A printerId of 0 means no printer filter. A condition on ci drops rows that have
                // no category link, since a null never matches. If the session variable is null,
                // Convert.ToInt64 gives 0.
                lQuery += "WHERE details.header_id = " + header_id + " AND (details.mainLineNbr IS NOT NULL AND details.mainLineNbr <> 0) "
                + (printerId != 0 ? "AND ci.printer_setup_id = " + printerId + " " : " ")
                + (skipItemsNotToBePrinted ? "AND ci.printer_setup_id <> 0 " : " ")
                + (modifiedItemsOnly ? "AND details.hasChanges = 1 " : " ")
                + (skipPriceChangeItems ? "AND details.item_id <> " + Convert.ToInt64(LorroNia.Session.GetSessionVariable("snackSalesEditPriceItemId")) + " " : " ")
                + "UNION SELECT extra.id AS id, extra.lineNbr AS mainLineNbr, (CASE "
                + " WHEN extra.type = 1 THEN '---'||extra.description WHEN extra.type = 2 THEN '---NO '||extra.description WHEN extra.type = 3 THEN '--- '||ei.name ELSE extra.description "
                + "END) AS name, '~~~~~' AS UPC, (CASE WHEN extra.type = 3 THEN COALESCE(extra.qty, 0) ELSE NULL END) AS QTY, NULL AS UOM, (CASE WHEN extra.type = 3 THEN COALESCE(extra.up, 0) ELSE NULL END) AS UP, NULL AS giftCardNumber, NULL AS Discount, (CASE WHEN extra.type = 3 THEN ROUND(COALESCE(extra.qty, 0) * COALESCE(extra.up, 0),2) ELSE NULL END) AS TOTAL, NULL AS Taxable, (mvt.hasChanges) as hasChanges ";

                if (FROMHold)
                {
                    // Each extra is joined to its parent line by header and line number, so the
                    // category and hasChanges filters below test the parent item.
                    lQuery += "FROM snack_sales_hold_extra_items AS extra LEFT JOIN items AS ei ON ei.id = extra.item_id LEFT JOIN snack_sales_hold_details AS mvt ON mvt.header_id = extra.header_id AND mvt.mainLineNbr = extra.lineNbr LEFT JOIN snack_item_categories_items AS ci ON ci.item_id = mvt.item_id ";
                }
                else
                {
                    lQuery += "FROM stock_mvtdetails_extra_items AS extra LEFT JOIN items AS ei ON ei.id = extra.item_id LEFT JOIN stock_mvtdetails AS mvt ON mvt.header_id = extra.header_id AND mvt.mainLineNbr = extra.lineNbr LEFT JOIN snack_item_categories_items AS ci ON ci.item_id = mvt.item_id ";
                }

                lQuery += "WHERE extra.header_id = " + header_id + " "
                + (printerId != 0 ? "AND ci.printer_setup_id = " + printerId + " " : " ")
                + (skipItemsNotToBePrinted ? "AND ci.printer_setup_id <> 0 " : " ")
                + (modifiedItemsOnly ? "AND mvt.hasChanges = 1 " : " ")
                + (skipPriceChangeItems ? "AND mvt.item_id <> " + Convert.ToInt64(LorroNia.Session.GetSessionVariable("snackSalesEditPriceItemId")) + " " : " ")
                + "ORDER BY " + (FROMHold ? "hasChanges ASC, " : "") + " mainLineNbr ASC, UPC ASC, id ASC ";

                return lQuery;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name);

                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static bool SnackSalesReceiptHasModifiedItems(long header_id, long printerId = 0, bool skipItemsNotToBePrinted = false, bool FROMHold = false)
        {
            try
            {
                // Check for modifications with the flags set
                string lQuery = GetSnackSalesReceiptSQL(header_id, printerId, skipItemsNotToBePrinted, FROMHold, modifiedItemsOnly: true, skipPriceChangeItems: true);
                
                // Only the presence of rows matters here, and no row is read.
                using (System.Data.SQLite.SQLiteDataReader dr = LorroNia.DBConnect.GetDatareaderFromQueryString(lQuery))
                {
                    if (dr.HasRows)
                    {
                        return true;
                    }
                    else 
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name);
                // An error is reported as no modified items.
                return false;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }
    }
}
