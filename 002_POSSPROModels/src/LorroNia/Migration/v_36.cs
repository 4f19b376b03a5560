/*
 * Version 36 migration that renames five Fattmerchant payment preferences from the FattMerchant
 * spelling to Fattmerchant, then adds the OpenDrawerPassword preference and creates the pos_drawer
 * table. Each rename changes only preferenceDescription, so the row keeps its value, notes and
 * flags. The WHERE clause matches only the old name, so a missing row, or one already stored under
 * the new name, is not changed. Version 37 matches the renamed keys.
 */
namespace LorroNia.Migration
{
    public class v_36 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{ "pos_system_preferences_update_1", "pos_system_preferences_update_2",
             "pos_system_preferences_update_3", "pos_system_preferences_update_4", "pos_system_preferences_update_5",
             "pos_system_preferences_update_6","pos_drawer_create_table"};
        }

        #region fix pos variables

        public string pos_system_preferences_update_1()
        {
            return @"UPDATE pos_system_preferences SET preferenceDescription='FattmerchantPaymentSolutionActive' WHERE preferenceDescription='FattMerchantPaymentSolutionActive';";
        }

        public string pos_system_preferences_update_2()
        {
            return @"UPDATE pos_system_preferences SET preferenceDescription='FattmerchantApi' WHERE preferenceDescription='FattMerchantAPI';";
        }

        public string pos_system_preferences_update_3()
        {
            return @"UPDATE pos_system_preferences SET preferenceDescription='FattmerchantDefaultCustomer' WHERE preferenceDescription='FattMerchantDefaultCustomer';";
        }

        public string pos_system_preferences_update_4()
        {
            return @"UPDATE pos_system_preferences SET preferenceDescription='FattmerchantTerminal' WHERE preferenceDescription='FattMerchantTerminal';";
        }

        public string pos_system_preferences_update_5()
        {
            return @"UPDATE pos_system_preferences SET preferenceDescription='FattmerchantApiBaseUrl' WHERE preferenceDescription='FattMerchantApiBaseUrl';";
        }

        #endregion

        public string pos_system_preferences_update_6()
        {
            // The value starts empty, and the two visibility flags differ here ('1' and '0'),
            // while the other rows added in these migrations set both flags alike.
            return @"INSERT INTO pos_system_preferences (preferenceDescription, preferenceValue, isPreferenceVisibile, isValueVisible, notes, preferenceType, category) VALUES('OpenDrawerPassword', '', '1', '0', 'Specify the Password for Opening the Cash Register Drawer From Inside The Sales Form. If not Set, the cash drawer will not open.', 'FreeText', 'Sales'); ";
        }

        public string pos_drawer_create_table()
        {
            // Each row records a user, a shift, a reason and LogDateTime as text. None of these
            // columns has a default, so every insert must supply all four.
            return @"CREATE TABLE pos_drawer (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, user_id INTEGER NOT NULL, shift_id INTEGER NOT NULL, reason TEXT NOT NULL, LogDateTime TEXT NOT NULL); ";
        }
    }
}
