/*
 * Carries a payment response with every field stored as a string, including the amounts, ids,
 * isCollected flag and date-named fields. Nothing here parses or checks the values, so callers
 * convert them to numbers or dates themselves.
 */
using System;

namespace POSSPRO_Models
{
    public class SquareResponse
    {
        public String id { get; set; }
        public String pUID { get; set; }
        public String provider { get; set; }
        public String company_id { get; set; }
        public String warehouse_id { get; set; }
        public String registerNumber { get; set; }
        /// <summary>
        /// Kept as text, so a value such as "12.50" must be parsed before arithmetic, and an empty
        /// string has to be handled first.
        /// </summary>
        public String amount { get; set; }
        public String tipsAmount { get; set; }
        public String currency_id { get; set; }
        public String account_id { get; set; }
        public String tenderId { get; set; }
        public String transactionId { get; set; }
        public String description { get; set; }
        public String status { get; set; }
        public String isCollected { get; set; }
        public String addedOn { get; set; }
        public String collectedOn { get; set; }

        /// <summary>
        /// Sets every field to an empty string, so no property on a fresh instance is null.
        /// </summary>
        public SquareResponse()
        {
            id = "";
            pUID = "";
            provider = "";
            company_id = "";
            warehouse_id = "";
            registerNumber = "";
            amount = "";
            tipsAmount = "";
            currency_id = "";
            account_id = "";
            tenderId = "";
            transactionId = "";
            description = "";
            status = "";
            isCollected = "";
            addedOn = "";
            collectedOn = "";
        }
    }
}
