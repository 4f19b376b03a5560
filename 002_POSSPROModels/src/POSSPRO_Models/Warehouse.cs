/*
 * Holds one warehouse's settings, with its company, sales accounts, invoice counters and default
 * zone, batch, cost centre and cash accounts, as plain get/set properties. The constructor gives
 * every numeric property 0 and every string property an empty string, so none starts out null.
 */
namespace POSSPRO_Models
{
    public class Warehouse
    {
        public long id { get; set; }
        public long company_id { get; set; }
        /// <summary>
        /// Although these are nullable, the constructor sets them to 0, so a new instance never
        /// holds null here unless a caller assigns it.
        /// </summary>
        public long? salesAcc { get; set; }
        public long? returnSalesAcc { get; set; }
        public long code { get; set; }
        public string name { get; set; }
        /// <summary>
        /// These flags are kept as text rather than bool; a new instance holds "" in each.
        /// </summary>
        public string isPOS { get; set; }
        public string inactive { get; set; }
        public string inactiveSince { get; set; }
        public string stockMin { get; set; }
        public long? invoiceNb { get; set; }
        public long? invoiceReturnNb { get; set; }
        public string posPhoneNumber { get; set; }
        public long? defaultPosCashAccLc { get; set; }
        public long? defaultPosCashAccSc { get; set; }
        public long? defaultWarehouse_id { get; set; }
        public string transfersUseDefaultZoneBatch { get; set; }
        public long? defaultZone_id { get; set; }
        public string defaultBatch { get; set; }
        public long? defaultCostcenter_id { get; set; }
        public double? currencyRate { get; set; }


        //Constructor
        public Warehouse()
        {
            id = 0;
            company_id = 0;
            salesAcc = 0;
            returnSalesAcc = 0;
            code = 0;
            invoiceNb = 0;
            invoiceReturnNb = 0;
            defaultPosCashAccLc = 0;
            defaultPosCashAccSc = 0;
            defaultWarehouse_id = 0;
            defaultZone_id = 0;
            defaultCostcenter_id = 0;
            // Starts at 0, so any amount multiplied by this rate is 0 until a real rate is
            // assigned.
            currencyRate = 0;
            name = "";
            isPOS = "";
            inactive = "";
            inactiveSince = "";
            stockMin = "";
            posPhoneNumber = "";
            transfersUseDefaultZoneBatch = "";
            defaultBatch = "";
        }
    }
}
