/*
 * Compacts the database, creates the scm_reward_points_transactions table, then adds three indexes
 * on it. Each index is its own step, listed after the CREATE TABLE it needs.
 */
#region using directives


#endregion

namespace LorroNia.Migration
{
    public class v_80 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new string[] {
                "vacuum",
                "scm_reward_points_transactions_create",
                "scm_reward_points_transactions_index_1",
                "scm_reward_points_transactions_index_2",
                "scm_reward_points_transactions_index_3"
            };
        }

        public string vacuum()
        {
            return "VACUUM; ";
        }

        public string scm_reward_points_transactions_create()
        {
            // id INTEGER PRIMARY KEY makes id the rowid, so an insert without an id gets one above
            // the current maximum. Without AUTOINCREMENT, a deleted highest id can be handed out
            // again. There is no IF NOT EXISTS, so this CREATE fails if the table already exists.
            return "CREATE TABLE scm_reward_points_transactions (id INTEGER PRIMARY KEY UNIQUE NOT NULL, company_id INTEGER NOT NULL, rewardDate VARCHAR(10) NOT NULL, valueDate VARCHAR(10) NOT NULL, cashClientCode INTEGER NOT NULL, points INTEGER NOT NULL, stock_mvtheader_id INTEGER NOT NULL, notes TEXT DEFAULT '');";
        }

        public string scm_reward_points_transactions_index_1()
        {
            return "CREATE INDEX idx_scm_reward_points_transactions_cashClientCode ON scm_reward_points_transactions(cashClientCode);";
        }

        public string scm_reward_points_transactions_index_2()
        {
            return "CREATE INDEX idx_scm_reward_points_transactions_stock_mvtheader_id ON scm_reward_points_transactions(stock_mvtheader_id);";
        }

        public string scm_reward_points_transactions_index_3()
        {
            return "CREATE INDEX idx_scm_reward_points_transactions_id ON scm_reward_points_transactions(id);";
        }
    }
}
