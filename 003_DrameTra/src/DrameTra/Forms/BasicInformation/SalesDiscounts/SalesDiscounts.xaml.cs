/*
 * Edits one sales discount percentage in a window opened from the discount list window, which is
 * expected as its Owner. When discount_id is 0 the form works in add mode and saving inserts a
 * record. Otherwise the list sets discount_id and calls FillFormRecord, and saving updates that
 * record. On load the window copies the list's search text and enables save and delete from the
 * user's sales_discounts permissions. Saving validates the text box, inserts or updates, refreshes
 * the owner's grid with the copied search text, then closes and brings the owner back to the
 * front.
 */
using SolleRia;
using DrameTra.Forms.BasicInformation.SalesDiscountsList;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Reflection;

namespace DrameTra.Forms.BasicInformation.SalesDiscounts
{
    /// <summary>
    /// Interaction logic for SalesDiscounts.xaml
    /// </summary>
    public partial class SalesDiscounts : Window
    {
        /// <summary>
        /// Copied from the list window's static search text when this window loads. The grid
        /// refresh after a save or delete then reapplies the same filter.
        /// </summary>
        public static string list_search_string = "";

        /// <summary>
        /// 0 means a new record. Any other value is the id of the record being edited, set by the
        /// list before FillFormRecord. After an insert it holds the new id.
        /// </summary>
        public long discount_id = 0;

        /// <summary>
        /// Reused on every save: FillValidationList clears it and refills it with the single
        /// "discount" entry that goes to the validator.
        /// </summary>
        public Dictionary<string, string> validation_dictionary = new Dictionary<string, string>();


