/*
 * Version 30 migration step: GetUpdates returns, in order, the names of this class's public
 * methods, and each of those methods returns one SQLite statement as a string. The steps create
 * the pos_pinned_items table, rewrite the notes of two SKU preferences, add the
 * PinnedItemsExpanded and PinnedItemsAllowed preference rows, and hide four existing preferences
 * by setting both visibility flags to '0'. The names are plain strings that the compiler does not
 * check against the methods, so renaming a method without renaming its list entry puts the two out
 * of step.
 */
using System.Linq;

namespace LorroNia.Migration
{
    public class v_30 : MigrationWorker
    {
        /// <summary>
        /// The list has nine names: the table creation first, then preference edits 1 to 8 in
        /// numeric order.
        /// </summary>
        protected override string[] GetUpdates()
        {
            return new[]{ "pos_pinned_items_create",
                "pos_system_preferences_update_1", "pos_system_preferences_update_2", "pos_system_preferences_update_3",
            "pos_system_preferences_update_4", "pos_system_preferences_update_5", "pos_system_preferences_update_6",
            "pos_system_preferences_update_7", "pos_system_preferences_update_8"};
        }

        public string pos_pinned_items_create()
        {
            // itemOrder is nullable, so a pinned row can exist without a position, and category is
            // free text rather than a key into another table. There is no IF NOT EXISTS, so SQLite
            // raises an error if pos_pinned_items already exists.
            return @"CREATE TABLE pos_pinned_items (id INTEGER PRIMARY KEY AUTOINCREMENT UNIQUE NOT NULL, category TEXT NOT NULL, item_id INTEGER NOT NULL, itemOrder INTEGER);";
        }

        public string pos_system_preferences_update_1()
        {
            return @"UPDATE pos_system_preferences SET notes = 'Requires specific user permissions. Specify the SKU for the Store Credit Receipt. When specified, scanning the SKU/UPC for the item will directly forward the users to the payment interface for the store credit receipt.' WHERE preferenceDescription = 'StoreCreditReceiptItemSku';";
        }
        public string pos_system_preferences_update_2()
        {
            return @"UPDATE pos_system_preferences SET notes = 'Requires specific user permissions. Specify the SKU for the Correction Item. When specified, scanning the SKU/UPC for the item will directly forward the users to the payment interface for correction.' WHERE preferenceDescription = 'CorrectionItemSku';";
        }

        public string pos_system_preferences_update_3()
        {
            // PinnedItemsExpanded starts as 'yes' with both visibility flags '0', so it is stored
            // but hidden; the next step adds PinnedItemsAllowed with both flags '1'.
            return @"INSERT INTO pos_system_preferences (preferenceDescription, preferenceValue, isPreferenceVisibile, isValueVisible, notes, preferenceType, category) VALUES('PinnedItemsExpanded', 'yes', '0', '0', '', 'YesNo', 'Sales');";
        }

        public string pos_system_preferences_update_4()
        {
            return @"INSERT INTO pos_system_preferences (preferenceDescription, preferenceValue, isPreferenceVisibile, isValueVisible, notes, preferenceType, category) VALUES ('PinnedItemsAllowed','yes','1','1','Specify If Pinned Items are Allowed in Sales Screen or Not. If Allowed, users will be able to select items directly by clicking on them from the pinned items panel. Management for pinned items requires a separate permission under sales.','YesNo','Sales');";
        }

        public string pos_system_preferences_update_5()
        {
            // Updates 5 to 7 hide ActivationUsername, ActivationRemarks and POSActive, move them
            // to Core and blank their notes. An UPDATE whose WHERE clause matches no row changes
            // nothing and raises no error.
            return @"UPDATE pos_system_preferences SET isPreferenceVisibile = '0', isValueVisible = '0', preferenceType = 'FreeText', category = 'Core', notes = '' WHERE preferenceDescription = 'ActivationUsername';";
        }
        public string pos_system_preferences_update_6()
        {
            return @"UPDATE pos_system_preferences SET isPreferenceVisibile = '0', isValueVisible = '0', preferenceType = 'FreeText', category = 'Core', notes = '' WHERE preferenceDescription = 'ActivationRemarks';";
        }
        public string pos_system_preferences_update_7()
        {
            return @"UPDATE pos_system_preferences SET isPreferenceVisibile = '0', isValueVisible = '0', preferenceType = 'FreeText', category = 'Core', notes = '' WHERE preferenceDescription = 'POSActive';";
        }

        public string pos_system_preferences_update_8()
        {
            // Unlike updates 5 to 7, this step only hides ApiBaseUrl and keeps its type, category
            // and notes.
            return @"UPDATE pos_system_preferences SET isPreferenceVisibile = '0', isValueVisible = '0' WHERE preferenceDescription = 'ApiBaseUrl';";
        }
    }
}
