/*
 * Compacts the database, then inserts a visible yes/no payment preference that starts as 'no'.
 * GetUpdates lists the two method names in that order.
 */
namespace LorroNia.Migration
{
    public class v_51 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[] {
                "vacuum",
                "pos_system_preferences_update1"
            };
        }

        public string vacuum() {
            return @"VACUUM;";
        }
        public string pos_system_preferences_update1() {
            // v_54 later assigns this row listOrder 900, and the category ' (2) Payment Solution '
            // through its category rename.
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Payment Solution', 'YesNo', 'Logs all outgoing and incoming requests and responses from Verifone Terminals to a single file.', 1, 1, 'no', 'LogVerifoneRequestsAndResponses');";
        }
    }
    
    
}
