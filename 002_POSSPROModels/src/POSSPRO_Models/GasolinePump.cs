/*
 * Holds a gasoline pump record: its id, a description, and the ids of its linked item, zone and
 * POS warehouse.
 */
namespace POSSPRO_Models {
    public class GasolinePump {


        public long id { get; set; }
        public string description { get; set; }

        public long item_id { get; set; }



        public long zone_id { get; set; }



        public long pos_warehouse_id { get; set; }




        /// <summary>
        /// Starts every id at zero and the description as an empty string, so no property begins
        /// null.
        /// </summary>
        public GasolinePump() {
            id = 0;
            item_id = 0;
            zone_id = 0;
            description = "";
            pos_warehouse_id = 0;
        }




    }








}
