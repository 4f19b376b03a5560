/*
 * Describes one pinned entry tying an item id to a category, with an order value and display text.
 */
using System;

namespace POSSPRO_Models
{
    public class PinnedItem
    {
        public Int64 id { get; set; }
        public string category { get; set; }
        public Int64 item_id { get; set; }
        public Int64 itemOrder { get; set; }
        public string displayNumber { get; set; }

        /// <summary>
        /// Sets every number to zero and every string to empty, so no field starts null.
        /// </summary>
        public PinnedItem()
        {
            this.id = 0;
            this.item_id = 0;
            this.itemOrder = 0;
            this.category = "";
            this.displayNumber = "";
        }
    }
}
