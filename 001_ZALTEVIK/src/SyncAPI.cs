/*
 * Runs the point-of-sale side of synchronisation with a remote server and handles several one-off
 * server requests. Every method calls a SyncRequests.Instance method, then writes the result into
 * local tables, system preferences, session flash variables, toast notifications or a returned
 * dictionary. The sync steps SendDataToServer, GetBasicInformation, GetClients, GetItems,
 * GetItemsImages and GetCompanyLogo set step numbers 1 to 6 on one shared static SyncState. They
 * raise SyncProgressChanged with percentages that rise from 0 to 100 when the steps run in that
 * order, and only GetCompanyLogo calls Complete. Steps 2 to 6 also record failures in a shared
 * static error collection, which keeps its entries until ClearSyncErrors is called. The other
 * methods send a single request and either return the server's answer unchanged or turn it into
 * boolean flags for the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using ZALTEVIK.Events;
using ZALTEVIK.Utilities;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace ZALTEVIK
{
    /// <summary>
    /// All members are static, so every caller in the process shares the same sync state, error
    /// list and event subscribers.
    /// </summary>
    public class SyncAPI
    {
        /// <summary>
        /// Subscribers receive a null sender, because the event is raised from static code with no
        /// instance to pass.
        /// </summary>
        public static event SyncProgressChangedEventHandler SyncProgressChanged;

        /// <summary>
        /// Raises the event synchronously on the calling thread; with no subscribers the
        /// null-conditional call does nothing.
        /// </summary>
        private static void OnSyncProgressChanged(SyncProgressEventArgs e)
        {
            SyncProgressChanged?.Invoke(null, e);
        }
        /// <summary>
        /// One SyncState instance is reused for every sync run; each step sets its operation name
        /// and step number, then records progress, an error or completion on it.
        /// </summary>
        private static SyncState currentSyncState = new SyncState();
        /// <summary>
        /// Collects failures from GetBasicInformation, GetClients, GetItems, GetItemsImages and
        /// GetCompanyLogo; SendDataToServer never adds to it, and entries build up across runs
        /// until ClearSyncErrors.
        /// </summary>
        private static SyncErrorCollection syncErrors = new SyncErrorCollection();

        /// <summary>
        /// Returns the shared object itself, so a caller holding it sees every later change made by
        /// the sync methods.
        /// </summary>
        public static SyncState GetCurrentSyncState()
        {
            return currentSyncState;
        }

        /// <summary>
        /// Returns the live collection rather than a snapshot, so entries added by later steps
        /// appear in a reference taken earlier.
        /// </summary>
        public static SyncErrorCollection GetSyncErrors()
        {
            return syncErrors;
        }

        /// <summary>
        /// Empties only the error list; the operation, progress and error recorded on
        /// currentSyncState stay as they were.
        /// </summary>
        public static void ClearSyncErrors()
        {
            syncErrors.Clear();
        }

        /// <summary>
        /// Sends the activation request and turns the reply into a bool. For example, success "1"
        /// with apiEndPoint "pass_key" returns true at once. Success "1" with isActive "1" and
        /// posSettings replaces the local pos_settings row and returns true. Success "0" with an
        /// errors entry shows those errors and returns false.
        /// </summary>
        public static bool Activate(string url, string userName, string password, string remarks, string passKey, Setting settings, string apiEndPoint = "index")
        {
            //Create a Request object
            Dictionary<string, string> response = SyncRequests.Instance.Activate(url, userName, password, remarks, passKey, settings, apiEndPoint);


            // A reply without a "success" key is treated as a failed exchange with the server,
            // whatever other keys it carries.
            if (response.ContainsKey("success"))
            {
                // The last sync time is stamped whenever the server answered with a success key,
                // even when the value means failure.
                SystemPreferences.SetLastSyncTime(DateTime.Now);
                if ("1" == response["success"])
                {
                    // The pass_key endpoint only confirms the key; it skips the activation check
                    // and leaves the stored settings alone.
                    if(apiEndPoint == "pass_key")
                    {
                        return true;
                    }
                    else
                    {
                        // isActive is false both when the key is missing and when it holds
                        // anything other than the exact string "1".
                        bool isActive = response.ContainsKey("isActive") && "1" == response["isActive"];
                        // Settings are replaced only for an active installation that received
                        // posSettings; otherwise the existing pos_settings rows remain.
                        if (isActive && response.ContainsKey("posSettings"))
                        {

                            // The table is emptied before the new row is inserted, so if the
                            // insert writes nothing the table stays empty and only a toast reports
                            // it; isActive is still returned.
                            DBConnect.TruncateTable("pos_settings");
                            Setting serverSetting = DeserializeHelper.Settings(response["posSettings"]);

                            // The insert result is a dictionary whose "number_of_affected_rows"
                            // entry counts the rows written; a value below 1 means the server
                            // settings were not stored.
                            if (Settings.InsertRecord(serverSetting)["number_of_affected_rows"] < 1)
                            {
                                Message.Notify("Unable to Save Settings from the ERP", "API Error", ToastNotificationType.Error);
                            }
                        }
                        
                        return isActive;
                    }
                }
                else
                {
                    // When the reply has both errors and banned, only the errors are shown; with
                    // neither key the method returns false without any message.
                    if (response.ContainsKey("errors"))
                    {
                        // Each server error has its strong tags removed and is placed on its own
                        // line, so {"user":"<strong>User</strong> is required"} becomes "User is
                        // required" followed by a newline.
                        Dictionary<string, string> errors = DeserializeHelper.StringsDictionary(response["errors"]);
                        string msg = "";
                        foreach (KeyValuePair<string, string> err in errors)
                        {
                            string errMsg = err.Value.Replace("<strong>", "");
                            errMsg = errMsg.Replace("</strong>", "");
                            msg = msg + errMsg + Environment.NewLine;
                        }
                        Message.Notify(msg, "API Error", ToastNotificationType.Error);
                    }
                    else if (response.ContainsKey("banned"))
                    {
                        // Only the exact value "1" means banned; any other value of the key is
                        // reported as a wrong username and password pair.
                        if ("1" == response["banned"])
                        {
                            Message.Notify("The user you filled in was banned. Please try using another user", "API Error", ToastNotificationType.Error);
                        }
                        else
                        {
                            Message.Notify("The Username and Password Combination you are using are wrong. Please try again", "API Error", ToastNotificationType.Error);
                        }
                    }

                    return false;
                }
            }
            else
            {
                // The caller gets false here as well, so it cannot tell a transport failure from
                // rejected credentials by the return value alone.
                Message.Notify("Error Communicating with API", "API Error", ToastNotificationType.Error);
                return false;
            }
        }

        /// <summary>
        /// Sync step 1, from 0% to 15%. It uploads local unsynced data, optionally limited by
        /// salesNumber (0 is the default passed through), and sorts the string reply into three
        /// outcomes: text containing "ERROR:", an empty or null reply, or anything else, which
        /// counts as success.
        /// </summary>
        public static void SendDataToServer(long salesNumber = 0, bool showErrorMessage = true, bool showSuccessNotification = true)
        {
            try
            {
                // Step number 1 marks this as the first of the six operations that report on
                // currentSyncState.
                currentSyncState.SetCurrentOperation("Send Data to Server", 1);
                OnSyncProgressChanged(new SyncProgressEventArgs("SendDataToServer", "Starting", 0));

                // showErrorMessage is forwarded so the request layer decides whether to show its
                // own errors; the success toast option is not passed on.
                string response = SyncRequests.Instance.SendUnsyncedDataToServer(showErrorMessage, salesNumber);
                if (!string.IsNullOrEmpty(response))
                {
                    // The marker can appear anywhere in the reply, so "Saved 3 of 4 ERROR: item 9"
                    // counts as a failure, and the whole reply becomes both the event message and
                    // the toast text.
                    if (response.IndexOf("ERROR:") >= 0)
                    {
                        Session.SetFlashVariable("sendDataToServerInfo", "Data Not Processed");
                        Session.SetFlashVariable("syncErrorM", "Error Sending Data To Server");
                        // Failures of this step go to currentSyncState only; unlike the later
                        // steps they are not added to syncErrors.
                        currentSyncState.SetError("Error Sending Data to Server");
                        OnSyncProgressChanged(new SyncProgressEventArgs("SendDataToServer", "Failed", 15, response));
                        Message.Notify(response, "Synchronization Information", ToastNotificationType.Error);
                    }
                    else
                    {
                        Session.SetFlashVariable("sendDataToServerInfo", "Success");
                        if (showSuccessNotification)
                        {

                        }
                        // The last sync time moves forward only on a non-error reply, and progress
                        // advances to 15% to hand over to GetBasicInformation.
                        SystemPreferences.SetLastSyncTime(DateTime.Now);
                        currentSyncState.UpdateProgress();
                        OnSyncProgressChanged(new SyncProgressEventArgs("SendDataToServer", "Success", 15));
                    }
                }
                else
                {
                    // An empty reply is a failure of its own, with a separate flash value so the
                    // UI can tell it apart from an error reply.
                    Session.SetFlashVariable("sendDataToServerInfo", "No Response");
                    currentSyncState.SetError("No Response from Server");
                    OnSyncProgressChanged(new SyncProgressEventArgs("SendDataToServer", "Failed", 15, "No Response"));
                    Message.Notify("No Response", "Synchronization Information", ToastNotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported through the state and event, but no toast is
                // shown, unlike the two failure branches above.
                Log.LogError(ex);
                Session.SetFlashVariable("syncErrorM", "Error Sending Data to Server");
                currentSyncState.SetError(ex.Message);
                OnSyncProgressChanged(new SyncProgressEventArgs("SendDataToServer", "Error", 15, ex.Message));
            }
        }

        /// <summary>
        /// Fire-and-forget upload used after transactions: errors are not shown, the reply is
        /// discarded, and neither currentSyncState nor the progress event is touched.
        /// </summary>
        public static void SendDataToServerAfterTransactions()
        {
            //Create a Request object
            SyncRequests.Instance.SendUnsyncedDataToServer(false, 0);
        }

        /// <summary>
        /// Forwards the payment details with the final flag set to true and returns the server's
        /// dictionary unchanged; no state, session or notification is updated here.
        /// </summary>
        public static Dictionary<string, string> PushSquarePayment(string provider, double amount, long currency_id, long account_id, double tips, long mvtNumber)
        {
            //Create a Request object
            Dictionary<string, string> response = SyncRequests.Instance.SendSquarePayment(provider, amount, currency_id, account_id, tips, mvtNumber, true);
            return response;
        }

        /// <summary>
        /// Fetches one payment by id; the caller receives the server's dictionary as is.
        /// </summary>
        public static Dictionary<string, string> FetchSquarePayment(string id, string pUID)
        {
            //Create a Request object
            if (id == "" || pUID == "")
            {
                // Without a server call the caller gets {"id":"0"}, which lets it treat the lookup
                // as "not found" in the same way it reads a normal reply.
                var errResult = new Dictionary<string, string>()
                {
                    { "id", "0" }
                };
                return errResult;
            }
            Dictionary<string, string> response = SyncRequests.Instance.GetSquarePayment(id, pUID, true);
            return response;
        }

        /// <summary>
        /// Sync step 2, from 17% to 40%. It pulls one dictionary of reference data and replaces
        /// each local table whose key is present. A missing key marks the run as a partial success
        /// but does not stop the sections after it. Only an exception ends the step early.
        /// </summary>
        public static void GetBasicInformation(long company_id, bool showErrorMessage)
        {
            try
            {
                // Step number 2 follows SendDataToServer's step 1; the progress values below keep
                // rising so the bar never moves backwards between steps.
                currentSyncState.SetCurrentOperation("Get Basic Information", 2);
                OnSyncProgressChanged(new SyncProgressEventArgs("GetBasicInformation", "Fetching Data", 17));

                // Wrap the API call with retry logic
                Dictionary<string, string> response = RetryHelper.ExecuteWithRetry(
                    () => {
                        // The attempt counter is looked up by the same name that is passed to
                        // ExecuteWithRetry, so the two strings must match. The "/3" in the message
                        // is fixed text and is not read from the helper.
                        int currentRetryAttempt = RetryHelper.GetCurrentRetryAttempt("GetBasicInformation");
                        if (currentRetryAttempt > 1) {
                            OnSyncProgressChanged(new SyncProgressEventArgs("GetBasicInformation", $"Retrying ({currentRetryAttempt}/3)", 20));
                        }
                        // The empty dictionary passed after the name is what this code works on if
                        // the wrapper returns it; every ContainsKey check then fails and the step
                        // ends as a partial success.
                        return SyncRequests.Instance.GetBasicInformationDataDictionary(company_id, showErrorMessage);
                    },
                    "GetBasicInformation",
                    new Dictionary<string, string>()
                );

                // Starts true and is set to false by any missing section, so one absent key is
                // enough for a partial success.
                bool success = true;

                // Both master and active flags keep their previous session values when the reply
                // omits them, and their absence does not affect success.
                if (response.ContainsKey("_POSMaster"))
                {
                    Session._POSMaster = ("1" == response["_POSMaster"]);
                }
                if (response.ContainsKey("_POSActive"))
                {
                    Session._POSActive = ("1" == response["_POSActive"]);
                }


                //Brands
                if (response.ContainsKey("Brands"))
                {
                    // Each table is emptied before the deserialised rows are inserted. If
                    // deserialising or inserting throws, that table is left empty and the catch
                    // below skips every later section.
                    DBConnect.TruncateTable("brands");
                    Brands.InsertBatch(DeserializeHelper.BrandsData(response["Brands"]));
                }
                else
                {
                    success = false;
                    // All missing sections write the same flash key, so only the last missing
                    // section's message survives, and a fully successful run overwrites it with
                    // "Success".
                    Session.SetFlashVariable("basicInformationSyncInfo", "Brands Not Contained");
                }

                //Companies
                if (response.ContainsKey("Companies"))
                {
                    DBConnect.TruncateTable("companies");
                    Companies.InsertBatch(DeserializeHelper.CompaniesData(response["Companies"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Companies Not Contained");
                }

                //Currencies
                if (response.ContainsKey("Currencies"))
                {
                    DBConnect.TruncateTable("currencies");
                    Currencies.InsertBatch(DeserializeHelper.CurrenciesData(response["Currencies"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Currencies Not Contained");
                }

                //CreditCardAccounts
                if (response.ContainsKey("CreditCardAccounts"))
                {
                    DBConnect.TruncateTable("pos_credit_card_accounts");
                    ScmCreditCardAccounts.InsertBatch(DeserializeHelper.CreditCardAccountsData(response["CreditCardAccounts"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Credit Card Accounts Not Contained");
                }


                //DiscountsMatrix
                if (response.ContainsKey("DiscountsMatrix"))
                {
                    DBConnect.TruncateTable("disc_sellprice_matrices");
                    DiscSellpriceMatrices.InsertBatch(DeserializeHelper.DiscountsMatrixData(response["DiscountsMatrix"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Discounts Matrix Not Contained");
                }

                //MixAndMatchItems
                if (response.ContainsKey("MixAndMatch"))
                {
                    DBConnect.TruncateTable("mix_and_match_items");
                    MixAndMatchItems.InsertBatch(DeserializeHelper.MixAndMatchData(response["MixAndMatch"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Mix and Match Not Contained");
                }

                //BundleItems
                if (response.ContainsKey("Bundles"))
                {
                    DBConnect.TruncateTable("bundle_items");
                    BundleItems.InsertBatch(DeserializeHelper.BundlesData(response["Bundles"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Bundles Not Contained");
                }


                //rewardPointsActive, rewardPointsActiveAfterDays, minimumRewardPointsBalanceForPayment
                if (response.ContainsKey("RewardPointsPreferences"))
                {
                    // The server sends these four values as one nested dictionary, and the method
                    // writes them to system preference rows looked up by description.
                    Dictionary<string, string> rewardPreferences = DeserializeHelper.StringsDictionary(response["RewardPointsPreferences"]);
                    // Each preference row is loaded, changed and written back by its description,
                    // so the four descriptions must already exist locally.
                    SystemPreference rewardPointsActive = SystemPreferences.LoadRecordByDescription("rewardPointsActive");
                    SystemPreference rewardPointsActiveAfterDays = SystemPreferences.LoadRecordByDescription("rewardPointsActiveAfterDays");
                    SystemPreference minimumRewardPointsBalance = SystemPreferences.LoadRecordByDescription("minimumRewardPointsBalanceForPayment");
                    SystemPreference rewardPointsPaymentAccountNumber = SystemPreferences.LoadRecordByDescription("rewardPointsPaymentAccountNumber");

                    // The ?? fallback to "0" applies only when the server sends a null value; a
                    // key missing from the nested dictionary makes the indexer throw, and the
                    // whole step goes to the catch.
                    rewardPointsActive.preferenceValue = rewardPreferences["rewardPointsActive"] ?? "0";
                    rewardPointsActiveAfterDays.preferenceValue = rewardPreferences["rewardPointsActiveAfterDays"] ?? "0";
                    rewardPointsPaymentAccountNumber.preferenceValue = rewardPreferences["rewardPointsPaymentAccountNumber"] ?? "0";
                    minimumRewardPointsBalance.preferenceValue = rewardPreferences["minimumRewardPointsBalanceForPayment"] ?? "0";

                    // The write order differs from the load order; each update stands alone, so
                    // the order has no effect.
                    SystemPreferences.UpdateRecordByDescription(rewardPointsActive);
                    SystemPreferences.UpdateRecordByDescription(rewardPointsActiveAfterDays);
                    SystemPreferences.UpdateRecordByDescription(minimumRewardPointsBalance);
                    SystemPreferences.UpdateRecordByDescription(rewardPointsPaymentAccountNumber);
                    
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Reward Points Preferences Not Contained");
                }

                //RewardPointsDefinitions
                if (response.ContainsKey("RewardPointsDefinitions"))
                {
                    DBConnect.TruncateTable("scm_reward_points_definition");
                    RewardPointsDefinitions.InsertBatch(DeserializeHelper.RewardPointsDefinitionsData(response["RewardPointsDefinitions"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Reward Points Definitions Not Contained");
                }

                //BuyItemGetItems
                if (response.ContainsKey("BuyItemGetItem"))
                {
                    DBConnect.TruncateTable("buy_item_get_item");
                    BuyItemGetItems.InsertBatch(DeserializeHelper.BuyItemGetItemData(response["BuyItemGetItem"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Buy Item Get Item Not Contained");
                }

                //LoyaltyCardAllocations
                if (response.ContainsKey("LoyaltyCards"))
                {
                    DBConnect.TruncateTable("loyalty_card_allocations");
                    LoyaltyCardAllocations.InsertBatch(DeserializeHelper.LoyaltyCardAllocation(response["LoyaltyCards"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Loyalty Cards Not Contained");
                }


                //Groups
                if (response.ContainsKey("Groups"))
                {
                    DBConnect.TruncateTable("groups");
                    Groups.InsertBatch(DeserializeHelper.GroupsData(response["Groups"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Groups Not Contained");
                }


                //LocalPOSPaymentOptions
                if (response.ContainsKey("LocalPOSPaymentOptions"))
                {
                    DBConnect.TruncateTable("pos_other_payment_options");
                    PosOtherPaymentOptions.InsertBatch(DeserializeHelper.LocalPOSPaymentOptionsData(response["LocalPOSPaymentOptions"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Local POS Payment Options Not Contained");
                }

                //LocalPOSPaymentSettings
                if (response.ContainsKey("LocalPOSPaymentSettings"))
                {
                    DBConnect.TruncateTable("pos_pay_settings");
                    POSPaySettings.InsertBatch(DeserializeHelper.LocalPOSPaymentSettingsData(response["LocalPOSPaymentSettings"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Local POS Payment Settings Not Contained");
                }

                //LocalPOSPermissions
                if (response.ContainsKey("LocalPOSPermissions"))
                {
                    DBConnect.TruncateTable("user_permissions");
                    UserPermissions.InsertBatch(DeserializeHelper.LocalPOSPermissionsData(response["LocalPOSPermissions"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Local POS Permissions Not Contained");
                }

                // PrizeItemsSubGroups
                if (response.ContainsKey("PrizeItemsSubGroups"))
                {
                    // Unlike the reward settings, these two values have no fallback, so a null
                    // value is stored as it is and a missing key throws into the catch.
                    Dictionary<string, string> prizeSubGroups = DeserializeHelper.StringsDictionary(response["PrizeItemsSubGroups"]);
                    SystemPreference lottoSubGroup = SystemPreferences.LoadRecordByDescription("LotteryPrizeSubGroup");
                    SystemPreference scratchTicketSubGroup = SystemPreferences.LoadRecordByDescription("ScratchTicketPrizeSubGroup");
                    lottoSubGroup.preferenceValue = prizeSubGroups["LotteryPrizeSubGroup"];
                    scratchTicketSubGroup.preferenceValue = prizeSubGroups["ScratchTicketPrizeSubGroup"];
                    SystemPreferences.UpdateRecordByDescription(lottoSubGroup);
                    SystemPreferences.UpdateRecordByDescription(scratchTicketSubGroup);
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Prize Items Not Contained");
                }

                //References
                if (response.ContainsKey("References"))
                {
                    DBConnect.TruncateTable("acc_references");
                    AccReferences.InsertBatch(DeserializeHelper.ReferencesData(response["References"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "References Not Contained");
                }

                //Salesmen
                if (response.ContainsKey("Salesmen"))
                {
                    DBConnect.TruncateTable("salesmen");
                    Salesmen.InsertBatch(DeserializeHelper.SalesmenData(response["Salesmen"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Salesmen Not Contained");
                }

                //StockParameters
                if (response.ContainsKey("StockParameters"))
                {
                    DBConnect.TruncateTable("stock_parameters");
                    StockParameters.InsertBatch(DeserializeHelper.StockParametersData(response["StockParameters"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Stock Parameters Not Contained");
                }

                //SubGroups
                if (response.ContainsKey("SubGroups"))
                {
                    DBConnect.TruncateTable("sub_groups");
                    SubGroups.InsertBatch(DeserializeHelper.SubGroupsData(response["SubGroups"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Sub Groups Not Contained");
                }

                //Users
                if (response.ContainsKey("Users"))
                {
                    DBConnect.TruncateTable("users");
                    Users.InsertBatch(DeserializeHelper.UsersData(response["Users"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Users Not Contained");
                }

                //UsersProfiles
                if (response.ContainsKey("UsersProfiles"))
                {
                    DBConnect.TruncateTable("user_profiles");
                    UserProfiles.InsertBatch(DeserializeHelper.UsersProfilesData(response["UsersProfiles"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Users Profiles Not Contained");
                }

                //Warehouses
                if (response.ContainsKey("Warehouses"))
                {
                    DBConnect.TruncateTable("warehouses");
                    Warehouses.InsertBatch(DeserializeHelper.WarehousesData(response["Warehouses"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Warehouses Not Contained");
                }

                //Zones
                if (response.ContainsKey("Zones"))
                {
                    DBConnect.TruncateTable("zones");
                    Zones.InsertBatch(DeserializeHelper.ZonesData(response["Zones"]));
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Zones Not Contained");
                }

                // Restaurant Installation Modifications
                if (Session.isSnackRestaurantInstallation && !Session._POSMaster)
                {
                    //printer_setup
                    if (response.ContainsKey("printer_setup"))
                    {
                        // Printer setups are not truncated like the other tables: existing rows
                        // are updated and rows not yet present are inserted, and the payload is
                        // deserialised separately for each call.
                        PrinterSetups.UpdateBatch(DeserializeHelper.PrinterSetupsData(response["printer_setup"]));
                        PrinterSetups.InsertBatchNotExisting(DeserializeHelper.PrinterSetupsData(response["printer_setup"]));
                    }

                    //snack_item_categories
                    if (response.ContainsKey("snack_item_categories"))
                    {
                        // The snack category tables use the same truncate-then-insert pattern as
                        // the shared reference data, so each one is fully replaced when its key is
                        // present.
                        DBConnect.TruncateTable("snack_item_categories");
                        SnackItemCategories.InsertBatch(DeserializeHelper.SnackItemCategoriesData(response["snack_item_categories"]));
                    }

                    //snack_item_categories_addons
                    if (response.ContainsKey("snack_item_categories_addons"))
                    {
                        DBConnect.TruncateTable("snack_item_categories_addons");
                        SnackItemCategoriesAddOns.InsertBatch(DeserializeHelper.SnackItemCategoriesAddOnsData(response["snack_item_categories_addons"]));
                    }

                    //snack_item_categories_items
                    if (response.ContainsKey("snack_item_categories_items"))
                    {
                        DBConnect.TruncateTable("snack_item_categories_items");
                        SnackItemCategoriesItems.InsertBatch(DeserializeHelper.SnackItemCategoriesItemsData(response["snack_item_categories_items"]));
                    }

                    //snack_item_categories_items_default_ingredients
                    if (response.ContainsKey("snack_item_categories_items_default_ingredients"))
                    {
                        DBConnect.TruncateTable("snack_item_categories_items_default_ingredients");
                        SnackItemCategoriesItemsDefaultIngredients.InsertBatch(DeserializeHelper.SnackItemCategoriesItemsDefaultIngredientsData(response["snack_item_categories_items_default_ingredients"]));
                    }

                    //snack_item_categories_items_major_selections
                    if (response.ContainsKey("snack_item_categories_items_major_selections"))
                    {
                        DBConnect.TruncateTable("snack_item_categories_items_major_selections");
                        SnackItemCategoriesItemsMajorSelections.InsertBatch(DeserializeHelper.SnackItemCategoriesItemsMajorSelectionsData(response["snack_item_categories_items_major_selections"]));
                    }

                    //snack_item_categories_items_quick_notes
                    if (response.ContainsKey("snack_item_categories_items_quick_notes"))
                    {
                        DBConnect.TruncateTable("snack_item_categories_items_quick_notes");
                        SnackItemCategoriesItemsQuickNotes.InsertBatch(DeserializeHelper.SnackItemCategoriesItemsQuickNotesData(response["snack_item_categories_items_quick_notes"]));
                    }
                }

                // CashOutAccounts
                if (response.ContainsKey("CashoutAccounts"))
                {
                    // CashoutAccounts is the only section that also stamps the last sync time, and
                    // this happens even when earlier sections were missing.
                    DBConnect.TruncateTable("scm_cashout_accounts");
                    CashOutAccounts.InsertBatch(DeserializeHelper.CashoutAccountsData(response["CashoutAccounts"]));
                    SystemPreferences.SetLastSyncTime(DateTime.Now);
                }
                else
                {
                    success = false;
                    Session.SetFlashVariable("basicInformationSyncInfo", "Cashout Accounts Not Contained");
                }



                // Both outcomes report 40%, the starting point of GetClients, so the next step
                // continues from the same place either way.
                if (success)
                {
                    Session.SetFlashVariable("basicInformationSyncInfo", "Success");
                    currentSyncState.UpdateProgress();
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetBasicInformation", "Success", 40));
                }
                else
                {
                    Session.SetFlashVariable("syncErrorM", "Error Receiving Basic Information");
                    // A partial success is recorded with category "Data", while an exception in
                    // this step is recorded as "Critical".
                    syncErrors.Add("GetBasicInformation", "Some basic information tables failed to sync", "Data");
                    currentSyncState.SetError("Some basic information tables failed to sync");
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetBasicInformation", "Partial Success", 40, "Some tables failed"));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Session.SetFlashVariable("syncErrorM", "Error Receiving Basic Information");
                syncErrors.Add("GetBasicInformation", ex.Message, "Critical");
                currentSyncState.SetError(ex.Message);
                OnSyncProgressChanged(new SyncProgressEventArgs("GetBasicInformation", "Error", 40, ex.Message));
            }

        }

        /// <summary>
        /// Sync step 3, from 40% to 50%. It fetches client records for the given company, POS and
        /// register and merges them with ReplaceIntoBatch instead of emptying the table first, so
        /// local clients missing from the reply are not removed by this method.
        /// </summary>
        public static void GetClients(long company_id, long pos_id, long registernumber, bool showErrorMessage)
        {

            try
            {
                currentSyncState.SetCurrentOperation("Get Clients", 3);
                OnSyncProgressChanged(new SyncProgressEventArgs("GetClients", "Starting", 40));

                // Wrap the API call with retry logic
                List<Client> response = RetryHelper.ExecuteWithRetry(
                    () => {
                        // Uses its own attempt counter key, so retries here are counted apart from
                        // those of GetBasicInformation.
                        int currentRetryAttempt = RetryHelper.GetCurrentRetryAttempt("GetClients");
                        if (currentRetryAttempt > 1) {
                            OnSyncProgressChanged(new SyncProgressEventArgs("GetClients", $"Retrying ({currentRetryAttempt}/3)", 42));
                        }
                        return SyncRequests.Instance.GetBasicInformationClients(company_id, pos_id, registernumber, showErrorMessage);
                    },
                    "GetClients",
                    new List<Client>()
                );

                // An empty list, including an empty fallback from the retry wrapper, is reported
                // as "No New Data" and not as an error, and progress is not advanced.
                if (0 < response.Count())
                {
                    // The count is reported as both done and total before the write. For example,
                    // 120 clients produce 120 of 120 at 45%, then the batch is written and 50%
                    // follows.
                    currentSyncState.UpdateProgress(response.Count(), response.Count());
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetClients", "Processing", 45) {
                        ItemsProcessed = response.Count(),
                        TotalItems = response.Count()
                    });

                    // The batch write happens before the success flash and the timestamp, so if it
                    // throws, the catch reports the error and the last sync time is not moved
                    // forward.
                    Clients.ReplaceIntoBatch(response);
                    Session.SetFlashVariable("clientsSyncInfo", "Success");
                    SystemPreferences.SetLastSyncTime(DateTime.Now);
                    currentSyncState.UpdateProgress();
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetClients", "Success", 50));
                }
                else
                {
                    Session.SetFlashVariable("clientsSyncInfo", "No New Data");
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetClients", "No New Data", 50));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Session.SetFlashVariable("syncErrorM", "Error Receiving Clients");
                syncErrors.Add("GetClients", ex.Message, "Network");
                currentSyncState.SetError(ex.Message);
                OnSyncProgressChanged(new SyncProgressEventArgs("GetClients", "Error", 50, ex.Message));
            }
        }

        /// <summary>
        /// Sync step 4, from 50% to 85%. It applies an item delta: ids listed under "deleted" are
        /// removed, then records under "records" are merged with ReplaceIntoBatch.
        /// </summary>
        public static void GetItems(long company_id, long pos_id, long registernumber, bool showErrorMessage)
        {
            try
            {
                currentSyncState.SetCurrentOperation("Get Items", 4);
                OnSyncProgressChanged(new SyncProgressEventArgs("GetItems", "Starting", 50));

                // Wrap the API call with retry logic
                Dictionary<string, string> response = RetryHelper.ExecuteWithRetry(
                    () => {
                        int currentRetryAttempt = RetryHelper.GetCurrentRetryAttempt("GetItems");
                        if (currentRetryAttempt > 1) {
                            OnSyncProgressChanged(new SyncProgressEventArgs("GetItems", $"Retrying ({currentRetryAttempt}/3)", 55));
                        }
                        return SyncRequests.Instance.GetBasicInformationItems(company_id, pos_id, registernumber, showErrorMessage);
                    },
                    "GetItems",
                    new Dictionary<string, string>()
                );

                // A missing key and a null value are both treated as no records, so a delta that
                // holds only deletions still gets as far as the delete call.
                List<Item> itemsList = response.ContainsKey("records") && null!=response["records"] ? DeserializeHelper.ListOfItems(response["records"]) : new List<Item>();
                // The same rule applies to deletions: no key or a null value gives an empty array
                // instead of an exception.
                long[] deletedRecords = response.ContainsKey("deleted") && null != response["deleted"] ? DeserializeHelper.LongIntArray(response["deleted"]) : new long[0];
                // Deletions run before the merge and even when no records follow, so a reply with
                // only deleted ids still removes those items and then reports "No New Data".
                Items.DeleteSyncItems(deletedRecords);

                if (0 < itemsList.Count())
                {
                    // As with clients, the whole batch is reported as processed at 75% before the
                    // write, because progress is not counted item by item.
                    currentSyncState.UpdateProgress(itemsList.Count(), itemsList.Count());
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetItems", "Processing", 75) {
                        ItemsProcessed = itemsList.Count(),
                        TotalItems = itemsList.Count()
                    });

                    Items.ReplaceIntoBatch(itemsList);
                    Session.SetFlashVariable("itemsSyncInfo", "Success");
                    SystemPreferences.SetLastSyncTime(DateTime.Now);
                    currentSyncState.UpdateProgress();
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetItems", "Success", 85));
                }
                else
                {
                    Session.SetFlashVariable("itemsSyncInfo", "No New Data");
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetItems", "No New Data", 85));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Session.SetFlashVariable("syncErrorM", "Error Receiving Items");
                syncErrors.Add("GetItems", ex.Message, "Network");
                currentSyncState.SetError(ex.Message);
                OnSyncProgressChanged(new SyncProgressEventArgs("GetItems", "Error", 85, ex.Message));
            }
        }

        /// <summary>
        /// Sync step 5, from 85% to 95%. It first updates the image information of each listed
        /// item. Then, if the server reports new images, it downloads a zip, asks the server to
        /// remove its copy, and moves and extracts the archive locally.
        /// </summary>
        public static void GetItemsImages(long company_id, long pos_id, long registerNumber, bool showErrorMessage)
        {
            try
            {
                currentSyncState.SetCurrentOperation("Get Items Images", 5);
                OnSyncProgressChanged(new SyncProgressEventArgs("GetItemsImages", "Starting", 85));

                // Wrap the API call with retry logic
                Dictionary<string, string> response = RetryHelper.ExecuteWithRetry(
                    () => {
                        int currentRetryAttempt = RetryHelper.GetCurrentRetryAttempt("GetItemsImages");
                        if (currentRetryAttempt > 1) {
                            OnSyncProgressChanged(new SyncProgressEventArgs("GetItemsImages", $"Retrying ({currentRetryAttempt}/3)", 87));
                        }
                        return SyncRequests.Instance.GetBasicInformationItemsImages(company_id, pos_id, registerNumber, showErrorMessage);
                    },
                    "GetItemsImages",
                    new Dictionary<string, string>()
                );

                if (response.ContainsKey("itemImages"))
                {
                    //update Item with the new image information
                    Dictionary<string, string> itemImages = DeserializeHelper.StringsDictionary(response["itemImages"]);
                    // Each key must be a numeric item id; Convert.ToInt64 throws on anything else,
                    // which ends the whole step in the catch.
                    foreach (KeyValuePair<string, string> itemImage in itemImages)
                    {
                        Items.UpdateItemImage(Convert.ToInt64(itemImage.Key), itemImage.Value.ToString());
                    }
                }


                // Delta images if applicable
                if (response.ContainsKey("numberOfImages") && "0" != response["numberOfImages"])
                {
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetItemsImages", "Downloading", 88) {
                        TotalItems = Convert.ToInt64(response["numberOfImages"])
                    });

                    //start image download
                    string zipName = response["fileName"];
                    // The archive name must be a bare file name. For example, "../img.zip" has the
                    // file name "img.zip", which does not match, so an InvalidDataException is
                    // thrown and the catch reports it. Empty names, "." and ".." are refused the
                    // same way.
                    if (string.IsNullOrEmpty(zipName) || zipName != Path.GetFileName(zipName) || zipName == "." || zipName == "..")
                    {
                        throw new InvalidDataException("Invalid item images archive name: " + zipName);
                    }
                    // The address is plain concatenation of the base URL, the server's folder
                    // value and the name, so any slashes between them must come from those values.
                    string address = Session.ApiBaseUrl + response["fileURL"] + zipName;
                    
                    using (WebClient client = new WebClient())
                    {
                        // A relative file name is resolved against the process's current
                        // directory, so the zip first lands there before FilesAndFolders moves it.
                        client.DownloadFile(address, zipName);

                        // The server copy is removed right after the download and before the local
                        // move and extract, so a failure in those two calls cannot be recovered by
                        // downloading again.
                        SyncRequests.Instance.RemoveItemsImagesFile(company_id, zipName, true);
                        FilesAndFolders.MoveItemsImagesZipFile(zipName);
                        FilesAndFolders.ExtractItemsImagesFromZip(zipName);
                    }
                    Session.SetFlashVariable("itemImagesSyncInfo", "Success");
                    SystemPreferences.SetLastSyncTime(DateTime.Now);
                    currentSyncState.UpdateProgress();
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetItemsImages", "Success", 95));
                }
                else if (response.ContainsKey("numberOfImages") && "0" == response["numberOfImages"])
                {
                    Session.SetFlashVariable("itemImagesSyncInfo", "No New Data");
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetItemsImages", "No New Data", 95));
                }
                else
                {
                    // A reply without numberOfImages is reported as an error on the state and
                    // event, but unlike the catch it is not added to syncErrors.
                    Session.SetFlashVariable("itemImagesSyncInfo", "Item Images Not Contained");
                    Session.SetFlashVariable("syncErrorM", "Error Receiving Items");
                    currentSyncState.SetError("Item Images Not Contained");
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetItemsImages", "Error", 95, "Item Images Not Contained"));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Session.SetFlashVariable("syncErrorM", "Error Receiving Item Images");
                syncErrors.Add("GetItemsImages", ex.Message, "Network");
                currentSyncState.SetError(ex.Message);
                OnSyncProgressChanged(new SyncProgressEventArgs("GetItemsImages", "Error", 95, ex.Message));
            }
        }

        /// <summary>
        /// Sync step 6, from 95% to 100%, and the last step. It checks whether the company has a
        /// logo and downloads it only when the server's MD5 differs from that of the local logo
        /// file. Every path, including errors and exceptions, calls Complete on the shared state.
        /// </summary>
        public static void GetCompanyLogo(bool showErrorMessage)
        {
            try
            {
                currentSyncState.SetCurrentOperation("Get Company Logo", 6);
                OnSyncProgressChanged(new SyncProgressEventArgs("GetCompanyLogo", "Starting", 95));

                // Wrap the API call with retry logic
                Dictionary<string, string> response = RetryHelper.ExecuteWithRetry(
                    () => {
                        int currentRetryAttempt = RetryHelper.GetCurrentRetryAttempt("GetCompanyLogo");
                        if (currentRetryAttempt > 1) {
                            OnSyncProgressChanged(new SyncProgressEventArgs("GetCompanyLogo", $"Retrying ({currentRetryAttempt}/3)", 96));
                        }
                        return SyncRequests.Instance.GetCompanyLogo(showErrorMessage);
                    },
                    "GetCompanyLogo",
                    new Dictionary<string, string>()
                );

                if (response.ContainsKey("logoExists"))
                {
                    //logo exist
                    if ("1" == response["logoExists"])
                    {
                        // The download target comes from FilesAndFolders.LogoFileName, and the
                        // hash check below reads the file at GetLogoImageFilePath.
                        string name = FilesAndFolders.LogoFileName;

                        // we donwload the new company logo if applicable
                        if (!string.IsNullOrEmpty(response["logoURL"]) && !string.IsNullOrEmpty(response["fileMd5Hash"]))
                        {
                            // If the hashes are equal the download is skipped, but the step still
                            // counts as a success and stamps the last sync time.
                            if (response["fileMd5Hash"]!=EncodeMD5.CalculateFileMD5(FilesAndFolders.GetLogoImageFilePath()))
                            {
                                OnSyncProgressChanged(new SyncProgressEventArgs("GetCompanyLogo", "Downloading", 97));

                                using (WebClient client = new WebClient())
                                {
                                    // logoURL is used as a complete address, unlike the image
                                    // archive, whose address is built from Session.ApiBaseUrl.
                                    client.DownloadFile(response["logoURL"], name);
                                    // The flash value tells the UI which file was just written,
                                    // and it is set only when a download actually happened.
                                    Session.SetFlashVariable("downloadedFileName", name);
                                }
                            }
                        }
                    
                        Session.SetFlashVariable("companyLogoSyncInfo", "Success");
                        SystemPreferences.SetLastSyncTime(DateTime.Now);
                        currentSyncState.Complete();
                        OnSyncProgressChanged(new SyncProgressEventArgs("GetCompanyLogo", "Success", 100));
                    }
                    else
                    {
                        // Having no logo is a normal outcome: the state is completed without an
                        // error and the flash flag tells the UI to show no logo.
                        Session.SetFlashVariable("noLogoFormCurrentCompany", "yes");
                        Session.SetFlashVariable("companyLogoSyncInfo", "No Logo for Current Company");
                        currentSyncState.Complete();
                        OnSyncProgressChanged(new SyncProgressEventArgs("GetCompanyLogo", "No Logo for Current Company", 100));
                    }
                }
                else
                {
                    Session.SetFlashVariable("companyLogoSyncInfo", "Company Logo Not Contained");
                    Session.SetFlashVariable("syncErrorM", "Error Receiving Basic Information - No Connection to Server");
                    // The error is set before Complete is called, so the final state shows both
                    // the failure and that the run ended.
                    currentSyncState.SetError("Company Logo Not Contained");
                    currentSyncState.Complete();
                    OnSyncProgressChanged(new SyncProgressEventArgs("GetCompanyLogo", "Error", 100, "Company Logo Not Contained"));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Session.SetFlashVariable("syncErrorM", "Error Receiving Company Logo");
                syncErrors.Add("GetCompanyLogo", ex.Message, "Network");
                currentSyncState.SetError(ex.Message);
                currentSyncState.Complete();
                OnSyncProgressChanged(new SyncProgressEventArgs("GetCompanyLogo", "Error", 100, ex.Message));
            }
        }

        /// <summary>
        /// Passes the request straight through and returns the server's gift card object without
        /// any checks or side effects.
        /// </summary>
        public static GiftCard GetGiftCardBalance(string cardNumber, string currencyCode)
        {
            //Create a Request object
            GiftCard response = SyncRequests.Instance.GetGiftCardBalance(cardNumber, currencyCode);
            return response;
        }
        /// <summary>
        /// Returns the server's reward points reply unchanged; no session, state or notification is
        /// touched.
        /// </summary>
        public static RewardPointsBalanceResponse GetRewardPointsBalance(long clientCode)
        {
            //Create a Request object
            RewardPointsBalanceResponse response = SyncRequests.Instance.GetRewardPointsBalance(clientCode);
            return response;
        }

        /// <summary>
        /// Records a gift card payment and passes the results to the UI through flash objects
        /// instead of a return value. Up to three messages may write giftCardError, and the last
        /// one wins. For example, a reply with Card and Error keys stores the card, writes the
        /// missing-payment message, and then replaces it with the server's "amount" error.
        /// </summary>
        public static void SaveGiftCardPayment(string cardNumber, long client_id, double cardAmount, long currency_id)
        {
            //Create a Request object
            Dictionary<string, string> response = SyncRequests.Instance.SaveGiftCardPayment(cardNumber, client_id, cardAmount, currency_id);

            //A) Save information in session mem
            if (response.ContainsKey("Card"))
            {

                // The updated card from the server is stored under "giftCard" for the next screen
                // to read.
                GiftCard globalCard = DeserializeHelper.CardData(response["Card"]);
                Session.SetFlashObject("giftCard", globalCard);
            }
            else
            {
                // This message can be replaced below if the payment part is also missing or the
                // server sent an error.
                Session.SetFlashVariable("giftCardError", "Connection Issue - Card Information is not available");
            }

            if (response.ContainsKey("CardPayment"))
            {
                GiftCardPayment giftCardPayment = DeserializeHelper.CardPayment(response["CardPayment"]);
                Session.SetFlashObject("giftCardPayment", giftCardPayment);
            }
            else
            {
                Session.SetFlashVariable("giftCardError", "Connection Issue - Card Payment Information is not available");
            }

            if (response.ContainsKey("Error"))
            {
                // Only the "amount" entry of the server's error dictionary is used, and the
                // indexer throws if the server sent errors without that key.
                Dictionary<string, string> serverErrors = DeserializeHelper.StringsDictionary(response["Error"]);
                Session.SetFlashVariable("giftCardError", serverErrors["amount"]);
            }

        }

        /// <summary>
        /// Saves a cash client, with an optional loyalty card, on the server. It always returns a
        /// dictionary with the booleans "clientSaved" and "cardSaved". "client" and "card" entries
        /// are added only when the server confirms each part, so callers should check the flags
        /// before reading them.
        /// </summary>
        public static Dictionary<string, object> SaveCashClientWithLoyaltyCard(Client client, string loyaltyCardNumber, string loyaltyCardNumberIsActive)
        {
            //Create a Request object
            Dictionary<string, string> response = SyncRequests.Instance.SaveCashClientWithLoyaltyCard(client, loyaltyCardNumber, loyaltyCardNumberIsActive);

            var saveResult = new Dictionary<string, object>()
            {
                { "clientSaved", false },
                { "cardSaved", false }
            };

            // A reply without "success" leaves both flags false and shows the generic
            // communication error.
            if (response.ContainsKey("success"))
            {
                if ("1" == response["success"])
                {
                    // The client is stored before the card is checked, so a rejected card still
                    // returns clientSaved true with the saved client.
                    saveResult.Add("client", DeserializeHelper.Client(response["client"]));
                    saveResult["clientSaved"] = true;
                    // The card is processed only when a card number was given and the reply has a
                    // "card" section; otherwise cardSaved stays false with no message.
                    if (!string.IsNullOrEmpty(loyaltyCardNumber) && response.ContainsKey("card"))
                    {
                        Dictionary<string, string> cardResult = DeserializeHelper.StringsDictionary(response["card"]);
                        // The card section has its own success, data and errors entries, nested
                        // inside the outer reply.
                        if (cardResult["success"] == "1")
                        {
                            saveResult.Add("card", DeserializeHelper.LoyaltyCard(cardResult["data"]));
                            saveResult["cardSaved"] = true;
                        }
                        else
                        {
                            Dictionary<string, string> errors = DeserializeHelper.StringsDictionary(cardResult["errors"]);
                            string msg = "";
                            foreach (var err in errors)
                            {
                                // Errors are shown as "field message" lines; for example
                                // {"email":"is invalid"} becomes "email is invalid" followed by a
                                // newline.
                                msg = msg + err.Key + " " + err.Value + Environment.NewLine;
                            }
                            Message.Notify(msg, "API Error", ToastNotificationType.Error);
                        }
                    }
                }
                else
                {
                    // On a failed save the reply must carry "errors"; if that key is missing the
                    // indexer throws and the exception reaches the caller.
                    Dictionary<string, string> errors = DeserializeHelper.StringsDictionary(response["errors"]);
                    string msg = "";
                    foreach (var err in errors)
                    {
                        msg = msg + err.Key + " " + err.Value + Environment.NewLine;
                    }
                    Message.Notify(msg, "API Error", ToastNotificationType.Error);
                }
            }
            else
            {
                Message.Notify("Error Communicating with API", "API Error", ToastNotificationType.Error);
            }

            return saveResult;
        }

        /// <summary>
        /// Saves a client discount on the server. The returned dictionary always has the boolean
        /// "discountSaved"; a "discount" entry holding the server's copy is added only on success.
        /// </summary>
        public static Dictionary<string, object> SaveClientDiscount(string searchItemKey, DiscSellpriceMatrix discount)
        {
            //Create a Request object
            Dictionary<string, string> response = SyncRequests.Instance.SaveClientDiscount(searchItemKey, discount);

            var saveResult = new Dictionary<string, object>()
            {
                { "discountSaved", false }
            };

            if (response.ContainsKey("success"))
            {
                if ("1" == response["success"])
                {
                    saveResult.Add("discount", DeserializeHelper.ClientDiscount(response["discount"]));
                    saveResult["discountSaved"] = true;
                }
                else
                {
                    // Server validation errors are joined into one toast, one "field message" line
                    // per entry, in the same format as the client save.
                    Dictionary<string, string> errors = DeserializeHelper.StringsDictionary(response["errors"]);
                    string msg = "";
                    foreach (var err in errors)
                    {
                        msg = msg + err.Key + " " + err.Value + Environment.NewLine;
                    }
                    Message.Notify(msg, "API Error", ToastNotificationType.Error);
                }
            }
            else
            {
                Message.Notify("Error Communicating with API", "API Error", ToastNotificationType.Error);
            }

            return saveResult;
        }

        /// <summary>
        /// Asks the server to delete a discount. Only "discountDeleted" is returned, and it is true
        /// only for a success value of exactly "1".
        /// </summary>
        public static Dictionary<string, object> DeleteClientDiscount(long discount_id)
        {
            //Create a Request object
            Dictionary<string, string> response = SyncRequests.Instance.DeleteClientDiscount(discount_id);

            var saveResult = new Dictionary<string, object>()
            {
                { "discountDeleted", false }
            };

            if (response.ContainsKey("success"))
            {
                if ("1" == response["success"])
                {
                    saveResult["discountDeleted"] = true;
                }
                else
                {
                    // A refusal shows a fixed message; any reason the server gave is not read.
                    Message.Notify("Discount cannot be Deleted", "API Error", ToastNotificationType.Error);
                }
            }
            else
            {
                Message.Notify("Error Communicating with API", "API Error", ToastNotificationType.Error);
            }

            return saveResult;
        }

        /// <summary>
        /// Sends a shift inventory quantity for one item and warehouse. The result always has the
        /// boolean "shiftInventorySaved", and on success also "qoh", the quantity returned by the
        /// server.
        /// </summary>
        public static Dictionary<string, object> SaveLocalPosShiftInventory(long warehouse_id, long item_id, double qty, string shift)
        {
            //Create a Request object
            Dictionary<string, string> response = SyncRequests.Instance.SaveLocalPosShiftInventory(warehouse_id, item_id, qty, shift);

            var saveResult = new Dictionary<string, object>()
            {
                { "shiftInventorySaved", false }
            };

            if (response.ContainsKey("success"))
            {
                if ("1" == response["success"])
                {
                    if (response.ContainsKey("qoh"))
                    {
                        saveResult.Add("qoh", Convert.ToDouble(response["qoh"]));
                    }
                    else
                    {
                        // When the server omits the quantity, the stored value is the int 0,
                        // whereas the branch above stores a double.
                        saveResult.Add("qoh", 0);
                    }
                    saveResult["shiftInventorySaved"] = true;
                }
                else
                {
                    // A failure reply must carry an "Error" key; without it the indexer throws to
                    // the caller instead of showing a toast.
                    string msg = response["Error"];
                    Message.Notify(msg, "API Error", ToastNotificationType.Error);
                }
            }
            else
            {
                Message.Notify("Error Communicating with API", "API Error", ToastNotificationType.Error);
            }

            return saveResult;
        }

        /// <summary>
        /// Returns true only when the server's "exists" value is exactly "True"; the comparison is
        /// case-sensitive, so "true", "1" or a missing key all give false.
        /// </summary>
        public static bool IsGiftCardSold(string cardNumber)
        {
            Dictionary<string, string> response = SyncRequests.Instance.IsGiftCardSold(cardNumber);
            if(response.ContainsKey("exists"))
            {
                if(response["exists"] == "True")
                {
                    return true;
                }
                else
                {
                    return false;
                }                
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches a shift's negative inventory and returns it as a DataTable; when either expected
        /// key is missing it shows a toast and returns an empty DataTable.
        /// </summary>
        public static System.Data.DataTable GetPosShiftNegativeInventorybyWarehouseDT(string shift,long shiftId)
        {
            System.Data.DataTable negativeInventoryList= new System.Data.DataTable();
            Dictionary<string, string> response = SyncRequests.Instance.PosShiftNegativeInventorybyWarehouse(shift);
            if (response.ContainsKey("shift") && response.ContainsKey("shiftNegativeInventory"))
            {
                Dictionary<string,string> shiftFrmOnline = Newtonsoft.Json.JsonConvert.DeserializeObject <Dictionary<string, string>>(response["shift"]);
                // The inventory JSON is read into a DataSet by Newtonsoft.Json and the table named
                // "Table0" is taken from it.
                System.Data.DataSet loadedData = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Data.DataSet>(response["shiftNegativeInventory"]);
                // The DataTableCollection indexer returns null when no table has that name, so
                // this method can return null as well as an empty table.
                negativeInventoryList = loadedData.Tables["Table0"];
                
            }
            else
            {
                Message.Notify("List of Negative Inventory cannot be received from Online System", "API Error", ToastNotificationType.Error);
            }

            return negativeInventoryList;
        }

    }


}
