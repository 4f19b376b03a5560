/*
 * A plain data holder for one order detail line: ids linking it to a header, company and item,
 * plus code, description, quantity, unit price, VAT rate and notes.
 */
namespace POSSPRO_Models
{
    public class OrderDetailNonScannableItem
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
        /// Numeric properties are set to zero, which matches the C# default, and the three strings
        /// are set to empty, so a new instance has no null text fields.
        /// </summary>
        public OrderDetailNonScannableItem()
        {
            this.id = 0;
            this.header_id = 0;
            this.company_id = 0;
            this.item_id = 0;
            this.qty = 0;
            this.unitPriceLC = 0;
            this.vatRate = 0;
            this.mainLineNbr = 0;
            this.itemCode = "";
            this.description = "";
            this.notes = "";
        }
    }
}
