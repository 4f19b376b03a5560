/*
 * Defines one database migration step that tidies the visible rows of pos_system_preferences with
 * two SQL UPDATE statements. GetUpdates lists two method names, and each of those methods only
 * returns its statement as text without running it. The first statement folds category values into
 * a fixed set of one-word labels. The second gives each visible row a listOrder value from its
 * category band and from keywords in preferenceDescription. Because the second statement compares
 * category against exact labels, it only finds rows in the forms the first one writes, and the
 * list puts the cleanup first.
 */
namespace LorroNia.Migration
{
    /// <summary>
    /// Overrides GetUpdates from MigrationWorker; the two public methods below take no arguments
    /// and return SQL strings, and nothing in this class opens a connection or executes them.
    /// </summary>
    public class v_83 : MigrationWorker
    {
        /// <summary>
        /// Each returned string is spelled exactly like one of the public methods of this class,
        /// listed with category cleanup ahead of reordering.
        /// </summary>
        protected override string[] GetUpdates()
        {
            return new[]
            {
                "clean_category_names_first",
                "reorder_all_preferences_by_category_and_importance"
            };
        }

        /// <summary>
        /// The CASE tests run top to bottom and the first match wins; only rows with
        /// isPreferenceVisibile = 1 change. Any category containing one of the eight keywords
        /// becomes that keyword, so a value holding two keywords takes the earlier one: 'Sales
        /// Receipt' becomes 'Sales'. A category containing 'Report' is written back as 'Reports'.
        /// 'Sync' and 'General' match no keyword test and are kept as they are by the IN list.
        /// </summary>
        public string clean_category_names_first()
        {
            // A value that starts with a space and a bracketed number loses that prefix: for ' (9)
            // Misc', INSTR finds ') ' at position 4, SUBSTR starts at 4 + 2 = 6, and the result is
            // 'Misc'. Any other value is only trimmed, so 'Misc ' ends as 'Misc'.
            return @"
				UPDATE pos_system_preferences SET category = 
					CASE 
						-- Standardize Installation category
						WHEN category LIKE '%Installation%' OR category LIKE '% (1) Installation%' THEN 'Installation'
						
						-- Standardize Payment category
						WHEN category LIKE '%Payment%' OR category LIKE '% (2) Payment%' THEN 'Payment'
						
						-- Standardize Notification category
						WHEN category LIKE '%Notification%' OR category LIKE '% (3) Notification%' THEN 'Notification'
						
						-- Standardize Barcode category
						WHEN category LIKE '%Barcode%' OR category LIKE '% (4) Barcode%' THEN 'Barcode'
						
						-- Standardize Shift category
						WHEN category LIKE '%Shift%' OR category LIKE '% (5) Shift%' THEN 'Shift'
						
						-- Standardize Sales category
						WHEN category LIKE '%Sales%' OR category LIKE '% (6) Sales%' THEN 'Sales'
						
						-- Standardize Receipt category
						WHEN category LIKE '%Receipt%' OR category LIKE '% (7) Receipt%' THEN 'Receipt'
						
						-- Standardize Reports category
						WHEN category LIKE '%Report%' OR category LIKE '% (8) Report%' THEN 'Reports'
						
						-- Keep existing clean categories
						WHEN category IN ('Installation', 'Payment', 'Notification', 'Barcode', 'Shift', 'Sales', 'Receipt', 'Reports', 'Sync', 'General') THEN category
						
						-- Clean up any other categories with number prefixes
						WHEN category LIKE ' (%) %' THEN TRIM(SUBSTR(category, INSTR(category, ') ') + 2))
						
						-- Default fallback
						ELSE TRIM(category)
					END
				WHERE isPreferenceVisibile = 1;
			";
        }

