-- Local database at version 29: the 41 tables and the pos_system_preferences rows that exist
-- before migration v_30. FilesAndFolders.CopyDatabaseFileIfNotExists runs this script on a new,
-- empty file; the migration classes v_30 and later then bring it to the current build.
--
-- Rules kept here, because the migrations depend on them:
--  * No secondary index: v_40 and the later table rebuilds create every index by name with a
--    plain CREATE INDEX, which fails if the name exists.
--  * No table, column or preference row that v_30..v_83 create, add, insert or rename to.
--    A column added by ALTER TABLE ADD (stock_parameters.enableFuelSales,
--    sub_groups.requiredLegalAgeForSales) fails if it already exists.
--  * The rebuilt tables (pos_system_preferences, stock_mvtheaders, stock_mvtheaders_hold,
--    stock_mvtdetails, stock_mvtdetails_hold, disc_sellprice_matrices, stock_parameters, items)
--    have every column their rebuild copies back, with the NOT NULL and DEFAULT clauses of the
--    rebuilt definition.
--  * Declared types decide the .NET type System.Data.SQLite returns: INTEGER for long, DOUBLE for
--    double, TEXT/VARCHAR/CHAR for string, BOOLEAN for bool.
--  * DatabaseVersion in pos_system_preferences holds the version; the migration runner raises
--    it after each v_NN it applies.
-- There is no BEGIN/COMMIT, so the caller may run the whole text inside its own transaction.

CREATE TABLE acc_references (id INTEGER PRIMARY KEY, company_id INTEGER, description TEXT);

CREATE TABLE brands (id INTEGER PRIMARY KEY, company_id INTEGER, code TEXT, name TEXT, logo TEXT,
    obs TEXT, rewardPoints DOUBLE, obsCut DOUBLE);

CREATE TABLE clients (id INTEGER PRIMARY KEY, tmpId TEXT, company_id INTEGER, currency_id INTEGER,
    reference_id INTEGER, client_category_id INTEGER, account_id INTEGER, client_id INTEGER,
    salesman_id INTEGER, code INTEGER, type TEXT, name TEXT, cashGrp TEXT, add1 TEXT, add2 TEXT,
    postCode TEXT, regCode TEXT, phone1 TEXT, phone2 TEXT, fax TEXT, email TEXT, maturDay INTEGER,
    [limit] INTEGER, minMonthSale INTEGER, monthSaleCeil INTEGER, dsoLimit INTEGER,
    managementLimit INTEGER, third_party_reference_id INTEGER, advanced_account_id INTEGER,
    comm TEXT, priority TEXT, unblockReason TEXT, financialRegistrationNumber TEXT,
    showBalanceOnInvoice TEXT, overLimitEnable TEXT, overLimitValidInvoice TEXT, call TEXT,
    sms TEXT, sendEmail TEXT, dateBlocked TEXT, administrativeOverLimitModifiedOn TEXT,
    administrativeOverLimit DOUBLE, overLimitAmount DOUBLE);

CREATE TABLE companies (id INTEGER PRIMARY KEY, name TEXT, visibility TEXT, address TEXT,
    telephone TEXT, fax TEXT, email TEXT, activity TEXT, capital TEXT,
    commercialRegistrationNum TEXT, vatRegistrationNum TEXT, vatRate DOUBLE,
    creditNoteVATRate DOUBLE, creditNoteVATFrom TEXT, creditNoteVATTill TEXT,
    localCurrency INTEGER, secondaryCurrency INTEGER);

CREATE TABLE currencies (id INTEGER PRIMARY KEY, company_id INTEGER, code TEXT, description TEXT,
    nativeDescription TEXT, acceptedRange DOUBLE);

-- v_65 copies these columns; v_66 replaces fromDateInt/toDateInt by fromDate/toDate.
CREATE TABLE disc_sellprice_matrices (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    company_id INTEGER NOT NULL, fromDateInt INTEGER NOT NULL, toDateInt INTEGER,
    client_id INTEGER, cash_client_id INTEGER, item_id INTEGER, itemCode VARCHAR (30) DEFAULT NULL,
    discount DOUBLE DEFAULT (0), sellingPrice DOUBLE, priority INTEGER DEFAULT (0));

CREATE TABLE fattmerchant_terminals (id TEXT PRIMARY KEY, nickname TEXT, status_port TEXT,
    serial TEXT, type TEXT, model TEXT, isDefault BOOLEAN, register_num TEXT);

CREATE TABLE gasoline_items (id INTEGER PRIMARY KEY, company_id INTEGER, item_id INTEGER,
    cashPrice DOUBLE, creditPrice DOUBLE, servedCashPrice DOUBLE, serverCreditPrice DOUBLE,
    isMixed TEXT);

