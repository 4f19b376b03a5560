/*
 * Supports the major selections attached to one category item: it reads items_and_categories
 * permissions, deletes a selection, rejects a description already used for the same item, and
 * saves through POSSPRO_Models.SnackItemCategoriesItemsMajorSelections. SaveRecord consults
 * ValidateDuplicates before writing and uses IsAddMode to choose insert or update. When an item is
 * deleted, SnackItemCategoriesItems.DeleteRecord also removes its selections in bulk, but that
 * path calls the model directly, not this class.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
namespace SolleRia {
    public class SnackItemCategoriesItemsMajorSelections {
        /// <summary>
        /// Zero marks a new selection; any other id is an edit.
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
                // Permission rows are fetched once for items_and_categories and searched for each
                // of the three rights; a failure yields all three as false.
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
        public static bool DeleteRecord(long recordId) {
            try {
                // True only when the model reports at least one removed row; exceptions give
                // false.
                return (((POSSPRO_Models.SnackItemCategoriesItemsMajorSelections.DeleteRecord(recordId))["number_of_affected_rows"]) > 0);
            } catch (Exception ex) {
                Log.LogError(ex);
                return false;
            }
        }
        public static Dictionary<string, string> ValidateDuplicates(SnackItemCategoriesItemsMajorSelection record) {
            try {
                Dictionary<string, string> transaction_result = new Dictionary<string, string>() { { "error", "" } };
                // The owning item's id is passed with the description and the record's id, so the
                // check is tied to one item, as the message states.
                if (POSSPRO_Models.SnackItemCategoriesItemsMajorSelections.RecordHasFieldWithValue("description", record.description, record.snack_item_categories_items_id, record.id)) {
                    transaction_result["error"] = "• Description Already Exists for Current Item";
                }
                return transaction_result;
            } catch (Exception ex) {
                Log.LogError(ex);
                return new Dictionary<string, string>() { { "error", "Duplicate Validation Failed" } };
            }
        }
        public static Dictionary<string, string> SaveRecord(SnackItemCategoriesItemsMajorSelection record) {
            try {
                Dictionary<string, string> transaction_result = new Dictionary<string, string>();
                var validation_result = ValidateDuplicates(record);
                // A duplicate stops the save, and its message is passed through with saved set to
                // false.
                if (!string.IsNullOrEmpty(validation_result["error"])) {
                    return new Dictionary<string, string>() { { "saved", "false" }, { "error", validation_result["error"] } };
                }
                if (IsAddMode(record.id)) {
                    // New rows report the id from inserted_id; edited rows report their existing
                    // id.
                    var inserted_result = POSSPRO_Models.SnackItemCategoriesItemsMajorSelections.InsertRecord(record);
                    if (!((inserted_result["number_of_affected_rows"]) > 0)) {
                        return new Dictionary<string, string>() { { "saved", "false" }, { "error", "Insert Operation Failed" } };
                    }
                    else {
                        return new Dictionary<string, string>() { { "saved", "true" }, { "id", inserted_result["inserted_id"].ToString() } };
                    }
                }
                else {
                    var edited_result = POSSPRO_Models.SnackItemCategoriesItemsMajorSelections.UpdateRecord(record.id, record);
                    // An update that touches no rows is reported as Edit Operation Failed.
                    if (!((edited_result["number_of_affected_rows"]) > 0)) {
                        return new Dictionary<string, string>() { { "saved", "false" }, { "error", "Edit Operation Failed" } };
                    }
                    else {
                        return new Dictionary<string, string>() { { "saved", "true" }, { "id", record.id.ToString() } };
                    }
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                // Any exception during the checks or writes ends here with saved set to false and
                // a generic message.
                return new Dictionary<string, string>() { { "saved", "false" }, { "error", "Cannot Save" } };
            }
        }
        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validationList) {
            try {
                List<KeyValuePair<string, string>> error_list = new List<KeyValuePair<string, string>>();
                // Only the description is required; a missing description_txt key throws and
                // produces the single cannot_validate entry.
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
