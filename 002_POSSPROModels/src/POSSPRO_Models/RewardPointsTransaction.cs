/*
 * Two data holders for reward points: one transaction linked to a company, a cash client and a
 * stock movement header, and a balance split into active and inactive counts.
 */
using System;
namespace POSSPRO_Models
{
    public class RewardPointsTransaction
    {
        public Int64 id { get; set; }
        public Int64 company_id { get; set; }
        public String rewardDate { get; set; }
        public String valueDate { get; set; }
        public Int64 cashClientCode { get; set; }
        public Int64 points { get; set; }
        public Int64 stock_mvtheader_id { get; set; }
        public String notes { get; set; }

        /// <summary>
        /// Numbers start at 0 and strings at "", so no property of a new instance is null; both
        /// date fields are plain text in whatever format callers supply.
        /// </summary>
        public RewardPointsTransaction()
        {
            this.id = 0;
            this.company_id = 0;
            this.cashClientCode = 0;
            this.points = 0;
            this.stock_mvtheader_id = 0;

            this.rewardDate = "";
            this.valueDate = "";
            this.notes = "";
        }
    }

    public class RewardPointsBalanceResponse
    {
        public Int64 active { get; set; }
        public Int64 inactive { get; set; }

        /// <summary>
        /// Both counts start at 0.
        /// </summary>
        public RewardPointsBalanceResponse()
        {
            this.active = 0;
            this.inactive = 0;
        }
    }
}
