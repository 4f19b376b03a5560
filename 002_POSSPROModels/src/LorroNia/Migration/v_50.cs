/*
 * Compacts the database first, then creates the buy_item_get_item table, in the order GetUpdates
 * lists.
 */
namespace LorroNia.Migration
{
    public class v_50 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[] {
                "vacuum",
                "buy_item_get_item_create"
            };
        }


        public string buy_item_get_item_create() {
            // No key is declared beyond SQLite's implicit rowid. The STRING columns get numeric
            // affinity, so a value that reads as a number, such as '12', is stored as a number.
            return @"CREATE TABLE buy_item_get_item (buy_item_id INTEGER, buy_qty DOUBLE, get_item_id INTEGER, get_qty DOUBLE, get_discount DOUBLE, fromDate STRING(10), toDate STRING (10));";
        }

        public string vacuum() {
            return @"VACUUM;";
        }
    }
    
    
}
