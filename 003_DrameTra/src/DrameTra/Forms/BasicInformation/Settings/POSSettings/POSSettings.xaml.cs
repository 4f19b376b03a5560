/*
 * Edits the single point-of-sale settings record in the local database and gets the local tables
 * ready for the chosen company. On load, an existing settings row is copied into the form, and the
 * company, POS and register fields are locked. With no row, the local tables are emptied, basic
 * data is downloaded and every combo is refilled. Selection handlers keep the id fields
 * (company_id, warehouse_id, cash_group_id, gasoline_warehouse_id) current and refill the combos
 * that depend on them. Those fields feed both the SQL builders and the saved record. Saving
 * validates through validation_dictionary, then updates or inserts; the first insert also prunes
 * and re-downloads company data. Backup, restore, pinned-item import/export and permission-based
 * button states are also handled here.
 */
#pragma warning disable CS0168

using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using LorroNia;
using POSSPRO_Models;
using SolleRia;
using POSSPRO_Notifications;
using System.Data;
using ZALTEVIK;
using EVBEVEL;
using System.Reflection;
using System.IO;
using DrameTra.Forms.Loaders;
using System.Windows.Input;

namespace DrameTra.Forms.BasicInformation.Settings.POSSettings
{
    public partial class POSSettings : Window
    {
        #region Properties

        /// <summary>
        /// Id of the loaded settings row. It stays 0 until a record exists. ApplyPermissions uses
        /// it to decide which buttons to enable, and save_btn_Click uses it to choose between
        /// update and insert.
        /// </summary>
        public long setting_id = 0;
        /// <summary>
        /// Holds the selected company's id. Every combo SQL builder except the cash-client one
        /// takes it, so those lists are scoped to that company. It is still 0 while the constructor
        /// runs, so the first fills use company id 0.
        /// </summary>
        public long company_id = 0;
        /// <summary>
        /// Set by the warehouse combo and by FillFormRecord. It filters the zone list and is saved
        /// unchanged. pos_cmb_SelectionChanged applies a POS's default warehouse only while this is
        /// still 0.
        /// </summary>
        public long warehouse_id = 0;
        /// <summary>
        /// Changed only by its own combo handler and by FillFormRecord, and copied into the saved
        /// record as is.
        /// </summary>
        public long gasoline_warehouse_id = 0;
        /// <summary>
        /// Filters the cash-client list. Only default_cash_group_cmb_SelectionChanged sets it.
        /// </summary>
        public long cash_group_id = 0;
        /// <summary>
        /// Reused on every save. FillValidationList clears and refills it, and its keys must match
        /// the names that ApplyValidationStyle checks.
        /// </summary>
        public Dictionary<string, string> validation_dictionary = new Dictionary<string, string>();

        #endregion Properties

        #region Startup

