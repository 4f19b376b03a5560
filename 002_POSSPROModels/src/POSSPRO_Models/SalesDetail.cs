/*
 * Holds one sales line as a plain set of settable properties with no behaviour of its own: ids,
 * quantity, FC, LC and SC prices, ten discount slots, and card, batch and bundle data. Every
 * string property starts empty and relatedTo starts null.
 */
using System.Data.SqlClient;
using LorroNia;

namespace POSSPRO_Models
{
    public class SalesDetail
    {
        #region Properties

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
        /// <summary>
        /// SalesPrint's snack receipt query keeps only rows whose mainLineNbr column is non-zero,
        /// and it ties extra items to their parent line through it.
        /// </summary>
        public long mainLineNbr { get; set; }
        public double qty { get; set; }
        public double unitPriceFC { get; set; }
        public double unitPriceLC { get; set; }
        public double unitPriceSC { get; set; }
        public double costPriceFC { get; set; }
        public double costPriceLC { get; set; } = 0;
        public double costPriceSC { get; set; }
        public double recPercentage { get; set; } = 0;
        public double discRate { get; set; } = 0;
        /// <summary>
        /// The receipt SQL in SalesPrint uses a disc1 column as a percentage off qty times
        /// unitPriceSC, and in one mode only when disc2 is non-zero.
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
        /// <summary>
        /// This is nullable but starts at 0, so it is null only when a caller assigns null.
        /// </summary>
        public double? calculatedDisc { get; set; } = 0;
        public double origCalcDisc { get; set; } = 0;
        public double rewardPoints { get; set; } = 0;
        public double vatRate { get; set; } = 0;
        public double updatedAvgItemPriceLC { get; set; } = 0;
        public double updatedAvgItemPriceSC { get; set; } = 0;
        public double updatedAvgItemPriceFC { get; set; } = 0;
        public string batch { get; set; } = "";
        public string batchInput { get; set; } = "";
        public string loyaltyCardNumber { get; set; } = "";
        public string giftCardNumber { get; set; } = "";
        /// <summary>
        /// The other ids default to 0, but this one starts null, so an unset link can be told apart
        /// from 0.
        /// </summary>
        public long? relatedTo { get; set; } = null;
        public string mmiRuleCode { get; set; } = "";
        public double requiredQty { get; set; }
        public double mixAndMatchPrice { get; set; }
        public long sub_group_id { get; set; } = 0;

        /// <summary>
        /// Indicates if the item in this sales receipt line has changed, this indicator is used by the kitchen printouts ONLY
        /// </summary>
        public string hasChanges { get; set; } = "";

        /// <summary>
        /// Parent Bundle SalesDetail ID if this sales detail forms part of a sales bundle package or set
        /// </summary>
        public long bundleNumber { get; set; } = 0;

        /// <summary>
        /// Parent Bundle package or set name
        /// </summary>
        public string bundleName { get; set; } = "";
        #endregion
    }
}
