/*
 * Holds one sales payment as plain properties: long ids, three double amounts and three strings
 * describing the client's payment.
 */
namespace POSSPRO_Models
{
    public class SalesPayment
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public long stock_mvtheader_id { get; set; }
        public long account_id { get; set; }
        public double amountFC { get; set; }
        public double amountSC { get; set; }
        public double amountLC { get; set; }
        public string cltPaymentType { get; set; }
        public string cltPaymentNumber { get; set; }
        public string cltBankName { get; set; }
        /// <summary>
        /// Nullable, so a payment can exist with no credit card payment link; the constructor
        /// leaves it null.
        /// </summary>
        public long? credit_card_payment_id { get; set; }

        /// <summary>
        /// Zeroes every other number and empties every string.
        /// </summary>
        public SalesPayment()
        {
            id = 0;
            company_id = 0;
            stock_mvtheader_id = 0;
            account_id = 0;
            amountFC = 0;
            amountSC = 0;
            amountLC = 0;
            cltPaymentType = "";
            cltPaymentNumber = "";
            cltBankName = "";
        }
    }
}
