/*
 * Upgrades the SQLite schema in seven steps named by GetUpdates: a VACUUM, a rebuild of
 * stock_mvtdetails_extra_items that adds qty and up, a new snack_sales_hold table, three new Sales
 * preference rows, and indexes on the snack item category tables. Each step is a method that
 * returns one SQL string. The strings in GetUpdates match those method names exactly, so renaming
 * a method means changing its entry too.
 */
namespace LorroNia.Migration
{
    public class v_57: MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new string[]{"vacuum", "stock_mvtdetails_extra_items_update1", "snack_sales_hold_create1", "pos_system_preferences_update1", "pos_system_preferences_update2", "add_indexes_categories_tables", "pos_system_preferences_update3"};
        }
        public string vacuum()
        {
            return "VACUUM; ";
        }
        /// <summary>
        /// Rebuilds the table by copying its rows to a temporary table, dropping it, recreating it
        /// with qty and up, and then copying back the six original columns. Copied rows keep their
        /// ids and get NULL in qty and up, since neither column has a default. Foreign-key
        /// enforcement is switched off around the drop and restored at the end.
        /// </summary>
        public string stock_mvtdetails_extra_items_update1()
        {
            return "PRAGMA foreign_keys = 0; CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM stock_mvtdetails_extra_items; DROP TABLE stock_mvtdetails_extra_items; CREATE TABLE stock_mvtdetails_extra_items (id INTEGER PRIMARY KEY NOT NULL UNIQUE,header_id INTEGER NOT NULL,lineNbr INTEGER NOT NULL,type INTEGER NOT NULL,description VARCHAR,item_id INTEGER,qty DOUBLE,up DOUBLE); INSERT INTO stock_mvtdetails_extra_items (id,header_id,lineNbr,type,description,item_id) SELECT id,header_id,lineNbr,type,description,item_id FROM sqlitestudio_temp_table; DROP TABLE sqlitestudio_temp_table; PRAGMA foreign_keys = 1; ";
        }
        /// <summary>
        /// jsonSerializedSalesLines holds a held sale's lines as one text value. Apart from the
        /// generated id, description is the only required column.
        /// </summary>
        public string snack_sales_hold_create1()
        {
            return "CREATE TABLE snack_sales_hold (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,description VARCHAR NOT NULL,jsonSerializedSalesLines TEXT,notes VARCHAR); ";
        }
        /// <summary>
        /// Adds a FreeText preference to the ' (6) Sales ' category without a preferenceValue, so
        /// the row takes that column's default. Its listOrder of 2150 puts it ahead of the rows
        /// added below at 2175 and 2180.
        /// </summary>
        public string pos_system_preferences_update1()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (6) Sales ', 'FreeText', 'Requires specific user permissions. Specify the SKU for the Online Sales Item.', 1, 1, 'SnackRestaurantOnlineSalesItemSku', 2150);";
        }
        public string pos_system_preferences_update2()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (6) Sales ', 'FreeText', 'Requires specific user permissions. Specify the SKU for the Miscellaneous Sales Item.', 1, 1, 'SnackRestaurantMiscellaneousItemSku', 2175);";
        }
        /// <summary>
        /// Creates thirteen indexes across six snack_item_categories tables. These statements have
        /// no IF NOT EXISTS, so this step fails if any of these index names already exists.
        /// </summary>
        public string add_indexes_categories_tables()
        {
            return "CREATE INDEX snack_item_categories_id_idx ON snack_item_categories (id); CREATE INDEX snack_item_categories_onScreenOrder_idx ON snack_item_categories (onScreenOrder); CREATE INDEX snack_item_categories_addons_id_idx ON snack_item_categories_addons (id); CREATE INDEX snack_item_categories_addons_item_idx ON snack_item_categories_addons (item_id); CREATE INDEX snack_item_categories_items_id_idx ON snack_item_categories_items (id); CREATE INDEX snack_item_categories_items_item_id_idx ON snack_item_categories_items (item_id); CREATE INDEX snack_item_categories_items_printer_setup_id_idx ON snack_item_categories_items (printer_setup_id); CREATE INDEX snack_item_categories_items_default_ingredients_id_idx ON snack_item_categories_items_default_ingredients (id); CREATE INDEX snack_item_categories_items_default_ingredients_description_idx ON snack_item_categories_items_default_ingredients (description); CREATE INDEX snack_item_categories_items_major_selections_id_idx ON snack_item_categories_items_major_selections (id); CREATE INDEX snack_item_categories_items_major_selections_description_idx ON snack_item_categories_items_major_selections (description); CREATE INDEX snack_item_categories_items_quick_notes_id_idx ON snack_item_categories_items_quick_notes (id); CREATE INDEX snack_item_categories_items_quick_notes_description_idx ON snack_item_categories_items_quick_notes (description); ";
        }
        public string pos_system_preferences_update3()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (6) Sales ', 'FreeText', 'Requires specific user permissions. Specify the SKU for the Taxable Price Change Item Used in Edit Price.', 1, 1, 'SnackRestaurantTaxablePriceChangeItemSku', 2180);";
        }
    }
}
