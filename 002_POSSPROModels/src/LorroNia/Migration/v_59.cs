/*
 * Runs a VACUUM, then adds two YesNo preferences to the ' (7) Sales Receipt ' category, both set
 * to 'no'.
 */
namespace LorroNia.Migration
{
    public class v_59: MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new string[]{"vacuum", "pos_system_preferences_update1", "pos_system_preferences_update2"};
        }
        public string vacuum()
        {
            return "VACUUM; ";
        }
        /// <summary>
        /// Unlike the FreeText inserts in other steps, this insert supplies preferenceValue, so the
        /// option starts switched off. Its listOrder of 3050 and the next row's 3051 keep the pair
        /// adjacent and in this order.
        /// </summary>
        public string pos_system_preferences_update1()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (7) Sales Receipt ', 'YesNo', 'no', 'If Set to Yes, A Card Payment Approval Receipt will be printed along with the receipt to be signed by customers.', 1, 1, 'PrintCardPaymentApprovalReceipt', 3050);";
        }
        public string pos_system_preferences_update2()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (7) Sales Receipt ', 'YesNo', 'no', 'If Set to Yes, All Snack Items Will be Printed to All Enabled Printers, Regardless of Item Printing Definition.', 1, 1, 'SnackRestaurantPrintAllItemsToAllPrinters', 3051);";
        }
    }
}
