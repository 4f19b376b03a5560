/*
 * Compacts the database, then inserts a visible yes/no payment preference that starts as 'yes'.
 * The trailing comma in GetUpdates's array is legal C# and adds no entry.
 */
namespace LorroNia.Migration
{
    public class v_52 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[] {
                "vacuum",
                "pos_system_preferences_update1",
            };
        }

        public string vacuum() {
            return @"VACUUM;";
        }
        

        public string pos_system_preferences_update1() {
            // v_54 later assigns this row listOrder 800 and the renamed ' (2) Payment Solution '
            // category.
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Payment Solution', 'YesNo', 'When Set to Yes, All requests will be sent in training mode', 1, 1, 'yes', 'VerifoneTrainingMode');";
        }
    }
    
    
}
