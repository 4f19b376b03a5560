/*
 * Migration step that compacts the database, creates scm_reward_points_definition with indexes on
 * fromDate, tillDate and id, and adds a Sales Yes/No preference, defaulting to no, that allows
 * changing the client after items are already in a sale. Each name in GetUpdates matches a method
 * below returning one statement.
 */
#pragma warning disable IDE1006 // Naming Styles

namespace LorroNia.Migration
{
    public class v_79 : MigrationWorker
	{
		protected override string[] GetUpdates()
		{
			return new string[]
            {
                "vacuum",
                "scm_reward_points_definitions_create",
                "scm_reward_points_definitions_index_1",
                "scm_reward_points_definitions_index_2",
                "scm_reward_points_definitions_index_3",
                "pos_system_preferences_insert1"
            };
		}

        public string vacuum()
        {
            return "VACUUM; ";
        }

        /// <summary>
        /// amountToEarnOnePoint and amountPaidWithOnePoint are NOT NULL with no default, so every
        /// insert must supply both, while the ten-character fromDate and tillDate and the notes may
        /// be NULL.
        /// </summary>
        public string scm_reward_points_definitions_create()
        {
            return "CREATE TABLE scm_reward_points_definition (id INTEGER PRIMARY KEY UNIQUE NOT NULL, fromDate VARCHAR(10), tillDate VARCHAR(10), amountToEarnOnePoint double NOT NULL, amountPaidWithOnePoint double NOT NULL, notes VARCHAR(255));";
        }

        public string scm_reward_points_definitions_index_1()
        {
            return "CREATE INDEX idx_scm_reward_points_definition_fromDate ON scm_reward_points_definition(fromDate);";
        }

        public string scm_reward_points_definitions_index_2()
        {
            return "CREATE INDEX idx_scm_reward_points_definition_tillDate ON scm_reward_points_definition(tillDate);";
        }

        public string scm_reward_points_definitions_index_3()
        {
            return "CREATE INDEX idx_scm_reward_points_definition_id ON scm_reward_points_definition(id);";
        }

        public string pos_system_preferences_insert1()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (6) Sales ', 'YesNo', 'no', 'Allow Change of Client Even if Items Already Exist in Sales (Keeps Discounts Applied following Customer Prior to Change)', 1, 1, 'AllowClientChangeAfterItemsAreFilled', 2610);";
        }
	}
}
