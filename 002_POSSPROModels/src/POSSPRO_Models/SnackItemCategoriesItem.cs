/*
 * Mutable data record holding four long identifiers and two text flags, all given defaults by its
 * constructor.
 */
namespace POSSPRO_Models
{
    public class SnackItemCategoriesItem
    {
        public long id { get; set; }
        public long snack_item_categories_id { get; set; }
        public long item_id { get; set; }
        public long printer_setup_id { get; set; }
        public string customizable { get; set; }
        public string autoOpenCustomizationScreen { get; set; }


        /// <summary>
        /// Sets every id to zero and both flags to the text "0" rather than null, so a new instance
        /// carries no null strings.
        /// </summary>
        public SnackItemCategoriesItem()
 {
  id                              = 0;
            snack_item_categories_id        = 0;
            item_id                         = 0;
            printer_setup_id                = 0;
            customizable = "0";
            autoOpenCustomizationScreen = "0";
        }
    }
}
