/*
 * Rebuilds two tables in one migration: stock_parameters gains ebtActive,
 * overrideEbtItemsToNonTaxable and disableDualPricingEbtItems, and items gains isEbt. GetUpdates
 * names, in order, public methods that each return one SQL statement. After a VACUUM, each table
 * goes through the same sequence as in v_71: foreign keys off, copy to sqlitestudio_temp_table,
 * drop, recreate with the wider column list, copy back, drop the copy, recreate indexes, foreign
 * keys on. The stock_parameters block must finish, including dropping the copy, before the items
 * block begins, because both use the same temporary table name.
 */
using System.Windows;

namespace LorroNia.Migration
{
    public class v_72 : MigrationWorker
    {
        /// <summary>
        /// The nine stock_parameters steps come first and the thirteen items steps second. Within
        /// each block the order matters as in v_71: copy, drop, recreate, copy back, then drop the
        /// copy and build the indexes.
        /// </summary>
        protected override string[] GetUpdates()
        {
            return new string[]
            {
                "vacuum",
                "stock_parameters_update1",
                "stock_parameters_update2",
                "stock_parameters_update3",
                "stock_parameters_update4",
                "stock_parameters_update5",
                "stock_parameters_update6",
                "stock_parameters_update7",
                "stock_parameters_update8",
                "stock_parameters_update9",
                "items_update1",
                "items_update2",
                "items_update3",
                "items_update4",
                "items_update5",
                "items_update6",
                "items_update7",
                "items_update8",
                "items_update9",
                "items_update10",
                "items_update11",
                "items_update12",
                "items_update13"
            };
        }

        public string vacuum()
        {
            // VACUUM compacts the file before either rebuild and changes no rows.
            return "VACUUM; ";
        }

        public string stock_parameters_update1()
        {
            // Turns off foreign-key enforcement for the stock_parameters rebuild.
            // stock_parameters_update9 turns it on, and items_update1 turns it off again right
            // after.
            return "PRAGMA foreign_keys=0;";
        }

        public string stock_parameters_update2()
        {
            // Copies columns and rows only, without key, defaults or REFERENCES. This statement
            // fails if sqlitestudio_temp_table already exists, for example if a run stopped before
            // its drop step.
            return "CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM stock_parameters;";
        }

        public string stock_parameters_update3()
        {
            // Also drops the indexes stock_parameters_id_idx and stock_parameters_company_id_idx,
            // which stock_parameters_update7 and stock_parameters_update8 create again.
            return "DROP TABLE stock_parameters;";
        }

