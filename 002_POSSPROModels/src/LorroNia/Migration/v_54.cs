/*
 * Builds the snack/restaurant data model and reorders the system preferences. It creates a
 * category table, a table linking items to categories and printer_setup rows, an add-on table, and
 * three per-item detail tables. It also rebuilds pos_system_preferences with a listOrder column.
 * The later preference steps write listOrder, which exists only after the rebuild, and GetUpdates
 * lists update1 before every one of them. The two new preference rows use the numbered category
 * text, so they group with the rows that update3 renames.
 */
namespace LorroNia.Migration
{
    public class v_54 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[] {
                "vacuum",
                "snack_item_categories_update1",
                "snack_item_categories_items_update1",
                "snack_item_categories_addons_update1",
                "pos_system_preferences_update1",
                "pos_system_preferences_update2",
                "pos_system_preferences_update3",
                "pos_system_preferences_update4",
                "pos_system_preferences_update5",
                "snack_item_categories_items_major_selections_update1",
                "snack_item_categories_items_default_ingredients_update1",
                "snack_item_categories_items_quick_notes_update1",
                "pos_system_preferences_update6"
            };
        }

        public string vacuum() {
            return @"VACUUM;";
        }

        public string snack_item_categories_update1() {
            // onScreenOrder is NOT NULL with no default, so every insert must supply it.
            // AUTOINCREMENT keeps the ids of deleted categories from being handed out again.
            return @"CREATE TABLE snack_item_categories (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, description VARCHAR(255) NOT NULL, onScreenOrder INTEGER NOT NULL);";
        }

        public string snack_item_categories_items_update1() {
            // id is INTEGER PRIMARY KEY without AUTOINCREMENT, so when no id is given SQLite uses
            // one more than the largest current id, and it can reuse a deleted highest id. For
            // example, with ids 1 to 5, deleting 5 lets the next insert get 5 again. None of the
            // id columns has a REFERENCES clause, so the database doesn't check that the category,
            // item or printer_setup row exists.
            return @"CREATE TABLE snack_item_categories_items ( id INTEGER NOT NULL PRIMARY KEY, snack_item_categories_id INTEGER NOT NULL, item_id INTEGER NOT NULL, printer_setup_id INTEGER NOT NULL, customizable CHAR(1) NOT NULL, autoOpenCustomizationScreen CHAR(1) NOT NULL);";
        }

        public string snack_item_categories_addons_update1() {
            // Follows the same id rule as snack_item_categories_items. Its two id columns are
            // unchecked links as well.
            return @"CREATE TABLE snack_item_categories_addons ( id INTEGER NOT NULL PRIMARY KEY, snack_item_categories_id INTEGER NOT NULL, item_id INTEGER NOT NULL);";
        }

        public string pos_system_preferences_update1() {
            // Rebuilds pos_system_preferences by copy, drop and recreate, which adds listOrder and
            // makes preferenceDescription UNIQUE NOT NULL. Foreign-key enforcement is off during
            // the swap so the drop trips no references. Any leftover temporary copy is dropped
            // first so the CREATE ... AS SELECT can't clash. The copy-back names ten old columns,
            // which the old table must have, and leaves out listOrder, so existing rows get NULL
            // there until update2 fills them. Duplicate old descriptions make the copy-back fail
            // on UNIQUE. The indexes are recreated because DROP TABLE removed them.
            return @"PRAGMA foreign_keys = 0;DROP TABLE IF EXISTS sqlitestudio_temp_table;CREATE TABLE sqlitestudio_temp_table AS SELECT * FROM pos_system_preferences;DROP TABLE pos_system_preferences;CREATE TABLE pos_system_preferences (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, preferenceDescription VARCHAR (255) UNIQUE NOT NULL, preferenceValue VARCHAR (500), isPreferenceVisibile INTEGER NOT NULL, isValueVisible INTEGER NOT NULL, notes TEXT, preferenceType TEXT NOT NULL, functionName TEXT, table_id INTEGER, category TEXT NOT NULL, listOrder INTEGER);INSERT INTO pos_system_preferences ( id, preferenceDescription, preferenceValue, isPreferenceVisibile, isValueVisible, notes, preferenceType, functionName, table_id, category) 	SELECT id, preferenceDescription, preferenceValue, isPreferenceVisibile, isValueVisible, notes, preferenceType, functionName, table_id, category	FROM sqlitestudio_temp_table;DROP TABLE sqlitestudio_temp_table;CREATE INDEX pos_system_preferences_id_idx ON pos_system_preferences (id);CREATE INDEX pos_system_preferences_preferenceDescription_idx ON pos_system_preferences (preferenceDescription);CREATE INDEX pos_system_preferences_preferenceValue_idx ON pos_system_preferences ( preferenceValue);PRAGMA foreign_keys = 1;";
        }
        public string pos_system_preferences_update2() {
            // Gives existing preferences a display order in steps of 100. This leaves gaps such as
            // 450 and 1201, which update6 and update5 fill later in this migration. Each UPDATE
            // matches one preferenceDescription exactly: a description that isn't present changes
            // no rows and raises no error, and rows not named here keep listOrder NULL.
            return "UPDATE pos_system_preferences SET listOrder = 100 WHERE preferenceDescription = 'IsDemoVersionShouldDenySyncUploadAndDenyCreditCardPayments'; UPDATE pos_system_preferences SET listOrder = 200 WHERE preferenceDescription = 'NotifyUsersForSafeDropAfterSalesOf'; UPDATE pos_system_preferences SET listOrder = 300 WHERE preferenceDescription = 'ClientSelectionAllowedOnlyWithBarcodeScannerOnLoyaltyCard'; UPDATE pos_system_preferences SET listOrder = 400 WHERE preferenceDescription = 'GiftCardInputAllowedOnlyWithBarcodeScanner'; UPDATE pos_system_preferences SET listOrder = 500 WHERE preferenceDescription = 'FattmerchantPaymentSolutionActive'; UPDATE pos_system_preferences SET listOrder = 600 WHERE preferenceDescription = 'PrintFattmerchantReceiptOnTerminal'; UPDATE pos_system_preferences SET listOrder = 700 WHERE preferenceDescription = 'VerifonePaymentSolutionActive'; UPDATE pos_system_preferences SET listOrder = 800 WHERE preferenceDescription = 'VerifoneTrainingMode'; UPDATE pos_system_preferences SET listOrder = 900 WHERE preferenceDescription = 'LogVerifoneRequestsAndResponses'; UPDATE pos_system_preferences SET listOrder = 1000 WHERE preferenceDescription = 'AllowedShortAndOverMargin'; UPDATE pos_system_preferences SET listOrder = 1100 WHERE preferenceDescription = 'InventoryAuditActive'; UPDATE pos_system_preferences SET listOrder = 1200 WHERE preferenceDescription = 'SnackRestaurantInstallation'; UPDATE pos_system_preferences SET listOrder = 1300 WHERE preferenceDescription = 'TouchScreenKeyboardsVisible'; UPDATE pos_system_preferences SET listOrder = 1400 WHERE preferenceDescription = 'ItemSearchInSalesFormAllowed'; UPDATE pos_system_preferences SET listOrder = 1500 WHERE preferenceDescription = 'NegativeSalesAllowed'; UPDATE pos_system_preferences SET listOrder = 1600 WHERE preferenceDescription = 'PinnedItemsAllowed'; UPDATE pos_system_preferences SET listOrder = 1700 WHERE preferenceDescription = 'GiftCardSalesVisible'; UPDATE pos_system_preferences SET listOrder = 1800 WHERE preferenceDescription = 'LotterySalesVisible'; UPDATE pos_system_preferences SET listOrder = 1900 WHERE preferenceDescription = 'LotteryPayoutVisible'; UPDATE pos_system_preferences SET listOrder = 2000 WHERE preferenceDescription = 'ScratchTicketPayoutVisible'; UPDATE pos_system_preferences SET listOrder = 2100 WHERE preferenceDescription = 'CorrectionItemSku'; UPDATE pos_system_preferences SET listOrder = 2200 WHERE preferenceDescription = 'StoreCreditReceiptItemSku'; UPDATE pos_system_preferences SET listOrder = 2300 WHERE preferenceDescription = 'StoreCreditOtherPaymentMethod'; UPDATE pos_system_preferences SET listOrder = 2400 WHERE preferenceDescription = 'OpenDrawerPassword'; UPDATE pos_system_preferences SET listOrder = 2500 WHERE preferenceDescription = 'OpenDrawerAfterEachSalesIfNoReceiptPrinted'; UPDATE pos_system_preferences SET listOrder = 2600 WHERE preferenceDescription = 'LogSalesPayments'; UPDATE pos_system_preferences SET listOrder = 2700 WHERE preferenceDescription = 'ShowInvoiceFooter'; UPDATE pos_system_preferences SET listOrder = 2800 WHERE preferenceDescription = 'InvoiceFooterText'; UPDATE pos_system_preferences SET listOrder = 2900 WHERE preferenceDescription = 'InvoiceFooterImage'; UPDATE pos_system_preferences SET listOrder = 3000 WHERE preferenceDescription = 'FooterImageLeftPadding(pt)'; UPDATE pos_system_preferences SET listOrder = 3100 WHERE preferenceDescription = 'ShowNegativeInventoryOfSoldItemsOnXReading';";
        }

        public string pos_system_preferences_update3() {
            // Prefixes the eight known categories with a number in parentheses, padded by a space
            // on each side, so that sorting the category text gives (1) to (8) in order. Matching
            // uses the exact old text with SQLite's default case-sensitive comparison, so a
            // differently spelled category, or any other category, stays as it was.
            return "UPDATE pos_system_preferences SET category = ' (1) Installation ' WHERE category = 'Installation'; UPDATE pos_system_preferences SET category = ' (2) Payment Solution ' WHERE category = 'Payment Solution'; UPDATE pos_system_preferences SET category = ' (3) Notification ' WHERE category = 'Notification'; UPDATE pos_system_preferences SET category = ' (4) Barcode Scanner ' WHERE category = 'Barcode Scanner'; UPDATE pos_system_preferences SET category = ' (5) Shift ' WHERE category = 'Shift'; UPDATE pos_system_preferences SET category = ' (6) Sales ' WHERE category = 'Sales'; UPDATE pos_system_preferences SET category = ' (7) Sales Receipt ' WHERE category = 'Sales Receipt'; UPDATE pos_system_preferences SET category = ' (8) Reports ' WHERE category = 'Reports'; ";
        }
        public string pos_system_preferences_update4() {
            // Moves these two rows into the Installation group whatever category they had, because
            // the match is on preferenceDescription. For example, SnackRestaurantInstallation,
            // inserted under 'Sales' in v_53 and renamed to ' (6) Sales ' by update3, ends up in '
            // (1) Installation '.
            return "UPDATE pos_system_preferences SET category = ' (1) Installation ' WHERE preferenceDescription = 'SnackRestaurantInstallation'; UPDATE pos_system_preferences SET category = ' (1) Installation ' WHERE preferenceDescription = 'TouchScreenKeyboardsVisible'; ";
        }

        public string pos_system_preferences_update5() {
            // Uses the renamed category text and listOrder 1201, so this Combobox row sorts right
            // after SnackRestaurantInstallation at 1200. No preferenceValue is given, so it starts
            // as NULL.
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder, functionName) VALUES(' (1) Installation ', 'Combobox', 'When Selected, Snack/Restaurant AddOn Items Definition Form will only show items belonging to the selected group.', 1, 1, 'SnackRestaurantAddOnItemGroup', 1201, 'LoadItemGroups');";
        }
        public string snack_item_categories_items_major_selections_update1() {
            // Each major selection, default ingredient or quick note row points at a
            // snack_item_categories_items row through an unchecked snack_item_categories_items_id.
            // v_55 adds an index on that column in all three tables.
            return @"CREATE TABLE snack_item_categories_items_major_selections (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, snack_item_categories_items_id INTEGER NOT NULL, description VARCHAR(255) NOT NULL);";
        }
        public string snack_item_categories_items_default_ingredients_update1() {
            return @"CREATE TABLE snack_item_categories_items_default_ingredients (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, snack_item_categories_items_id INTEGER NOT NULL, description VARCHAR(255) NOT NULL);";
        }
        public string snack_item_categories_items_quick_notes_update1() {
            return @"CREATE TABLE snack_item_categories_items_quick_notes (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, snack_item_categories_items_id INTEGER NOT NULL, description VARCHAR(255) NOT NULL);";
        }
        public string pos_system_preferences_update6() {
            // listOrder 450 places this row between the preferences that update2 sets to 400 and
            // 500. Its category text matches the ' (2) Payment Solution ' name that update3
            // produces.
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (2) Payment Solution ', 'YesNo', 'yes', 'If Yes, Credit Card Refunds are not allowed. Only Cash Refunds will be allowed.', 1, 1, 'CreditCardRefundsAllowed', 450);";
        }
    }
}
