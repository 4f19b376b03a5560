/*
 * Holds one detail row of a cashout. It links by 64-bit ids to a cashout, a cashout account, an
 * account and a currency, and carries two text fields and three double amounts.
 */
using System;

namespace POSSPRO_Models
{
    public class CashOutDetail
    {
        public Int64 id { get; set; }
        public Int64 cashout_id { get; set; }
        public Int64 cashout_account_id { get; set; }
        public Int64 account_id { get; set; }
        public Int64 currency_id { get; set; }
        public string description { get; set; }
        public string userComments { get; set; }
        public double amountFC { get; set; }
        public double amountSC { get; set; }
        public double amountLC { get; set; }

        /// <summary>
        /// Sets the ids and amounts to zero and the description to empty, so a new detail has id 0
        /// and no nulls in those fields.
        /// </summary>
        public CashOutDetail()
        {
            id = 0;
            cashout_id = 0;
            cashout_account_id = 0;
            account_id = 0;
            currency_id = 0;
            amountFC = 0;
            amountSC = 0;
            amountLC = 0;
            description = string.Empty;
        }
    }
}
