/*
 * Version 37 migration that sets the type of FattmerchantPaymentSolutionActive to YesNo and
 * rewrites its notes. Both statements match the lower-case spelling introduced by version 36, so
 * they must run after it; run against the older FattMerchant key, they would change no row.
 */
using System.Linq;

namespace LorroNia.Migration
{
    public class v_37 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{ "pos_system_preferences_update_1", "pos_system_preferences_update_2"
            };
        }

        public string pos_system_preferences_update_1()
        {
            return @"UPDATE pos_system_preferences SET preferenceType='YesNo' WHERE preferenceDescription='FattmerchantPaymentSolutionActive';";
        }

        public string pos_system_preferences_update_2()
        {
            return @"UPDATE pos_system_preferences SET notes='Specify if you are registered as a Fattmerchant Payment Solution user to integrate the POS with the credit cards from Fattmerchant' WHERE preferenceDescription='FattmerchantPaymentSolutionActive';";
        }
    }
}
