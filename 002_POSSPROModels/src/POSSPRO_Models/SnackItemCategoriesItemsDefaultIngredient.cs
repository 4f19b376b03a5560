/*
 * Plain data record pairing an ingredient description with two long ids; the constructor zeroes
 * both ids and blanks the description.
 */
namespace POSSPRO_Models {
    public class SnackItemCategoriesItemsDefaultIngredient {
        public long id { get; set; }
        public long snack_item_categories_items_id { get; set; }
        public string description { get; set; }

        public SnackItemCategoriesItemsDefaultIngredient()
        {
            id = 0;
            snack_item_categories_items_id = 0;
            // Starts empty rather than null, so description is non-null until a caller assigns
            // null.
            description = "";
        }
    }
}
