/*
 * Holds one header record as plain settable properties with no behavior of its own, so other code
 * fills and reads these fields directly. The constructor is the only logic. It sets every long and
 * double property to zero, every string property to an empty string and voided to false. It leaves
 * the nullable clientLimit at null.
 */
using Microsoft.SqlServer.Server;
using POSSPRO_Models;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SQLite;

namespace POSSPRO_Models
{
    public class SalesHeader
    {
        /// <summary>
        /// id is a long and tmpId a separate string; a fresh instance has id 0 and an empty tmpId,
        /// and nothing in this class ties the two together.
        /// </summary>
        public long id { get; set; }
        public string tmpId { get; set; }
        public long stock_mvtheader_id { get; set; }
        public long company_id { get; set; }
        public long currency_id { get; set; }
        public long client_id { get; set; }
        public long user_id { get; set; }
        /// <summary>
        /// created, movementDate, voided_on_date and modified are plain strings, so whatever format
        /// a caller supplies is stored as given and nothing here parses or checks it.
        /// </summary>
        public string created { get; set; }
        /// <summary>
        /// toSync, like taxable, export, posCashSales and other flag-like fields, is a string
        /// rather than a bool, so callers decide which values mean what; voided is the only bool.
        /// </summary>
        public string toSync { get; set; }
        public string type { get; set; }
        public string machine { get; set; }
        public string serialNumber { get; set; }
        public long mvtNumber { get; set; }
        public long relatedMvtNumber { get; set; }
        public string movementDate { get; set; }
        /// <summary>
        /// Each currency pairs a string operator with a double rate; both start empty and 0, and
        /// this class performs no conversion with them.
        /// </summary>
        public string localCurrencyOperator { get; set; }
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
        /// clientLimit is the only nullable numeric and the constructor never assigns it, so a new
        /// instance holds null here while clientOverLimit and clientBalanceRisk hold 0; readers
        /// must handle null separately from 0.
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
        public bool voided { get; set; }
        public long register_number { get; set; }
        public long voided_shift_id { get; set; }
        public string voided_on_date { get; set; }
        public long voided_by_salesman_id { get; set; }
        public string giftCardInfo { get; set; }
        public long orderNumber { get; set; }
        public string modified { get; set; }
        /// <summary>
        /// The zero assignments repeat the language defaults for long and double; the string
        /// assignments matter, since without them those properties would start as null instead of
        /// empty.
        /// </summary>
        public SalesHeader()
        {
            id = 0;
            stock_mvtheader_id = 0;
            company_id = 0;
            currency_id = 0;
            client_id = 0;
            user_id = 0;
            mvtNumber = 0;
            relatedMvtNumber = 0;

            localCurrencyRate = 0;
            secondaryCurrencyRate = 0;

            eoiDiscount = 0;
            stockMvtTransferId = 0;
            delProduction_id = 0;

            initialAmount = 0;
            expenses = 0;

            vat = 0;
            vatLc = 0;
            expensesAcc_id = 0;
            purchaseAcc_id = 0;

            supplier_id = 0;
            othercreditor_id = 0;

            discAmount = 0;
            jvId = 0;
            costcenter_id = 0;

            posWarehouse_id = 0;
            cashClient_id = 0;
            sub_client_id = 0;
            salesman_id = 0;

            technician_id = 0;
            salesAcc_id = 0;

            clientOverLimit = 0;
            clientBalanceRisk = 0;

            shift_id = 0;
            register_number = 0;
            voided_shift_id = 0;
            voided_by_salesman_id = 0;
            orderNumber = 0;

            tmpId = "";
            created = "";
            toSync = "";
            type = "";
            machine = "";
            serialNumber = "";
            movementDate = "";
            localCurrencyOperator = "";
            secondaryCurrencyOperator = "";
            expToCreditSupp = "";
            vatSuppNb = "";
            modeOfPay = "";
            export = "";
            notes = "";

            taxable = "";
            obsProcessed = "";
            posCashSales = "";
            supplierInvoiceNumber = "";
            purchaseRequestNumber = "";

            allowLinkInReceivingFromProduction = "";
            attachedDocument = "";
            attachedDocumentName = "";

            voided_on_date = "";
            giftCardInfo = "";
            modified = "";

            // false is also the bool default, so a new header counts as not voided until a caller
            // sets it.
            voided = false;
        }
    }
}
