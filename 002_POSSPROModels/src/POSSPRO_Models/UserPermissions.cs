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
    /// Static data access for user_permissions, filled from the ERP by the sync. Every method
    /// catches its own exception, logs and shows it, and returns an empty result, which callers
    /// treat as "nothing allowed".
    /// </summary>
    public static class UserPermissions
    {
        public static string table_name = "user_permissions";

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
        /// The permissions of the logged-in user in the current company for the given actions.
        /// actions is one action or a comma separated list ("sales, pos_manager, order").
        /// user_id 0 means the logged-in user; another id loads that user's permissions (a manager
        /// login).
        /// </summary>
        public static List<UserPermission> LoadRecordsByUserIdandAction(string actions, long user_id = 0)
        {
            return LoadRecordsByUserIdandAction(user_id == 0 ? Session.user_profile.user_id : user_id, Session.company.id, actions);
        }

        public static List<UserPermission> LoadRecordsByUserIdandAction(long user_id, long company_id, string actions)
        {
            List<UserPermission> list = new List<UserPermission>();
            try
            {
                var parameters = new Dictionary<string, string>
                {
                    { "@user_id", user_id.ToString() },
                    { "@company_id", company_id.ToString() }
                };
                List<string> names = new List<string>();
                foreach (string action in (actions ?? "").Split(','))
                {
                    if (action.Trim() != "")
                    {
                        string name = "@action" + names.Count.ToString();
                        names.Add(name);
                        parameters.Add(name, action.Trim());
                    }
                }
                if (names.Count == 0)
                {
                    return list;
                }

                string sql = "SELECT * FROM [" + table_name + "] WHERE user_id = @user_id AND company_id = @company_id AND action IN (" + string.Join(", ", names) + ")";
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    while (reader.Read())
                    {
                        list.Add(ReadRecord<UserPermission>(reader));
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<UserPermission>();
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
        public static Dictionary<string, long> InsertBatch(List<UserPermission> list)
        {
            try
            {
                if (list == null || list.Count <= 0)
                {
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }

                PropertyInfo[] properties = typeof(UserPermission).GetProperties();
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
                    foreach (UserPermission record in list)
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
