/*
 * Sits between a sales-type form and POSSPRO_Models.SalesTypes. It reads the add, edit and delete
 * rights for the sales_types module, checks form input and uniqueness, and turns the row counts
 * from insert, update and delete into string-keyed result dictionaries. SaveRecord runs
 * ValidateDuplicates before writing and uses IsAddMode to choose between insert and update.
 * ValidateForm is separate, and SaveRecord doesn't call it. Each method catches its own
 * exceptions, logs them through Log.LogError, and returns a failure-shaped value instead of
 * throwing.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;

namespace SolleRia
{
    public class SalesTypes
    {
        /// <summary>
        /// An id of 0 marks a record that is not stored yet, so 0 gives true (insert) and any other
        /// id, such as 42, gives false (update).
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
        /// Always returns the keys add, edit and delete for the sales_types module; if loading
        /// fails, all three are false, so the caller falls back to no rights rather than seeing an
        /// error.
        /// </summary>
        public static Dictionary<string, bool> LoadPermissions()
        {
            try
            {
                Dictionary<string, bool> permissionsList = new Dictionary<string, bool>();
                List<UserPermission> permissions = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction("sales_types", 0);
                permissionsList.Add("add", SolleRia.permissions.SearchForPermission(permissions, "sales_types", "add"));
                permissionsList.Add("edit", SolleRia.permissions.SearchForPermission(permissions, "sales_types", "edit"));
                permissionsList.Add("delete", SolleRia.permissions.SearchForPermission(permissions, "sales_types", "delete"));
                return permissionsList;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return new Dictionary<string, bool> { ["add"] = false, ["edit"] = false, ["delete"] = false };
            }
        }

        /// <summary>
        /// success is true only when the delete affected at least one row. When nothing matched,
        /// success is false and error stays empty; only an exception sets the Cannot Delete Record
        /// text.
        /// </summary>
        public static Dictionary<string, object> DeleteRecord(long recordId)
        {
            try
            {
                Dictionary<string, object> output = new Dictionary<string, object> { ["success"] = false, ["error"] = "" };
                output["success"] = POSSPRO_Models.SalesTypes.DeleteRecord(recordId)["number_of_affected_rows"] > 0;
                return output;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return new Dictionary<string, object> { ["success"] = false, ["error"] = "Cannot Delete Record" };
            }
        }

        /// <summary>
        /// error stays empty when the record passes. If both checks fail, the default-selection
        /// message overwrites the description message, so only one error is reported.
        /// </summary>
        public static Dictionary<string, string> ValidateDuplicates(SalesType record)
        {
            try
            {
                Dictionary<string, string> output = new Dictionary<string, string> { ["error"] = "" };

                // A description cannot be duplicated
                if (POSSPRO_Models.SalesTypes.RecordHasFieldWithValue("description", record.description, record.id))
                    output["error"] = "• Description Already Exists";

                // If a record wants to be flagged as the default selection for sales type in the POS, 
                // we need to validate that when editing/creating a new record, no other record already 
                // has its default selection set to 1. Remember, at any given moment only one record 
                // can be flagged as the default selection, which is used while creating new POS sales
                if (record.defaultSelection == "1" && 
                    POSSPRO_Models.SalesTypes.RecordHasFieldWithValue("defaultSelection", "1", record.id))
                    output["error"] = "• Default Selection Already Exists";

                return output;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return new Dictionary<string, string> { ["error"] = "Duplicate Validation Failed" };
            }
        }

        /// <summary>
        /// Returns saved as the string true or false; on success, id holds inserted_id for an
        /// insert or the record's own id for an update. A duplicate error stops the write, and so
        /// does an exception inside ValidateDuplicates, because its catch returns a non-empty
        /// error.
        /// </summary>
        public static Dictionary<string, string> SaveRecord(SalesType record)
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
                    Dictionary<string, long> result = POSSPRO_Models.SalesTypes.InsertRecord(record);
                    if (result["number_of_affected_rows"] <= 0)
                        return new Dictionary<string, string> { ["saved"] = "false", ["error"] = "Insert Operation Failed" };
                    return new Dictionary<string, string> { ["saved"] = "true", ["id"] = result["inserted_id"].ToString() };
                }
                else
                {
                    // Any update that reports zero affected rows is treated as a failed edit, even
                    // without an exception.
                    if (POSSPRO_Models.SalesTypes.UpdateRecord(record.id, record)["number_of_affected_rows"] <= 0)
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
        /// Returns one field/message pair per problem, so an empty list means the form passed.
        /// validationList must contain description_txt; if it is missing, the indexer throws inside
        /// the try and the result is the single cannot_validate entry.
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
