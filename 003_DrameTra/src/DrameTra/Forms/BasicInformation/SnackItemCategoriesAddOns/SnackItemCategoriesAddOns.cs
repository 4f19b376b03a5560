/*
 * A WPF window that creates, edits or deletes one add-on link between a snack item category and an
 * item. The owner sets the record and category through SetRecordIdCategoryId. For a new record
 * this immediately opens the item selection form, and the chosen item then reaches
 * SetSelectedItem. On load the window copies the owner's item search text and enables buttons from
 * the user's permissions. Save and delete go through the SolleRia controller, refresh the owning
 * SnackItemCategories grid and close the window. When Session._POSMaster is false, the window is
 * read-only: save, delete and item selection are disabled and the title is tagged as mirrored.
 */
using DrameTra.Forms.BasicInformation.Items;
using DrameTra.Forms.BasicInformation.SnackItemCategories;
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;

using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;




namespace DrameTra.Forms.BasicInformation.SnackItemCategoriesAddOns
{
    public partial class SnackItemCategoriesAddOns : Window
    {

        #region Variables / Declarations
        /// <summary>
        /// Static, so every instance shares it; Window_Loaded overwrites it with the owner's search
        /// text, and ReloadList passes it back to the owner's grid.
        /// </summary>
        public static string list_search_string = "";
        /// <summary>
        /// Zero means a new record. ApplyPermissions and SetRecordIdCategoryId both branch on this
        /// value, and SaveRecord replaces it with the id the controller returns.
        /// </summary>
        public long record_id = 0;
        /// <summary>
        /// Category that the add-on belongs to; it names the category in the title and is written
        /// into the saved record's snack_item_categories_id.
        /// </summary>
        public long category_id = 0;
        /// <summary>
        /// Item chosen for the add-on. It stays 0 until SetSelectedItem runs and is sent as "0" to
        /// validation if nothing was picked.
        /// </summary>
        public long item_id = 0;
        #endregion

        #region Public Methods