CREATE TABLE gasoline_pump_nozzle_items (id INTEGER PRIMARY KEY, description TEXT, item_id INTEGER,
    zone_id INTEGER, pos_warehouse_id INTEGER);

CREATE TABLE gasoline_pump_nozzle_mixed_items (id INTEGER PRIMARY KEY, zone_id INTEGER,
    pump_nozzle_item_id INTEGER, item_id INTEGER, ratio DOUBLE, pos_warehouse_id INTEGER);

CREATE TABLE groups (id INTEGER PRIMARY KEY, company_id INTEGER, department_id INTEGER, name TEXT,
    itemCodePrefix TEXT);

CREATE TABLE invoice_payments (id INTEGER PRIMARY KEY AUTOINCREMENT, company_id INTEGER,
    stock_mvtheader_id INTEGER, account_id INTEGER, amountFC DOUBLE, amountSC DOUBLE,
    amountLC DOUBLE, cltPaymentType TEXT, cltPaymentNumber TEXT, cltBankName TEXT,
    credit_card_payment_id INTEGER);

-- v_68 rebuilds this table (adding uomType, uomIsu) and v_72 again (adding isEbt).
CREATE TABLE items (id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, company_id INTEGER NOT NULL,
    sub_group_id INTEGER NOT NULL, group_id INTEGER NOT NULL, brand_id INTEGER,
    currency_id INTEGER NOT NULL, statistic1_level_id INTEGER, statistic2_level_id INTEGER,
    size_id INTEGER NOT NULL, code VARCHAR (30) NOT NULL, isActive CHAR (1) NOT NULL DEFAULT (1),
    name VARCHAR (100) NOT NULL, name2 VARCHAR (100), itemPattern VARCHAR (255),
    machine CHAR (1) DEFAULT (1), warranty INTEGER, unit VARCHAR (10) NOT NULL,
    packing INTEGER NOT NULL, stockMinimum INTEGER, stockMaximum INTEGER,
    factory_price DOUBLE NOT NULL, sellingPriceSc DOUBLE DEFAULT NULL, minSellingPriceSc DOUBLE,
    vat CHAR (1) DEFAULT (1), vatRate DOUBLE DEFAULT NULL, service CHAR (1) DEFAULT (0),
    codeAsPerSupplier VARCHAR (25), weight DOUBLE DEFAULT NULL, volume DOUBLE DEFAULT NULL,
    lastPurchaseCondition DOUBLE, lastPurchasePrice DOUBLE, avCostPriceFc DOUBLE,
    avCostPriceSc DOUBLE, avCostPriceLc DOUBLE, previousAvPriceFc DOUBLE, previousAvPriceSc DOUBLE,
    previousAvPriceLc DOUBLE, searchKey VARCHAR (25) DEFAULT NULL, notes VARCHAR (255),
    attachedDocument VARCHAR (255), attachedDocumentName VARCHAR (255), country_id INTEGER,
    ecommerceVisibility CHAR (1) DEFAULT (0), minAvailabilityForEcommerce INTEGER,
    barCode VARCHAR (17) DEFAULT NULL, color_id INTEGER, otherNotes VARCHAR (255),
    statistic3_level_id INTEGER, statistic4_level_id INTEGER, statistic5_level_id INTEGER,
    vatIncludedSellPrie CHAR (1) DEFAULT (0), itemPhoto VARCHAR (255));

CREATE TABLE loyalty_card_allocations (id INTEGER PRIMARY KEY, company_id INTEGER,
    allocationDate TEXT, cardNbr TEXT, referrer_client_id INTEGER, client_id INTEGER,
    isActive INTEGER);

CREATE TABLE nonscannable_items (id INTEGER PRIMARY KEY, company_id INTEGER, item_id INTEGER,
    itemCode TEXT, description TEXT, unitPriceLC DOUBLE, vatRate DOUBLE, notes TEXT, toSync TEXT);

CREATE TABLE pos_credit_card_accounts (id INTEGER PRIMARY KEY, company_id INTEGER, cardType TEXT,
    currency_id INTEGER, account_id INTEGER, provider TEXT);

CREATE TABLE pos_other_payment_options (id INTEGER PRIMARY KEY, company_id INTEGER,
    account_id INTEGER, description TEXT);

CREATE TABLE pos_pay_settings (id INTEGER PRIMARY KEY, company_id INTEGER, warehouse_id INTEGER,
    account_id INTEGER, registerNumber INTEGER, description TEXT);

