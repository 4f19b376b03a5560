using System;
using System.Collections.Generic;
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
                    return new List<UserPermission>();
                }

                string sql = "SELECT * FROM [" + table_name + "] WHERE user_id = @user_id AND company_id = @company_id AND action IN (" + string.Join(", ", names) + ")";
                return Records.LoadList<UserPermission>(sql, parameters);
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
