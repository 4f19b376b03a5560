/*
 * Adds six Deli scale settings to pos_system_preferences as one migration step. GetUpdates names,
 * in order, public methods of this class, and each named method returns one SQL statement as text.
 * The first statement compacts the database with VACUUM. Each later statement inserts one
 * preference row, all in the ' (1) Installation ' category, with consecutive listOrder values 1208
 * to 1213.
 */
using System.Windows;

namespace LorroNia.Migration
{
    public class v_70 : MigrationWorker
    {
        /// <summary>
        /// Each string matches one method name below exactly, including case and numeric suffix.
        /// VACUUM comes first, and the five Numeric rows follow the YesNo switch in barcode order.
        /// </summary>
        protected override string[] GetUpdates()
        {
            return new string[]
            {
                "vacuum",
                "pos_system_preferences_update1",
                "pos_system_preferences_update2",
                "pos_system_preferences_update3",
                "pos_system_preferences_update4",
                "pos_system_preferences_update5",
                "pos_system_preferences_update6"
            };
        }

        public string vacuum()
        {
            // VACUUM rewrites the whole database file to reclaim free space and changes no rows.
            return "VACUUM; ";
        }

        public string pos_system_preferences_update1()
        {
            // Adds the YesNo switch, default 'no'. The category text keeps its leading and
            // trailing spaces exactly as written.
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (1) Installation ', 'YesNo', 'no', 'Select YES when using a Deli Electronic Scale', 1, 1, 'DeliScaleActive', 1208);";
        }

        public string pos_system_preferences_update2()
        {
            // The C# \n puts a real line break inside the SQL string literal, so the stored notes
            // span two lines. The same holds for the next four inserts.
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (1) Installation ', 'Numeric', '7', 'Choose Number of Digits Used for Item UPC at the Beginning of the Deli Barcode \n[Ex. Deli Barcode 1111111234567 If Set to 7, Item UPC is 1111111]', 1, 1, 'DeliScaleItemUpcDigits', 1209);";
        }

        public string pos_system_preferences_update3()
        {
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (1) Installation ', 'Numeric', '1', 'Choose Number of Digits to skip after Item UPC \n[Ex. Deli Barcode 1111111234567 If Set to 1 following previous preferences, Skips Digit 2]', 1, 1, 'DeliScaleSkipDigitsAfterItemUpc', 1210);";
        }

        public string pos_system_preferences_update4()
        {
            // The defaults 7, 1 and 5 together cover 13 digits, the full length of the example
            // barcode in the notes: UPC 1111111, skipped digit 2, amount 34567.
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (1) Installation ', 'Numeric', '5', 'Choose Number of Digits Used for Amount after Skipped Digits \n[Ex. Deli Barcode 1111111234567 If Set to 5 following previous preferences, Amount is 34567]', 1, 1, 'DeliScaleAmountDigits', 1211);";
        }

        public string pos_system_preferences_update5()
        {
            // With 3 accuracy digits, the 5 amount digits 34567 read as 34.567 in the notes'
            // example.
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (1) Installation ', 'Numeric', '3', 'Choose Number of Digits Used for Accuracy (Amount Decimals at the End of the Amount Digits) \n[Ex. Deli Barcode 1111111234567 If Set to 3 following previous preferences, Amount is 34.567]', 1, 1, 'DeliScaleAmountAccuracyLastDigits', 1212);";
        }

        public string pos_system_preferences_update6()
        {
            // Dropping 1 more trailing digit turns 34.567 into 34.56 in the example. listOrder
            // 1213 closes the block that starts at 1208.
            return "INSERT INTO pos_system_preferences (category, preferenceType, preferenceValue, notes, isValueVisible, isPreferenceVisibile, preferenceDescription, listOrder) VALUES(' (1) Installation ', 'Numeric', '1', 'Choose Number of Digits Skipped from the End of the Accuracy Digits \n[Ex. Deli Barcode 1111111234567 If Set to 1 following previous preferences, Amount is 34.56]', 1, 1, 'DeliScaleSkipLastAmountAccuracyDigits', 1213);";
        }
    }
}
