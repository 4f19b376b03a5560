/*
 * Holds one loyalty card allocation record, linking a card number and date to a client, a
 * referring client and a company, with a numeric active flag.
 */
namespace POSSPRO_Models
{
    public class LoyaltyCardAllocation
    {
        public long id { get; set; }

        public long company_id { get; set; }
        
        public string allocationDate { get; set; }

        public string cardNbr { get; set; }

        public long referrer_client_id { get; set; }

        public long client_id { get; set; }

        public long isActive { get; set; }

        /// <summary>
        /// New instances start with all ids at 0, both strings empty rather than null, and isActive
        /// at 1.
        /// </summary>
        public LoyaltyCardAllocation()
        {
            id = 0;

            company_id = 0;
            
            referrer_client_id = 0;

            client_id = 0;

            isActive = 1;

            allocationDate = "";

            cardNbr = "";
        }
    }


}
