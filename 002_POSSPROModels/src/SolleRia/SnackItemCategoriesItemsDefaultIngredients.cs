/*
 * Handles saving, deleting and validating SnackItemCategoriesItemsDefaultIngredient records, and
 * passes the work to the matching POSSPRO_Models class. Rights are read from the
 * items_and_categories module. SaveRecord runs ValidateDuplicates first, then IsAddMode chooses
 * between insert and update; ValidateForm is a separate check. DeleteRecord returns a plain bool.
 * Every method logs caught exceptions and returns a failure value instead of throwing.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;

namespace SolleRia
{
    public class SnackItemCategoriesItemsDefaultIngredients
    {
        /// <summary>
        /// Treats id 0 as a new record: 0 gives true and leads to an insert, while any other id
        /// gives false and leads to an update.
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
        /// Permissions come from the items_and_categories module rather than a table-specific one;
        /// if anything fails, add, edit and delete all come back false.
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
        /// True only if at least one row was deleted. An id with no row and a thrown exception both
        /// give false, and the caller cannot tell them apart.
        /// </summary>
        public static bool DeleteRecord(long recordId)
        {
            try
            {
                return POSSPRO_Models.SnackItemCategoriesItemsDefaultIngredients.DeleteRecord(recordId)["number_of_affected_rows"] > 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Passes snack_item_categories_items_id along with the description and record id, and the
        /// message refers to the current item, so the check involves that item value as well as the
        /// text.
        /// </summary>
        public static Dictionary<string, string> ValidateDuplicates(SnackItemCategoriesItemsDefaultIngredient record)
        {
            try
            {
                Dictionary<string, string> output = new Dictionary<string, string> { ["error"] = "" };

                if (POSSPRO_Models.SnackItemCategoriesItemsDefaultIngredients.RecordHasFieldWithValue("description", record.description, record.snack_item_categories_items_id, record.id))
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
        /// Returns saved as true or false in string form; on success, id carries inserted_id for an
        /// insert or record.id for an update. Any duplicate error, including the Duplicate
        /// Validation Failed text from a caught exception, stops the save before any insert or
        /// update.
        /// </summary>
        public static Dictionary<string, string> SaveRecord(SnackItemCategoriesItemsDefaultIngredient record)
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
                    Dictionary<string, long> result = POSSPRO_Models.SnackItemCategoriesItemsDefaultIngredients.InsertRecord(record);
                    if (result["number_of_affected_rows"] <= 0)
                        return new Dictionary<string, string> { ["saved"] = "false", ["error"] = "Insert Operation Failed" };
                    return new Dictionary<string, string> { ["saved"] = "true", ["id"] = result["inserted_id"].ToString() };
                }
                else
                {
                    // An update that reports zero affected rows is returned as Edit Operation
                    // Failed.
                    if (POSSPRO_Models.SnackItemCategoriesItemsDefaultIngredients.UpdateRecord(record.id, record)["number_of_affected_rows"] <= 0)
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
        /// An empty list means the form is valid. A validationList without description_txt throws
        /// KeyNotFoundException, and the catch turns that into a single cannot_validate entry.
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