        /// <summary>
        /// Reads the labels written by clean_category_names_first and gives each category a numeric
        /// band, in this order: Installation, Payment, Sync, Sales, Shift, Receipt, Reports,
        /// Notification, Barcode. Inside a band, an exact preference name or a keyword picks the
        /// slot, and each category has a catch-all value for rows that match nothing.
        /// </summary>
        public string reorder_all_preferences_by_category_and_importance()
        {
            // Keyword tests run in written order, so a description holding several keywords takes
            // the first one: in Sales, 'TaxOnItem' gets 62 from '%Tax%' rather than 64 from
            // '%Item%'. Rows can share a value; for example, every unnamed Installation preference
            // gets 15, and this statement sets no order among them. A category outside the nine
            // compared labels, such as 'General' or a leftover 'Misc', gets 131.
            return @"
				UPDATE pos_system_preferences SET listOrder = 
					CASE 
						-- INSTALLATION & SETUP (Most Critical - Order 1-20)
						WHEN category = 'Installation' AND preferenceDescription = 'IsDemoVersion' THEN 1
						WHEN category = 'Installation' AND preferenceDescription = 'SnackRestaurantInstallation' THEN 2
						WHEN category = 'Installation' AND preferenceDescription = 'InventoryAuditActive' THEN 3
						WHEN category = 'Installation' AND preferenceDescription = 'GasolineSalesActive' THEN 4
						WHEN category = 'Installation' AND preferenceDescription = 'LoyaltyCardActive' THEN 5
						WHEN category = 'Installation' AND preferenceDescription = 'CreditCardActive' THEN 6
						WHEN category = 'Installation' AND preferenceDescription = 'EBTActive' THEN 7
						WHEN category = 'Installation' AND preferenceDescription = 'ApiBaseUrl' THEN 8
						WHEN category = 'Installation' AND preferenceDescription = 'DatabaseVersion' THEN 9
						WHEN category = 'Installation' AND preferenceDescription = 'ApplicationVersion' THEN 10
						WHEN category = 'Installation' THEN 15
						
						-- PAYMENT SOLUTIONS (Critical for Operations - Order 21-40)
						WHEN category = 'Payment' AND preferenceDescription LIKE '%Payment%' THEN 21
						WHEN category = 'Payment' AND preferenceDescription LIKE '%Square%' THEN 22
						WHEN category = 'Payment' AND preferenceDescription LIKE '%Fattmerchant%' THEN 23
						WHEN category = 'Payment' AND preferenceDescription LIKE '%CreditCard%' THEN 24
						WHEN category = 'Payment' AND preferenceDescription LIKE '%EBT%' THEN 25
						WHEN category = 'Payment' AND preferenceDescription LIKE '%Cash%' THEN 26
						WHEN category = 'Payment' AND preferenceDescription LIKE '%Tip%' THEN 27
						WHEN category = 'Payment' AND preferenceDescription LIKE '%Discount%' THEN 28
						WHEN category = 'Payment' THEN 30
						
						-- SYNC & DATA MANAGEMENT (Important for Data Integrity - Order 41-60)
						WHEN category = 'Sync' AND preferenceDescription = 'SyncIdleTimeout' THEN 41
						WHEN category = 'Sync' AND preferenceDescription LIKE '%Sync%' THEN 42
						WHEN category = 'Sync' AND preferenceDescription LIKE '%Upload%' THEN 43
						WHEN category = 'Sync' AND preferenceDescription LIKE '%Download%' THEN 44
						WHEN category = 'Sync' AND preferenceDescription LIKE '%LastSync%' THEN 45
						WHEN category = 'Sync' AND preferenceDescription = 'SyncPaused' THEN 46
						WHEN category = 'Sync' THEN 50
						
						-- SALES CONFIGURATION (Core Business Logic - Order 61-80)
						WHEN category = 'Sales' AND preferenceDescription LIKE '%Sales%' THEN 61
						WHEN category = 'Sales' AND preferenceDescription LIKE '%Tax%' THEN 62
						WHEN category = 'Sales' AND preferenceDescription LIKE '%Discount%' THEN 63
						WHEN category = 'Sales' AND preferenceDescription LIKE '%Item%' THEN 64
						WHEN category = 'Sales' AND preferenceDescription LIKE '%Category%' THEN 65
						WHEN category = 'Sales' AND preferenceDescription LIKE '%Quantity%' THEN 66
						WHEN category = 'Sales' AND preferenceDescription LIKE '%Price%' THEN 67
						WHEN category = 'Sales' AND preferenceDescription LIKE '%Customer%' THEN 68
						WHEN category = 'Sales' THEN 70
						
						-- SHIFT MANAGEMENT (Daily Operations - Order 81-90)
						WHEN category = 'Shift' AND preferenceDescription LIKE '%Shift%' THEN 81
						WHEN category = 'Shift' AND preferenceDescription LIKE '%Cashier%' THEN 82
						WHEN category = 'Shift' AND preferenceDescription LIKE '%SafeDrop%' THEN 83
						WHEN category = 'Shift' AND preferenceDescription LIKE '%Drawer%' THEN 84
						WHEN category = 'Shift' THEN 85
						
						-- RECEIPT & PRINTING (Customer Experience - Order 91-100)
						WHEN category = 'Receipt' AND preferenceDescription LIKE '%Receipt%' THEN 91
						WHEN category = 'Receipt' AND preferenceDescription LIKE '%Print%' THEN 92
						WHEN category = 'Receipt' AND preferenceDescription LIKE '%Header%' THEN 93
						WHEN category = 'Receipt' AND preferenceDescription LIKE '%Footer%' THEN 94
						WHEN category = 'Receipt' AND preferenceDescription LIKE '%Logo%' THEN 95
						WHEN category = 'Receipt' THEN 96
						
						-- REPORTS & ANALYTICS (Business Intelligence - Order 101-110)
						WHEN category = 'Reports' AND preferenceDescription LIKE '%Report%' THEN 101
						WHEN category = 'Reports' AND preferenceDescription LIKE '%Export%' THEN 102
						WHEN category = 'Reports' AND preferenceDescription LIKE '%Schedule%' THEN 103
						WHEN category = 'Reports' AND preferenceDescription LIKE '%Backup%' THEN 104
						WHEN category = 'Reports' THEN 105
						
						-- NOTIFICATIONS (User Experience - Order 111-120)
						WHEN category = 'Notification' AND preferenceDescription LIKE '%Notification%' THEN 111
						WHEN category = 'Notification' AND preferenceDescription LIKE '%Alert%' THEN 112
						WHEN category = 'Notification' AND preferenceDescription LIKE '%Sound%' THEN 113
						WHEN category = 'Notification' AND preferenceDescription LIKE '%Popup%' THEN 114
						WHEN category = 'Notification' THEN 115
						
						-- BARCODE & HARDWARE (Device Integration - Order 121-130)
						WHEN category = 'Barcode' AND preferenceDescription LIKE '%Barcode%' THEN 121
						WHEN category = 'Barcode' AND preferenceDescription LIKE '%Scanner%' THEN 122
						WHEN category = 'Barcode' AND preferenceDescription LIKE '%Scale%' THEN 123
						WHEN category = 'Barcode' THEN 124
						
						-- GENERAL/MISCELLANEOUS (Everything Else - Order 131+)
						ELSE 131
					END
				WHERE isPreferenceVisibile = 1;
			";
        }
    }
}
