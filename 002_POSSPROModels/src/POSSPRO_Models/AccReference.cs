/*
 * Data record that pairs an id and a company id with a text description.
 */
namespace POSSPRO_Models
{
    public class AccReference
    {
        public long id { get; set; }

        public long company_id { get; set; }

        public string description { get; set; }

        /// <summary>
        /// Starts both ids at zero and the description as an empty string rather than null.
        /// </summary>
        public AccReference()
        {
            id = 0;
            company_id = 0;
            description = "";
        }
    }
}
