/*
 * Data record for one salesman, with ids, a name and an optional commission.
 */
namespace POSSPRO_Models
{
    public class Salesman
    {
        public long id { get; set; }
        public long company_id { get; set; }

        public long? user_id { get; set; }

        public string name { get; set; }

        public long? commission { get; set; }

        /// <summary>
        /// Starts with zero ids and an empty name, while user_id and commission stay null.
        /// </summary>
        public Salesman()
        {
            id = 0;
            company_id = 0;
            name = "";
        }
    }
}
