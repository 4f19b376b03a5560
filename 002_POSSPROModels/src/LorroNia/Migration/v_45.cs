/*
 * Creates the mix_and_match_items table, indexes five of its columns, then vacuums the database.
 * GetUpdates names the six DDL methods followed by vacuum, and each name matches a public method
 * below that returns one SQL statement.
 */
using System.Data.SQLite;

namespace LorroNia.Migration
{
    public class v_45 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            // In SQLite, CREATE INDEX fails when its table does not exist yet, so update1 has to
            // run before updates 2 to 6.
            string[] updates = { "mix_and_match_items_update1",
                                 "mix_and_match_items_update2",
                                 "mix_and_match_items_update3",
                                 "mix_and_match_items_update4",
                                 "mix_and_match_items_update5",
                                 "mix_and_match_items_update6",
                                 "vacuum"
                               };
            return updates;
        }

        public string mix_and_match_items_update1()
        {
            // AUTOINCREMENT stops SQLite from reusing the ids of deleted rows; the DOUBLE columns
            // get REAL affinity, and the VARCHAR lengths are not enforced.
            return "CREATE TABLE mix_and_match_items (id INTEGER PRIMARY KEY AUTOINCREMENT,mmiRuleCode VARCHAR (255),item_id INTEGER,requiredQty DOUBLE,mixAndMatchPrice DOUBLE,fromDate VARCHAR (10),toDate VARCHAR (10));";
        }
        public string mix_and_match_items_update2()
        {
            return "CREATE INDEX mix_and_match_items_id_idx ON mix_and_match_items (id);";
        }
        public string mix_and_match_items_update3()
        {
            return "CREATE INDEX mix_and_match_items_item_id_idx ON mix_and_match_items (item_id);";
        }
        public string mix_and_match_items_update4()
        {
            return "CREATE INDEX mix_and_match_items_mmiRuleCode_idx ON mix_and_match_items (mmiRuleCode);";
        }
        public string mix_and_match_items_update5()
        {
            return "CREATE INDEX mix_and_match_items_fromDate_idx ON mix_and_match_items (fromDate);";
        }
        public string mix_and_match_items_update6()
        {
            return "CREATE INDEX mix_and_match_items_toDate_idx ON mix_and_match_items (toDate);";
        }

        /// <summary>
        /// SQLite refuses to run VACUUM inside an open transaction.
        /// </summary>
        public string vacuum()
        {
            return "VACUUM;";
        }
    }
}
