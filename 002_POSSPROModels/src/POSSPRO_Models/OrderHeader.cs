/*
 * Holds the header record of a stock movement or sale: its identifiers, currency rates, amounts,
 * account and party links, payment and void details, and notes. It is a plain data class with no
 * behaviour. Its only logic is a constructor that gives every property except one a non-null
 * starting value.
 */
namespace POSSPRO_Models
{
    public class OrderHeader
    {
        public long id { get; set; }
        public string tmpId { get; set; }
        public long stock_mvtheader_id { get; set; }
        public long company_id { get; set; }
        public long currency_id { get; set; }
        public long client_id { get; set; }
        public long user_id { get; set; }
        /// <summary>
        /// Dates and times are kept as plain strings, and nothing here parses or checks them. Their
        /// format is whatever the code that fills this object writes.
        /// </summary>
        public string created { get; set; }
        public string toSync { get; set; }
        public string type { get; set; }
        public string machine { get; set; }
        public string serialNumber { get; set; }
        public long mvtNumber { get; set; }
        public long relatedMvtNumber { get; set; }
        public string movementDate { get; set; }
        public string localCurrencyOperator { get; set; }
        /// <summary>
        /// Starts at 0, not 1, in a new header. A caller must set it before using it to convert
        /// amounts.
        /// </summary>
        public double localCurrencyRate { get; set; }
        public string secondaryCurrencyOperator { get; set; }
        public double secondaryCurrencyRate { get; set; }
        public double eoiDiscount { get; set; }
        public long stockMvtTransferId { get; set; }
        public long delProduction_id { get; set; }
        public double initialAmount { get; set; }
        public double expenses { get; set; }
        public double vat { get; set; }
        public double vatLc { get; set; }
        public long expensesAcc_id { get; set; }
        public long purchaseAcc_id { get; set; }
        public long supplier_id { get; set; }
        public long othercreditor_id { get; set; }
        public string expToCreditSupp { get; set; }
        public string vatSuppNb { get; set; }
        public double discAmount { get; set; }
        public long jvId { get; set; }
        public long costcenter_id { get; set; }
        public string modeOfPay { get; set; }
        public string export { get; set; }
        public long posWarehouse_id { get; set; }
        public long cashClient_id { get; set; }
        public long sub_client_id { get; set; }
        public long salesman_id { get; set; }
        public long technician_id { get; set; }
        public long salesAcc_id { get; set; }
        public string notes { get; set; }
        /// <summary>
        /// This is the only nullable property, and the constructor never assigns it, so a new
        /// header holds null. Code reading it can therefore tell a limit that was never set from a
        /// limit of 0.
        /// </summary>
        public double? clientLimit { get; set; }
        public double clientOverLimit { get; set; }
        public double clientBalanceRisk { get; set; }
        public string taxable { get; set; }
        public string obsProcessed { get; set; }
        public string posCashSales { get; set; }
        public string supplierInvoiceNumber { get; set; }
        public string purchaseRequestNumber { get; set; }
        public string allowLinkInReceivingFromProduction { get; set; }
        public string attachedDocument { get; set; }
        public string attachedDocumentName { get; set; }
        public long shift_id { get; set; }
        /// <summary>
        /// This is a real bool, while several other yes/no-looking fields such as toSync, taxable
        /// and export are strings with no fixed set of values here.
        /// </summary>
        public bool voided { get; set; }
        public long register_number { get; set; }
        public long voided_shift_id { get; set; }
        public string voided_on_date { get; set; }
        public long voided_by_salesman_id { get; set; }
        public string giftCardInfo { get; set; }
        /// <summary>
        /// Typed as a long rather than a bool, so it can hold values other than 0 and 1.
        /// </summary>
        public long posted { get; set; }
        public long sales_id { get; set; }
        public string user_notes { get; set; }
        /// <summary>
        /// Builds an empty header. All 38 long and non-nullable double properties are set to 0 and
        /// all 25 strings to "", so no string property starts as null. The voided flag starts false
        /// and clientLimit stays null.
        /// </summary>
        public OrderHeader()
        {
            // These zero assignments match the values the runtime already gives numeric fields.
            // They make the starting state explicit but change nothing.
            this.id = 0;
            this.stock_mvtheader_id = 0;
            this.company_id = 0;
            this.currency_id = 0;
            this.client_id = 0;
            this.user_id = 0;
            this.mvtNumber = 0;
            this.relatedMvtNumber = 0;
            this.localCurrencyRate = 0;
            this.secondaryCurrencyRate = 0;
            this.eoiDiscount = 0;
            this.stockMvtTransferId = 0;
            this.delProduction_id = 0;
            this.initialAmount = 0;
            this.expenses = 0;
            this.vat = 0;
            this.vatLc = 0;
            this.expensesAcc_id = 0;
            this.purchaseAcc_id = 0;
            this.supplier_id = 0;
            this.othercreditor_id = 0;
            this.discAmount = 0;
            this.jvId = 0;
            this.costcenter_id = 0;
            this.posWarehouse_id = 0;
            this.cashClient_id = 0;
            this.sub_client_id = 0;
            this.salesman_id = 0;
            this.technician_id = 0;
            this.salesAcc_id = 0;
            this.clientOverLimit = 0;
            this.clientBalanceRisk = 0;
            this.shift_id = 0;
            this.register_number = 0;
            this.voided_shift_id = 0;
            this.voided_by_salesman_id = 0;
            this.posted = 0;
            this.sales_id = 0;
            // Setting every string to "" is the part of the constructor that has an effect. A
            // header built this way can have its string properties read without null checks,
            // unless a caller later assigns null.
            this.tmpId = "";
            this.created = "";
            this.toSync = "";
            this.type = "";
            this.machine = "";
            this.serialNumber = "";
            this.movementDate = "";
            this.localCurrencyOperator = "";
            this.secondaryCurrencyOperator = "";
            this.expToCreditSupp = "";
            this.vatSuppNb = "";
            this.modeOfPay = "";
            this.export = "";
            this.notes = "";
            this.taxable = "";
            this.obsProcessed = "";
            this.posCashSales = "";
            this.supplierInvoiceNumber = "";
            this.purchaseRequestNumber = "";
            this.allowLinkInReceivingFromProduction = "";
            this.attachedDocument = "";
            this.attachedDocumentName = "";
            this.voided_on_date = "";
            this.giftCardInfo = "";
            // Matches the bool default, so a new header always starts as not voided.
            this.voided = false;
            this.user_notes = "";     
        }
    }
}