        public string stock_parameters_update4()
        {
            // Matches the column list created by v_71, with three TEXT(1) columns added at the
            // end, ebtActive, overrideEbtItemsToNonTaxable and disableDualPricingEbtItems, all
            // without defaults.
            return "CREATE TABLE stock_parameters(id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,company_id INTEGER NOT NULL,currency_id INTEGER NOT NULL,purchaseAcc INTEGER DEFAULT NULL,purchaseReturnAcc INTEGER DEFAULT NULL,salesAcc INTEGER DEFAULT NULL,salesReturnAcc INTEGER DEFAULT NULL,cashFirstCurrAcc INTEGER DEFAULT NULL,cashSecondCurrAcc INTEGER DEFAULT NULL,receivedVatAcc INTEGER DEFAULT NULL,paidVatAcc INTEGER DEFAULT NULL,nonTaxablePurchaseAcc INTEGER DEFAULT NULL,nonTaxablePurchaseReturnAcc INTEGER DEFAULT NULL,postdatedCheckFirstCurrAcc INTEGER DEFAULT NULL,postdatedCheckSecondCurrAcc INTEGER DEFAULT NULL,vatRegNb VARCHAR(30)DEFAULT NULL,vatRate DOUBLE DEFAULT NULL,returnVATRate DOUBLE DEFAULT NULL,returnVATFrom VARCHAR(10)DEFAULT NULL,returnVATTill VARCHAR(10)DEFAULT NULL,capital VARCHAR(255)DEFAULT NULL,commRegistrationNb VARCHAR(30)DEFAULT NULL,financeRegistrationNb VARCHAR(40)DEFAULT NULL,notes VARCHAR(300)DEFAULT NULL,rewardPoints VARCHAR(3)DEFAULT 'no',invoiceNbByWarehouse VARCHAR(3)DEFAULT 'no',defaultWareh_id INTEGER DEFAULT NULL,defaultCashAcc_id INTEGER DEFAULT NULL,defaultSalesman_id INTEGER DEFAULT NULL REFERENCES salesmen(id)ON DELETE NO ACTION ON UPDATE CASCADE,showRewardPoints VARCHAR(3)DEFAULT 'no',groupRelatedToBrands VARCHAR(3)DEFAULT 'yes',defaultItemBatch VARCHAR(255)DEFAULT NULL,defaultCashAccountForCreditPaidInvoice INTEGER DEFAULT NULL,showTechnicianInInvoice VARCHAR(1)NOT NULL DEFAULT '0',showClientBalanceInInvoice VARCHAR(1)NOT NULL DEFAULT '0',showItemCostInInvoice VARCHAR(1)NOT NULL DEFAULT '0',printNotesOnInvoice VARCHAR(1)NOT NULL DEFAULT '1',hideDiscountOnInvoiceCltCopy VARCHAR(1)NOT NULL DEFAULT '1',defaultVatSellPrice VARCHAR(1)DEFAULT '0',nonTaxableSalesAcc INTEGER DEFAULT NULL,nonTaxableReturnSaleAcc INTEGER DEFAULT NULL,posCashInvRounding VARCHAR(4)DEFAULT 'none',posCashInvRoundingPrecision DOUBLE DEFAULT '0',posCashInvoiceFooterNotes VARCHAR(255)DEFAULT NULL,posGiftVoucherFooterNotes VARCHAR(255)DEFAULT NULL,lc_rounding_positive_account_id INTEGER DEFAULT NULL,lc_rounding_negative_account_id INTEGER DEFAULT NULL,sc_rounding_positive_account_id INTEGER DEFAULT NULL,sc_rounding_negative_account_id INTEGER DEFAULT NULL,lc_checks_for_collection_account_id INTEGER DEFAULT NULL,sc_checks_for_collection_account_id INTEGER DEFAULT NULL,lc_reward_pts_as_discount_account_id INTEGER DEFAULT NULL,clientRewardPtsMaturityDays INTEGER DEFAULT NULL,clientMinRewardPtsBalForPayment INTEGER DEFAULT NULL,rewardPtValForSettlement DOUBLE DEFAULT NULL,salesAmountForRewardPt DOUBLE DEFAULT NULL,giftCardItem_id INTEGER DEFAULT NULL,prepaidSalesAccForGiftCard INTEGER DEFAULT NULL,allowedDiffInDailyIncome DOUBLE DEFAULT NULL,mixMatchRules VARCHAR(1)NOT NULL DEFAULT '0',lotteryItem_id INTEGER,nonscannable_item_id INTEGER,nonscannable_vat_item_id INTEGER,enableFuelSales TEXT(1),deletedSyncItem INTEGER,dualPricingMode VARCHAR(3),dualPricingNmbr DOUBLE,ebtActive TEXT(1),overrideEbtItemsToNonTaxable TEXT(1),disableDualPricingEbtItems TEXT(1));";
        }

