/*
 * Holds the values of one detail line as public get/set properties, and its constructor gives each
 * one a defined starting value; the class does no calculation or checking of its own.
 */
namespace POSSPRO_Models
{
    public class SnackSalesHoldDetail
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
        /// <summary>
        /// This is the only long property that can be null, and the constructor leaves it null
        /// rather than zero, so code that reads it must handle a missing value.
        /// </summary>
        public long? relatedTo { get; set; }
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
        /// Although this is nullable, the constructor sets it to 0, so a new instance only holds
        /// null here after a caller assigns null.
        /// </summary>
        public double? calculatedDisc { get; set; }
        public double origCalcDisc { get; set; }
        public double rewardPoints { get; set; }
        public double vatRate { get; set; }
        public double updatedAvgItemPriceLC { get; set; }
        public double updatedAvgItemPriceSC { get; set; }
        public double updatedAvgItemPriceFC { get; set; }
        /// <summary>
        /// Every string property starts as an empty string instead of the default null.
        /// </summary>
        public string batch { get; set; }
        public string batchInput { get; set; }
        public string loyaltyCardNumber { get; set; }
        public string giftCardNumber { get; set; }
        public string mmiRuleCode { get; set; }
        public double requiredQty { get; set; }
        public double mixAndMatchPrice { get; set; }
        public long sub_group_id { get; set; }
        /// <summary>
        /// Typed as a string, not a bool, and starts empty like the other strings.
        /// </summary>
        public string hasChanges { get; set; }

        /// <summary>
        /// The zero assignments only repeat the defaults that long and double fields already have.
        /// The assignments that change the starting state are the strings, which would otherwise be
        /// null, and calculatedDisc, which would otherwise be null.
        /// </summary>
        public SnackSalesHoldDetail()
        {
            id = 0;
            header_id = 0;
            company_id = 0;
            item_id = 0;
            costcenter_id = 0;
            warehouse_id = 0;
            zone_id = 0;
            inOut = 0;
            transferToWarehouse_id = 0;
            transferToZone_id = 0;
            mainLineNbr = 0;
            qty = 0;
            unitPriceFC = 0;
            unitPriceLC = 0;
            unitPriceSC = 0;
            costPriceFC = 0;
            costPriceLC = 0;
            costPriceSC = 0;
            recPercentage = 0;
            discRate = 0;
            disc1 = 0;
            disc2 = 0;
            disc3 = 0;
            disc4 = 0;
            disc5 = 0;
            disc6 = 0;
            disc7 = 0;
            disc8 = 0;
            disc9 = 0;
            disc10 = 0;
            calculatedDisc = 0;
            origCalcDisc = 0;
            rewardPoints = 0;
            vatRate = 0;
            updatedAvgItemPriceLC = 0;
            updatedAvgItemPriceSC = 0;
            updatedAvgItemPriceFC = 0;
            // Because the strings start empty, callers can use string members on a new instance
            // without a null check, until something assigns null.
            batch = "";
            batchInput = "";
            loyaltyCardNumber = "";
            giftCardNumber = "";
            // These assignments follow a different order from the declarations. The order has no
            // effect, because no assignment reads another property.
            relatedTo = null;
            hasChanges = "";
            mmiRuleCode = "";
            requiredQty = 0;
            mixAndMatchPrice = 0;
            sub_group_id = 0;
        }
    }
}
