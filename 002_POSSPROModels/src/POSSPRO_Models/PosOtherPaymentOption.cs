/*
 * Plain data holder for a payment option tied to a company and an account.
 */
namespace POSSPRO_Models
{
   public class PosOtherPaymentOption
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public long account_id { get; set; }
        public string description { get; set; }

        /// <summary>
        /// Zeroes every id and sets the description to empty rather than null.
        /// </summary>
        public PosOtherPaymentOption()
        {
            id = 0;
            company_id = 0;
            account_id = 0;
            description = "";
        }
    }
}
