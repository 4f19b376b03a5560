/*
 * Provides a window for creating, editing or deleting one gasoline item record, which links a
 * catalogue item to four prices and a mixed flag for the current company. The constructor labels
 * the price fields with the session's primary currency and fills the item combo. A
 * gasoline_item_id of 0 puts the form in add mode, and a non-zero id puts it in edit mode.
 * FillFormRecord loads an existing record into the controls, and GetFormRecord turns the controls
 * back into a record. Saving goes through confirmation, validation, error highlighting and a
 * duplicate check before the insert or update. Afterwards the owning list window's grid is
 * refilled with the saved search string, and focus returns to that window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;

namespace DrameTra.Forms.BasicInformation.GasolineItems {
    /// <summary>
    /// Interaction logic for GasolineItems.xaml
    /// </summary>
    public partial class GasolineItems : Window {
        /// <summary>
        /// Static, so every instance of this window shares it. item_cmb_SelectionChanged sets it to
        /// the last non-null combo row, and the save handler's duplicate check reads its Id.
        /// </summary>
        public static DataRow ItemSelection;
        /// <summary>
        /// Zero means add mode for ApplyPermissions and the save handler. After a successful insert
        /// it takes the new record's id, so later permission checks treat the form as edit mode.
        /// </summary>
        public long gasoline_item_id = 0;
        /// <summary>
        /// Static copy of the list window's search text, taken in Window_Loaded. It is passed back
        /// to FillDataGrid after a save or delete so the list reloads with the same filter.
        /// </summary>
        public static string list_search_string = "";

        /// <summary>
        /// Reused across saves. FillValidationList clears and refills it, and items_save_Click
        /// passes this field itself to ValidateForm.
        /// </summary>
        public Dictionary<string, string> validation_dictionary = new Dictionary<string, string>();

        public GasolineItems() {
            try {
                InitializeComponent();

                // The labels and the combo are filled before the window is shown, so
                // FillFormRecord can select an item as soon as the caller has the instance.
                this.SetCurrencyLabels();

                this.FillItemCombo();

            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void SetCurrencyLabels() {
            try {
                // Each label carries the currency's native description in parentheses. If
                // Session.primary_currency is not set, the exception is logged and shown, and the
                // labels keep their XAML content.
                this.cash_price_lbl.Content = "Cash Price (" + Session.primary_currency.nativeDescription + ")";
                this.credit_price_lbl.Content = "Credit Price (" + Session.primary_currency.nativeDescription + ")";
                this.served_cash_price_lbl.Content = "Served Cash Price (" + Session.primary_currency.nativeDescription + ")";
                this.served_credit_price_lbl.Content = "Served Credit Price (" + Session.primary_currency.nativeDescription + ")";
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void GetListSearchString() {
            try {
                // Copies the search text held statically by GasolineItemsList so it survives after
                // this window changes the list.
                GasolineItems.list_search_string = GasolineItemsList.items_list_search_string;
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void FillItemCombo() {
            try {
                // The combo query is scoped to the session company, so only that company's items
                // can be picked.
                string sSQL = POSSPRO_Models.Items.GetComboSQL(Session.company.id);

                // The dataset is built from the query with "name" as the display column, "id" as
                // the value column and a "--- Select Item ---" prompt text.
                using (DataSet dsComboItems = DBConnect.GenerateComboDataset(sSQL, "name", "--- Select Item ---", true, "id")) {
                    this.item_cmb.ItemsSource = dsComboItems.Tables[0].DefaultView;
                    this.item_cmb.DisplayMemberPath = dsComboItems.Tables[0].Columns["name"].ToString();
                    // Starts the combo on its first row so the form never opens with no selection.
                    this.item_cmb.SelectedIndex = 0;
                }

            } catch(Exception ex){
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            } finally {
                // Runs on success and on failure, so the shared connection is closed even when
                // filling the combo throws.
                DBConnect.CloseDBConnection();
            }
        }

        public void FillFormRecord(GasolineItem item) {
            try {

                // The item is selected by value: the id goes through Int32 and then to text, so an
                // item_id of 42 looks up the value "42".
                this.item_cmb.SelectedValue = Convert.ToInt32(item.item_id).ToString();
                this.cash_price_txt.Text = item.cashPrice.ToString("N4");
                this.credit_price_txt.Text = item.creditPrice.ToString("N4");
                this.served_cash_price_txt.Text = item.servedCashPrice.ToString("N4");
                this.served_credit_price_txt.Text = item.serverCreditPrice.ToString("N4");

                // The mixed flag is stored as text. Only "1" ticks the box, and any other value,
                // including null, leaves it unticked.
                if (item.isMixed == "1") {
                    this.mixed_chkbx.IsChecked = true;
                } else {
                    this.mixed_chkbx.IsChecked = false;
                }

                // Button states depend on gasoline_item_id, so that field should be set before
                // this call for the edit and delete rules to apply.
                this.ApplyPermissions();

                this.item_cmb.Focus();

            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public GasolineItem GetFormRecord() {
            try {
                // Starts from the stored record for this id and then overwrites only the fields
                // the form edits, so every other field keeps its loaded value.
                GasolineItem item = POSSPRO_Models.GasolineItems.LoadRecordById(gasoline_item_id);

                item.company_id = Session.company.id;
                item.cashPrice = Convert.ToDouble(this.cash_price_txt.Text);
                item.creditPrice = Convert.ToDouble(this.credit_price_txt.Text);
                item.servedCashPrice = Convert.ToDouble(this.served_cash_price_txt.Text);
                item.serverCreditPrice = Convert.ToDouble(this.served_credit_price_txt.Text);

                // If nothing is selected, the cast gives null and reading Row throws into the
                // catch.
                DataRow selectedItem = ((DataRowView)this.item_cmb.SelectedItem).Row;
                item.item_id = Convert.ToInt64(selectedItem["Id"]);

                // An indeterminate (null) checkbox counts as unticked and stores "0".
                if (this.mixed_chkbx.IsChecked.GetValueOrDefault()) {
                    item.isMixed = "1";
                } else {
                    item.isMixed = "0";
                }

                return item;
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                // Returns a new empty record instead of null, so callers always receive an object.
                return new GasolineItem();
            }
        }

        private void ApplyPermissions() {
            try {
                // Loads the current user's permissions for the gasoline_items section.
                // SearchForPermission then checks that list for each action.
                List<UserPermission> user_permissions = UserPermissions.LoadRecordsByUserIdandAction("gasoline_items", 0);


                bool has_add_permission = SolleRia.permissions.SearchForPermission(user_permissions, "gasoline_items", "add");
                bool has_edit_permission = SolleRia.permissions.SearchForPermission(user_permissions, "gasoline_items", "edit");
                bool has_delete_permission = SolleRia.permissions.SearchForPermission(user_permissions, "gasoline_items", "delete");

                // In add mode Delete is always disabled and Save follows the add right. In edit
                // mode Delete follows the delete right and Save follows the edit right. For
                // example, a user with only the add right who opens record 7 gets both buttons
                // disabled.
                if (gasoline_item_id == 0) {
                    this.items_delete.IsEnabled = false;

                    if (!has_add_permission) {
                        this.items_save.IsEnabled = false;
                    } else {
                        this.items_save.IsEnabled = true;
                    }
                } else {
                    if (!has_delete_permission) {
                        this.items_delete.IsEnabled = false;
                    } else {
                        this.items_delete.IsEnabled = true;
                    }

                    if (!has_edit_permission) {
                        this.items_save.IsEnabled = false;
                    } else {
                        this.items_save.IsEnabled = true;
                    }
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private Dictionary<string, string> FillValidationList() {
            try {
                // Reads the item id from the selected combo row. If there is no selection this
                // throws before the Clear below, and the caller gets an empty dictionary.
                DataRow selected_item = ((DataRowView)this.item_cmb.SelectedItem).Row;
                string item_id = selected_item["Id"].ToString();

                // Dictionary.Add throws on a repeated key, so without this Clear a second save
                // attempt would fail here.
                this.validation_dictionary.Clear();

                // Raw text is stored rather than parsed numbers, so ValidateForm sees exactly what
                // the user typed, including empty fields.
                this.validation_dictionary.Add("item_id", item_id);
                this.validation_dictionary.Add("cash_price", this.cash_price_txt.Text);
                this.validation_dictionary.Add("credit_price", this.credit_price_txt.Text);
                this.validation_dictionary.Add("served_cash_price", this.served_cash_price_txt.Text);
                this.validation_dictionary.Add("served_credit_price", this.served_credit_price_txt.Text);

                return this.validation_dictionary;
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return new Dictionary<string, string>();
            }

        }

        /// <summary>
        /// Resets the combo and the four price boxes to their normal look.
        /// </summary>
        private void ClearStyles() {
            try {
                UIComboBoxHelper.RemoveComboStyle(this.item_cmb);
                UITextBoxHelper.RemoveTextBoxStyle(this.cash_price_txt);
                UITextBoxHelper.RemoveTextBoxStyle(this.credit_price_txt);
                UITextBoxHelper.RemoveTextBoxStyle(this.served_cash_price_txt);
                UITextBoxHelper.RemoveTextBoxStyle(this.served_credit_price_txt);
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ApplyValidationStyle(List<KeyValuePair<string, string>> validation_list) {
            try {
                // Clears every highlight first, so a field corrected since the last attempt loses
                // its error style. Only the keys in the current list are then marked.
                this.ClearStyles();

                foreach (KeyValuePair<string, string> validation in validation_list) {

                    // The combo is flagged by the key "item", while the price boxes use the same
                    // keys the validation dictionary was filled with. Keys outside these five are
                    // ignored.
                    if (validation.Key.ToString() == "item") {
                        UIComboBoxHelper.ChangeComboStyle(this.item_cmb);
                    }

                    if (validation.Key.ToString() == "cash_price") {
                        UITextBoxHelper.ChangeTextBoxStyle(this.cash_price_txt);
                    }

                    if (validation.Key.ToString() == "credit_price") {
                        UITextBoxHelper.ChangeTextBoxStyle(this.credit_price_txt);
                    }

                    if (validation.Key.ToString() == "served_cash_price") {
                        UITextBoxHelper.ChangeTextBoxStyle(this.served_cash_price_txt);
                    }

                    if (validation.Key.ToString() == "served_credit_price") {
                        UITextBoxHelper.ChangeTextBoxStyle(this.served_credit_price_txt);
                    }
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        private void items_back_Click(object sender, RoutedEventArgs e) {
            try {
                // The Closing handler also restores the owner. The block below repeats that work
                // after Close returns.
                this.Close();

                if (this.Owner != null) {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void items_save_Click(object sender, RoutedEventArgs e) {
            try {
                // The button is disabled while a save runs and re-enabled on every exit path: a No
                // answer, a duplicate, the end of the flow and the catch. A repeated click during
                // the save does nothing.
                if (this.items_save.IsEnabled) {

                    this.items_save.IsEnabled = false;

                    // The answer comes back as the text of the pressed button, so "No" cancels and
                    // any other result continues.
                    string response = Message.Show(this, "Are you sure you want to Save?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (response == "No") {
                        this.items_save.IsEnabled = true;
                        return;
                    }

                    // The returned dictionary is not used here. Validation reads the
                    // validation_dictionary field that this call just refilled.
                    this.FillValidationList();
                    List<KeyValuePair<string, string>> error_list = SolleRia.GasolineItems.ValidateForm(validation_dictionary);

                    // Runs even when the list is empty, which clears highlights left over from an
                    // earlier failed attempt.
                    this.ApplyValidationStyle(error_list);

                    if (error_list.Count == 0) {

                        if (gasoline_item_id == 0) {
                            // Duplicate check in add mode: asks whether this company already has a
                            // gasoline item for the last selected item, passing 0 as the final
                            // argument.
                            if (POSSPRO_Models.GasolineItems.RecordHasFieldWithValue("item_id", ItemSelection["Id"].ToString(), Session.company.id, 0)) {
                                Message.Notify("Item Already Exists", "Warning", ToastNotificationType.Warning);
                                this.items_save.IsEnabled = true;
                                return;
                            }

                            // When the insert reports zero affected rows, a toast is shown but the
                            // flow continues to store the returned id, refresh the list and close.
                            Dictionary<string, long> insert_operation_response = POSSPRO_Models.GasolineItems.InsertRecord(this.GetFormRecord());
                            if (insert_operation_response["number_of_affected_rows"] <= 0) {
                                Message.Notify("Insert Operation Failed", "Error", ToastNotificationType.Error);
                            }

                            // Storing the new id switches the form to edit mode before
                            // ApplyPermissions runs below.
                            this.gasoline_item_id = insert_operation_response["inserted_id"];

                        } else { //Is Edit Op
                            // The same duplicate check for edits, with this record's own id as the
                            // final argument instead of 0.
                            if (POSSPRO_Models.GasolineItems.RecordHasFieldWithValue("item_id", ItemSelection["Id"].ToString(), Session.company.id, gasoline_item_id)) {
                                Message.Notify("Item Already Exists", "Warning", ToastNotificationType.Warning);
                                this.items_save.IsEnabled = true;
                                return;
                            }

                            // As with insert, a failed update only shows a toast; the list is
                            // still refreshed and the window still closes.
                            Dictionary<string, long> update_operation_response = POSSPRO_Models.GasolineItems.UpdateRecord(this.gasoline_item_id, this.GetFormRecord());
                            if (update_operation_response["number_of_affected_rows"] <= 0) {
                                Message.Notify("Edit Operation Failed", "Error", ToastNotificationType.Error);
                            }
                        }

                        ((GasolineItemsList)this.Owner).FillDataGrid(GasolineItems.list_search_string);

                        // Recomputes button states with the possibly new id just before the window
                        // closes.
                        this.ApplyPermissions();

                        // Closing raises Window_Closing, which restores the owner; the block below
                        // repeats that.
                        this.Close();

                        if (this.Owner != null) {
                            this.Owner.IsEnabled = true;
                            this.Owner.Focusable = true;
                            this.Owner.Show();
                            this.Owner.Focus();
                        }

                    } else if (error_list.Count > 0) {

                        // Joins each error message followed by a new line, so two errors "A" and
                        // "B" give "A", newline, "B", newline in one toast.
                        string error_message = "";
                        foreach (KeyValuePair<string, string> error in error_list) {
                            error_message += error.Value.ToString() + Environment.NewLine;
                        }

                        Message.Notify(error_message, "Warning", ToastNotificationType.Warning);
                    }

                    // Reached after validation fails, and also after a successful save has closed
                    // the window.
                    this.items_save.IsEnabled = true;
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                this.items_save.IsEnabled = true;
            }
        }

        private void items_delete_Click(object sender, RoutedEventArgs e) {
            try {

                // Works like the save guard: the button stays disabled while the delete runs and
                // is re-enabled on each path out.
                if (this.items_delete.IsEnabled) {
                    this.items_delete.IsEnabled = false;

                    string response = Message.Show(this, "Are you sure you want to Delete?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (response == "No") {
                        this.items_delete.IsEnabled = true;
                        return;
                    }

                    // Deletes by gasoline_item_id. ApplyPermissions enables this button only in
                    // edit mode, and only for users with the delete right.
                    Dictionary<string, long> delete_operation_response = POSSPRO_Models.GasolineItems.DeleteRecord(this.gasoline_item_id);
                    if (delete_operation_response["number_of_affected_rows"] > 0) {
                        Message.Notify("Record Deleted!", "Success", ToastNotificationType.Success);
                    } else {
                        Message.Notify("Delete Operation Failed", "Error", ToastNotificationType.Error);
                    }

                    ((GasolineItemsList)this.Owner).FillDataGrid(GasolineItems.list_search_string);

                    // The window closes whether or not the delete succeeded, after the owner's
                    // grid has been refreshed.
                    this.Close();

                    if (this.Owner != null) {
                        this.Owner.IsEnabled = true;
                        this.Owner.Focusable = true;
                        this.Owner.Show();
                        this.Owner.Focus();
                    }

                    this.items_delete.IsEnabled = true;
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                this.items_delete.IsEnabled = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                // The search text is captured here so the later refresh uses the filter the list
                // had when this window opened.
                this.GetListSearchString();
                // Sets the buttons for add mode unless an id was set first. FillFormRecord
                // recomputes them after an edit loads.
                this.ApplyPermissions();

                this.item_cmb.Focus();

            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            try {
                // Runs on every close, including the title-bar close, so the owner is re-enabled,
                // shown and focused whichever way the window ends.
                if (this.Owner != null) {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void item_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                // Skips a null selection, so ItemSelection keeps the last real row when the combo
                // is cleared.
                if (((DataRowView)this.item_cmb.SelectedItem) != null) {
                    ItemSelection = ((DataRowView)this.item_cmb.SelectedItem).Row;
                }
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Reformats the cash price to four decimals when the field loses focus, matching the N4
        /// display FillFormRecord uses.
        /// </summary>
        private void cash_price_txt_LostFocus(object sender, RoutedEventArgs e) {
            try {
                UITextBoxHelper.FormatTextFieldAsNumber4Decimals(sender as TextBox);
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Same four-decimal reformatting for the credit price.
        /// </summary>
        private void credit_price_txt_LostFocus(object sender, RoutedEventArgs e) {
            try {
                UITextBoxHelper.FormatTextFieldAsNumber4Decimals(sender as TextBox);
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Same four-decimal reformatting for the served cash price.
        /// </summary>
        private void served_cash_price_txt_LostFocus(object sender, RoutedEventArgs e) {
            try {
                UITextBoxHelper.FormatTextFieldAsNumber4Decimals(sender as TextBox);
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Same four-decimal reformatting for the served credit price.
        /// </summary>
        private void served_credit_price_txt_LostFocus(object sender, RoutedEventArgs e) {
            try {
                UITextBoxHelper.FormatTextFieldAsNumber4Decimals(sender as TextBox);
            } catch (Exception ex) {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
