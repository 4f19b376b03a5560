/*
 * Adds one visible yes/no Reports preference that starts as 'no', then compacts the database.
 * GetUpdates names the two methods below whose SQL does this, with the insert first.
 */
using System.Windows;

namespace LorroNia.Migration
{
    public class v_48 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[] {
                "pos_system_preferences_update1",
                "vacuum"
            };
        }

        public string pos_system_preferences_update1() {
            // preferenceDescription is the text that later steps match on. v_54 gives this row
            // listOrder 3100 and moves it into the category ' (8) Reports '.
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Reports', 'YesNo', 'Shows Negative Inventory of Sold Items on X-Reading when Printed. Requires Connection to Server. If Connection Server is not available, this section will be missing from the report.', 1, 1, 'no', 'ShowNegativeInventoryOfSoldItemsOnXReading');";
        }
        public string vacuum() {
            return @"VACUUM;";
        }

    }
    
    
}