        public string stock_parameters_update5()
        {
            // Now includes dualPricingMode and dualPricingNmbr, which v_71 added, and leaves out
            // only the three new columns, so they start as NULL on every copied row. Explicit ids
            // keep every existing id unchanged. The old table must have both dual-pricing columns,
            // so v_71 has to have run first, or the SELECT fails.
            return "INSERT INTO stock_parameters (id,company_id,currency_id,purchaseAcc,purchaseReturnAcc,salesAcc,salesReturnAcc,cashFirstCurrAcc,cashSecondCurrAcc,receivedVatAcc,paidVatAcc,nonTaxablePurchaseAcc,nonTaxablePurchaseReturnAcc,postdatedCheckFirstCurrAcc,postdatedCheckSecondCurrAcc,vatRegNb,vatRate,returnVATRate,returnVATFrom,returnVATTill,capital,commRegistrationNb,financeRegistrationNb,notes,rewardPoints,invoiceNbByWarehouse,defaultWareh_id,defaultCashAcc_id,defaultSalesman_id,showRewardPoints,groupRelatedToBrands,defaultItemBatch,defaultCashAccountForCreditPaidInvoice,showTechnicianInInvoice,showClientBalanceInInvoice,showItemCostInInvoice,printNotesOnInvoice,hideDiscountOnInvoiceCltCopy,defaultVatSellPrice,nonTaxableSalesAcc,nonTaxableReturnSaleAcc,posCashInvRounding,posCashInvRoundingPrecision,posCashInvoiceFooterNotes,posGiftVoucherFooterNotes,lc_rounding_positive_account_id,lc_rounding_negative_account_id,sc_rounding_positive_account_id,sc_rounding_negative_account_id,lc_checks_for_collection_account_id,sc_checks_for_collection_account_id,lc_reward_pts_as_discount_account_id,clientRewardPtsMaturityDays,clientMinRewardPtsBalForPayment,rewardPtValForSettlement,salesAmountForRewardPt,giftCardItem_id,prepaidSalesAccForGiftCard,allowedDiffInDailyIncome,mixMatchRules,lotteryItem_id,nonscannable_item_id,nonscannable_vat_item_id,enableFuelSales,deletedSyncItem,dualPricingMode,dualPricingNmbr)SELECT id,company_id,currency_id,purchaseAcc,purchaseReturnAcc,salesAcc,salesReturnAcc,cashFirstCurrAcc,cashSecondCurrAcc,receivedVatAcc,paidVatAcc,nonTaxablePurchaseAcc,nonTaxablePurchaseReturnAcc,postdatedCheckFirstCurrAcc,postdatedCheckSecondCurrAcc,vatRegNb,vatRate,returnVATRate,returnVATFrom,returnVATTill,capital,commRegistrationNb,financeRegistrationNb,notes,rewardPoints,invoiceNbByWarehouse,defaultWareh_id,defaultCashAcc_id,defaultSalesman_id,showRewardPoints,groupRelatedToBrands,defaultItemBatch,defaultCashAccountForCreditPaidInvoice,showTechnicianInInvoice,showClientBalanceInInvoice,showItemCostInInvoice,printNotesOnInvoice,hideDiscountOnInvoiceCltCopy,defaultVatSellPrice,nonTaxableSalesAcc,nonTaxableReturnSaleAcc,posCashInvRounding,posCashInvRoundingPrecision,posCashInvoiceFooterNotes,posGiftVoucherFooterNotes,lc_rounding_positive_account_id,lc_rounding_negative_account_id,sc_rounding_positive_account_id,sc_rounding_negative_account_id,lc_checks_for_collection_account_id,sc_checks_for_collection_account_id,lc_reward_pts_as_discount_account_id,clientRewardPtsMaturityDays,clientMinRewardPtsBalForPayment,rewardPtValForSettlement,salesAmountForRewardPt,giftCardItem_id,prepaidSalesAccForGiftCard,allowedDiffInDailyIncome,mixMatchRules,lotteryItem_id,nonscannable_item_id,nonscannable_vat_item_id,enableFuelSales,deletedSyncItem,dualPricingMode,dualPricingNmbr FROM sqlitestudio_temp_table;";
        }

        public string stock_parameters_update6()
        {
            // Must run before items_update2, which creates a table with this same name.
            return "DROP TABLE sqlitestudio_temp_table;";
        }

        public string stock_parameters_update7()
        {
            return "CREATE INDEX stock_parameters_id_idx ON stock_parameters(id);";
        }

        public string stock_parameters_update8()
        {
            return "CREATE INDEX stock_parameters_company_id_idx ON stock_parameters(company_id);";
        }

        public string stock_parameters_update9()
        {
            // Re-enables enforcement between the two rebuilds. Rows copied while it was off are
            // not rechecked.
            return "PRAGMA foreign_keys=1;";
        }

        public string items_update1()
        {
            // Disabling enforcement matters more for items, whose recreated columns reference
            // companies, sub_groups, groups and brands. With enforcement on, the copy-back insert
            // would check each of those references for every row.
            return "PRAGMA foreign_keys=0;";
        }

        public string items_update2()
        {
            // Copies every items column and row into the now free holding table. Keys, NOT NULL,
            // defaults such as isActive DEFAULT(1) and the REFERENCES clauses are not carried
            // over.
            return "CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM items;";
        }

        public string items_update3()
        {
            // Drops items together with its indexes. items_update7 through items_update12 then
            // create six indexes on the rebuilt table.
            return "DROP TABLE items;";
        }

