/*
 * Reclaims space in the SQLite file with VACUUM, then creates the stock_mvtdetails_extra_items
 * table. GetUpdates names both steps by the exact names of the methods that return their SQL.
 */
namespace LorroNia.Migration
{
    public class v_56: MigrationWorker
    {
        /// <summary>
        /// Each string must match a method name below exactly.
        /// </summary>
        protected override string[] GetUpdates()
        {
            return new string[]{"vacuum", "stock_mvtdetails_extra_items_create1"};
        }
        public string vacuum()
        {
            return "VACUUM; ";
        }
        public string stock_mvtdetails_extra_items_create1()
        {
            return "CREATE TABLE stock_mvtdetails_extra_items (id INTEGER PRIMARY KEY NOT NULL UNIQUE, header_id INTEGER NOT NULL, lineNbr INTEGER NOT NULL, type INTEGER NOT NULL, description VARCHAR, item_id INTEGER); ";
        }
    }
}
