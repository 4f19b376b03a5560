/*
 * A plain data record for one held sales detail line of a non-scannable item, whose constructor
 * sets every number to zero and every string to empty.
 */
namespace POSSPRO_Models
{
    public class SalesDetailNonScannableItemHold
    {
        public long id { get; set; }
        public long header_id { get; set; }
        public long company_id { get; set; }
        public long item_id { get; set; }
        public string itemCode { get; set; }
        public string description { get; set; }
        public double qty { get; set; }
        public double unitPriceLC { get; set; }
        public double vatRate { get; set; }
        public string notes { get; set; }
        public long mainLineNbr { get; set; }

        /// <summary>
        /// Strings start empty rather than null, so itemCode, description and notes can be read
        /// without a null check until something assigns null.
        /// </summary>
        public SalesDetailNonScannableItemHold()
        {
            id = 0;
            header_id = 0;
            company_id = 0;
            item_id = 0;
            qty = 0;
            unitPriceLC = 0;
            vatRate = 0;
            mainLineNbr = 0;
            itemCode = "";
            description = "";
            notes = "";
        }
    }
}
