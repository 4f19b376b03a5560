/*
 * Schema steps for a SQLite database: compact the file, then rebuild disc_sellprice_matrices and
 * stock_parameters in place. GetUpdates returns an ordered list of strings equal to the names of
 * the public methods below. Each of those methods only builds and returns SQL text; none of them
 * runs it. Both rebuilds follow one pattern: turn foreign-key enforcement off, copy the table
 * aside, drop it, recreate it from a full definition, copy rows back by explicit column list, drop
 * the copy, recreate the indexes and turn enforcement back on.
 */
#region using directives

using System;

#endregion

namespace LorroNia.Migration
{
    /// <summary>
    /// Holds no fields. Every step is a parameterless public method that returns a string, so
    /// nothing is shared between steps except the order given in GetUpdates.
    /// </summary>
    public class v_65 : MigrationWorker
    {
        /// <summary>
        /// Entries are plain strings equal to the method names below. Nothing ties the two together
        /// at compile time, so renaming a method means renaming its entry here by hand.
        /// </summary>
        protected override string[] GetUpdates()
        {
            // vacuum is listed before both rebuilds. The two rebuilds touch different tables, and
            // neither reads the other's result.
            return new string[] {
                "vacuum",
                "update_disc_sellprice_matrices",
                "update_stock_parameters"
            };
        }

        /// <summary>
        /// Returns the VACUUM command, which makes SQLite rewrite the whole database file and drop
        /// its free pages.
        /// </summary>
        public string vacuum()
        {
            // SQLite rejects VACUUM inside an open transaction, so this step only succeeds when
            // its text is executed outside one. While it runs it may need free disk space on the
            // order of the database size.
            return "VACUUM; ";
        }

        /// <summary>
        /// The copy from telbeviopos_temp_table reads fromDateInt and toDateInt, so the table must
        /// already have those columns before this step. The INSERT leaves out group_id,
        /// sub_group_id and brand_id. Those columns become NULL on every copied row, and rules
        /// keyed on them lose that link.
        /// </summary>
        public string update_disc_sellprice_matrices()
        {
            // Foreign keys go off first because, with enforcement on, SQLite's DROP TABLE runs an
            // implicit DELETE of every row, which fires the ON DELETE actions of any table
            // referencing this one. CREATE TABLE AS SELECT copies data only, without the primary
            // key, AUTOINCREMENT or constraints, hence the full definition afterwards. Copying old
            // ids keeps each row's id, and AUTOINCREMENT then continues above the highest copied
            // id. Dropping the table also drops its indexes, hence the CREATE INDEX list.
            // fromDateInt is NOT NULL here, so one copied NULL makes the INSERT fail.
            return "PRAGMA foreign_keys = 0; " + Environment.NewLine
                + "CREATE TABLE telbeviopos_temp_table AS SELECT * FROM disc_sellprice_matrices;" + Environment.NewLine
                + "DROP TABLE disc_sellprice_matrices;" + Environment.NewLine
                + "CREATE TABLE disc_sellprice_matrices (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, company_id INTEGER NOT NULL REFERENCES companies (id) ON DELETE CASCADE ON UPDATE CASCADE, fromDateInt INTEGER NOT NULL, toDateInt INTEGER, client_id INTEGER, cash_client_id INTEGER, group_id INTEGER, sub_group_id INTEGER, brand_id INTEGER, item_id INTEGER, itemCode VARCHAR (30) DEFAULT NULL, discount DOUBLE DEFAULT (0), sellingPrice DOUBLE, priority INTEGER DEFAULT (0));" + Environment.NewLine
                + "INSERT INTO disc_sellprice_matrices (id, company_id, fromDateInt, toDateInt, client_id, cash_client_id, item_id, itemCode, discount, sellingPrice, priority) SELECT id, company_id, fromDateInt, toDateInt, client_id, cash_client_id, item_id, itemCode, discount, sellingPrice, priority FROM telbeviopos_temp_table;" + Environment.NewLine
                + "DROP TABLE telbeviopos_temp_table;" + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_id_idx ON disc_sellprice_matrices (id);" + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_from_date_idx ON disc_sellprice_matrices(fromDateInt);" + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_to_date_idx ON disc_sellprice_matrices(toDateInt);" + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_client_id_idx ON disc_sellprice_matrices(client_id);" + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_cash_client_id_idx ON disc_sellprice_matrices(cash_client_id);" + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_group_id_idx ON disc_sellprice_matrices(group_id);" + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_sub_group_id_idx ON disc_sellprice_matrices(sub_group_id);" + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_brand_id_idx ON disc_sellprice_matrices(brand_id);" + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_item_id_idx ON disc_sellprice_matrices(item_id);" + Environment.NewLine
                + "CREATE INDEX disc_sellprice_matrices_item_code_idx ON disc_sellprice_matrices(itemCode); " + Environment.NewLine
                + "PRAGMA foreign_keys = 1;";
        }

