/*
 * Supports the items placed in item categories: it reads items_and_categories permissions, deletes
 * an item together with its dependent rows, checks whether an item is already placed, and inserts
 * or updates through POSSPRO_Models.SnackItemCategoriesItems. Deletion clears default ingredients,
 * major selections and quick notes for the item before it removes the item row itself. Saving runs
 * the duplicate check first, then inserts when the id is zero and updates otherwise. All methods
 * log exceptions and return failure results instead of throwing.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
namespace SolleRia {
    public class SnackItemCategoriesItems {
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
                // Permissions come from the shared items_and_categories action.
                List<UserPermission> laoded_permissions = UserPermissions.LoadRecordsByUserIdandAction("items_and_categories");
                permissions_list.Add("add", permissions.SearchForPermission(laoded_permissions, "items_and_categories", "add"));
                permissions_list.Add("edit", permissions.SearchForPermission(laoded_permissions, "items_and_categories", "edit"));
                permissions_list.Add("delete", permissions.SearchForPermission(laoded_permissions, "items_and_categories", "delete"));
                return permissions_list;
            } catch (Exception ex) {
                Log.LogError(ex);
                // Every right is false when loading fails.
                return new Dictionary<string, bool>() { { "add", false }, { "edit", false }, { "delete", false } };
            }
        }
        public static bool DeleteRecord(long recordId) {
            try {
                // Dependent rows are cleared first, in this order, before the item row; their
                // results are not checked, so only the final delete decides the returned bool.
                POSSPRO_Models.SnackItemCategoriesItemsDefaultIngredients.DeleteRecordsForSnackRestaurantItemsCategoriesItem(recordId);
                POSSPRO_Models.SnackItemCategoriesItemsMajorSelections.DeleteRecordsForSnackRestaurantItemsCategoriesItem(recordId);
                POSSPRO_Models.SnackItemCategoriesItemsQuickNotes.DeleteRecordsForSnackRestaurantItemsCategoriesItem(recordId);
                // True when at least one item row was removed; an exception in any of the four
                // calls gives false.
                return (((POSSPRO_Models.SnackItemCategoriesItems.DeleteRecord(recordId))["number_of_affected_rows"]) > 0);
            } catch (Exception ex) {
                Log.LogError(ex);
                return false;
            }
        }
        public static Dictionary<string, string> ValidateDuplicates(SnackItemCategoriesItem record) {
            try {
                Dictionary<string, string> transaction_result = new Dictionary<string, string>() { { "error", "" } };
                // Only the item id and the record's id are passed, with no category, so a matching
                // item counts wherever it is placed, which is why the message names the current or
                // another category.
                if (POSSPRO_Models.SnackItemCategoriesItems.ItemExistsForSameCategory(record.item_id, record.id)) {
                    transaction_result["error"] = "• Item Already Exists in the Current or Another Category";
                }
                return transaction_result;
            } catch (Exception ex) {
                Log.LogError(ex);
                return new Dictionary<string, string>() { { "error", "Duplicate Validation Failed" } };
            }
        }
        public static Dictionary<string, string> SaveRecord(SnackItemCategoriesItem record) {
            try {
                Dictionary<string, string> transaction_result = new Dictionary<string, string>();
                var validation_result = ValidateDuplicates(record);
                // Any duplicate message ends the save before a write.
                if (!string.IsNullOrEmpty(validation_result["error"])) {
                    return new Dictionary<string, string>() { { "saved", "false" }, { "error", validation_result["error"] } };
                }
                if (IsAddMode(record.id)) {
                    // A zero id inserts, and the new id is read from inserted_id.
                    var inserted_result = POSSPRO_Models.SnackItemCategoriesItems.InsertRecord(record);
                    if (!((inserted_result["number_of_affected_rows"]) > 0)) {
                        return new Dictionary<string, string>() { { "saved", "false" }, { "error", "Insert Operation Failed" } };
                    }
                    else {
                        return new Dictionary<string, string>() { { "saved", "true" }, { "id", inserted_result["inserted_id"].ToString() } };
                    }
                }
                else {
                    // A nonzero id updates that row; zero affected rows reports an edit failure,
                    // and success echoes the record's id.
                    var edited_result = POSSPRO_Models.SnackItemCategoriesItems.UpdateRecord(record.id, record);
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
                // An empty item_id and the literal string 0 both count as missing.
                if ((Validation.StringIsEmptyOrNull(validationList["item_id"])) || ((validationList["item_id"]) == "0")) {
                    error_list.Add(new KeyValuePair<string, string>("item_id", "• Item Selection is Required"));
                }
                // The printer field fails when it is empty or equal to the string 989898; any
                // other text passes, and a missing key throws into the cannot_validate result.
                if (Validation.StringIsEmptyOrNull(validationList["printer_cmb"])||(validationList["printer_cmb"].ToString()=="989898")) {
                    error_list.Add(new KeyValuePair<string, string>("printer_cmb", "• Prints On is Required"));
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
