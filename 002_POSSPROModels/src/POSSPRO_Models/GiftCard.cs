/*
 * Holds one gift card's data as plain settable properties: string identifiers and sales date plus
 * double amounts, with no logic of its own.
 */
namespace POSSPRO_Models
{
    public class GiftCard
    {

        public string company_id { get; set; }
        public string saCurrencyId { get; set; }
        public string companyName { get; set; }
        public string cardNumber { get; set; }
        public string salesDate { get; set; }
        public double cardAmount { get; set; }
        public double totalPaid { get; set; }
        public double cardBalance { get; set; }

        /// <summary>
        /// Starts every string at empty and every amount at zero, so a fresh card has no null
        /// property.
        /// </summary>
        public GiftCard()
        {
            cardAmount = 0;
            totalPaid = 0;
            cardBalance = 0;

            company_id = "";
            saCurrencyId = "";
            companyName = "";
            cardNumber = "";
            salesDate = "";
        }
    }
}
