/*
 * Plain data record holding an id, a header_id and two text fields, all set to zero or empty on
 * construction.
 */
namespace POSSPRO_Models
{
    public class SalesDetailExtra
    {
        public long id { get; set; }

        public long header_id { get; set; }

        public string extraType { get; set; }

        public string extraDetails { get; set; }

        public SalesDetailExtra()
        {
            id = 0;
            header_id = 0;
            // Strings start empty rather than null, so callers can read them unchecked.
            extraType = "";
            extraDetails = ""; 
        }
    }
}
