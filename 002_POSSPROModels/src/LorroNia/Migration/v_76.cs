/*
 * Version 76 migration that vacuums the database and inserts the visible Numeric preference
 * ReceiptPageHeightInInches in the ' (7) Sales Receipt ' category at listOrder 3052.
 */
namespace LorroNia.Migration
{
    public class v_76 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{
                "vacuum","pos_system_preferences_insert1"};
        }
        public string vacuum()
        {
            return @"VACUUM; ";
        }
        public string pos_system_preferences_insert1()
        {
            // The default of 11.69291 inches works out to 11.69291 × 25.4 ≈ 297 mm, and the value
            // is stored as text like the other preference values.
            return @"INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (7) Sales Receipt ', 'Numeric', '11.69291', 'Fill Receipt Page Height in Inches [11.69291 OR 100.00] (Should Match Height in Printer Server Properties for the Receipt Printer)', 1, 1, 'ReceiptPageHeightInInches', 3052);";
        }
    }
}
