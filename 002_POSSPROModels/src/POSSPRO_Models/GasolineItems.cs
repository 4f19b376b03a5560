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
    /// Static data access for gasoline_items, the fuel prices of stock items (item_id). Its
    /// validation twin is SolleRia.GasolineItems. isMixed is the text "1" for a mixed fuel.
    /// </summary>
    public static class GasolineItems
    {
        public static string table_name = "gasoline_items";

        public static GasolineItem LoadRecordById(long id)
        {
            try
            {
                return Records.LoadRecordByID<GasolineItem>(table_name, id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new GasolineItem();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The id of the company's gasoline item whose field has this value, or 0. field must be a
        /// column name.
        /// </summary>
        public static long GetIdByFieldValue(long company_id, string field, string value)
        {
            try
            {
                var parameters = new Dictionary<string, string>
                {
                    { "@company_id", company_id.ToString() },
                    { "@value", value }
                };
                return Convert.ToInt64(Records.LoadValue("SELECT id FROM [" + table_name + "] WHERE company_id = @company_id AND [" + field + "] = @value LIMIT 1", parameters));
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
        /// True when another gasoline item of the company (not without_record_id) already has this
        /// value in field; used to refuse a second price record for one item.
        /// </summary>
        public static bool RecordHasFieldWithValue(string field, string value, long company_id, long without_record_id)
        {
            try
            {
                var parameters = new Dictionary<string, string>
                {
                    { "@value", value },
                    { "@company_id", company_id.ToString() },
                    { "@without_record_id", without_record_id.ToString() }
                };
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString("SELECT id FROM [" + table_name + "] WHERE [" + field + "] = @value AND company_id = @company_id AND id <> @without_record_id", parameters))
                {
                    return reader.HasRows;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static long Count(long company_id)
        {
            try
            {
                var parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
                return Convert.ToInt64(Records.LoadValue("SELECT COUNT(id) AS 'count' FROM [" + table_name + "] WHERE company_id = @company_id", parameters));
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
        /// The stock items that have gasoline prices in the company, sorted by name.
        /// </summary>
        public static List<Item> LoadAllGasolineItems(long company_id)
        {
            try
            {
                string sql = "SELECT items.* FROM [" + table_name + "] INNER JOIN items ON items.id = [" + table_name + "].item_id WHERE [" + table_name + "].company_id = @company_id ORDER BY items.name";
                var parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
                return Records.LoadList<Item>(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<Item>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts the record without its id; SQLite assigns one, returned as inserted_id.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(GasolineItem record)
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
        /// Writes every column of the record to the row with the given id.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, GasolineItem record)
        {
            try
            {
                return Records.UpdateRecord(table_name, id, record);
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

        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                return DBConnect.ExecuteQuery("DELETE FROM [" + table_name + "] WHERE id = @id", new Dictionary<string, string> { { "@id", id.ToString() } });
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
        /// Returns SQL only, with its parameters: the gasoline items of the company for a combo, as id (the gasoline
        /// item), item_id, name and isMixed, sorted by name.
        /// </summary>
        public static string GetComboSQL(long company_id, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
            return "SELECT [" + table_name + "].id AS 'id', [" + table_name + "].item_id AS 'item_id', items.name AS 'name', [" + table_name + "].isMixed AS 'isMixed' " +
                "FROM [" + table_name + "] INNER JOIN items ON items.id = [" + table_name + "].item_id WHERE [" + table_name + "].company_id = @company_id ORDER BY items.name";
        }

        /// <summary>
        /// As GetComboSQL, without the mixed fuels (the components a mixture can be made of).
        /// </summary>
        public static string GetComboSQLNonMixed(long company_id, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
            return "SELECT [" + table_name + "].id AS 'id', [" + table_name + "].item_id AS 'item_id', items.name AS 'name', [" + table_name + "].isMixed AS 'isMixed' " +
                "FROM [" + table_name + "] INNER JOIN items ON items.id = [" + table_name + "].item_id WHERE [" + table_name + "].company_id = @company_id AND COALESCE([" + table_name + "].isMixed, '0') <> '1' ORDER BY items.name";
        }

        /// <summary>
        /// Returns SQL only, with its parameters: the gasoline items of the company as ID, SKU, UPC, Item, the four
        /// prices and Mixed, those whose SKU, UPC or name contain the search text.
        /// </summary>
        public static string GetDataGridSQL(long company_id, string searchKey, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() }, { "@key", "%" + searchKey + "%" } };
            string sql = "SELECT [" + table_name + "].id AS 'ID', items.code AS 'SKU', items.barCode AS 'UPC', items.name AS 'Item', " +
                "[" + table_name + "].cashPrice AS 'Cash Price', [" + table_name + "].creditPrice AS 'Credit Price', " +
                "[" + table_name + "].servedCashPrice AS 'Served Cash Price', [" + table_name + "].serverCreditPrice AS 'Served Credit Price', " +
                "(CASE WHEN [" + table_name + "].isMixed = '1' THEN 'Yes' ELSE 'No' END) AS 'Mixed' " +
                "FROM [" + table_name + "] INNER JOIN items ON items.id = [" + table_name + "].item_id WHERE [" + table_name + "].company_id = @company_id ";

            if (!string.IsNullOrEmpty(searchKey))
            {
                sql += "AND (items.code LIKE @key OR items.barCode LIKE @key OR items.name LIKE @key) ";
            }

            return sql + "ORDER BY items.name";
        }

        /// <summary>
        /// The gasoline items of the session company, at most limit rows, for the data upload.
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSyncGasolineItems(string limit = "5000")
        {
            try
            {
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = "SELECT * FROM [" + table_name + "] WHERE company_id = @CompanyId LIMIT 0,@Limit;";
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));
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
