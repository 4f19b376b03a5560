/*
 * Plain data record pairing an id and parent item id with a description.
 */
namespace POSSPRO_Models
{
    public class SnackItemCategoriesItemsMajorSelection
    {
        public long id { get; set; }
        public long snack_item_categories_items_id { get; set; }
        public string description { get; set; }
        public SnackItemCategoriesItemsMajorSelection()
        {
            // New instances start at zero ids and an empty, non-null description.
            id = 0;
            snack_item_categories_items_id = 0;
            description = "";
        }
    }      
}
