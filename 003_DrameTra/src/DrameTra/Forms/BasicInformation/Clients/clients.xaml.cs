/*
 * Drives a WPF window for adding and editing one cash client, its active loyalty card, that
 * client's discount rows and an optional list of its past sales. Saving first validates the text
 * boxes and the card number. It then sends the form's client record and card number to the online
 * API through SyncClientWithAPI, copies the returned ids back into cash_client_id and client_id,
 * and stores any returned card locally. The owner window is cast to ClientsList and refreshed with
 * the shared static search string. cash_client_id is the key most methods read: 0 means a new
 * client, and it decides which permission governs the save button, which record GetFormRecord
 * starts from, and which discounts and sales are listed. Most methods catch every exception, log
 * it, show it in a message box and carry on.
 */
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
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DrameTra.Forms.BasicInformation.Clients
{
    /// <summary>
    /// Interaction logic for Clients.xaml
    /// </summary>
    /// 
    public partial class Clients : Window
    {
        /// <summary>
        /// Id of the client record this form edits; 0 means a new client. Callers set it before
        /// FillFormRecord, and SaveClientInDB replaces it with the server's id after the first
        /// successful save, which then switches ApplyPermissions from the add right to the edit
        /// right.
        /// </summary>
        public long cash_client_id = 0;
        /// <summary>
        /// Copied from the saved client's own client_id field by SaveClientInDB. It is handed to
        /// the discount form and is part of the discount grid's state, alongside cash_client_id.
        /// </summary>
        public long client_id = 0;
        /// <summary>
        /// Static, so it is shared by every instance of this form. Window_Loaded copies it from
        /// ClientsList, and it is passed back to the owner's FillDataGrid so that the list is
        /// refreshed with the same filter after a save or delete.
        /// </summary>
        public static string list_search_string = "";

        /// <summary>
        /// Reused on every save: FillValidationList clears and refills it, and the save handler
        /// passes this field, not the method's return value, to ValidateForm.
        /// </summary>
        public Dictionary<String, String> validation_dictionary = new Dictionary<String, String>();
        /// <summary>
        /// Holds the single loyalty_card_number entry that ValidateLoyaltyCard checks; it is
        /// cleared and refilled on each save in the same way.
        /// </summary>
        public Dictionary<String, String> loyalty_card_validation_dictionary = new Dictionary<String, String>();

        private SalesHeader salesHeaderSelected = new SalesHeader();

        /// <summary>
        /// Sets up the form for a new client. Callers editing an existing client call
        /// FillFormRecord afterwards, and that call overwrites these defaults.
        /// </summary>
        public Clients()
        {
            try
            {
                InitializeComponent();
                // Must run after InitializeComponent, because it writes into code_txt and a
                // checkbox that only exist once the XAML is loaded.
                FillDefaultValues();
                name_txt.Focus();
                name_txt.SelectAll();
                // The code box is read-only for the user, so the code comes either from
                // GetNewCashCltCode or from the loaded client record.
                code_txt.IsEnabled = false;             
                // The card text is still empty here, so this call hides the discount grid and the
                // add-discount button until a card number is present.
                ShowHideDiscounts(loyalty_card_number_txt.Text, client_id, cash_client_id);
            }
            catch (Exception e)
            {
                // Same handling as in every catch below: the exception is logged and shown with
                // the current method's name, and the form stays open. A failure partway through
                // leaves the steps before it applied and the steps after it skipped.
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Copies the list window's current filter into the static field, so later refreshes of
        /// ClientsList reuse it.
        /// </summary>
        private void GetListSearchString()
        {
            try
            {
                // Read from a static member of ClientsList, so it reflects whatever that list last
                // searched, whichever window opened this form.
                list_search_string = ClientsList.clients_list_search_string;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Loads one client into the form, then settles the loyalty card, the sales history, the
        /// permissions and the focus, in that order. The card lookup uses client.id, while
        /// ShowAndFillReprintDataGrid and ApplyPermissions read the cash_client_id field. The
        /// caller therefore has to set cash_client_id to the same client before calling, or the
        /// sales history and the save permission will refer to a different record.
        /// </summary>
        public void FillFormRecord(Client client)
        {
            try
            {
                code_txt.Text = client.code.ToString();
                name_txt.Text = client.name;
                address_txt.Text = client.add1;
                mobile_txt.Text = client.phone1;
                phone_txt.Text = client.phone2;
                email_txt.Text = client.email;
                tax_id_txt.Text = client.financialRegistrationNumber;
                notes_txt.Text = client.comm;

                // priority "0" maps to Blocked = Yes; any other value, including null or "1", maps
                // to Blocked = No. GetFormRecord writes the reverse mapping back.
                if (client.priority == "0")
                {
                    blocked_yes_chkbx.IsChecked = true;
                    blocked_no_chkbx.IsChecked = false;
                }
                else
                {
                    blocked_yes_chkbx.IsChecked = false;
                    blocked_no_chkbx.IsChecked = true;
                }

                // A result with id 0 is treated as "no active card", so the card box is cleared
                // and unlocked for entering a new number.
                LoyaltyCardAllocation loyaltyCardAllocationRecord = LoyaltyCardAllocations.LoadActiveLoyaltyCardAllocationByClient(client.id);
                if (loyaltyCardAllocationRecord.id != 0)
                {
                    loyalty_card_number_txt.Text = loyaltyCardAllocationRecord.cardNbr.ToString();
                    // The number is shown but locked. DisableLoyaltyCard then calls
                    // ShowHideDiscounts with non-empty text, so the discount grid is filled and
                    // shown.
                    DisableLoyaltyCard();
                }
                else
                {
                    // Clears the card text, so ShowHideDiscounts hides the discount grid for a
                    // client without a card.
                    EnableLoyaltyCard();
                }

                ShowAndFillReprintDataGrid();
                // Runs after the card step, so the deactivate button's final enabled state comes
                // from the deactivate_loyalty_card permission alone. It replaces whatever
                // EnableLoyaltyCard or DisableLoyaltyCard set.
                ApplyPermissions();
                name_txt.Focus();
                name_txt.SelectAll();
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Visibility depends only on whether the card text is empty. FillDataGrid builds its query
        /// from the class fields client_id and cash_client_id, so those fields must already be set
        /// before this is called with a card number.
        /// </summary>
        public void ShowHideDiscounts(String loyaltyCardNumber, long client_id, long cash_client_id)
        {
            try
            {                
                if (String.IsNullOrEmpty(loyaltyCardNumber))
                {
                    DataGrid.Visibility = Visibility.Hidden;
                    add_discount_btn.Visibility = Visibility.Hidden;
                    // Detaching the source ensures that rows from an earlier card or client are
                    // not kept behind the hidden grid.
                    DataGrid.ItemsSource = null;
                    return;
                }

                FillDataGrid();
                DataGrid.Visibility = Visibility.Visible;
                add_discount_btn.Visibility = Visibility.Visible;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }            
        }

        public void FillDataGrid()
        {
            try
            {
                // Binds the grid to rows from the discount matrix query for this client and cash
                // client, then closes the shared connection that GenerateDataGridSource used.
                DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(DiscSellpriceMatrices.GetDataGridSQL(client_id, cash_client_id), true, false, "");
                DBConnect.CloseDBConnection();
                // Headers and order are set only after binding, because SetDataGridHeaders
                // addresses the columns generated from this source by position.
                SetDataGridHeaders(DataGrid);
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Relabels the columns by position, so it depends on the discount query returning its
        /// columns in this order, with at least nineteen of them. With fewer columns the indexer
        /// throws, the error is shown, and the columns before the failure keep their changes.
        /// Discount %, Retail Price, SKU, UPC and Description are the visible columns not made
        /// read-only.
        /// </summary>
        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                dg.Columns[1].Header = "id";
                dg.Columns[1].IsReadOnly = true;
                dg.Columns[1].Visibility = Visibility.Collapsed;

                dg.Columns[2].Header = "company_id";
                dg.Columns[2].IsReadOnly = true;
                dg.Columns[2].Visibility = Visibility.Collapsed;

                dg.Columns[3].Header = "From Date";
                dg.Columns[3].IsReadOnly = true;

                dg.Columns[4].Header = "To Date";
                dg.Columns[4].IsReadOnly = true;

                dg.Columns[5].Header = "item_id";
                dg.Columns[5].IsReadOnly = true;
                dg.Columns[5].Visibility = Visibility.Collapsed;

                dg.Columns[6].Header = "Discount %";

                dg.Columns[7].Header = "Priority";
                dg.Columns[7].IsReadOnly = true;

                dg.Columns[8].Header = "client_id";
                dg.Columns[8].IsReadOnly = true;
                dg.Columns[8].Visibility = Visibility.Collapsed;

                dg.Columns[9].Header = "cash_client_id";
                dg.Columns[9].IsReadOnly = true;
                dg.Columns[9].Visibility = Visibility.Collapsed;

                // The header carries the primary currency's native description, so the label
                // changes with the session's currency.
                dg.Columns[10].Header = "Retail Price " + Session.primary_currency.nativeDescription;

                dg.Columns[11].Header = "SKU";

                dg.Columns[12].Header = "UPC";

                dg.Columns[13].Header = "Description";

                dg.Columns[14].Header = "Client Name";
                dg.Columns[14].IsReadOnly = true;
                dg.Columns[14].Visibility = Visibility.Collapsed;

                dg.Columns[15].Header = "Cash Client Name";
                dg.Columns[15].IsReadOnly = true;
                dg.Columns[15].Visibility = Visibility.Collapsed;

                dg.Columns[16].Header = "Brand";
                dg.Columns[16].IsReadOnly = true;

                dg.Columns[17].Header = "Group";
                dg.Columns[17].IsReadOnly = true;

                dg.Columns[18].Header = "Subgroup";
                dg.Columns[18].IsReadOnly = true;

                // Reorder columns

                dg.Columns[7].DisplayIndex = 1;
                // Each DisplayIndex assignment shifts the columns around it, so these lines only
                // give the intended result in this order. The visible order ends as Priority, From
                // Date, To Date, Group, Subgroup, Brand, Description, UPC, SKU, Retail Price,
                // Discount %.
                dg.Columns[3].DisplayIndex = 2;
                dg.Columns[4].DisplayIndex = 3;
                dg.Columns[17].DisplayIndex = 4;
                dg.Columns[18].DisplayIndex = 5;
                dg.Columns[16].DisplayIndex = 6;
                dg.Columns[13].DisplayIndex = 7;
                dg.Columns[12].DisplayIndex = 8;
                dg.Columns[11].DisplayIndex = 9;
                dg.Columns[10].DisplayIndex = 10;
                dg.Columns[6].DisplayIndex = 11;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the client to send to the API. It starts from the stored record for
        /// cash_client_id, so fields the form does not show keep their stored values, then
        /// overwrites them with the text boxes. For a new client it also fills account defaults
        /// from Session settings and Config.
        /// </summary>
        public Client GetFormRecord()
        {
            try
            {
                Client client = POSSPRO_Models.Clients.LoadRecordByID(cash_client_id);
                // If the code text is not numeric, Convert.ToInt64 throws and the catch returns a
                // blank Client instead of the form's data.
                client.code = Convert.ToInt64(code_txt.Text);
                client.name = name_txt.Text;
                client.add1 = address_txt.Text;
                client.phone1 = mobile_txt.Text;
                client.phone2 = phone_txt.Text;
                client.email = email_txt.Text;
                client.financialRegistrationNumber = tax_id_txt.Text;
                client.comm = notes_txt.Text;
                client.company_id = Session.company.id;
                // Only a new client gets these defaults; an existing client keeps its stored
                // currency, account type, salesman, limits and cash group link.
                if (cash_client_id == 0) //new client
                {
                    // The currency is copied from the record whose id is the default cash group
                    // id, read through GetFieldbyID.
                    client.currency_id = Convert.ToInt64(POSSPRO_Models.Clients.GetFieldbyID("currency_id", Session.settings.default_cash_group_id));
                    client.reference_id = Session.settings.default_client_account_type_id;
                    client.salesman_id = Session.user_salesman.id;
                    client.type = Config.default_client_type;
                    client.cashGrp = Config.default_client_cash_group;
                    client.maturDay = Config.default_client_maturity_days;
                    client.limit = Session.settings.default_client_limit;
                    // This link is what SaveClientInDB later copies into the form's client_id
                    // field once the server returns the saved client.
                    client.client_id = Session.settings.default_cash_group_id;
                }

                // A ticked Blocked = Yes box gives priority "0"; otherwise, including an
                // indeterminate null state, the priority is "1".
                if (blocked_yes_chkbx.IsChecked.GetValueOrDefault())
                {
                    client.priority = "0";
                }
                else
                {
                    client.priority = "1";
                }

                return client;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // On failure an empty Client is returned rather than null, so callers receive an
                // object with default field values.
                return new Client();
            }
        }

        /// <summary>
        /// Builds an allocation for the form's card number from the client's active allocation. It
        /// keeps an existing allocation date or stamps the current time formatted by ToDBDateTime,
        /// marks the allocation active, and sets both client_id and referrer_client_id to
        /// cash_client_id.
        /// </summary>
        public LoyaltyCardAllocation GetFormLoyaltyCardRecord()
        {
            try
            {
                LoyaltyCardAllocation loyaltyCardAllocation = LoyaltyCardAllocations.LoadActiveLoyaltyCardAllocationByClient(cash_client_id);
                if (String.IsNullOrEmpty(loyaltyCardAllocation.allocationDate))
                {
                    loyaltyCardAllocation.allocationDate = ToDBDateTime.FormatDateAsString(DateTime.Now);
                }
                loyaltyCardAllocation.cardNbr = loyalty_card_number_txt.Text;
                loyaltyCardAllocation.client_id = cash_client_id;
                loyaltyCardAllocation.company_id = Session.company.id;
                loyaltyCardAllocation.isActive = 1;
                loyaltyCardAllocation.referrer_client_id = cash_client_id;
                return loyaltyCardAllocation;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new LoyaltyCardAllocation();
            }
        }

        /// <summary>
        /// Defaults for a new client: the next cash client code for the session's company, and
        /// Blocked = No, which GetFormRecord turns into priority "1".
        /// </summary>
        private void FillDefaultValues()
        {
            try
            {
                code_txt.Text = POSSPRO_Models.Clients.GetNewCashCltCode(Session.company.id).ToString();
                blocked_no_chkbx.IsChecked = true;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reads the user's rights for the "clients" screen and sets the deactivate-card and save
        /// buttons from them. The save button follows the add right while cash_client_id is 0 and
        /// the edit right otherwise. It runs again after each sync because a first save changes
        /// cash_client_id.
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                List<UserPermission> permissions_list = UserPermissions.LoadRecordsByUserIdandAction("clients", 0);
                bool add_permission = SolleRia.permissions.SearchForPermission(permissions_list, "clients", "add");
                bool edit_permission = SolleRia.permissions.SearchForPermission(permissions_list, "clients", "edit");
                bool delete_permission = SolleRia.permissions.SearchForPermission(permissions_list, "clients", "delete");
                bool deactivateLoyaltyCardPermission = permissions.SearchForPermission(permissions_list, "clients", "deactivate_loyalty_card");
                if (deactivateLoyaltyCardPermission)
                {
                    deactivate_loyalty_card_btn.IsEnabled = true;
                }
                else
                {
                    deactivate_loyalty_card_btn.IsEnabled = false;
                }
                // For example, a user with the add right but not the edit right can save a new
                // client once. When cash_client_id becomes non-zero after that save, the button is
                // disabled.
                if (cash_client_id == 0)
                {
                    if (add_permission == false)
                    {
                        clients_save.IsEnabled = false;
                    }
                    else
                    {
                        clients_save.IsEnabled = true;
                    }
                }
                else
                {
                    if (edit_permission == false)
                    {
                        clients_save.IsEnabled = false;
                    }
                    else
                    {
                        clients_save.IsEnabled = true;
                    }
                }
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Clear comes before the Adds because Dictionary.Add throws on a key that is already
        /// present, and this field is reused on every save. The keys here must match the ones
        /// ApplyValidationStyle looks for.
        /// </summary>
        private Dictionary<String, String> FillValidationList()
        {
            try
            {
                validation_dictionary.Clear();
                validation_dictionary.Add("code", code_txt.Text);
                validation_dictionary.Add("name", name_txt.Text);
                validation_dictionary.Add("address", address_txt.Text);
                validation_dictionary.Add("mobile", mobile_txt.Text);
                validation_dictionary.Add("phone", phone_txt.Text);
                validation_dictionary.Add("email", email_txt.Text);
                validation_dictionary.Add("tax_id", tax_id_txt.Text);
                validation_dictionary.Add("notes", notes_txt.Text);
                return validation_dictionary;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // A failure returns a new empty dictionary, but the save handler validates the
                // field itself, which may then be partly filled.
                return new Dictionary<String, String>();
            }
        }

        /// <summary>
        /// Same pattern as FillValidationList, holding a single entry for the card number.
        /// </summary>
        private Dictionary<String, String> FillLoyaltyCardValidationList()
        {
            try
            {
                loyalty_card_validation_dictionary.Clear();
                loyalty_card_validation_dictionary.Add("loyalty_card_number", loyalty_card_number_txt.Text);
                return loyalty_card_validation_dictionary;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<String, String>();
            }
        }

        /// <summary>
        /// Removes the error style from all eight client text boxes. The card box is handled
        /// separately by ApplyLoyaltyCardValidationStyle.
        /// </summary>
        private void ClearStyles()
        {
            try
            {
                UITextBoxHelper.RemoveTextBoxStyle(code_txt);
                UITextBoxHelper.RemoveTextBoxStyle(name_txt);
                UITextBoxHelper.RemoveTextBoxStyle(address_txt);
                UITextBoxHelper.RemoveTextBoxStyle(mobile_txt);
                UITextBoxHelper.RemoveTextBoxStyle(phone_txt);
                UITextBoxHelper.RemoveTextBoxStyle(email_txt);
                UITextBoxHelper.RemoveTextBoxStyle(tax_id_txt);
                UITextBoxHelper.RemoveTextBoxStyle(notes_txt);
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Resets all styles first, so only the boxes named in the current failure list end up
        /// highlighted. Keys not listed below are ignored, and a repeated key only restyles the
        /// same box.
        /// </summary>
        private void ApplyValidationStyle(List<KeyValuePair<String, String>> validation_list)
        {
            try
            {
                ClearStyles();
                foreach (KeyValuePair<String, String> entry in validation_list)
                {
                    if (entry.Key.ToString() == "code")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(code_txt);
                    }
                    if (entry.Key.ToString() == "name")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(name_txt);
                    }
                    if (entry.Key.ToString() == "address")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(address_txt);
                    }
                    if (entry.Key.ToString() == "mobile")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(mobile_txt);
                    }
                    if (entry.Key.ToString() == "phone")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(phone_txt);
                    }
                    if (entry.Key.ToString() == "email")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(email_txt);
                    }
                    if (entry.Key.ToString() == "tax_id")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(tax_id_txt);
                    }
                    if (entry.Key.ToString() == "notes")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(notes_txt);
                    }
                }
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The card box is reset and then highlighted only if the list contains a
        /// loyalty_card_number entry.
        /// </summary>
        private void ApplyLoyaltyCardValidationStyle(List<KeyValuePair<String, String>> validation_list)
        {
            try
            {
                UITextBoxHelper.RemoveTextBoxStyle(loyalty_card_number_txt);
                foreach (KeyValuePair<String, String> entry in validation_list)
                {
                    if (entry.Key.ToString() == "loyalty_card_number")
                    {
                        UITextBoxHelper.ChangeTextBoxStyle(loyalty_card_number_txt);
                    }
                }
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region Events

        /// <summary>
        /// Close raises Window_Closing, which already re-enables and shows the owner; the block
        /// below repeats those steps here.
        /// </summary>
        private void clients_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The save button is disabled for the whole handler, so a second click cannot start
        /// another save until this one finishes. Every exit path, including the "No" answer and the
        /// catch, turns it back on.
        /// </summary>
        private void clients_save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (clients_save.IsEnabled)
                {
                    clients_save.IsEnabled = false;
                    // The dialog returns the chosen button's caption as a string, so the check
                    // below compares against the literal "No".
                    string message_result = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Save?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (message_result == "No")
                    {
                        clients_save.IsEnabled = true;
                        return;
                    }

                    //SAVE
                    FillValidationList();
                    // ValidateForm returns pairs of field key and message. An empty list means the
                    // client fields passed.
                    List<KeyValuePair<String, String>> list = SolleRia.Clients.ValidateForm(validation_dictionary);
                    ApplyValidationStyle(list);

                    FillLoyaltyCardValidationList();
                    // The validator also receives the id of the client's current active card
                    // allocation, which is 0 when none exists, matching the check in
                    // FillFormRecord.
                    List<KeyValuePair<String, String>> loyaltyCardList = SolleRia.Clients.ValidateLoyaltyCard(loyalty_card_validation_dictionary, LoyaltyCardAllocations.LoadActiveLoyaltyCardAllocationByClient(cash_client_id).id);
                    ApplyLoyaltyCardValidationStyle(loyaltyCardList);

                    // The API call runs only when both lists are empty. When both have errors,
                    // only the field errors are shown, because the else-if chain stops at the
                    // first non-empty list.
                    if (list.Count == 0 && loyaltyCardList.Count == 0)
                    {
                        SyncClientWithAPI("1");
                    }
                    else if (list.Count > 0)
                    {
                        // Messages are joined one per line; two failed fields produce a two-line
                        // toast.
                        String messages = "";
                        foreach (KeyValuePair<String, String> entry in list)
                        {
                            messages += entry.Value.ToString() + Environment.NewLine;
                        }
                        POSSPRO_Notifications.Message.Notify(messages, "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    }
                    else if (loyaltyCardList.Count > 0)
                    {
                        String messages = "";
                        foreach (KeyValuePair<String, String> entry in loyaltyCardList)
                        {
                            messages += entry.Value.ToString() + Environment.NewLine;
                        }
                        POSSPRO_Notifications.Message.Notify(messages, "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    }
                    clients_save.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                clients_save.IsEnabled = true;
            }
        }

        /// <summary>
        /// The flag is "1" from a save and "0" from a deactivation, and it is sent along with the
        /// form's client and the card box text. The API result is a dictionary read through the
        /// keys clientSaved, client, cardSaved and card. Whatever the outcome, the method then
        /// re-pulls clients, refreshes the owner's list, reapplies permissions and redraws the
        /// discounts.
        /// </summary>
        private void SyncClientWithAPI(String loyaltyCardNumberIsActive)
        {
            Loader loader = null;
            try
            {
                loader = UILoader.OpenLoader(this, "Synchronizing Data with the Online Server at " + Environment.NewLine + StringManipulation.EscapeUnderscore(Session.ApiBaseUrl));
                // GetFormRecord runs here, so a blank Client from its catch would be the one sent.
                Dictionary<String, dynamic> result = RequestController.SaveCashClient(GetFormRecord(), loyalty_card_number_txt.Text, loyaltyCardNumberIsActive);
                // The values are dynamic, so a missing key or a non-boolean value only fails at
                // run time and lands in the catch below.
                if (result["clientSaved"])
                {
                    // Copies the server-assigned ids into the form before anything else reads
                    // cash_client_id.
                    SaveClientInDB(result["client"]);
                    POSSPRO_Notifications.Message.Notify("Client Saved!", "Success", POSSPRO_Notifications.ToastNotificationType.Success);
                    // When a card was saved the form stays open with the card locked. Otherwise
                    // the form closes and returns to the owner.
                    if (result["cardSaved"])
                    {
                        SaveClientLoyaltyCardInDB(result["card"]);
                    }
                    else
                    {
                        this.Close();
                        if (this.Owner != null)
                        {
                            this.Owner.IsEnabled = true;
                            this.Owner.Focusable = true;
                            Owner.Show();
                            Owner.Focus();
                        }
                    }
                }
                // Runs whether or not clientSaved was true, and also after the form has been
                // closed in the branch above.
                SyncAPI.GetClients(Session.company.id, Session.settings.pos_id, Session.settings.register_number, true);
                ((ClientsList)this.Owner).FillDataGrid(list_search_string);
                // Run again because cash_client_id may have gone from 0 to a real id, which
                // switches the save button from the add right to the edit right.
                ApplyPermissions();
                ShowHideDiscounts(loyalty_card_number_txt.Text, client_id, cash_client_id);
                UILoader.CloseLoader(this, loader);
            }
            catch (Exception e)
            {
                // loader is still null if OpenLoader itself threw, so the close call is skipped in
                // that case.
                if (loader != null)
                {
                    UILoader.CloseLoader(this, loader);
                }
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes no database record itself; it only adopts the server's ids. For example, a new
        /// form with cash_client_id 0 that gets back client id 57 sets cash_client_id to 57 and
        /// client_id to the returned client_id, or 0 if that is null. When the id is unchanged,
        /// neither field changes.
        /// </summary>
        private void SaveClientInDB(Client client)
        {
            try
            {
                if (cash_client_id != client.id)
                {
                    cash_client_id = client.id;
                    client_id = client.client_id.GetValueOrDefault();
                }
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Deleting before inserting replaces any local row matching the server allocation's id,
        /// client and card number with the server's copy. The card box is then locked and the
        /// discount grid refreshed.
        /// </summary>
        private void SaveClientLoyaltyCardInDB(LoyaltyCardAllocation loyaltyCardAllocation)
        {
            try
            {
                LoyaltyCardAllocations.DeleteRecord(loyaltyCardAllocation.id, loyaltyCardAllocation.client_id, loyaltyCardAllocation.cardNbr);
                LoyaltyCardAllocations.InsertRecord(loyaltyCardAllocation, false);
                DisableLoyaltyCard();
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The delete right is checked at click time through a toast, since ApplyPermissions does
        /// not change the delete button. The owner list is refreshed and the form closed whether
        /// the delete removed rows or not.
        /// </summary>
        private void clients_delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<UserPermission> permissions_list = UserPermissions.LoadRecordsByUserIdandAction("clients", 0);
                if (!SolleRia.permissions.SearchForPermission(permissions_list, "clients", "delete"))
                {
                    POSSPRO_Notifications.Message.Notify("You do not have permission to delete clients", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }
                string message_result = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Delete?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                if (message_result == "No")
                {
                    return;
                }

                // DeleteRecord returns a dictionary whose number_of_affected_rows count decides
                // success. A count of 0 reports failure but still falls through to the refresh and
                // close.
                if (POSSPRO_Models.Clients.DeleteRecord(cash_client_id)["number_of_affected_rows"] > 0)
                {
                    POSSPRO_Notifications.Message.Notify("Client Deleted!", "Success", POSSPRO_Notifications.ToastNotificationType.Success);
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify("Delete Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                }

                ((DrameTra.Forms.BasicInformation.Clients.ClientsList)this.Owner).FillDataGrid(list_search_string);
                this.Close();
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The discounts grid takes whatever height remains after a fixed 510 units. For example, a
        /// 900-unit-high window gives the grid 390.
        /// </summary>
        private void ResizeDiscountsGrid()
        {
            try
            {
                // A window shorter than 510 units would give a negative height, which WPF rejects
                // with an exception that the catch below shows.
                discounts_grid.Height = this.Height - 510;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs after the constructor and after any FillFormRecord call made before Show, so
        /// ApplyPermissions here sees the cash_client_id the caller set.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GetListSearchString();
                ApplyPermissions();
                ResizeDiscountsGrid();
                name_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Every close path passes through here, including the Close calls in the save, back and
        /// delete handlers, so the owner is always re-enabled, shown and focused.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The order matters: SyncClientWithAPI sends the card number still shown in the box, with
        /// the flag "0", and only afterwards does EnableLoyaltyCard clear and unlock it. The last
        /// line turns the button back on after EnableLoyaltyCard has switched it off.
        /// </summary>
        private void deactivate_loyalty_card_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (deactivate_loyalty_card_btn.IsEnabled)
                {
                    deactivate_loyalty_card_btn.IsEnabled = false;
                    string message_result = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to Deactivate the Loyalty Card?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (message_result == "No")
                    {
                        deactivate_loyalty_card_btn.IsEnabled = true;
                        return;
                    }
                    SyncClientWithAPI("0");
                    EnableLoyaltyCard();
                    deactivate_loyalty_card_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                deactivate_loyalty_card_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clears and unlocks the card box for a new number and disables deactivation. Passing the
        /// now empty text to ShowHideDiscounts hides the discounts.
        /// </summary>
        private void EnableLoyaltyCard()
        {
            try
            {
                loyalty_card_number_txt.Text = "";
                loyalty_card_number_txt.IsEnabled = true;
                deactivate_loyalty_card_btn.IsEnabled = false;
                ShowHideDiscounts(loyalty_card_number_txt.Text, client_id, cash_client_id);
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Leaves the card text as it is, locks it, allows deactivation, and shows the discounts if
        /// the text is not empty.
        /// </summary>
        private void DisableLoyaltyCard()
        {
            try
            {
                loyalty_card_number_txt.IsEnabled = false;
                deactivate_loyalty_card_btn.IsEnabled = true;
                ShowHideDiscounts(loyalty_card_number_txt.Text, client_id, cash_client_id);
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens the client discount form for the first selected row. The row's ID column is used
        /// to reload the full matrix record first. The form is typed dynamic, so the member names
        /// set here are only checked at run time, and it receives both client ids before
        /// FillFormRecord is called.
        /// </summary>
        private void EditDiscount()
        {
            try
            {
                if (DataGrid.SelectedItem == null)
                {
                    return;
                }
                // With extended selection, only the first selected row is edited.
                DataRowView row = ((System.Data.DataRowView)DataGrid.SelectedItems[0]);
                String selected_item_id = row["ID"].ToString();
                DiscSellpriceMatrix discSellpriceMatrix = DiscSellpriceMatrices.LoadRecordById(Convert.ToInt64(selected_item_id));
                dynamic formToOpen = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Clients.ClientDiscount.ClientDiscount", this, false, false);
                formToOpen.cash_client_id = cash_client_id;
                formToOpen.client_id = client_id;
                formToOpen.disc_sellprice_matrix_id = discSellpriceMatrix.id;
                formToOpen.item_id = discSellpriceMatrix.item_id.GetValueOrDefault();
                formToOpen.FillFormRecord(discSellpriceMatrix);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens the same discount form as EditDiscount but with only the two client ids set, so no
        /// existing discount is loaded.
        /// </summary>
        private void AddDiscount()
        {
            try
            {
                dynamic formToOpen = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Clients.ClientDiscount.ClientDiscount", this, false, false);
                formToOpen.cash_client_id = cash_client_id;
                formToOpen.client_id = client_id;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                EditDiscount();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ReprintDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ViewSales();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies the selected sale's Number into sales_number_txt. ViewSales, reprint and void all
        /// read the sale from that box rather than from the grid.
        /// </summary>
        private void ReprintDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (ReprintDataGrid.SelectedItem == null)
                {
                    return;
                }
                DataRowView row = ((System.Data.DataRowView)ReprintDataGrid.SelectedItems[0]);
                sales_number_txt.Text = row["Number"].ToString();
                AnimateSelectionChanged();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Flashes the sales number box: its opacity runs from 1 to 0 over 240 ms, then AutoReverse
        /// brings it back to 1, for 480 ms in all.
        /// </summary>
        private void AnimateSelectionChanged()
        {
            try
            {
                System.Windows.Media.Animation.DoubleAnimation fadeOut = new System.Windows.Media.Animation.DoubleAnimation();
                System.Windows.Media.Animation.Storyboard.SetTargetName(fadeOut, "sales_number_txt");
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(fadeOut, new PropertyPath(OpacityProperty));
                fadeOut.From = 1;
                fadeOut.To = 0;
                fadeOut.BeginTime = TimeSpan.FromMilliseconds(0);
                fadeOut.Duration = new Duration(TimeSpan.FromMilliseconds(240));
                fadeOut.AutoReverse = true;
                System.Windows.Media.Animation.Storyboard sb = new System.Windows.Media.Animation.Storyboard();
                sb.Children.Add(fadeOut);
                sb.Begin(sales_number_txt);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Styles each generated sales history column by its header text. The sales total is
        /// matched against a header built with the primary currency's native description, so the
        /// two must be spelled alike for the red, bold, centred N2 style to apply. For example,
        /// 1234.5 is shown as 1,234.50 under an English culture.
        /// </summary>
        private void Reprint_AutoGeneratingColumn(object sender, System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                DataGridTextColumn dataGridColumn = e.Column as DataGridTextColumn;
                Style textWrapping = new Style(typeof(TextBlock));
                textWrapping.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                if (e.Column.Header.ToString() == "Sales Total " + Session.primary_currency.nativeDescription)
                {
                    dataGridColumn.Foreground = new SolidColorBrush(Colors.DarkRed);
                    dataGridColumn.FontWeight = FontWeights.Bold;
                    dataGridColumn.Binding = new System.Windows.Data.Binding(e.PropertyName) { StringFormat = "{0:N2}" };
                    Style columnCenter = new Style(typeof(TextBlock));
                    columnCenter.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                    columnCenter.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                    dataGridColumn.ElementStyle = columnCenter;
                }
                else if (e.Column.Header.ToString() == "Date")
                {
                    // Date cells are bold and get 5 units of margin on the left and right, and
                    // they wrap like the other columns.
                    dataGridColumn.FontWeight = FontWeights.Bold;
                    Style textMargin = new Style(typeof(TextBlock));
                    textMargin.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(5, 0, 5, 0)));
                    textMargin.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                    dataGridColumn.ElementStyle = textMargin;
                }
                else
                {
                    dataGridColumn.ElementStyle = textWrapping;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void view_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditDiscount();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void add_discount_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (add_discount_btn.IsEnabled)
                {
                    add_discount_btn.IsEnabled = false;
                    AddDiscount();
                    add_discount_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                add_discount_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Only double columns get the N2 format, so 12.5 is shown as 12.50. Other types keep their
        /// default binding.
        /// </summary>
        private void DataGrid_AutoGeneratingColumn(object sender, System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn column = e.Column as DataGridTextColumn;
            if (column != null && e.PropertyType == typeof(double))
            {
                column.Binding = new System.Windows.Data.Binding(e.PropertyName) { StringFormat = "N2" };
            }

        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Gives the sales history area the width left over from the window after the fields
            // grid and a fixed 189 units. For example, 1400 − 600 − 172 − 17 = 611.
            reprint_datagrid.Width = (this.ActualWidth - fields_datagrid.ActualWidth - 172 - 17);
        }

        /// <summary>
        /// Shows the sales history only when the ShowSalesHistoryInClientForm preference is exactly
        /// "yes", a case-sensitive match. When it is hidden, the grid is not queried and the header
        /// label keeps its previous text.
        /// </summary>
        public void ShowAndFillReprintDataGrid()
        {
            try
            {
                bool isReprintDataGridVisible = "yes" == SystemPreferences.LoadRecordByDescription("ShowSalesHistoryInClientForm").preferenceValue;
                reprint_datagrid.Visibility = isReprintDataGridVisible ? Visibility.Visible : Visibility.Hidden;
                if (isReprintDataGridVisible)
                {
                    ReprintDataGrid.ItemsSource = DBConnect.GenerateDataGridSource(SalesHeaders.GetClientReprintDataGridSQL(Session.company.id, this.cash_client_id), true, false, "");
                    // The label counts the rows loaded for this cash client, for example "Cash
                    // Customer - 3 Sales Record(s)".
                    cash_customer_main_lbl.Content = ("Cash Customer - ") + ReprintDataGrid.Items.Count.ToString() + " Sales Record(s)";
                    SetReprintDataGridHeaders(ReprintDataGrid);
                }
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Works by position, so it depends on the reprint query's column order and on at least
        /// eight columns. It hides the first, fourth, seventh and eighth columns, fixes three
        /// widths at 100, and leaves the sixth column unchanged.
        /// </summary>
        private void SetReprintDataGridHeaders(DataGrid dg)
        {
            try
            {
                dg.Columns[0].Visibility = System.Windows.Visibility.Collapsed;
                dg.Columns[1].Width = 100;
                dg.Columns[2].Width = 100;
                dg.Columns[3].Visibility = System.Windows.Visibility.Collapsed;
                dg.Columns[4].Width = 100;
                dg.Columns[6].Visibility = System.Windows.Visibility.Collapsed;
                dg.Columns[7].Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Uses view_btn's enabled state as the guard around ViewSales, switching it off while the
        /// view opens and back on afterwards.
        /// </summary>
        private void reprint_view_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (view_btn.IsEnabled)
                {
                    view_btn.IsEnabled = false;
                    ViewSales();
                    view_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                view_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Checks that the box holds a number and that a local sale with that number exists, where
        /// id 0 means not found. It then stores the number as the ReprintViewSalesNumber flash
        /// variable before OpenForm creates the print form.
        /// </summary>
        private void ViewSales()
        {
            try
            {
                String labelPrintedDocument = "Sales";
                if (!LorroNia.Validation.StringIsNumeric(sales_number_txt.Text))
                {
                    POSSPRO_Notifications.Message.Notify("Please Select a valid " + labelPrintedDocument + " Number", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }
                SalesHeader header = SalesHeaders.LoadRecordBySalesNumber(Convert.ToInt64(sales_number_txt.Text), false, "");
                if (header.id == 0)
                {
                    POSSPRO_Notifications.Message.Notify(labelPrintedDocument + " number does not exist in local records", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    return;
                }
                Session.SetFlashVariable("ReprintViewSalesNumber", sales_number_txt.Text);
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.SalesPrint.SalesPrint", this, false, true);
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs the same number and local-record checks as ViewSales, then hands the sale header
        /// and void_return_btn to UIPrintVoidSales.VoidSalesReceipt.
        /// </summary>
        private void reprint_void_return_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!LorroNia.Validation.StringIsNumeric(sales_number_txt.Text))
                {
                    POSSPRO_Notifications.Message.Notify("Please Select a valid Sales Number", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    reprint_btn.IsEnabled = true;
                    return;
                }

                SalesHeader header = SalesHeaders.LoadRecordBySalesNumber(Convert.ToInt64(sales_number_txt.Text), false, "");
                if (header.id == 0)
                {
                    POSSPRO_Notifications.Message.Notify("Sales number does not exist in local records", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    reprint_btn.IsEnabled = true;
                    return;
                }
                //VoidSalesReceipt
                UIPrintVoidSales.VoidSalesReceipt(this, void_return_btn, sales_number_txt.Text, true, header);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Guards against repeat clicks by disabling reprint_btn, validates the sales number the
        /// same way as ViewSales, and prints the receipt for the loaded header.
        /// </summary>
        private void reprint_reprint_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String labelPrintedDocument = "Sales";
                if (reprint_btn.IsEnabled)
                {
                    reprint_btn.IsEnabled = false;
                    if (!LorroNia.Validation.StringIsNumeric(sales_number_txt.Text))
                    {
                        POSSPRO_Notifications.Message.Notify("Please Select a valid " + labelPrintedDocument + " Number", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                        reprint_btn.IsEnabled = true;
                        return;
                    }
                    SalesHeader header = SalesHeaders.LoadRecordBySalesNumber(Convert.ToInt64(sales_number_txt.Text), false, "");
                    if (header.id == 0)
                    {
                        POSSPRO_Notifications.Message.Notify(labelPrintedDocument + " number does not exist in local records", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        reprint_btn.IsEnabled = true;
                        return;
                    }
                    //ReprintSalesReceipt
                    PrintSalesReceiptAndKitchenReceipts(header);
                    reprint_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                reprint_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Loads the four printing preferences by description in one call and passes them, with the
        /// sale header and this window, to PrintSalesReceipt.
        /// </summary>
        private void PrintSalesReceiptAndKitchenReceipts(SalesHeader header)
        {
            try
            {
                Dictionary<String, SystemPreference> systemPreferencesForSalesPrinting = new Dictionary<String, SystemPreference>();
                List<String> preferencesList = new List<String>()
                {
                    "VerifonePaymentSolutionActive",
                    "FooterImageLeftPadding(pt)",
                    "ShowInvoiceFooter",
                    "InvoiceFooterText",
                };
                systemPreferencesForSalesPrinting = SystemPreferences.LoadRecordsByDescription(preferencesList);
                UIPrintVoidSales.PrintSalesReceipt(header, this, systemPreferencesForSalesPrinting);
            }
            catch (Exception e)
            {
                LorroNia.Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion
    }
}
