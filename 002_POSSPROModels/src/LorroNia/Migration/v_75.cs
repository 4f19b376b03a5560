/*
 * Version 75 migration that vacuums the database and then renames two miscellaneous item SKU
 * preferences by dropping the SnackRestaurant prefix from their keys.
 */
namespace LorroNia.Migration
{
    public class v_75 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{
                "vacuum", "pos_system_preferences_update1", "pos_system_preferences_update2"};
        }
        public string vacuum()
        {
            return @"VACUUM; ";
        }
        public string pos_system_preferences_update1()
        {
            // The rename drops the SnackRestaurant prefix, and the row keeps its value, notes and
            // flags, so any lookup by the old key finds nothing after this step.
            return @"UPDATE pos_system_preferences SET preferenceDescription = 'TaxableMiscellaneousItemSku' WHERE preferenceDescription = 'SnackRestaurantTaxableMiscellaneousItemSku';";
        }
        public string pos_system_preferences_update2()
        {
            return @"UPDATE pos_system_preferences SET preferenceDescription = 'NonTaxableMiscellaneousItemSku' WHERE preferenceDescription = 'SnackRestaurantNonTaxableMiscellaneousItemSku';";
        }

    }
}
