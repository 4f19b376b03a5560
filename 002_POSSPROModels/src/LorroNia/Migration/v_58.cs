/*
 * Runs a VACUUM, then creates the sales_types table, where every row needs a description and a
 * one-character defaultSelection.
 */
namespace LorroNia.Migration
{
    public class v_58: MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new string[]{"vacuum", "sales_types_create"};
        }
        public string vacuum()
        {
            return "VACUUM; ";
        }
        public string sales_types_create()
        {
            return "CREATE TABLE sales_types (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, description VARCHAR (255) NOT NULL, defaultSelection CHAR(1) NOT NULL); ";
        }
    }
}
