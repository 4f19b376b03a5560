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
    /// Static data access for snack_sales_hold, the snack orders placed on hold (sent to the
    /// kitchen); their lines are in snack_sales_hold_details and their extras in
    /// snack_sales_hold_extra_items.
    /// </summary>
    public static class SnackSalesHolds
    {
        public static string table_name = "snack_sales_hold";

        public static SnackSalesHold LoadRecordById(long id)
        {
            try
            {
                return Records.LoadRecordByID<SnackSalesHold>(table_name, id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new SnackSalesHold();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts the record without its id; SQLite assigns one, returned as inserted_id.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(SnackSalesHold record)
        {
            try
            {
                return Records.InsertRecord(table_name, record);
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
        /// Writes every column of the held order to its row (record.id).
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(SnackSalesHold record)
        {
            try
            {
                return Records.UpdateRecord(table_name, record.id, record);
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
        /// Removes the held order with its lines and extras (restoring it moves them back into the
        /// sales screen).
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                var parameters = new Dictionary<string, string> { { "@id", id.ToString() } };
                DBConnect.ExecuteQuery("DELETE FROM snack_sales_hold_extra_items WHERE header_id = @id", parameters);
                DBConnect.ExecuteQuery("DELETE FROM snack_sales_hold_details WHERE header_id = @id", parameters);
                return DBConnect.ExecuteQuery("DELETE FROM [" + table_name + "] WHERE id = @id", parameters);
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
        /// Returns SQL only, with its parameters: the held orders, oldest first, as ID, Order #, Sales Type, Date/Time,
        /// Description, Notes, Status and Items in Sales (the item names, cut at 100 characters),
        /// those whose description, notes or order number contain the search text.
        /// </summary>
        public static string GetDataGridSQL(string searchKey, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@key", "%" + searchKey + "%" } };
            string sql = "SELECT h.id AS 'ID', h.orderNumber AS 'Order #', h.salesType AS 'Sales Type', h.time AS 'Date/Time', h.description AS 'Description', " +
                "h.notes AS 'Notes', h.status AS 'Status', " +
                "(CASE WHEN LENGTH(GROUP_CONCAT(items.name, ', ')) > 100 THEN SUBSTR(GROUP_CONCAT(items.name, ', '), 1, 100) || '...' ELSE GROUP_CONCAT(items.name, ', ') END) AS 'Items in Sales' " +
                "FROM [" + table_name + "] AS h " +
                "LEFT JOIN snack_sales_hold_details AS d ON d.header_id = h.id AND d.mainLineNbr IS NOT NULL AND d.mainLineNbr <> 0 " +
                "LEFT JOIN items ON items.id = d.item_id ";

            if (!string.IsNullOrEmpty(searchKey))
            {
                sql += "WHERE (h.description LIKE @key OR h.notes LIKE @key OR CAST(h.orderNumber AS TEXT) LIKE @key) ";
            }

            return sql + "GROUP BY h.id ORDER BY h.id";
        }
    }
}
