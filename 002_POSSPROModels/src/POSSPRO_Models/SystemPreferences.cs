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
    /// Static data access for pos_system_preferences, one row per named setting
    /// (preferenceDescription) holding its text value (preferenceValue). Reads fill only the
    /// columns the table has, so they also work on a database not yet migrated (listOrder arrives
    /// with v_54). A preference that is not found comes back as an empty SystemPreference (id 0).
    /// </summary>
    public static class SystemPreferences
    {
        public static string table_name = "pos_system_preferences";

        public static SystemPreference LoadRecordByDescription(string description)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE preferenceDescription = @description LIMIT 1";
                var parameters = new Dictionary<string, string> { { "@description", description } };

                return Records.LoadFirst<SystemPreference>(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new SystemPreference();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Keyed by preferenceDescription. Only preferences that exist are in the result, so a
        /// caller that indexes a missing one gets KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, SystemPreference> LoadRecordsByDescription(List<string> descriptions)
        {
            Dictionary<string, SystemPreference> result = new Dictionary<string, SystemPreference>();
            try
            {
                if (descriptions == null || descriptions.Count == 0)
                {
                    return result;
                }

                var parameters = new Dictionary<string, string>();
                List<string> names = new List<string>();
                for (int i = 0; i < descriptions.Count; i++)
                {
                    if (!parameters.ContainsValue(descriptions[i]))
                    {
                        names.Add("@d" + i.ToString());
                        parameters.Add("@d" + i.ToString(), descriptions[i]);
                    }
                }
                string sql = "SELECT * FROM [" + table_name + "] WHERE preferenceDescription IN (" + string.Join(", ", names) + ")";

                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    while (reader.Read())
                    {
                        SystemPreference record = Records.ReadRecord<SystemPreference>(reader);
                        result[record.preferenceDescription] = record;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return result;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static SystemPreference LoadRecordByID(long id)
        {
            try
            {
                return Records.LoadRecordByID<SystemPreference>(table_name, id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new SystemPreference();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Writes the value of the preference named by preference.preferenceDescription. A row that
        /// does not exist is not created: number_of_affected_rows is then 0.
        /// </summary>
        public static Dictionary<string, long> UpdateRecordByDescription(SystemPreference preference)
        {
            try
            {
                string sql = "UPDATE [" + table_name + "] SET preferenceValue = @value WHERE preferenceDescription = @description";
                var parameters = new Dictionary<string, string>
                {
                    { "@value", preference.preferenceValue ?? "" },
                    { "@description", preference.preferenceDescription }
                };
                return DBConnect.ExecuteQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long> { { "number_of_affected_rows", 0 }, { "inserted_id", 0 } };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// True when the named preference exists and took the value.
        /// </summary>
        public static bool UpdatePreference(string description, string value)
        {
            SystemPreference preference = new SystemPreference { preferenceDescription = description, preferenceValue = value };
            return UpdateRecordByDescription(preference)["number_of_affected_rows"] > 0;
        }

        /// <summary>
        /// Records a successful exchange with the server: LastSyncDate gets date and time as
        /// "yyyy-MM-dd HH:mm:ss" (the form Login parses for the days-without-internet check) and
        /// LastSyncTime the time alone.
        /// </summary>
        public static void SetLastSyncTime(DateTime syncTime)
        {
            UpdatePreference("LastSyncDate", syncTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            UpdatePreference("LastSyncTime", syncTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The date part ("yyyy-MM-dd") of LastSyncDate.
        /// </summary>
        public static string GetLastSyncDate()
        {
            string value = LoadRecordByDescription("LastSyncDate").preferenceValue ?? "";
            return value.Length > 10 ? value.Substring(0, 10) : value;
        }

        public static string GetLastSyncTime()
        {
            return LoadRecordByDescription("LastSyncTime").preferenceValue ?? "";
        }

        /// <summary>
        /// Raises VerifoneCounter by one (an empty or non-numeric value counts as 0) and puts the
        /// new value in Session.VerifoneCounter for the next terminal request.
        /// </summary>
        public static void IncrementVerifoneCounter()
        {
            try
            {
                long counter;
                if (!long.TryParse(LoadRecordByDescription("VerifoneCounter").preferenceValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out counter))
                {
                    counter = 0;
                }
                counter++;
                string newValue = counter.ToString(CultureInfo.InvariantCulture);
                if (UpdatePreference("VerifoneCounter", newValue))
                {
                    Session.VerifoneCounter = newValue;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// The categories of the visible preferences, in sort order (the migrations number them
        /// " (1) Name ", " (2) Name ", ...).
        /// </summary>
        public static List<string> LoadDistinctCategories()
        {
            List<string> categories = new List<string>();
            try
            {
                string sql = "SELECT DISTINCT category FROM [" + table_name + "] WHERE isPreferenceVisibile = 1 AND category IS NOT NULL ORDER BY category";
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    while (reader.Read())
                    {
                        categories.Add(reader["category"].ToString());
                    }
                }
                return categories;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return categories;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns SQL only, with its parameters: the visible preferences as ID, Category, Description, Value, Notes,
        /// of one category (all when empty) whose description, value or notes contain the search
        /// text. A value marked not visible shows as "****".
        /// </summary>
        public static string GetDataGridSQL(string category, string searchKey, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@category", category }, { "@key", "%" + searchKey + "%" } };
            try
            {
                string sql = "SELECT id AS 'ID', category AS 'Category', preferenceDescription AS 'Description', " +
                    "(CASE WHEN isValueVisible = 1 THEN preferenceValue ELSE '****' END) AS 'Value', notes AS 'Notes' " +
                    "FROM [" + table_name + "] WHERE isPreferenceVisibile = 1 ";

                if (!string.IsNullOrEmpty(category))
                {
                    sql += "AND category = @category ";
                }

                if (!string.IsNullOrEmpty(searchKey))
                {
                    sql += "AND (preferenceDescription LIKE @key OR notes LIKE @key OR (isValueVisible = 1 AND preferenceValue LIKE @key)) ";
                }

                return sql + "ORDER BY category, listOrder, preferenceDescription";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
        }
    }
}
