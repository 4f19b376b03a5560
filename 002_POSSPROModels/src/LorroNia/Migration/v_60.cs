/*
 * Adds a SKU preference for a non-taxable miscellaneous item, then renames the existing
 * miscellaneous item SKU preference to a taxable key.
 */
namespace LorroNia.Migration
{
    public class v_60: MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new string[]{"vacuum", "pos_system_preferences_update1", "pos_system_preferences_update2"};
        }
        public string vacuum()
        {
            return "VACUUM; ";
        }
        public string pos_system_preferences_update1()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (6) Sales ', 'FreeText', 'Requires specific user permissions. Specify the SKU for the Non-Taxable Miscellaneous Sales Item.', 1, 1, 'SnackRestaurantNonTaxableMiscellaneousItemSku', 2176);";
        }
        /// <summary>
        /// Changes only the key and the notes, so any SKU already stored in preferenceValue carries
        /// over under the new key. If no row has the old key, the update changes zero rows and
        /// raises no error.
        /// </summary>
        public string pos_system_preferences_update2()
        {
            return "UPDATE pos_system_preferences SET preferenceDescription = 'SnackRestaurantTaxableMiscellaneousItemSku', notes = 'Requires specific user permissions. Specify the SKU for the Taxable Miscellaneous Sales Item.' WHERE preferenceDescription = 'SnackRestaurantMiscellaneousItemSku';";
        }
    }
}
