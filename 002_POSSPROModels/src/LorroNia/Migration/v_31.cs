/*
 * Version 31 migration with a single step that inserts a hidden YesNo preference row named
 * TestVersion31 in Core; version 35 later renames this row to InitialSynchronizationSuccessful by
 * matching that name.
 */
namespace LorroNia.Migration
{
    public class v_31 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{"pos_system_preferences_update_1"};
        }

        public string pos_system_preferences_update_1()
        {
            return @"INSERT INTO pos_system_preferences (preferenceDescription, preferenceValue, isPreferenceVisibile, isValueVisible, notes, preferenceType, category) VALUES('TestVersion31', 'yes', '0', '0', '', 'YesNo', 'Core');";
        }
    }
}
