/*
 * Version 35 migration that reuses the placeholder rows inserted by versions 31 to 33: it renames
 * each row by matching its TestVersion key and fills in its real value, type and category. It also
 * adds enableFuelSales to stock_parameters, deletes the GasolineSalesActive preference, adds
 * requiredLegalAgeForSales to sub_groups and creates stock_mvtdetails_extra. The three renames
 * depend on those earlier inserts; if a TestVersion row is absent, the UPDATE matches nothing and
 * that preference is never created.
 */
namespace LorroNia.Migration
{
    public class v_35 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[]{ "pos_system_preferences_update_1", "pos_system_preferences_update_2",
                "pos_system_preferences_update_3", "stock_parameters_add_enableFuelSales", "pos_system_preferences_delete_1",
                "sub_groups_update_1", "stock_mvt_details_extra_update1"
            };
        }

        public string pos_system_preferences_update_1()
        {
            // InitialSynchronizationSuccessful is reset to 'no' and keeps the hidden flags it was
            // given in version 31.
            return @"UPDATE pos_system_preferences SET preferenceDescription='InitialSynchronizationSuccessful', preferenceValue = 'no' WHERE preferenceDescription='TestVersion31';";
        }

        public string pos_system_preferences_update_2()
        {
            return @"UPDATE pos_system_preferences SET preferenceDescription='InvoiceFooterImage', preferenceValue = 'Select Image', isPreferenceVisibile = '1', isValueVisible = '1', notes = 'Select the footer image which will show at the end of the sales receipt. Will not show an image if not specified. This feature is not mandatory.', preferenceType = 'UploadFooterImage', category = 'Sales Receipt' WHERE preferenceDescription='TestVersion32';";
        }

        public string pos_system_preferences_update_3()
        {
            return @"UPDATE pos_system_preferences SET preferenceDescription='FooterImageLeftPadding(pt)', preferenceValue = '0', isPreferenceVisibile = '1', isValueVisible = '1', notes = 'Fill the footer image Padding in pts. Fill Zero for No Padding.', preferenceType = 'Numeric', category = 'Sales Receipt' WHERE preferenceDescription='TestVersion33';";
        }

        public string stock_parameters_add_enableFuelSales()
        {
            // Text(1) gives the new column text affinity. Existing rows get NULL in it because no
            // default is given.
            return @"ALTER TABLE stock_parameters ADD enableFuelSales Text(1);";
        }

        public string pos_system_preferences_delete_1()
        {
            return @"DELETE FROM pos_system_preferences  WHERE preferenceDescription='GasolineSalesActive';";
        }

        #region alter existing tables and create missing tables


        public string sub_groups_update_1()
        {
            return @"ALTER TABLE sub_groups ADD requiredLegalAgeForSales INTEGER;";
        }

        public string stock_mvt_details_extra_update1()
        {
            // Rows are tied to a header only through header_id, with no REFERENCES clause, so
            // SQLite does not remove them when a header is deleted.
            return @"CREATE TABLE stock_mvtdetails_extra (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, header_id INTEGER NOT NULL, extraType TEXT NOT NULL, extraDetails TEXT NOT NULL);";
        }
        #endregion
    }
}
