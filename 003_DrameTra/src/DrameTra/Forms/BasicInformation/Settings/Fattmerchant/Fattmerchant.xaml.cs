/*
 * Edits four stored preferences for a Fattmerchant integration: API key, API base URL, terminal
 * and default customer. On construction the terminal combo is filled from a database query, the
 * four values are read in one call, and each combo is given its stored id. Load terminals copies
 * the typed key and URL into LorroNia.Session, calls
 * ZALTEVIK.RequestController.FattmerchantGetTerminals, then refills the terminal combo from the
 * database. Save asks for confirmation, requires the key and URL, and writes each preference back
 * separately. When the window closes, the session key, URL and terminal id are reloaded from the
 * stored preferences, so values that were typed but not saved do not stay in the session.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Reflection;
using System.Data;

namespace DrameTra.Forms.BasicInformation.Settings.Fattmerchant
{
    /// <summary>
    /// Interaction logic for Fattmerchant.xaml
    /// </summary>
    public partial class Fattmerchant : Window
    {
        public Fattmerchant()
        {
            try
            {
                InitializeComponent();

                // LoadFormData runs after InitializeComponent because it fills the text boxes and
                // combos declared in the XAML.
                LoadFormData();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //close the window
                this.Close();

                if(this.Owner != null)
                {
                    //show the parent window
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();

                }
            
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void LoadFormData()
        {
            try
            {
                // The terminal combo is filled first so that its rows already exist when
                // SelectedValue is set from the stored terminal id below; with an empty combo no
                // stored id could match.
                FillTerminalCombo();

                var description_list = new List<string>() { "FattmerchantApi", "FattmerchantTerminal" , "FattmerchantDefaultCustomer", "FattmerchantApiBaseUrl" };
                // A single call loads all four preferences, and each one is then read out of the
                // result by its description.
                var dic = POSSPRO_Models.SystemPreferences.LoadRecordsByDescription(description_list);

                api_key_txt.Text = dic["FattmerchantApi"].preferenceValue;
                api_base_url_txt.Text = dic["FattmerchantApiBaseUrl"].preferenceValue;
                // SelectedValue is matched against the id column named as SelectedValuePath in the
                // XAML; a stored value with no matching row leaves the combo with no selection.
                terminal_cmb.SelectedValue = dic["FattmerchantTerminal"].preferenceValue;
                default_customer_cmb.SelectedValue = dic["FattmerchantDefaultCustomer"].preferenceValue;

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The IsEnabled check, together with disabling the button at once, keeps a second
                // click from starting another save while this one is running. Every exit
                // re-enables the button, including a "No" answer, a failed validation and the
                // catch block.
                if(this.save_btn.IsEnabled)
                {
                    //disable the button
                    this.save_btn.IsEnabled = false;

                    //prompt the user
                    var answer = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Save?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No");
                    if(answer == "No")
                    {
                        this.save_btn.IsEnabled = true;
                        return;
                    }

                    //start checking for process
                    #region
                    if (string.IsNullOrEmpty(api_key_txt.Text))
                    {
                        POSSPRO_Notifications.Message.Notify("API KEY Cannot be Null", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        this.save_btn.IsEnabled = true;
                        return;
                    }

                    // Both text fields must be non-empty before anything is written. A failed
                    // check re-enables the button and leaves all four stored values untouched.
                    if (string.IsNullOrEmpty(api_base_url_txt.Text))
                    {
                        POSSPRO_Notifications.Message.Notify("API Base URL Cannot be Null", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        this.save_btn.IsEnabled = true;
                        return;
                    }

                    #endregion

                    //save the preferences
                    #region
                    POSSPRO_Models.SystemPreference p = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("FattmerchantApi");
                    p.preferenceValue = api_key_txt.Text;
                    var res = POSSPRO_Models.SystemPreferences.UpdateRecordByDescription(p);   
                    
                    // The update counts as failed when it reports zero affected rows.
                    if(res["number_of_affected_rows"] <= 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Fattmerchant API KEY Save Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    }

                    // A failed key update only raises a toast and the save carries on with the
                    // URL. Each preference therefore succeeds or fails on its own, and updates
                    // that have already been written stay written.
                    POSSPRO_Models.SystemPreference pb = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("FattmerchantApiBaseUrl");
                    pb.preferenceValue = api_base_url_txt.Text;
                    var res_ = POSSPRO_Models.SystemPreferences.UpdateRecordByDescription(pb);

                    if (res_["number_of_affected_rows"] <= 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Fattmerchant API Base URL Save Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    }


                    POSSPRO_Models.SystemPreference p1 = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("FattmerchantTerminal");

                    // The combo is bound to a DataView, so a selected item is a DataRowView and
                    // its "Id" column is stored as a string. With no selection, an empty string is
                    // written and the update result is not checked.
                    if(this.terminal_cmb.SelectedItem != null)
                    {
                        var row = ((DataRowView)this.terminal_cmb.SelectedItem).Row;

                        p1.preferenceValue = row["Id"].ToString();

                        var r = POSSPRO_Models.SystemPreferences.UpdateRecordByDescription(p1);
                        if (r["number_of_affected_rows"] <= 0)
                        {
                            POSSPRO_Notifications.Message.Notify("Fattmerchant Terminal Save Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        }
                    }
                    else
                    {
                        p1.preferenceValue = string.Empty;
                        var r = POSSPRO_Models.SystemPreferences.UpdateRecordByDescription(p1);
                    }

                    POSSPRO_Models.SystemPreference p2 = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("FattmerchantDefaultCustomer");
                    // The default customer follows the same pattern as the terminal: the selected
                    // row's Id is stored, or an empty string when nothing is selected.
                    if (this.default_customer_cmb.SelectedItem != null)
                    {
                        var row = ((DataRowView)this.default_customer_cmb.SelectedItem).Row;

                        p2.preferenceValue = row["Id"].ToString();

                        var r = POSSPRO_Models.SystemPreferences.UpdateRecordByDescription(p2);
                        if (r["number_of_affected_rows"] <= 0)
                        {
                            POSSPRO_Notifications.Message.Notify("Fattmerchant Default Customer Save Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        }
                    }
                    else
                    {
                        p2.preferenceValue = string.Empty;
                        var r = POSSPRO_Models.SystemPreferences.UpdateRecordByDescription(p2);

                        POSSPRO_Notifications.Message.Notify("Fattmerchant Integration Settings Saved", "Success", POSSPRO_Notifications.ToastNotificationType.Success);
                    }

                    #endregion

                    //close the window
                    this.Close();

                    // The owner is re-enabled, made focusable, shown and focused after the window
                    // closes.
                    if(this.Owner != null)
                    {
                        //show the parent window
                        this.Owner.IsEnabled = true;
                        this.Owner.Focusable = true;
                        this.Owner.Show();
                        this.Owner.Focus();

                    }

                    this.save_btn.IsEnabled = true;
                }
                
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                this.save_btn.IsEnabled = true;
            }

        }

        private void load_terminals_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This uses the same disable-on-entry guard as save_btn_Click. The internet check
                // runs before the loader window opens, so an offline click needs no loader to
                // close.
                if(this.load_terminals_btn.IsEnabled)
                {
                    this.load_terminals_btn.IsEnabled = false;
                    if (!LorroNia.Internet.IsInternetAvailable())
                    {
                        POSSPRO_Notifications.Message.Notify("Internet Connection Not Available", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        this.load_terminals_btn.IsEnabled = true;
                        return;
                    }

                    DrameTra.Forms.Loaders.Loader myLoader = EVBEVEL.UILoader.OpenLoader(this, "Retrieving Terminals From Fattmerchant Server at " + Environment.NewLine + LorroNia.StringManipulation.EscapeUnderscore(LorroNia.Session.FattmerchantApiBaseUrl));

                    // FattmerchantGetTerminals takes no arguments, so the typed key and URL reach
                    // it through LorroNia.Session. Window_Closed later puts the stored values back
                    // into these session fields.
                    LorroNia.Session.FattmerchantAPIKey = this.api_key_txt.Text;
                    LorroNia.Session.FattmerchantApiBaseUrl = this.api_base_url_txt.Text;

                    ZALTEVIK.RequestController.FattmerchantGetTerminals();
                    // The refill rebuilds the combo from the database and sets SelectedIndex to 0,
                    // so any terminal chosen before the click is no longer selected.
                    FillTerminalCombo();

                    EVBEVEL.UILoader.CloseLoader(this, myLoader);
                    this.load_terminals_btn.IsEnabled = true;
                }
                    
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                this.load_terminals_btn.IsEnabled = true;
                // The loader variable from the try block is out of scope here, so the open loader
                // is found by its type name among the open windows and closed.
                DrameTra.Forms.Loaders.Loader myLoader = (DrameTra.Forms.Loaders.Loader)EVBEVEL.UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader");
                myLoader.Close();
            }
        }

        private void FillTerminalCombo()
        {
            try
            {
                string query = POSSPRO_Models.FattmerchantTerminals.GetComboSQL();
                // GenerateComboDataset builds the combo rows from the model's query. Binding to
                // DefaultView makes each item a DataRowView, which is what save_btn_Click casts
                // SelectedItem to.
                using (DataSet ds = LorroNia.DBConnect.GenerateComboDataset(query, "nickname", "--- Select Terminal ---", true, "id"))
                {
                    terminal_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    terminal_cmb.DisplayMemberPath = ds.Tables[0].Columns["nickname"].ToString();
                    terminal_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                // The finally block closes the database connection whether or not the query
                // succeeded.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Reloading from the stored preferences overwrites any key and URL that Load
                // terminals copied into the session but that were never saved. The terminal id is
                // refreshed from storage as well.
                LorroNia.Session.FattmerchantAPIKey = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("FattmerchantApi").preferenceValue;
                LorroNia.Session.FattmerchantApiBaseUrl = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("FattmerchantApiBaseUrl").preferenceValue;
                LorroNia.Session.FattmerchantTerminalId = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("FattmerchantTerminal").preferenceValue;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                // As in FillTerminalCombo, the database connection is closed after the reads, even
                // if one of them threw.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }
    }
}