        public SalesDiscounts()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void GetListSearchString()
        {
            // Reads the list window's static field, which is updated on every key press there. It
            // therefore holds the last typed text even if Return was never pressed.
            try { list_search_string = Forms.BasicInformation.SalesDiscountsList.SalesDiscountsList.list_search_string; }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        public void FillFormRecord(POSSPRO_Models.SalesDiscount discount)
        {

            try
            {
                // Shows the percentage with two decimals and group separators, so 12.5 becomes
                // "12.50" and 1250 becomes "1,250.00" under an English culture.
                discount_txt.Text = discount.discPerc.ToString("N2");

                // Recomputed here because discount_id, set by the caller before this call, decides
                // between the add and the edit permission rules.
                ApplyPermissions();

                discount_txt.Focus();
                discount_txt.SelectAll();
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }

        }

        public POSSPRO_Models.SalesDiscount GetFormRecord()
        {
            try
            {
                // Loads the stored record so its other fields are carried into the save. Only
                // company_id and discPerc are taken from the session and the form.
                POSSPRO_Models.SalesDiscount discount = POSSPRO_Models.SalesDiscounts.LoadRecordById(discount_id);
                discount.company_id = Session.company.id;
                discount.discPerc = Convert.ToDouble(discount_txt.Text);

                return discount;
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                // After the error is shown, a new empty record is returned instead of null.
                return new POSSPRO_Models.SalesDiscount();
            }
        }

        private void ApplyPermissions()
        {
            try
            {
                // Add mode: there is no stored record to delete, so delete is switched off and
                // save follows the add permission.
                if (discount_id == 0)
                {
                    List<UserPermission> user_permissions = UserPermissions.LoadRecordsByUserIdandAction("sales_discounts");
                    bool add_permission = permissions.SearchForPermission(user_permissions, "sales_discounts", "add");
                    bool edit_permission = permissions.SearchForPermission(user_permissions, "sales_discounts", "edit");
                    bool delete_permission = permissions.SearchForPermission(user_permissions, "sales_discounts", "delete");

                    items_delete.IsEnabled = false;

                    if (!add_permission)
                    {
                        items_save.IsEnabled = false;
                    }

                    else
                    {
                        items_save.IsEnabled = true;
                    }
                }

                else
                {
                    // Edit mode: delete follows the delete permission and save follows the edit
                    // permission.
                    List<UserPermission> user_permissions = UserPermissions.LoadRecordsByUserIdandAction("sales_discounts");
                    bool add_permission = permissions.SearchForPermission(user_permissions, "sales_discounts", "add");
                    bool edit_permission = permissions.SearchForPermission(user_permissions, "sales_discounts", "edit");
                    bool delete_permission = permissions.SearchForPermission(user_permissions, "sales_discounts", "delete");

                    if (!delete_permission)
                    {
                        items_delete.IsEnabled = false;
                    }

                    else
                    {
                        items_delete.IsEnabled = true;
                    }

                    if (!edit_permission)
                    {
                        items_save.IsEnabled = false;
                    }

                    else
                    {
                        items_save.IsEnabled = true;
                    }
                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private Dictionary<string, string> FillValidationList()
        {

            try
            {
                // Cleared first so that calling Add again on a later save does not throw for a
                // duplicate key.
                validation_dictionary.Clear();
                validation_dictionary.Add("discount", discount_txt.Text);
                return validation_dictionary;
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, string>();
            }
        }

        private void ClearStyles()
        {
            try
            {

                UITextBoxHelper.RemoveTextBoxStyle(discount_txt);

            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void ApplyValidationStyle(List<KeyValuePair<string, string>> validation_list)
        {

            try
            {
                // Resets the text box style before marking errors, so a field corrected since the
                // last save loses its error style.
                ClearStyles();

                foreach (KeyValuePair<string, string> ele in validation_list)
                {
                    // Only the "discount" key maps to a control on this form. Any other key in the
                    // list gets no style.
                    if (ele.Key.ToString() == "discount")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(discount_txt);
                    }
                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void items_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing also raises Window_Closing, which runs the same owner restore.
                Close();

                if (Owner != null)
                {
                    Owner.IsEnabled = true;
                    Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void items_save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is checked and then disabled, so a second click during the save is
                // ignored. Each path below, including the catch, turns it back on.
                if (items_save.IsEnabled)
                {
                    items_save.IsEnabled = false;

                    FillValidationList();

                    // The validator returns one key and message pair for each failed field. An
                    // empty list means the value can be saved.
                    List<KeyValuePair<string, string>> validation_list = SolleRia.SalesDiscounts.ValidateForm(validation_dictionary);

                    ApplyValidationStyle(validation_list);

                    if (validation_list.Count == 0)
                    {
                        if (discount_id == 0)
                        {
                            Dictionary<string, long> result = POSSPRO_Models.SalesDiscounts.InsertRecord(GetFormRecord());

                            // A failed insert is reported by a toast, and the flow still goes on
                            // to refresh the list and close the window.
                            if (result["number_of_affected_rows"] <= 0)
                            {
                                Message.Notify("Insert Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                            }

                            // Stores the new id, so ApplyPermissions below treats the form as an
                            // existing record.
                            discount_id = result["inserted_id"];
                        }

                        else
                        {
                            Dictionary<string, long> result = POSSPRO_Models.SalesDiscounts.UpdateRecord(discount_id, GetFormRecord());

                            if (result["number_of_affected_rows"] <= 0)
                            {
                                Message.Notify("Edit Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                            }

                        }

                        ((SalesDiscountsList.SalesDiscountsList)Owner).FillDataGrid(list_search_string);

                        ApplyPermissions();

                        Close();

                        if (Owner != null)
                        {
                            Owner.IsEnabled = true;
                            Owner.Focusable = true;
                            Owner.Show();
                            Owner.Focus();
                        }

                    }
                    else if (validation_list.Count > 0)
                    {
                        // Joins every validation message on its own line, so two failures show as
                        // two lines in one warning toast.
                        string toast_string = "";

                        foreach (KeyValuePair<string, string> ele in validation_list)
                        {
                            toast_string = toast_string + ele.Value.ToString() + Environment.NewLine;
                        }

                        Message.Notify(toast_string, "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    }


                    items_save.IsEnabled = true;
                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                items_save.IsEnabled = true;
            }
        }

        private void items_delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (items_delete.IsEnabled)
                {
                    items_delete.IsEnabled = false;

                    // The dialog returns the caption of the clicked button. Only "No" cancels; any
                    // other answer goes on with the delete.
                    string response_string = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Delete?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);

                    if (response_string == "No")
                    {
                        items_delete.IsEnabled = true;
                        return;
                    }


                    // Deletes the record identified by discount_id, which is set when the form was
                    // opened for edit.
                    Dictionary<string, long> result = POSSPRO_Models.SalesDiscounts.DeleteRecord(discount_id);

                    if (result["number_of_affected_rows"] > 0)
                    {
                        Message.Notify("Record Deleted!", "Success", POSSPRO_Notifications.ToastNotificationType.Success);
                    }

                    else
                    {
                        Message.Notify("Delete Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    }



                    ((SalesDiscountsList.SalesDiscountsList)Owner).FillDataGrid(list_search_string);

                    Close();

                    if (Owner != null)
                    {
                        Owner.IsEnabled = true;
                        Owner.Focusable = true;
                        Owner.Show();
                        Owner.Focus();
                    }

               items_delete.IsEnabled = true;
                }

            }


            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                items_delete.IsEnabled = true;
            }
        }

        /// <summary>
        /// For a new record this is the first permission check, because FillFormRecord is called
        /// only for edits.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GetListSearchString();
                ApplyPermissions();

                discount_txt.Focus();
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Runs on every close, including the Close calls after back, save and delete, so the owner
        /// is re-enabled and shown even when the window's own close button is used.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (Owner != null)
                {
                    Owner.IsEnabled = true;
                    Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void discount_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reformats the typed value as a number when the box loses focus, using
                // UITextBoxHelper.
                UITextBoxHelper.FormatTextFieldAsNumber(sender as TextBox);
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
