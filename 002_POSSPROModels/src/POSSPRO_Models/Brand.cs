/*
 * Holds one brand record with identifiers, text fields and two optional numbers; a new instance
 * starts with zeros and empty strings.
 */
using POSSPRO_Models;
using System;

namespace POSSPRO_Models
{

    public class Brand
    {
        public Int64 id { get; set; }
        public Int64 company_id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string logo { get; set; }
        public string obs { get; set; }

        /// <summary>
        /// The constructor leaves these two null, so null means no value was set.
        /// </summary>
        public double? rewardPoints { get; set; }
        public double? obsCut { get; set; }

        public Brand()
        {
            id = 0;
            company_id = 0;
            code = "";
            name = "";
            logo = "";
            obs = "";
        }
    }
}
