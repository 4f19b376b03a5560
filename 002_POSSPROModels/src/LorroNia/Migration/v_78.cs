/*
 * Migration step that adds a bundle_items table and gives stock_mvtdetails and
 * stock_mvtdetails_hold new bundleNumber and bundleName columns. Each SQLite table is rebuilt by
 * copying its rows into sqlitestudio_temp_table, dropping it, creating it with the new columns,
 * copying the rows back and recreating its indexes. Foreign-key enforcement is off for the whole
 * sequence and back on at the end. Both rebuilds use the same temporary table name, so the first
 * must drop it before the second creates it, which makes the order in GetUpdates matter.
 */
#pragma warning disable IDE1006 // Naming Styles

namespace LorroNia.Migration
{
    public class v_78 : MigrationWorker
	{
		protected override string[] GetUpdates()
		{
			// Listed in the order the rebuild needs: compact, create bundle_items, rebuild
			// stock_mvtdetails in fourteen steps, then stock_mvtdetails_hold in ten; each name
			// matches a method below.
			return new string[]
            {
                "vacuum",
                "bundle_items_create",
                "stock_mvtdetails_update1",
                "stock_mvtdetails_update2",
                "stock_mvtdetails_update3",
                "stock_mvtdetails_update4",
                "stock_mvtdetails_update5",
                "stock_mvtdetails_update6",
                "stock_mvtdetails_update7",
                "stock_mvtdetails_update8",
                "stock_mvtdetails_update9",
                "stock_mvtdetails_update10",
                "stock_mvtdetails_update11",
                "stock_mvtdetails_update12",
                "stock_mvtdetails_update13",
                "stock_mvtdetails_update14",
                "stock_mvtdetails_hold_update1",
                "stock_mvtdetails_hold_update2",
                "stock_mvtdetails_hold_update3",
                "stock_mvtdetails_hold_update4",
                "stock_mvtdetails_hold_update5",
                "stock_mvtdetails_hold_update6",
                "stock_mvtdetails_hold_update7",
                "stock_mvtdetails_hold_update8",
                "stock_mvtdetails_hold_update9",
                "stock_mvtdetails_hold_update10"
            };
		}

        /// <summary>
        /// VACUUM rewrites the database file and reclaims free pages before the rebuilds add and
        /// drop tables.
        /// </summary>
        public string vacuum()
        {
            return "VACUUM; ";
        }

        /// <summary>
        /// bundle_id and item_id are required integers with no REFERENCES clause, qty and discount
        /// are required doubles, and bundleName and the ten-character tillDate may be NULL; id
        /// INTEGER PRIMARY KEY makes it the rowid.
        /// </summary>
        public string bundle_items_create()
        {
            return "CREATE TABLE bundle_items (id INTEGER PRIMARY KEY UNIQUE NOT NULL, bundle_id INTEGER NOT NULL, item_id INTEGER NOT NULL, bundleName VARCHAR(255),qty double NOT NULL, discount double NOT NULL, tillDate VARCHAR(10));";
        }

        /// <summary>
        /// Turns off foreign-key enforcement so the drops and reinserts that follow run without
        /// reference checks or cascades; the last hold step turns it back on.
        /// </summary>
        public string stock_mvtdetails_update1()
        {
            return "PRAGMA foreign_keys=0;";
        }

        /// <summary>
        /// CREATE TABLE AS SELECT copies every row and column of the old table but none of its
        /// constraints or indexes; it serves only as a holding area.
        /// </summary>
        public string stock_mvtdetails_update2()
        {
            return "CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM stock_mvtdetails;";
        }

        /// <summary>
        /// Dropping the table also drops every index on it, which is why update7 to update14 create
        /// them again.
        /// </summary>
        public string stock_mvtdetails_update3()
        {
            return "DROP TABLE stock_mvtdetails;";
        }

