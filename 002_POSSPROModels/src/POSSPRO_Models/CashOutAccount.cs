/*
 * Plain data record tying a company, warehouse and account id to a description and a cash-out type
 * text.
 */
namespace POSSPRO_Models
{
    public class CashOutAccount
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public long warehouse_id { get; set; }
        public long account_id { get; set; }
        public string description { get; set; }
        public string cashoutType { get; set; }

        /// <summary>
        /// Starts every id at zero and both strings empty, so a fresh instance never holds null
        /// text.
        /// </summary>
        public CashOutAccount()
        {
            id = 0;
            company_id = 0;
            warehouse_id = 0;
            account_id = 0;
            description = "";
            cashoutType = "";
        }
    }
}
