/*
 * Holds one currency record as a plain object with public settable properties: ids, a code, two
 * descriptions and an accepted range.
 */
namespace POSSPRO_Models
{
    public class Currency
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string nativeDescription { get; set; }
        public double acceptedRange { get; set; }

        /// <summary>
        /// Starts every number at zero and every string as empty, so no property begins as null.
        /// </summary>
        public Currency()
        {
            id = 0;
            company_id = 0;
            acceptedRange = 0;
            code = "";
            description = "";
            nativeDescription = "";
        }
    }
}
