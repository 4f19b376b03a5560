/*
 * Plain data holders for bundles: BundleItem ties one item to a bundle with a quantity, a discount
 * and an end date kept as text, and Bundle holds a name, its items as one string and two prices.
 */
namespace POSSPRO_Models
{
    public class BundleItem
    {
        public long id { get; set; }
        public long bundle_id { get; set; }
        public long item_id { get; set; }
        public string bundleName { get; set; }
        public double qty {get; set; }
        public double discount { get; set; }
        public string tillDate { get; set; }

        /// <summary>
        /// Sets each field except bundleName, which stays null until assigned.
        /// </summary>
        public BundleItem()
        {
            id = 0;
            bundle_id = 0;
            item_id = 0;
            qty = 0;
            discount = 0;
            tillDate = "";
        }
    }

    public class Bundle
    {
        public long id { get; set; }
        public string BundleName { get; set; }
        public string Items { get; set; }
        public double OriginalPrice { get; set; }
        public double BundlePrice { get; set; }

        /// <summary>
        /// Every number starts at zero and every string at empty, so no field is null.
        /// </summary>
        public Bundle()
        {
            id = 0;
            OriginalPrice = 0;
            BundlePrice = 0;
            BundleName = "";
            Items = "";
        }
    }
}
