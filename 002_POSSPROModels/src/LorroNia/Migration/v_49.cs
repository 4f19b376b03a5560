/*
 * Inserts five preference rows under the 'Payment Solution' category: one visible yes/no switch
 * that starts as 'no', and four hidden free-text settings. GetUpdates returns the names of the
 * five insert methods in numbered order, and each method it names returns one INSERT statement.
 * The rows depend on each other only through the category text they share, so no insert needs
 * another to have run first.
 */
using System.Windows;

namespace LorroNia.Migration
{
    public class v_49 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[] {
                "pos_system_preferences_update1",
                "pos_system_preferences_update2",
                "pos_system_preferences_update3",
                "pos_system_preferences_update4",
                "pos_system_preferences_update5"
            };
        }

        public string pos_system_preferences_update1() {
            // v_54 later gives this row listOrder 700, and v_54's category rename turns 'Payment
            // Solution' into ' (2) Payment Solution '.
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Payment Solution', 'YesNo', 'Specify if you are registered as a Verifone Payment Solution user to integrate the POS with Verifone Hardware', 1, 1, 'no', 'VerifonePaymentSolutionActive');";
        }

        public string pos_system_preferences_update2() {
            // Both visibility flags are 0, and neither notes nor preferenceValue is given, so the
            // row starts with whatever defaults those columns have. The three inserts after it
            // follow the same pattern with a different preferenceDescription.
            return "INSERT INTO pos_system_preferences (category, preferenceType, isValueVisible, isPreferenceVisibile, preferenceDescription) VALUES('Payment Solution', 'FreeText', 0, 0, 'VerifoneIp');";
        }
        public string pos_system_preferences_update3() {
            return "INSERT INTO pos_system_preferences (category, preferenceType, isValueVisible, isPreferenceVisibile, preferenceDescription) VALUES('Payment Solution', 'FreeText', 0, 0, 'VerifoneMacKey');";
        }
        public string pos_system_preferences_update4() {
            return "INSERT INTO pos_system_preferences (category, preferenceType, isValueVisible, isPreferenceVisibile, preferenceDescription) VALUES('Payment Solution', 'FreeText', 0, 0, 'VerifoneMacLabel');";
        }
        public string pos_system_preferences_update5() {
            return "INSERT INTO pos_system_preferences (category, preferenceType, isValueVisible, isPreferenceVisibile, preferenceDescription) VALUES('Payment Solution', 'FreeText', 0, 0, 'VerifoneCounter');";
        }
        public string vacuum() {
            return @"VACUUM;";
        }
    }
    
    
}
