/*
 * Supports the add-ons of an item category: it reads items_and_categories permissions, deletes
 * add-ons, rejects an item already added to the same category, and inserts or updates through
 * POSSPRO_Models.SnackItemCategoriesAddOns. SaveRecord calls the duplicate check before writing
 * and uses IsAddMode to pick insert or update. Failures are logged and turned into false or
 * error-keyed results rather than thrown.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
namespace SolleRia {
    public class SnackItemCategoriesAddOns {
        /// <summary>
        /// Zero means a new add-on; every other id is edited.
        /// </summary>
        public static bool IsAddMode(long recordId) {
            try {
                return (recordId == 0);
            } catch (Exception ex) {
                Log.LogError(ex);
                return false;
            }
        }
        /// <summary>
        /// Loads the permission rows once and looks up add, edit and delete in them.
        /// </summary>
        public static Dictionary<string, bool> LoadPermissions() {
            try {
                Dictionary<string, bool> permissions_list = new Dictionary<string, bool>();
                List<UserPermission> laoded_permissions = UserPermissions.LoadRecordsByUserIdandAction("items_and_categories");
                permissions_list.Add("add", permissions.SearchForPermission(laoded_permissions, "items_and_categories", "add"));
                permissions_list.Add("edit", permissions.SearchForPermission(laoded_permissions, "items_and_categories", "edit"));
                permissions_list.Add("delete", permissions.SearchForPermission(laoded_permissions, "items_and_categories", "delete"));
                return permissions_list;
            } catch (Exception ex) {
                Log.LogError(ex);
                // All three rights fall back to false when loading fails.
                return new Dictionary<string, bool>() { { "add", false }, { "edit", false }, { "delete", false } };
            }
        }
        public static bool DeleteRecord(long recordId) {
            try {
                // Reduces the model's result to a bool: true only when at least one row was
                // removed, and false on zero rows or on an exception.
                return (((POSSPRO_Models.SnackItemCategoriesAddOns.DeleteRecord(recordId))["number_of_affected_rows"]) > 0);
            } catch (Exception ex) {
                Log.LogError(ex);
                return false;
            }
        }
        public static Dictionary<string, string> ValidateDuplicates(SnackItemCategoriesAddOn record) {
            try {
                Dictionary<string, string> transaction_result = new Dictionary<string, string>() { { "error", "" } };
                // Both the item and the category are passed along with the record's id, matching
                // the message about the current category.
                if (POSSPRO_Models.SnackItemCategoriesAddOns.ItemExistsForSameCategory(record.item_id, record.snack_item_categories_id, record.id)) {
                    transaction_result["error"] = "• AddOn Item Already Exists in Current Category";
                }
                return transaction_result;
            } catch (Exception ex) {
                Log.LogError(ex);
                return new Dictionary<string, string>() { { "error", "Duplicate Validation Failed" } };
            }
        }
        public static Dictionary<string, string> SaveRecord(SnackItemCategoriesAddOn record) {
            try {
                Dictionary<string, string> transaction_result = new Dictionary<string, string>();
                var validation_result = ValidateDuplicates(record);
                // A non-empty error stops the save before any write and is returned under error,
                // with saved set to false.
                if (!string.IsNullOrEmpty(validation_result["error"])) {
                    return new Dictionary<string, string>() { { "saved", "false" }, { "error", validation_result["error"] } };
                }
                if (IsAddMode(record.id)) {
                    var inserted_result = POSSPRO_Models.SnackItemCategoriesAddOns.InsertRecord(record);
                    if (!((inserted_result["number_of_affected_rows"]) > 0)) {
                        return new Dictionary<string, string>() { { "saved", "false" }, { "error", "Insert Operation Failed" } };
                    }
                    else {
                        // Success returns saved as the string true plus the new id from the
                        // model's inserted_id entry.
                        return new Dictionary<string, string>() { { "saved", "true" }, { "id", inserted_result["inserted_id"].ToString() } };
                    }
                }
                else {
                    // Edits by the record's own id and reports success with that same id, since an
                    // update produces no new id.
                    var edited_result = POSSPRO_Models.SnackItemCategoriesAddOns.UpdateRecord(record.id, record);
                    if (!((edited_result["number_of_affected_rows"]) > 0)) {
                        // Zero affected rows is treated as a failed edit.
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
                // An empty item_id and the literal string 0 are both rejected; a missing key
                // throws and returns only cannot_validate.
                if ((Validation.StringIsEmptyOrNull(validationList["item_id"])) || ((validationList["item_id"]) == "0")) {
                    error_list.Add(new KeyValuePair<string, string>("item_id", "• AddOn Item Selection is Required"));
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