CREATE TABLE pos_settings (id INTEGER PRIMARY KEY, company_id INTEGER, pos_id INTEGER,
    register_number INTEGER, warehouse_id INTEGER, zone_id INTEGER, default_cash_group_id INTEGER,
    default_cash_client_id INTEGER, default_client_account_type_id INTEGER,
    cost_center_id INTEGER, default_client_limit INTEGER, footer_message TEXT,
    address_on_receipt TEXT, phone_number_on_receipt TEXT, sales_number_starting INTEGER,
    receipt_logo_left_padding INTEGER, show_barcode_on_receipt BOOLEAN,
    gasoline_warehouse_id INTEGER);

CREATE TABLE pos_shifts (id INTEGER PRIMARY KEY AUTOINCREMENT, company_id INTEGER,
    warehouse_id INTEGER, registerNumber INTEGER, toSync TEXT, dayOpenedOnDate TEXT,
    dayOpenedOnTime TEXT, user_o_id INTEGER, openedOnDate TEXT, openedOnTime TEXT,
    user_c_id INTEGER, closedOnDate TEXT, closedOnTime TEXT, dayClosedOnDate TEXT,
    dayClosedOnTime TEXT, user_day_c_id INTEGER, openCash DOUBLE, openChecks DOUBLE,
    closeCash DOUBLE, closeChecks DOUBLE, shortOverReason TEXT, shiftNumber DOUBLE);

-- v_54 rebuilds this table and adds listOrder.
CREATE TABLE pos_system_preferences (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    preferenceDescription VARCHAR (255) UNIQUE NOT NULL, preferenceValue VARCHAR (500),
    isPreferenceVisibile INTEGER NOT NULL, isValueVisible INTEGER NOT NULL, notes TEXT,
    preferenceType TEXT NOT NULL, functionName TEXT, table_id INTEGER, category TEXT NOT NULL);

CREATE TABLE salesmen (id INTEGER PRIMARY KEY, company_id INTEGER, user_id INTEGER, name TEXT,
    commission INTEGER);

CREATE TABLE scm_cashout_accounts (id INTEGER PRIMARY KEY, company_id INTEGER, warehouse_id INTEGER,
    account_id INTEGER, description TEXT, cashoutType TEXT);

CREATE TABLE scm_cashout_details (id INTEGER PRIMARY KEY AUTOINCREMENT, cashout_id INTEGER,
    cashout_account_id INTEGER, account_id INTEGER, currency_id INTEGER, description TEXT,
    userComments TEXT, amountFC DOUBLE, amountSC DOUBLE, amountLC DOUBLE);

CREATE TABLE scm_cashouts (id INTEGER PRIMARY KEY AUTOINCREMENT, company_id INTEGER,
    warehouse_id INTEGER, registerNumber INTEGER, mvtNumber INTEGER, relatedMvtNumber INTEGER,
    user_id INTEGER, toSync TEXT, mvtDate TEXT, addedOn TEXT, cashoutType TEXT, shift_id INTEGER);

CREATE TABLE scm_inventory_audit (id INTEGER PRIMARY KEY AUTOINCREMENT, company_id INTEGER,
    posWarehouse_id INTEGER, register INTEGER, shift_id INTEGER, shiftNumber INTEGER,
    item_id INTEGER, qtySold DOUBLE, qtyCounted DOUBLE, qoh DOUBLE, qohDateTime TEXT,
    user_id INTEGER);

CREATE TABLE scm_prize_items (id INTEGER PRIMARY KEY, company_id INTEGER, item_id INTEGER,
    account_id INTEGER, itemType TEXT);

-- v_62 rebuilds this table (adding hasChanges) and v_78 again (adding bundleNumber, bundleName).
CREATE TABLE stock_mvtdetails (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    header_id INTEGER NOT NULL, company_id INTEGER NOT NULL, item_id INTEGER NOT NULL,
    costcenter_id INTEGER DEFAULT NULL, warehouse_id INTEGER NOT NULL, zone_id INTEGER NOT NULL,
    batchInput VARCHAR (50) DEFAULT NULL, batch VARCHAR (50) DEFAULT NULL, qty DOUBLE NOT NULL,
    unitPriceFC DOUBLE NOT NULL, unitPriceLC DOUBLE NOT NULL, unitPriceSC DOUBLE NOT NULL,
    costPriceFC DOUBLE NOT NULL, costPriceLC DOUBLE NOT NULL, costPriceSC DOUBLE NOT NULL,
    inOut INTEGER NOT NULL, transferToWarehouse_id INTEGER DEFAULT NULL,
    transferToZone_id INTEGER DEFAULT NULL, recPercentage DOUBLE DEFAULT NULL,
    discRate DOUBLE DEFAULT NULL, disc1 DOUBLE DEFAULT NULL, disc2 DOUBLE DEFAULT NULL,
    disc3 DOUBLE DEFAULT NULL, disc4 DOUBLE DEFAULT NULL, disc5 DOUBLE DEFAULT NULL,
    disc6 DOUBLE DEFAULT NULL, disc7 DOUBLE DEFAULT NULL, disc8 DOUBLE DEFAULT NULL,
    disc9 DOUBLE DEFAULT NULL, disc10 DOUBLE DEFAULT NULL, calculatedDisc DOUBLE DEFAULT NULL,
    origCalcDisc DOUBLE DEFAULT NULL, mainLineNbr INTEGER DEFAULT NULL,
    rewardPoints DOUBLE DEFAULT NULL, vatRate DOUBLE DEFAULT NULL,
    updatedAvgItemPriceLC DOUBLE DEFAULT '0', updatedAvgItemPriceSC DOUBLE DEFAULT '0',
    updatedAvgItemPriceFC DOUBLE DEFAULT '0', relatedTo INTEGER DEFAULT NULL,
    loyaltyCardNumber VARCHAR (30) DEFAULT NULL, itemCode VARCHAR (255),
    giftCardNumber VARCHAR (30));

