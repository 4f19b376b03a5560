/*
 * Migration step that compacts the database and adds a Payment Solution free-text preference
 * holding the password for a payment settings form. isValueVisible is 0, so the value is flagged
 * hidden while the preference itself is flagged visible; each listed name matches a method below.
 */
#pragma warning disable IDE1006 // Naming Styles

namespace LorroNia.Migration
{
    public class v_64 : MigrationWorker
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
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (2) Payment Solution ', 'FreeText', '!@#p@ssw0rd#@!', 'Verifone Settings Form Password. Required to be able to access verifone settings.', 0, 1, 'VerifoneSettingsFormPassword', 950);";
        }
	}
}
