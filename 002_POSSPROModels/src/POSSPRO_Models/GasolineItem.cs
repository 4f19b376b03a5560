/*
 * Holds one gasoline item's cash and credit prices, each with a served variant, linked to a
 * company and an item by their ids.
 */
using System.Data.SQLite;
using System.Windows;

namespace POSSPRO_Models
{
    public class GasolineItem
    {
        public long id { get; set; }

        public long company_id { get; set; }

        public long item_id { get; set; }

        public double cashPrice { get; set; }

        public double creditPrice { get; set; }

        public double servedCashPrice { get; set; }

        public double serverCreditPrice { get; set; }

        public string isMixed { get; set; }

        /// <summary>
        /// Sets every id and price to zero and isMixed to an empty string, so a new item never
        /// holds null.
        /// </summary>
        public GasolineItem()
        {
            this.id = 0;
            this.company_id = 0;
            this.item_id = 0;
            this.cashPrice = 0;
            this.creditPrice = 0;
            this.servedCashPrice = 0;
            this.serverCreditPrice = 0;
            this.isMixed = "";
        }
        
    }
}
