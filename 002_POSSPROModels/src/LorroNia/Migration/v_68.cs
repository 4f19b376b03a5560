/*
 * Compacts the database, adds four Installation preferences for a weighing scale and rebuilds the
 * items table. The preference steps are single INSERTs into pos_system_preferences at listOrder
 * 1203 to 1206, continuing from the 1202 set in v_67. The items step copies the table aside,
 * recreates it with uomType and uomIsu defined but left out of the copy-back, and restores the
 * rows. The items rebuild and the preference inserts touch different tables, so their interleaving
 * in GetUpdates carries no data dependency.
 */
#region using directives


#endregion

namespace LorroNia.Migration
{
    public class v_68 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            // Nothing here checks for existing rows. If the table itself does not reject
            // duplicates, running this list a second time adds each preference again.
            return new string[] {
                "vacuum",
                "pos_system_preferences_update1",
                "items_update1",
                "pos_system_preferences_update2",
                "pos_system_preferences_update3",
                "pos_system_preferences_update4"
            };
        }

        public string vacuum()
        {
            return "VACUUM; ";
        }

        /// <summary>
        /// Neither Combobox row sets preferenceValue, so it takes whatever default
        /// pos_system_preferences declares. functionName holds a name, here LoadScalesOptions,
        /// which this code only stores.
        /// </summary>
        public string pos_system_preferences_update1()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder, functionName) VALUES(' (1) Installation ', 'Combobox', 'Select Scale Model if Scales are Used to Weight Items.', 1, 1, 'ScaleModel', 1203, 'LoadScalesOptions');";
        }

        public string items_update1()
        {
            // The statements are joined with nothing but semicolons, which SQLite accepts. As in
            // the other rebuilds, foreign keys are off so that dropping items runs no implicit
            // delete against rows that reference it. uomType and uomIsu are not in the copy-back
            // list, so both are NULL on every copied row. Copied rows must already satisfy the NOT
            // NULL columns, such as sub_group_id, size_id, unit, packing and factory_price, or the
            // INSERT fails. vatIncludedSellPrie must match the old table's column name exactly for
            // the SELECT to find it.
            return "PRAGMA foreign_keys = 0;CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM items;DROP TABLE items;CREATE TABLE items (id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, company_id INTEGER NOT NULL REFERENCES companies (id) ON UPDATE CASCADE, sub_group_id INTEGER NOT NULL REFERENCES sub_groups (id) ON UPDATE CASCADE, group_id INTEGER NOT NULL REFERENCES groups (id) ON UPDATE CASCADE, brand_id INTEGER REFERENCES brands (id) ON UPDATE CASCADE, currency_id INTEGER NOT NULL, statistic1_level_id INTEGER, statistic2_level_id INTEGER, size_id INTEGER NOT NULL, code VARCHAR (30) NOT NULL, isActive CHAR (1) NOT NULL DEFAULT (1), name VARCHAR (100) NOT NULL, name2 VARCHAR (100), itemPattern VARCHAR (255), machine CHAR (1) DEFAULT (1), warranty INTEGER, unit VARCHAR (10)  NOT NULL, packing INTEGER NOT NULL, stockMinimum INTEGER, stockMaximum INTEGER, factory_price DOUBLE NOT NULL, sellingPriceSc DOUBLE DEFAULT NULL, minSellingPriceSc DOUBLE, vat CHAR (1) DEFAULT (1), vatRate DOUBLE DEFAULT NULL, service CHAR (1) DEFAULT (0), codeAsPerSupplier VARCHAR (25), weight DOUBLE DEFAULT NULL, volume DOUBLE DEFAULT NULL, lastPurchaseCondition DOUBLE, lastPurchasePrice DOUBLE, avCostPriceFc DOUBLE, avCostPriceSc DOUBLE, avCostPriceLc DOUBLE, previousAvPriceFc DOUBLE, previousAvPriceSc DOUBLE, previousAvPriceLc DOUBLE, searchKey VARCHAR (25)  DEFAULT NULL, notes VARCHAR (255), attachedDocument VARCHAR (255), attachedDocumentName VARCHAR (255), country_id INTEGER, ecommerceVisibility CHAR (1) DEFAULT (0), minAvailabilityForEcommerce INTEGER, barCode VARCHAR (17) DEFAULT NULL, color_id INTEGER, otherNotes VARCHAR (255), statistic3_level_id INTEGER, statistic4_level_id INTEGER, statistic5_level_id INTEGER, vatIncludedSellPrie CHAR (1) DEFAULT (0), itemPhoto VARCHAR (255), uomType VARCHAR (8), uomIsu VARCHAR (8));INSERT INTO items (id, company_id, sub_group_id, group_id, brand_id, currency_id, statistic1_level_id, statistic2_level_id, size_id, code, isActive, name, name2, itemPattern, machine, warranty, unit, packing, stockMinimum, stockMaximum, factory_price, sellingPriceSc, minSellingPriceSc, vat, vatRate, service, codeAsPerSupplier, weight, volume, lastPurchaseCondition, lastPurchasePrice, avCostPriceFc, avCostPriceSc, avCostPriceLc, previousAvPriceFc, previousAvPriceSc, previousAvPriceLc, searchKey, notes, attachedDocument, attachedDocumentName, country_id, ecommerceVisibility, minAvailabilityForEcommerce, barCode, color_id, otherNotes, statistic3_level_id, statistic4_level_id, statistic5_level_id, vatIncludedSellPrie, itemPhoto)SELECT id, company_id, sub_group_id, group_id, brand_id, currency_id, statistic1_level_id, statistic2_level_id, size_id, code, isActive, name, name2, itemPattern, machine, warranty, unit, packing, stockMinimum, stockMaximum, factory_price, sellingPriceSc, minSellingPriceSc, vat, vatRate, service, codeAsPerSupplier, weight, volume, lastPurchaseCondition, lastPurchasePrice, avCostPriceFc, avCostPriceSc, avCostPriceLc, previousAvPriceFc, previousAvPriceSc, previousAvPriceLc, searchKey, notes, attachedDocument, attachedDocumentName, country_id, ecommerceVisibility, minAvailabilityForEcommerce, barCode, color_id, otherNotes, statistic3_level_id, statistic4_level_id, statistic5_level_id, vatIncludedSellPrie, itemPhoto FROM sqlitestudio_temp_table;DROP TABLE sqlitestudio_temp_table;CREATE INDEX items_id_idx ON items (id);CREATE INDEX items_company_id_idx ON items (company_id);CREATE INDEX items_barCode_idx ON items (barCode);CREATE INDEX items_code_idx ON items (code);CREATE INDEX items_isActive_idx ON items (isActive);CREATE INDEX items_name_idx ON items (name);PRAGMA foreign_keys = 1;";
        }

        public string pos_system_preferences_update2()
        {
            // Same shape as the ScaleModel row, at listOrder 1204, with LoadScalesSerialPorts as
            // functionName.
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder, functionName) VALUES(' (1) Installation ', 'Combobox', 'Select Scale Serial Port', 1, 1, 'ScaleSerialPort', 1204, 'LoadScalesSerialPorts');";
        }

        public string pos_system_preferences_update3()
        {
            // Stored as 'yes', while ShowScaleReadingInItemUnit in the next step is stored as
            // 'no'. The stored defaults therefore enable only the scale-unit reading, even though
            // the notes text allows both at once.
            return  "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (1) Installation ', 'YesNo', 'yes', 'Select YES to Show the Scale Reading in the Scale Unit. Scale Unit and Item Unit can be Visible at the Same Time.', 1, 1, 'ShowScaleReadingInScaleUnit', 1205);";
        }

        public string pos_system_preferences_update4()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (1) Installation ', 'YesNo', 'no', 'Select YES to Show the Scale Reading in the Item Unit. Scale Unit and Item Unit can be Visible at the Same Time.', 1, 1, 'ShowScaleReadingInItemUnit', 1206);";
        }
    }
}
