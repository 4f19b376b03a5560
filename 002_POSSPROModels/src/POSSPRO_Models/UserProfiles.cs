using System;
using System.Collections.Generic;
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

        public static UserProfile LoadRecordByUserId(long user_id)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE user_id = @user_id LIMIT 1";
                var parameters = new Dictionary<string, string> { { "@user_id", user_id.ToString() } };
                return Records.LoadFirst<UserProfile>(sql, parameters);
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
                return Records.LoadFirst<UserProfile>(sql, parameters);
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
                return Records.InsertBatch(table_name, list);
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