-- v_78 rebuilds this table (adding bundleNumber, bundleName).
CREATE TABLE stock_mvtdetails_hold (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    header_id INTEGER NOT NULL, company_id INTEGER NOT NULL, item_id INTEGER NOT NULL,
    costcenter_id INTEGER DEFAULT NULL, warehouse_id INTEGER NOT NULL, zone_id INTEGER NOT NULL,
    batchInput VARCHAR (50) DEFAULT NULL, batch VARCHAR (50) DEFAULT NULL, qty DOUBLE NOT NULL,
    unitPriceFC DOUBLE NOT NULL, unitPriceLC DOUBLE NOT NULL, unitPriceSC DOUBLE NOT NULL,
    costPriceFC DOUBLE NOT NULL, costPriceLC DOUBLE NOT NULL, costPriceSC DOUBLE NOT NULL,
    inOut INTEGER NOT NULL, transferToWarehouse_id INTEGER DEFAULT NULL,
    transferToZone_id INTEGER DEFAULT NULL, recPercentage DOUBLE DEFAULT NULL,
    discRate DOUBLE DEFAULT NULL, disc1 DOUBLE DEFAULT NULL, disc2 DOUBLE DEFAULT NULL,
    disc3 DOUBLE DEFAULT NULL, disc4 DOUBLE DEFAULT NULL, disc5 DOUBLE DEFAULT NULL,
    disc6 DOUBLE DEFAULT NULL, disc7 DOUBLE DEFAULT NULL, disc8 DOUBLE DEFAULT NULL,
    disc9 DOUBLE DEFAULT NULL, disc10 DOUBLE DEFAULT NULL, calculatedDisc DOUBLE DEFAULT NULL,
    origCalcDisc DOUBLE DEFAULT NULL, mainLineNbr INTEGER DEFAULT NULL,
    rewardPoints DOUBLE DEFAULT NULL, vatRate DOUBLE DEFAULT NULL,
    updatedAvgItemPriceLC DOUBLE DEFAULT '0', updatedAvgItemPriceSC DOUBLE DEFAULT '0',
    updatedAvgItemPriceFC DOUBLE DEFAULT '0', relatedTo INTEGER DEFAULT NULL,
    loyaltyCardNumber VARCHAR (30) DEFAULT NULL, giftCardNumber VARCHAR (30),
    itemType VARCHAR (255), NegativeQtyReason VARCHAR (255));

CREATE TABLE stock_mvtdetails_nonscannable (id INTEGER PRIMARY KEY AUTOINCREMENT,
    header_id INTEGER, company_id INTEGER, item_id INTEGER, itemCode TEXT, description TEXT,
    qty DOUBLE, unitPriceLC DOUBLE, vatRate DOUBLE, notes TEXT, mainLineNbr INTEGER);

CREATE TABLE stock_mvtdetails_nonscannable_hold (id INTEGER PRIMARY KEY AUTOINCREMENT,
    header_id INTEGER, company_id INTEGER, item_id INTEGER, itemCode TEXT, description TEXT,
    qty DOUBLE, unitPriceLC DOUBLE, vatRate DOUBLE, notes TEXT, mainLineNbr INTEGER);

