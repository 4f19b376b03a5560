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
    /// Static data access for user_profiles (the names of the users), replaced as a whole by the
    /// user sync. A profile that is not found comes back as an empty UserProfile (id 0).
    /// </summary>
    public static class UserProfiles
    {
        public static string table_name = "user_profiles";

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

        public static UserProfile LoadRecordByUserId(long user_id)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE user_id = @user_id LIMIT 1";
                var parameters = new Dictionary<string, string> { { "@user_id", user_id.ToString() } };
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    if (reader.Read())
                    {
                        return ReadRecord<UserProfile>(reader);
                    }
                }
                return new UserProfile();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new UserProfile();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The profile of the user with this login name.
        /// </summary>
        public static UserProfile GetUserProfile(string username)
        {
            try
            {
                string sql = "SELECT [" + table_name + "].* FROM [" + table_name + "] INNER JOIN users ON users.id = [" + table_name + "].user_id WHERE users.username = @username LIMIT 1";
                var parameters = new Dictionary<string, string> { { "@username", username } };
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    if (reader.Read())
                    {
                        return ReadRecord<UserProfile>(reader);
                    }
                }
                return new UserProfile();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new UserProfile();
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
        public static Dictionary<string, long> InsertBatch(List<UserProfile> list)
        {
            try
            {
                if (list == null || list.Count <= 0)
                {
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }

                PropertyInfo[] properties = typeof(UserProfile).GetProperties();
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
                    foreach (UserProfile record in list)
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
