using System;
using System.Collections.Generic;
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
                return Convert.ToInt64(Records.LoadValue("SELECT COUNT(id) AS 'count' FROM [" + table_name + "]"));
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
