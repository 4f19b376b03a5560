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
    /// Static data access for the item groups table, replaced by the sync.
    /// </summary>
    public static class Groups
    {
        public static string table_name = "groups";

        /// <summary>
        /// Returns SQL only: the groups of the company (id, name, ...), sorted by name.
        /// </summary>
        public static string GetComboSQL(long company_id)
        {
            return "SELECT * FROM [" + table_name + "] WHERE company_id = " + company_id.ToString() + " ORDER BY name";
        }

        /// <summary>
        /// The id of the group with this name in the session company, or 0.
        /// </summary>
        public static long GetIdByName(string groupName)
        {
            try
            {
                long id = 0;
                var parameters = new Dictionary<string, string>
                {
                    { "@name", groupName },
                    { "@company_id", Session.company.id.ToString() }
                };
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString("SELECT id FROM [" + table_name + "] WHERE name = @name AND company_id = @company_id LIMIT 1", parameters))
                {
                    if (reader.Read())
                    {
                        id = Convert.ToInt64(reader["id"]);
                    }
                }
                return id;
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
        /// Inserts every record with its own id in one transaction (the sync downloads keep the
        /// server's ids). Both counts of the result are 0; an empty result marks an error.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<Group> list)
        {
            try
            {
                if (list == null || list.Count <= 0)
                {
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }

                PropertyInfo[] properties = typeof(Group).GetProperties();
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
                    foreach (Group record in list)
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
