/*
 * Rebuilds stock_mvtheaders and stock_mvtheaders_hold so both define an orderNumber column, then
 * indexes the parent-id columns of the five snack tables from v_54. Both rebuilds follow the same
 * sequence: turn off foreign-key enforcement, copy the table into a temporary table, drop it,
 * recreate it from the full definition, copy the rows back by explicit column list, drop the copy,
 * recreate the indexes and turn enforcement back on. GetUpdates lists the compaction first, then
 * the two rebuilds, then the five index steps.
 */
namespace LorroNia.Migration
{
    public class v_55 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            // The five index steps touch only tables created in v_54, none of the tables rebuilt
            // here, so they rely only on those tables already existing.
            return new[] {
                "vacuum",
                "stock_mvtheaders_update1",
                "stock_mvtheaders_hold_update1",
                "snack_item_categories_items_major_selections_update1",
                "snack_item_categories_items_default_ingredients_update1",
                "snack_item_categories_items_quick_notes_update1",
                "snack_item_categories_items_update1",
                "snack_item_categories_addons_update1"

            };
        }

        public string vacuum() {
            return @"VACUUM; ";
        }

        /// <summary>
        /// Recreates stock_mvtheaders with orderNumber as the last column. The copy-back names
        /// every other column and leaves orderNumber out, so existing headers keep their ids and
        /// values and get orderNumber NULL. The old table must have each named column or the INSERT
        /// ... SELECT fails. created defaults to CURRENT_TIMESTAMP, which SQLite writes as
        /// 19-character UTC text that fits VARCHAR (20). currency_id, client_id and salesman_id
        /// cascade id changes from their parent tables while enforcement is on.
        /// </summary>
        public string stock_mvtheaders_update1() {
            // Foreign-key enforcement is switched off for the swap, so dropping the table doesn't
            // trip rows elsewhere that refer to it, and it is switched back on at the end. CREATE
            // TABLE ... AS SELECT copies data but not keys, defaults, references or indexes, which
            // is why the table is rebuilt from its full definition. DROP TABLE removes the old
            // indexes, so the ten listed are recreated. Nothing drops an earlier temporary table
            // first, so a leftover table of that name makes the CREATE fail.
            return @"PRAGMA foreign_keys = 0; CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM stock_mvtheaders; DROP TABLE stock_mvtheaders; CREATE TABLE stock_mvtheaders (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,tmpId CHAR (32) DEFAULT NULL,stock_mvtheader_id INTEGER DEFAULT NULL,company_id INTEGER NOT NULL,currency_id INTEGER DEFAULT NULL REFERENCES currencies (id) ON UPDATE CASCADE,client_id INTEGER DEFAULT NULL REFERENCES clients (id) ON UPDATE CASCADE,user_id INTEGER NOT NULL,created VARCHAR (20) NOT NULL DEFAULT CURRENT_TIMESTAMP,toSync CHAR (1) DEFAULT '0',type VARCHAR (2) NOT NULL,machine VARCHAR (30) DEFAULT NULL,serialNumber VARCHAR (25) DEFAULT NULL,mvtNumber INTEGER NOT NULL,relatedMvtNumber INTEGER DEFAULT NULL,movementDate VARCHAR (10) NOT NULL,localCurrencyOperator CHAR (1) DEFAULT NULL,localCurrencyRate DOUBLE DEFAULT NULL,secondaryCurrencyOperator CHAR (1) DEFAULT NULL,secondaryCurrencyRate DOUBLE DEFAULT NULL,eoiDiscount DOUBLE DEFAULT '0',stockMvtTransferId INTEGER DEFAULT NULL,delProduction_id INTEGER DEFAULT NULL,initialAmount DOUBLE DEFAULT NULL,expenses DOUBLE DEFAULT NULL,vat DOUBLE DEFAULT NULL,vatLc DOUBLE DEFAULT NULL,expensesAcc_id INTEGER DEFAULT NULL,purchaseAcc_id INTEGER DEFAULT NULL,supplier_id INTEGER DEFAULT NULL,othercreditor_id INTEGER DEFAULT NULL,expToCreditSupp CHAR (3) DEFAULT NULL,vatSuppNb VARCHAR (40) DEFAULT NULL,discAmount DOUBLE DEFAULT '0',jvId INTEGER DEFAULT NULL,costcenter_id INTEGER DEFAULT NULL,modeOfPay CHAR (6) DEFAULT NULL,export CHAR (3) DEFAULT NULL,posWarehouse_id INTEGER DEFAULT NULL,cashClient_id INTEGER DEFAULT NULL,sub_client_id INTEGER DEFAULT NULL,salesman_id INTEGER DEFAULT NULL REFERENCES salesmen (id) ON UPDATE CASCADE,technician_id INTEGER DEFAULT NULL,salesAcc_id INTEGER DEFAULT NULL,notes TEXT,clientLimit DOUBLE DEFAULT NULL,clientOverLimit DOUBLE DEFAULT NULL,clientBalanceRisk DOUBLE DEFAULT NULL,taxable CHAR (3) DEFAULT 'Yes',obsProcessed CHAR (1) DEFAULT '0',posCashSales CHAR (1) DEFAULT '0',supplierInvoiceNumber VARCHAR (255) DEFAULT NULL,purchaseRequestNumber VARCHAR (255) DEFAULT NULL,allowLinkInReceivingFromProduction VARCHAR (1) DEFAULT NULL,attachedDocument VARCHAR (255) DEFAULT NULL,attachedDocumentName VARCHAR (255) DEFAULT NULL,shift_id INTEGER,voided BOOLEAN,voided_by_salesman_id INTEGER,voided_on_date STRING,voided_shift_id INTEGER,register_number INTEGER,giftCardInfo TEXT,orderNumber INTEGER ); INSERT INTO stock_mvtheaders (id,tmpId,stock_mvtheader_id,company_id,currency_id,client_id,user_id,created,toSync,type,machine,serialNumber,mvtNumber,relatedMvtNumber,movementDate,localCurrencyOperator,localCurrencyRate,secondaryCurrencyOperator,secondaryCurrencyRate,eoiDiscount,stockMvtTransferId,delProduction_id,initialAmount,expenses,vat,vatLc,expensesAcc_id,purchaseAcc_id,supplier_id,othercreditor_id,expToCreditSupp,vatSuppNb,discAmount,jvId,costcenter_id,modeOfPay,export,posWarehouse_id,cashClient_id,sub_client_id,salesman_id,technician_id,salesAcc_id,notes,clientLimit,clientOverLimit,clientBalanceRisk,taxable,obsProcessed,posCashSales,supplierInvoiceNumber,purchaseRequestNumber,allowLinkInReceivingFromProduction,attachedDocument,attachedDocumentName,shift_id,voided,voided_by_salesman_id,voided_on_date,voided_shift_id,register_number,giftCardInfo) SELECT id,tmpId,stock_mvtheader_id,company_id,currency_id,client_id,user_id,created,toSync,type,machine,serialNumber,mvtNumber,relatedMvtNumber,movementDate,localCurrencyOperator,localCurrencyRate,secondaryCurrencyOperator,secondaryCurrencyRate,eoiDiscount,stockMvtTransferId,delProduction_id,initialAmount,expenses,vat,vatLc,expensesAcc_id,purchaseAcc_id,supplier_id,othercreditor_id,expToCreditSupp,vatSuppNb,discAmount,jvId,costcenter_id,modeOfPay,export,posWarehouse_id,cashClient_id,sub_client_id,salesman_id,technician_id,salesAcc_id,notes,clientLimit,clientOverLimit,clientBalanceRisk,taxable,obsProcessed,posCashSales,supplierInvoiceNumber,purchaseRequestNumber,allowLinkInReceivingFromProduction,attachedDocument,attachedDocumentName,shift_id,voided,voided_by_salesman_id,voided_on_date,voided_shift_id,register_number,giftCardInfo FROM sqlitestudio_temp_table; DROP TABLE sqlitestudio_temp_table; CREATE INDEX stock_mvtheaders_id_idx ON stock_mvtheaders (id); CREATE INDEX stock_mvtheaders_company_id_idx ON stock_mvtheaders (company_id); CREATE INDEX stock_mvtheaders_client_id_idx ON stock_mvtheaders (client_id); CREATE INDEX stock_mvtheaders_eoiDiscount_idx ON stock_mvtheaders (eoiDiscount); CREATE INDEX stock_mvtheaders_vat_idx ON stock_mvtheaders (vat); CREATE INDEX stock_mvtheaders_vatLc_idx ON stock_mvtheaders (vatLc); CREATE INDEX stock_mvtheaders_posWarehouse_id_idx ON stock_mvtheaders (posWarehouse_id); CREATE INDEX stock_mvtheaders_cashClient_id_idx ON stock_mvtheaders (cashClient_id); CREATE INDEX stock_mvtheaders_shift_id_idx ON stock_mvtheaders (shift_id); CREATE INDEX stock_mvtheaders_register_number_idx ON stock_mvtheaders (register_number); PRAGMA foreign_keys = 1; ";
        }
        
        /// <summary>
        /// Rebuilds stock_mvtheaders_hold the same way. Unlike stock_mvtheaders, it has
        /// hold_description NOT NULL, notes declared VARCHAR (200) rather than TEXT, no
        /// giftCardInfo column, and an extra index on stock_mvtheader_id. SQLite doesn't enforce
        /// the 200 length, so longer notes are kept. orderNumber is again left out of the
        /// copy-back, so held rows come back with it NULL. A held row whose hold_description is
        /// NULL makes the copy-back fail on NOT NULL.
        /// </summary>
        public string stock_mvtheaders_hold_update1() {
            // Uses the same temporary table name as stock_mvtheaders_update1, so the two rebuilds
            // can't overlap. Each drops that table before it finishes, so whichever runs second
            // finds the name free.
            return @"PRAGMA foreign_keys = 0; CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM stock_mvtheaders_hold; DROP TABLE stock_mvtheaders_hold; CREATE TABLE stock_mvtheaders_hold (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,tmpId CHAR (32) DEFAULT NULL,stock_mvtheader_id INTEGER DEFAULT NULL,company_id INTEGER NOT NULL,currency_id INTEGER DEFAULT NULL REFERENCES currencies (id) ON UPDATE CASCADE,client_id INTEGER DEFAULT NULL REFERENCES clients (id) ON UPDATE CASCADE,user_id INTEGER NOT NULL,created VARCHAR (20) NOT NULL DEFAULT CURRENT_TIMESTAMP,toSync CHAR (1) DEFAULT '0',type VARCHAR (2) NOT NULL,machine VARCHAR (30) DEFAULT NULL,serialNumber VARCHAR (25) DEFAULT NULL,mvtNumber INTEGER NOT NULL,relatedMvtNumber INTEGER DEFAULT NULL,movementDate VARCHAR (10) NOT NULL,localCurrencyOperator CHAR (1) DEFAULT NULL,localCurrencyRate DOUBLE DEFAULT NULL,secondaryCurrencyOperator CHAR (1) DEFAULT NULL,secondaryCurrencyRate DOUBLE DEFAULT NULL,eoiDiscount DOUBLE DEFAULT '0',stockMvtTransferId INTEGER DEFAULT NULL,delProduction_id INTEGER DEFAULT NULL,initialAmount DOUBLE DEFAULT NULL,expenses DOUBLE DEFAULT NULL,vat DOUBLE DEFAULT NULL,vatLc DOUBLE DEFAULT NULL,expensesAcc_id INTEGER DEFAULT NULL,purchaseAcc_id INTEGER DEFAULT NULL,supplier_id INTEGER DEFAULT NULL,othercreditor_id INTEGER DEFAULT NULL,expToCreditSupp CHAR (3) DEFAULT NULL,vatSuppNb VARCHAR (40) DEFAULT NULL,discAmount DOUBLE DEFAULT '0',jvId INTEGER DEFAULT NULL,costcenter_id INTEGER DEFAULT NULL,modeOfPay CHAR (6) DEFAULT NULL,export CHAR (3) DEFAULT NULL,posWarehouse_id INTEGER DEFAULT NULL,cashClient_id INTEGER DEFAULT NULL,sub_client_id INTEGER DEFAULT NULL,salesman_id INTEGER DEFAULT NULL REFERENCES salesmen (id) ON UPDATE CASCADE,technician_id INTEGER DEFAULT NULL,salesAcc_id INTEGER DEFAULT NULL,notes VARCHAR (200),clientLimit DOUBLE DEFAULT NULL,clientOverLimit DOUBLE DEFAULT NULL,clientBalanceRisk DOUBLE DEFAULT NULL,taxable CHAR (3) DEFAULT 'Yes',obsProcessed CHAR (1) DEFAULT '0',posCashSales CHAR (1) DEFAULT '0',supplierInvoiceNumber VARCHAR (255) DEFAULT NULL,purchaseRequestNumber VARCHAR (255) DEFAULT NULL,allowLinkInReceivingFromProduction VARCHAR (1) DEFAULT NULL,attachedDocument VARCHAR (255) DEFAULT NULL,attachedDocumentName VARCHAR (255) DEFAULT NULL,hold_description VARCHAR (255) NOT NULL,shift_id INTEGER,voided BOOLEAN,voided_by_salesman_id INTEGER,voided_on_date STRING,voided_shift_id INTEGER,register_number INTEGER,orderNumber INTEGER); INSERT INTO stock_mvtheaders_hold (id,tmpId,stock_mvtheader_id,company_id,currency_id,client_id,user_id,created,toSync,type,machine,serialNumber,mvtNumber,relatedMvtNumber,movementDate,localCurrencyOperator,localCurrencyRate,secondaryCurrencyOperator,secondaryCurrencyRate,eoiDiscount,stockMvtTransferId,delProduction_id,initialAmount,expenses,vat,vatLc,expensesAcc_id,purchaseAcc_id,supplier_id,othercreditor_id,expToCreditSupp,vatSuppNb,discAmount,jvId,costcenter_id,modeOfPay,export,posWarehouse_id,cashClient_id,sub_client_id,salesman_id,technician_id,salesAcc_id,notes,clientLimit,clientOverLimit,clientBalanceRisk,taxable,obsProcessed,posCashSales,supplierInvoiceNumber,purchaseRequestNumber,allowLinkInReceivingFromProduction,attachedDocument,attachedDocumentName,hold_description,shift_id,voided,voided_by_salesman_id,voided_on_date,voided_shift_id,register_number) SELECT id,tmpId,stock_mvtheader_id,company_id,currency_id,client_id,user_id,created,toSync,type,machine,serialNumber,mvtNumber,relatedMvtNumber,movementDate,localCurrencyOperator,localCurrencyRate,secondaryCurrencyOperator,secondaryCurrencyRate,eoiDiscount,stockMvtTransferId,delProduction_id,initialAmount,expenses,vat,vatLc,expensesAcc_id,purchaseAcc_id,supplier_id,othercreditor_id,expToCreditSupp,vatSuppNb,discAmount,jvId,costcenter_id,modeOfPay,export,posWarehouse_id,cashClient_id,sub_client_id,salesman_id,technician_id,salesAcc_id,notes,clientLimit,clientOverLimit,clientBalanceRisk,taxable,obsProcessed,posCashSales,supplierInvoiceNumber,purchaseRequestNumber,allowLinkInReceivingFromProduction,attachedDocument,attachedDocumentName,hold_description,shift_id,voided,voided_by_salesman_id,voided_on_date,voided_shift_id,register_number FROM sqlitestudio_temp_table; DROP TABLE sqlitestudio_temp_table; CREATE INDEX stock_mvtheaders_hold_id_idx ON stock_mvtheaders_hold (id); CREATE INDEX stock_mvtheaders_hold_company_id_idx ON stock_mvtheaders_hold (company_id); CREATE INDEX stock_mvtheaders_hold_client_id_idx ON stock_mvtheaders_hold (client_id); CREATE INDEX stock_mvtheaders_hold_eoiDiscount_idx ON stock_mvtheaders_hold (eoiDiscount); CREATE INDEX stock_mvtheaders_hold_vat_idx ON stock_mvtheaders_hold (vat); CREATE INDEX stock_mvtheaders_hold_vatLc_idx ON stock_mvtheaders_hold (vatLc); CREATE INDEX stock_mvtheaders_hold_posWarehouse_id_idx ON stock_mvtheaders_hold (posWarehouse_id); CREATE INDEX stock_mvtheaders_hold_cashClient_id_idx ON stock_mvtheaders_hold (cashClient_id); CREATE INDEX stock_mvtheaders_hold_shift_id_idx ON stock_mvtheaders_hold (shift_id); CREATE INDEX stock_mvtheaders_hold_register_number_idx ON stock_mvtheaders_hold (register_number); CREATE INDEX stock_mvtheaders_hold_stock_mvtheader_id_idx ON stock_mvtheaders_hold (stock_mvtheader_id); PRAGMA foreign_keys = 1; ";
        }
        
        /// <summary>
        /// Indexes the link from major selections to their snack_item_categories_items row, so
        /// fetching the selections for one item can use the index instead of scanning the table.
        /// </summary>
        public string snack_item_categories_items_major_selections_update1() {
            return @"CREATE INDEX snack_item_categories_items_major_selections_categories_items_id ON snack_item_categories_items_major_selections (snack_item_categories_items_id); ";
        }
        
        /// <summary>
        /// Adds the same kind of index for default ingredients, on the same parent-id column.
        /// </summary>
        public string snack_item_categories_items_default_ingredients_update1() {
            return @"CREATE INDEX snack_item_categories_items_default_ingredients_categories_items_id ON snack_item_categories_items_default_ingredients (snack_item_categories_items_id); ";
        }
        
        /// <summary>
        /// Adds the same index for quick notes.
        /// </summary>
        public string snack_item_categories_items_quick_notes_update1() {
            return @"CREATE INDEX snack_item_categories_items_quick_notes_categories_items_id ON snack_item_categories_items_quick_notes (snack_item_categories_items_id); ";
        }
        
        /// <summary>
        /// Indexes snack_item_categories_items by category, so listing the items of one snack
        /// category can use the index.
        /// </summary>
        public string snack_item_categories_items_update1() {
            return @"CREATE INDEX snack_item_categories_items_categories_id ON snack_item_categories_items (snack_item_categories_id); ";
        }
        
        /// <summary>
        /// Indexes add-ons by category in the same way. None of these five CREATE INDEX statements
        /// uses IF NOT EXISTS, so an index of the same name already present makes that step fail.
        /// </summary>
        public string snack_item_categories_addons_update1() {
            return @"CREATE INDEX snack_item_categories_addons_categories_id ON snack_item_categories_addons (snack_item_categories_id); ";
        }
    }
    
    
}
