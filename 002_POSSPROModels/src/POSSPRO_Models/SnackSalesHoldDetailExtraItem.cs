/*
 * A plain data holder of settable long, double and text properties that starts with every number
 * at zero.
 */
namespace POSSPRO_Models
{
    public class SnackSalesHoldDetailExtraItem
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
        /// Sets description to an empty string rather than leaving it null, so reading it before
        /// assignment yields a usable string.
        /// </summary>
        public SnackSalesHoldDetailExtraItem()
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
