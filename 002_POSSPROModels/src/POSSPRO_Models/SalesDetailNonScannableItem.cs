/*
 * Plain data record for one sale detail line, holding ids linking it to a header, company and
 * item, plus code, description, quantity, unit price, VAT rate, notes and a main line number.
 */
namespace POSSPRO_Models {
    public class SalesDetailNonScannableItem {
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

        #region Is Non Scannable Item
        public long mainLineNbr { get; set; }
        #endregion

        /// <summary>
        /// Zeroes every numeric property and sets every string to empty, so a new instance never
        /// carries null text.
        /// </summary>
        public SalesDetailNonScannableItem() {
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