        /// <summary>
        /// New definition holds the columns copied back in the next step plus bundleNumber and
        /// bundleName, with id AUTOINCREMENT, header_id cascading on delete and update from
        /// stock_mvtheaders, and item_id referencing items.
        /// </summary>
        public string stock_mvtdetails_update4()
        {
            return "CREATE TABLE stock_mvtdetails(id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,header_id INTEGER NOT NULL REFERENCES stock_mvtheaders(id)ON DELETE CASCADE\r\nON UPDATE CASCADE,company_id INTEGER NOT NULL,item_id INTEGER NOT NULL REFERENCES items(id),costcenter_id INTEGER DEFAULT NULL,warehouse_id INTEGER NOT NULL,zone_id INTEGER NOT NULL,batchInput VARCHAR(50)DEFAULT NULL,batch VARCHAR(50)DEFAULT NULL,qty DOUBLE NOT NULL,unitPriceFC DOUBLE NOT NULL,unitPriceLC DOUBLE NOT NULL,unitPriceSC DOUBLE NOT NULL,costPriceFC DOUBLE NOT NULL,costPriceLC DOUBLE NOT NULL,costPriceSC DOUBLE NOT NULL,inOut INTEGER NOT NULL,transferToWarehouse_id INTEGER DEFAULT NULL,transferToZone_id INTEGER DEFAULT NULL,recPercentage DOUBLE DEFAULT NULL,discRate DOUBLE DEFAULT NULL,disc1 DOUBLE DEFAULT NULL,disc2 DOUBLE DEFAULT NULL,disc3 DOUBLE DEFAULT NULL,disc4 DOUBLE DEFAULT NULL,disc5 DOUBLE DEFAULT NULL,disc6 DOUBLE DEFAULT NULL,disc7 DOUBLE DEFAULT NULL,disc8 DOUBLE DEFAULT NULL,disc9 DOUBLE DEFAULT NULL,disc10 DOUBLE DEFAULT NULL,calculatedDisc DOUBLE DEFAULT NULL,origCalcDisc DOUBLE DEFAULT NULL,mainLineNbr INTEGER DEFAULT NULL,rewardPoints DOUBLE DEFAULT NULL,vatRate DOUBLE DEFAULT NULL,updatedAvgItemPriceLC DOUBLE DEFAULT '0',updatedAvgItemPriceSC DOUBLE DEFAULT '0',updatedAvgItemPriceFC DOUBLE DEFAULT '0',relatedTo INTEGER DEFAULT NULL,loyaltyCardNumber VARCHAR(30)DEFAULT NULL,itemCode VARCHAR(255),giftCardNumber VARCHAR(30),hasChanges VARCHAR(1),bundleNumber INTEGER,bundleName VARCHAR(255));";
        }

        /// <summary>
        /// Copies the 44 listed columns by name, id included, so every row keeps its id;
        /// bundleNumber and bundleName are not listed and stay NULL for existing rows. Every listed
        /// column must exist in the temporary copy or the insert fails.
        /// </summary>
        public string stock_mvtdetails_update5()
        {
            return "INSERT INTO stock_mvtdetails  (id,header_id,company_id,item_id,costcenter_id,warehouse_id,zone_id,batchInput,batch,qty,unitPriceFC,unitPriceLC,unitPriceSC,costPriceFC,costPriceLC,costPriceSC,inOut,transferToWarehouse_id,transferToZone_id,recPercentage,discRate,disc1,disc2,disc3,disc4,disc5,disc6,disc7,disc8,disc9,disc10,calculatedDisc,origCalcDisc,mainLineNbr,rewardPoints,vatRate,updatedAvgItemPriceLC,updatedAvgItemPriceSC,updatedAvgItemPriceFC,relatedTo,loyaltyCardNumber,itemCode,giftCardNumber,hasChanges)SELECT id,header_id,company_id,item_id,costcenter_id,warehouse_id,zone_id,batchInput,batch,qty,unitPriceFC,unitPriceLC,unitPriceSC,costPriceFC,costPriceLC,costPriceSC,inOut,transferToWarehouse_id,transferToZone_id,recPercentage,discRate,disc1,disc2,disc3,disc4,disc5,disc6,disc7,disc8,disc9,disc10,calculatedDisc,origCalcDisc,mainLineNbr,rewardPoints,vatRate,updatedAvgItemPriceLC,updatedAvgItemPriceSC,updatedAvgItemPriceFC,relatedTo,loyaltyCardNumber,itemCode,giftCardNumber,hasChanges FROM sqlitestudio_temp_table;";
        }

