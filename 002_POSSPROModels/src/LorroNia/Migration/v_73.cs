/*
 * Version 73 migration that runs VACUUM first and then adds three Manual EBT preferences to the '
 * (2) Payment Solution ' category: a YesNo switch and two comboboxes for the CASH and SNAP credit
 * card accounts. All three rows get listOrder 951, and version 74 later moves the two account rows
 * to 952 and 953. The category text, including its leading and trailing spaces, must match exactly
 * for these rows to group with the others.
 */
namespace LorroNia.Migration
{
    public class v_73 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{
                "vacuum", "pos_system_preferences_update1", "pos_system_preferences_update2", "pos_system_preferences_update3"};
        }
        public string vacuum()
        {
            // VACUUM rebuilds the whole database file, and SQLite rejects it while a transaction
            // is open.
            return @"VACUUM; ";
        }
        public string pos_system_preferences_update1()
        {
            return @"INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (2) Payment Solution ', 'YesNo', 'no', 'Select YES when using Manual EBT', 1, 1, 'ManualEbtActive', 951);";
        }
        public string pos_system_preferences_update2()
        {
            // 'NULL' is quoted, so the row stores the four-letter text rather than a SQL NULL.
            // Both combobox rows hold LoadCreditCardAccountsOptions in functionName.
            return @"INSERT INTO pos_system_preferences (category, preferenceType, functionName, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (2) Payment Solution ', 'Combobox', 'LoadCreditCardAccountsOptions', 'NULL', 'Select Manual EBT CASH Credit Card Account', 1, 1, 'ManualEbtCashCreditCardAccount', 951);";
        }
        public string pos_system_preferences_update3()
        {
            return @"INSERT INTO pos_system_preferences (category, preferenceType, functionName, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (2) Payment Solution ', 'Combobox', 'LoadCreditCardAccountsOptions', 'NULL', 'Select Manual EBT SNAP Credit Card Account', 1, 1, 'ManualEbtSnapCreditCardAccount', 951);";
        }
    }
}
