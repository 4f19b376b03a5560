/*
 * Plain data record holding long ids for a zone, a pump nozzle item, an item and a warehouse, plus
 * a double ratio, with no validation.
 */
namespace POSSPRO_Models
{
    public class GasolinePumpMixedItem
    {
        public long id { get; set; }
        public long zone_id { get; set; }
        public long pump_nozzle_item_id { get; set; }
        public long item_id { get; set; }
        public double ratio { get; set; }
        public long pos_warehouse_id { get; set; }
        /// <summary>
        /// Every field starts at zero, so an id that is never assigned reads as 0.
        /// </summary>
        public GasolinePumpMixedItem()
        {
            id = 0;
            item_id = 0;
            zone_id = 0;
            pump_nozzle_item_id = 0;
            zone_id=0;
            ratio = 0;
            pos_warehouse_id = 0;
        }
    }
}
