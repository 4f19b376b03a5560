/*
 * Holds one mix-and-match pricing entry for an item: the quantity needed, the price that applies,
 * a rule code and a date range.
 */
using Microsoft.SqlServer.Server;

namespace POSSPRO_Models
{
    public class MixAndMatchItem
    {
        public long id { get; set; }
        public string mmiRuleCode { get; set; }
        public long item_id { get; set; }
        public double requiredQty { get; set; }
        public double mixAndMatchPrice { get; set; }
        /// <summary>
        /// The dates are kept as text, with no format enforced here.
        /// </summary>
        public string fromDate { get; set; }
        public string toDate { get; set; }

        /// <summary>
        /// Starts every string as empty rather than null and every number at zero.
        /// </summary>
        public MixAndMatchItem()
        {
            id = 0;
            item_id = 0;
            requiredQty = 0;
            mixAndMatchPrice = 0;
            mmiRuleCode = "";
            fromDate = ""; 
            toDate = ""; 

        }
    }
}
