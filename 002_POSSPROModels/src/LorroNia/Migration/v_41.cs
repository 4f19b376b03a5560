/*
 * Lists a single update, vacuum, whose method returns SQLite's VACUUM statement, which rebuilds
 * the database file to reclaim unused pages.
 */
using System.Data.SQLite;

namespace LorroNia.Migration
{
    public class v_41 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            string[] updates = { "vacuum"
                               };
            return updates;
        }

        public string vacuum()
        {
            return "VACUUM;";
        }
    }
}