        /// <summary>
        /// Returns the SQL that rebuilds stock_parameters. deletedSyncItem is defined in the new
        /// table but is not in the copy-back list, so it is NULL on every copied row, whatever the
        /// old table held there. The SELECT reads every other listed column from the copy, so the
        /// old table must already have all of them, enableFuelSales included, or the INSERT fails.
        /// </summary>
        public string update_stock_parameters()
        {
            // Same copy-aside pattern as update_disc_sellprice_matrices, with a different temp
            // table name. Declared defaults such as rewardPoints 'no' or showTechnicianInInvoice
            // '0' apply only to later inserts that omit those columns; copied rows keep their old
            // values, NULLs included. An explicit NULL never falls back to a default, so a NULL in
            // company_id, currency_id or any NOT NULL column of the copy makes the INSERT fail.
            // The salesmen(id) reference governs later writes only, since turning enforcement back
            // on does not recheck copied rows.
            return "PRAGMA foreign_keys = 0;" + Environment.NewLine
                + "CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM stock_parameters;" + Environment.NewLine
                + "DROP TABLE stock_parameters;" + Environment.NewLine
                + "CREATE TABLE stock_parameters (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, company_id INTEGER NOT NULL, currency_id INTEGER NOT NULL, purchaseAcc INTEGER DEFAULT NULL," + Environment.NewLine
                + "purchaseReturnAcc INTEGER DEFAULT NULL, salesAcc INTEGER DEFAULT NULL, salesReturnAcc INTEGER DEFAULT NULL, cashFirstCurrAcc INTEGER DEFAULT NULL," + Environment.NewLine
                + "cashSecondCurrAcc INTEGER DEFAULT NULL, receivedVatAcc INTEGER DEFAULT NULL, paidVatAcc INTEGER DEFAULT NULL, nonTaxablePurchaseAcc INTEGER DEFAULT NULL," + Environment.NewLine
                + "nonTaxablePurchaseReturnAcc INTEGER DEFAULT NULL, postdatedCheckFirstCurrAcc INTEGER DEFAULT NULL, postdatedCheckSecondCurrAcc INTEGER DEFAULT NULL," + Environment.NewLine
                + "vatRegNb VARCHAR(30) DEFAULT NULL, vatRate DOUBLE DEFAULT NULL, returnVATRate DOUBLE DEFAULT NULL, returnVATFrom VARCHAR(10) DEFAULT NULL, " + Environment.NewLine
                + "returnVATTill VARCHAR(10) DEFAULT NULL, capital VARCHAR(255) DEFAULT NULL, commRegistrationNb VARCHAR(30) DEFAULT NULL, " + Environment.NewLine
                + "financeRegistrationNb VARCHAR(40) DEFAULT NULL, notes VARCHAR(300) DEFAULT NULL, rewardPoints VARCHAR(3) DEFAULT 'no', invoiceNbByWarehouse VARCHAR (3) DEFAULT 'no', " + Environment.NewLine
                + "defaultWareh_id INTEGER DEFAULT NULL, defaultCashAcc_id INTEGER DEFAULT NULL, " + Environment.NewLine
                + "defaultSalesman_id INTEGER DEFAULT NULL REFERENCES salesmen(id) ON DELETE NO ACTION ON UPDATE CASCADE, showRewardPoints VARCHAR(3) DEFAULT 'no', " + Environment.NewLine
                + "groupRelatedToBrands VARCHAR(3) DEFAULT 'yes', defaultItemBatch VARCHAR(255) DEFAULT NULL, defaultCashAccountForCreditPaidInvoice INTEGER DEFAULT NULL, " + Environment.NewLine
                + "showTechnicianInInvoice VARCHAR(1) NOT NULL DEFAULT '0', showClientBalanceInInvoice VARCHAR(1) NOT NULL DEFAULT '0', showItemCostInInvoice VARCHAR(1) NOT NULL DEFAULT '0', " + Environment.NewLine
                + "printNotesOnInvoice VARCHAR(1) NOT NULL DEFAULT '1', hideDiscountOnInvoiceCltCopy VARCHAR(1) NOT NULL DEFAULT '1', defaultVatSellPrice VARCHAR(1) DEFAULT '0', " + Environment.NewLine
                + "nonTaxableSalesAcc INTEGER DEFAULT NULL, nonTaxableReturnSaleAcc INTEGER DEFAULT NULL, posCashInvRounding VARCHAR(4) DEFAULT 'none', " + Environment.NewLine
                + "posCashInvRoundingPrecision DOUBLE DEFAULT '0', posCashInvoiceFooterNotes VARCHAR(255) DEFAULT NULL, posGiftVoucherFooterNotes VARCHAR(255) DEFAULT NULL, " + Environment.NewLine
                + "lc_rounding_positive_account_id INTEGER DEFAULT NULL, lc_rounding_negative_account_id INTEGER DEFAULT NULL, sc_rounding_positive_account_id INTEGER DEFAULT NULL, " + Environment.NewLine
                + "sc_rounding_negative_account_id INTEGER DEFAULT NULL, lc_checks_for_collection_account_id INTEGER DEFAULT NULL, sc_checks_for_collection_account_id INTEGER DEFAULT NULL, " + Environment.NewLine
                + "lc_reward_pts_as_discount_account_id INTEGER DEFAULT NULL, clientRewardPtsMaturityDays INTEGER DEFAULT NULL, clientMinRewardPtsBalForPayment INTEGER DEFAULT NULL, " + Environment.NewLine
                + "rewardPtValForSettlement DOUBLE DEFAULT NULL, salesAmountForRewardPt DOUBLE DEFAULT NULL, giftCardItem_id INTEGER DEFAULT NULL, prepaidSalesAccForGiftCard INTEGER DEFAULT NULL, " + Environment.NewLine
                + "allowedDiffInDailyIncome DOUBLE DEFAULT NULL, mixMatchRules VARCHAR(1) NOT NULL DEFAULT '0', lotteryItem_id INTEGER, nonscannable_item_id INTEGER, " + Environment.NewLine
                + "nonscannable_vat_item_id INTEGER, enableFuelSales TEXT(1), deletedSyncItem INTEGER" + Environment.NewLine
                + "); " + Environment.NewLine
                + "INSERT INTO stock_parameters ( " + Environment.NewLine
                + "id, company_id, currency_id, purchaseAcc, purchaseReturnAcc, salesAcc, salesReturnAcc, cashFirstCurrAcc, cashSecondCurrAcc, receivedVatAcc, paidVatAcc, nonTaxablePurchaseAcc, " + Environment.NewLine
                + "nonTaxablePurchaseReturnAcc, postdatedCheckFirstCurrAcc, postdatedCheckSecondCurrAcc, vatRegNb, vatRate, returnVATRate, returnVATFrom, returnVATTill, capital, commRegistrationNb, " + Environment.NewLine
                + "financeRegistrationNb, notes, rewardPoints, invoiceNbByWarehouse, defaultWareh_id, defaultCashAcc_id, defaultSalesman_id, showRewardPoints, groupRelatedToBrands, defaultItemBatch, " + Environment.NewLine
                + "defaultCashAccountForCreditPaidInvoice, showTechnicianInInvoice, showClientBalanceInInvoice, showItemCostInInvoice, printNotesOnInvoice, hideDiscountOnInvoiceCltCopy, " + Environment.NewLine
                + "defaultVatSellPrice, nonTaxableSalesAcc, nonTaxableReturnSaleAcc, posCashInvRounding, posCashInvRoundingPrecision, posCashInvoiceFooterNotes, posGiftVoucherFooterNotes, " + Environment.NewLine
                + "lc_rounding_positive_account_id, lc_rounding_negative_account_id, sc_rounding_positive_account_id, sc_rounding_negative_account_id, lc_checks_for_collection_account_id, " + Environment.NewLine
                + "sc_checks_for_collection_account_id, lc_reward_pts_as_discount_account_id, clientRewardPtsMaturityDays, clientMinRewardPtsBalForPayment, rewardPtValForSettlement, " + Environment.NewLine
                + "salesAmountForRewardPt, giftCardItem_id, prepaidSalesAccForGiftCard, allowedDiffInDailyIncome, mixMatchRules, lotteryItem_id, nonscannable_item_id, " + Environment.NewLine
                + "nonscannable_vat_item_id, enableFuelSales " + Environment.NewLine
                + ") SELECT id, company_id, currency_id, purchaseAcc, purchaseReturnAcc, salesAcc, salesReturnAcc, cashFirstCurrAcc, cashSecondCurrAcc, receivedVatAcc, paidVatAcc, nonTaxablePurchaseAcc, " + Environment.NewLine
                + "nonTaxablePurchaseReturnAcc, postdatedCheckFirstCurrAcc, postdatedCheckSecondCurrAcc, vatRegNb, vatRate, returnVATRate, returnVATFrom, returnVATTill, capital, commRegistrationNb, financeRegistrationNb, " + Environment.NewLine
                + "notes, rewardPoints, invoiceNbByWarehouse, defaultWareh_id, defaultCashAcc_id, defaultSalesman_id, showRewardPoints, groupRelatedToBrands, defaultItemBatch, defaultCashAccountForCreditPaidInvoice, " + Environment.NewLine
                + "showTechnicianInInvoice, showClientBalanceInInvoice, showItemCostInInvoice, printNotesOnInvoice, hideDiscountOnInvoiceCltCopy, defaultVatSellPrice, nonTaxableSalesAcc, nonTaxableReturnSaleAcc, " + Environment.NewLine
                + "posCashInvRounding, posCashInvRoundingPrecision, posCashInvoiceFooterNotes, posGiftVoucherFooterNotes, lc_rounding_positive_account_id, lc_rounding_negative_account_id, " + Environment.NewLine
                + "sc_rounding_positive_account_id, sc_rounding_negative_account_id, lc_checks_for_collection_account_id, sc_checks_for_collection_account_id, lc_reward_pts_as_discount_account_id, " + Environment.NewLine
                + "clientRewardPtsMaturityDays, clientMinRewardPtsBalForPayment, rewardPtValForSettlement, salesAmountForRewardPt, giftCardItem_id, prepaidSalesAccForGiftCard, " + Environment.NewLine
                + "allowedDiffInDailyIncome, mixMatchRules, lotteryItem_id, nonscannable_item_id, nonscannable_vat_item_id, enableFuelSales " + Environment.NewLine
                + "FROM sqlitestudio_temp_table; " + Environment.NewLine
                + "DROP TABLE sqlitestudio_temp_table;" + Environment.NewLine
                + "CREATE INDEX stock_parameters_id_idx ON stock_parameters ( id );" + Environment.NewLine
                + "CREATE INDEX stock_parameters_company_id_idx ON stock_parameters ( company_id );" + Environment.NewLine
                + "PRAGMA foreign_keys = 1;";
        }
    }
}
