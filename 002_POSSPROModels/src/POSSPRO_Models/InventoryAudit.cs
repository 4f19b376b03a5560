/*
 * Holds one inventory audit row. It records the company, warehouse, register, shift and item it
 * belongs to. It also keeps optional sold, counted and on-hand quantities and an on-hand timestamp
 * stored as text.
 */
namespace POSSPRO_Models
{
    public class InventoryAudit
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public long posWarehouse_id { get; set; }
        public long register { get; set; }
        public long shift_id { get; set; }
        public long shiftNumber { get; set; }
        public long item_id { get; set; }
        public double? qtySold { get; set; }
        public double? qtyCounted { get; set; }
        public double? qoh { get; set; }
        public string qohDateTime { get; set; }
        public long? user_id { get; set; }

        /// <summary>
        /// The quantities start as null, so a count that was never recorded stays distinct from a
        /// count of zero. user_id is never assigned here and so also starts null.
        /// </summary>
        public InventoryAudit()
        {
            id = 0;
            company_id = 0;
            posWarehouse_id = 0;
            register = 0;
            shift_id = 0;
            shiftNumber = 0;
            item_id = 0;
            qtySold = null;
            qtyCounted = null;
            qoh = null;
            qohDateTime = "";
        }
    }
}
