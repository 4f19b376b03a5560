/*
 * Version 38 migration that builds the order tables. order_mvtheaders holds header rows keyed by
 * id, and order_mvtdetails, order_mvtdetails_extra and order_mvtdetails_nonscannable hold rows
 * tied to a header through header_id. The last three steps add posted, sales_id and user_notes to
 * the headers. The details and nonscannable tables reference order_mvtheaders(id) with cascading
 * deletes and updates, and also reference items(id). The headers table has a stock_mvtheader_id
 * column next to its own id.
 */
namespace LorroNia.Migration
{
    public class v_38 : MigrationWorker
    {
        /// <summary>
        /// The three ALTER steps must stay after order_mvtheaders_create, because ALTER TABLE fails
        /// on a table that does not exist yet.
        /// </summary>
        protected override string[] GetUpdates()
        {
            // The headers table is created after the detail tables that reference it. SQLite
            // checks a reference only when a row is written, so this order works.
            return new[]{ "order_mvtdetails_create", "order_mvtdetails_extra_create",
                "order_mvtdetails_nonscannable_create", "order_mvtheaders_create",
                "order_mvtheaders_update_1", "order_mvtheaders_update_2", "order_mvtheaders_update_3"
            };
        }

        /// <summary>
        /// Prices and costs each come in three parallel columns suffixed FC, LC and SC. qty, inOut,
        /// warehouse_id and zone_id are required, while the transfer targets, the ten discount
        /// slots and the loyalty and gift card numbers may be null. DOUBLE takes REAL affinity in
        /// SQLite, so the '0' defaults on the updatedAvgItemPrice columns are stored as the number
        /// 0.0.
        /// </summary>
        public string order_mvtdetails_create()
        {


            // Cascades and item checks apply only when SQLite foreign keys are enabled on the
            // connection.
            return @"CREATE TABLE order_mvtdetails ( id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,header_id INTEGER NOT NULL REFERENCES order_mvtheaders (id)ON DELETE CASCADE ON UPDATE CASCADE,company_id INTEGER NOT NULL,item_id INTEGER NOT NULL REFERENCES items(id),costcenter_id INTEGER DEFAULT NULL,warehouse_id INTEGER NOT NULL,zone_id INTEGER NOT NULL,batchInput VARCHAR(50) DEFAULT NULL,batch VARCHAR(50) DEFAULT NULL,qty DOUBLE NOT NULL,unitPriceFC DOUBLE NOT NULL,unitPriceLC DOUBLE NOT NULL,unitPriceSC DOUBLE NOT NULL,costPriceFC DOUBLE NOT NULL,costPriceLC DOUBLE NOT NULL,costPriceSC DOUBLE NOT NULL,inOut INTEGER NOT NULL,transferToWarehouse_id INTEGER DEFAULT NULL,transferToZone_id INTEGER DEFAULT NULL,recPercentage DOUBLE DEFAULT NULL,discRate DOUBLE DEFAULT NULL,disc1 DOUBLE DEFAULT NULL,disc2 DOUBLE DEFAULT NULL,disc3 DOUBLE DEFAULT NULL,disc4 DOUBLE DEFAULT NULL,disc5 DOUBLE DEFAULT NULL,disc6 DOUBLE DEFAULT NULL,disc7 DOUBLE DEFAULT NULL,disc8 DOUBLE DEFAULT NULL,disc9 DOUBLE DEFAULT NULL,disc10 DOUBLE DEFAULT NULL,calculatedDisc DOUBLE DEFAULT NULL,origCalcDisc DOUBLE DEFAULT NULL,mainLineNbr INTEGER DEFAULT NULL,rewardPoints DOUBLE DEFAULT NULL,vatRate DOUBLE DEFAULT NULL,updatedAvgItemPriceLC DOUBLE DEFAULT '0',updatedAvgItemPriceSC DOUBLE DEFAULT '0',updatedAvgItemPriceFC DOUBLE DEFAULT '0',relatedTo INTEGER DEFAULT NULL,loyaltyCardNumber VARCHAR(30) DEFAULT NULL,itemCode VARCHAR(255),giftCardNumber VARCHAR(30)); ";
        }

        public string order_mvtdetails_extra_create()
        {
            // This table has the same four columns as stock_mvtdetails_extra from version 35.
            // header_id has no REFERENCES clause, so deleting a header leaves these rows in place.
            return @"CREATE TABLE order_mvtdetails_extra (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,header_id INTEGER NOT NULL,extraType TEXT NOT NULL,extraDetails TEXT NOT NULL);";
        }

