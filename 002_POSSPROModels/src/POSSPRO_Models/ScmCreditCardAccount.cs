/*
 * Holds a credit card account record that links a company, currency and account to a card type and
 * provider.
 */
namespace POSSPRO_Models
{
    public class ScmCreditCardAccount
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public string cardType { get; set; }
        public long currency_id { get; set; }
        public long account_id { get; set; }
        public string provider { get; set; }
        /// <summary>
        /// A new instance starts with zero ids and empty rather than null strings.
        /// </summary>
        public ScmCreditCardAccount()
        {
            id = 0;
            company_id = 0;
            currency_id = 0;
            account_id = 0;
            cardType = "";
            provider = "";
        }
    }
}
