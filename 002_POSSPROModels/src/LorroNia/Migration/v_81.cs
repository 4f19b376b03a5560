/*
 * Adds one Numeric preference, SyncIdleTimeout, with value '30' in the ' (6) Sales ' category at
 * listOrder 10. v_82 then moves it to the 'Sync' category by matching its preferenceDescription.
 */
#region using directives


#endregion

namespace LorroNia.Migration
{
    public class v_81 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new string[] {
                "add_syncidletimeout_preference"
            };
        }

        public string add_syncidletimeout_preference()
        {
            return "INSERT INTO pos_system_preferences (preferenceDescription, preferenceValue, isPreferenceVisibile, isValueVisible, preferenceType, category, notes, listOrder) VALUES ('SyncIdleTimeout', '30', 1, 1, 'Numeric', ' (6) Sales ', 'Idle time in minutes before automatic sync is triggered. Set to 0 to disable idle sync.', 10);";
        }
    }
}
