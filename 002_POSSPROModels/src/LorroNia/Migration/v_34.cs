/*
 * Version 34 migration with a single step that inserts a hidden YesNo preference row in Core keyed
 * 'TestVersion4', not 'TestVersion34', so the steps that match the other TestVersion names leave
 * it untouched.
 */
namespace LorroNia.Migration
{
    public class v_34 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{"pos_system_preferences_update_1"};
        }

        public string pos_system_preferences_update_1()
        {
            return @"INSERT INTO pos_system_preferences (preferenceDescription, preferenceValue, isPreferenceVisibile, isValueVisible, notes, preferenceType, category) VALUES('TestVersion4', 'yes', '0', '0', '', 'YesNo', 'Core');";
        }
    }
}