-- v_55 rebuilds this table (adding orderNumber) and v_62 again (adding modified).
CREATE TABLE stock_mvtheaders (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    tmpId CHAR (32) DEFAULT NULL, stock_mvtheader_id INTEGER DEFAULT NULL,
    company_id INTEGER NOT NULL, currency_id INTEGER DEFAULT NULL, client_id INTEGER DEFAULT NULL,
    user_id INTEGER NOT NULL, created VARCHAR (20) NOT NULL DEFAULT CURRENT_TIMESTAMP,
    toSync CHAR (1) DEFAULT '0', type VARCHAR (2) NOT NULL, machine VARCHAR (30) DEFAULT NULL,
    serialNumber VARCHAR (25) DEFAULT NULL, mvtNumber INTEGER NOT NULL,
    relatedMvtNumber INTEGER DEFAULT NULL, movementDate VARCHAR (10) NOT NULL,
    localCurrencyOperator CHAR (1) DEFAULT NULL, localCurrencyRate DOUBLE DEFAULT NULL,
    secondaryCurrencyOperator CHAR (1) DEFAULT NULL, secondaryCurrencyRate DOUBLE DEFAULT NULL,
    eoiDiscount DOUBLE DEFAULT '0', stockMvtTransferId INTEGER DEFAULT NULL,
    delProduction_id INTEGER DEFAULT NULL, initialAmount DOUBLE DEFAULT NULL,
    expenses DOUBLE DEFAULT NULL, vat DOUBLE DEFAULT NULL, vatLc DOUBLE DEFAULT NULL,
    expensesAcc_id INTEGER DEFAULT NULL, purchaseAcc_id INTEGER DEFAULT NULL,
    supplier_id INTEGER DEFAULT NULL, othercreditor_id INTEGER DEFAULT NULL,
    expToCreditSupp CHAR (3) DEFAULT NULL, vatSuppNb VARCHAR (40) DEFAULT NULL,
    discAmount DOUBLE DEFAULT '0', jvId INTEGER DEFAULT NULL, costcenter_id INTEGER DEFAULT NULL,
    modeOfPay CHAR (6) DEFAULT NULL, export CHAR (3) DEFAULT NULL,
    posWarehouse_id INTEGER DEFAULT NULL, cashClient_id INTEGER DEFAULT NULL,
    sub_client_id INTEGER DEFAULT NULL, salesman_id INTEGER DEFAULT NULL,
    technician_id INTEGER DEFAULT NULL, salesAcc_id INTEGER DEFAULT NULL, notes TEXT,
    clientLimit DOUBLE DEFAULT NULL, clientOverLimit DOUBLE DEFAULT NULL,
    clientBalanceRisk DOUBLE DEFAULT NULL, taxable CHAR (3) DEFAULT 'Yes',
    obsProcessed CHAR (1) DEFAULT '0', posCashSales CHAR (1) DEFAULT '0',
    supplierInvoiceNumber VARCHAR (255) DEFAULT NULL, purchaseRequestNumber VARCHAR (255) DEFAULT NULL,
    allowLinkInReceivingFromProduction VARCHAR (1) DEFAULT NULL,
    attachedDocument VARCHAR (255) DEFAULT NULL, attachedDocumentName VARCHAR (255) DEFAULT NULL,
    shift_id INTEGER, voided BOOLEAN, voided_by_salesman_id INTEGER, voided_on_date TEXT,
    voided_shift_id INTEGER, register_number INTEGER, giftCardInfo TEXT);

