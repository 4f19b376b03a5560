/*
 * Downloads the user set for a company, with retries, and copies it into the local database and
 * session. GetUsersData checks the server link, fetches a dictionary through RetryHelper, sets two
 * session flags, then replaces users, user profiles and permissions in that order. Each step
 * reports through the static UserSyncProgressChanged event and a flash variable, so a UI can show
 * per-section results.
 */
using ZALTEVIK.Events;
using ZALTEVIK.Utilities;
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ZALTEVIK
{
    public class UsersAPI
    {
        public static event SyncProgressChangedEventHandler UserSyncProgressChanged;

        private static void OnUserSyncProgressChanged(SyncProgressEventArgs e)
        {
            // Raising the event with no subscribers does nothing; handlers run synchronously on
            // the thread doing the sync, and the sender is always null.
            UserSyncProgressChanged?.Invoke(null, e);
        }

        /// <summary>
        /// Every branch sets is_true to true, so a normal return is true even when there was no
        /// connection or no data; callers must read the flash variables or events to learn the
        /// outcome.
        /// </summary>
        public static bool GetUsersData(long company_id, bool showErrorMessage)
        {
            bool is_true = false;

            OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUsersData", "Starting", 0));

            if (Internet.IsConnectionToServerAvailable())
            {
                // GetUsersDataDictionary never returns null, so usersData is null only when all
                // three attempts threw and RetryHelper fell back to the null default.
                Dictionary<string, string> usersData = RetryHelper.ExecuteWithRetry(
                    () =>
                    {
                        // RetryHelper writes the attempt number to a flash variable before calling
                        // this lambda, so the second try reads 2 and reports "Retrying (2/3)" at
                        // 5%; the 3 here is a literal, separate from RetryHelper's constant.
                        int retryAttempt = RetryHelper.GetCurrentRetryAttempt("GetUsersData");
                        if (retryAttempt > 1)
                        {
                            OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUsersData", $"Retrying ({retryAttempt}/3)", 5));
                        }
                        return SetupRequests.GetUsersDataDictionary(company_id, showErrorMessage);
                    },
                    "GetUsersData",
                    null
                );

                if (usersData != null)
                {
                    if (usersData.ContainsKey("_POSActive"))
                    {
                        // Only the exact string "1" sets the flag; "0", "true" or an empty value
                        // give false, and a missing key leaves the session value unchanged.
                        Session._POSActive = "1" == usersData["_POSActive"];
                    }
                    if (usersData.ContainsKey("_POSMaster"))
                    {
                        Session._POSMaster = "1" == usersData["_POSMaster"];
                    }

                    // Percentages are fixed milestones, not measured: 0 at the start, 5 on retry,
                    // then 10, 33, 40, 66, 70 and 100. The operation name also switches from
                    // GetUsersData to the per-section names.
                    OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUsers", "Processing", 10));

                    #region Users

                    if (usersData.ContainsKey("Users"))
                    {
                        // The users section is the only one here that records the last sync time.
                        Users.TruncateTable();
                        Users.InsertBatch(DeserializeHelper.UsersData(usersData["Users"]));
                        SystemPreferences.SetLastSyncTime(DateTime.Now);
                        Session.SetFlashVariable("usersSyncInfo", "Success");
                        OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUsers", "Success", 33));
                    }
                    else
                    {
                        Session.SetFlashVariable("usersSyncInfo", "Data Not Contained");
                        OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUsers", "Data Not Contained", 33, "Users data not received"));
                    }

                    #endregion

                    OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUserProfiles", "Processing", 40));

                    #region User Profiles

                    if (usersData.ContainsKey("UsersProfiles"))
                    {
                        UserProfiles.TruncateTable();
                        UserProfiles.InsertBatch(DeserializeHelper.UserProfilesData(usersData["UsersProfiles"]));
                        Session.SetFlashVariable("usersProfilesSyncInfo", "Success");
                        OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUserProfiles", "Success", 66));
                    }
                    else
                    {
                        Session.SetFlashVariable("usersProfilesSyncInfo", "Data Not Contained");
                        OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUserProfiles", "Data Not Contained", 66, "User profiles data not received"));
                    }

                    #endregion

                    OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUserPermissions", "Processing", 70));

                    #region User Permissions

                    if (usersData.ContainsKey("LocalPOSPermissions"))
                    {
                        // An empty permissions string still counts as data: the table is cleared,
                        // nothing is inserted and the step reports Success.
                        if ("" != usersData["LocalPOSPermissions"])
                        {
                            DBConnect.TruncateTable("user_permissions");
                            UserPermissions.InsertBatch(DeserializeHelper.LocalPOSPermissionsData(usersData["LocalPOSPermissions"]));
                            Session.SetFlashVariable("usersPermissionsSyncInfo", "Success");
                            OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUserPermissions", "Success", 100));
                        }
                        else
                        {
                            DBConnect.TruncateTable("user_permissions");
                            Session.SetFlashVariable("usersPermissionsSyncInfo", "Success");
                            OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUserPermissions", "Success", 100));
                        }
                    }
                    else
                    {
                        // A missing LocalPOSPermissions key leaves the table as it was.
                        Session.SetFlashVariable("usersPermissionsSyncInfo", "Data Not Contained");
                        OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUserPermissions", "Data Not Contained", 100, "User permissions data not received"));
                    }

                    #endregion

                    is_true = true;
                }
                else
                {
                    // A null result means every attempt threw; nothing is written and all three
                    // sections are flagged No Data Received.
                    is_true = true;
                    Session.SetFlashVariable("usersSyncInfo", "No Data Received");
                    Session.SetFlashVariable("usersProfilesSyncInfo", "No Data Received");
                    Session.SetFlashVariable("usersPermissionsSyncInfo", "No Data Received");
                    OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUsersData", "No Data Received", 100, "No data received from server"));
                }
            }
            else
            {
                is_true = true;
                Session.SetFlashVariable("usersSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("usersProfilesSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("usersPermissionsSyncInfo", "No Connection to Server");
                OnUserSyncProgressChanged(new SyncProgressEventArgs("GetUsersData", "No Connection to Server", 100, "No internet connection"));
            }

            return is_true;
        }
    }
}
