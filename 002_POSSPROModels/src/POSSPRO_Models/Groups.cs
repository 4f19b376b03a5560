using System;
using System.Collections.Generic;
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
        /// Returns SQL only, with its parameters: the groups of the company (id, name, ...), sorted by name.
        /// </summary>
        public static string GetComboSQL(long company_id, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
            return "SELECT * FROM [" + table_name + "] WHERE company_id = @company_id ORDER BY name";
        }

        /// <summary>
        /// The id of the group with this name in the session company, or 0.
        /// </summary>
        public static long GetIdByName(string groupName)
        {
            try
            {
                var parameters = new Dictionary<string, string>
                {
                    { "@name", groupName },
                    { "@company_id", Session.company.id.ToString() }
                };
                return Convert.ToInt64(Records.LoadValue("SELECT id FROM [" + table_name + "] WHERE name = @name AND company_id = @company_id LIMIT 1", parameters));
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
