/*
 * Property bag for one item line that keeps quantity, unit price up, vatRate and three
 * average-cost figures as doubles, and keeps UPC, notes, image and grid text as strings.
 */
namespace POSSPRO_Models
{
    public class NonScannableItemLine
    {
        public string UPC { get; set; }
        public string description { get; set; }
        public double qty { get; set; }
        public bool taxable { get; set; }
        public double up { get; set; }
        public string notes { get; set; }
        public long item_id { get; set; }
        public long mainLineNbr { get; set; }
        public double avCostPriceFc { get; set; }
        public double avCostPriceLc { get; set; }
        public double avCostPriceSc { get; set; }
        public double vatRate { get; set; }
        public string negativeQtyReason { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// UPInGrid is text while up is numeric, and nothing here keeps the two in step.
        /// </summary>
        public string UPInGrid { get; set; }
    }
}