        /// <summary>
        /// Removes the holding copy once the rows are back; the hold rebuild reuses this name, so
        /// it has to be gone first.
        /// </summary>
        public string stock_mvtdetails_update6()
        {
            return "DROP TABLE sqlitestudio_temp_table;";
        }

        /// <summary>
        /// Recreates the indexes lost with the dropped table, one per step: id, header_id,
        /// company_id, item_id, warehouse_id, giftCardNumber, itemCode and loyaltyCardNumber.
        /// </summary>
        public string stock_mvtdetails_update7()
        {
            return "CREATE INDEX stock_mvtdetails_id_idx ON stock_mvtdetails(id);";
        }

        public string stock_mvtdetails_update8()
        {
            return "CREATE INDEX stock_mvtdetails_header_id_idx ON stock_mvtdetails(header_id);";
        }

        public string stock_mvtdetails_update9()
        {
            return "CREATE INDEX stock_mvtdetails_company_id_idx ON stock_mvtdetails(company_id);";
        }

        public string stock_mvtdetails_update10()
        {
            return "CREATE INDEX stock_mvtdetails_item_id_idx ON stock_mvtdetails(item_id);";
        }

        public string stock_mvtdetails_update11()
        {
            return "CREATE INDEX stock_mvtdetails_warehouse_id_idx ON stock_mvtdetails(warehouse_id);";
        }

        public string stock_mvtdetails_update12()
        {
            return "CREATE INDEX stock_mvtdetails_giftCardNumber_idx ON stock_mvtdetails(giftCardNumber);";
        }

        public string stock_mvtdetails_update13()
        {
            return "CREATE INDEX stock_mvtdetails_itemCode_idx ON stock_mvtdetails(itemCode);";
        }

        public string stock_mvtdetails_update14()
        {
            return "CREATE INDEX stock_mvtdetails_loyaltyCardNumber_idx ON stock_mvtdetails(loyaltyCardNumber);";
        }

        /// <summary>
        /// Second rebuild, for stock_mvtdetails_hold, reusing the temporary table name freed by the
        /// previous drop; foreign keys are still off from the first step.
        /// </summary>
        public string stock_mvtdetails_hold_update1()
        {
            return "CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM stock_mvtdetails_hold;";
        }

        public string stock_mvtdetails_hold_update2()
        {
            return "DROP TABLE stock_mvtdetails_hold;";
        }

        /// <summary>
        /// header_id here references stock_mvtheaders_hold with cascading delete and update; unlike
        /// stock_mvtdetails this table has itemType and NegativeQtyReason and no itemCode or
        /// hasChanges, and it ends with the new bundleNumber and bundleName.
        /// </summary>
        public string stock_mvtdetails_hold_update3()
        {
            return "CREATE TABLE stock_mvtdetails_hold(id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,header_id INTEGER NOT NULL REFERENCES stock_mvtheaders_hold(id)ON DELETE CASCADE\r\nON UPDATE CASCADE,company_id INTEGER NOT NULL,item_id INTEGER NOT NULL REFERENCES items(id),costcenter_id INTEGER DEFAULT NULL,warehouse_id INTEGER NOT NULL,zone_id INTEGER NOT NULL,batchInput VARCHAR(50)DEFAULT NULL,batch VARCHAR(50)DEFAULT NULL,qty DOUBLE NOT NULL,unitPriceFC DOUBLE NOT NULL,unitPriceLC DOUBLE NOT NULL,unitPriceSC DOUBLE NOT NULL,costPriceFC DOUBLE NOT NULL,costPriceLC DOUBLE NOT NULL,costPriceSC DOUBLE NOT NULL,inOut INTEGER NOT NULL,transferToWarehouse_id INTEGER DEFAULT NULL,transferToZone_id INTEGER DEFAULT NULL,recPercentage DOUBLE DEFAULT NULL,discRate DOUBLE DEFAULT NULL,disc1 DOUBLE DEFAULT NULL,disc2 DOUBLE DEFAULT NULL,disc3 DOUBLE DEFAULT NULL,disc4 DOUBLE DEFAULT NULL,disc5 DOUBLE DEFAULT NULL,disc6 DOUBLE DEFAULT NULL,disc7 DOUBLE DEFAULT NULL,disc8 DOUBLE DEFAULT NULL,disc9 DOUBLE DEFAULT NULL,disc10 DOUBLE DEFAULT NULL,calculatedDisc DOUBLE DEFAULT NULL,origCalcDisc DOUBLE DEFAULT NULL,mainLineNbr INTEGER DEFAULT NULL,rewardPoints DOUBLE DEFAULT NULL,vatRate DOUBLE DEFAULT NULL,updatedAvgItemPriceLC DOUBLE DEFAULT '0',updatedAvgItemPriceSC DOUBLE DEFAULT '0',updatedAvgItemPriceFC DOUBLE DEFAULT '0',relatedTo INTEGER DEFAULT NULL,loyaltyCardNumber VARCHAR(30)DEFAULT NULL,giftCardNumber VARCHAR(30),itemType VARCHAR(255),NegativeQtyReason VARCHAR(255),bundleNumber INTEGER,bundleName VARCHAR(255));";
        }