-- v_55 rebuilds this table (adding orderNumber).
CREATE TABLE stock_mvtheaders_hold (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    tmpId CHAR (32) DEFAULT NULL, stock_mvtheader_id INTEGER DEFAULT NULL,
    company_id INTEGER NOT NULL, currency_id INTEGER DEFAULT NULL, client_id INTEGER DEFAULT NULL,
    user_id INTEGER NOT NULL, created VARCHAR (20) NOT NULL DEFAULT CURRENT_TIMESTAMP,
    toSync CHAR (1) DEFAULT '0', type VARCHAR (2) NOT NULL, machine VARCHAR (30) DEFAULT NULL,
    serialNumber VARCHAR (25) DEFAULT NULL, mvtNumber INTEGER NOT NULL,
    relatedMvtNumber INTEGER DEFAULT NULL, movementDate VARCHAR (10) NOT NULL,
    localCurrencyOperator CHAR (1) DEFAULT NULL, localCurrencyRate DOUBLE DEFAULT NULL,
    secondaryCurrencyOperator CHAR (1) DEFAULT NULL, secondaryCurrencyRate DOUBLE DEFAULT NULL,
    eoiDiscount DOUBLE DEFAULT '0', stockMvtTransferId INTEGER DEFAULT NULL,
    delProduction_id INTEGER DEFAULT NULL, initialAmount DOUBLE DEFAULT NULL,
    expenses DOUBLE DEFAULT NULL, vat DOUBLE DEFAULT NULL, vatLc DOUBLE DEFAULT NULL,
    expensesAcc_id INTEGER DEFAULT NULL, purchaseAcc_id INTEGER DEFAULT NULL,
    supplier_id INTEGER DEFAULT NULL, othercreditor_id INTEGER DEFAULT NULL,
    expToCreditSupp CHAR (3) DEFAULT NULL, vatSuppNb VARCHAR (40) DEFAULT NULL,
    discAmount DOUBLE DEFAULT '0', jvId INTEGER DEFAULT NULL, costcenter_id INTEGER DEFAULT NULL,
    modeOfPay CHAR (6) DEFAULT NULL, export CHAR (3) DEFAULT NULL,
    posWarehouse_id INTEGER DEFAULT NULL, cashClient_id INTEGER DEFAULT NULL,
    sub_client_id INTEGER DEFAULT NULL, salesman_id INTEGER DEFAULT NULL,
    technician_id INTEGER DEFAULT NULL, salesAcc_id INTEGER DEFAULT NULL, notes VARCHAR (200),
    clientLimit DOUBLE DEFAULT NULL, clientOverLimit DOUBLE DEFAULT NULL,
    clientBalanceRisk DOUBLE DEFAULT NULL, taxable CHAR (3) DEFAULT 'Yes',
    obsProcessed CHAR (1) DEFAULT '0', posCashSales CHAR (1) DEFAULT '0',
    supplierInvoiceNumber VARCHAR (255) DEFAULT NULL, purchaseRequestNumber VARCHAR (255) DEFAULT NULL,
    allowLinkInReceivingFromProduction VARCHAR (1) DEFAULT NULL,
    attachedDocument VARCHAR (255) DEFAULT NULL, attachedDocumentName VARCHAR (255) DEFAULT NULL,
    hold_description VARCHAR (255) NOT NULL, shift_id INTEGER, voided BOOLEAN,
    voided_by_salesman_id INTEGER, voided_on_date TEXT, voided_shift_id INTEGER,
    register_number INTEGER);

-- v_35 adds enableFuelSales; v_65, v_71 and v_72 rebuild this table and add the later columns.
CREATE TABLE stock_parameters (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    company_id INTEGER NOT NULL, currency_id INTEGER NOT NULL, purchaseAcc INTEGER DEFAULT NULL,
    purchaseReturnAcc INTEGER DEFAULT NULL, salesAcc INTEGER DEFAULT NULL,
    salesReturnAcc INTEGER DEFAULT NULL, cashFirstCurrAcc INTEGER DEFAULT NULL,
    cashSecondCurrAcc INTEGER DEFAULT NULL, receivedVatAcc INTEGER DEFAULT NULL,
    paidVatAcc INTEGER DEFAULT NULL, nonTaxablePurchaseAcc INTEGER DEFAULT NULL,
    nonTaxablePurchaseReturnAcc INTEGER DEFAULT NULL,
    postdatedCheckFirstCurrAcc INTEGER DEFAULT NULL,
    postdatedCheckSecondCurrAcc INTEGER DEFAULT NULL, vatRegNb VARCHAR (30) DEFAULT NULL,
    vatRate DOUBLE DEFAULT NULL, returnVATRate DOUBLE DEFAULT NULL,
    returnVATFrom VARCHAR (10) DEFAULT NULL, returnVATTill VARCHAR (10) DEFAULT NULL,
    capital VARCHAR (255) DEFAULT NULL, commRegistrationNb VARCHAR (30) DEFAULT NULL,
    financeRegistrationNb VARCHAR (40) DEFAULT NULL, notes VARCHAR (300) DEFAULT NULL,
    rewardPoints VARCHAR (3) DEFAULT 'no', invoiceNbByWarehouse VARCHAR (3) DEFAULT 'no',
    defaultWareh_id INTEGER DEFAULT NULL, defaultCashAcc_id INTEGER DEFAULT NULL,
    defaultSalesman_id INTEGER DEFAULT NULL, showRewardPoints VARCHAR (3) DEFAULT 'no',
    groupRelatedToBrands VARCHAR (3) DEFAULT 'yes', defaultItemBatch VARCHAR (255) DEFAULT NULL,
    defaultCashAccountForCreditPaidInvoice INTEGER DEFAULT NULL,
    showTechnicianInInvoice VARCHAR (1) NOT NULL DEFAULT '0',
    showClientBalanceInInvoice VARCHAR (1) NOT NULL DEFAULT '0',
    showItemCostInInvoice VARCHAR (1) NOT NULL DEFAULT '0',
    printNotesOnInvoice VARCHAR (1) NOT NULL DEFAULT '1',
    hideDiscountOnInvoiceCltCopy VARCHAR (1) NOT NULL DEFAULT '1',
    defaultVatSellPrice VARCHAR (1) DEFAULT '0', nonTaxableSalesAcc INTEGER DEFAULT NULL,
    nonTaxableReturnSaleAcc INTEGER DEFAULT NULL, posCashInvRounding VARCHAR (4) DEFAULT 'none',
    posCashInvRoundingPrecision DOUBLE DEFAULT '0',
    posCashInvoiceFooterNotes VARCHAR (255) DEFAULT NULL,
    posGiftVoucherFooterNotes VARCHAR (255) DEFAULT NULL,
    lc_rounding_positive_account_id INTEGER DEFAULT NULL,
    lc_rounding_negative_account_id INTEGER DEFAULT NULL,
    sc_rounding_positive_account_id INTEGER DEFAULT NULL,
    sc_rounding_negative_account_id INTEGER DEFAULT NULL,
    lc_checks_for_collection_account_id INTEGER DEFAULT NULL,
    sc_checks_for_collection_account_id INTEGER DEFAULT NULL,
    lc_reward_pts_as_discount_account_id INTEGER DEFAULT NULL,
    clientRewardPtsMaturityDays INTEGER DEFAULT NULL,
    clientMinRewardPtsBalForPayment INTEGER DEFAULT NULL,
    rewardPtValForSettlement DOUBLE DEFAULT NULL, salesAmountForRewardPt DOUBLE DEFAULT NULL,
    giftCardItem_id INTEGER DEFAULT NULL, prepaidSalesAccForGiftCard INTEGER DEFAULT NULL,
    allowedDiffInDailyIncome DOUBLE DEFAULT NULL, mixMatchRules VARCHAR (1) NOT NULL DEFAULT '0',
    lotteryItem_id INTEGER, nonscannable_item_id INTEGER, nonscannable_vat_item_id INTEGER);

