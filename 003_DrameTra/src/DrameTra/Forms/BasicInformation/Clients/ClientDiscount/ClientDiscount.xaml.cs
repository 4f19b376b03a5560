/*
 * Edits one client discount record (a DiscSellpriceMatrix) that targets either a single item or a
 * group, sub group and brand selection, with a discount and/or selling price over a date range.
 * The constructor fills the three combos. FillFormRecord loads an existing record, while the
 * static selection rows and item_id/item_code hold the user's picks. Saving runs
 * FillValidationList, SolleRia validation and field highlighting, then SyncDiscountWithAPI sends
 * GetFormRecord's result to the server and, once the server confirms, writes the returned record
 * locally through SaveDiscountInDB. Deleting also goes server first, and both paths then resync
 * clients and hand focus back to the owner window.
 */
using Newtonsoft.Json.Linq;
using ZALTEVIK;
using SolleRia;
using DrameTra.Forms.Loaders;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using static System.Convert;

namespace DrameTra.Forms.BasicInformation.Clients.ClientDiscount
{
    public partial class ClientDiscount : Window
    {
        /// <summary>
        /// These rows are static, so every ClientDiscount window shares them, and a row picked in
        /// one window stays until a selection handler or FillFormRecord replaces it.
        /// FillSubGroupCombo, GetFormRecord, FillValidationList and groupSubgroupOrBrandSelected
        /// all read them.
        /// </summary>
        public static DataRow GroupSelection;
        public static DataRow SubgroupSelection;
        public static DataRow BrandSelection;
        public static DataRow ItemSelection;
        /// <summary>
        /// Nothing in this class assigns client_id or cash_client_id. GetFormRecord copies both
        /// into the record, and only cash_client_id goes into the validation dictionary.
        /// </summary>
        public long client_id = 0;
        public long cash_client_id = 0;
        /// <summary>
        /// Both null and 0 mean that no item is chosen. The combo focus handlers test for both, and
        /// GetFormRecord stores 0 as null.
        /// </summary>
        public long? item_id = null;
        public String item_code = null;
        /// <summary>
        /// This is the item code sent with the save request. For an edit it keeps the code
        /// FillFormRecord loaded, and SyncDiscountWithAPI replaces it with item_code only for a new
        /// record.
        /// </summary>
        public String searchItemKey = null;
        public DataRowView item_data_row = null;
        /// <summary>
        /// Zero means the form is creating a record. This value decides the permission rules,
        /// insert versus update in SaveDiscountInDB, and which key SyncDiscountWithAPI sends.
        /// </summary>
        public long disc_sellprice_matrix_id = 0;
        /// <summary>
        /// One dictionary is reused for every save attempt. FillValidationList clears it first, so
        /// its Add calls never meet a key left from an earlier attempt.
        /// </summary>
        public Dictionary<string, string> validation_dictionary = new Dictionary<string, string>();
        public ClientDiscount()
        {
            try
            {
                InitializeComponent();
                // Appends the session's primary currency description to the price label, so the
                // user sees which currency the selling price is in.
                retail_price_lbl.Content += " " + LorroNia.Session.primary_currency.nativeDescription;
                // The group combo is filled before the sub group combo because FillSubGroupCombo
                // filters its query by the id in GroupSelection.
                FillGroupCombo();
                FillSubGroupCombo();
                FillBrandCombo();
                // A new discount defaults its start date to today, and FillFormRecord overwrites
                // it when an existing record is loaded.
                from_date_dtpckr.SelectedDate = DateTime.Now;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        private void FillGroupCombo()
        {
            try
            {
                // The query and its parameters come from the model layer. GenerateComboDataset
                // adds a "--- Select Group ---" row ahead of the data and uses the "id" column for
                // values.
                string sql = POSSPRO_Models.Groups.GetComboSQL(LorroNia.Session.company.id, out var parameters);
                DataSet groupDataSet = LorroNia.DBConnect.GenerateComboDataset(sql, "name", "--- Select Group ---", true, "id", parameters);
                group_cmb.ItemsSource = groupDataSet.Tables[0].DefaultView;
                group_cmb.DisplayMemberPath = groupDataSet.Tables[0].Columns["name"].ToString();
                // Index 0 selects the leading placeholder row, so the form opens with no group
                // chosen.
                group_cmb.SelectedIndex = 0;
                groupDataSet.Dispose();
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                // The shared LorroNia connection is closed in finally, so it is released whether
                // the query succeeded or threw.
                LorroNia.DBConnect.CloseDBConnection();
            }

        }

        private void FillSubGroupCombo()
        {
            try
            {
                // With no group row, or a null id, the value is 0. Otherwise the id is converted
                // to int and widened to long before it filters the sub group query.
                long group_id = GroupSelection?["Id"] == null ? 0 : Convert.ToInt32(GroupSelection?["Id"]);
                string sql = POSSPRO_Models.SubGroups.GetComboSQL(LorroNia.Session.company.id, group_id);
                DataSet subgroupDataSet = LorroNia.DBConnect.GenerateComboDataset(sql, "name", "--- Select Sub Group ---", true, "id");
                sub_group_cmb.ItemsSource = subgroupDataSet.Tables[0].DefaultView;
                sub_group_cmb.DisplayMemberPath = subgroupDataSet.Tables[0].Columns["name"].ToString();
                // Resetting to index 0 clears any earlier sub group choice whenever the list is
                // rebuilt after a group change.
                sub_group_cmb.SelectedIndex = 0;
                subgroupDataSet.Dispose();
            }
            catch (Exception)
            {
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }

        }
        private void FillBrandCombo()
        {
            try
            {
                // Unlike the sub group combo, the brand list does not depend on the group and is
                // filled once.
                string sql = POSSPRO_Models.Brands.GetComboSQL(LorroNia.Session.company.id);
                DataSet brandDataSet = LorroNia.DBConnect.GenerateComboDataset(sql, "name", "--- Select Brand ---", true, "id");
                brand_cmb.ItemsSource = brandDataSet.Tables[0].DefaultView;
                brand_cmb.DisplayMemberPath = brandDataSet.Tables[0].Columns["name"].ToString();
                brand_cmb.SelectedIndex = 0;
                brandDataSet.Dispose();
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }

        }
        /// <summary>
        /// Loads an existing record into the controls, and the caller must invoke it after
        /// construction. The id it stores switches the form to edit mode, which is why
        /// ApplyPermissions runs again at the end.
        /// </summary>
        public void FillFormRecord(POSSPRO_Models.DiscSellpriceMatrix discount)
        {
            try
            {
                disc_sellprice_matrix_id = discount.id;
                // The record's original item code is kept here as the lookup key for the later
                // save request, even if the user then picks another item.
                searchItemKey = discount.itemCode ;
                if (!String.IsNullOrEmpty(discount.itemCode))
                {
                    // Passes a null row, so SetSelectedItem builds the item text from the loaded
                    // model rather than from a selection grid row.
                    SetSelectedItem(discount.itemCode, null);
                }
                // Each id is converted to int and then to string before it is matched against the
                // combo's values. A null id becomes 0.
                group_cmb.SelectedValue = ToInt32(discount.group_id).ToString();
                sub_group_cmb.SelectedValue = ToInt32(discount.sub_group_id).ToString();
                brand_cmb.SelectedValue = ToInt32(discount.brand_id).ToString();
                // The static rows are set directly from the combos. If a stored id has no matching
                // row, SelectedItem is null, .Row throws, and the catch reports it without filling
                // the remaining fields.
                GroupSelection = ((DataRowView)group_cmb.SelectedItem).Row;
                SubgroupSelection = ((DataRowView)sub_group_cmb.SelectedItem).Row;
                BrandSelection = ((DataRowView)brand_cmb.SelectedItem).Row;
                // A null discount or price leaves its box empty, which GetFormRecord later reads
                // back as null.
                discount_txt.Text = discount.discount !=null ? ToDouble(discount.discount).ToString() : string.Empty;
                retail_price_txt.Text = discount.sellingPrice != null ? ToDouble(discount.sellingPrice).ToString() : string.Empty;
                // The dates are parsed with the current culture. An empty toDate leaves the second
                // picker untouched.
                from_date_dtpckr.SelectedDate = DateTime.Parse(discount.fromDate);
                if (!String.IsNullOrEmpty(discount.toDate))
                {
                    to_date_dtpckr.SelectedDate = DateTime.Parse(discount.toDate);
                }
                ApplyPermissions();
                select_item_btn.Focus();
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Builds the record to send by loading the stored row for disc_sellprice_matrix_id and
        /// overlaying the form values on it. For a new form the id is 0.
        /// </summary>
        public DiscSellpriceMatrix GetFormRecord()
        {
            try
            {
                DiscSellpriceMatrix discount = DiscSellpriceMatrices.LoadRecordById(disc_sellprice_matrix_id);
                if (discount_txt.Text != String.Empty) { discount.discount = ToDouble(discount_txt.Text); } else { discount.discount = null; }
                if (retail_price_txt.Text != String.Empty) { discount.sellingPrice = ToDouble(retail_price_txt.Text); } else { discount.sellingPrice = null; }
                // An item id of 0 is stored as null, and null stays null.
                discount.item_id = item_id == 0 ? (long?)null : item_id;
                // Example: a group row with id 3 stores 3, and id 0 stores null. With no row, or a
                // null id, the group_id loaded from the database is left unchanged; sub group and
                // brand follow the same rule.
                if (GroupSelection?["id"] != null) { discount.group_id = Convert.ToInt64(GroupSelection?["id"]) == 0 ? (long?)null : Convert.ToInt64(GroupSelection?["id"]); }
                if (SubgroupSelection?["id"] != null) { discount.sub_group_id = Convert.ToInt64(SubgroupSelection?["id"]) == 0 ? (long?)null : Convert.ToInt64(SubgroupSelection?["id"]); }
                if (BrandSelection?["id"] != null) { discount.brand_id = Convert.ToInt64(BrandSelection?["id"]) == 0 ? (long?)null : Convert.ToInt64(BrandSelection?["id"]); }

                discount.itemCode = item_code;
                discount.cash_client_id = cash_client_id;
                discount.client_id = client_id;
                // The company is stamped only on a record that has no id yet. An existing record
                // keeps the company it was loaded with.
                if (discount.id < 1)
                {
                    discount.company_id = LorroNia.Session.company.id;
                }
                // The picker's display text is sent as is. SaveDiscountInDB reformats the dates
                // only on the record the server returns.
                discount.fromDate = from_date_dtpckr.Text;
                discount.toDate = to_date_dtpckr.Text;

                return discount;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                // On failure an empty record is returned, and SyncDiscountWithAPI still sends it
                // in the save request.
                return new DiscSellpriceMatrix();
            }
        }
        private void ApplyPermissions()
        {
            try
            {
                // The three flags come from the current user's "client_discounts" permission
                // records.
                List<POSSPRO_Models.UserPermission> permissions = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction("client_discounts", 0);
                bool add = SolleRia.permissions.SearchForPermission(permissions, "client_discounts", "add");
                bool edit = SolleRia.permissions.SearchForPermission(permissions, "client_discounts", "edit");
                bool delete = SolleRia.permissions.SearchForPermission(permissions, "client_discounts", "delete");
                // A new record can never be deleted, and its save button follows the add
                // permission. An existing record follows the delete and edit permissions instead.
                if (disc_sellprice_matrix_id == 0) // check for the existance of the discount id to decide if to block or allow the save and delete button
                {
                    delete_btn.IsEnabled = false;
                    if (!add)
                    {
                        save_btn.IsEnabled = false;
                    }
                    else
                    {
                        save_btn.IsEnabled = true;
                    }
                   
                }
                else
                {

                    if (!delete)
                    {
                        delete_btn.IsEnabled = false;
                    }
                    else
                    {
                        delete_btn.IsEnabled = true;
                    }
                    if (!edit)
                    {
                        save_btn.IsEnabled = false;
                    }
                    else
                    {
                        save_btn.IsEnabled = true;
                    }
                }

            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                validation_dictionary.Clear();
                // A null long? renders as an empty string, so "item" is "" when no item is chosen.
                validation_dictionary.Add("item", item_id.ToString());
                validation_dictionary.Add("itemCode", item_code == null ? null : item_code.ToString());
                validation_dictionary.Add("cashClientId", cash_client_id.ToString());
                
                validation_dictionary.Add("discount", discount_txt.Text);
                validation_dictionary.Add("retailPrice", retail_price_txt.Text);
                // A missing group or sub group row is sent as "0". Brand is not part of the
                // validation input.
                validation_dictionary.Add("group", GroupSelection?["id"] == null ? "0" : GroupSelection?["id"].ToString());
                validation_dictionary.Add("subgroup", SubgroupSelection?["id"] == null ? "0" : SubgroupSelection?["id"].ToString());
                validation_dictionary.Add("fromDate", from_date_dtpckr.Text);
                validation_dictionary.Add("toDate", to_date_dtpckr.Text);
                return validation_dictionary;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, string>();
            }
        }
        private void ClearStyles()
        {
            try
            {
                EVBEVEL.UITextBoxHelper.RemoveTextBoxStyle(item_txt);
                EVBEVEL.UITextBoxHelper.RemoveTextBoxStyle(discount_txt);
                EVBEVEL.UITextBoxHelper.RemoveTextBoxStyle(retail_price_txt);
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// ClearStyles runs first so that fields fixed since the last attempt lose their error
        /// style, and only the keys in the current result are highlighted.
        /// </summary>
        private void ApplyValidationStyle(List<KeyValuePair<string, string>> validation_list)
        {
            try
            {
                ClearStyles();
                foreach (KeyValuePair<string, string> entry in validation_list)
                {
                    if (entry.Key.ToString() == "item") { EVBEVEL.UITextBoxHelper.ChangeTextBoxStyle(item_txt); }
                    if (entry.Key.ToString() == "discount") { EVBEVEL.UITextBoxHelper.ChangeTextBoxStyle(discount_txt); }
                    if (entry.Key.ToString() == "retailPrice") { EVBEVEL.UITextBoxHelper.ChangeTextBoxStyle(retail_price_txt); }
                    // A "clientDiscount" error is shown on the item box, the same box the "item"
                    // key uses.
                    if (entry.Key.ToString() == "clientDiscount") { EVBEVEL.UITextBoxHelper.ChangeTextBoxStyle(item_txt); }
                    // This key marks both price fields at once, for an error about how the
                    // discount and the retail price are set together.
                    if (entry.Key.ToString() == "retailPriceAndDiscount")
                    {
                        EVBEVEL.UITextBoxHelper.ChangeTextBoxStyle(discount_txt);
                        EVBEVEL.UITextBoxHelper.ChangeTextBoxStyle(retail_price_txt);
                    }
                }
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close raises Window_Closing, which already restores the owner, so the block
                // below repeats that work on the same owner.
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
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The IsEnabled check and the immediate disable stop a second save from starting
                // while one is running. Every path below, including the catch, enables the button
                // again.
                if (save_btn.IsEnabled)
                {
                    save_btn.IsEnabled = false;
                    FillValidationList();
                    List<KeyValuePair<string, string>> result = SolleRia.ClientDiscounts.ValidateForm(validation_dictionary, disc_sellprice_matrix_id);
                    ApplyValidationStyle(result);
                    // An empty result means the form passed validation and goes to the server.
                    // Otherwise every message is shown in one toast.
                    if (result.Count == 0)
                    {
                        SyncDiscountWithAPI();
                    }
                    else if (result.Count > 0)
                    {
                        string display = "";
                        foreach (KeyValuePair<string, string> entry in result)
                        {
                            // Example: two results, "Discount required" and "Invalid date",
                            // produce one string with each message on its own line.
                            display += entry.Value.ToString() + Environment.NewLine;
                        }
                        POSSPRO_Notifications.Message.Notify(display, "Validation Error", ToastNotificationType.Error);
                    }
                    save_btn.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                save_btn.IsEnabled = true;
            }
        }
        private void SyncDiscountWithAPI()
        {
            // The loader is declared outside try so that the catch can close it if anything after
            // OpenLoader throws.
            DrameTra.Forms.Loaders.Loader loader = null;
            try
            {
                loader = EVBEVEL.UILoader.OpenLoader(this,
                            "Synchronizing Data with the Online Server at " + Environment.NewLine + StringManipulation.EscapeUnderscore(LorroNia.Session.ApiBaseUrl));
                // For a new record the key is the current item_code. For an edit it stays the code
                // that FillFormRecord loaded.
                if (disc_sellprice_matrix_id == 0)///checking for an id to know weather its a new record or the discount is in edit mode....
                {
                    searchItemKey = item_code;
                }
                // The returned dictionary must hold "discount" and "discountSaved". A missing key
                // throws and is reported by the catch with the loader closed.
                Dictionary<string, dynamic> saveDiscountResult = RequestController.SaveClientDiscount(searchItemKey, GetFormRecord());
                DiscSellpriceMatrix discount = saveDiscountResult["discount"];
                if (saveDiscountResult["discountSaved"])
                {
                    
                    // The local table is written only after the server confirms, and from the
                    // record the server returned rather than the form's record.
                    SaveDiscountInDB(discount);

                    ((DrameTra.Forms.BasicInformation.Clients.Clients)Owner).FillDataGrid();
                    Close();
                    if (Owner != null)
                    {
                        Owner.IsEnabled = true;
                        Owner.Focusable = true;
                        Owner.Show();
                        Owner.Focus();
                    }
                }
                // Client data is pulled again whether or not the server saved the discount.
                SyncAPI.GetClients(LorroNia.Session.company.id, LorroNia.Session.settings.pos_id, LorroNia.Session.settings.register_number, true);

                EVBEVEL.UILoader.CloseLoader(this, loader);
            }
            catch (Exception e)
            {
                if (loader != null)
                {
                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private void SaveDiscountInDB(DiscSellpriceMatrix discount)
        {
            try
            {
                Dictionary<string, long> result = new Dictionary<string, long>();
                // Dates are converted from the UI format into the database format. An empty date
                // becomes "" instead of being parsed.
                discount.fromDate = String.IsNullOrEmpty(discount.fromDate) ? "" : ToDBDateTime.FormatStringDateAsDateString(discount.fromDate, UIDateTime.DateFormat);
                discount.toDate = String.IsNullOrEmpty(discount.toDate) ? "" : ToDBDateTime.FormatStringDateAsDateString(discount.toDate, UIDateTime.DateFormat);
                // This decides insert or update. After an insert, the new id is stored, so a later
                // save from the same window would update that row.
                if (disc_sellprice_matrix_id == 0)
                {
                    result = DiscSellpriceMatrices.InsertRecord(discount, false);
                    if (result["number_of_affected_rows"] > 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Discount Saved!", "Success", ToastNotificationType.Success);
                    }
                    else
                    {
                        POSSPRO_Notifications.Message.Notify("Insert Operation Failed", "Error", ToastNotificationType.Error);
                    }
                    // The inserted id is assigned even when the insert affected no rows, taking
                    // whatever value InsertRecord returned.
                    disc_sellprice_matrix_id = result["inserted_id"];
                }
                else
                {
                    result = DiscSellpriceMatrices.UpdateRecord(disc_sellprice_matrix_id, discount, false);
                    if (result["number_of_affected_rows"] > 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Discount Saved!", "Success", ToastNotificationType.Success);
                    }
                    else
                    {
                        POSSPRO_Notifications.Message.Notify("Edit Operation Failed", "Error", ToastNotificationType.Error);
                    }
                }
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (delete_btn.IsEnabled)
                {
                    delete_btn.IsEnabled = false;
                    // Only the exact answer "No" cancels. Any other string returned by the dialog
                    // goes on to delete.
                    string result = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Delete?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (result == "No")
                    {
                        delete_btn.IsEnabled = true;
                        return;
                    }
                    // DeleteDiscountRequest already closes the window when the server confirms.
                    // The Close after it also covers the case where the server refused.
                    DeleteDiscountRequest();
                    Close();
                    if (Owner != null)
                    {
                        Owner.IsEnabled = true;
                        Owner.Focusable = true;
                        Owner.Show();
                        Owner.Focus();
                    }
                    delete_btn.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                delete_btn.IsEnabled = true;
            }
        }
        private void DeleteDiscountRequest()
        {

            try
            {
                // Here the loader is local to try, so only the normal path at the end closes it.
                DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this,
                            "Synchronizing Data with the Online Server at " + Environment.NewLine + StringManipulation.EscapeUnderscore(LorroNia.Session.ApiBaseUrl));
                Dictionary<string, dynamic> deleteDiscountResult = RequestController.DeleteClientDiscount(disc_sellprice_matrix_id);
                // The local row is removed only when the server reports "discountDeleted" as true.
                // Otherwise the local table is left as it was.
                if (deleteDiscountResult["discountDeleted"])
                {
                    Dictionary<string, long> result = DiscSellpriceMatrices.DeleteRecord(disc_sellprice_matrix_id);
                    if (result["number_of_affected_rows"] > 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Discount Deleted!", "Success", ToastNotificationType.Success);
                    }
                    else
                    {
                        POSSPRO_Notifications.Message.Notify("Delete Operation Failed", "Error", ToastNotificationType.Error);
                    }
                    ((DrameTra.Forms.BasicInformation.Clients.Clients)Owner).FillDataGrid();
                    Close();
                    if (Owner != null)
                    {
                        Owner.IsEnabled = true;
                        Owner.Focusable = true;
                        Owner.Show();
                        Owner.Focus();
                    }
                }
                // As in SyncDiscountWithAPI, client data is pulled again whether or not the delete
                // succeeded.
                SyncAPI.GetClients(LorroNia.Session.company.id, LorroNia.Session.settings.pos_id, LorroNia.Session.settings.register_number, true);

                EVBEVEL.UILoader.CloseLoader(this, loader);
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // ApplyPermissions runs on load for the new-record case. FillFormRecord calls it
                // again once an id is known.
                ApplyPermissions();

                select_item_btn.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Runs on every close, including the title-bar button, so the owner is re-enabled and
        /// focused however the window ends.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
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
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Convert.ToInt64 turns a missing row (null) into 0, so only a real id above 0 counts as
        /// selected. A placeholder row with id 0 does not count.
        /// </summary>
        private bool groupSubgroupOrBrandSelected()
        {
            if (Convert.ToInt64(BrandSelection?["id"]) > 0
                   || Convert.ToInt64(SubgroupSelection?["id"]) > 0
                   || Convert.ToInt64(GroupSelection?["id"]) > 0)
                return true;
            else
                return false;
        }
        private void select_item_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Item and group, sub group or brand are kept mutually exclusive. The item picker
                // opens only when none of the three is selected, and the combo focus handlers
                // enforce the reverse.
                if (!groupSubgroupOrBrandSelected())
                {
                    // The session variable is set before the picker opens, and it names
                    // "ClientDiscount" as the mode for that form.
                    LorroNia.Session.SetSessionVariable("ItemSelectionMode", "ClientDiscount");
                    EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Items.ItemSelection", this, false, true);
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify("Cannot Select Item When Group, Sub Group or Brand is Selected", "Selection Not Allowed", ToastNotificationType.Warning);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Public and takes either a grid row or null. FillFormRecord passes null, and the item id
        /// always comes from a fresh lookup by SKU.
        /// </summary>
        public void SetSelectedItem(string selected_item_sku, DataRowView row)
        {
            try
            {
                
                POSSPRO_Models.Item item = POSSPRO_Models.Items.LoadRecordBySKU(selected_item_sku);

                item_id = item.id;
              
                if (row != null)
                {
                    // With a row, the code and display text come from its "SKU", "UPC" and
                    // "Description" columns.
                    item_data_row = row;
                    item_code = item_data_row["SKU"].ToString();
                    item_txt.Text = "SKU: " + item_data_row["SKU"].ToString() + Environment.NewLine + "UPC: " + item_data_row["UPC"].ToString() + Environment.NewLine + "Description:" + item_data_row["Description"].ToString();
                }
                else
                {
                    // Without a row, the same three lines are built from the model's code, barCode
                    // and name.
                    item_code = item.code;
                    item_txt.Text = "SKU: " + item.code + Environment.NewLine + "UPC: " + item.barCode + Environment.NewLine + "Description:" + item.name;
                }
                // Focus moves to the discount box, the next field to fill once an item is chosen.
                discount_txt.Focus();
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private void group_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
               
                // Placeholder rows still count as a selection here. The sub group list is rebuilt
                // for every group change, which also resets the sub group choice to index 0.
                if (((DataRowView)group_cmb.SelectedItem) != null)
                {
                    GroupSelection = ((DataRowView)group_cmb.SelectedItem).Row;
                    FillSubGroupCombo();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private void sub_group_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (((DataRowView)sub_group_cmb.SelectedItem) != null)
                {
                    SubgroupSelection = ((DataRowView)sub_group_cmb.SelectedItem).Row;
                    // No row or a null id gives 0, and 0 skips the lookup below.
                    long sub_group_id = SubgroupSelection?["id"] == null ? 0 : Convert.ToInt64(SubgroupSelection?["id"]);
                    if (sub_group_id > 0)
                    {
                        // Picking a sub group pulls its parent group into the group combo. That
                        // group change rebuilds the sub group list and resets it to index 0, so
                        // the sub group id is assigned again afterwards to restore the user's
                        // choice.
                        POSSPRO_Models.SubGroup sub = POSSPRO_Models.SubGroups.LoadRecordByid(sub_group_id);
                        long grouop_id = sub.group_id;
                        group_cmb.SelectedValue = grouop_id;
                        sub_group_cmb.SelectedValue = sub_group_id;
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private void brand_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The brand only updates BrandSelection and does not affect the other combos.
                if (((DataRowView)brand_cmb.SelectedItem) != null)
                {
                    BrandSelection = ((DataRowView)brand_cmb.SelectedItem).Row;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private void group_cmb_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // GotFocus bubbles up from elements inside the combo, so only focus landing on the
                // combo itself is handled.
                if (e.OriginalSource == sender)
                {
                    // When an item is chosen, focus is pushed back to the item box, so the group
                    // cannot be edited until the item is removed.
                    if (item_id != null && item_id != 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Cannot Fill Group when Item is Selected", "Selection Not Allowed", ToastNotificationType.Warning);
                        item_txt.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }
        /// <summary>
        /// The sub group and brand handlers below repeat the group rule, but they check
        /// OriginalSource before the try.
        /// </summary>
        private void sub_group_cmb_GotFocus(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource != sender)
                return;
            try
            {
                if (item_id != null && item_id != 0)
                {
                    POSSPRO_Notifications.Message.Notify("Cannot Fill Sub Group when Item is Selected", "Selection Not Allowed", ToastNotificationType.Warning);
                    item_txt.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        private void brand_cmb_GotFocus(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource != sender)
                return;
            try
            {
                if (item_id != null && item_id != 0)
                {
                    POSSPRO_Notifications.Message.Notify("Cannot Fill Brand when Item is Selected", "Selection Not Allowed", ToastNotificationType.Warning);
                    item_txt.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Clears every piece of item state, including the save key, so an edit saved after this
        /// sends a null key. Group, sub group and brand are left as they are.
        /// </summary>
        private void remove_item_btn_Click(object sender, RoutedEventArgs e)
        {
            item_id = null;
            item_code = null;
            searchItemKey = null;
            item_data_row = null;
            item_txt.Text = "";
        }
    }
}
