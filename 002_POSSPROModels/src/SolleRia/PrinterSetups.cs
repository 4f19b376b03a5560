/*
 * Supports printer setup records: it tells a new record from an existing one by its id, reads the
 * add, edit and delete permissions for printer_setup, and deletes or saves records through
 * POSSPRO_Models.PrinterSetups. SaveRecord runs the duplicate check first and only then inserts or
 * updates, choosing between them with IsAddMode. DeleteRecord first refuses any printer still
 * named by an item-category row. Every method catches its own exceptions, logs them and returns a
 * result with the same keys as a normal one, so callers read dictionary keys rather than handling
 * exceptions.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
namespace SolleRia {
    public class PrinterSetups {
        /// <summary>
        /// An id of zero marks an unsaved record; any other value, negative ones included, is
        /// treated as an existing record to edit.
        /// </summary>
        public static bool IsAddMode(long recordId) {
            try {
                return (recordId == 0);
            } catch (Exception ex) {
                Log.LogError(ex);
                return false;
            }
        }
        public static Dictionary<string, bool> LoadPermissions() {
            try {
                Dictionary<string, bool> permissions_list = new Dictionary<string, bool>();
                // The permission rows are loaded once for the printer_setup action and then
                // searched three times, once per right.
                List<UserPermission> laoded_permissions = UserPermissions.LoadRecordsByUserIdandAction("printer_setup");
                permissions_list.Add("add", permissions.SearchForPermission(laoded_permissions, "printer_setup", "add"));
                permissions_list.Add("edit", permissions.SearchForPermission(laoded_permissions, "printer_setup", "edit"));
                permissions_list.Add("delete", permissions.SearchForPermission(laoded_permissions, "printer_setup", "delete"));
                return permissions_list;
            } catch (Exception ex) {
                Log.LogError(ex);
                // On failure every right is reported as false under the same three keys, so a
                // caller indexing add, edit or delete still finds them.
                return new Dictionary<string, bool>() { { "add", false }, { "edit", false }, { "delete", false } };
            }
        }
        public static Dictionary<string, object> DeleteRecord(long recordId) {
            try {
                Dictionary<string, object> delete_result = new Dictionary<string, object>() { { "success", false }, { "error", "" } };
                // Looks for an item-category row whose printer_setup_id equals this id; an id
                // above zero on the result means the printer is in use, so for example recordId 4
                // referenced by item row 17 is refused.
                var attached_item = (POSSPRO_Models.SnackItemCategoriesItems.LoadRecordByStringValue("printer_setup_id", recordId.ToString()));
                if ((attached_item.id) > 0) {
                    delete_result["success"] = false;
                    delete_result["error"] = "Printer Already Defined Under Item Categories";
                    return delete_result;
                }
                else {
                    // Reached only when nothing references the printer; success is true when at
                    // least one row was removed, and error stays empty either way.
                    delete_result["success"] = ((POSSPRO_Models.PrinterSetups.DeleteRecord(recordId))["number_of_affected_rows"]) > 0;
                }
                return delete_result;
            } catch (Exception ex) {
                Log.LogError(ex);
                return new Dictionary<string, object>() { { "success", false }, { "error", "Cannot Delete Record" } };
            }
        }
        public static Dictionary<string, string> ValidateDuplicates(POSSPRO_Models.PrinterSetup record) {
            try {
                Dictionary<string, string> transaction_result = new Dictionary<string, string>() { { "error", "" } };
                // Both checks run in turn and write the same key, so when the printer name and the
                // description are both taken only the description message is returned.
                if (POSSPRO_Models.PrinterSetups.RecordHasFieldWithValue("printerName", record.printerName, record.id)) {
                    transaction_result["error"] = "• Printer Already Exists";
                }
                if (POSSPRO_Models.PrinterSetups.RecordHasFieldWithValue("description", record.description, record.id)) {
                    transaction_result["error"] = "• Description Already Exists";
                }
                return transaction_result;
            } catch (Exception ex) {
                Log.LogError(ex);
                return new Dictionary<string, string>() { { "error", "Duplicate Validation Failed" } };
            }
        }
        public static Dictionary<string, string> SaveRecord(POSSPRO_Models.PrinterSetup record) {
            try {
                Dictionary<string, string> transaction_result = new Dictionary<string, string>();
                var validation_result = ValidateDuplicates(record);
                // An empty error string is the pass signal; no insert or update is attempted while
                // a duplicate is reported.
                if (!string.IsNullOrEmpty(validation_result["error"])) {
                    return new Dictionary<string, string>() { { "saved", "false" }, { "error", validation_result["error"] } };
                }
                if (IsAddMode(record.id)) {
                    var inserted_result = POSSPRO_Models.PrinterSetups.InsertRecord(record);
                    if (!((inserted_result["number_of_affected_rows"]) > 0)) {
                        return new Dictionary<string, string>() { { "saved", "false" }, { "error", "Insert Operation Failed" } };
                    }
                    else {
                        // The new id comes from the model's inserted_id entry and is returned as a
                        // string, like every value in this result.
                        return new Dictionary<string, string>() { { "saved", "true" }, { "id", inserted_result["inserted_id"].ToString() } };
                    }
                }
                else {
                    // Zero affected rows from the update is reported as an edit failure, not as
                    // success.
                    var edited_result = POSSPRO_Models.PrinterSetups.UpdateRecord(record.id, record);
                    if (!((edited_result["number_of_affected_rows"]) > 0)) {
                        return new Dictionary<string, string>() { { "saved", "false" }, { "error", "Edit Operation Failed" } };
                    }
                    else {
                        return new Dictionary<string, string>() { { "saved", "true" }, { "id", record.id.ToString() } };
                    }
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                return new Dictionary<string, string>() { { "saved", "false" }, { "error", "Cannot Save" } };
            }
        }
        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validationList) {
            try {
                List<KeyValuePair<string, string>> error_list = new List<KeyValuePair<string, string>>();
                // A field missing from the dictionary throws, which yields only the
                // cannot_validate entry instead of per-field errors.
                if (Validation.StringIsEmptyOrNull(validationList["printer_cmb"])) {
                    error_list.Add(new KeyValuePair<string, string>("printer_cmb", "• Printer Name is Required"));
                }
                if (Validation.StringIsEmptyOrNull(validationList["printer_type_cmb"])) {
                    error_list.Add(new KeyValuePair<string, string>("printer_type_cmb", "• Printer Type is Required"));
                }
                if (Validation.StringIsEmptyOrNull(validationList["description_txt"])) {
                    error_list.Add(new KeyValuePair<string, string>("description_txt", "• Description is Required"));
                }
                return error_list;
            } catch (Exception ex) {
                Log.LogError(ex);
                List<KeyValuePair<string, string>> error_list = new List<KeyValuePair<string, string>>();
                error_list.Add(new KeyValuePair<string, string>("cannot_validate", "Cannot Validate"));
                return error_list;
            }
        }
    }
}
