/*
 * Builds SQLite query text for sales held in stock_mvtheaders_hold, and counts the held headers
 * per company. GetSearchSQL and GetDataGridSQL only return strings for a caller to run. Count runs
 * its query through LorroNia.DBConnect and reads the single result. Each method logs any
 * exception, shows it in an error message box and returns an empty string or 0 instead of
 * throwing. Each one also closes the shared database connection in its finally block.
 */
using System;
namespace POSSPRO_Models
{
    public class RestoreSales
    {
        /// <summary>
        /// This field is public and writable, and Count reads it each time it runs, while
        /// GetDataGridSQL spells the table name out in its text.
        /// </summary>
        public static string table_name = "stock_mvtheaders_hold";
        /// <summary>
        /// Returns a WHERE fragment matching the key anywhere in the description or the created
        /// text of the given table; quotes in the key are escaped first. The parameter hides the
        /// static table_name.
        /// </summary>
        public static string GetSearchSQL(string searchKey, string table_name)
        {
            try
            {
                searchKey = LorroNia.StringManipulation.EscapeSingleQuote(searchKey);
                // The fragment starts with a space and sits in parentheses, so it can follow WHERE
                // or AND without changing how its OR binds. An empty key gives '%%', which matches
                // every row whose column is not null.
                return " ("+ table_name+ ".hold_description like '%" + searchKey + "%' "
                        + "or " + table_name + ".created like '%" + searchKey + "%')";
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                // An empty fragment placed after WHERE would leave invalid SQL, so a caller needs
                // to check for it.
                return string.Empty;
            }
            finally
            {
                // This runs on success and failure alike, so the shared connection is closed after
                // every call.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Counts held headers for the company; returns 0 when none exist or the query fails.
        /// </summary>
        public static long Count(long company_id)
        {
            try
            {
                long records = 0;
                // The count is aliased 'count' so the reader below can fetch it by that name.
                string strSQL = "select count(" + table_name + ".id) as 'count' "
                               +"from [" +table_name+ "] " +
                               "where " + table_name + ".company_id = '" + company_id + "'";


                using (System.Data.SQLite.SQLiteDataReader reader = LorroNia.DBConnect.GetDatareaderFromQueryString(strSQL))
                {
                    // A count with no matching rows still yields one row holding 0, and records
                    // stays 0 if nothing is read.
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            records = Convert.ToInt64(reader["count"].ToString());
                            // A count query gives one row, so only the first is read.
                            break;
                        }
                    }
                }
                return records;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                // Failure also returns 0, so the result alone does not tell an error apart from an
                // empty hold list.
                return 0;
            }
            finally
            {
                // The connection is closed after the using block has disposed the reader.
                LorroNia.DBConnect.CloseDBConnection();
            }

        }

        /// <summary>
        /// Builds, but does not run, the grid query for held sales of this company, till warehouse
        /// and register, one row per held header.
        /// </summary>
        public static string GetDataGridSQL(long company_id)
        {
            try
            {
                // The sales total works as follows. Each detail line's qty * unitPriceSC is
                // reduced by disc1 percent, and it is rounded to 2 places. When eoiDiscount is
                // nonzero, disc1 counts only on lines whose disc2 is nonzero. These are summed and
                // rounded again. Then VAT is added, computed as qty * unitPriceSC * calculatedDisc
                // rounded to 2, times vatRate/100, with lines whose vatRate is null adding 0. The
                // result is rounded, eoiDiscount is subtracted and clientBalanceRisk is added. The
                // 0.00001 nudges a half-cent value over the midpoint, so 2.345 rounds to 2.35.
                // Example: qty 2, price 10.005, disc1 10 gives 20.01 * 0.9 = 18.009, which rounds
                // to 18.01.
                string SQLCmd = "";
                // A created value already ending in 'M' is shown as stored; otherwise the 24-hour
                // time is turned into 12-hour with AM/PM, so 14:05 shows as 02:05 PM and 12:30
                // stays 12:30 PM.
                SQLCmd = "select stock_mvtheaders_hold.id," +
                            " CASE" +
                            " WHEN SUBSTR(stock_mvtheaders_hold.created,-1) = 'M'" +
                            "     THEN stock_mvtheaders_hold.created" +
                            " WHEN CAST(strftime('%H', stock_mvtheaders_hold.created) AS INTEGER) = 12" +
                            "     THEN strftime('%m-%d-%Y %H:%M:%S', stock_mvtheaders_hold.created) || ' PM'" +
                            " WHEN CAST(strftime('%H', stock_mvtheaders_hold.created) AS INTEGER) > 12" +
                            "     THEN strftime('%m-%d-%Y %H:%M:%S', stock_mvtheaders_hold.created, '-12 Hours') || ' PM'" +
                            " ELSE strftime('%m-%d-%Y %H:%M:%S', stock_mvtheaders_hold.created) || ' AM' END as 'Holding Date'," +
                            " stock_mvtheaders_hold.hold_description as 'Description'," +
                            " clients.name as 'Client'," +
                            " ROUND(0.00001" +
                            " + ROUND(0.00001" +
                                        " + Sum(Round(0.00001 + stock_mvtdetails_hold.qty * stock_mvtdetails_hold.unitPriceSC *" +
                                        " (1 - (CASE WHEN Coalesce(eoiDiscount, 0) <> 0 THEN(CASE WHEN stock_mvtdetails_hold.disc2 <> 0 THEN stock_mvtdetails_hold.disc1 ELSE 0 END) " +
                                        " ELSE Coalesce(stock_mvtdetails_hold.disc1, 0) END) / 100), 2))," +
                            " 2)" +
                          " +ROUND(Sum(Round(" +
                            " CASE when stock_mvtdetails_hold.vatRate IS NOT NULL " +
                            "THEN Round(0.00001 + stock_mvtdetails_hold.qty * stock_mvtdetails_hold.unitPriceSC * stock_mvtdetails_hold.calculatedDisc, 2) * coalesce(stock_mvtdetails_hold.vatRate, 0) / 100 " +
                            "ELSE 0 END, 20)), 20)," +
                            " 2)" +
                            " -Coalesce(stock_mvtheaders_hold.eoiDiscount,0)" +
                            " +Coalesce(stock_mvtheaders_hold.clientBalanceRisk,0)" +
                            " as 'Sales Total " + LorroNia.Session.primary_currency.nativeDescription + "'," +
                            "(CASE WHEN LENGTH (GROUP_CONCAT(items.name)) > 100 THEN " +
                            "(SUBSTR(GROUP_CONCAT(items.name),1,100) || '...') ELSE SUBSTR(GROUP_CONCAT(items.name),1,100) END) as 'Items in Sales'" +

                            " from stock_mvtheaders_hold" +
                            " Inner Join stock_mvtdetails_hold on stock_mvtdetails_hold.header_id = stock_mvtheaders_hold.id" +
                            " Inner Join items on items.id = stock_mvtdetails_hold.item_id" +
                            " Inner Join clients on clients.id = stock_mvtheaders_hold.cashclient_id" +
                            " where stock_mvtheaders_hold.company_id = " + company_id +
                            " and stock_mvtheaders_hold.posWarehouse_id = " + LorroNia.Session.settings.pos_id +
                            " and stock_mvtheaders_hold.register_number = " + LorroNia.Session.settings.register_number +
                            " group by stock_mvtheaders_hold.id";


                // All joins are inner, so a held header with no detail lines, or whose item or
                // client row is missing, is left out. Rows are also limited to the session's
                // pos_id and register_number. Items in Sales joins the item names with commas and
                // cuts the list at 100 characters, adding '...' only when it is longer.
                return SQLCmd;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

    }
}
