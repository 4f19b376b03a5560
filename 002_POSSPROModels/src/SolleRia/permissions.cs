/*
 * Adds an extension method that answers whether a user's permission list allows an action. A
 * missing entry counts as denied.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SolleRia
{
    public static class permissions
    {
        public static bool SearchForPermission(this List<UserPermission> permissions_list, string action, string permission)
        {
            try
            {
                string permissionValue = "0";

                // Find returns the first entry matching both strings exactly, so with duplicates
                // only the first counts.
                UserPermission userPermission = permissions_list.Find(x => x.action == action && x.permission == permission);

                if (userPermission != null)
                {
                    permissionValue = userPermission.allowed;
                }
                // Only an allowed value of exactly "1" grants the permission.
                return ("1" == permissionValue);
            }
            catch (Exception w)
            {
                Log.LogError(w);
                Message.Show(null, w.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                // After an exception, such as a null list, the error is logged and shown, and the
                // permission counts as denied.
                return false;
            }

        }

    }
}
