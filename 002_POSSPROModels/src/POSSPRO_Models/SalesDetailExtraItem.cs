/*
 * Holds a flat record of settable id, line, type, item, quantity and description values, and gives
 * every field a defined starting value on construction.
 */
namespace POSSPRO_Models
{
    public class SalesDetailExtraItem
    {
        public long id { get; set; }

        public long header_id { get; set; }

        public long lineNbr { get; set; }

        public long type { get; set; }


        public string description { get; set; }

        public long item_id { get; set; }

        public double qty { get; set; }

        public double up { get; set; }
        /// <summary>
        /// Every number starts at zero and description starts as an empty string, so a new instance
        /// never carries a null description.
        /// </summary>
        public SalesDetailExtraItem()
        {
            this.id = 0;
            this.header_id = 0;
            this.lineNbr = 0;
            this.type = 0;
            this.item_id = 0;
            this.qty = 0;
            this.up = 0;
            this.description = "";
        }
    }
}
