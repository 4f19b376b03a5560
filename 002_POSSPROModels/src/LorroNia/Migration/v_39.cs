/*
 * Version 39 migration that inserts three visible YesNo preferences: LogSalesPayments defaulting
 * to 'no', PrintFattmerchantReceiptOnTerminal in Payment Solution defaulting to 'yes', and
 * OpenDrawerAfterEachSalesIfNoReceiptPrinted defaulting to 'yes'.
 */
using System.Linq;

namespace LorroNia.Migration
{
    public class v_39 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{ "pos_system_preferences_update1", "pos_system_preferences_update2", 
                "pos_system_preferences_update3"
            };
        }

        public string pos_system_preferences_update1()
        {
            // The column list runs in the reverse of the order used by earlier migrations, and
            // each VALUES entry lines up with it, so the first value is the category and the last
            // is the key. The visibility flags are given as the numbers 1 here, not the text '1'
            // used before.
            return @"INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Sales', 'YesNo', 'Specify whether every sales payment is logged before attempting to save', 1, 1, 'no', 'LogSalesPayments');";
        }

        public string pos_system_preferences_update2()
        {
            return @"INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Payment Solution', 'YesNo', 'Print Reciept from Fattmerchant Terminal', 1, 1, 'yes', 'PrintFattmerchantReceiptOnTerminal');";
        }

        public string pos_system_preferences_update3()
        {
            return @"INSERT INTO pos_system_preferences (category, preferenceType, notes, isValueVisible, isPreferenceVisibile, preferenceValue, preferenceDescription) VALUES('Sales', 'YesNo', 'Specify whether the drawer should be triggered to open after each sales when no receipt is printed. Triggering the drawer to open will print an open drawer log on the receipt printer.', 1, 1, 'yes', 'OpenDrawerAfterEachSalesIfNoReceiptPrinted');";
        }
    }
}
