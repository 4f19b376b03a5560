/*
 * Adds a displayNumber column to pos_pinned_items through one named update; rows that already
 * exist get NULL in it because no default is given.
 */
using System.Data.SQLite;

namespace LorroNia.Migration
{
    public class v_42 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            string[] updates = { "pos_pinned_items_update"
                               };
            return updates;
        }

        public string pos_pinned_items_update()
        {
            // SQLite treats VARCHAR (3) as text affinity and does not enforce the length of 3.
            return "ALTER TABLE pos_pinned_items ADD COLUMN displayNumber VARCHAR (3);";
        }
    }
}
