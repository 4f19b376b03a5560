/*
 * Plain data record that links a text description to a snack category item by that item's id.
 */
using System;
namespace POSSPRO_Models
{
    public  class SnackItemCategoriesItemsQuickNote
    {
        public Int64 id { get; set; }
        public Int64 snack_item_categories_items_id { get; set; }
        public String description { get; set; }

        /// <summary>
        /// Starts both ids at zero and the description empty rather than null.
        /// </summary>
        public SnackItemCategoriesItemsQuickNote()
        {
            id = 0;
            snack_item_categories_items_id = 0;
            description = "";
        }
    }
}
