/*
 * Provides a WPF window for creating or editing one inventory item, with group, sub group and
 * brand lists loaded from the database for the session's company. The caller sets item_id, where
 * zero means a new item, and may call FillFormRecord to load an existing item; Window_Loaded then
 * applies permissions that depend on item_id. Picking a group stores its row in the static
 * GroupSelection, which FillSubGroupCombo reads to reload the sub group list. Saving copies the
 * fields into validation_dictionary, validates them through SolleRia.Items.ValidateForm,
 * highlights failing controls, checks SKU and UPC uniqueness, then inserts or updates through
 * GetFormRecord. After a save or delete, the window refreshes the owner ItemsList grid with the
 * saved search text, closes, and re-enables its owner.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows;

namespace DrameTra.Forms.BasicInformation.Items
{
    /// <summary>
    /// Interaction logic for Items.xaml
    /// </summary>
    public partial class Items : Window
    {

        /// <summary>
        /// Zero marks a new item; any other value is the id of the record being edited.
        /// ApplyPermissions, GetFormRecord and items_save_Click all branch on it, so the caller
        /// must set it before FillFormRecord runs or the window loads.
        /// </summary>
        public long item_id = 0;

        /// <summary>
        /// Static, so it is shared by every Items window in the process. group_cmb_SelectionChanged
        /// writes it, and FillSubGroupCombo reads its Id to choose which group's sub groups to
        /// load.
        /// </summary>
        public static DataRow GroupSelection;

        /// <summary>
        /// Static row last picked in sub_group_cmb, written by sub_group_cmb_SelectionChanged and
        /// shared by every Items window.
        /// </summary>
        public static DataRow SubgroupSelection;

        /// <summary>
        /// Static row last picked in brand_cmb, written by brand_cmb_SelectionChanged and shared by
        /// every Items window.
        /// </summary>
        public static DataRow BrandSelection;

        /// <summary>
        /// Copied from ItemsList.items_list_search_string when the window loads, then passed back
        /// to the owner's FillDataGrid after a save or delete, so the list is refreshed with the
        /// filter that was in effect when this window opened.
        /// </summary>
        public static string list_search_string = "";

        /// <summary>
        /// Field names mapped to their current text. FillValidationList refills it in place before
        /// each save, and items_save_Click passes this same instance to ValidateForm.
        /// </summary>
        public Dictionary<string, string> validation_dictionary = new Dictionary<string, string>();

        /// <summary>
        /// Loads the three lookup lists first, then the currency labels, then the new-item
        /// defaults, and finally formats the numeric boxes. No item record is loaded here;
        /// FillFormRecord overwrites the defaults afterwards when an existing item is edited. A
        /// failure in any step is logged and shown, and the window is still created.
        /// </summary>
        public Items()
        {
            try
            {
                // Initialize Window
                InitializeComponent();

                // Fill The Group Combobox
                FillGroupCombo();

                // Fill The SubGroup Combobox
                FillSubGroupCombo();

                // Fill The Brand Combobox
                FillBrandCombo();

                // Set the Currency Labels
                SetCurrencyLabels();

                // Fill Default Values
                FillDefaultValues();

                // Apply Form Formatting
                ApplyFormFormatting();
            }
            catch (Exception e)
            {
                // MethodBase.GetCurrentMethod().Name gives the name of the method that holds this
                // catch. Inside a constructor that name is ".ctor", so the error title reads
                // "POSSPRO ERROR - .ctor".
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
        }

        #region Functions

        #region Form Setup

        /// <summary>
        /// Runs from Window_Loaded. It takes a snapshot of the list window's static search text, so
        /// later changes in the list window do not affect the refresh done after a save or delete.
        /// </summary>
        private void GetListSearchString()
        {
            try
            {
                //Get Search String
                list_search_string = ItemsList.items_list_search_string;
            }
            catch (Exception e)
            {
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
        }

        /// <summary>
        /// Appends the session's primary currency description to each price label. For example, a
        /// description of USD turns the factory label into "Factory Price (USD)".
        /// </summary>
        private void SetCurrencyLabels()
        {
            try
            {
                //Set Currency Labels
                factory_price_lbl.Content = "Factory Price (" + Session.primary_currency.nativeDescription + ")";
                // Uses the same currency as the factory price label. GetFormRecord also stores
                // Session.primary_currency.id on new items, so the label matches the currency that
                // is saved.
                retail_price_lbl.Content = "Retail Price (" + Session.primary_currency.nativeDescription + ")";
                // The cost price box is shown and formatted but never read back by GetFormRecord,
                // so this label only describes the displayed value.
                cost_price_lbl.Content = "Cost Price (" + Session.primary_currency.nativeDescription + ")";
            }
            catch (Exception e)
            {
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
        }

        /// <summary>
        /// Builds the company's group query along with its parameters, turns it into a dataset
        /// whose display column is "name" and whose value column is "id", with a "--- Select Group
        /// ---" placeholder, then binds its default view. The finally block closes the shared
        /// database connection whether or not the bind succeeded.
        /// </summary>
        private void FillGroupCombo()
        {
            try
            {
                // Get Groups By Company ID
                string group_combo_sql = POSSPRO_Models.Groups.GetComboSQL(Session.company.id, out var parameters);

                //Create The Dataset
                using (DataSet group_ds = DBConnect.GenerateComboDataset(group_combo_sql, "name", "--- Select Group ---", true, "id", parameters))
                {
                    //Set it's properties
                    group_cmb.ItemsSource = group_ds.Tables[0].DefaultView;
                    // DataColumn.ToString returns the column name when the column has no
                    // expression, so this sets DisplayMemberPath to "name".
                    group_cmb.DisplayMemberPath = group_ds.Tables[0].Columns["name"].ToString();

                    // Set the selected index to 0.
                    group_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and shown, and the group list keeps whatever it had before.
                // The finally block still closes the connection.
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Reloads the sub group list for the group in GroupSelection and resets its selection to
        /// the first row. Errors here show no message, but the finally block still closes the
        /// connection. Because the group change handler calls this method, every new group choice
        /// rebuilds this list.
        /// </summary>
        private void FillSubGroupCombo()
        {
            try
            {
                // Get Group ID
                long group_id = GroupSelection["Id"] == null ? 0 : Convert.ToInt32(GroupSelection["Id"]);

                // Get Sub Groups By Company ID And Group ID
                string sub_group_combo_sql = POSSPRO_Models.SubGroups.GetComboSQL(Session.company.id, group_id);

                //Create The Dataset
                using (DataSet sub_group_ds = DBConnect.GenerateComboDataset(sub_group_combo_sql, "name", "--- Select Sub Group ---", true, "id"))
                {
                    //Set it's properties
                    sub_group_cmb.ItemsSource = sub_group_ds.Tables[0].DefaultView;
                    // Like the group list, display text comes from the "name" column, and the
                    // values are keyed by "id" as passed to GenerateComboDataset.
                    sub_group_cmb.DisplayMemberPath = sub_group_ds.Tables[0].Columns["name"].ToString();

                    // Set the selected index to 0.
                    sub_group_cmb.SelectedIndex = 0;
                }
            }
            catch
            {
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Follows the same steps as FillGroupCombo: the company's brand query, a "--- Select Brand
        /// ---" placeholder, a bound default view and the first row selected. Brands do not depend
        /// on the chosen group, so this list is built only once, from the constructor.
        /// </summary>
        private void FillBrandCombo()
        {
            try
            {
                // Get Brands By Company ID
                string brand_combo_sql = POSSPRO_Models.Brands.GetComboSQL(Session.company.id);

                //Create The Dataset
                using (DataSet brand_ds = DBConnect.GenerateComboDataset(brand_combo_sql, "name", "--- Select Brand ---", true, "id"))
                {
                    //Set it's properties
                    brand_cmb.ItemsSource = brand_ds.Tables[0].DefaultView;
                    // Shows each brand by its "name" column; GetFormRecord and FillValidationList
                    // read the "Id" cell of the selected row.
                    brand_cmb.DisplayMemberPath = brand_ds.Tables[0].Columns["name"].ToString();

                    // Set the selected index to 0.
                    brand_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception e)
            {
                // On failure the brand list may stay empty. Later casts of brand_cmb.SelectedItem
                // in the save path would then fail inside their own catch blocks.
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
            finally
            {
                // Runs after both success and failure, so the connection opened for this query
                // does not stay open.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Fills every control from an existing Item, then applies permissions and number
        /// formatting, and focuses the SKU box. Each combo is selected by its id turned into text,
        /// for example a group_id of 7 selects the entry whose value is "7". The group is set
        /// before the sub group because group_cmb_SelectionChanged, when attached, rebuilds the sub
        /// group list. A missing vat shows "No", and a missing tax rate or cost price shows 0.00.
        /// </summary>
        public void FillFormRecord(Item item)
        {
            try
            {
                //Set the group
                group_cmb.SelectedValue = Convert.ToInt32(item.group_id).ToString();

                //Set the sub_group
                sub_group_cmb.SelectedValue = Convert.ToInt32(item.sub_group_id).ToString();

                //Set the brand
                brand_cmb.SelectedValue = Convert.ToInt32(item.brand_id).ToString();

                // Set SKU Text
                sku_txt.Text = item.code;

                // Set UPC Text
                upc_txt.Text = item.barCode;

                // Set Description Text
                description_txt.Text = item.name;

                // Set UOM Text
                uom_txt.Text = item.unit;

                // Set Packing Text
                packing_txt.Text = item.packing.ToString();

                // Set Retail Price Text
                retail_price_txt.Text = item.sellingPriceSc.ToString();

                //Set Factory Price Text
                factory_price_txt.Text = item.factory_price.ToString();

                // Set Notes Text
                notes_txt.Text = item.notes;

                // Set Taxable Text
                if (String.IsNullOrEmpty(item.vat) || String.IsNullOrWhiteSpace(item.vat))
                {
                // Both empty text and text made only of spaces count as not taxable.
                taxable_txt.Text = "No";
                }
                else
                {
                // Any other vat text is shown after passing through
                // StringManipulation.FirstCharToUpper.
                taxable_txt.Text = StringManipulation.FirstCharToUpper(item.vat);
                }

                // Set Tax Rate Text
                tax_rate_txt.Text = item.vatRate?.ToString("N2") ?? "0.00";

                // Set Cost Price Text
                cost_price_txt.Text = (item.avCostPriceLc ?? 0.00).ToString("N2");

                // Set Photo
                UIImageHelper.SetImage(item_img, item.itemPhoto);

                //Apply the form permissions
                ApplyPermissions();

                // Apply Form Formatting
                ApplyFormFormatting();

                // Set Focus
                sku_txt.Focus();
                // Selecting the whole SKU lets the user overwrite it by typing straight away.
                sku_txt.SelectAll();
            }
            catch (Exception e)
            {
                // If any field fails to load, the remaining fields keep their earlier or default
                // values, and permissions may not have been applied yet.
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
        }

        /// <summary>
        /// Starts from the stored record for item_id, so fields with no control on the form keep
        /// their stored values, then overwrites them with the form's values. New items also get a
        /// fixed set of starting values. Text in taxable_txt, tax_rate_txt and cost_price_txt is
        /// not copied back. Any failure is logged and shown, then rethrown, so the save handler's
        /// own catch also runs and re-enables Save.
        /// </summary>
        public Item GetFormRecord()
        {
            try
            {
                // Load Item By ID
                Item new_item = POSSPRO_Models.Items.LoadRecordByID(this.item_id);

                // Set Company ID
                new_item.company_id = Session.company.id;

                // Get Form Values For Item
                new_item.code = sku_txt.Text;

                // Each combo must have a selected row. A null SelectedItem makes the cast throw,
                // and the method then rethrows after showing the error.
                DataRow dataRow = ((DataRowView)group_cmb.SelectedItem).Row;
                // Convert.ToInt64 reads the Id cell of the selected row, whatever type it is
                // stored as, into the long field.
                new_item.group_id = Convert.ToInt64(dataRow["Id"]);

                // A null SelectedItem, which happens after an empty or failed list load, makes the
                // cast throw, and the catch below then rethrows.
                DataRow subGroupRow = ((DataRowView)sub_group_cmb.SelectedItem).Row;
                // Uses the sub group row that is selected now, not the static SubgroupSelection.
                new_item.sub_group_id = Convert.ToInt64(subGroupRow["Id"]);

                // Uses the brand row that is selected now, not the static BrandSelection.
                DataRow brandRow = ((DataRowView)brand_cmb.SelectedItem).Row;
                // Like the group and sub group, the brand is stored by its numeric Id.
                new_item.brand_id = Convert.ToInt64(brandRow["Id"]);

                // SKU and UPC are saved exactly as typed. items_save_Click has already checked
                // that both are unique before this method is called.
                new_item.barCode = upc_txt.Text;
                new_item.name = description_txt.Text;
                new_item.unit = uom_txt.Text;
                new_item.packing = Convert.ToDouble(packing_txt.Text);
                // Retail price has no empty-text fallback, so blank text throws here.
                new_item.sellingPriceSc = Convert.ToDouble(retail_price_txt.Text);
                // Only the factory price treats a blank box as zero. Any non-empty text is still
                // parsed and can throw.
                if (factory_price_txt.Text != "" && factory_price_txt.Text != null)
                {
                    new_item.factory_price = Convert.ToDouble(factory_price_txt.Text);
                }
                else
                {
                    // A blank factory price is saved as 0.00.
                    new_item.factory_price = 0.00;
                }

                // Set Notes Text
                new_item.notes = notes_txt.Text;

                // Variable Controlled Variables
                if (this.item_id == 0)
                {
                    // New records only: they get the session's primary currency and fixed starting
                    // values. Edited records keep the values that LoadRecordByID returned for
                    // these fields.
                    new_item.currency_id = Session.primary_currency.id;
                    // Size id 0 is given to every new item, since the form has no size field.
                    new_item.size_id = 0;
                    // Flags are stored as text here: "1" and "0" for some, "yes" and "no" for
                    // others.
                    new_item.isActive = "1";
                    // Like the other flag strings here, machine and service start as "no" for new
                    // items.
                    new_item.machine = "no";
                    // A new item is always saved as taxable, even though taxable_txt is never
                    // read.
                    new_item.vat = "yes";
                    // This is the same configured rate that FillDefaultValues shows in
                    // tax_rate_txt.
                    new_item.vatRate = Config.default_item_tax_rate;
                    // Like machine, the service flag starts as "no" for every new item.
                    new_item.service = "no";
                    // The selling price on a new item starts out marked as not including VAT.
                    new_item.vatIncludedSellPrie = "0";
                    // A new item starts hidden from e-commerce.
                    new_item.ecommerceVisibility = "0";
                }

                // The returned Item goes straight to InsertRecord or UpdateRecord in
                // items_save_Click.
                return new_item;
            }
            catch (Exception e)
            {
                // The error is logged and shown to the user before the throw below passes it on to
                // the caller.
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");

                // After the error is shown, the exception is passed on to the caller.
                throw;
            }
        }

        /// <summary>
        /// Gives a new item zero prices and packing, marks it taxable, and shows the configured
        /// default tax rate with two decimals; for example, a rate of 16 shows as "16.00" in a
        /// culture that uses ".". FillFormRecord overwrites these values when an existing item is
        /// loaded.
        /// </summary>
        private void FillDefaultValues()
        {
            try
            {
                // Like the price boxes, packing starts at "0", so GetFormRecord can parse it if
                // the user leaves it unchanged.
                packing_txt.Text = "0";
                // Retail price also starts at "0" because GetFormRecord has no blank-text fallback
                // for it.
                retail_price_txt.Text = "0";
                // Factory price starts at "0"; GetFormRecord would also accept it blank.
                factory_price_txt.Text = "0";
                // Matches the "yes" vat value that GetFormRecord stores on every new item.
                taxable_txt.Text = "Yes";
                // N2 always shows two decimals, using the current culture's separators.
                tax_rate_txt.Text = Config.default_item_tax_rate.ToString("N2");
                // Cost price is shown only and never saved.
                cost_price_txt.Text = "0";
            }
            catch (Exception e)
            {
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
        }

        /// <summary>
        /// Enables or disables Save and Delete. When the global Config.disable_item_add_edit_delete
        /// is set, both stay off whatever the user's rights. Otherwise, for a new item Delete is
        /// off and Save follows the "add" right; for an existing item Delete follows "delete" and
        /// Save follows "edit". For example, a user with edit but not delete rights who opens item
        /// 42 gets Save on and Delete off. The method runs again after FillFormRecord and after a
        /// save, because item_id can change.
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                // Get All Permssions For User On The Items Page
                List<UserPermission> permissions = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction("items", 0);

                // Search For Each Permission
                bool show_add_item_button = SolleRia.permissions.SearchForPermission(permissions, "items", "add");
                // Checks the same permission list for the "edit" right.
                bool show_edit_item_button = SolleRia.permissions.SearchForPermission(permissions, "items", "edit");
                // Checks the same permission list for the "delete" right.
                bool show_delete_item_button = SolleRia.permissions.SearchForPermission(permissions, "items", "delete");

                // Check Global Restrictions:
                if (Config.disable_item_add_edit_delete == true)
                {
                    // The global setting takes priority over every user permission.
                    items_delete.IsEnabled = false;
                    // With Save off as well, the window can only be viewed and closed.
                    items_save.IsEnabled = false;
                }
                else
                {
                    //Check if New or Not
                    if (this.item_id == 0)
                    {
                        // A record that has not been inserted yet cannot be deleted.
                        items_delete.IsEnabled = false;

                        // Check User Permissions
                        if (!show_add_item_button)
                        {
                            // Without the add right, a new item cannot be saved.
                            items_save.IsEnabled = false;
                        }
                        else
                        {
                            // With the add right, Save is enabled for the new item.
                            items_save.IsEnabled = true;
                        }
                    }
                    else
                    {
                        // Check User Permissions
                        if (!show_delete_item_button)
                        {
                            // Without the delete right, the existing item cannot be deleted.
                            items_delete.IsEnabled = false;
                        }
                        else
                        {
                            // With the delete right, Delete is enabled for the existing item.
                            items_delete.IsEnabled = true;
                        }

                        // Check User Permissions
                        if (!show_edit_item_button)
                        {
                            // Without the edit right, changes to the existing item cannot be
                            // saved.
                            items_save.IsEnabled = false;
                        }
                        else
                        {
                            // With the edit right, Save is enabled for the existing item.
                            items_save.IsEnabled = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // If permissions cannot be loaded, the buttons keep their current enabled state.
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
        }

        /// <summary>
        /// Runs UITextBoxHelper.FormatTextFieldAsNumber on the four numeric boxes. It runs from the
        /// constructor and again after FillFormRecord, so loaded values get the same formatting as
        /// defaults; the LostFocus handlers repeat it for each box after the user edits it.
        /// </summary>
        private void ApplyFormFormatting()
        {
            try
            {
                // Packing gets the same number formatting as the three price boxes.
                UITextBoxHelper.FormatTextFieldAsNumber(packing_txt);
                // Retail price is formatted again in retail_price_txt_LostFocus.
                UITextBoxHelper.FormatTextFieldAsNumber(retail_price_txt);
                // Factory price is formatted again in factory_price_txt_LostFocus.
                UITextBoxHelper.FormatTextFieldAsNumber(factory_price_txt);
                // Cost price is formatted even though it is never saved.
                UITextBoxHelper.FormatTextFieldAsNumber(cost_price_txt);
            }
            catch (Exception e)
            {
                // A formatting failure leaves the boxes as they were.
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
        }

        #endregion Form Setup

        #region Validation

        /// <summary>
        /// Turns the selected combo rows' ids into text and the text box contents into eleven
        /// entries of validation_dictionary, then returns that same instance. The dictionary is
        /// cleared first because Dictionary.Add throws ArgumentException on a key that already
        /// exists, which would break a second save attempt. items_save_Click ignores the return
        /// value and reads validation_dictionary directly.
        /// </summary>
        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                // Get Group ID as a string
                DataRow dataRow = ((DataRowView)group_cmb.SelectedItem).Row;
                // For example, an Id of 7 becomes "7". A null SelectedItem makes the cast above
                // throw before the dictionary is cleared.
                string group_id = dataRow["Id"].ToString();

                // Get SubGroup ID as a string
                DataRow subGroupRow = ((DataRowView)sub_group_cmb.SelectedItem).Row;
                // Like the group, the sub group id is passed to the validator as text.
                string sub_group_id = subGroupRow["Id"].ToString();

                // Get Brand ID as a string
                DataRow brandRow = ((DataRowView)brand_cmb.SelectedItem).Row;
                // Like the other two, the brand id is taken from the row selected now.
                string brand_id = brandRow["Id"].ToString();

                //Clear the Validation Dictionary
                validation_dictionary.Clear();

                //Fill Validation Dictionary
                validation_dictionary.Add("group_id", group_id);
                // The order of these entries does not matter; the validator looks them up by key.
                validation_dictionary.Add("sub_group_id", sub_group_id);
                // The key here is "sku" and the value is the text of sku_txt.
                validation_dictionary.Add("sku", sku_txt.Text);
                // The key here is "upc" and the value is the text of upc_txt.
                validation_dictionary.Add("upc", upc_txt.Text);
                // The key here is "description" and the value is the text of description_txt.
                validation_dictionary.Add("description", description_txt.Text);
                // The brand key is added after the text fields, but order does not matter.
                validation_dictionary.Add("brand_id", brand_id);
                // The key here is "uom" and the value is the text of uom_txt.
                validation_dictionary.Add("uom", uom_txt.Text);
                // Numeric fields are passed as the text shown, after formatting.
                validation_dictionary.Add("packing", packing_txt.Text);
                // Retail price is passed as text, unparsed.
                validation_dictionary.Add("retail_price", retail_price_txt.Text);
                // Factory price is passed as text, unparsed.
                validation_dictionary.Add("factory_price", factory_price_txt.Text);
                // Notes close out the eleven entries; the cost, taxable and tax rate boxes are not
                // validated.
                validation_dictionary.Add("notes", notes_txt.Text);

                // Return Dictionary
                return validation_dictionary;
            }
            catch (Exception e)
            {
                // This catch covers failures from the casts and from Add.
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");

                // On failure the caller gets a new, empty dictionary, while the field keeps
                // whatever it held when the failure happened.
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Removes the highlight from all eleven validated controls, three combos and eight text
        /// boxes. ApplyValidationStyle calls it first, so a field that was fixed since the last
        /// attempt loses its error look.
        /// </summary>
        private void ClearStyles()
        {
            try
            {
                // Combo boxes use UIComboBoxHelper rather than the text box helper.
                UIComboBoxHelper.RemoveComboStyle(group_cmb);
                UIComboBoxHelper.RemoveComboStyle(sub_group_cmb);
                UIComboBoxHelper.RemoveComboStyle(brand_cmb);

                // The eight text box resets below match the text fields in FillValidationList.
                UITextBoxHelper.RemoveTextBoxStyle(sku_txt);
                UITextBoxHelper.RemoveTextBoxStyle(upc_txt);
                UITextBoxHelper.RemoveTextBoxStyle(description_txt);
                UITextBoxHelper.RemoveTextBoxStyle(uom_txt);
                // Cost price is not reset because it is never validated.
                UITextBoxHelper.RemoveTextBoxStyle(packing_txt);
                UITextBoxHelper.RemoveTextBoxStyle(retail_price_txt);
                UITextBoxHelper.RemoveTextBoxStyle(factory_price_txt);
                UITextBoxHelper.RemoveTextBoxStyle(notes_txt);
            }
            catch (Exception e)
            {
                // A failure here may leave some highlights in place.
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
        }

        /// <summary>
        /// Clears every highlight, then marks one control for each validation result key. Combo
        /// keys are "group", "sub_group" and "brand"; the text keys match the text box names. Keys
        /// that match no control are ignored, and repeated keys restyle the same control. An empty
        /// list leaves the whole form unhighlighted.
        /// </summary>
        private void ApplyValidationStyle(List<KeyValuePair<String, String>> validation_list)
        {
            try
            {
                // This must run before the loop, or highlights from the previous attempt would
                // remain.
                ClearStyles();

                // Each result is checked against every key, so one result can style at most one
                // control.
                foreach (KeyValuePair<String, String> p in validation_list)
                {
                    // The result key is "group" here, not the "group_id" key used in
                    // validation_dictionary.
                    if (p.Key.ToString() == "group")
                    {
                        UIComboBoxHelper.ChangeComboStyle(group_cmb);
                    }

                    // Likewise, the result key is "sub_group" rather than "sub_group_id".
                    if (p.Key.ToString() == "sub_group")
                    {
                        UIComboBoxHelper.ChangeComboStyle(sub_group_cmb);
                    }

                    // Likewise, the result key is "brand" rather than "brand_id".
                    if (p.Key.ToString() == "brand")
                    {
                        UIComboBoxHelper.ChangeComboStyle(brand_cmb);
                    }

                    // Text field keys are the same in the results and in validation_dictionary.
                    if (p.Key.ToString() == "sku")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(sku_txt);
                    }

                    // A result keyed "upc" highlights the UPC box.
                    if (p.Key.ToString() == "upc")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(upc_txt);
                    }

                    // A result keyed "description" highlights the description box.
                    if (p.Key.ToString() == "description")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(description_txt);
                    }

                    // A result keyed "uom" highlights the unit of measure box.
                    if (p.Key.ToString() == "uom")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(uom_txt);
                    }

                    // A result keyed "packing" highlights the packing box.
                    if (p.Key.ToString() == "packing")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(packing_txt);
                    }

                    // A result keyed "retail_price" highlights the retail price box.
                    if (p.Key.ToString() == "retail_price")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(retail_price_txt);
                    }

                    // A result keyed "factory_price" highlights the factory price box.
                    if (p.Key.ToString() == "factory_price")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(factory_price_txt);
                    }

                    // A result keyed "notes" highlights the notes box.
                    if (p.Key.ToString() == "notes")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(notes_txt);
                    }
                }
            }
            catch (Exception e)
            {
                // Any highlights set before the failure remain.
                Log.LogError(e);

                Message.Show(this,
                    e.ToString(),
                    "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK");
            }
        }

        #endregion Validation

        #endregion Functions

        #region Event_Handlers

        #region Button_Click

        /// <summary>
        /// Closes without saving and gives control back to the owner window, if there is one.
        /// </summary>
        private void items_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing happens first; the owner is re-enabled and shown afterwards.
                this.Close();

                // if Owner Exists
                if (this.Owner != null)
                {
                    // Enable And Show Form
                    this.Owner.IsEnabled = true;
                    // The owner is made focusable again so the Focus call below can take effect.
                    this.Owner.Focusable = true;
                    // Show brings back an owner that was hidden while this window was open.
                    this.Owner.Show();
                    // Keyboard focus returns to the owner window.
                    this.Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                // A failure during close or owner restore is logged and shown.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");
            }
        }

        /// <summary>
        /// Disables Save while it works, asks for confirmation, validates, and checks that the SKU
        /// and UPC are not used by another item. It then inserts or updates the record, refreshes
        /// the owner list, and closes. Every early exit and the error path turn Save back on. The
        /// IsEnabled check skips a click that arrives while Save is off, whether from permissions
        /// or a save already running.
        /// </summary>
        private void items_save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (items_save.IsEnabled == true)
                {
                    // Disable Button To Prevent Multi-Click
                    items_save.IsEnabled = false;

                    // Check If User Is Sure
                    string IsSure = POSSPRO_Notifications.Message.Show(
                        this,
                        "Are you sure you want to Save?",
                        "Confirm Action",
                        System.Windows.MessageBoxButton.YesNo,
                        System.Windows.MessageBoxImage.Question,
                        "",
                        "",
                        "Yes",
                        "No",
                        false);

                    // If The User is NOT Sure
                    if (IsSure == "No")
                    {
                        //Set button status to enabled.
                        items_save.IsEnabled = true;

                        // Stop
                        return;
                    }

                    //Create Validation List
                    FillValidationList();

                    // Validate Items
                    List<KeyValuePair<String, String>> validation_results = SolleRia.Items.ValidateForm(validation_dictionary);

                    //Apply Styles i.e. Change Control Border Color Based on Validation Results
                    ApplyValidationStyle(validation_results);

                    // if we have no validation errors
                    if (validation_results.Count == 0)
                    {
                        // For a new item, uniqueness is checked with 0 as the last argument, and
                        // on an edit with the item's own id.
                        if (this.item_id == 0)
                        {
                            //SKU Validation
                            if (POSSPRO_Models.Items.RecordHasFieldWithValue("code", sku_txt.Text, Session.company.id, 0) == true)
                            {
                                // A duplicate SKU stops the save without writing anything, and
                                // Save is enabled again.
                                Message.Notify("SKU Already Exists", "Error", ToastNotificationType.Error);
                                items_save.IsEnabled = true;
                                return;
                            }

                            //UPC Validation
                            if (POSSPRO_Models.Items.RecordHasFieldWithValue("barcode", upc_txt.Text, Session.company.id, 0) == true)
                            {
                                Message.Notify("UPC Already Exists", "Error", ToastNotificationType.Error);
                                items_save.IsEnabled = true;
                                return;
                            }

                            // Map Values To Model And Insert Record
                            Dictionary<string, long> insert_results = POSSPRO_Models.Items.InsertRecord(this.GetFormRecord());

                            //We're going to add error handling to the operation.
                            if (insert_results["number_of_affected_rows"] <= 0)
                            {
                                // A failed insert only raises a toast. The window still takes
                                // inserted_id, refreshes the owner, and closes.
                                Message.Notify("Insert Operation Failed", "Error", ToastNotificationType.Error);
                            }

                            // Set Item ID
                            this.item_id = insert_results["inserted_id"];
                        }
                        else
                        {
                            // SKU Validation
                            if (POSSPRO_Models.Items.RecordHasFieldWithValue("code", sku_txt.Text, Session.company.id, this.item_id) == true)
                            {
                                // On an edit, the duplicate SKU check passes item_id, so a clash
                                // stops the save before UpdateRecord runs.
                                Message.Notify("SKU Already Exists", "Error", ToastNotificationType.Error);
                                items_save.IsEnabled = true;
                                return;
                            }

                            // UPC Validation
                            if (POSSPRO_Models.Items.RecordHasFieldWithValue("barcode", upc_txt.Text, Session.company.id, this.item_id) == true)
                            {
                                Message.Notify("UPC Already Exists", "Error", ToastNotificationType.Error);
                                items_save.IsEnabled = true;
                                return;
                            }

                            // Map Values To Model And Update Record
                            Dictionary<string, long> update_results = POSSPRO_Models.Items.UpdateRecord(this.item_id, this.GetFormRecord());

                            //We're going to add error handling to the operation.
                            if (update_results["number_of_affected_rows"] <= 0)
                            {
                                // A failed update only raises a toast. The window still refreshes
                                // the owner list and closes.
                                Message.Notify("Edit Operation Failed", "Error", ToastNotificationType.Error);
                            }
                        }

                        //Fill the data grid.
                        (Owner as ItemsList)?.FillDataGrid(list_search_string);

                        // Apply Permissions
                        this.ApplyPermissions();

                        // Hide This Screen
                        this.Close();

                        // if we have a previously created form...
                        if (this.Owner != null)
                        {
                            // Make The Previous One Available And Show It
                            this.Owner.IsEnabled = true;
                            // This restores the owner after Close, in the same way
                            // items_back_Click does.
                            this.Owner.Focusable = true;
                            this.Owner.Show();
                            this.Owner.Focus();
                        }
                    }
                    else if (validation_results.Count > 0)
                    {
                        // build string
                        string items = "";
                        // Builds one message with each failure text on its own line. For example,
                        // two results "A" and "B" give "A", a newline, "B", and a trailing
                        // newline.
                        foreach (KeyValuePair<string, string> kvp in validation_results)
                        {
                            // Only the Value of each result is shown; its Key is used only for
                            // highlighting.
                            items = items + kvp.Value.ToString() + Environment.NewLine;
                        }

                        // All validation errors appear together in a single error toast.
                        Message.Notify(items, "Error", ToastNotificationType.Error);
                    }

                    // Set button status to enabled.
                    items_save.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // This also catches the exception rethrown by GetFormRecord, so a parse failure is
                // shown a second time here before Save is re-enabled.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");

                // Set button status to enabled.
                items_save.IsEnabled = true;
            }
        }

        /// <summary>
        /// Asks for confirmation, deletes the record for item_id, and reports the result as a
        /// toast. It then refreshes the owner list and closes whether or not the delete removed a
        /// row. The IsEnabled check and the early disable keep repeat clicks from running a second
        /// delete.
        /// </summary>
        private void items_delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (items_delete.IsEnabled == true)
                {
                    // Disable Delete Button To Prevent Multi-Click
                    items_delete.IsEnabled = false;

                    // Check If User Is Sure
                    string IsSure = POSSPRO_Notifications.Message.Show(
                        this,
                        "Are you sure you want to Delete?",
                        "Confirm Action",
                        System.Windows.MessageBoxButton.YesNo,
                        System.Windows.MessageBoxImage.Question,
                        "",
                        "",
                        "Yes",
                        "No",
                        false);

                    // If The User is NOT Sure
                    if (IsSure == "No")
                    {
                        //Set button status to enabled.
                        items_delete.IsEnabled = true;

                        // Stop
                        return;
                    }

                    // Delete Record
                    Dictionary<string, long> delete_results = POSSPRO_Models.Items.DeleteRecord(this.item_id);

                    //We're going to add error handling to the operation.
                    if (delete_results["number_of_affected_rows"] > 0)
                    {
                        // A positive affected row count is the only sign of success that is
                        // checked.
                        Message.Notify("Record Deleted", "Success", ToastNotificationType.Success);
                    }
                    else
                    {
                        // When no row was removed, the window still closes after the toast.
                        Message.Notify("Delete Operation Failed", "Error", ToastNotificationType.Error);
                    }

                    //Fill the data grid.
                    (Owner as ItemsList)?.FillDataGrid(list_search_string);

                    // Hide This Screen
                    this.Close();

                    // if we have a previously created form...
                    if (this.Owner != null)
                    {
                        // Make The Previous One Available And Show It
                        this.Owner.IsEnabled = true;
                        // The owner is restored just as it is after a save.
                        this.Owner.Focusable = true;
                        this.Owner.Show();
                        this.Owner.Focus();
                    }

                    //Set button status to enabled.
                    items_delete.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // Delete is re-enabled so the user can try again after an error.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");

                //Set button status to enabled.
                items_delete.IsEnabled = true;
            }
        }

        #endregion Button_Click

        #region Combobox_Selected_Change

        /// <summary>
        /// Fires when the group choice changes. It stores the new row in the static GroupSelection,
        /// then rebuilds the sub group list, so any earlier sub group choice is replaced by the
        /// first entry of the new list.
        /// </summary>
        private void group_cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedItem can be null while the list is being replaced, and the cast below
                // would fail on it.
                if (group_cmb.SelectedItem != null)
                {
                    // The row is stored before FillSubGroupCombo runs because that method reads
                    // GroupSelection.
                    GroupSelection = ((DataRowView)group_cmb.SelectedItem).Row;

                    // Reloading the sub groups also resets their selection to index 0.
                    FillSubGroupCombo();
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and shown; GroupSelection may already hold the new row.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");
            }
        }

        /// <summary>
        /// Records the chosen sub group row in the shared static; nothing else happens on this
        /// change.
        /// </summary>
        private void sub_group_cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // The null check skips the moments when the list is being replaced.
                if (sub_group_cmb.SelectedItem != null)
                {
                    // The row is kept in the static SubgroupSelection.
                    SubgroupSelection = ((DataRowView)sub_group_cmb.SelectedItem).Row;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and shown.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");
            }
        }

        /// <summary>
        /// Records the chosen brand row in the shared static BrandSelection.
        /// </summary>
        private void brand_cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // The null check skips the moments when the list is being replaced.
                if (brand_cmb.SelectedItem != null)
                {
                    // The row is kept in the static BrandSelection.
                    BrandSelection = ((DataRowView)brand_cmb.SelectedItem).Row;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and shown.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");
            }
        }

        #endregion Combobox_Selected_Change

        #region Form_Events

        /// <summary>
        /// Runs after construction and after the caller has set item_id, so permissions here
        /// reflect whether the item is new. The search text is captured here for the refresh after
        /// a save or delete.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The search text is read before permissions are applied.
                GetListSearchString();
                // Button state depends on item_id, which the caller has set by now.
                ApplyPermissions();

                // Set SKU To Focused
                sku_txt.Focus();
            }
            catch (Exception ex)
            {
                // If loading fails, the buttons keep their state from construction.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");
            }
        }

        /// <summary>
        /// Runs on every close, including the title bar close button, so the owner is re-enabled
        /// and shown even when no button handler ran.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {

                // if we have a previously created form...
                if (this.Owner != null)
                {
                    // Make The Previous One Available And Show It
                    this.Owner.IsEnabled = true;
                    // Same owner restore steps as the button handlers: enable, make focusable,
                    // show, focus.
                    this.Owner.Focusable = true;
                    // Show brings back an owner that was hidden while this window was open.
                    this.Owner.Show();
                    // Focus goes back to the owner window.
                    this.Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                // Closing continues even if restoring the owner fails.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");
            }
        }

        #endregion Form_Events

        #region Textbox_Events

        /// <summary>
        /// Formats the retail price again once the user leaves the box, using the same helper as
        /// ApplyFormFormatting.
        /// </summary>
        private void retail_price_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same formatting runs here as at load time.
                UITextBoxHelper.FormatTextFieldAsNumber(retail_price_txt);
            }
            catch (Exception ex)
            {
                // A formatting failure leaves the typed text unchanged.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");
            }
        }

        /// <summary>
        /// Formats the factory price again once the user leaves the box.
        /// </summary>
        private void factory_price_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same formatting runs here as at load time.
                UITextBoxHelper.FormatTextFieldAsNumber(factory_price_txt);
            }
            catch (Exception ex)
            {
                // A formatting failure leaves the typed text unchanged.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");
            }
        }

        /// <summary>
        /// Formats the packing quantity again once the user leaves the box.
        /// </summary>
        private void packing_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same formatting runs here as at load time.
                UITextBoxHelper.FormatTextFieldAsNumber(packing_txt);
            }
            catch (Exception ex)
            {
                // A formatting failure leaves the typed text unchanged.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");
            }
        }

        /// <summary>
        /// Formats the cost price again once the user leaves the box, even though this value is
        /// never saved.
        /// </summary>
        private void cost_price_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same formatting runs here as at load time.
                UITextBoxHelper.FormatTextFieldAsNumber(cost_price_txt);
            }
            catch (Exception ex)
            {
                // A formatting failure leaves the typed text unchanged.
                Log.LogError(ex);

                Message.Show(this,
                 ex.ToString(),
                 "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 System.Windows.MessageBoxButton.OK,
                 System.Windows.MessageBoxImage.Error,
                 "OK");
            }
        }
        #endregion Textbox_Events

        #endregion Event_Handlers
    }
}
