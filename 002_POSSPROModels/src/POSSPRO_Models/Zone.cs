/*
 * Plain data record for a zone, linked by id to a company and a warehouse.
 */
using System;

namespace POSSPRO_Models
{
    public class Zone
    {
        public Int64 id { get; set; }
        public Int64 company_id { get; set; }
        public Int64 warehouse_id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Starts every id at zero and the name as an empty string rather than null.
        /// </summary>
        public Zone()
        {
            this.id = 0;
            this.company_id = 0;
            this.warehouse_id = 0;
            this.name = "";
        }
    }
}
