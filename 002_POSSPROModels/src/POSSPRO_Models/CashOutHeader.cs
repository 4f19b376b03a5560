/*
 * Holds one header record as plain settable properties: numeric ids for company, warehouse,
 * register, user, shift and movement, with dates and type kept as strings.
 */
namespace POSSPRO_Models
{
    public class CashOutHeader
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public long warehouse_id { get; set; }
        public long registerNumber { get; set; }
        public long mvtNumber { get; set; }
        public long relatedMvtNumber { get; set; }
        public long user_id { get; set; }
        public string toSync { get; set; }
        public string mvtDate { get; set; }
        public string addedOn { get; set; }
        public string cashoutType { get; set; }
        public long shift_id { get; set; }

        public CashOutHeader()
        {
            id = 0;
            company_id = 0;
            warehouse_id = 0;
            registerNumber = 0;
            mvtNumber = 0;
            mvtNumber = 0;
            user_id = 0;
            shift_id = 0;
            // The string properties mvtDate, addedOn and cashoutType start as empty strings rather
            // than null, while toSync is not assigned here and stays null.
            mvtDate = "";
            addedOn = "";
            cashoutType = "";
        }
    }
}
