/*
 * Rebuilds the stock_parameters table so it gains two nullable columns, dualPricingMode and
 * dualPricingNmbr, while keeping every existing row and id. GetUpdates lists, in order, public
 * methods that each return one SQL statement. After a VACUUM, foreign-key enforcement is turned
 * off and the rows are copied to sqlitestudio_temp_table. The table is then dropped, recreated
 * with the new column list and filled back from the copy, after which the copy is dropped, two
 * indexes are recreated and enforcement is turned back on. Each step depends on the one before it,
 * so the order cannot change.
 */
using System.Windows;

namespace LorroNia.Migration
{
    public class v_71 : MigrationWorker
    {
        /// <summary>
        /// The copy must exist before stock_parameters is dropped, and the new table must exist
        /// before rows are inserted back into it. The copy is dropped only after that insert.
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
                "stock_parameters_update9"
            };
        }

        public string vacuum()
        {
            return "VACUUM; ";
        }

        public string stock_parameters_update1()
        {
            // With enforcement off, dropping and recreating stock_parameters does not run
            // foreign-key checks or ON DELETE / ON UPDATE actions. That covers the
            // defaultSalesman_id reference and any table that references stock_parameters.
            // stock_parameters_update9 turns enforcement back on.
            return "PRAGMA foreign_keys = 0;";
        }

        public string stock_parameters_update2()
        {
            // CREATE TABLE ... AS SELECT copies column names and rows only. No primary key,
            // AUTOINCREMENT, defaults, NOT NULL or REFERENCES clauses come with them, so the copy
            // serves only as a holding area.
            return "CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM stock_parameters;";
        }

        public string stock_parameters_update3()
        {
            // Dropping the table also drops its indexes, which is why stock_parameters_update7 and
            // stock_parameters_update8 create them again.
            return "DROP TABLE stock_parameters;";
        }

        public string stock_parameters_update4()
        {
            // Declares every column the copy-back names, plus dualPricingMode VARCHAR(3) and
            // dualPricingNmbr DOUBLE at the end, both without defaults. The REFERENCES
            // salesmen(id) clause and defaults such as rewardPoints 'no' must be declared again
            // here because the temporary copy did not keep them.
            return "CREATE TABLE stock_parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, company_id INTEGER NOT NULL, currency_id INTEGER NOT NULL, purchaseAcc INTEGER DEFAULT NULL, purchaseReturnAcc INTEGER DEFAULT NULL, salesAcc INTEGER DEFAULT NULL, salesReturnAcc INTEGER DEFAULT NULL, cashFirstCurrAcc INTEGER DEFAULT NULL, cashSecondCurrAcc INTEGER DEFAULT NULL, receivedVatAcc INTEGER DEFAULT NULL, paidVatAcc INTEGER DEFAULT NULL, nonTaxablePurchaseAcc INTEGER DEFAULT NULL, nonTaxablePurchaseReturnAcc INTEGER DEFAULT NULL, postdatedCheckFirstCurrAcc INTEGER DEFAULT NULL, postdatedCheckSecondCurrAcc INTEGER DEFAULT NULL, vatRegNb VARCHAR (30) DEFAULT NULL, vatRate DOUBLE DEFAULT NULL, returnVATRate DOUBLE DEFAULT NULL, returnVATFrom VARCHAR (10) DEFAULT NULL, returnVATTill VARCHAR (10) DEFAULT NULL, capital VARCHAR (255) DEFAULT NULL, commRegistrationNb VARCHAR (30) DEFAULT NULL, financeRegistrationNb VARCHAR (40) DEFAULT NULL, notes VARCHAR (300) DEFAULT NULL, rewardPoints VARCHAR (3) DEFAULT 'no', invoiceNbByWarehouse VARCHAR (3) DEFAULT 'no', defaultWareh_id INTEGER DEFAULT NULL, defaultCashAcc_id INTEGER DEFAULT NULL, defaultSalesman_id INTEGER DEFAULT NULL REFERENCES salesmen (id) ON DELETE NO ACTION ON UPDATE CASCADE, showRewardPoints VARCHAR (3) DEFAULT 'no', groupRelatedToBrands VARCHAR (3) DEFAULT 'yes', defaultItemBatch VARCHAR (255) DEFAULT NULL, defaultCashAccountForCreditPaidInvoice INTEGER DEFAULT NULL, showTechnicianInInvoice VARCHAR (1) NOT NULL DEFAULT '0', showClientBalanceInInvoice VARCHAR (1) NOT NULL DEFAULT '0', showItemCostInInvoice VARCHAR (1) NOT NULL DEFAULT '0', printNotesOnInvoice VARCHAR (1) NOT NULL DEFAULT '1', hideDiscountOnInvoiceCltCopy VARCHAR (1) NOT NULL DEFAULT '1', defaultVatSellPrice VARCHAR (1) DEFAULT '0', nonTaxableSalesAcc INTEGER DEFAULT NULL, nonTaxableReturnSaleAcc INTEGER DEFAULT NULL, posCashInvRounding VARCHAR (4) DEFAULT 'none', posCashInvRoundingPrecision DOUBLE DEFAULT '0', posCashInvoiceFooterNotes VARCHAR (255) DEFAULT NULL, posGiftVoucherFooterNotes VARCHAR (255) DEFAULT NULL, lc_rounding_positive_account_id INTEGER DEFAULT NULL, lc_rounding_negative_account_id INTEGER DEFAULT NULL, sc_rounding_positive_account_id INTEGER DEFAULT NULL, sc_rounding_negative_account_id INTEGER DEFAULT NULL, lc_checks_for_collection_account_id INTEGER DEFAULT NULL, sc_checks_for_collection_account_id INTEGER DEFAULT NULL, lc_reward_pts_as_discount_account_id INTEGER DEFAULT NULL, clientRewardPtsMaturityDays INTEGER DEFAULT NULL, clientMinRewardPtsBalForPayment INTEGER DEFAULT NULL, rewardPtValForSettlement DOUBLE DEFAULT NULL, salesAmountForRewardPt DOUBLE DEFAULT NULL, giftCardItem_id INTEGER DEFAULT NULL, prepaidSalesAccForGiftCard INTEGER DEFAULT NULL, allowedDiffInDailyIncome DOUBLE DEFAULT NULL, mixMatchRules VARCHAR (1) NOT NULL DEFAULT '0', lotteryItem_id INTEGER, nonscannable_item_id INTEGER, nonscannable_vat_item_id INTEGER, enableFuelSales TEXT (1), deletedSyncItem INTEGER, dualPricingMode VARCHAR (3), dualPricingNmbr DOUBLE );";
        }

        public string stock_parameters_update5()
        {
            // Lists every column except the two new ones, so each copied row gets NULL in
            // dualPricingMode and dualPricingNmbr. Ids are copied explicitly, so existing ids stay
            // the same and AUTOINCREMENT hands out new ids above the largest copied one. The old
            // table must already have each column named here, for example deletedSyncItem and
            // enableFuelSales, or the SELECT fails.
            return "INSERT INTO stock_parameters ( id, company_id, currency_id, purchaseAcc, purchaseReturnAcc, salesAcc, salesReturnAcc, cashFirstCurrAcc, cashSecondCurrAcc, receivedVatAcc, paidVatAcc, nonTaxablePurchaseAcc, nonTaxablePurchaseReturnAcc, postdatedCheckFirstCurrAcc, postdatedCheckSecondCurrAcc, vatRegNb, vatRate, returnVATRate, returnVATFrom, returnVATTill, capital, commRegistrationNb, financeRegistrationNb, notes, rewardPoints, invoiceNbByWarehouse, defaultWareh_id, defaultCashAcc_id, defaultSalesman_id, showRewardPoints, groupRelatedToBrands, defaultItemBatch, defaultCashAccountForCreditPaidInvoice, showTechnicianInInvoice, showClientBalanceInInvoice, showItemCostInInvoice, printNotesOnInvoice, hideDiscountOnInvoiceCltCopy, defaultVatSellPrice, nonTaxableSalesAcc, nonTaxableReturnSaleAcc, posCashInvRounding, posCashInvRoundingPrecision, posCashInvoiceFooterNotes, posGiftVoucherFooterNotes, lc_rounding_positive_account_id, lc_rounding_negative_account_id, sc_rounding_positive_account_id, sc_rounding_negative_account_id, lc_checks_for_collection_account_id, sc_checks_for_collection_account_id, lc_reward_pts_as_discount_account_id, clientRewardPtsMaturityDays, clientMinRewardPtsBalForPayment, rewardPtValForSettlement, salesAmountForRewardPt, giftCardItem_id, prepaidSalesAccForGiftCard, allowedDiffInDailyIncome, mixMatchRules, lotteryItem_id, nonscannable_item_id, nonscannable_vat_item_id, enableFuelSales, deletedSyncItem ) SELECT id, company_id, currency_id, purchaseAcc, purchaseReturnAcc, salesAcc, salesReturnAcc, cashFirstCurrAcc, cashSecondCurrAcc, receivedVatAcc, paidVatAcc, nonTaxablePurchaseAcc, nonTaxablePurchaseReturnAcc, postdatedCheckFirstCurrAcc, postdatedCheckSecondCurrAcc, vatRegNb, vatRate, returnVATRate, returnVATFrom, returnVATTill, capital, commRegistrationNb, financeRegistrationNb, notes, rewardPoints, invoiceNbByWarehouse, defaultWareh_id, defaultCashAcc_id, defaultSalesman_id, showRewardPoints, groupRelatedToBrands, defaultItemBatch, defaultCashAccountForCreditPaidInvoice, showTechnicianInInvoice, showClientBalanceInInvoice, showItemCostInInvoice, printNotesOnInvoice, hideDiscountOnInvoiceCltCopy, defaultVatSellPrice, nonTaxableSalesAcc, nonTaxableReturnSaleAcc, posCashInvRounding, posCashInvRoundingPrecision, posCashInvoiceFooterNotes, posGiftVoucherFooterNotes, lc_rounding_positive_account_id, lc_rounding_negative_account_id, sc_rounding_positive_account_id, sc_rounding_negative_account_id, lc_checks_for_collection_account_id, sc_checks_for_collection_account_id, lc_reward_pts_as_discount_account_id, clientRewardPtsMaturityDays, clientMinRewardPtsBalForPayment, rewardPtValForSettlement, salesAmountForRewardPt, giftCardItem_id, prepaidSalesAccForGiftCard, allowedDiffInDailyIncome, mixMatchRules, lotteryItem_id, nonscannable_item_id, nonscannable_vat_item_id, enableFuelSales, deletedSyncItem FROM sqlitestudio_temp_table;";
        }

        public string stock_parameters_update6()
        {
            // Removes the holding copy once its rows are back in stock_parameters. v_72 creates a
            // table with the same name using CREATE TABLE ... AS, which fails if this copy is left
            // behind.
            return "DROP TABLE sqlitestudio_temp_table;";
        }

        public string stock_parameters_update7()
        {
            // Creates again, under the same names, the two indexes that DROP TABLE removed: first
            // on id, then on company_id. Creating them after the copy-back builds each index once
            // over the full table.
            return "CREATE INDEX stock_parameters_id_idx ON stock_parameters ( id );";
        }

        public string stock_parameters_update8()
        {
            return "CREATE INDEX stock_parameters_company_id_idx ON stock_parameters ( company_id );";
        }

        public string stock_parameters_update9()
        {
            // Restores foreign-key enforcement. SQLite does not recheck rows already inserted
            // while enforcement was off, so copied rows are not validated here.
            return "PRAGMA foreign_keys = 1;";
        }
    }
}
