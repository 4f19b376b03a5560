/*
 * Holds one header record of a held sale as plain mutable properties, with no validation or
 * behaviour beyond defaults. The parameterless constructor is its only logic. It sets every
 * numeric property to zero, every string property to an empty string and the voided flag to false,
 * so a fresh instance carries no nulls. Callers then fill the properties one by one, in any order,
 * since no property depends on another.
 */
using System;

namespace POSSPRO_Models
{
    /// <summary>
    /// Every member is a public auto-property with a setter and the constructor takes no arguments,
    /// so an instance can be created with new and filled through an object initializer.
    /// </summary>
    public class SalesHeaderHold
    {
        /// <summary>
        /// id is a 64-bit number and tmpId is a string; each is set on its own, and nothing in the
        /// class ties one to the other.
        /// </summary>
        public System.Int64 id { get; set; }
        public System.String tmpId { get; set; }

        public System.Int64 stock_mvtheader_id { get; set; }
        public System.Int64 company_id { get; set; }
        public System.Int64 currency_id { get; set; }
        public System.Int64 client_id { get; set; }
        public System.Int64 user_id { get; set; }
        /// <summary>
        /// Date-like values such as created, movementDate and voided_on_date are kept as strings,
        /// so the class imposes no format and keeps whatever text a caller stores. Fields such as
        /// toSync, export and taxable are also plain strings, so their allowed values are set only
        /// by the code that writes them.
        /// </summary>
        public System.String created { get; set; }
        public System.String toSync { get; set; }
        public System.String type { get; set; }
        public System.String machine { get; set; }
        public System.String serialNumber { get; set; }
        public System.Int64 mvtNumber { get; set; }
        public System.Int64 relatedMvtNumber { get; set; }
        public System.String movementDate { get; set; }
        public System.String localCurrencyOperator { get; set; }
        /// <summary>
        /// Each currency rate is a double paired with a separate operator string. The class stores
        /// the pair without combining them, so any conversion that uses them is left to the caller.
        /// </summary>
        public System.Double localCurrencyRate { get; set; }
        public System.String secondaryCurrencyOperator { get; set; }
        public System.Double secondaryCurrencyRate { get; set; }
        public System.Double eoiDiscount { get; set; }
        public System.Int64 stockMvtTransferId { get; set; }
        public System.Int64 delProduction_id { get; set; }
        public System.Double initialAmount { get; set; }
        public System.Double expenses { get; set; }
        public System.Double vat { get; set; }
        public System.Double vatLc { get; set; }
        public System.Int64 expensesAcc_id { get; set; }
        public System.Int64 purchaseAcc_id { get; set; }
        public System.Int64 supplier_id { get; set; }
        public System.Int64 othercreditor_id { get; set; }
        public System.String expToCreditSupp { get; set; }
        public System.String vatSuppNb { get; set; }
        public System.Double discAmount { get; set; }
        public System.Int64 jvId { get; set; }
        public System.Int64 costcenter_id { get; set; }
        public System.String modeOfPay { get; set; }
        public System.String export { get; set; }
        public System.Int64 posWarehouse_id { get; set; }
        public System.Int64 cashClient_id { get; set; }
        public System.Int64 sub_client_id { get; set; }
        public System.Int64 salesman_id { get; set; }

        public System.Int64 technician_id { get; set; }
        public System.Int64 salesAcc_id { get; set; }
        public System.String notes { get; set; }
        public System.Double clientLimit { get; set; }
        public System.Double clientOverLimit { get; set; }
        public System.Double clientBalanceRisk { get; set; }
        public System.String taxable { get; set; }
        public System.String obsProcessed { get; set; }
        public System.String posCashSales { get; set; }
        public System.String supplierInvoiceNumber { get; set; }
        public System.String purchaseRequestNumber { get; set; }
        public System.String allowLinkInReceivingFromProduction { get; set; }
        public System.String attachedDocument { get; set; }
        public System.String attachedDocumentName { get; set; }
        public System.String hold_description { get; set; }
        public Int64 shift_id { get; set; }
        /// <summary>
        /// voided is the only Boolean here. voided_shift_id, voided_on_date and
        /// voided_by_salesman_id are separate fields that the class does not keep in step with it,
        /// so setting voided to true leaves them at their defaults until they are assigned too.
        /// </summary>
        public Boolean voided { get; set; }
        public Int64 register_number { get; set; }
        public Int64 voided_shift_id { get; set; }
        public String voided_on_date { get; set; }
        public Int64 voided_by_salesman_id { get; set; }
        public Int64 orderNumber { get; set; }



        /// <summary>
        /// C# already starts numeric fields at zero and voided at false, so those assignments only
        /// make the defaults explicit. The string assignments are what change the result, because
        /// without them each string property would start as null.
        /// </summary>
        public SalesHeaderHold()
        {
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
            this.clientLimit = 0;
            this.clientOverLimit = 0;
            this.clientBalanceRisk = 0;
            this.shift_id = 0;
            this.register_number = 0;
            this.register_number = 0;
            this.voided_shift_id = 0;
            this.voided_by_salesman_id = 0;
            this.orderNumber = 0;
            // From here on, unset string properties read as "" rather than null, so code that
            // checks whether a field was filled must test for an empty string, not for null.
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
            this.hold_description = "";
            this.voided_on_date = "";
            // voided starts false, so a new hold stays unvoided until a caller sets it.
            this.voided = false;
        }
    }
}
