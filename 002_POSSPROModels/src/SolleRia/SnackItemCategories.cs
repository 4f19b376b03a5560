/*
 * Supports item-category records: it reads items_and_categories permission rows, deletes
 * categories, proposes the next on-screen order, checks for a duplicate description and saves
 * through POSSPRO_Models.SnackItemCategories. When a record is saved, any category that the lookup
 * finds already holding that record's on-screen order is moved to one past the current highest
 * order. That move runs before an insert, but only after a successful update. Every method logs
 * and swallows its own exceptions and returns a result shaped like a failure.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
namespace SolleRia {
    public class SnackItemCategories {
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
                // Permissions are read for the shared items_and_categories action, the same one
                // used by the add-on, item and major-selection classes.
                List<UserPermission> laoded_permissions = UserPermissions.LoadRecordsByUserIdandAction("items_and_categories");
                permissions_list.Add("add", permissions.SearchForPermission(laoded_permissions, "items_and_categories", "add"));
                permissions_list.Add("edit", permissions.SearchForPermission(laoded_permissions, "items_and_categories", "edit"));
                permissions_list.Add("delete", permissions.SearchForPermission(laoded_permissions, "items_and_categories", "delete"));
                return permissions_list;
            } catch (Exception ex) {
                Log.LogError(ex);
                return new Dictionary<string, bool>() { { "add", false }, { "edit", false }, { "delete", false } };
            }
        }
        public static Dictionary<string, object> DeleteRecord(long recordId) {
            try {
                // The model's result dictionary is handed back unchanged, so its keys come from
                // the model; only the failure path here builds success and error keys.
                return POSSPRO_Models.SnackItemCategories.DeleteRecord(recordId);
            } catch (Exception ex) {
                Log.LogError(ex);
                return new Dictionary<string, object>() { { "success", false }, { "error", "Delete Record Error" } };
            }
        }
        public static long GetNextOnScreenOrder() {
            try {
                // One past the current highest order: a highest value of 7 gives 8. A failure
                // returns 0.
                return ((POSSPRO_Models.SnackItemCategories.GetMaxOnScreenOrder()) + 1);
            } catch (Exception ex) {
                Log.LogError(ex);
                return 0;
            }
        }
        public static Dictionary<string, string> ValidateDuplicates(SnackItemCategory record) {
            try {
                Dictionary<string, string> transaction_result = new Dictionary<string, string>() { { "error", "" } };
                // Only the description is checked for duplicates; a repeated on-screen order is
                // not an error here, because saving moves the other record instead.
                if (POSSPRO_Models.SnackItemCategories.RecordHasFieldWithValue("description", record.description, record.id)) {
                    transaction_result["error"] = "• Description Already Exists";
                }
                return transaction_result;
            } catch (Exception ex) {
                Log.LogError(ex);
                return new Dictionary<string, string>() { { "error", "Duplicate Validation Failed" } };
            }
        }
        public static void ReorderExistingRecordWithSameScreenOrder(SnackItemCategory record) {
            try {
                // When the order value is already taken, the holder found by the lookup is moved
                // to one past the current maximum; for example, saving order 3 while another
                // category has 3 and the highest is 9 moves that category to 10.
                if (POSSPRO_Models.SnackItemCategories.RecordHasFieldWithValue("onScreenOrder", record.onScreenOrder.ToString(), record.id)) {
                    var old_record = POSSPRO_Models.SnackItemCategories.LoadRecordByStringValue("onScreenOrder", record.onScreenOrder.ToString(), record.id);
                    old_record.onScreenOrder = POSSPRO_Models.SnackItemCategories.GetMaxOnScreenOrder() + 1;
                    POSSPRO_Models.SnackItemCategories.UpdateRecord(old_record);
                }
            } catch (Exception ex) {
                // Errors are only logged, so a failed move never stops the save that called this
                // method.
                Log.LogError(ex);
            }
        }
        public static Dictionary<string, string> SaveRecord(SnackItemCategory record) {
            try {
                Dictionary<string, string> transaction_result = new Dictionary<string, string>();
                var validation_result = ValidateDuplicates(record);
                if (!string.IsNullOrEmpty(validation_result["error"])) {
                    return new Dictionary<string, string>() { { "saved", "false" }, { "error", validation_result["error"] } };
                }
                if (IsAddMode(record.id)) {
                    // Runs before the insert, so the new row is not yet stored and only an
                    // existing category can match the order value.
                    ReorderExistingRecordWithSameScreenOrder(record);
                    var inserted_result = POSSPRO_Models.SnackItemCategories.InsertRecord(record);
                    if (!((inserted_result["number_of_affected_rows"]) > 0)) {
                        return new Dictionary<string, string>() { { "saved", "false" }, { "error", "Insert Operation Failed" } };
                    }
                    else {
                        return new Dictionary<string, string>() { { "saved", "true" }, { "id", inserted_result["inserted_id"].ToString() } };
                    }
                }
                else {
                    var edited_result = POSSPRO_Models.SnackItemCategories.UpdateRecord(record);
                    if (!((edited_result["number_of_affected_rows"]) > 0)) {
                        return new Dictionary<string, string>() { { "saved", "false" }, { "error", "Edit Operation Failed" } };
                    }
                    else {
                        // Runs only after a successful update, so a failed edit leaves the other
                        // categories' order untouched.
                        ReorderExistingRecordWithSameScreenOrder(record);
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
                if (Validation.StringIsEmptyOrNull(validationList["description_txt"])) {
                    error_list.Add(new KeyValuePair<string, string>("description_txt", "• Description is Required"));
                }
                // The order must be present and numeric; a number that is already in use is
                // accepted here and handled during the save.
                if (Validation.StringIsEmptyOrNull(validationList["onscreen_order_txt"]) || !Validation.StringIsNumeric(validationList["onscreen_order_txt"])) {
                    error_list.Add(new KeyValuePair<string, string>("onscreen_order_txt", "• On Screen Order is Required and Should be a Number"));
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
