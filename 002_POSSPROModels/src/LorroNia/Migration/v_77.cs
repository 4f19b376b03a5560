/*
 * Version 77 migration that vacuums the database and inserts the visible YesNo preference
 * PrintLoginSlip, defaulting to 'no', in the ' (1) Installation ' category at listOrder 1214.
 */
namespace LorroNia.Migration
{
    public class v_77 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{
                "vacuum","pos_system_preferences_insert1"};
        }
        public string vacuum()
        {
            // Versions 73 to 77 each list this same VACUUM step as the first name in GetUpdates.
            return @"VACUUM; ";
        }
        public string pos_system_preferences_insert1()
        {
            return @"INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (1) Installation ', 'YesNo', 'no', 'Print Login Slip on Each Start and Login of the Application (Caches Printing Libraries for Faster Printing of First Receipt)', 1, 1, 'PrintLoginSlip', 1214);";
        }
    }
}
