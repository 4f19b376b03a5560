/*
 * Compacts the file and then rebuilds disc_sellprice_matrices with the same copy-aside, drop,
 * recreate and copy-back SQL used in v_65. The difference is that the date columns are named
 * fromDate and toDate and typed VARCHAR(10).
 */
#region using directives

using System;

#endregion

namespace LorroNia.Migration
{
    public class v_66 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new string[] {
                "vacuum",
                "update_disc_sellprice_matrices"
            };
        }

        public string vacuum()
        {
            return "VACUUM; ";
        }

        /// <summary>
        /// Returns the rebuild as one string of statements separated by newlines; the method itself
        /// does not run them.
        /// </summary>
        public string update_disc_sellprice_matrices()
        {
            // Rows are read from fromDateInt and toDateInt in the copy, so this step depends on
            // the table shape v_65 produces. VARCHAR gives the new columns TEXT affinity, so
            // SQLite stores copied numbers as text: the integer 123 is kept as '123'. Comparisons
            // and ordering on fromDate then follow text rules, where '9' sorts after '10'. Unlike
            // v_65, this rebuild copies group_id, sub_group_id and brand_id, so their values are
            // kept.
            return "PRAGMA foreign_keys = 0; " + Environment.NewLine
                + "CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM disc_sellprice_matrices; " + Environment.NewLine
                + "DROP TABLE disc_sellprice_matrices; " + Environment.NewLine
                + "CREATE TABLE disc_sellprice_matrices (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,company_id INTEGER NOT NULL REFERENCES companies (id) ON DELETE CASCADE ON UPDATE CASCADE,fromDate VARCHAR (10) NOT NULL,toDate VARCHAR (10) ,client_id INTEGER,cash_client_id INTEGER,group_id INTEGER,sub_group_id INTEGER,brand_id INTEGER,item_id INTEGER,itemCode VARCHAR (30) DEFAULT NULL,discount DOUBLE DEFAULT (0) ,sellingPrice DOUBLE,priority INTEGER DEFAULT (0) ); " + Environment.NewLine
                + "INSERT INTO disc_sellprice_matrices (id,company_id,fromDate,toDate,client_id,cash_client_id,group_id,sub_group_id,brand_id,item_id,itemCode,discount,sellingPrice,priority) SELECT id,company_id,fromDateInt,toDateInt,client_id,cash_client_id,group_id,sub_group_id,brand_id,item_id,itemCode,discount,sellingPrice,priority FROM sqlitestudio_temp_table; " + Environment.NewLine
                + "DROP TABLE sqlitestudio_temp_table; " + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_id_idx ON disc_sellprice_matrices (id); " + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_from_date_idx ON disc_sellprice_matrices (fromDate); " + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_to_date_idx ON disc_sellprice_matrices (toDate); " + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_client_id_idx ON disc_sellprice_matrices (client_id); " + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_cash_client_id_idx ON disc_sellprice_matrices (cash_client_id); " + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_group_id_idx ON disc_sellprice_matrices (group_id); " + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_sub_group_id_idx ON disc_sellprice_matrices (sub_group_id); " + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_brand_id_idx ON disc_sellprice_matrices (brand_id); " + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_item_id_idx ON disc_sellprice_matrices (item_id); " + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_item_code_idx ON disc_sellprice_matrices (itemCode); " + Environment.NewLine
                + "PRAGMA foreign_keys = 1;";
        }
    }
}
