/*
 * Data holder with three long identifiers pairing an item_id with a snack_item_categories_id
 * record.
 */
namespace POSSPRO_Models
{
    public class SnackItemCategoriesAddOn
    {
        /// <summary>
        /// Sets every identifier to zero, the same as long's default value.
        /// </summary>
        public SnackItemCategoriesAddOn()
        {
            id = 0;
            snack_item_categories_id = 0;
            item_id = 0;
        }

        public long id { get; set; }
        public long snack_item_categories_id { get; set; }
        public long item_id { get; set; }

    }
}