-- v_35 adds requiredLegalAgeForSales.
CREATE TABLE sub_groups (id INTEGER PRIMARY KEY, company_id INTEGER, group_id INTEGER, name TEXT,
    itemCodePrefix TEXT, underCostSalesAllowed TEXT);

CREATE TABLE user_groups (id INTEGER PRIMARY KEY, name TEXT);

CREATE TABLE user_permissions (id INTEGER PRIMARY KEY, company_id INTEGER, user_id INTEGER,
    action TEXT, permission TEXT, allowed TEXT);

CREATE TABLE user_profiles (id INTEGER PRIMARY KEY, user_id INTEGER, firstName TEXT,
    lastName TEXT, department_id INTEGER);

CREATE TABLE users (id INTEGER PRIMARY KEY, username TEXT, password TEXT);

CREATE TABLE warehouses (id INTEGER PRIMARY KEY, company_id INTEGER, salesAcc INTEGER,
    returnSalesAcc INTEGER, code INTEGER, name TEXT, isPOS TEXT, inactive TEXT,
    inactiveSince TEXT, stockMin TEXT, invoiceNb INTEGER, invoiceReturnNb INTEGER,
    posPhoneNumber TEXT, defaultPosCashAccLc INTEGER, defaultPosCashAccSc INTEGER,
    defaultWarehouse_id INTEGER, transfersUseDefaultZoneBatch TEXT, defaultZone_id INTEGER,
    defaultBatch TEXT, defaultCostcenter_id INTEGER, currencyRate DOUBLE);

CREATE TABLE zones (id INTEGER PRIMARY KEY, company_id INTEGER, warehouse_id INTEGER, name TEXT);

-- Preferences the program reads and no migration inserts. Categories are the pre-v_54 names
-- (v_54 numbers them, v_82/v_83 clean them up). Rows with both flags 0 are kept off the settings
-- screen. YesNo values are compared with lower-case 'yes'. The Fattmerchant rows keep the
-- spelling v_36 renames. LastSyncDate starts at the creation time, since an empty value fails
-- the date parse at login.
INSERT INTO pos_system_preferences (preferenceDescription, preferenceValue, isPreferenceVisibile,
    isValueVisible, notes, preferenceType, functionName, category) VALUES
