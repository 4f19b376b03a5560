/*
 * Plain data holder pairing an id and company id with a double discount value.
 */
namespace POSSPRO_Models
{
    public class SalesDiscount
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public double discPerc { get; set; }
        /// <summary>
        /// These zeros equal the C# defaults for these types.
        /// </summary>
        public SalesDiscount()
        {
            id = 0;
            company_id = 0;
            discPerc = 0;
        }
    }
}
