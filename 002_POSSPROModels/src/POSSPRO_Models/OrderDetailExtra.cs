/*
 * Holds an id, a parent header_id and two text fields, all starting at zero or empty.
 */
namespace POSSPRO_Models
{
    public class OrderDetailExtra
    {
        public long id { get; set; }
        public long header_id { get; set; }
        public string extraType { get; set; }
        public string extraDetails { get; set; }

        /// <summary>
        /// Strings start empty instead of null, so readers can use them without null checks.
        /// </summary>
        public OrderDetailExtra() {
            id = 0;
            header_id = 0;
            extraType = "";
            extraDetails = "";
        }
    }
}
