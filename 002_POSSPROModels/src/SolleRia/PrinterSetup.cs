/*
 * Static helpers behind a printer-setup form: they tell whether a record id means a new entry,
 * gather the current user's add, edit and delete rights, validate form fields, and save or delete
 * records through POSSPRO_Models.PrinterSetups. SaveRecord runs a duplicate-name check first, then
 * uses IsAddMode to choose between insert and update. Every method catches exceptions, logs them,
 * and returns a fallback value (false, all-false permissions, a failure dictionary or a single
 * validation error) instead of throwing.
 */
using System;
using System.Collections.Generic;
using POSSPRO_Models;
using LorroNia;

namespace SolleRia

{
    public class PrinterSetup
    {

        /// <summary>
        /// An id of 0 marks a record that has not been stored yet; any other value, including a
        /// negative one, counts as edit mode.
        /// </summary>
        public static bool IsAddMode(long recordId)
        {
            try
            {
                return (recordId == 0);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                return false;
            }
        }

        /// <summary>
        /// The result holds exactly the keys "add", "edit" and "delete"; if loading fails the catch
        /// returns all three as false, so callers deny every action.
        /// </summary>
        public static Dictionary<string, bool> LoadPermissions()
        {
            try
            {
                Dictionary<string, bool> permission_list = new Dictionary<string, bool>();

                // Permissions are loaded for the logged-in user and current company taken from
                // Session, passing "printer_setup" as the action.
                List<UserPermission> user_permissions = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction(Session.user_profile.user_id, Session.company.id, "printer_setup");
                permission_list.Add("add", permissions.SearchForPermission(user_permissions, "printer_setup", "add"));
                permission_list.Add("edit", permissions.SearchForPermission(user_permissions, "printer_setup", "edit"));
                permission_list.Add("delete", permissions.SearchForPermission(user_permissions, "printer_setup", "delete"));

                return permission_list;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                return new Dictionary<string, bool>
                {
                    ["add"] = false,
                    ["edit"] = false,
                    ["delete"] = false
                };
            }
        }

        public static bool DeleteRecord(long recordId)
        {
            try
            {
                var result = POSSPRO_Models.PrinterSetups.DeleteRecord(recordId);
                // Success means the delete reported at least one affected row; an id that matches
                // nothing gives 0 and therefore false.
                return result["number_of_affected_rows"] > 0;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                return false;
            }
        }

        /// <summary>
        /// Returns "saved" as "true" or "false"; on success "id" carries the new or existing record
        /// id, on failure "error" carries a message. selectedPrinter is used only by the duplicate
        /// check, while record is what gets written.
        /// </summary>
        public static Dictionary<string, string> SaveRecord(long recordId, string selectedPrinter, POSSPRO_Models.PrinterSetup record)
        {
            try
            {

                Dictionary<string, string> result = new Dictionary<string, string>();

                // The duplicate-name check runs before either insert or update, so a matching
                // printer name stops the save with no write.
                if (POSSPRO_Models.PrinterSetups.RecordHasFieldWithValue("printerName", selectedPrinter, recordId))
                {
                    return new Dictionary<string, string> { { "saved", "false" }, { "error", "Printer Already Exists" } };

                }


                if (IsAddMode(recordId))
                {
                    Dictionary<string, long> myresult = POSSPRO_Models.PrinterSetups.InsertRecord(record);
                    if (myresult["number_of_affected_rows"] > 0)
                    {
                        // The id reported back is the inserted_id from the insert result.
                        return new Dictionary<string, string> { { "saved", "true" }, { "id", myresult["inserted_id"].ToString() } };
                    }
                    else
                    {
                        return new Dictionary<string, string> { { "saved", "false" }, { "error", "Insert Operation Failed" } };
                    }
                }
                else
                {
                    Dictionary<string, long> myresult = POSSPRO_Models.PrinterSetups.UpdateRecord(recordId, record);
                    if (myresult["number_of_affected_rows"] > 0)
                    {
                        // An update keeps the caller's recordId as the returned id.
                        return new Dictionary<string, string> { { "saved", "true" }, { "id", recordId.ToString() } };
                    }
                    else
                    {
                        return new Dictionary<string, string> { { "saved", "false" }, { "error", "Edit Operation Failed" } };
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                return new Dictionary<string, string> { { "saved", "false" }, { "error", "Cannot Save" } };
            }



        }

        /// <summary>
        /// An empty list means the form passed; each empty field adds one pair of field name and
        /// message, in the order checked. All three keys must be present in validation_list,
        /// because a missing key throws KeyNotFoundException, which the catch turns into a single
        /// "cannot_validate" entry.
        /// </summary>
        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validation_list)
        {
            try
            {

                List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();

                if (Validation.StringIsEmptyOrNull(validation_list["printer_cmb"])) { result.Add(new KeyValuePair<string, string>("printer_cmb", "Printer Name is Required")); }
                if (Validation.StringIsEmptyOrNull(validation_list["printer_type_cmb"])) { result.Add(new KeyValuePair<string, string>("printer_type_cmb", "Printer Type is Required")); }
                if (Validation.StringIsEmptyOrNull(validation_list["description_txt"])) { result.Add(new KeyValuePair<string, string>("description_txt", "Description is Required")); }

                return result;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
                result.Add(new KeyValuePair<string, string>("cannot_validate", "Cannot Validate"));
                return result;
            }
        }
    }
}
