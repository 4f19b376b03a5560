/*
 * Data record for one discount and selling-price entry of a company, with optional client, group,
 * brand and item keys, a priority and a date range held as text.
 */
namespace POSSPRO_Models
{
    public class DiscSellpriceMatrix
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public string fromDate { get; set; }
        public string toDate { get; set; }
        public long? client_id { get; set; }
        public long? cash_client_id { get; set; }
        public long? group_id { get; set; }
        public long? sub_group_id { get; set; }
        public long? brand_id { get; set; }
        public long? item_id { get; set; }
        public string itemCode { get; set; }
        public double? discount { get; set; }
        public double? sellingPrice { get; set; }
        public long? priority { get; set; }

        /// <summary>
        /// Sets both ids to zero and the three text fields to empty; the nullable keys, discount,
        /// price and priority are left null.
        /// </summary>
        public DiscSellpriceMatrix()
        {
            this.id = 0;
            this.company_id = 0;
            this.itemCode = "";
            this.fromDate = "";
            this.toDate = "";
        }
    }
}