        /// <summary>
        /// SetRecordIdCategoryId
        /// This method sets the selected record of the form (for Edit)
        /// </summary>
        public void SetRecordIdCategoryId(Int64 recordId, Int64 categoryId)
        {
            try
            {
                // Both ids must be stored before FillFormLabel, which looks up the category
                // description by category_id.
                this.record_id = recordId;
                this.category_id = categoryId;
                FillFormLabel();


                // A new record has no item yet, so the item picker opens straight away instead of
                // waiting for the select button.
                if (record_id == 0)
                {
                    SelectItem();
                }


            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion

        #region 1. Constructor

        /// <summary>
        /// SnackItemCategoriesAddOns - Constructor
        /// </summary>
        public SnackItemCategoriesAddOns()
        {
            try
            {
                InitializeComponent();

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        #endregion

        #region 2. General Methods

        /// <summary>
        /// GetListSearchString
        /// This method reacquires the list search string from the origin form
        /// </summary>
        private void GetListSearchString()
        {
            try
            {
                // Copies the owner's current search text so that ReloadList can refresh the
                // owner's add-ons grid with the same filter.
                list_search_string = SnackItemCategories.SnackItemCategories.items_list_search_string;


            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Fill the form's label .Content
        /// </summary>
        public void FillFormLabel()
        {
            try
            {

                // Builds the title from the category description. For example, a description
                // "Drinks" on a non-master session gives "AddOn Item - (Drinks) - MIRRORRED FROM
                // SOURCE", and on a master session just "AddOn Item - (Drinks)".
                form_lbl.Content = "AddOn Item - (" + POSSPRO_Models.SnackItemCategories.GetFieldById("description", category_id) + ")" + (Session._POSMaster == false ? " - MIRRORRED FROM SOURCE" : "");

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }


        }

        /// <summary>
        /// Sets the selected item and its selling price
        /// </summary>
        public void SetSelectedItem(Int64 itemId)
        {
            try
            {
                // Stored before the text boxes are filled, so item_id is already updated even if
                // the price lookup below throws.
                item_id = itemId;
                item_txt.Text = POSSPRO_Models.Items.GetItemSelectionString(itemId);


                // The stored selling price is converted to double and shown with two decimals and
                // group separators for the current culture, e.g. 1234.5 becomes "1,234.50" under
                // en-US.
                selling_price_txt.Text = Convert.ToDouble(POSSPRO_Models.Items.GetFieldbyID("sellingPriceSc", itemId)).ToString("N2");





            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        #endregion

        #region 3. Form Fill Methods

        /// <summary>
        /// Fills the form in with the specified model record that was passed in
        /// </summary>
        public void FillFormRecord(SnackItemCategoriesAddOn record)
        {
            try
            {
                // The text boxes are filled from the record's item, but record_id and category_id
                // are not set here; they still come from SetRecordIdCategoryId.
                SetSelectedItem(record.item_id);
                FillFormLabel();
                // Re-applied here because the button states depend on record_id, which may have
                // changed since Window_Loaded ran.
                ApplyPermissions();
                select_item_btn.Focus();

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Returns a SnackItemCategoriesAddOn Model with the fields that need to be saved
        /// </summary>
        public SnackItemCategoriesAddOn GetFormRecord()
        {
            try
            {
                // Starts from the stored record for record_id so its other fields are kept, then
                // overwrites only the item and category taken from this form.
                SnackItemCategoriesAddOn record = POSSPRO_Models.SnackItemCategoriesAddOns.LoadRecordById(record_id);
                record.item_id = item_id;
                record.snack_item_categories_id = category_id;

                return record;

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // After an error the caller receives a default model instead of null.
                return new SnackItemCategoriesAddOn();
            }
        }

        /// <summary>
        /// ApplyPermissions
        /// This method applys the user permissions
        /// Can save new record?
        /// Can edit?
        /// Can delete
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                // Reads the keys "add", "edit" and "delete". A missing key throws, the catch shows
                // the error, and the buttons keep their previous state.
                Dictionary<string, bool> permissions = SolleRia.SnackItemCategoriesAddOns.LoadPermissions();

                // A new record cannot be deleted, so delete is always off and save follows the add
                // permission. An existing record uses the edit and delete permissions.
                if (this.record_id == 0)
                {
                    delete_btn.IsEnabled = false;
                    save_btn.IsEnabled = permissions["add"];
                }
                else
                {
                    save_btn.IsEnabled = permissions["edit"];
                    delete_btn.IsEnabled = permissions["delete"];
                }

                // Runs after the permission checks so that a non-master session disables both
                // buttons whatever the permissions allow.
                if (!Session._POSMaster)
                {
                    save_btn.IsEnabled = delete_btn.IsEnabled = false;
                }


            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        #endregion

        #region 4. Validation and Form Save

        /// <summary>
        /// Fills the validation list which will be passed to the validation Method
        /// </summary>
        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                Dictionary<string, string> fields = new Dictionary<string, string>();
                // Only the item is validated; the controller decides whether "0", meaning no
                // selection, is an error.
                fields.Add("item_id", item_id.ToString() ?? "");
                return fields;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Removes the error style from all the textboxes in the form
        /// </summary>
        private void ClearStyles()
        {
            try
            {
                UITextBoxHelper.RemoveTextBoxStyle(item_txt);

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Checks for validation errors and applies the style to those that are to be highlighted
        /// </summary>
        private bool ErrorsExistShowValidationErrorApplyStyle(List<KeyValuePair<string, string>> validationList)
        {
            try
            {
                // Earlier highlights are cleared first, so a field corrected since the last save
                // attempt loses its error style.
                ClearStyles();
                if (validationList.Count > 0)
                {
                    foreach (KeyValuePair<string, string> entry in validationList)
                    {
                        // Only the "item_id" key maps to a text box; other keys are still shown in
                        // the notification but highlight nothing.
                        if (entry.Key.ToString() == "item_id") { UITextBoxHelper.ChangeTextBoxStyle(item_txt); }
                    }



                    ShowValidationErrorNotification(validationList);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // Returning true on an exception makes SaveRecord treat the form as invalid, so
                // nothing is saved after a failed check.
                return true;
            }
        }
        #endregion

        #region 5. Form Events

        /// <summary>
        /// back_Click
        /// Back button click event handler
        /// It closes the form and opens the calling form
        /// </summary>
        private void back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseForm();

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Validation
        /// Reads from the list specified and generates list of error notification
        /// messages by looking for the associated key for each message
        /// </summary>
        private void ShowValidationErrorNotification(List<KeyValuePair<string, string>> validationErrors)
        {
            try
            {

                if (validationErrors.Count > 0)
                {
                    string errorMessage = "";
                    foreach (KeyValuePair<string, string> errorMessageEntry in validationErrors)
                    {
                        // Each message goes on its own line of one warning toast, e.g. two errors
                        // "A" and "B" give "A\nB\n".
                        errorMessage += errorMessageEntry.Value.ToString() + Environment.NewLine;

                    }
                    POSSPRO_Notifications.Message.Notify(errorMessage, "Warning", ToastNotificationType.Warning);
                }

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// Save button's click event handler
        /// This method calls the SaveRecord method
        /// </summary>
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The IsEnabled check ignores clicks while the button is disabled by permissions
                // or by a save already in progress. The button is switched off during SaveRecord
                // and switched back on afterwards, including in the catch.
                if (save_btn.IsEnabled)
                {
                    save_btn.IsEnabled = false;
                    SaveRecord();
                    save_btn.IsEnabled = true;

                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                save_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sends the entered/modified form data to the controller for saving/updating
        /// </summary>
        private void SaveRecord()
        {
            try
            {

                // The controller returns a list of field key and message pairs; an empty list
                // means the form may be saved.
                var validationErrors = SolleRia.SnackItemCategoriesAddOns.ValidateForm(FillValidationList());
                if (!ErrorsExistShowValidationErrorApplyStyle(validationErrors))
                {
                    var saveResult = SolleRia.SnackItemCategoriesAddOns.SaveRecord(GetFormRecord());
                    // The result is a string dictionary; indexing "saved" directly throws if that
                    // key is absent, and the catch shows the error. On "false" the controller's
                    // "error" text is shown and the form stays open.
                    if (saveResult["saved"] == "false")

                    { POSSPRO_Notifications.Message.Notify(LorroNia.Dictionary.GetDictionaryEntry(saveResult, "error"), "Error", ToastNotificationType.Warning); return; }


                    POSSPRO_Notifications.Message.Notify("Saved", "Success", ToastNotificationType.Success);
                    // The id returned by the controller replaces record_id, so a newly inserted
                    // record is treated as an existing one from here on.
                    record_id = Convert.ToInt64(LorroNia.Dictionary.GetDictionaryEntry(saveResult, "id"));


                    // The owner's grid must be refreshed before CloseForm, while this.Owner still
                    // points to the SnackItemCategories form.
                    ReloadList();
                    // Uses the new record_id to switch the buttons to edit mode before the window
                    // closes.
                    ApplyPermissions();
                    CloseForm();
                }

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// Delete button's click event handler
        /// This method calls the DeleteRecord method
        /// </summary>
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same guard as the save handler: the button is disabled for the duration of
                // DeleteRecord and re-enabled afterwards, including after an exception.
                if (delete_btn.IsEnabled)
                {
                    delete_btn.IsEnabled = false;
                    DeleteRecord();
                    delete_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                delete_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// ReloadList
        /// This method reloads the calling form's list
        /// </summary>
        private void ReloadList()
        {
            try
            {

                // Assumes the owner is a SnackItemCategories form. Any other owner type, or no
                // owner, throws, and the catch reports the error and re-enables delete_btn.
                SnackItemCategories.SnackItemCategories form = (SnackItemCategories.SnackItemCategories)this.Owner;
                form.FillAddOnsDataGrid(list_search_string);

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                delete_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sends the current selected record id to the controller for Deleting
        /// </summary>
        private void DeleteRecord()
        {
            try
            {
                // The user must confirm first; declining returns without calling the controller.
                if (!POSSPRO_Notifications.Message.UserValidatedAction("Are you sure you want to Delete?", this, delete_btn))
                { return; }


                // Deletes by record_id; on a false result the window stays open and shows an error
                // toast instead of refreshing the owner.
                if (SolleRia.SnackItemCategoriesAddOns.DeleteRecord(record_id))
                {
                    POSSPRO_Notifications.Message.Notify("Record Deleted!", "Success", ToastNotificationType.Success);
                    ReloadList();
                    CloseForm();
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify("Delete Operation Failed", "Error", ToastNotificationType.Error);
                }

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }



        /// <summary>
        /// Closes the form and opens the calling form to bring it to the front again
        /// </summary>
        private void CloseForm()
        {
            try
            {
                // Close raises Window_Closing, which already restores the owner. The block below
                // repeats the same steps on the still-assigned Owner reference.
                this.Close();
                if (Owner != null)
                {
                    // The owner is re-enabled, made focusable, shown and focused so it comes back
                    // to the front.
                    Owner.IsEnabled = true;
                    Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion

        #region 7. User Controls events 
        /// <summary>
        /// Window Loaded event
        /// 1. Gets the previous method's list search string
        /// 2. Applys the permissions to the form
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The search text is copied here rather than in the constructor, so it reflects
                // the owner's state when this window opens.
                GetListSearchString();
                ApplyPermissions();
                select_item_btn.Focus();
                // Item selection is only allowed on a master session, matching the save and delete
                // lock in ApplyPermissions.
                select_item_btn.IsEnabled = Session._POSMaster ? true : false;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// Window Closing event
        /// Opens the calling form by default
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Runs on every close, including the title bar close button, so the owner is
                // restored even when CloseForm was not used.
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
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// SelectItem
        /// This method selects the item for the apply to item field
        /// </summary>

        private void SelectItem()
        {
            try
            {
                // These session values tell the item selection form which caller opened it and
                // whether to show the snack restaurant add-on group; the flash variable is set
                // with SetFlashVariable rather than SetSessionVariable.
                Session.SetSessionVariable("ItemSelectionMode", "SnackItemCategoriesAddOns");
                Session.SetFlashVariable("ItemSelectionShowSnackRestaurantAddOnGroup", "true");

                // Opens the selection form by its type name with this window as the calling form.
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Items.ItemSelection", this, false, true);

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// select_item_btn_Click
        /// This method calls the method that selects the item for the apply to item field 
        /// </summary>

        private void select_item_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Lets the user reopen the picker to change the item on either a new or an
                // existing record.
                SelectItem();

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion






    }


}
