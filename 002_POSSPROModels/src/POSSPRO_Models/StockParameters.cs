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
    /// Static data access for stock_parameters, one row per company, replaced by the sync. The
    /// load fills only the columns the table has, so it also works before the migrations that add
    /// the newer columns have run.
    /// </summary>
    public static class StockParameters
    {
        public static string table_name = "stock_parameters";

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

        /// <summary>
        /// The parameters of the company, or an empty StockParameter (id 0) when there are none.
        /// </summary>
        public static StockParameter LoadRecordByCompanyId(long company_id)
        {
            try
            {
                var parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString("SELECT * FROM [" + table_name + "] WHERE company_id = @company_id LIMIT 1", parameters))
                {
                    if (reader.Read())
                    {
                        return ReadRecord<StockParameter>(reader);
                    }
                }
                return new StockParameter();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new StockParameter();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts every record with its own id in one transaction (the sync downloads keep the
        /// server's ids). Both counts of the result are 0; an empty result marks an error.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<StockParameter> list)
        {
            try
            {
                if (list == null || list.Count <= 0)
                {
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }

                PropertyInfo[] properties = typeof(StockParameter).GetProperties();
                string columns = "";
                string values = "";
                foreach (PropertyInfo property in properties)
                {
                    columns += "[" + property.Name + "], ";
                    values += "@" + property.Name + ", ";
                }
                string sql = "INSERT INTO [" + table_name + "] (" + columns.TrimEnd(' ', ',') + ") VALUES (" + values.TrimEnd(' ', ',') + ")";

                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;
                    foreach (StockParameter record in list)
                    {
                        DBConnect.sql_cmd.Parameters.Clear();
                        foreach (PropertyInfo property in properties)
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name, property.GetValue(record) ?? DBNull.Value));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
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
    }
}
