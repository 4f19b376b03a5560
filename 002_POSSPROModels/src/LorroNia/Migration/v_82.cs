/*
 * Normalises category names in pos_system_preferences with UPDATEs that must run in the listed
 * order, then sets the SyncIdleTimeout row's category to 'Sync'.
 */
#region using directives


#endregion

namespace LorroNia.Migration
{
    public class v_82 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new string[] {
                "clean_category_names",
                "clean_category_names_spaces",
                "update_syncidletimeout_category_clean"
            };
        }

        public string clean_category_names()
        {
            // Worked example: for ' (1) Installation ', INSTR finds ') ' at 4, SUBSTR starts at 6,
            // and TRIM gives 'Installation'. Running the trim step first would remove the leading
            // space the LIKE needs, leaving the prefix in place.
            return "UPDATE pos_system_preferences SET category = TRIM(SUBSTR(category, INSTR(category, ') ') + 2)) WHERE category LIKE ' (%) %'";
        }

        public string clean_category_names_spaces()
        {
            return "UPDATE pos_system_preferences SET category = TRIM(category) WHERE category != TRIM(category)";
        }

        public string update_syncidletimeout_category_clean()
        {
            return "UPDATE pos_system_preferences SET category = 'Sync' WHERE preferenceDescription = 'SyncIdleTimeout'";
        }
    }
}