        public string items_update4()
        {
            // Declares every column the copy-back names, plus isEbt TEXT(1) at the end with no
            // default. company_id, sub_group_id and group_id are NOT NULL references, while
            // brand_id may be NULL. All four cascade on update only.
            return "CREATE TABLE items(id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,company_id INTEGER NOT NULL REFERENCES companies(id)ON UPDATE CASCADE,sub_group_id INTEGER NOT NULL REFERENCES sub_groups(id)ON UPDATE CASCADE,group_id INTEGER NOT NULL REFERENCES groups(id)ON UPDATE CASCADE,brand_id INTEGER REFERENCES brands(id)ON UPDATE CASCADE,currency_id INTEGER NOT NULL,statistic1_level_id INTEGER,statistic2_level_id INTEGER,size_id INTEGER NOT NULL,code VARCHAR(30)NOT NULL,isActive CHAR(1)NOT NULL DEFAULT(1),name VARCHAR(100)NOT NULL,name2 VARCHAR(100),itemPattern VARCHAR(255),machine CHAR(1)DEFAULT(1),warranty INTEGER,unit VARCHAR(10)NOT NULL,packing INTEGER NOT NULL,stockMinimum INTEGER,stockMaximum INTEGER,factory_price DOUBLE NOT NULL,sellingPriceSc DOUBLE DEFAULT NULL,minSellingPriceSc DOUBLE,vat CHAR(1)DEFAULT(1),vatRate DOUBLE DEFAULT NULL,service CHAR(1)DEFAULT(0),codeAsPerSupplier VARCHAR(25),weight DOUBLE DEFAULT NULL,volume DOUBLE DEFAULT NULL,lastPurchaseCondition DOUBLE,lastPurchasePrice DOUBLE,avCostPriceFc DOUBLE,avCostPriceSc DOUBLE,avCostPriceLc DOUBLE,previousAvPriceFc DOUBLE,previousAvPriceSc DOUBLE,previousAvPriceLc DOUBLE,searchKey VARCHAR(25)DEFAULT NULL,notes VARCHAR(255),attachedDocument VARCHAR(255),attachedDocumentName VARCHAR(255),country_id INTEGER,ecommerceVisibility CHAR(1)DEFAULT(0),minAvailabilityForEcommerce INTEGER,barCode VARCHAR(17)DEFAULT NULL,color_id INTEGER,otherNotes VARCHAR(255),statistic3_level_id INTEGER,statistic4_level_id INTEGER,statistic5_level_id INTEGER,vatIncludedSellPrie CHAR(1)DEFAULT(0),itemPhoto VARCHAR(255),uomType VARCHAR(8),uomIsu VARCHAR(8),isEbt TEXT(1));";
        }

        public string items_update5()
        {
            // Leaves out only isEbt, so every copied item gets NULL there. The SELECT needs the
            // old items table to have had every listed column, including uomType and uomIsu. The
            // column vatIncludedSellPrie is used with that spelling in both lists and in the
            // CREATE TABLE, so the three stay consistent.
            return "INSERT INTO items (id,company_id,sub_group_id,group_id,brand_id,currency_id,statistic1_level_id,statistic2_level_id,size_id,code,isActive,name,name2,itemPattern,machine,warranty,unit,packing,stockMinimum,stockMaximum,factory_price,sellingPriceSc,minSellingPriceSc,vat,vatRate,service,codeAsPerSupplier,weight,volume,lastPurchaseCondition,lastPurchasePrice,avCostPriceFc,avCostPriceSc,avCostPriceLc,previousAvPriceFc,previousAvPriceSc,previousAvPriceLc,searchKey,notes,attachedDocument,attachedDocumentName,country_id,ecommerceVisibility,minAvailabilityForEcommerce,barCode,color_id,otherNotes,statistic3_level_id,statistic4_level_id,statistic5_level_id,vatIncludedSellPrie,itemPhoto,uomType,uomIsu)SELECT id,company_id,sub_group_id,group_id,brand_id,currency_id,statistic1_level_id,statistic2_level_id,size_id,code,isActive,name,name2,itemPattern,machine,warranty,unit,packing,stockMinimum,stockMaximum,factory_price,sellingPriceSc,minSellingPriceSc,vat,vatRate,service,codeAsPerSupplier,weight,volume,lastPurchaseCondition,lastPurchasePrice,avCostPriceFc,avCostPriceSc,avCostPriceLc,previousAvPriceFc,previousAvPriceSc,previousAvPriceLc,searchKey,notes,attachedDocument,attachedDocumentName,country_id,ecommerceVisibility,minAvailabilityForEcommerce,barCode,color_id,otherNotes,statistic3_level_id,statistic4_level_id,statistic5_level_id,vatIncludedSellPrie,itemPhoto,uomType,uomIsu FROM sqlitestudio_temp_table;";
        }

        public string items_update6()
        {
            // Dropping the holding copy leaves the name free for any later rebuild that uses it.
            return "DROP TABLE sqlitestudio_temp_table;";
        }

        public string items_update7()
        {
            // The next six steps each create one index, on id, company_id, barCode, code, isActive
            // and name. They run after the rows are back, so each index is built once over the
            // full table rather than updated per inserted row.
            return "CREATE INDEX items_id_idx ON items(id);";
        }

        public string items_update8()
        {
            return "CREATE INDEX items_company_id_idx ON items(company_id);";
        }

        public string items_update9()
        {
            return "CREATE INDEX items_barCode_idx ON items(barCode);";
        }

        public string items_update10()
        {
            return "CREATE INDEX items_code_idx ON items(code);";
        }

        public string items_update11()
        {
            return "CREATE INDEX items_isActive_idx ON items(isActive);";
        }

        public string items_update12()
        {
            return "CREATE INDEX items_name_idx ON items(name);";
        }

        public string items_update13()
        {
            // Leaves foreign-key enforcement on when the migration finishes. Rows copied back
            // while it was off are not rechecked.
            return "PRAGMA foreign_keys=1;";
        }
    }
}
