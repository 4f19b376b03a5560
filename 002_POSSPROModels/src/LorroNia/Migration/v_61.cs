/*
 * Adds a salesType column to snack_sales_hold by rebuilding the table through a temporary copy.
 */
namespace LorroNia.Migration
{
    public class v_61: MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new string[]{"vacuum", "snack_sales_hold_update1" };
        }
        public string vacuum()
        {
            return "VACUUM; ";
        }
        /// <summary>
        /// The copy back names the four older columns, so each of them must exist in the old table.
        /// Existing held sales keep their ids and get a NULL salesType.
        /// </summary>
        public string snack_sales_hold_update1()
        {
            return @"PRAGMA foreign_keys = 0; CREATE TABLE sqlitestudio_temp_table_snack_sales_hold AS SELECT * FROM snack_sales_hold; DROP TABLE snack_sales_hold; CREATE TABLE snack_sales_hold (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,description VARCHAR NOT NULL,jsonSerializedSalesLines TEXT,notes VARCHAR,salesType VARCHAR (255) ); INSERT INTO snack_sales_hold (id,description,jsonSerializedSalesLines,notes) SELECT id,description,jsonSerializedSalesLines,notes FROM sqlitestudio_temp_table_snack_sales_hold; DROP TABLE sqlitestudio_temp_table_snack_sales_hold; PRAGMA foreign_keys = 1; ";
        }
    }
}