        /// <summary>
        /// Builds the form in dependency order: company first, then the lists filtered by
        /// company_id, warehouse_id and cash_group_id. All three are still 0 at this point.
        /// Window_Loaded later replaces this state through MoveToEditModeIfSettingsExist.
        /// </summary>
        public POSSettings()
        {
            try
            {
                // Must run before the fills, because each fill assigns to named controls created
                // here.
                InitializeComponent();
                FillCompanyCombo();
                FillPOSCombo();
                FillWarehouseCombo();
                FillGasolineWarehouseCombo();
                FillZoneCombo();
                FillCashGroupCombo();
                FillCashClientCombo();
                FillClientAccountTypeCombo();
            }
            catch (Exception ex)
            {
                // Every method in this window handles errors this way: log, show the full
                // exception text in a modal box, then carry on. Only GetFormRecord rethrows; the
                // other methods swallow the exception.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void HideGasolineComboIfGasolineSalesNotAllowed()
        {
            try
            {
                // The fuel warehouse controls show only when the stock parameter is exactly the
                // string "1". Any other value hides them, including empty or differently formatted
                // ones.
                if (Session.stock_parameters.enableFuelSales == "1")
                {
                    gasoline_warehouse_cmb.Visibility = Visibility.Visible;
                    gasoline_warehouse_lbl.Visibility = Visibility.Visible;
                }
                else
                {
                    // Collapsed, unlike Hidden, also removes the controls from the layout, so the
                    // rows around them close up.
                    gasoline_warehouse_cmb.Visibility = Visibility.Collapsed;
                    gasoline_warehouse_lbl.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void MoveToEditModeIfSettingsExist()
        {
            Loader loader = null;
            try
            {
                // Any positive count is treated as "settings exist", but only the first record is
                // used below, so the form manages a single settings row.
                int settings_count = Convert.ToInt32(POSSPRO_Models.Settings.Count());
                if(settings_count > 0)
                {
                    // The first record supplies only the id. The full record is then reloaded by
                    // that id and copied into the controls.
                    setting_id = POSSPRO_Models.Settings.LoadFirstRecord().id;
                    FillFormRecord(POSSPRO_Models.Settings.LoadRecordByID(setting_id));

                    // Once a record exists, the company, POS and register identity can no longer
                    // be changed from this form. The button that downloads cash clients is also
                    // disabled and hidden.
                    UIComboBoxHelper.DisableComboBox(company_cmb);
                    UIComboBoxHelper.DisableComboBox(pos_cmb);
                    UITextBoxHelper.DisableTextBox(register_txt, false);
                    load_cash_clients_btn.IsEnabled = false;
                    load_cash_clients_btn.Visibility = Visibility.Hidden;
                }
                else
                {
                    // The loader is opened before the slow truncate and download. It is closed
                    // below on success, or in the catch if any step throws.
                    loader = UILoader.OpenLoader(this,
                        "Retrieving Data From Online Server at " + Environment.NewLine + StringManipulation.EscapeUnderscore(Session.ApiBaseUrl));
                   
                    // Both flags are true, so companies, account references, clients, warehouses
                    // and zones are wiped along with the rest. The download that follows refills
                    // them, and the combos are then rebuilt from the fresh data.
                    TruncateSystemTables(true, true);
                    GetSettingsBasicInformationFromAPI();
                    FillCompanyCombo();
                    FillPOSCombo();
                    FillWarehouseCombo();
                    FillGasolineWarehouseCombo();
                    FillZoneCombo();
                    FillCashGroupCombo();
                    FillCashClientCombo();
                    FillClientAccountTypeCombo();
                    UILoader.CloseLoader(this, loader);

                    // Leaves the company combo usable so a company can be picked for the first
                    // save.
                    UIComboBoxHelper.EnableComboBox(company_cmb);
                }
                // Runs in both branches, so the button states match whether or not setting_id is
                // still 0.
                ApplyPermissions();
            }
            catch (Exception ex)
            {
                // loader is null if the exception happened before OpenLoader returned, or in the
                // edit branch where no loader is used.
                if (loader != null)
                {
                    UILoader.CloseLoader(this, loader);
                }
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void GetSettingsBasicInformationFromAPI()
        {
            try
            {
                // Errors here are logged, shown and swallowed. MoveToEditModeIfSettingsExist
                // therefore still refills the combos from whatever data did arrive.
                SettingsAPI.GetSettingsBasicInformation();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion Startup

        #region Forms Control

        private void FillCompanyCombo()
        {
            try
            {
                string sql = Companies.GetComboSQL();
                // The dataset shows the "name" column, with a caption row text and an "id" key
                // column. The combo binds to the first table's DefaultView.
                using (var ds = DBConnect.GenerateComboDataset(sql, "name", "--- Select Company ---", true, "id"))
                {
                    company_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    company_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    // Selecting index 0 resets the combo to the first row of the new list every
                    // time it is refilled.
                    company_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                // The shared DB connection is closed after every fill, whether it succeeded or
                // failed.
                DBConnect.CloseDBConnection();
            }
        }

        private void FillPOSCombo()
        {
            try
            {
                // POS entries come from the warehouses model. Their rows also carry the "code" and
                // "defaultWarehouse_id" columns that the POS and register handlers read.
                string sql = Warehouses.GetPOSComboSQL(company_id);
                using (var ds = DBConnect.GenerateComboDataset(sql, "name", "--- Select POS ---", true, "id"))
                {
                    pos_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    pos_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    pos_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private void FillWarehouseCombo()
        {
            try
            {
                // Lists the selected company's warehouses. Its selection drives warehouse_id and
                // so the zone list.
                string sql = Warehouses.GetWarehouseComboSQL(company_id);
                using (var ds = DBConnect.GenerateComboDataset(sql, "name", "--- Select Warehouse ---", true, "id"))
                {
                    warehouse_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    warehouse_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    warehouse_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private void FillGasolineWarehouseCombo()
        {
            try
            {
                // Same SQL as the main warehouse list, so both combos hold the same entries. Their
                // selections are tracked separately.
                string sql = Warehouses.GetWarehouseComboSQL(company_id);
                using (var ds = DBConnect.GenerateComboDataset(sql, "name", "--- Select Warehouse ---", true, "id"))
                {
                    gasoline_warehouse_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    gasoline_warehouse_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    gasoline_warehouse_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private void FillZoneCombo()
        {
            try
            {
                // Reading .Row needs a selected warehouse. With none selected this line throws,
                // and the catch reports it before any zone SQL runs.
                DataRow active_warehouse = ((DataRowView)warehouse_cmb.SelectedItem).Row;
                // Uses the warehouse_id field, not the row read above.
                // warehouse_cmb_SelectionChanged sets that field before calling this method.
                string sql = Zones.GetComboSQL(company_id, warehouse_id);
                using (var ds = DBConnect.GenerateComboDataset(sql, "name", "--- Select Zone ---", true, "id"))
                {
                    zone_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    zone_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    zone_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private void FillCashGroupCombo()
        {
            try
            {
                // The builder returns query parameters through out. They are passed with the SQL
                // so the company id reaches the query as a parameter.
                string sql = POSSPRO_Models.Clients.GetCashGroupsComboSQL(company_id, out var parameters);
                using (var ds = DBConnect.GenerateComboDataset(sql, "name", "--- Select Cash Group ---", true, "id", parameters))
                {
                    default_cash_group_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    default_cash_group_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    default_cash_group_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private void FillCashClientCombo()
        {
            try
            {
                // The only list filtered by cash group instead of company. It is refilled whenever
                // the cash group selection changes.
                string sql = POSSPRO_Models.Clients.GetCashClientsRelatedToGroupComboSQL(cash_group_id, out var parameters);
                using (var ds = DBConnect.GenerateComboDataset(sql, "name", "--- Select Cash Client ---", true, "id", parameters))
                {
                    default_cash_client_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    default_cash_client_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    default_cash_client_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private void FillClientAccountTypeCombo()
        {
            try
            {
                string sql = AccReferences.GetComboSQL(company_id);
                // Account types display the "description" column rather than "name", so
                // DisplayMemberPath points there.
                using (var ds = DBConnect.GenerateComboDataset(sql, "description", "--- Select Account Type ---", true, "id"))
                {
                    default_client_account_type_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    default_client_account_type_cmb.DisplayMemberPath = ds.Tables[0].Columns["description"].ToString();
                    default_client_account_type_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public Setting GetFormRecord()
        {
            try
            {
                // Starts from the stored record and overwrites only the fields this form edits, so
                // stored values the form does not show are kept.
                Setting setting = POSSPRO_Models.Settings.LoadRecordByID(setting_id);
                // Company, warehouse and fuel warehouse come from the tracked fields. The other
                // ids are read from the selected combo rows.
                setting.company_id = company_id;

                DataRow selected_pos = ((DataRowView)pos_cmb.SelectedItem).Row;
                setting.pos_id = Convert.ToInt64(selected_pos["Id"]);

                // Leading zeros from the padded display are dropped: "007" is stored as 7.
                setting.register_number = Convert.ToInt64(register_txt.Text);
                setting.warehouse_id = warehouse_id;

                DataRow selected_zone = ((DataRowView)zone_cmb.SelectedItem).Row;
                setting.zone_id = Convert.ToInt64(selected_zone["Id"]);

                DataRow cash_group = ((DataRowView)default_cash_group_cmb.SelectedItem).Row;
                setting.default_cash_group_id = Convert.ToInt64(cash_group["Id"]);

                DataRow cash_client = ((DataRowView)default_cash_client_cmb.SelectedItem).Row;
                setting.default_cash_client_id = Convert.ToInt64(cash_client["Id"]);

                DataRow account_type = ((DataRowView)default_client_account_type_cmb.SelectedItem).Row;
                setting.default_client_account_type_id = Convert.ToInt64(account_type["Id"]);

                setting.default_client_limit = Convert.ToInt64(Convert.ToDouble(default_client_limit_txt.Text));

                // A number such as "120030000001" (POS code 12, register "003", then "0000001")
                // must fit in a long, or Convert throws.
                setting.sales_number_starting = Convert.ToInt64(sales_number_starting_txt.Text);
                setting.footer_message = receipt_footer_message_txt.Text;
                setting.receipt_logo_left_padding = Convert.ToInt64(receipt_logo_left_padding_txt.Text);
                setting.address_on_receipt = address_on_receipt_txt.Text;
                setting.phone_number_on_receipt = phone_number_on_receipt_txt.Text;
                // IsChecked is a nullable bool and is copied across unchanged.
                setting.show_barcode_on_receipt = show_barcode_chk.IsChecked;
                setting.gasoline_warehouse_id = gasoline_warehouse_id;

                return setting;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // On error the message is shown and the exception is rethrown to the caller.
                throw;
            }
        }

        public void FillFormRecord(Setting setting)
        {
            try
            {
                // Each combo is positioned by assigning the id as a string to SelectedValue.
                // Convert.ToInt32 throws OverflowException for ids beyond the Int32 range, which
                // the catch reports.
                company_cmb.SelectedValue = Convert.ToInt32(setting.company_id).ToString();
                // The field is updated right after its combo, so later steps in this method and in
                // saving use the loaded company.
                company_id = setting.company_id;
                pos_cmb.SelectedValue = Convert.ToInt32(setting.pos_id).ToString();
                // Shown padded to three digits, the same way register_txt_LostFocus formats it: 7
                // becomes "007".
                register_txt.Text = Convert.ToInt32(setting.register_number).ToString().PadLeft(3, '0');
                warehouse_cmb.SelectedValue = Convert.ToInt32(setting.warehouse_id).ToString();
                warehouse_id = setting.warehouse_id;
                gasoline_warehouse_cmb.SelectedValue = Convert.ToInt32(setting.gasoline_warehouse_id).ToString();
                gasoline_warehouse_id = setting.gasoline_warehouse_id;
                zone_cmb.SelectedValue = Convert.ToInt32(setting.zone_id).ToString();
                default_cash_group_cmb.SelectedValue = Convert.ToInt32(setting.default_cash_group_id).ToString();
                default_cash_client_cmb.SelectedValue = Convert.ToInt32(setting.default_cash_client_id).ToString();
                default_client_account_type_cmb.SelectedValue = Convert.ToInt32(setting.default_client_account_type_id).ToString();
                // Shown without decimals and with group separators: 10000000 becomes "10,000,000"
                // under an English culture.
                default_client_limit_txt.Text = Convert.ToInt64(setting.default_client_limit).ToString("N0");
                sales_number_starting_txt.Text = setting.sales_number_starting.ToString();
                receipt_footer_message_txt.Text = setting.footer_message;
                receipt_logo_left_padding_txt.Text = Convert.ToInt32(setting.receipt_logo_left_padding).ToString();
                address_on_receipt_txt.Text = setting.address_on_receipt;
                phone_number_on_receipt_txt.Text = setting.phone_number_on_receipt;
                show_barcode_chk.IsChecked = setting.show_barcode_on_receipt;
                // Re-evaluated here because setting_id is now known, which changes whether save
                // and delete can be enabled.
                ApplyPermissions();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ApplyPermissions()
        {
            try
            {
                // This early disable only matters when none of the branches below touch
                // delete_btn. Both branches assign it again, and the else branch rechecks the same
                // config flag.
                if (Config.disable_delete_settings == true)
                {
                    delete_btn.IsEnabled = false;
                }

                // Loads the current user's permission rows for pos_settings. Each of the four
                // flags below comes from a lookup in that set.
                var pls = UserPermissions.LoadRecordsByUserIdandAction("pos_settings", 0);
                bool p_edit = permissions.SearchForPermission(pls, "pos_settings", "edit");
                bool p_delete = permissions.SearchForPermission(pls, "pos_settings", "delete");
                bool p_backup = permissions.SearchForPermission(pls, "pos_settings", "backup_database");
                bool p_restore = permissions.SearchForPermission(pls, "pos_settings", "restore_database");

                // A new record can always be saved, whatever the edit permission. Delete stays off
                // because there is no row to delete yet.
                if (setting_id == 0)
                {
                    save_btn.IsEnabled = true;
                    delete_btn.IsEnabled = false;
                }
                else
                {
                    // With an existing record, saving requires the edit permission.
                    if (p_edit == false)
                    {
                        save_btn.IsEnabled = false;
                    }
                    else
                    {
                        save_btn.IsEnabled = true;
                    }
                    // Delete is enabled only when three things hold together: a record exists, the
                    // user has the delete permission, and the config does not disable deleting.
                    if (p_delete == false || Config.disable_delete_settings == true)
                    {
                        delete_btn.IsEnabled = false;
                    }
                    else
                    {
                        delete_btn.IsEnabled = true;
                    }
                }
                // Backup and restore depend only on their permissions and ignore whether a record
                // exists.
                if (p_backup == false)
                {
                    backup_btn.IsEnabled = false;
                }
                else
                {
                    backup_btn.IsEnabled = true;
                }
                if (p_restore == false)
                {
                    restore_btn.IsEnabled = false;
                }
                else
                {
                    restore_btn.IsEnabled = true;
                }

                // The system preference must equal "yes" exactly. When it does not, this payment
                // button is disabled and also collapsed out of the layout.
                if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("FattmerchantPaymentSolutionActive").preferenceValue == "yes")
                {
                    fattmerchant_btn.IsEnabled = true;
                    fattmerchant_btn.Visibility = Visibility.Visible;
                }
                else
                {
                    fattmerchant_btn.IsEnabled = false;
                    fattmerchant_btn.Visibility = Visibility.Collapsed;
                }

                // The second payment button is only disabled when its preference is not "yes"; it
                // stays visible.
                if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("VerifonePaymentSolutionActive").preferenceValue == "yes")
                {
                    verifone_btn.IsEnabled = true;
                }
                else
                {
                    verifone_btn.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion Forms Control

        #region Validation

        /// <summary>
        /// Fills the validation list.
        /// </summary> 
        private Dictionary<string, string> FillValidationList()
        {
            try
            {
                // Each selected row's Id is turned into a string. A DBNull Id gives "", which is
                // the value the validator receives for that field.
                DataRow selected_company = ((DataRowView)company_cmb.SelectedItem).Row;
                // These string locals hide the long fields of the same names inside this method.
                // The fields are neither read nor changed here.
                string company_id = selected_company["Id"].ToString();

                DataRow selected_pos = ((DataRowView)pos_cmb.SelectedItem).Row;
                string pos_id = selected_pos["Id"].ToString();

                DataRow selected_warehouse = ((DataRowView)warehouse_cmb.SelectedItem).Row;
                string warehouse_id = selected_warehouse["Id"].ToString();

                DataRow selected_zone = ((DataRowView)zone_cmb.SelectedItem).Row;
                string zone_id = selected_zone["Id"].ToString();

                DataRow selected_cash_group = ((DataRowView)default_cash_group_cmb.SelectedItem).Row;
                string cash_group_id = selected_cash_group["Id"].ToString();

                DataRow selected_cash_client = ((DataRowView)default_cash_client_cmb.SelectedItem).Row;
                string cash_client_id = selected_cash_client["Id"].ToString();

                DataRow selected_account_type = ((DataRowView)default_client_account_type_cmb.SelectedItem).Row;
                string client_account_type_id = selected_account_type["Id"].ToString();

                // The dictionary is reused across saves, and Add throws on a duplicate key, so it
                // must be cleared first.
                validation_dictionary.Clear();
                validation_dictionary.Add("company_id", company_id);
                validation_dictionary.Add("pos_id", pos_id);
                validation_dictionary.Add("warehouse_id", warehouse_id);
                validation_dictionary.Add("zone_id", zone_id);
                validation_dictionary.Add("default_cash_group_id", cash_group_id);
                validation_dictionary.Add("default_cash_client_id", cash_client_id);
                validation_dictionary.Add("default_client_account_type_id", client_account_type_id);
                // Text fields are keyed by their control names. These keys are what
                // ApplyValidationStyle matches to choose which text box to highlight.
                validation_dictionary.Add("register_txt", register_txt.Text);
                validation_dictionary.Add("default_client_limit_txt", default_client_limit_txt.Text);
                validation_dictionary.Add("sales_number_starting_txt", sales_number_starting_txt.Text);
                validation_dictionary.Add("receipt_footer_message_txt", receipt_footer_message_txt.Text);
                validation_dictionary.Add("receipt_logo_left_padding_txt", receipt_logo_left_padding_txt.Text);
                validation_dictionary.Add("address_on_receipt_txt", address_on_receipt_txt.Text);
                validation_dictionary.Add("phone_number_on_receipt_txt", phone_number_on_receipt_txt.Text);

                return validation_dictionary;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // save_btn_Click passes the validation_dictionary field to the validator, not this
                // return value. After a failure that field may be cleared or partly filled.
                return new Dictionary<string, string>();
            }
        }

        private void ClearStyles()
        {
            try
            {
                // Removes the highlight from every validated control, so fields corrected since
                // the last save attempt stop showing as invalid.
                UIComboBoxHelper.RemoveComboStyle(company_cmb);
                UIComboBoxHelper.RemoveComboStyle(pos_cmb);
                UIComboBoxHelper.RemoveComboStyle(warehouse_cmb);
                UIComboBoxHelper.RemoveComboStyle(zone_cmb);
                UIComboBoxHelper.RemoveComboStyle(default_cash_group_cmb);
                UIComboBoxHelper.RemoveComboStyle(default_cash_client_cmb);
                UIComboBoxHelper.RemoveComboStyle(default_client_account_type_cmb);
                UITextBoxHelper.RemoveTextBoxStyle(register_txt);
                UITextBoxHelper.RemoveTextBoxStyle(default_client_limit_txt);
                UITextBoxHelper.RemoveTextBoxStyle(sales_number_starting_txt);
                // Footer, address and phone are reset here too, but ApplyValidationStyle never
                // highlights them.
                UITextBoxHelper.RemoveTextBoxStyle(receipt_footer_message_txt);
                UITextBoxHelper.RemoveTextBoxStyle(receipt_logo_left_padding_txt);
                UITextBoxHelper.RemoveTextBoxStyle(address_on_receipt_txt);
                UITextBoxHelper.RemoveTextBoxStyle(phone_number_on_receipt_txt);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ApplyValidationStyle(List<KeyValuePair<string, string>> validation_list)
        {
            try
            {
                // Clearing first means only the controls named in the current list end up
                // highlighted.
                ClearStyles();

                // Keys that match no control are ignored, and a repeated key just reapplies the
                // same style.
                foreach (KeyValuePair<string, string> item in validation_list)
                {
                    if (item.Key.ToString() == "company_id")
                    {
                        UIComboBoxHelper.ChangeComboStyle(company_cmb);
                    }
                    if (item.Key.ToString() == "pos_id")
                    {
                        UIComboBoxHelper.ChangeComboStyle(pos_cmb);
                    }
                    if (item.Key.ToString() == "warehouse_id")
                    {
                        UIComboBoxHelper.ChangeComboStyle(warehouse_cmb);
                    }
                    if (item.Key.ToString() == "zone_id")
                    {
                        UIComboBoxHelper.ChangeComboStyle(zone_cmb);
                    }
                    if (item.Key.ToString() == "default_cash_group_id")
                    {
                        UIComboBoxHelper.ChangeComboStyle(default_cash_group_cmb);
                    }
                    if (item.Key.ToString() == "default_cash_client_id")
                    {
                        UIComboBoxHelper.ChangeComboStyle(default_cash_client_cmb);
                    }
                    if (item.Key.ToString() == "default_client_account_type_id")
                    {
                        UIComboBoxHelper.ChangeComboStyle(default_client_account_type_cmb);
                    }
                    if (item.Key.ToString() == "register_txt")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(register_txt);
                    }
                    if (item.Key.ToString() == "default_client_limit_txt")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(default_client_limit_txt);
                    }
                    if (item.Key.ToString() == "sales_number_starting_txt")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(sales_number_starting_txt);
                    }
                    if (item.Key.ToString() == "receipt_logo_left_padding_txt")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(receipt_logo_left_padding_txt);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion Validation

        #region Events

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window closes first and the owner is then shown maximized. Owner must be a
                // MainMenu, or the cast throws into the catch.
                this.Close();
                ((MainMenu)Owner).Show();
                ((MainMenu)Owner).Focus();
                ((MainMenu)Owner).WindowState = System.Windows.WindowState.Maximized;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking IsEnabled and then disabling the button stops a second click while a
                // save is running. The button is re-enabled when the user answers No, after
                // processing, and in the catch.
                if (save_btn.IsEnabled)
                {
                    save_btn.IsEnabled = false;

                    // The dialog returns the text of the chosen button, so "No" is compared as a
                    // string.
                    string user_response = Message.Show(this, "Are you sure you want to Save?", "Confirm Action",
                   MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (user_response == "No")
                    {
                        save_btn.IsEnabled = true;
                        return;
                    }

                    // Its return value is ignored; the validator reads the validation_dictionary
                    // field filled by this call.
                    FillValidationList();
                    List<KeyValuePair<string, string>> validation = SolleRia.Settings.ValidateForm(validation_dictionary);
                    // Applied before the error count is checked, so invalid controls are
                    // highlighted even when the save stops here.
                    ApplyValidationStyle(validation);

                    if (validation.Count == 0)
                    {
                        if (setting_id > 0)
                        {
                            // The update result reports a "number_of_affected_rows" count. Any
                            // positive value counts as success.
                            if (POSSPRO_Models.Settings.UpdateRecord(setting_id, GetFormRecord())["number_of_affected_rows"] > 0)
                            {
                                Message.Notify("Settings Saved!", "Success", ToastNotificationType.Success);
                            }
                            else
                            {
                                Message.Notify("Edit Operation Failed", "Error", ToastNotificationType.Error);
                            }                         
                            // The session is refreshed after an update whether or not it
                            // succeeded.
                            Session.UpdateSessionData();
                        }
                        else
                        {
                            // On insert, the returned dictionary also carries "inserted_id".
                            Dictionary<string, long> db_op = POSSPRO_Models.Settings.InsertRecord(GetFormRecord());
                            if (db_op["number_of_affected_rows"] > 0)
                            {
                                Message.Notify("Settings Saved!", "Success", ToastNotificationType.Success);
                            }
                            else
                            {
                                Message.Notify("Insert Operation Failed", "Error", ToastNotificationType.Error);
                            }    
                            // setting_id takes the returned id even when the insert reported no
                            // affected rows.
                            setting_id = db_op["inserted_id"];
                            // Refreshing the session here matters: SanitizeAndFetchCompanyData
                            // reads Session.settings for the company, POS and register when it
                            // fetches images.
                            Session.UpdateSessionData();
                            // Runs only after the first insert. Tables are pruned to the chosen
                            // company and its data is downloaded again.
                            SanitizeAndFetchCompanyData();
                        }                       
                        // Reloads the stored record into the form and locks the identity fields.
                        // The owner then refreshes its company, user, shift and permission
                        // displays.
                        MoveToEditModeIfSettingsExist();
                        ((MainMenu)Owner).RefreshCompanyandUserandShiftDisplay();
                        ((MainMenu)Owner).RefreshPermissions();

                    }
                    else if (validation.Count > 0)
                    {
                        // Messages are joined one per line: two errors "A" and "B" become "A\nB\n"
                        // in a single toast.
                        string validation_string = "";
                        foreach (KeyValuePair<string, string> item in validation)
                        {
                            validation_string += item.Value.ToString() + Environment.NewLine;
                        }
                        Message.Notify(validation_string, "Error", ToastNotificationType.Error);
                    }

                    save_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                save_btn.IsEnabled = true;
            }
        }

        public void TruncateSystemTables(bool deleteCompany, bool deleteReferencesClientsWarehousesZones)
        {
            try
            {
                // deleteReferencesClientsWarehousesZones controls account references, clients,
                // warehouses and zones, and deleteCompany controls companies. Every other table in
                // this list is always emptied. The settings table is not in this list.
                if (deleteReferencesClientsWarehousesZones)
                {
                    DBConnect.TruncateTable("acc_references");
                }
                DBConnect.TruncateTable("brands");

                if (deleteReferencesClientsWarehousesZones)
                {
                    DBConnect.TruncateTable("clients");
                }
               
                // The first-run path passes true for both flags. The first-save path passes false
                // for both, because those tables are pruned to the chosen company instead.
                if (deleteCompany)
                {
                    DBConnect.TruncateTable("companies");
                }
                DBConnect.TruncateTable("currencies");
                DBConnect.TruncateTable("groups");
                DBConnect.TruncateTable("invoice_payments");
                DBConnect.TruncateTable("items");
                DBConnect.TruncateTable("pos_credit_card_accounts");
                DBConnect.TruncateTable("pos_other_payment_options");
                DBConnect.TruncateTable("pos_shifts");
                DBConnect.TruncateTable("salesmen");
                DBConnect.TruncateTable("stock_mvtdetails");
                DBConnect.TruncateTable("stock_mvtdetails_hold");
                DBConnect.TruncateTable("stock_mvtheaders");
                DBConnect.TruncateTable("stock_mvtheaders_hold");
                DBConnect.TruncateTable("sub_groups");
                DBConnect.TruncateTable("user_groups");
                DBConnect.TruncateTable("user_permissions");
                if (deleteReferencesClientsWarehousesZones)
                {
                    DBConnect.TruncateTable("warehouses");
                }
                if (deleteReferencesClientsWarehousesZones)
                {
                    DBConnect.TruncateTable("zones");
                }
                DBConnect.TruncateTable("scm_cashout_accounts");
                DBConnect.TruncateTable("disc_sellprice_matrices");
                DBConnect.TruncateTable("fattmerchant_terminals");
                DBConnect.TruncateTable("gasoline_items");
                DBConnect.TruncateTable("gasoline_pump_nozzle_items");
                DBConnect.TruncateTable("gasoline_pump_nozzle_mixed_items");
                DBConnect.TruncateTable("loyalty_card_allocations");         
                DBConnect.TruncateTable("nonscannable_items");
                DBConnect.TruncateTable("pos_pay_settings");
                DBConnect.TruncateTable("scm_cashout_details");
                DBConnect.TruncateTable("scm_cashouts");
                DBConnect.TruncateTable("scm_inventory_audit");
                DBConnect.TruncateTable("scm_prize_items");
                DBConnect.TruncateTable("stock_mvtdetails_nonscannable");
                DBConnect.TruncateTable("stock_mvtdetails_nonscannable_hold");
                // An exception stops at the table that failed. Tables emptied before it stay
                // empty, and the catch only reports the error.
                DBConnect.TruncateTable("stock_parameters");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void SanitizeAndFetchCompanyData()
        {
            Loader loader = null;
            try
            {
                // The loader stays open over the pruning, truncating and downloading. It is closed
                // at the end or in the catch.
                loader = UILoader.OpenLoader(this, "Retrieving Data From Online Server at " + Environment.NewLine + StringManipulation.EscapeUnderscore(Session.ApiBaseUrl));

                // Company and POS rows are read from the combos before anything changes the local
                // tables.
                DataRow selected_company = ((DataRowView)company_cmb.SelectedItem).Row;
                DataRow selected_pos = ((DataRowView)pos_cmb.SelectedItem).Row;
                long register_number = Convert.ToInt64(register_txt.Text);

                // Rows for other companies are deleted from companies, account references,
                // clients, warehouses and zones, but only when the selected company row has a
                // non-null id.
                if (selected_company["id"] != DBNull.Value)
                {
                    Companies.DeleteRecordsNotBelongingToCompany(Convert.ToInt64(selected_company["id"]));
                    DBConnect.DeleteRecordsNotBelongingToCompany("acc_references", Convert.ToInt64(selected_company["id"]));
                    DBConnect.DeleteRecordsNotBelongingToCompany("clients", Convert.ToInt64(selected_company["id"]));
                    DBConnect.DeleteRecordsNotBelongingToCompany("warehouses", Convert.ToInt64(selected_company["id"]));
                    DBConnect.DeleteRecordsNotBelongingToCompany("zones", Convert.ToInt64(selected_company["id"]));
                }

                // Both flags are false, so the tables just pruned are kept and the remaining
                // system tables are emptied before the download.
                TruncateSystemTables(false, false);

                // Basic data, clients, items and users are downloaded for the selected company's
                // id.
                SettingsAPI.GetBasicInformation(Convert.ToInt64(selected_company["id"]));
                SettingsAPI.GetClients(Convert.ToInt64(selected_company["id"]));
                SettingsAPI.GetItems(Convert.ToInt64(selected_company["id"]));
                // Image fetching uses Session.settings, which save_btn_Click refreshed just before
                // calling this method.
                SyncAPI.GetItemsImages(Session.settings.company_id, Session.settings.pos_id, Session.settings.register_number, true);
                SyncAPI.GetCompanyLogo(true);
                // The banner image is replaced after the company logo has been fetched.
                UIFormsHelper.ReplaceBannerImageAfterSync();
                UsersAPI.GetUsersData(Convert.ToInt64(selected_company["id"]), true);

                // The session is refreshed again so it reflects the newly downloaded data.
                Session.UpdateSessionData();
                UILoader.CloseLoader(this, loader);
                UIComboBoxHelper.EnableComboBox(company_cmb);
            }
            catch (Exception ex)
            {
                if (loader != null)
                {
                    UILoader.CloseLoader(this, loader);
                }
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        private void company_cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Nothing happens when no company is selected.
                if (((DataRowView)company_cmb.SelectedItem) != null)
                {
                    DataRow selected_company = ((DataRowView)company_cmb.SelectedItem).Row;
                    // company_id must be set before the refills, because each dependent SQL
                    // builder reads it.
                    company_id = Convert.ToInt64(selected_company["Id"]);
                    FillPOSCombo();
                    FillWarehouseCombo();
                    FillGasolineWarehouseCombo();
                    // The zone list is rebuilt after the warehouse list, using whatever value
                    // warehouse_id holds at that moment.
                    FillZoneCombo();
                    FillCashGroupCombo();
                    FillCashClientCombo();
                    FillClientAccountTypeCombo();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void register_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Non-numeric input is replaced by "1".
                if(Validation.StringIsNumeric(register_txt.Text) == false)
                {
                    register_txt.Text = "1";
                }

                // Input longer than three digits is rejected with a notice and also reset to "1".
                if (register_txt.Text.Length > 3)
                {
                    Message.Notify("Length Should Not Exceed 3 Digits", "Error", ToastNotificationType.Error);
                    register_txt.Text = "1";
                }
                // Padded to three digits: "12" becomes "012" and "1" becomes "001".
                register_txt.Text = register_txt.Text.PadLeft(3, '0');

                if(((DataRowView)pos_cmb.SelectedItem) != null && register_txt.Text != null)
                {
                    DataRow selected_pos = ((DataRowView)pos_cmb.SelectedItem).Row;
                    if(selected_pos["code"] != DBNull.Value)
                    {
                        // The POS code is converted through Int64, so its leading zeros are
                        // dropped. For code 5 and register "012" the starting number is
                        // "50120000001".
                        sales_number_starting_txt.Text = Convert.ToInt64(selected_pos["code"]) + register_txt.Text + "0000001";
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void default_cash_group_cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Nothing happens when no cash group is selected.
                if (((DataRowView)default_cash_group_cmb.SelectedItem) != null)
                {
                    DataRow selected_cash_group = ((DataRowView)default_cash_group_cmb.SelectedItem).Row;
                    // Set before FillCashClientCombo, which filters its list by this field.
                    cash_group_id = Convert.ToInt64(selected_cash_group["Id"]);
                    FillCashClientCombo();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void default_client_limit_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Non-numeric input falls back to "10000000".
                if(Validation.StringIsNumeric(default_client_limit_txt.Text) == false)
                {
                    default_client_limit_txt.Text = "10000000";
                }
                // Reformatted with two decimals and group separators, so "10000000" becomes
                // "10,000,000.00" under an English culture. GetFormRecord parses this text back.
                default_client_limit_txt.Text = Convert.ToDouble(default_client_limit_txt.Text).ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void sales_number_starting_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only non-numeric input is replaced; a numeric value is kept exactly as typed.
                if(Validation.StringIsNumeric(sales_number_starting_txt.Text) == false)
                {
                    if (((DataRowView)pos_cmb.SelectedItem) != null && register_txt.Text != null)
                    {
                        DataRow selected_pos = ((DataRowView)pos_cmb.SelectedItem).Row;
                        if (selected_pos["code"] != DBNull.Value)
                        {
                            // The same POS code + register + "0000001" layout that the register
                            // and POS handlers use.
                            sales_number_starting_txt.Text = Convert.ToInt64(selected_pos["code"]) + register_txt.Text + "0000001";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void receipt_logo_left_padding_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Non-numeric input becomes "0".
                if(Validation.StringIsNumeric(receipt_logo_left_padding_txt.Text) == false)
                {
                    receipt_logo_left_padding_txt.Text = "0";
                }
                // Values below 0 or above 50 are reset to "0" with a notice.
                if(Convert.ToDouble(receipt_logo_left_padding_txt.Text) < 0 || Convert.ToDouble(receipt_logo_left_padding_txt.Text) > 50)
                {
                    Message.Notify("Receipt Logo Left Padding Value should be Between 0pt and 50pt", "Error", ToastNotificationType.Error);
                    receipt_logo_left_padding_txt.Text = "0";
                }
                // Convert.ToInt64 rounds half to even, so "12.5" is stored as "12" and "13.5" as
                // "14".
                receipt_logo_left_padding_txt.Text = Convert.ToInt64(Convert.ToDouble(receipt_logo_left_padding_txt.Text)).ToString();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void pos_cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Runs on every POS change.
                if (((DataRowView)pos_cmb.SelectedItem) != null && register_txt.Text != null)
                {
                    DataRow selected_pos = ((DataRowView)pos_cmb.SelectedItem).Row;
                    if (selected_pos["code"] != null && Validation.StringIsNumeric(selected_pos["code"].ToString()) == true && selected_pos["code"] != DBNull.Value)
                    {
                        // Regenerates the starting sales number from the POS code and the current
                        // register text, replacing any value typed before.
                        sales_number_starting_txt.Text = Convert.ToInt64(selected_pos["code"]) + register_txt.Text + "0000001";
                    }
                    // The POS's default warehouse is applied only while warehouse_id is still 0,
                    // so a warehouse already chosen or loaded is never replaced. The warehouse
                    // handler then updates warehouse_id and the zones.
                    if (warehouse_id == 0 && selected_pos["defaultWarehouse_id"] != null && Validation.StringIsNumeric(selected_pos["defaultWarehouse_id"].ToString()) == true && selected_pos["defaultWarehouse_id"] != DBNull.Value)
                    {
                        warehouse_cmb.SelectedValue = Convert.ToInt64(selected_pos["defaultWarehouse_id"]).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string user_response = Message.Show(this, "Are you sure you want to Delete?", "Confirm Action",
                   MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                if (user_response == "No")
                {
                    return;
                }
                // Empties the whole settings table rather than deleting one row. The window then
                // closes and the owner logs the user out.
                POSSPRO_Models.Settings.TruncateTable();
                this.Close();
                ((MainMenu)Owner).Logout();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void load_cash_clients_btn_Click(object sender, RoutedEventArgs e)
        {
            Loader loader = null;
            try
            {
                // The IsEnabled check and disable block repeat clicks during the download. The
                // button is re-enabled at the end or in the catch.
                if (load_cash_clients_btn.IsEnabled)
                {
                    load_cash_clients_btn.IsEnabled = false;

                    loader = UILoader.OpenLoader(this,
                       "Retrieving Data From Online Server at " + Environment.NewLine + StringManipulation.EscapeUnderscore(Session.ApiBaseUrl));

                    DataRow cash_group = ((DataRowView)default_cash_group_cmb.SelectedItem).Row;
                    // A cash group row without an id produces a notice instead of a download.
                    if (cash_group["id"] != DBNull.Value)
                    {
                        // Downloads the cash clients of the selected group, then rebuilds the
                        // cash-client list from the local table.
                        SettingsAPI.GetSettingsCashClients(Convert.ToInt64(cash_group["id"]));
                        FillCashClientCombo();
                    }
                    else
                    {
                        Message.Notify("Select a Default Cash Group", "Error", ToastNotificationType.Error);
                    }

                    UILoader.CloseLoader(this, loader);
                    UIComboBoxHelper.EnableComboBox(company_cmb);

                    load_cash_clients_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                if (loader != null)
                {
                    UILoader.CloseLoader(this, loader);
                }
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                load_cash_clients_btn.IsEnabled = true;
            }
        }

        private void preferences_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The form is opened by its full type name string, so renaming that class means
                // updating this string.
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Settings.SystemPreferences.SystemPreferences",
                     this, true, false);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void fattmerchant_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the payment terminal form by its type name. ApplyPermissions enables and
                // shows its button only when the matching preference is "yes".
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Settings.Fattmerchant.Fattmerchant",
                      this, false, false);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                // Runs every time the window is activated, so changes to permissions, system
                // preferences or stock parameters made in another window appear on return.
                ApplyPermissions();
                HideGasolineComboIfGasolineSalesNotAllowed();
                // Keeps this window maximized each time it is activated.
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void warehouse_cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Nothing happens when no warehouse is selected.
                if (((DataRowView)warehouse_cmb.SelectedItem) != null)
                {
                    DataRow selected_warehouse = ((DataRowView)warehouse_cmb.SelectedItem).Row;
                    // Set before FillZoneCombo, which filters zones by this field.
                    warehouse_id = Convert.ToInt64(selected_warehouse["Id"]);
                    FillZoneCombo();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void gasoline_warehouse_cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Only records the id; no other list depends on the fuel warehouse.
                if (((DataRowView)gasoline_warehouse_cmb.SelectedItem) != null)
                {
                    DataRow selected_warehouse = ((DataRowView)gasoline_warehouse_cmb.SelectedItem).Row;
                    gasoline_warehouse_id = Convert.ToInt64(selected_warehouse["Id"]);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void backup_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string user_response = Message.Show(this, "Are you sure you want to backup the database files to your desktop?", "Confirm Action",
                  MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                if (user_response == "No")
                {
                    return;
                }
                // The loader opens first. The owner's SyncNowIfSettingsDefined runs next, this
                // window takes focus back, and the backup is then written to the desktop folder.
                var loader = UILoader.OpenLoader(this, "Creating Backup File");
                ((MainMenu)Owner).SyncNowIfSettingsDefined();
                this.Focus();
                FilesAndFolders.CreateBackup(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), true, false, true);                  
                UILoader.CloseLoader(this, loader);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // The local loader variable only exists inside the try, so the catch finds any
                // open Loader window by type name and closes it.
                UILoader.CloseLoader(this, (Loaders.Loader)UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader"));
            }
        }

        private void restore_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string message = "Are you sure you want to restore the database files from a previous backup file?";
                message += Environment.NewLine + Environment.NewLine + "Please be cautious!";
                message += Environment.NewLine + "Restoring an outdated database creates data discrepancies between the Online ERP and the Local POS and will cause them to become out of sync!";
                message += Environment.NewLine + Environment.NewLine + "Do not restore a database unless you have successfully synchronized the data with the Online ERP before generating the backup file, and unless you are aware that there is no data residing on the Online ERP which is not included in the backup file to be restored!";
                string user_response = Message.Show(this, message, "Confirm Action",
                  MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                if (user_response == "No")
                {
                    return;
                }
                // The loader opens, the shared connection is closed before RestoreBackup runs, and
                // the owner then logs out. The loader and this window close last.
                var loader = UILoader.OpenLoader(this, "Restoring Backup File");
                DBConnect.CloseDBConnection();
                FilesAndFolders.RestoreBackup();
                ((MainMenu)Owner).Logout();
                UILoader.CloseLoader(this, loader);
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // As with backup, any open Loader window is found by type name and closed.
                UILoader.CloseLoader(this, (Loaders.Loader)UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader"));
            }
        }

        private void export_pinned_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {      
                string user_response = Message.Show(this, "Are you sure you want to export pinned items from this POS to your desktop?", "Confirm Action",
                MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                if (user_response == "No")
                {
                    return;
                }
                // The loader opens, this window takes focus, and PinnedItems.ExportToXML writes
                // the export.
                var loader = UILoader.OpenLoader(this, "Exporting Pinned Items");
                this.Focus();
                PinnedItems.ExportToXML();
                UILoader.CloseLoader(this, loader);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                UILoader.CloseLoader(this, (Loaders.Loader)UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader"));
            }
        }

        private void import_pinned_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string message = "Are you sure you want to import pinned items from file?";
                message += Environment.NewLine + Environment.NewLine + "Please be cautious!";
                message += Environment.NewLine + "Importing Pinned Items from file will delete all pinned items already existing!";
                string user_response = Message.Show(this, message, "Confirm Action",
                  MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                if (user_response == "No")
                {
                    return;
                }
                // The loader opens before the file dialog.
                var loader = UILoader.OpenLoader(this, "Importing pinned");
                string fileName = FilesAndFolders.SelectFile(".pi", "Pinned Items (*.pi)|*.pi", "Select Pinned Items File");
                // A cancelled dialog (a null or empty path) closes the loader and returns with
                // nothing changed.
                if (String.IsNullOrEmpty(fileName))
                {
                    UILoader.CloseLoader(this, loader);
                    return;
                }
                // The connection is closed before the import. The owner then logs out, the loader
                // closes and this window closes.
                DBConnect.CloseDBConnection();
                PinnedItems.ImportFromXML(fileName);
                ((MainMenu)Owner).Logout();
                UILoader.CloseLoader(this, loader);
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                UILoader.CloseLoader(this, (Loaders.Loader)UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader"));
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // The session is refreshed when the window closes, after any save or delete.
                Session.UpdateSessionData();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void verifone_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The session is refreshed before the payment terminal form opens, so that form
                // sees the current settings.
                Session.UpdateSessionData();
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Settings.Verifone.Verifone",
                      this, false, false);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Edit mode is resolved first. It fills the form or downloads data, then sets the
                // button states.
                MoveToEditModeIfSettingsExist();
                // Runs after the combos are filled, so the fuel warehouse controls are shown or
                // collapsed for their final state.
                HideGasolineComboIfGasolineSalesNotAllowed();
                // A loader stored in the session flash under "SettingsLoader" is closed against
                // the owner window.
                Loader loader = (Loader)Session.GetFlashObject("SettingsLoader");
                UILoader.CloseLoader(Owner, loader);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion Events
    }
}
