/*
 * Runs a window that records one cash-out ("Paid Out") transaction at a time. The constructor
 * fills the date, time, next transaction number and account list, then enables Save according to
 * the user's "cash_out" add permission. Saving confirms with the user, validates the form, and
 * inserts a header row and then one detail row that points at the new header id. It then prints a
 * receipt, syncs with the server unless the SyncPaused preference is "yes", and resets the form
 * through NewTransaction. The static trans_number and cash_out_header_id fields carry state
 * between these steps and are shared by every instance of the window.
 */
using System;
using System.Windows;
using LorroNia;
using EVBEVEL;
using System.Data;
using POSSPRO_Models;
using SolleRia;
using UITouchBox;
using ZALTEVIK;
using POSSPRO_Notifications;
using System.Threading.Tasks;
using Microsoft.Reporting.WinForms;
using System.Reflection;
using System.Collections.Generic;

namespace DrameTra.Forms.Transactions.CashOut
{
    /// <summary>
    /// Interaction logic for CashOut.xaml
    /// </summary>
    public partial class CashOut : Window
    {
        /// <summary>
        /// FillValidationList fills this field and save_btn_Click passes it to
        /// SolleRia.CashOut.ValidateForm. The field lives as long as the window, so it keeps its
        /// entries between save attempts.
        /// </summary>
        public Dictionary<string, string> validation_dictionary = new Dictionary<string, string>();
        /// <summary>
        /// These fields are static, so every open CashOut window shares them. FillDefaultValues
        /// sets them and NewTransaction resets them before filling them again.
        /// </summary>
        public static string trans_date = "";
        public static string trans_time = "";
        public static long trans_number = 0;
        public static long cash_out_header_id = 0;

        public CashOut()
        {
            try
            {
                // InitializeComponent must run first because each later call reads or writes named
                // controls. FillDefaultValues also sets trans_number, which GetFormHeaderRecord
                // reads later.
                InitializeComponent();
                FillDefaultValues();
                ApplyPermissions();
                SetCurrencyLabels();
            }
            catch (Exception ex)
            {
                // A failure here is logged and shown, but the window is still created, possibly
                // with some fields unfilled.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - "+MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error,"OK","","","",true);
            }
        }

        // START  **************** BASIC FUNCTIONS ************************

