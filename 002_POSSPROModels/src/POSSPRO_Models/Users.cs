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
    /// Static data access for the users table (id, username, password hash), replaced as a whole
    /// by the user sync. A failure is logged and shown, and the result is empty or 0.
    /// </summary>
    public static class Users
    {
        public static string table_name = "users";

        public static long Count()
        {
            try
            {
                long count = 0;
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString("SELECT COUNT(id) AS 'count' FROM [" + table_name + "]"))
                {
                    if (reader.Read())
                    {
                        count = Convert.ToInt64(reader["count"]);
                    }
                }
                return count;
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

        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                return DBConnect.ExecuteQuery("DELETE FROM [" + table_name + "]");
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
        /// Inserts every record with its own id in one transaction (the sync downloads keep the
        /// server's ids). Both counts of the result are 0; an empty result marks an error.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<User> list)
        {
            try
            {
                if (list == null || list.Count <= 0)
                {
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }

                PropertyInfo[] properties = typeof(User).GetProperties();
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
                    foreach (User record in list)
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
