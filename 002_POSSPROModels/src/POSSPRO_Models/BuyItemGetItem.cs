/*
 * Plain data holder pairing a buy item and quantity with a get item, quantity and discount, with
 * from and to dates held as strings.
 */
namespace POSSPRO_Models
{
    public class BuyItemGetItem
    {
        public long buy_item_id { get; set; }
        public double buy_qty { get; set; }
        public long get_item_id { get; set; }
        public double get_qty { get; set; }
        public double get_discount { get; set; }
        public string fromDate { get; set; }
        public string toDate { get; set; }

        /// <summary>
        /// Starts every number at zero and both dates as empty strings rather than null.
        /// </summary>
        public BuyItemGetItem()
        {
            buy_item_id = 0;
            buy_qty = 0;
            get_item_id = 0;
            get_qty = 0;
            get_discount = 0;
            fromDate = "";
            toDate = "";
        }
    }
}
