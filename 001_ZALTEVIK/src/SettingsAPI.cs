/*
 * Pulls setup sections from the head-office server through SetupRequests and overwrites the
 * matching local tables. Each dictionary-based method checks for a named section, empties its
 * table, then inserts the deserialized rows, so an absent section leaves its table untouched while
 * a present one replaces it wholesale. The list-based methods skip all writes when the download
 * returns null. Some methods also stamp the last sync time, and GetBasicInformation writes four
 * reward-point preferences in place instead of filling a table.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALTEVIK
{
    public class SettingsAPI
    {
        #region Basic Information
        /// <summary>
        /// Reads the company-independent settings; a failed request arrives as an empty dictionary,
        /// so no branch runs and no table changes. This method does not record a sync time.
        /// </summary>
        public static void GetSettingsBasicInformation()
        {
            Dictionary<string, string> basic_info_data = SetupRequests.GetSettingsBasicInformationDataDictionary();

            // TruncateTable runs before the section string is deserialized, because it is the
            // first statement in each block and the deserialize call sits inside the InsertBatch
            // argument.
            if (basic_info_data.ContainsKey("Companies")) { DBConnect.TruncateTable("companies"); Companies.InsertBatch(DeserializeHelper.CompaniesData(basic_info_data["Companies"])); }
            if (basic_info_data.ContainsKey("References")) { DBConnect.TruncateTable("acc_references"); AccReferences.InsertBatch(DeserializeHelper.ReferencesData(basic_info_data["References"])); }
            // The CashGroups section fills the clients table, and the truncate removes every
            // client row, including the 'Cr' rows that GetSettingsCashClients keeps.
            if (basic_info_data.ContainsKey("CashGroups")) { DBConnect.TruncateTable("clients"); Clients.InsertBatch(DeserializeHelper.CashGroupsData(basic_info_data["CashGroups"])); }
            if (basic_info_data.ContainsKey("Warehouses")) { DBConnect.TruncateTable("warehouses"); Warehouses.InsertBatch(DeserializeHelper.WarehousesData(basic_info_data["Warehouses"])); }
            if (basic_info_data.ContainsKey("Zones")) { DBConnect.TruncateTable("zones"); Zones.InsertBatch(DeserializeHelper.ZonesData(basic_info_data["Zones"])); }
        }

        /// <summary>
        /// Replaces only clients whose type is not 'Cr', keeping the 'Cr' rows, and deletes even
        /// when the download returns an empty list. A failed download changes nothing.
        /// </summary>
        public static void GetSettingsCashClients(long cash_group_id)
        {
            List<Client> clients = SetupRequests.GetSettingsCashClientsByCashGroup(cash_group_id);
            if (clients == null) { return; }

            DBConnect.ExecuteQuery("Delete from clients where type <> 'Cr'", null, "");
            Clients.InsertBatch(clients);
        }
        #endregion

        /// <summary>
        /// Uses the same truncate-then-insert pattern as the settings call, scoped to one company
        /// through the request path; sections are handled in the order written, and a response that
        /// arrives as an empty dictionary changes nothing.
        /// </summary>
        public static void GetBasicInformation(long company_id)
        {
            Dictionary<string, string> basic_info_data = SetupRequests.GetBasicInformationDataDictionary(company_id);

            if (basic_info_data.ContainsKey("Brands")) { DBConnect.TruncateTable("brands"); Brands.InsertBatch(DeserializeHelper.BrandsData(basic_info_data["Brands"])); }
            if (basic_info_data.ContainsKey("Currencies")) { DBConnect.TruncateTable("currencies"); Currencies.InsertBatch(DeserializeHelper.CurrenciesData(basic_info_data["Currencies"])); }
            if (basic_info_data.ContainsKey("CreditCardAccounts")) { DBConnect.TruncateTable("pos_credit_card_accounts"); ScmCreditCardAccounts.InsertBatch(DeserializeHelper.CreditCardAccountsData(basic_info_data["CreditCardAccounts"])); }
            if (basic_info_data.ContainsKey("DiscountsMatrix")) { DBConnect.TruncateTable("disc_sellprice_matrices"); DiscSellpriceMatrices.InsertBatch(DeserializeHelper.DiscountsMatrixData(basic_info_data["DiscountsMatrix"])); }
            if (basic_info_data.ContainsKey("Groups")) { DBConnect.TruncateTable("groups"); Groups.InsertBatch(DeserializeHelper.GroupsData(basic_info_data["Groups"])); }
            if (basic_info_data.ContainsKey("LocalPOSPaymentOptions")) { DBConnect.TruncateTable("pos_other_payment_options"); PosOtherPaymentOptions.InsertBatch(DeserializeHelper.LocalPOSPaymentOptionsData(basic_info_data["LocalPOSPaymentOptions"])); }
            if (basic_info_data.ContainsKey("LocalPOSPaymentSettings")) { DBConnect.TruncateTable("pos_pay_settings"); POSPaySettings.InsertBatch(DeserializeHelper.LocalPOSPaymentSettingsData(basic_info_data["LocalPOSPaymentSettings"])); }
            if (basic_info_data.ContainsKey("LocalPOSPermissions")) { DBConnect.TruncateTable("user_permissions"); UserPermissions.InsertBatch(DeserializeHelper.LocalPOSPermissionsData(basic_info_data["LocalPOSPermissions"])); }
            if (basic_info_data.ContainsKey("Salesmen")) { DBConnect.TruncateTable("salesmen"); Salesmen.InsertBatch(DeserializeHelper.SalesmenData(basic_info_data["Salesmen"])); }
            if (basic_info_data.ContainsKey("StockParameters")) { DBConnect.TruncateTable("stock_parameters"); StockParameters.InsertBatch(DeserializeHelper.StockParametersData(basic_info_data["StockParameters"])); }
            if (basic_info_data.ContainsKey("SubGroups")) { DBConnect.TruncateTable("sub_groups"); SubGroups.InsertBatch(DeserializeHelper.SubGroupsData(basic_info_data["SubGroups"])); }
            if (basic_info_data.ContainsKey("LoyaltyCards")) { DBConnect.TruncateTable("loyalty_card_allocations"); LoyaltyCardAllocations.InsertBatch(DeserializeHelper.LoyaltyCardAllocation(basic_info_data["LoyaltyCards"])); }
            if (basic_info_data.ContainsKey("RewardPointsDefinitions")) { DBConnect.TruncateTable("scm_reward_points_definition"); RewardPointsDefinitions.InsertBatch(DeserializeHelper.RewardPointsDefinitionsData(basic_info_data["RewardPointsDefinitions"])); }
            // Reward-point preferences come as one serialized dictionary rather than a table: the
            // four named SystemPreference rows are loaded, given the downloaded values and written
            // back by description. Each of the four keys must exist in the section, since the
            // Dictionary indexer throws KeyNotFoundException for a missing key, and that would
            // stop this method before the later sections run.
            if (basic_info_data.ContainsKey("RewardPointsPreferences"))
            {
                Dictionary<string, string> rewardpoints_preferences = DeserializeHelper.StringsDictionary(basic_info_data["RewardPointsPreferences"]);

                SystemPreference rewardPointsActive = SystemPreferences.LoadRecordByDescription("rewardPointsActive");
                SystemPreference rewardPointsActiveAfterDays = SystemPreferences.LoadRecordByDescription("rewardPointsActiveAfterDays");
                SystemPreference minimumRewardPointsBalanceForPayment = SystemPreferences.LoadRecordByDescription("minimumRewardPointsBalanceForPayment");
                SystemPreference rewardPointsPaymentAccountNumber = SystemPreferences.LoadRecordByDescription("rewardPointsPaymentAccountNumber");

                rewardPointsActive.preferenceValue = rewardpoints_preferences["rewardPointsActive"];
                rewardPointsActiveAfterDays.preferenceValue = rewardpoints_preferences["rewardPointsActiveAfterDays"];
                rewardPointsPaymentAccountNumber.preferenceValue = rewardpoints_preferences["rewardPointsPaymentAccountNumber"];
                minimumRewardPointsBalanceForPayment.preferenceValue = rewardpoints_preferences["minimumRewardPointsBalanceForPayment"];

                // Updates go out only after all four values are assigned, so a missing key above
                // stops the method before any of these four rows is written.
                SystemPreferences.UpdateRecordByDescription(rewardPointsActive);
                SystemPreferences.UpdateRecordByDescription(rewardPointsActiveAfterDays);
                SystemPreferences.UpdateRecordByDescription(minimumRewardPointsBalanceForPayment);
                SystemPreferences.UpdateRecordByDescription(rewardPointsPaymentAccountNumber);
            }

            // The last sync time is set only inside this branch, so a response without
            // CashoutAccounts refreshes the tables above but leaves the stored sync time as it
            // was.
            if (basic_info_data.ContainsKey("CashoutAccounts")) { DBConnect.TruncateTable("scm_cashout_accounts"); CashOutAccounts.InsertBatch(DeserializeHelper.CashoutAccountsData(basic_info_data["CashoutAccounts"])); SystemPreferences.SetLastSyncTime(DateTime.Now);}
        }

        /// <summary>
        /// A failed request yields null and leaves the clients table and the last sync time as
        /// they were.
        /// </summary>
        public static void GetClients(long company_id)
        {
            List<Client> clients = SetupRequests.GetClients(company_id);
            if (clients == null) { return; }
            // A successful but empty list passes the null check, so the table is emptied, nothing
            // is inserted and the sync time is still updated.
            DBConnect.TruncateTable("clients");
            POSSPRO_Models.Clients.InsertBatch(clients);
            SystemPreferences.SetLastSyncTime(DateTime.Now);
        }

        /// <summary>
        /// As with GetClients, a failed download leaves the items table as it was.
        /// </summary>
        public static void GetItems(long company_id)
        {
            List<Item> items = SetupRequests.GetItems(company_id);
            if (items == null) { return; }
            // Same rule as GetClients: an empty list clears items and still counts as a sync.
            DBConnect.TruncateTable("items");
            POSSPRO_Models.Items.InsertBatch(items);
            SystemPreferences.SetLastSyncTime(DateTime.Now);
        }
    }
}
