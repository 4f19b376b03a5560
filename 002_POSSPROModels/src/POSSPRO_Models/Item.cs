/*
 * Item is a plain data holder for one product record. It carries ids that link the item to its
 * company, group, sub-group, brand, currency and optional lookup levels, along with codes, prices,
 * stock limits, descriptive text and flags held as strings. It has no behaviour beyond its
 * constructor. The constructor gives every number the value 0 and every string the value "", so a
 * newly built Item holds no nulls.
 */
namespace POSSPRO_Models
{
    public class Item
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public long sub_group_id { get; set; }
        public long group_id { get; set; }
        public long brand_id { get; set; }
        public long currency_id { get; set; }
        /// <summary>
        /// These ids are nullable, but the constructor sets them to 0. A null therefore appears
        /// only if a caller assigns one later. Code that reads them may need to handle both 0 and
        /// null.
        /// </summary>
        public long? statistic1_level_id { get; set; }
        public long? statistic2_level_id { get; set; }
        public long? size_id { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Flags such as this one are stored as free strings, not bools. The constructor sets them
        /// to "", so no flag value is defined until a caller assigns one.
        /// </summary>
        public string isActive { get; set; }
        public string name { get; set; }
        public string name2 { get; set; }
        public string itemPattern { get; set; }
        public string machine { get; set; }
        public long? warranty { get; set; }
        public string unit { get; set; }
        /// <summary>
        /// packing is a non-nullable double, unlike most of the other numeric fields here. It can
        /// never be null.
        /// </summary>
        public double packing { get; set; }
        /// <summary>
        /// The stock limits are separate nullable values. Nothing in this class checks that the
        /// minimum stays at or below the maximum.
        /// </summary>
        public long? stockMinimum { get; set; }
        public long? stockMaximum { get; set; }
        public double? factory_price { get; set; }
        public double sellingPriceSc { get; set; }
        public double? minSellingPriceSc { get; set; }
        public string vat { get; set; }
        public double? vatRate { get; set; }
        public string service { get; set; }
        public string codeAsPerSupplier { get; set; }
        public double? weight { get; set; }
        public double? volume { get; set; }
        public double? lastPurchaseCondition { get; set; }
        public double? lastPurchasePrice { get; set; }
        /// <summary>
        /// Each cost figure is kept in three parallel variants, with the suffixes Fc, Sc and Lc.
        /// Nothing in the class keeps the three variants in step.
        /// </summary>
        public double? avCostPriceFc { get; set; }
        public double? avCostPriceSc { get; set; }
        public double? avCostPriceLc { get; set; }
        /// <summary>
        /// The previous average prices sit beside the current ones. Nothing in this class copies
        /// the current values into them; any caller that changes a current value must update these
        /// as well.
        /// </summary>
        public double? previousAvPriceFc { get; set; }
        public double? previousAvPriceSc { get; set; }
        public double? previousAvPriceLc { get; set; }
        public string searchKey { get; set; }
        public string notes { get; set; }
        public string attachedDocument { get; set; }
        public string attachedDocumentName { get; set; }
        public long? country_id { get; set; }
        public string ecommerceVisibility { get; set; }
        public long? minAvailabilityForEcommerce { get; set; }
        public string barCode { get; set; }
        public long? color_id { get; set; }
        public string otherNotes { get; set; }
        public long? statistic3_level_id { get; set; }
        public long? statistic4_level_id { get; set; }
        public long? statistic5_level_id { get; set; }
        /// <summary>
        /// The property name is used exactly as spelled. Any code or mapping that binds by name
        /// must match this spelling.
        /// </summary>
        public string vatIncludedSellPrie { get; set; }
        public string itemPhoto { get; set; }
        public string uomType { get; set; }
        public string uomIsu { get; set; }
        public string isEbt { get; set; }

        /// <summary>
        /// Defaults are assigned one by one. A property added later gets its type's default value
        /// unless a line is added here.
        /// </summary>
        public Item()
        {
            id = 0;
            company_id = 0;
            sub_group_id = 0;
            group_id = 0;
            brand_id = 0;
            currency_id = 0;
            size_id = 0;
            statistic1_level_id = 0;
            statistic2_level_id = 0;
            warranty = 0;
            stockMinimum = 0;
            stockMaximum = 0;
            sellingPriceSc = 0;
            minSellingPriceSc = 0;
            vatRate = 0;
            weight = 0;
            volume = 0;
            lastPurchaseCondition = 0;
            lastPurchasePrice = 0;
            avCostPriceFc = 0;
            avCostPriceSc = 0;
            avCostPriceLc = 0;
            previousAvPriceFc = 0;
            previousAvPriceSc = 0;
            previousAvPriceLc = 0;
            country_id = 0;
            statistic3_level_id = 0;
            statistic4_level_id = 0;
            statistic5_level_id = 0;
            color_id = 0;
            minAvailabilityForEcommerce = 0;
            packing = 0;
            factory_price = 0;

            // Every string property starts as "", so string operations on a new Item's text fields
            // do not meet null.
            name = "";
            code = "";
            isActive = "";
            vat = "";
            name2 = "";
            itemPattern = "";
            machine = "";
            service = "";
            codeAsPerSupplier = "";
            searchKey = "";
            notes = "";
            attachedDocument = "";
            attachedDocumentName = "";
            ecommerceVisibility = "";
            barCode = "";
            otherNotes = "";
            vatIncludedSellPrie = "";
            unit = "";
            itemPhoto = "";
            uomType = "";
            uomIsu = "";
            isEbt = "";
        }
    }
}
