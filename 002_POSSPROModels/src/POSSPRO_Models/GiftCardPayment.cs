/*
 * Records one payment made with a gift card as plain settable properties, tied to a card by
 * cardNumber.
 */
namespace POSSPRO_Models
{
    public class GiftCardPayment
    {

        public long company_id { get; set; }
        public string cardNumber { get; set; }
        public string client_id { get; set; }
        public double amount { get; set; }
        public double scAmount { get; set; }
        public string stock_mvtheader_id { get; set; }
        public string createdOn { get; set; }
        public long id { get; set; }


        /// <summary>
        /// Zeroes the long and double fields and empties the four strings, so no property starts
        /// null.
        /// </summary>
        public GiftCardPayment()
        {
            company_id = 0;
            amount = 0;
            scAmount = 0;
            id = 0;
            cardNumber = "";
            client_id = "";
            stock_mvtheader_id = "";
            createdOn = "";
        }


    }
}
