/*
 * Version 74 migration that vacuums the database and gives the two Manual EBT account rows from
 * version 73 their own listOrder values, 952 and 953, after ManualEbtActive at 951. It then
 * inserts AllowEbtSplitTender at 954, defaulting to 'yes'.
 */
namespace LorroNia.Migration
{
    public class v_74 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{
                "vacuum", "pos_system_preferences_update1", "pos_system_preferences_update2", "pos_system_preferences_update3" };
        }
        public string vacuum()
        {
            return @"VACUUM; ";
        }
        public string pos_system_preferences_update1()
        {
            // These UPDATEs match the keys inserted by version 73; if those rows are missing, they
            // change nothing.
            return @"UPDATE pos_system_preferences SET listOrder = 952 WHERE preferenceDescription = 'ManualEbtCashCreditCardAccount';";
        }
        public string pos_system_preferences_update2()
        {
            return @"UPDATE pos_system_preferences SET listOrder = 953 WHERE preferenceDescription = 'ManualEbtSnapCreditCardAccount';";
        }
        public string pos_system_preferences_update3()
        {
            return @"INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (2) Payment Solution ', 'YesNo', 'yes', 'Allow Split Tender for EBT Payments', 1, 1, 'AllowEbtSplitTender', 954);";
        }
    }
}