        private void FillCashOutAccountCombo()
        {
            try
            {
                // The query is scoped to the session company, the POS warehouse and the "Cash Out"
                // type.
                string sql = POSSPRO_Models.CashOutAccounts.GetComboSQL(Session.company.id, Session.settings.pos_id, "Cash Out");
                // GenerateComboDataset receives the placeholder text, the display column
                // "description" and the key column "id". Those column names must match what
                // GetFormDetailRecord and FillValidationList read from the selected row.
                using (DataSet ds = DBConnect.GenerateComboDataset(sql, "description", "--- Select Account ---", true, "id"))
                {
                    cash_out_account_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    cash_out_account_cmb.DisplayMemberPath = ds.Tables[0].Columns["description"].ToString();
                    // Index 0 selects the first row of the view each time the combo is refilled,
                    // including after every save.
                    cash_out_account_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
            finally
            {
                // The connection is closed in finally, so it is closed whether the fill succeeds
                // or fails.
                DBConnect.CloseDBConnection();
            }
        }
        // END  **************** BASIC FUNCTIONS ************************


        // START  **************** FORM FUNCTIONS ************************
        public CashOutHeader GetFormHeaderRecord()
        {
            try
            {
                // The header is built entirely from Session and the static trans_number. mvtDate
                // and addedOn come from DateTime.Now at save time, not from the trans_date and
                // trans_time shown when the form opened.
                POSSPRO_Models.CashOutHeader data = new POSSPRO_Models.CashOutHeader();
                data.company_id = Session.company.id;
                data.warehouse_id = Session.settings.pos_id;
                data.registerNumber = Session.settings.register_number;
                data.toSync = "1";
                data.mvtNumber = trans_number;
                data.mvtDate = ToDBDateTime.FormatDateAsString(DateTime.Now);
                data.user_id = Session.user_profile.user_id;
                data.addedOn = ToDBDateTime.FormatDateTimeAsString(DateTime.Now,false);
                data.cashoutType = "Cash Out";
                data.shift_id = Session.current_shift.id;

                return data;
            }
            catch (Exception ex)
            {
                    Log.LogError(ex);
                    Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                    // On failure the error is passed on, so the caller does not insert a record.
                    throw;

            }
        }

        /// <summary>
        /// Reads the selected combo row and the amount box into one detail row linked to header_id.
        /// It runs only after the header insert has returned that id.
        /// </summary>
        public CashOutDetail GetFormDetailRecord(long header_id)
        {
            try
            {
                POSSPRO_Models.CashOutDetail record = new POSSPRO_Models.CashOutDetail();
                record.cashout_id = header_id;

                // SelectedItem is a DataRowView because ItemsSource is a DataView. The row
                // supplies the id, account_id and description columns.
                System.Data.DataRow selected_account = ((DataRowView)cash_out_account_cmb.SelectedItem).Row;
                record.cashout_account_id = Convert.ToInt64(selected_account["id"]);
                record.account_id = Convert.ToInt64(selected_account["account_id"]);
                record.currency_id = Session.primary_currency.id;
                record.description = selected_account["description"].ToString();
                record.userComments = notes_txt.Text;
                record.amountLC = Convert.ToDouble(amount_txt.Text);
                record.amountSC = Convert.ToDouble(amount_txt.Text);
                record.amountFC = Convert.ToDouble(amount_txt.Text);

                return record;
            }
            catch (Exception ex)
            {
                    Log.LogError(ex);
                    Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                    // On failure this returns a blank CashOutDetail after showing the error, and
                    // the caller goes on to insert whatever it receives.
                    return new CashOutDetail();

            }
        }
        // END  **************** FORM FUNCTIONS ************************


        // START  **************** UI FUNCTIONS ************************


        private void ApplyPermissions()
        {
            try
            {
                // Save is enabled only when the user's "cash_out" permissions contain "add". Any
                // exception leaves the button in whatever state it had before.
                List<UserPermission> permissions = UserPermissions.LoadRecordsByUserIdandAction("cash_out", 0);
                bool add = SolleRia.permissions.SearchForPermission(permissions, "cash_out", "add");

                if (!add)
                {
                    save_btn.IsEnabled = false;
                }
                else
                {
                    save_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        private void SetCurrencyLabels()
        {
            try
            {
                // For example, a primary currency whose nativeDescription is "USD" gives the label
                // "Amount (USD)".
                amount_lbl.Content = "Amount (" + Session.primary_currency.nativeDescription + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }
        // END  **************** UI FUNCTIONS ************************

        // START  ************** VALIDATION AND ERROR HANDLING ********
        private Dictionary<string, string> FillValidationList()
        {

            try
            {
                // The column is requested as "Id" while elsewhere it is "id". DataTable column
                // lookup by name falls back to a case-insensitive match, so both resolve to the
                // same column.
                System.Data.DataRow selected_account = ((DataRowView)cash_out_account_cmb.SelectedItem).Row;
                string cash_out_account_id = selected_account["Id"].ToString();
                // Clear must come before Add, because Dictionary.Add throws on a duplicate key and
                // the field keeps the keys from the previous attempt.
                validation_dictionary.Clear();
                // These keys ("cash_out_account_id", "amount", "notes") are the same keys
                // ApplyValidationStyle matches to highlight controls.
                validation_dictionary.Add("cash_out_account_id",cash_out_account_id);
                validation_dictionary.Add("amount",amount_txt.Text);
                validation_dictionary.Add("notes",notes_txt.Text);

                return validation_dictionary;
            }
            catch (Exception ex)
            {
                    Log.LogError(ex);
                    Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                    // save_btn_Click ignores this return value and validates the field, which here
                    // holds whatever was added before the failure.
                    return new Dictionary<string, string>();
            }
        }
        // END  ************** VALIDATION AND ERROR HANDLING ********


        //START UI LOGIC
        private void FillDefaultValues()
        {

            try
            {
                // trans_date and trans_time hold the display values from when the form opened. The
                // saved header takes its own timestamp instead.
                trans_date = UIDateTime.FormatDateAsString(DateTime.Now);
                date_txt.Text = UIDateTime.FormatDateAsString(DateTime.Now);

                trans_time = UIDateTime.FormatTimeAsString(DateTime.Now);
                time_txt.Text = trans_time;

                // The next number is the highest stored "Cash Out" number for this company,
                // warehouse and register, plus 1.
                trans_number = POSSPRO_Models.CashOutHeaders.GetMaxNumber(Session.company.id, Session.settings.pos_id, Session.settings.register_number,"Cash Out") + 1;
                // A result of 1 means no earlier number exists, so a seed is built instead. It
                // joins the warehouse code padded to 3 digits, the register padded to 3 digits and
                // "8000001". For example, code 5 and register 2 give "0050028000001", which is
                // 50028000001. Later saves continue as max + 1, so the next one is 50028000002.
                if (trans_number == 1)
                {
                  // PadLeft only pads and never truncates, so a code or register longer than 3
                  // digits makes the seed longer.
                  trans_number = Convert.ToInt64(POSSPRO_Models.Warehouses.LoadRecordByID(Session.settings.pos_id).code.ToString().PadLeft(3,'0') + Session.settings.register_number.ToString().PadLeft(3,'0') + "8000001");
                }
                number_txt.Text = trans_number.ToString();
               
                pos_txt.Text = POSSPRO_Models.Warehouses.GetFieldbyID("name",Session.settings.pos_id);
                register_txt.Text = Session.settings.register_number.ToString();

                // Clearing both boxes here means NewTransaction leaves an empty form after a save.
                notes_txt.Text = "";
                amount_txt.Text = "";

                // The combo is refilled last, which also puts the selection back on index 0.
                FillCashOutAccountCombo();

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Called after each successful save. It zeroes the shared statics and then recomputes
        /// them, so the new number already counts the row just inserted. SetCurrencyLabels is not
        /// called again.
        /// </summary>
        public void NewTransaction()
        {
            try
            {
                 trans_date = "";
                 trans_time = "";
                 trans_number = 0;
                 cash_out_header_id = 0;

                FillDefaultValues();
                ApplyPermissions();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }

        }


    
        private void ClearStyles()
        {
            try
            {
                UIComboBoxHelper.RemoveComboStyle(cash_out_account_cmb);
                UITextBoxHelper.RemoveTextBoxStyle(amount_txt);
                UITextBoxHelper.RemoveTextBoxStyle(notes_txt);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// ClearStyles runs first so a field corrected since the last attempt loses its highlight.
        /// Only keys present in the error list are styled again.
        /// </summary>
        private void ApplyValidationStyle(List<KeyValuePair<string, string>> validation_list)
        {
            try
            {
                ClearStyles();

                foreach (KeyValuePair<string, string> element in validation_list)
                {
                    if (element.Key.ToString() == "cash_out_account_id") { UIComboBoxHelper.ChangeComboStyle(cash_out_account_cmb); }
                    if (element.Key.ToString() == "amount") { UITextBoxHelper.ChangeTextBoxStyle(amount_txt); }
                    if (element.Key.ToString() == "notes") { UITextBoxHelper.ChangeTextBoxStyle(notes_txt); }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }


        /// <summary>
        /// Builds an RDLC receipt from the stored header and prints it. The header is reloaded from
        /// the database by id, so the receipt shows the saved values rather than the form contents.
        /// </summary>
        private void PrintReceipt(long header_id)
        {
            try
            {
            
                   DataTable receipt_data_table = DBConnect.GenerateDataTable(CashOutPrint.GetReceiptSQL(header_id));
                    // The name "DS" must match the dataset name declared in the embedded report
                    // definition, or the report has no data.
                    ReportDataSource datasource = new ReportDataSource("DS", receipt_data_table);
                    LocalReport local_report = new LocalReport();
                    local_report.ReportEmbeddedResource = "DrameTra.Reports.Transactions.CashOut.CashOut.rdlc";
                    local_report.DataSources.Add(datasource);
                    // External images must be enabled for the report to load the logo passed below
                    // as a file URI.
                    local_report.EnableExternalImages = true;

                    CashOutHeader co = POSSPRO_Models.CashOutHeaders.LoadRecordByID(header_id);

                    UIReportHelper.SendParameterToReport("image_path", new
                          System.Uri(FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri, local_report);

                    // The padding is sent with a "pt" suffix, so a setting of 10 becomes "10pt".
                    UIReportHelper.SendParameterToReport("image_left_padding", Session.settings.receipt_logo_left_padding.ToString() + "pt", local_report);
                    //Send Company Header
                    UIReportHelper.SendParameterToReport("company_name", Session.company.name, local_report);
                    UIReportHelper.SendParameterToReport("company_tax_id", Session.company.vatRegistrationNum, local_report);
                    //Send Transaction Header
                    UIReportHelper.SendParameterToReport("pos_name", POSSPRO_Models.Warehouses.GetFieldbyID("name", Session.settings.pos_id), local_report);
                    UIReportHelper.SendParameterToReport("transaction_number", co.mvtNumber.ToString(), local_report);
                    // addedOn is the string stored at save time, reformatted as "yyyy-MM-dd
                    // HH:mm:ss".
                    UIReportHelper.SendParameterToReport("transaction_date_time", UIDateTime.FormatStringDateTimeAsDateTimeString(co.addedOn, "yyyy-MM-dd HH:mm:ss"), local_report);

                    UserProfile user_profile = POSSPRO_Models.UserProfiles.LoadRecordByUserId(co.user_id);
                    UIReportHelper.SendParameterToReport("user_name", user_profile.firstName + " " + user_profile.lastName, local_report);

                    UIReportHelper.SendParameterToReport("company_address", Session.settings.address_on_receipt, local_report);
                    UIReportHelper.SendParameterToReport("company_phone", Session.settings.phone_number_on_receipt, local_report);

                    // The register is padded the same way as in the number seed, so register 2
                    // prints as "002".
                    UIReportHelper.SendParameterToReport("register", Session.settings.register_number.ToString().PadLeft(3,'0'), local_report);
                    UIReportHelper.SendParameterToReport("currency", Session.primary_currency.nativeDescription, local_report);

                    PrintReport pr = new PrintReport();
                    pr.PrintToPrinter(local_report, "");


            }
            catch (Exception ex)
            {
                    Log.LogError(ex);
                    Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        //END UI LOGIC

        //START BUTTONS AND COMBOS ACTIONS
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After closing, the owner window (if any) is enabled, made focusable, shown and
                // focused again.
                this.Close();
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true; this.Owner.Focusable = true; this.Owner.Show(); this.Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The IsEnabled check together with disabling at once stops repeated clicks from starting
        /// a second save while this one is running. Each path that exits re-enables the button.
        /// </summary>
        private async void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (save_btn.IsEnabled)
                {
                    save_btn.IsEnabled = false;

                    // Message.Show returns the caption of the button the user pressed, so "No"
                    // stops the save before anything is validated or written.
                    string message_result = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Save?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (message_result == "No") { save_btn.IsEnabled = true; return; }

                    // The return value is not used. This call's effect is to refill
                    // validation_dictionary, which the next line validates.
                    FillValidationList();

                    // An empty list means the form passed. Each error's key picks the control to
                    // highlight and its value becomes a message line.
                    List<KeyValuePair<string, string>> validation_errors = SolleRia.CashOut.ValidateForm(validation_dictionary);
                    ApplyValidationStyle(validation_errors);

                    if (validation_errors.Count == 0)
                    {
                        // The loader form opens only when sync is not paused. DoEvents lets it
                        // render before the synchronous database work below.
                        if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("SyncPaused").preferenceValue != "yes")
                        {
                            UILoader.loader_description = "Saving Paid Out Transaction...";
                            var loader = EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.SyncAfterTransactionsLoader.SyncAfterTransactionsLoader", this, false, false);
                            EVBEVEL.UILoader.DoEvents();
                        }

                        // The header must be inserted first. Its returned inserted_id becomes the
                        // detail's cashout_id, and number_of_affected_rows of 0 counts as a failed
                        // insert.
                        Dictionary<string, long> insert_header = POSSPRO_Models.CashOutHeaders.InsertRecord(GetFormHeaderRecord());

                        if (insert_header["number_of_affected_rows"] > 0)
                        {
                            cash_out_header_id = insert_header["inserted_id"];
                            POSSPRO_Models.CashOutDetail cd = GetFormDetailRecord(cash_out_header_id);
                            POSSPRO_Models.CashOutDetails.InsertRecord(cd);
                            // "N2" formats 1234.5 as "1,234.50" (separators depend on culture).
                            // The currency description follows the amount with no space.
                            Message.Notify("Paid Out of " + cd.amountLC.ToString("N2") + Session.primary_currency.nativeDescription + " Saved!", "Saved", ToastNotificationType.Success);

                            // The short await yields to the UI thread so the toast can appear
                            // before printing blocks.
                            await Task.Delay(250);
                            PrintReceipt(cash_out_header_id);

                            // SyncPaused is read again here, so a change made during printing is
                            // respected.
                            if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("SyncPaused").preferenceValue != "yes")
                            {

                                    // The four sync calls run in a fixed order: send local data,
                                    // then clients, items and item images. DoEvents after each
                                    // call keeps the loader responsive.
                                    if (LorroNia.Internet.IsConnectionToServerAvailable())
                                    {
                                        RequestController.SyncAfterTransactions("SendDataToServer",0, true);
                                        EVBEVEL.UILoader.DoEvents();
                                        RequestController.SyncAfterTransactions("GetClients", 0, true);
                                        EVBEVEL.UILoader.DoEvents();
                                        RequestController.SyncAfterTransactions("GetItems", 0, true);
                                        EVBEVEL.UILoader.DoEvents();
                                        RequestController.SyncAfterTransactions("itemImagesSyncInfo", 0, true);
                                        EVBEVEL.UILoader.DoEvents();
                                        await Task.Delay(250);
                                    }
                                    else
                                    {
                                        // Without a connection, no sync runs, and each of the five
                                        // sync status flash variables is set to "No Connection to
                                        // Server".
                                        LorroNia.Session.SetFlashVariable("basicInformationSyncInfo", "No Connection to Server");
                                        LorroNia.Session.SetFlashVariable("clientsSyncInfo", "No Connection to Server");
                                        LorroNia.Session.SetFlashVariable("itemsSyncInfo", "No Connection to Server");
                                        LorroNia.Session.SetFlashVariable("itemImagesSyncInfo", "No Connection to Server");
                                        LorroNia.Session.SetFlashVariable("sendDataToServerInfo", "No Connection to Server");
                                }
                            }
                            
                            // The reset runs whether or not a sync happened. Its ApplyPermissions
                            // result is then overridden when the button is re-enabled further
                            // down.
                            NewTransaction();
                            
                        }
                        else
                        {
                            Message.Notify("Insert Operation Failed", "Error", ToastNotificationType.Error);
                            save_btn.IsEnabled = true;
                            return;
                        }
                    }
                    else if (validation_errors.Count > 0)
                    {
                        string validation_errors_string = "";

                        foreach (KeyValuePair<string, string> element in validation_errors)
                        {
                            // Each error message is followed by a newline, so the toast shows one
                            // message per line.
                            validation_errors_string = validation_errors_string + element.Value.ToString() + Environment.NewLine;
                        }
                        Message.Notify(validation_errors_string, "Validation Error", ToastNotificationType.Error);
                    }
                    save_btn.IsEnabled = true;

                }    
            }
            catch (Exception ex)
            {
                // Exceptions rethrown by GetFormHeaderRecord end up here. The button is re-enabled
                // so the user can try again.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                save_btn.IsEnabled = true;

            }
        }

        private void amount_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                UITextBoxHelper.FormatTextFieldAsNumber(amount_txt);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        //END BUTTONS AND COMBOS ACTIONS





    }
}