        public string order_mvtdetails_nonscannable_create()
        {
            // unitPriceLC defaults to 0, but description, qty, vatRate and mainLineNbr have no
            // default and must be given on insert. itemCode is VARCHAR(30) here and VARCHAR(255)
            // in order_mvtdetails, though SQLite enforces neither length.
            return @"CREATE TABLE order_mvtdetails_nonscannable (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,header_id INTEGER NOT NULL REFERENCES order_mvtheaders (id)ON DELETE CASCADE ON UPDATE CASCADE,company_id INTEGER NOT NULL,item_id INTEGER NOT NULL REFERENCES items(id),itemCode VARCHAR(30) DEFAULT NULL,description VARCHAR(255) NOT NULL,qty DOUBLE NOT NULL,unitPriceLC DOUBLE NOT NULL DEFAULT '0',vatRate DOUBLE NOT NULL,notes VARCHAR(255) DEFAULT NULL,mainLineNbr INTEGER NOT NULL);";
        }

        public string order_mvtheaders_create()
        {
            // created defaults to CURRENT_TIMESTAMP, which SQLite fills as 'YYYY-MM-DD HH:MM:SS'
            // in UTC, 19 characters. company_id, user_id, type, mvtNumber and movementDate must be
            // given. The currency, client and salesman references carry ON UPDATE CASCADE only,
            // with no ON DELETE action.
            return @"CREATE TABLE order_mvtheaders (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,tmpId CHAR (32) DEFAULT NULL,stock_mvtheader_id INTEGER DEFAULT NULL,company_id INTEGER NOT NULL,currency_id INTEGER DEFAULT NULL REFERENCES currencies(id) ON UPDATE CASCADE,client_id INTEGER DEFAULT NULL REFERENCES clients(id) ON UPDATE CASCADE,user_id INTEGER NOT NULL,created VARCHAR(20) NOT NULL DEFAULT CURRENT_TIMESTAMP,toSync CHAR(1) DEFAULT '0',type VARCHAR(2) NOT NULL,machine VARCHAR(30) DEFAULT NULL,serialNumber VARCHAR(25) DEFAULT NULL,mvtNumber INTEGER NOT NULL,relatedMvtNumber INTEGER DEFAULT NULL,movementDate VARCHAR(10) NOT NULL,localCurrencyOperator CHAR(1) DEFAULT NULL,localCurrencyRate DOUBLE DEFAULT NULL,secondaryCurrencyOperator CHAR(1) DEFAULT NULL,secondaryCurrencyRate DOUBLE DEFAULT NULL,eoiDiscount DOUBLE DEFAULT '0',stockMvtTransferId INTEGER DEFAULT NULL,delProduction_id INTEGER DEFAULT NULL,initialAmount DOUBLE DEFAULT NULL,expenses DOUBLE DEFAULT NULL,vat DOUBLE DEFAULT NULL,vatLc DOUBLE DEFAULT NULL,expensesAcc_id INTEGER DEFAULT NULL,purchaseAcc_id INTEGER DEFAULT NULL,supplier_id INTEGER DEFAULT NULL,othercreditor_id INTEGER DEFAULT NULL,expToCreditSupp CHAR(3) DEFAULT NULL,vatSuppNb VARCHAR(40) DEFAULT NULL,discAmount DOUBLE DEFAULT '0',jvId INTEGER DEFAULT NULL,costcenter_id INTEGER DEFAULT NULL,modeOfPay CHAR(6) DEFAULT NULL,export CHAR(3) DEFAULT NULL,posWarehouse_id INTEGER DEFAULT NULL,cashClient_id INTEGER DEFAULT NULL,sub_client_id INTEGER DEFAULT NULL,salesman_id INTEGER DEFAULT NULL REFERENCES salesmen(id) ON UPDATE CASCADE,technician_id INTEGER DEFAULT NULL,salesAcc_id INTEGER DEFAULT NULL,notes TEXT,clientLimit DOUBLE DEFAULT NULL,clientOverLimit DOUBLE DEFAULT NULL,clientBalanceRisk DOUBLE DEFAULT NULL,taxable CHAR(3) DEFAULT 'Yes',obsProcessed CHAR(1) DEFAULT '0',posCashSales CHAR(1) DEFAULT '0',supplierInvoiceNumber VARCHAR(255) DEFAULT NULL,purchaseRequestNumber VARCHAR(255) DEFAULT NULL,allowLinkInReceivingFromProduction VARCHAR(1) DEFAULT NULL,attachedDocument VARCHAR(255) DEFAULT NULL,attachedDocumentName VARCHAR(255) DEFAULT NULL,shift_id INTEGER,voided BOOLEAN,voided_by_salesman_id INTEGER,voided_on_date STRING,voided_shift_id INTEGER,register_number INTEGER,giftCardInfo TEXT);";
        }

        public string order_mvtheaders_update_1()
        {
            // Each column is added in its own statement because SQLite's ALTER TABLE adds one
            // column at a time. Existing rows get NULL in each new column.
            return @"ALTER TABLE order_mvtheaders ADD COLUMN posted INTEGER (1);";
        }

        public string order_mvtheaders_update_2()
        {
            return @"ALTER TABLE order_mvtheaders ADD COLUMN sales_id INTEGER;";
        }

        public string order_mvtheaders_update_3()
        {
            return @"ALTER TABLE order_mvtheaders ADD COLUMN user_notes VARCHAR(255);";
        }
    }
}
