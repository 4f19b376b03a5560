/*
 * Seeds two hidden Core numeric preferences, LotteryPrizeSubGroup and ScratchTicketPrizeSubGroup,
 * each starting at '0', then vacuums the database.
 */
using System.Data.SQLite;

namespace LorroNia.Migration
{
    public class v_46 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            string[] updates = { "pos_system_preferences_update1",
                                 "pos_system_preferences_update2",
                                 "vacuum"
                               };
            return updates;
        }

        public string pos_system_preferences_update1()
        {
            // Both visibility flags are 0, in line with the 'Internal Field Use' note; the numeric
            // value is still stored as the text '0'.
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Core', 'Numeric', 'Internal Field Use', 0, 0, '0', 'LotteryPrizeSubGroup');";
        }
        public string pos_system_preferences_update2()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Core', 'Numeric', 'Internal Field Use', 0, 0, '0', 'ScratchTicketPrizeSubGroup');";
        }

        /// <summary>
        /// VACUUM rewrites the whole database file, so it needs free disk space on the order of the
        /// database's size while it runs.
        /// </summary>
        public string vacuum()
        {
            return "VACUUM;";
        }
    }
}
