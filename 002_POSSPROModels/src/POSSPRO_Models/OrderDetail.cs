/*
 * Holds one order detail line as a mutable record of identifiers, quantities, prices, discounts
 * and text codes. Its only behaviour is a constructor that sets starting values. Callers read and
 * write the public properties directly. The class checks no ranges, enforces no links between
 * fields and requires no order of assignment.
 */
namespace POSSPRO_Models
{
    /// <summary>
    /// Every property has a public setter, so any code can overwrite a line after it is built.
    /// </summary>
    public class OrderDetail
    {
        public long id { get; set; }
        public long header_id { get; set; }
        public long company_id { get; set; }
        public long item_id { get; set; }
        public long costcenter_id { get; set; }
        public long warehouse_id { get; set; }
        public long zone_id { get; set; }
        public long inOut { get; set; }
        public long transferToWarehouse_id { get; set; }
        public long transferToZone_id { get; set; }
        public long mainLineNbr { get; set; }
        public double qty { get; set; }
        public double unitPriceFC { get; set; }
        public double unitPriceLC { get; set; }
        public double unitPriceSC { get; set; }
        public double costPriceFC { get; set; }
        public double costPriceLC { get; set; }
        public double costPriceSC { get; set; }
        public double recPercentage { get; set; }
        public double discRate { get; set; }
        public double disc1 { get; set; }
        public double disc2 { get; set; }
        public double disc3 { get; set; }
        public double disc4 { get; set; }
        public double disc5 { get; set; }
        public double disc6 { get; set; }
        public double disc7 { get; set; }
        public double disc8 { get; set; }
        public double disc9 { get; set; }
        public double disc10 { get; set; }
        /// <summary>
        /// This nullable discount can be null only if a caller assigns null, because the
        /// constructor starts it at 0.0.
        /// </summary>
        public double? calculatedDisc { get; set; }
        public double origCalcDisc { get; set; }
        public double rewardPoints { get; set; }
        public double vatRate { get; set; }
        public double updatedAvgItemPriceLC { get; set; }
        public double updatedAvgItemPriceSC { get; set; }
        public double updatedAvgItemPriceFC { get; set; }
        /// <summary>
        /// This nullable link starts as null, which leaves a new line unrelated until a caller sets
        /// it.
        /// </summary>
        public long? relatedTo { get; set; }
        public string batch { get; set; }
        public string batchInput { get; set; }
        public string loyaltyCardNumber { get; set; }
        public string giftCardNumber { get; set; }
        public string mmiRuleCode { get; set; }
        public double requiredQty { get; set; }
        public double mixAndMatchPrice { get; set; }
        public long sub_group_id { get; set; }

        /// <summary>
        /// Most numeric assignments here repeat the C# defaults. Only the strings and
        /// calculatedDisc differ from what an object initializer would leave.
        /// </summary>
        public OrderDetail()
        {
            this.id = 0;
            this.header_id = 0;
            this.company_id = 0;
            this.item_id = 0;
            this.costcenter_id = 0;
            this.warehouse_id = 0;
            this.zone_id = 0;
            this.inOut = 0;
            this.transferToWarehouse_id = 0;
            this.transferToZone_id = 0;
            this.mainLineNbr = 0;
            this.qty = 0.0;
            this.unitPriceFC = 0.0;
            this.unitPriceLC = 0.0;
            this.unitPriceSC = 0.0;
            this.costPriceFC = 0.0;
            this.costPriceLC = 0.0;
            this.costPriceSC = 0.0;
            this.recPercentage = 0.0;
            this.discRate = 0.0;
            this.disc1 = 0.0;
            this.disc2 = 0.0;
            this.disc3 = 0.0;
            this.disc4 = 0.0;
            this.disc5 = 0.0;
            this.disc6 = 0.0;
            this.disc7 = 0.0;
            this.disc8 = 0.0;
            this.disc9 = 0.0;
            this.disc10 = 0.0;
            // A new line reports this discount as having a value (HasValue is true) instead of
            // null.
            this.calculatedDisc = 0.0;
            this.origCalcDisc = 0.0;
            this.rewardPoints = 0.0;
            this.vatRate = 0.0;
            this.updatedAvgItemPriceLC = 0.0;
            this.updatedAvgItemPriceSC = 0.0;
            this.updatedAvgItemPriceFC = 0.0;
            this.relatedTo = null;
            // The text fields start empty rather than null, so batch.Length on a fresh instance
            // gives 0 without a null check. Setters can still store null later.
            batch = "";
            batchInput = "";
            loyaltyCardNumber = "";
            giftCardNumber = "";
            mmiRuleCode = "";
            // The integer literal 0 converts implicitly to 0.0 for these double properties.
            requiredQty = 0;
            mixAndMatchPrice = 0;
            sub_group_id = 0;
        }

    }
}
