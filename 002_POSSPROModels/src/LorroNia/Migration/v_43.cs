/*
 * Removes two discount-editing rows from pos_system_preferences, one DELETE statement for each
 * named update in GetUpdates.
 */
using System.Data.SQLite;

namespace LorroNia.Migration
{
    public class v_43 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            string[] updates = { "pos_system_preferences_update1",
                                 "pos_system_preferences_update2"
                               };
            return updates;
        }

        public string pos_system_preferences_update1()
        {
            // Deletes every row whose description matches exactly; if no row matches, the
            // statement still succeeds and changes nothing.
            return "DELETE FROM pos_system_preferences WHERE preferenceDescription = 'AllowDiscountsToBeEditedByUsers';";
        }
        public string pos_system_preferences_update2()
        {
            return "DELETE FROM pos_system_preferences WHERE preferenceDescription = 'AllowEndOfInvoiceDiscountsToBeEditedByUsers';";
        }
    }
}