('DatabaseVersion', '29', 0, 0, 'Version of this database; raised by each migration step.', 'Numeric', NULL, 'Core'),
('POSActive', 'no', 1, 1, 'Whether this POS installation is activated.', 'YesNo', NULL, 'Installation'),
('ApiBaseUrl', '', 1, 1, 'Base URL of the online server.', 'FreeText', NULL, 'Installation'),
('ActivationUsername', '', 1, 1, 'User name used for the activation.', 'FreeText', NULL, 'Installation'),
('ActivationRemarks', '', 1, 1, 'Remarks saved with the activation.', 'FreeText', NULL, 'Installation'),
('IsDemoVersionShouldDenySyncUploadAndDenyCreditCardPayments', 'no', 1, 1, 'If Yes, sales are not uploaded and credit card payments are refused.', 'YesNo', NULL, 'Installation'),
('InventoryAuditActive', 'no', 1, 1, 'If Yes, opening a shift fills the inventory audit of the previous shift.', 'YesNo', NULL, 'Installation'),
('FattMerchantPaymentSolutionActive', 'no', 1, 1, 'If Yes, card payments go through the Fattmerchant terminal.', 'YesNo', NULL, 'Payment Solution'),
('FattMerchantAPI', '', 0, 0, '', 'FreeText', NULL, 'Payment Solution'),
('FattMerchantDefaultCustomer', '', 0, 0, '', 'FreeText', NULL, 'Payment Solution'),
('FattMerchantTerminal', '', 0, 0, '', 'FreeText', NULL, 'Payment Solution'),
('FattMerchantApiBaseUrl', '', 0, 0, '', 'FreeText', NULL, 'Payment Solution'),
('NotifyUsersForSafeDropAfterSalesOf', '0', 1, 1, 'Net cash received in the shift at which the sales screen warns that a safe drop is required.', 'Numeric', NULL, 'Notification'),
('ClientSelectionAllowedOnlyWithBarcodeScannerOnLoyaltyCard', 'no', 1, 1, 'If Yes, a client can only be selected by scanning the loyalty card.', 'YesNo', NULL, 'Barcode Scanner'),
('GiftCardInputAllowedOnlyWithBarcodeScanner', 'no', 1, 1, 'If Yes, gift card numbers can only be entered with the barcode scanner.', 'YesNo', NULL, 'Barcode Scanner'),
('BarcodeScannerID', '', 0, 0, '', 'FreeText', NULL, 'Barcode Scanner'),
('AllowedShortAndOverMargin', '0', 1, 1, 'Cash difference allowed when a shift is closed.', 'Numeric', NULL, 'Shift'),
('ItemSearchInSalesFormAllowed', 'yes', 1, 1, 'Show the item search button in the sales screen.', 'YesNo', NULL, 'Sales'),
('NegativeSalesAllowed', 'yes', 1, 1, 'If Yes, a sale with a negative total can go to payment.', 'YesNo', NULL, 'Sales'),
('NegativeOrderAllowed', 'yes', 1, 1, 'If Yes, an order with a negative total can be saved.', 'YesNo', NULL, 'Sales'),
('GiftCardSalesVisible', 'no', 1, 1, 'Show the gift card sales button.', 'YesNo', NULL, 'Sales'),
('LotterySalesVisible', 'no', 1, 1, 'Show the lottery sales button.', 'YesNo', NULL, 'Sales'),
('LotteryPayoutVisible', 'no', 1, 1, 'Show the lottery payout button.', 'YesNo', NULL, 'Sales'),
('ScratchTicketPayoutVisible', 'no', 1, 1, 'Show the scratch ticket payout button.', 'YesNo', NULL, 'Sales'),
('CorrectionItemSku', '', 1, 1, 'SKU of the correction item.', 'FreeText', NULL, 'Sales'),
('StoreCreditReceiptItemSku', '', 1, 1, 'SKU of the store credit receipt item.', 'FreeText', NULL, 'Sales'),
('StoreCreditOtherPaymentMethod', '', 1, 1, 'Other payment option used for store credit.', 'Combobox', 'LoadOtherPaymentOptions', 'Sales'),
('ShowInvoiceFooter', 'no', 1, 1, 'If Yes, the footer text is printed on receipts.', 'YesNo', NULL, 'Sales Receipt'),
('InvoiceFooterText', '', 1, 1, 'Footer text printed on receipts.', 'FreeText', NULL, 'Sales Receipt'),
('AllowedDaysWithoutInternet', '10', 0, 0, '', 'Numeric', NULL, 'Core'),
('LastSyncDate', strftime('%Y-%m-%d %H:%M:%S', 'now', 'localtime'), 0, 0, '', 'FreeText', NULL, 'Core'),
('LastSyncTime', '', 0, 0, '', 'FreeText', NULL, 'Core'),
('SyncPaused', 'no', 0, 0, '', 'YesNo', NULL, 'Core'),
('rewardPointsActive', '0', 0, 0, '', 'FreeText', NULL, 'Core'),
('rewardPointsActiveAfterDays', '0', 0, 0, '', 'Numeric', NULL, 'Core'),
('minimumRewardPointsBalanceForPayment', '0', 0, 0, '', 'Numeric', NULL, 'Core'),
('rewardPointsPaymentAccountNumber', '', 0, 0, '', 'FreeText', NULL, 'Core');