        public string stock_mvtdetails_hold_update4()
        {
            // Copies the 44 listed hold columns with their ids; bundleNumber and bundleName stay
            // NULL for existing rows.
            return "INSERT INTO stock_mvtdetails_hold (id,header_id,company_id,item_id,costcenter_id,warehouse_id,zone_id,batchInput,batch,qty,unitPriceFC,unitPriceLC,unitPriceSC,costPriceFC,costPriceLC,costPriceSC,inOut,transferToWarehouse_id,transferToZone_id,recPercentage,discRate,disc1,disc2,disc3,disc4,disc5,disc6,disc7,disc8,disc9,disc10,calculatedDisc,origCalcDisc,mainLineNbr,rewardPoints,vatRate,updatedAvgItemPriceLC,updatedAvgItemPriceSC,updatedAvgItemPriceFC,relatedTo,loyaltyCardNumber,giftCardNumber,itemType,NegativeQtyReason)SELECT id,header_id,company_id,item_id,costcenter_id,warehouse_id,zone_id,batchInput,batch,qty,unitPriceFC,unitPriceLC,unitPriceSC,costPriceFC,costPriceLC,costPriceSC,inOut,transferToWarehouse_id,transferToZone_id,recPercentage,discRate,disc1,disc2,disc3,disc4,disc5,disc6,disc7,disc8,disc9,disc10,calculatedDisc,origCalcDisc,mainLineNbr,rewardPoints,vatRate,updatedAvgItemPriceLC,updatedAvgItemPriceSC,updatedAvgItemPriceFC,relatedTo,loyaltyCardNumber,giftCardNumber,itemType,NegativeQtyReason FROM sqlitestudio_temp_table;";
        }

        /// <summary>
        /// Drops the holding copy before foreign keys are switched back on.
        /// </summary>
        public string stock_mvtdetails_hold_update5()
        {
            return "DROP TABLE sqlitestudio_temp_table;";
        }

        /// <summary>
        /// Only four indexes are recreated for the hold table: id, header_id, company_id and
        /// item_id.
        /// </summary>
        public string stock_mvtdetails_hold_update6()
        {
            return "CREATE INDEX stock_mvtdetails_hold_id_idx ON stock_mvtdetails_hold(id);";
        }

        public string stock_mvtdetails_hold_update7()
        {
            return "CREATE INDEX stock_mvtdetails_hold_header_id_idx ON stock_mvtdetails_hold(header_id);";
        }

        public string stock_mvtdetails_hold_update8()
        {
            return "CREATE INDEX stock_mvtdetails_hold_company_id_idx ON stock_mvtdetails_hold(company_id);";
        }

        public string stock_mvtdetails_hold_update9()
        {
            return "CREATE INDEX stock_mvtdetails_hold_item_id_idx ON stock_mvtdetails_hold(item_id);";
        }

        public string stock_mvtdetails_hold_update10()
        {
            return "PRAGMA foreign_keys=1;";
        }
	}
}
