/*
 * Plain data holder for a snack category: id, description text and an on-screen ordering number.
 */
namespace POSSPRO_Models
{
    public class SnackItemCategory
    {
        public long id { get; set; }
        public string description { get; set; }
        public long onScreenOrder { get; set; }

        public SnackItemCategory()
        {
            id = 0;
            onScreenOrder = 0;
            // Starts as empty text rather than null until a caller assigns it.
            description = "";
        }
    }
}
