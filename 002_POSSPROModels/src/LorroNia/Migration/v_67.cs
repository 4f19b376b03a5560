/*
 * Compacts the database, then adds one YesNo preference, ShowSalesHistoryInClientForm, with value
 * 'yes' at listOrder 1202. It goes in the padded ' (1) Installation ' category, which v_82 strips
 * to 'Installation'.
 */
#region using directives


#endregion

namespace LorroNia.Migration
{
    public class v_67 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new string[] {
                "vacuum",
                "pos_system_preferences_update1"
            };
        }

        public string vacuum()
        {
            return "VACUUM; ";
        }

        public string pos_system_preferences_update1()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (1) Installation ', 'YesNo', 'yes', 'If Yes, Client Form will show Sales History.', 1, 1, 'ShowSalesHistoryInClientForm', 1202);";
        }
    }
}
