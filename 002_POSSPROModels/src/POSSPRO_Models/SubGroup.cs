/*
 * Holds one sub-group record linked to a company and a group; the constructor sets zero and
 * empty-string defaults.
 */
namespace POSSPRO_Models
{
    public class SubGroup
    {
        /// <summary>
        /// Every string starts empty rather than null, while requiredLegalAgeForSales is left null.
        /// </summary>
        public SubGroup()
        {
            id = 0;
            company_id = 0;
            group_id = 0;
            name = "";
            itemCodePrefix = "";
            underCostSalesAllowed = "";
        }

        public long id { get; set; }
        public long company_id { get; set; }
        public long group_id { get; set; }
        public string name { get; set; }
        public string itemCodePrefix { get; set; }
        public string underCostSalesAllowed { get; set; }
        /// <summary>
        /// Null here means no value is set.
        /// </summary>
        public long? requiredLegalAgeForSales { get; set; }
    }
}
