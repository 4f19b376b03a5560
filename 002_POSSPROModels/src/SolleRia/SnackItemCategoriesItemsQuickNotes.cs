/*
 * Handles saving, deleting and validating SnackItemCategoriesItemsQuickNote records on top of
 * POSSPRO_Models.SnackItemCategoriesItemsQuickNotes, using the rights of the items_and_categories
 * module. A save runs the duplicate check first, then IsAddMode chooses between insert and update,
 * and the affected-row count decides success. ValidateForm checks the raw form separately. Each
 * method catches and logs its own exceptions and returns a failure value.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;

namespace SolleRia
{
    public class SnackItemCategoriesItemsQuickNotes
    {
        /// <summary>
        /// An id of 0 means the note has not been stored yet, so 0 returns true and SaveRecord
        /// inserts; for example, 7 returns false and SaveRecord updates.
        /// </summary>
        public static bool IsAddMode(long recordId)
        {
            try
            {
                return recordId == 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Reads add, edit and delete from the items_and_categories module; if anything throws, all
        /// three come back false, so the caller falls back to denying access.
        /// </summary>
        public static Dictionary<string, bool> LoadPermissions()
        {
            try
            {
                Dictionary<string, bool> permissionsList = new Dictionary<string, bool>();
                List<UserPermission> permissions = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction("items_and_categories", 0);
                permissionsList.Add("add", SolleRia.permissions.SearchForPermission(permissions, "items_and_categories", "add"));
                permissionsList.Add("edit", SolleRia.permissions.SearchForPermission(permissions, "items_and_categories", "edit"));
                permissionsList.Add("delete", SolleRia.permissions.SearchForPermission(permissions, "items_and_categories", "delete"));
                return permissionsList;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return new Dictionary<string, bool> { ["add"] = false, ["edit"] = false, ["delete"] = false };
            }
        }

        /// <summary>
        /// Returns true only when at least one row was removed. Both a missing row and an exception
        /// give false.
        /// </summary>
        public static bool DeleteRecord(long recordId)
        {
            try
            {
                return POSSPRO_Models.SnackItemCategoriesItemsQuickNotes.DeleteRecord(recordId)["number_of_affected_rows"] > 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// The description is checked together with snack_item_categories_items_id and the record
        /// id, and the message says the description already exists for the current item.
        /// </summary>
        public static Dictionary<string, string> ValidateDuplicates(SnackItemCategoriesItemsQuickNote record)
        {
            try
            {
                Dictionary<string, string> output = new Dictionary<string, string> { ["error"] = "" };

                if (POSSPRO_Models.SnackItemCategoriesItemsQuickNotes.RecordHasFieldWithValue("description", record.description, record.snack_item_categories_items_id, record.id))
                    output["error"] = "• Description Already Exists for Current Item";

                return output;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return new Dictionary<string, string> { ["error"] = "Duplicate Validation Failed" };
            }
        }

        /// <summary>
        /// On success, id is the new inserted_id for an insert or the existing record.id for an
        /// update, both as strings. A non-empty duplicate error returns saved false at once,
        /// including the Duplicate Validation Failed text produced when the check itself throws.
        /// </summary>
        public static Dictionary<string, string> SaveRecord(SnackItemCategoriesItemsQuickNote record)
        {
            try
            {
                Dictionary<string, string> output = new Dictionary<string, string>();

                // Validate duplicates first
                Dictionary<string, string> duplicateValidation = ValidateDuplicates(record);
                if (!string.IsNullOrEmpty(duplicateValidation["error"]))
                {
                    return new Dictionary<string, string> { ["saved"] = "false", ["error"] = duplicateValidation["error"] };
                }

                if (IsAddMode(record.id))
                {
                    Dictionary<string, long> result = POSSPRO_Models.SnackItemCategoriesItemsQuickNotes.InsertRecord(record);
                    if (result["number_of_affected_rows"] <= 0)
                        return new Dictionary<string, string> { ["saved"] = "false", ["error"] = "Insert Operation Failed" };
                    return new Dictionary<string, string> { ["saved"] = "true", ["id"] = result["inserted_id"].ToString() };
                }
                else
                {
                    // Zero affected rows from the update counts as a failed edit.
                    if (POSSPRO_Models.SnackItemCategoriesItemsQuickNotes.UpdateRecord(record.id, record)["number_of_affected_rows"] <= 0)
                        return new Dictionary<string, string> { ["saved"] = "false", ["error"] = "Edit Operation Failed" };
                    return new Dictionary<string, string> { ["saved"] = "true", ["id"] = record.id.ToString() };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return new Dictionary<string, string> { ["saved"] = "false", ["error"] = "Cannot Save" };
            }
        }

        /// <summary>
        /// An empty result means valid. description_txt must be a key in validationList, or the
        /// indexer throws and the caller gets only the cannot_validate entry.
        /// </summary>
        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validationList)
        {
            try
            {
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

                if (Validation.StringIsEmptyOrNull(validationList["description_txt"])) 
                    list.Add(new KeyValuePair<string, string>("description_txt", "• Description is Required"));

                return list;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                List<KeyValuePair<string, string>> errorList = new List<KeyValuePair<string, string>>();
                errorList.Add(new KeyValuePair<string, string>("cannot_validate", "Cannot Validate"));
                return errorList;
            }
        }
    }
}
