/*
 * Holds one line of held sales data as public read-write properties and has no logic of its own.
 * Its only behaviour is the constructor, which gives each property a starting value: 0 for the
 * numbers, null for relatedTo and an empty string for each text property. Other code fills in the
 * values after creating an instance.
 */
using System.Runtime.CompilerServices;
namespace POSSPRO_Models {
    public class SalesDetailHold {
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
        /// <summary>
        /// relatedTo is the only nullable property, so it can hold null as well as 0. Null is a
        /// separate value from an id of 0, whereas every other long here starts at 0.
        /// </summary>
        public long? relatedTo { get; set; }
        /// <summary>
        /// Quantities and prices are double, so fractional amounts are allowed. Sums use binary
        /// floating point and can pick up rounding error: for example, 0.1 + 0.2 gives
        /// 0.30000000000000004, not exactly 0.3.
        /// </summary>
        public double qty { get; set; }
        public double unitPriceFC { get; set; }
        public double unitPriceLC { get; set; }
        public double unitPriceSC { get; set; }
        public double costPriceFC { get; set; }
        public double costPriceLC { get; set; }
        public double costPriceSC { get; set; }
        public double recPercentage { get; set; }
        public double discRate { get; set; }
        /// <summary>
        /// disc1 to disc10 are ten separate properties, not a collection, so code that reads or
        /// sets all of them has to name each one.
        /// </summary>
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
        public double calculatedDisc { get; set; }
        public double origCalcDisc { get; set; }
        public double rewardPoints { get; set; }
        public double vatRate { get; set; }
        public double updatedAvgItemPriceLC { get; set; }
        public double updatedAvgItemPriceSC { get; set; }
        public double updatedAvgItemPriceFC { get; set; }
        public string batch { get; set; }
        public string batchInput { get; set; }
        public string loyaltyCardNumber { get; set; }
        public string giftCardNumber { get; set; }
        public string itemType { get; set; }
        public string negativeQtyReason { get; set; }
        public string mmiRuleCode { get; set; }
        public double requiredQty { get; set; }
        public double mixAndMatchPrice { get; set; }
        public long bundleNumber { get; set; }
        public string bundleName { get; set; }
        /// <summary>
        /// C# already sets long and double properties to 0 and the nullable property to null, so
        /// those assignments only make the starting state explicit. The string assignments are what
        /// change the outcome, because strings would otherwise start as null.
        /// </summary>
        public SalesDetailHold() {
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
            this.qty = 0;
            this.unitPriceFC = 0;
            this.unitPriceLC = 0;
            this.unitPriceSC = 0;
            this.costPriceFC = 0;
            this.costPriceLC = 0;
            this.costPriceSC = 0;
            this.recPercentage = 0;
            this.discRate = 0;
            this.disc1 = 0;
            this.disc2 = 0;
            this.disc3 = 0;
            this.disc4 = 0;
            this.disc5 = 0;
            this.disc6 = 0;
            this.disc7 = 0;
            this.disc8 = 0;
            this.disc9 = 0;
            this.disc10 = 0;
            this.calculatedDisc = 0;
            this.origCalcDisc = 0;
            this.rewardPoints = 0;
            this.vatRate = 0;
            this.updatedAvgItemPriceLC = 0;
            this.updatedAvgItemPriceSC = 0;
            this.updatedAvgItemPriceFC = 0;
            this.requiredQty = 0;
            this.mixAndMatchPrice = 0;
            this.bundleNumber = 0;
            this.relatedTo = null;
            // Each string property starts as "" rather than null, so a new instance can be read
            // with Length or joined into text without a null check.
            this.batch = "";
            this.batchInput = "";
            this.loyaltyCardNumber = "";
            this.giftCardNumber = "";
            this.itemType = "";
            this.negativeQtyReason = "";
            this.mmiRuleCode = "";
            this.bundleName = "";
        }
    }
}
