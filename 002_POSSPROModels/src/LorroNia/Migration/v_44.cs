/*
 * Adds one Sales preference, TouchScreenKeyboardsVisible, to pos_system_preferences through a
 * single named update.
 */
using System.Data.SQLite;

namespace LorroNia.Migration
{
    public class v_44 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            string[] updates = { "pos_system_preferences_update1"
                               };
            return updates;
        }

        public string pos_system_preferences_update1()
        {
            // The YesNo preference starts as the text 'no' with both visibility flags at 1; the
            // INSERT has no conflict clause, so the statement itself does not skip a repeated run.
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Sales', 'YesNo', 'Show Touch Screen Keyboards', 1, 1, 'no', 'TouchScreenKeyboardsVisible');";
        }
    }
}
