/*
 * Extends the point-of-sale schema for held snack sales and for change tracking. GetUpdates runs
 * ten steps. snack_sales_hold is rebuilt twice: first it gains order, time, status and total
 * columns, then it gains modified. snack_sales_hold_details and snack_sales_hold_extra_items are
 * created with the columns of stock_mvtdetails and stock_mvtdetails_extra_items. stock_mvtheaders
 * and stock_mvtdetails are rebuilt to add modified and hasChanges, and their indexes are created
 * again. A starting order number preference is then inserted. Several steps read tables or columns
 * made by earlier ones, so the listed order matters.
 */
namespace LorroNia.Migration
{
    public class v_62: MigrationWorker
    {
        /// <summary>
        /// Order dependencies: snack_sales_hold_details_update_1 rebuilds the table created by
        /// snack_sales_hold_details_create. snack_sales_hold_details_update_2 copies columns that
        /// snack_sales_hold_update1 adds. snack_sales_hold_details_update_3 indexes the hasChanges
        /// column added by update_1. Moving any of these ahead of its source makes its SQL fail on
        /// a missing table or column.
        /// </summary>
        protected override string[] GetUpdates()
        {
            return new string[]{"vacuum", "snack_sales_hold_update1", "snack_sales_hold_details_create", "snack_sales_hold_extra_items_create", "snack_sales_hold_details_update_1", "snack_sales_hold_details_update_2", "stock_mvtheaders_update", "stock_mvtdetails_update", "snack_sales_hold_details_update_3", "pos_system_preferences_update1" };
        }
        /// <summary>
        /// VACUUM rewrites the whole database file, and SQLite rejects VACUUM inside an open
        /// transaction.
        /// </summary>
        public string vacuum()
        {
            return "VACUUM; ";
        }
        /// <summary>
        /// Rebuilds snack_sales_hold to add orderNumber, time, status, total and taxTotal. The copy
        /// back reads salesType, so the old table must already have that column, as v_61 adds it.
        /// Existing holds keep their ids and get NULL in the five new columns. Foreign-key
        /// enforcement is off while the table is dropped and recreated, and is turned back on at
        /// the end.
        /// </summary>
        public string snack_sales_hold_update1()
        {
            return @"PRAGMA foreign_keys = 0; CREATE TABLE sqlitestudio_temp_table_hold AS SELECT* FROM snack_sales_hold; DROP TABLE snack_sales_hold; CREATE TABLE snack_sales_hold(id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, description VARCHAR NOT NULL, jsonSerializedSalesLines TEXT, notes VARCHAR, salesType VARCHAR(255), orderNumber INTEGER, time VARCHAR(8), status VARCHAR(255), total DOUBLE, taxTotal DOUBLE); INSERT INTO snack_sales_hold(id, description, jsonSerializedSalesLines, notes, salesType) SELECT id, description, jsonSerializedSalesLines, notes, salesType FROM sqlitestudio_temp_table_hold; DROP TABLE sqlitestudio_temp_table_hold; PRAGMA foreign_keys = 1; ";
        }
        /// <summary>
        /// Declares the same columns as stock_mvtdetails as rebuilt below, except hasChanges and
        /// the REFERENCES clauses. A held line can therefore carry the same values as a stock
        /// movement line without being tied to stock_mvtheaders or items. hasChanges is added right
        /// after this by snack_sales_hold_details_update_1.
        /// </summary>
        public string snack_sales_hold_details_create()
        {
            return "CREATE TABLE snack_sales_hold_details " +
                "(id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,header_id INTEGER NOT NULL, " +
                "company_id INTEGER NOT NULL,item_id INTEGER NOT NULL " +
                ",costcenter_id INTEGER DEFAULT NULL,warehouse_id INTEGER NOT NULL," +
                "zone_id INTEGER NOT NULL,batchInput VARCHAR (50) DEFAULT NULL," +
                "batch VARCHAR (50) DEFAULT NULL,qty DOUBLE NOT NULL,unitPriceFC DOUBLE NOT NULL," +
                "unitPriceLC DOUBLE NOT NULL,unitPriceSC DOUBLE NOT NULL,costPriceFC DOUBLE NOT NULL," +
                "costPriceLC DOUBLE NOT NULL,costPriceSC DOUBLE NOT NULL,inOut INTEGER NOT NULL," +
                "transferToWarehouse_id INTEGER DEFAULT NULL,transferToZone_id INTEGER DEFAULT NULL," +
                "recPercentage DOUBLE DEFAULT NULL,discRate DOUBLE DEFAULT NULL,disc1 DOUBLE DEFAULT NULL," +
                "disc2 DOUBLE DEFAULT NULL,disc3 DOUBLE DEFAULT NULL,disc4 DOUBLE DEFAULT NULL," +
                "disc5 DOUBLE DEFAULT NULL,disc6 DOUBLE DEFAULT NULL,disc7 DOUBLE DEFAULT NULL," +
                "disc8 DOUBLE DEFAULT NULL,disc9 DOUBLE DEFAULT NULL,disc10 DOUBLE DEFAULT NULL," +
                "calculatedDisc DOUBLE DEFAULT NULL,origCalcDisc DOUBLE DEFAULT NULL," +
                "mainLineNbr INTEGER DEFAULT NULL,rewardPoints DOUBLE DEFAULT NULL,vatRate DOUBLE DEFAULT NULL," +
                "updatedAvgItemPriceLC DOUBLE DEFAULT '0',updatedAvgItemPriceSC DOUBLE DEFAULT '0'," +
                "updatedAvgItemPriceFC DOUBLE DEFAULT '0',relatedTo INTEGER DEFAULT NULL," +
                "loyaltyCardNumber VARCHAR (30) DEFAULT NULL,itemCode VARCHAR (255) ,giftCardNumber VARCHAR (30) ); ";
        }
        /// <summary>
        /// Has the same columns and constraints as stock_mvtdetails_extra_items after v_57,
        /// including qty and up. Its id has no AUTOINCREMENT, so SQLite may give a new row the id
        /// of a deleted highest row.
        /// </summary>
        public string snack_sales_hold_extra_items_create()
        {
            return "CREATE TABLE snack_sales_hold_extra_items (id INTEGER PRIMARY KEY NOT NULL UNIQUE,header_id INTEGER NOT NULL,lineNbr INTEGER NOT NULL,type INTEGER NOT NULL,description VARCHAR,item_id INTEGER,qty DOUBLE,up DOUBLE); ";
        }
        /// <summary>
        /// Rebuilds the details table created two steps earlier, only to append hasChanges. In this
        /// sequence nothing inserts into the table between its creation and this rebuild, so the
        /// copy finds no rows. The INSERT still lists every older column, so any existing rows
        /// would keep their values and get NULL in hasChanges.
        /// </summary>
        public string snack_sales_hold_details_update_1()
        {
            return "PRAGMA foreign_keys = 0; CREATE TABLE sqlitestudio_temp_hold_details_table AS SELECT* FROM snack_sales_hold_details; DROP TABLE snack_sales_hold_details; CREATE TABLE snack_sales_hold_details(id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, header_id INTEGER NOT NULL, company_id INTEGER NOT NULL, item_id INTEGER NOT NULL, costcenter_id INTEGER DEFAULT NULL, warehouse_id INTEGER NOT NULL, zone_id INTEGER NOT NULL, batchInput VARCHAR(50) DEFAULT NULL, batch VARCHAR(50) DEFAULT NULL, qty DOUBLE NOT NULL, unitPriceFC DOUBLE NOT NULL, unitPriceLC DOUBLE NOT NULL, unitPriceSC DOUBLE NOT NULL, costPriceFC DOUBLE NOT NULL, costPriceLC DOUBLE NOT NULL, costPriceSC DOUBLE NOT NULL, inOut INTEGER NOT NULL, transferToWarehouse_id INTEGER DEFAULT NULL, transferToZone_id INTEGER DEFAULT NULL, recPercentage DOUBLE DEFAULT NULL, discRate DOUBLE DEFAULT NULL, disc1 DOUBLE DEFAULT NULL, disc2 DOUBLE DEFAULT NULL, disc3 DOUBLE DEFAULT NULL, disc4 DOUBLE DEFAULT NULL, disc5 DOUBLE DEFAULT NULL, disc6 DOUBLE DEFAULT NULL, disc7 DOUBLE DEFAULT NULL, disc8 DOUBLE DEFAULT NULL, disc9 DOUBLE DEFAULT NULL, disc10 DOUBLE DEFAULT NULL, calculatedDisc DOUBLE DEFAULT NULL, origCalcDisc DOUBLE DEFAULT NULL, mainLineNbr INTEGER DEFAULT NULL, rewardPoints DOUBLE DEFAULT NULL, vatRate DOUBLE DEFAULT NULL, updatedAvgItemPriceLC DOUBLE DEFAULT '0', updatedAvgItemPriceSC DOUBLE DEFAULT '0', updatedAvgItemPriceFC DOUBLE DEFAULT '0', relatedTo INTEGER DEFAULT NULL, loyaltyCardNumber VARCHAR(30) DEFAULT NULL, itemCode VARCHAR(255), giftCardNumber VARCHAR(30), hasChanges VARCHAR(1)); INSERT INTO snack_sales_hold_details(id, header_id, company_id, item_id, costcenter_id, warehouse_id, zone_id, batchInput, batch, qty, unitPriceFC, unitPriceLC, unitPriceSC, costPriceFC, costPriceLC, costPriceSC, inOut, transferToWarehouse_id, transferToZone_id, recPercentage, discRate, disc1, disc2, disc3, disc4, disc5, disc6, disc7, disc8, disc9, disc10, calculatedDisc, origCalcDisc, mainLineNbr, rewardPoints, vatRate, updatedAvgItemPriceLC, updatedAvgItemPriceSC, updatedAvgItemPriceFC, relatedTo, loyaltyCardNumber, itemCode, giftCardNumber) SELECT id, header_id, company_id, item_id, costcenter_id, warehouse_id, zone_id, batchInput, batch, qty, unitPriceFC, unitPriceLC, unitPriceSC, costPriceFC, costPriceLC, costPriceSC, inOut, transferToWarehouse_id, transferToZone_id, recPercentage, discRate, disc1, disc2, disc3, disc4, disc5, disc6, disc7, disc8, disc9, disc10, calculatedDisc, origCalcDisc, mainLineNbr, rewardPoints, vatRate, updatedAvgItemPriceLC, updatedAvgItemPriceSC, updatedAvgItemPriceFC, relatedTo, loyaltyCardNumber, itemCode, giftCardNumber FROM sqlitestudio_temp_hold_details_table; DROP TABLE sqlitestudio_temp_hold_details_table; PRAGMA foreign_keys = 1; ";
        }
        /// <summary>
        /// Rebuilds snack_sales_hold a second time to add modified as TEXT(1). The copy reads
        /// orderNumber, time, status, total and taxTotal, so it needs snack_sales_hold_update1 to
        /// have run. Its temporary table name differs from that step's, and each step drops its own
        /// temporary table before it finishes.
        /// </summary>
        public string snack_sales_hold_details_update_2()
        {
            return @"PRAGMA foreign_keys = 0; CREATE TABLE sqlitestudio_temp_table AS SELECT* FROM snack_sales_hold; DROP TABLE snack_sales_hold; CREATE TABLE snack_sales_hold(id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, description VARCHAR NOT NULL, jsonSerializedSalesLines TEXT, notes VARCHAR, salesType VARCHAR(255), orderNumber INTEGER, time VARCHAR(8), status VARCHAR(255), total DOUBLE, taxTotal DOUBLE, modified TEXT(1)); INSERT INTO snack_sales_hold(id, description, jsonSerializedSalesLines, notes, salesType, orderNumber, time, status, total, taxTotal) SELECT id, description, jsonSerializedSalesLines, notes, salesType, orderNumber, time, status, total, taxTotal FROM sqlitestudio_temp_table; DROP TABLE sqlitestudio_temp_table; PRAGMA foreign_keys = 1; ";
        }
        /// <summary>
        /// Rebuilds stock_mvtheaders to append modified, and declares every other column again,
        /// including the ON UPDATE CASCADE references to currencies, clients and salesmen. The
        /// INSERT copies every column except modified, so the old table must already have each one.
        /// Copied rows keep their ids, which stock_mvtdetails.header_id points at. Enforcement is
        /// turned off first because, with it on, DROP TABLE deletes rows first, and an ON DELETE
        /// CASCADE from a referencing table such as stock_mvtdetails would remove detail lines.
        /// DROP TABLE also discards the old table's indexes, so ten indexes are created after the
        /// copy.
        /// </summary>
        public string stock_mvtheaders_update()
        {
            return @"PRAGMA foreign_keys = 0; CREATE TABLE sqlitestudio_temp_table_stock_mvtheaders AS SELECT*FROM stock_mvtheaders; DROP TABLE stock_mvtheaders; CREATE TABLE stock_mvtheaders(id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, tmpId CHAR(32) DEFAULT NULL, stock_mvtheader_id INTEGER DEFAULT NULL, company_id INTEGER NOT NULL, currency_id INTEGER DEFAULT NULL REFERENCES currencies(id) ON UPDATE CASCADE, client_id INTEGER DEFAULT NULL REFERENCES clients(id) ON UPDATE CASCADE, user_id INTEGER NOT NULL, created VARCHAR(20) NOT NULL DEFAULT CURRENT_TIMESTAMP, toSync CHAR(1) DEFAULT '0', type VARCHAR(2) NOT NULL, machine VARCHAR(30) DEFAULT NULL, serialNumber VARCHAR(25) DEFAULT NULL, mvtNumber INTEGER NOT NULL, relatedMvtNumber INTEGER DEFAULT NULL, movementDate VARCHAR(10) NOT NULL, localCurrencyOperator CHAR(1) DEFAULT NULL, localCurrencyRate DOUBLE DEFAULT NULL, secondaryCurrencyOperator CHAR(1) DEFAULT NULL, secondaryCurrencyRate DOUBLE DEFAULT NULL, eoiDiscount DOUBLE DEFAULT '0', stockMvtTransferId INTEGER DEFAULT NULL, delProduction_id INTEGER DEFAULT NULL, initialAmount DOUBLE DEFAULT NULL, expenses DOUBLE DEFAULT NULL, vat DOUBLE DEFAULT NULL, vatLc DOUBLE DEFAULT NULL, expensesAcc_id INTEGER DEFAULT NULL, purchaseAcc_id INTEGER DEFAULT NULL, supplier_id INTEGER DEFAULT NULL, othercreditor_id INTEGER DEFAULT NULL, expToCreditSupp CHAR(3) DEFAULT NULL, vatSuppNb VARCHAR(40) DEFAULT NULL, discAmount DOUBLE DEFAULT '0', jvId INTEGER DEFAULT NULL, costcenter_id INTEGER DEFAULT NULL, modeOfPay CHAR(6) DEFAULT NULL, export CHAR(3) DEFAULT NULL, posWarehouse_id INTEGER DEFAULT NULL, cashClient_id INTEGER DEFAULT NULL, sub_client_id INTEGER DEFAULT NULL, salesman_id INTEGER DEFAULT NULL REFERENCES salesmen(id) ON UPDATE CASCADE, technician_id INTEGER DEFAULT NULL, salesAcc_id INTEGER DEFAULT NULL, notes TEXT, clientLimit DOUBLE DEFAULT NULL, clientOverLimit DOUBLE DEFAULT NULL, clientBalanceRisk DOUBLE DEFAULT NULL, taxable CHAR(3) DEFAULT 'Yes', obsProcessed CHAR(1) DEFAULT '0', posCashSales CHAR(1) DEFAULT '0', supplierInvoiceNumber VARCHAR(255) DEFAULT NULL, purchaseRequestNumber VARCHAR(255) DEFAULT NULL, allowLinkInReceivingFromProduction VARCHAR(1) DEFAULT NULL, attachedDocument VARCHAR(255) DEFAULT NULL, attachedDocumentName VARCHAR(255) DEFAULT NULL, shift_id INTEGER, voided BOOLEAN, voided_by_salesman_id INTEGER, voided_on_date STRING, voided_shift_id INTEGER, register_number INTEGER, giftCardInfo TEXT, orderNumber INTEGER, modified TEXT(1)); INSERT INTO stock_mvtheaders(id, tmpId, stock_mvtheader_id, company_id, currency_id, client_id, user_id, created, toSync, type, machine, serialNumber, mvtNumber, relatedMvtNumber, movementDate, localCurrencyOperator, localCurrencyRate, secondaryCurrencyOperator, secondaryCurrencyRate, eoiDiscount, stockMvtTransferId, delProduction_id, initialAmount, expenses, vat, vatLc, expensesAcc_id, purchaseAcc_id, supplier_id, othercreditor_id, expToCreditSupp, vatSuppNb, discAmount, jvId, costcenter_id, modeOfPay, export, posWarehouse_id, cashClient_id, sub_client_id, salesman_id, technician_id, salesAcc_id, notes, clientLimit, clientOverLimit, clientBalanceRisk, taxable, obsProcessed, posCashSales, supplierInvoiceNumber, purchaseRequestNumber, allowLinkInReceivingFromProduction, attachedDocument, attachedDocumentName, shift_id, voided, voided_by_salesman_id, voided_on_date, voided_shift_id, register_number, giftCardInfo, orderNumber) SELECT id, tmpId, stock_mvtheader_id, company_id, currency_id, client_id, user_id, created, toSync, type, machine, serialNumber, mvtNumber, relatedMvtNumber, movementDate, localCurrencyOperator, localCurrencyRate, secondaryCurrencyOperator, secondaryCurrencyRate, eoiDiscount, stockMvtTransferId, delProduction_id, initialAmount, expenses, vat, vatLc, expensesAcc_id, purchaseAcc_id, supplier_id, othercreditor_id, expToCreditSupp, vatSuppNb, discAmount, jvId, costcenter_id, modeOfPay, export, posWarehouse_id, cashClient_id, sub_client_id, salesman_id, technician_id, salesAcc_id, notes, clientLimit, clientOverLimit, clientBalanceRisk, taxable, obsProcessed, posCashSales, supplierInvoiceNumber, purchaseRequestNumber, allowLinkInReceivingFromProduction, attachedDocument, attachedDocumentName, shift_id, voided, voided_by_salesman_id, voided_on_date, voided_shift_id, register_number, giftCardInfo, orderNumber FROM sqlitestudio_temp_table_stock_mvtheaders; DROP TABLE sqlitestudio_temp_table_stock_mvtheaders; CREATE INDEX stock_mvtheaders_id_idx ON stock_mvtheaders(id); CREATE INDEX stock_mvtheaders_company_id_idx ON stock_mvtheaders(company_id); CREATE INDEX stock_mvtheaders_client_id_idx ON stock_mvtheaders(client_id); CREATE INDEX stock_mvtheaders_eoiDiscount_idx ON stock_mvtheaders(eoiDiscount); CREATE INDEX stock_mvtheaders_vat_idx ON stock_mvtheaders(vat); CREATE INDEX stock_mvtheaders_vatLc_idx ON stock_mvtheaders(vatLc); CREATE INDEX stock_mvtheaders_posWarehouse_id_idx ON stock_mvtheaders(posWarehouse_id); CREATE INDEX stock_mvtheaders_cashClient_id_idx ON stock_mvtheaders(cashClient_id); CREATE INDEX stock_mvtheaders_shift_id_idx ON stock_mvtheaders(shift_id); CREATE INDEX stock_mvtheaders_register_number_idx ON stock_mvtheaders(register_number); PRAGMA foreign_keys = 1; ";
        }
        /// <summary>
        /// Rebuilds stock_mvtdetails in the same way to append hasChanges. Copied rows keep their
        /// ids and get NULL in hasChanges. Once enforcement is back on, header_id's ON DELETE
        /// CASCADE deletes a header's detail lines along with the header, and new rows must name an
        /// existing items row. Indexes on the old table are lost with the drop, so the eight
        /// indexes are created after the copy.
        /// </summary>
        public string stock_mvtdetails_update()
        {
            return @"PRAGMA foreign_keys = 0; CREATE TABLE sqlitestudio_temp_table_stock_mvtdetails AS SELECT* FROM stock_mvtdetails; DROP TABLE stock_mvtdetails; CREATE TABLE stock_mvtdetails(id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, header_id INTEGER NOT NULL REFERENCES stock_mvtheaders(id) ON DELETE CASCADE ON UPDATE CASCADE, company_id INTEGER NOT NULL, item_id INTEGER NOT NULL REFERENCES items(id), costcenter_id INTEGER DEFAULT NULL, warehouse_id INTEGER NOT NULL, zone_id INTEGER NOT NULL, batchInput VARCHAR(50) DEFAULT NULL, batch VARCHAR(50) DEFAULT NULL, qty DOUBLE NOT NULL, unitPriceFC DOUBLE NOT NULL, unitPriceLC DOUBLE NOT NULL, unitPriceSC DOUBLE NOT NULL, costPriceFC DOUBLE NOT NULL, costPriceLC DOUBLE NOT NULL, costPriceSC DOUBLE NOT NULL, inOut INTEGER NOT NULL, transferToWarehouse_id INTEGER DEFAULT NULL, transferToZone_id INTEGER DEFAULT NULL, recPercentage DOUBLE DEFAULT NULL, discRate DOUBLE DEFAULT NULL, disc1 DOUBLE DEFAULT NULL, disc2 DOUBLE DEFAULT NULL, disc3 DOUBLE DEFAULT NULL, disc4 DOUBLE DEFAULT NULL, disc5 DOUBLE DEFAULT NULL, disc6 DOUBLE DEFAULT NULL, disc7 DOUBLE DEFAULT NULL, disc8 DOUBLE DEFAULT NULL, disc9 DOUBLE DEFAULT NULL, disc10 DOUBLE DEFAULT NULL, calculatedDisc DOUBLE DEFAULT NULL, origCalcDisc DOUBLE DEFAULT NULL, mainLineNbr INTEGER DEFAULT NULL, rewardPoints DOUBLE DEFAULT NULL, vatRate DOUBLE DEFAULT NULL, updatedAvgItemPriceLC DOUBLE DEFAULT '0', updatedAvgItemPriceSC DOUBLE DEFAULT '0', updatedAvgItemPriceFC DOUBLE DEFAULT '0', relatedTo INTEGER DEFAULT NULL, loyaltyCardNumber VARCHAR(30) DEFAULT NULL, itemCode VARCHAR(255), giftCardNumber VARCHAR(30), hasChanges VARCHAR(1)); INSERT INTO stock_mvtdetails(id, header_id, company_id, item_id, costcenter_id, warehouse_id, zone_id, batchInput, batch, qty, unitPriceFC, unitPriceLC, unitPriceSC, costPriceFC, costPriceLC, costPriceSC, inOut, transferToWarehouse_id, transferToZone_id, recPercentage, discRate, disc1, disc2, disc3, disc4, disc5, disc6, disc7, disc8, disc9, disc10, calculatedDisc, origCalcDisc, mainLineNbr, rewardPoints, vatRate, updatedAvgItemPriceLC, updatedAvgItemPriceSC, updatedAvgItemPriceFC, relatedTo, loyaltyCardNumber, itemCode, giftCardNumber) SELECT id, header_id, company_id, item_id, costcenter_id, warehouse_id, zone_id, batchInput, batch, qty, unitPriceFC, unitPriceLC, unitPriceSC, costPriceFC, costPriceLC, costPriceSC, inOut, transferToWarehouse_id, transferToZone_id, recPercentage, discRate, disc1, disc2, disc3, disc4, disc5, disc6, disc7, disc8, disc9, disc10, calculatedDisc, origCalcDisc, mainLineNbr, rewardPoints, vatRate, updatedAvgItemPriceLC, updatedAvgItemPriceSC, updatedAvgItemPriceFC, relatedTo, loyaltyCardNumber, itemCode, giftCardNumber FROM sqlitestudio_temp_table_stock_mvtdetails; DROP TABLE sqlitestudio_temp_table_stock_mvtdetails; CREATE INDEX stock_mvtdetails_id_idx ON stock_mvtdetails(id); CREATE INDEX stock_mvtdetails_header_id_idx ON stock_mvtdetails(header_id); CREATE INDEX stock_mvtdetails_company_id_idx ON stock_mvtdetails(company_id); CREATE INDEX stock_mvtdetails_item_id_idx ON stock_mvtdetails(item_id); CREATE INDEX stock_mvtdetails_warehouse_id_idx ON stock_mvtdetails(warehouse_id); CREATE INDEX stock_mvtdetails_giftCardNumber_idx ON stock_mvtdetails(giftCardNumber); CREATE INDEX stock_mvtdetails_itemCode_idx ON stock_mvtdetails(itemCode); CREATE INDEX stock_mvtdetails_loyaltyCardNumber_idx ON stock_mvtdetails(loyaltyCardNumber); PRAGMA foreign_keys = 1; ";
        }
        /// <summary>
        /// Lets lookups by header_id and filters on hasChanges use an index. Both columns exist
        /// only after snack_sales_hold_details_create and snack_sales_hold_details_update_1 have
        /// run.
        /// </summary>
        public string snack_sales_hold_details_update_3()
        {
            return "CREATE INDEX snack_sales_hold_details_header_id ON snack_sales_hold_details (header_id); CREATE INDEX snack_sales_hold_details_hasChanges ON snack_sales_hold_details (hasChanges); ";
        }
        /// <summary>
        /// Seeds SnackSalesStartingOrderNumber with '1', stored as text, in the ' (6) Sales '
        /// category. Its listOrder of 1450 places it before the SKU rows at 2150 to 2180 that v_57
        /// and v_60 add.
        /// </summary>
        public string pos_system_preferences_update1()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (6) Sales ', 'Numeric', '1', 'Fill in the Snack Sales Starting Order Number (First order number that the system assigns after a day is closed). ', 1, 1, 'SnackSalesStartingOrderNumber', 1450);";
        }
    }
}
