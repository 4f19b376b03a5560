/*
 * Version 32 migration with a single step that inserts a hidden TestVersion32 preference row;
 * version 35 turns this row into the InvoiceFooterImage preference by matching its name.
 */
namespace LorroNia.Migration
{
    public class v_32 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{"pos_system_preferences_update_1"};
        }

        public string pos_system_preferences_update_1()
        {
            return @"INSERT INTO pos_system_preferences (preferenceDescription, preferenceValue, isPreferenceVisibile, isValueVisible, notes, preferenceType, category) VALUES('TestVersion32', 'yes', '0', '0', '', 'YesNo', 'Core');";
        }
    }
}
