using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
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

        /// <summary>
        /// Copies the columns of the current row into the properties of the same name. NULLs and
        /// columns with no such property are skipped.
        /// </summary>
        private static T ReadRecord<T>(SQLiteDataReader reader) where T : new()
        {
            T record = new T();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                PropertyInfo property = typeof(T).GetProperty(reader.GetName(i));
                if (property == null || !property.CanWrite || reader.IsDBNull(i))
                {
                    continue;
                }
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object value = reader.GetValue(i);
                property.SetValue(record, type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
            }
            return record;
        }

        public static SnackSalesHold LoadRecordById(long id)
        {
            try
            {
                var parameters = new Dictionary<string, string> { { "@id", id.ToString() } };
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString("SELECT * FROM [" + table_name + "] WHERE id = @id", parameters))
                {
                    if (reader.Read())
                    {
                        return ReadRecord<SnackSalesHold>(reader);
                    }
                }
                return new SnackSalesHold();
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
                string columns = "";
                string values = "";
                var parameters = new List<SQLiteParameter>();
                foreach (PropertyInfo property in typeof(SnackSalesHold).GetProperties())
                {
                    if (property.Name == "id")
                    {
                        continue;
                    }
                    columns += "[" + property.Name + "], ";
                    values += "@" + property.Name + ", ";
                    parameters.Add(new SQLiteParameter("@" + property.Name, property.GetValue(record) ?? DBNull.Value));
                }

                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    DBConnect.sql_cmd.CommandText = "INSERT INTO [" + table_name + "] (" + columns.TrimEnd(' ', ',') + ") VALUES (" + values.TrimEnd(' ', ',') + ")";
                    DBConnect.sql_cmd.Parameters.AddRange(parameters.ToArray());
                    long affectedRows = DBConnect.sql_cmd.ExecuteNonQuery();
                    return new Dictionary<string, long>() { { "inserted_id", affectedRows > 0 ? DBConnect.sql_con.LastInsertRowId : 0 }, { "number_of_affected_rows", affectedRows } };
                }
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
                string assignments = "";
                var parameters = new List<SQLiteParameter>();
                foreach (PropertyInfo property in typeof(SnackSalesHold).GetProperties())
                {
                    if (property.Name == "id")
                    {
                        continue;
                    }
                    assignments += "[" + property.Name + "] = @" + property.Name + ", ";
                    parameters.Add(new SQLiteParameter("@" + property.Name, property.GetValue(record) ?? DBNull.Value));
                }
                parameters.Add(new SQLiteParameter("@id", record.id));

                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    DBConnect.sql_cmd.CommandText = "UPDATE [" + table_name + "] SET " + assignments.TrimEnd(' ', ',') + " WHERE id = @id";
                    DBConnect.sql_cmd.Parameters.AddRange(parameters.ToArray());
                    long affectedRows = DBConnect.sql_cmd.ExecuteNonQuery();
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", affectedRows } };
                }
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
        /// Returns SQL only: the held orders, oldest first, as ID, Order #, Sales Type, Date/Time,
        /// Description, Notes, Status and Items in Sales (the item names, cut at 100 characters),
        /// those whose description, notes or order number contain the search text.
        /// </summary>
        public static string GetDataGridSQL(string searchKey)
        {
            string sql = "SELECT h.id AS 'ID', h.orderNumber AS 'Order #', h.salesType AS 'Sales Type', h.time AS 'Date/Time', h.description AS 'Description', " +
                "h.notes AS 'Notes', h.status AS 'Status', " +
                "(CASE WHEN LENGTH(GROUP_CONCAT(items.name, ', ')) > 100 THEN SUBSTR(GROUP_CONCAT(items.name, ', '), 1, 100) || '...' ELSE GROUP_CONCAT(items.name, ', ') END) AS 'Items in Sales' " +
                "FROM [" + table_name + "] AS h " +
                "LEFT JOIN snack_sales_hold_details AS d ON d.header_id = h.id AND d.mainLineNbr IS NOT NULL AND d.mainLineNbr <> 0 " +
                "LEFT JOIN items ON items.id = d.item_id ";

            if (!string.IsNullOrEmpty(searchKey))
            {
                string key = searchKey.Replace("'", "''");
                sql += "WHERE (h.description LIKE '%" + key + "%' OR h.notes LIKE '%" + key + "%' OR CAST(h.orderNumber AS TEXT) LIKE '%" + key + "%') ";
            }

            return sql + "GROUP BY h.id ORDER BY h.id";
        }
    }
}
