/*
 * Migration step that compacts the database, then adds a Sales Yes/No preference, defaulting to
 * no, for a confirmation on the save and save-and-print buttons of the sales payment form. Each
 * name in GetUpdates matches a public method below returning one SQL statement.
 */
#pragma warning disable IDE1006 // Naming Styles

namespace LorroNia.Migration
{
    public class v_63 : MigrationWorker
	{
		protected override string[] GetUpdates()
		{
			return new string[]
            {
                "vacuum",
                "pos_system_preferences_update1"
            };
		}

        public string vacuum()
        {
            return "VACUUM; ";
        }

        public string pos_system_preferences_update1()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (6) Sales ', 'YesNo', 'no', 'When Yes, a confirmation message will show on the save and save and print buttons in the sales payment form', 1, 1, 'ShowConfirmationForSaveAndSaveAndPrintInSalesPayment', 2050);";
        }
    }
}
