/*
 * Compacts the database, adds the SnackRestaurantInstallation preference (starting as 'no', under
 * 'Sales'), and creates the printer_setup table, in the order GetUpdates lists.
 */
namespace LorroNia.Migration
{
    public class v_53 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[] {
                "vacuum",
                "pos_system_preferences_update1",
                "printer_setup_update1"
            };
        }

        public string vacuum() {
            return @"VACUUM;";
        }

        public string pos_system_preferences_update1() {
            // v_54 moves this row into ' (1) Installation ' by matching its preferenceDescription,
            // and gives it listOrder 1200.
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Sales', 'YesNo', 'When Set to Yes, Snack/Restaurant Sales Interface is loaded instead of Normal Sales Interface. Other Snack/Restaurant Features will be visible for users.', 1, 1, 'no', 'SnackRestaurantInstallation');";
        }

        public string printer_setup_update1() {
            // SQLite ignores the (1) width on printerType, so it doesn't limit the stored value.
            // Every column is NOT NULL without a default, so each insert must supply all four
            // values besides id.
            return @"CREATE TABLE printer_setup (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, printerName VARCHAR (255) NOT NULL, printerType INTEGER(1) NOT NULL, description VARCHAR(255) NOT NULL, enabled CHAR(1) NOT NULL);";
        }
        
    }
    
}
