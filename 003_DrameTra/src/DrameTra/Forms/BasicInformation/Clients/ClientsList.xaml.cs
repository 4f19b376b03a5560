/*
 * Shows the client list window, which serves two purposes: browsing and editing client records, or
 * picking a client for an open sale or order. Session flags set before the window opens decide the
 * mode: "selectClientInSales" or "selectClientInOrder" turns a double-click into a selection, and
 * otherwise it opens the record. The constructor reads a preference, the user's permissions and
 * any sale or order lines already in the session, and all selection checks rely on these values.
 * The grid loads when the window opens and reloads when Return is pressed in the search box. On
 * close, the session flags are cleared and focus goes back to the owner form's product entry box.
 */
using FontAwesome.WPF;
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DrameTra.Forms.BasicInformation.Clients
{
    /// <summary>
    /// Interaction logic for ClientsList.xaml
    /// </summary>
    public partial class ClientsList : Window
    {
        /// <summary>
        /// Static, so every instance shares it; the constructor resets it and each key release in
        /// the search box overwrites it.
        /// </summary>
        public static string clients_list_search_string = "";
        /// <summary>
        /// Static and overwritten on each construction, so it always holds the permissions loaded
        /// by the most recently created window.
        /// </summary>
        private static List<UserPermission> salesPermissions = new List<UserPermission>();


        public bool IsEditEnabled = false;
        /// <summary>
        /// Defaults to true until the constructor reads the preference.
        /// </summary>
        private bool ClientSelectionBarcodeOnly = true;
        private bool manager_can_select_client_without_barcode = false;
        /// <summary>
        /// Taken from session flash objects in the constructor. A non-empty collection blocks any
        /// change of client.
        /// </summary>
        private ObservableCollection<SalesLine> saleslines = null;
        private ObservableCollection<OrderLine> orderlines = null;

        public ClientsList()
        {
            try
            {
                // Runs first because the permission and column methods called below reach controls
                // that this creates.
                InitializeComponent();
                clients_list_search_string = string.Empty;
                // Only the exact value "yes" turns barcode-only selection on; any other value
                // turns it off.
                ClientSelectionBarcodeOnly = SystemPreferences.LoadRecordByDescription("ClientSelectionAllowedOnlyWithBarcodeScannerOnLoyaltyCard").preferenceValue == "yes" ? true : false;
                salesPermissions = UserPermissions.LoadRecordsByUserIdandAction("sales, pos_manager", 0);
                // A manager with this permission overrides the barcode-only rule in
                // SelectClientOrDefault.
                manager_can_select_client_without_barcode = permissions.SearchForPermission(salesPermissions, "pos_manager", "select_client_without_scanning_loyalty_card");
                saleslines = Session.GetFlashObject("salesLines");
                orderlines = Session.GetFlashObject("orderLines");
                // The add button is enabled first, and then the select column and hint text are
                // set to match the session mode.
                ApplyPermissions();
                ShowHideSelectButton();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ShowHideSelectButton()
        {
            try
            {
                // Either flag switches the window into selection mode. This relies on the grid's
                // column 1 being the select column.
                if (Session.GetSessionVariable("selectClientInSales") == "true" || Session.GetSessionVariable("selectClientInOrder") == "true")
                {
                    doubleClickActionLbl.Text = "Double Click to Select Customer";
                    ClientsDataGrid.Columns[1].Visibility = Visibility.Visible;
                }
                else
                {
                    doubleClickActionLbl.Text = "Double Click to View Customer";
                    ClientsDataGrid.Columns[1].Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The model builds the SQL from the search text and returns its parameters separately
        /// through an out argument, and both are passed on to the grid source. An empty string is
        /// used on load.
        /// </summary>
        public void FillDataGrid(string Search_string)
        {
            try
            {
                ClientsDataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.Clients.GetDataGridSQL(Search_string, out var parameters), true, parameters: parameters);
                DBConnect.CloseDBConnection();
                SetDataGridHeaders(ClientsDataGrid);
                // The count comes from the rows now bound, so a search returning 12 rows shows
                // "Cash Customers List - 12 Record(s)".
                clients_form_lbl.Content = "Cash Customers List - " + ClientsDataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                // The ID column is hidden from view but stays in each row's data, because
                // EditSelectedRecord and SelectClientOrDefault read row["ID"] to load the full
                // record.
                dg.Columns[2].Header = "ID";
                dg.Columns[2].IsReadOnly = true;
                dg.Columns[2].Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void EditSelectedRecord()
        {
            try
            {
                // With nothing selected this returns quietly, so a double-click on an empty area
                // does nothing.
                if (ClientsDataGrid.SelectedItem == null)
                {
                    return;
                }

                // Only the first selected row is used, even if several rows are selected.
                DataRowView row = (DataRowView)ClientsDataGrid.SelectedItems[0];
                string row_id = row["ID"].ToString();

                Client client = POSSPRO_Models.Clients.LoadRecordByID(Convert.ToInt64(row_id));
                // The edit form is opened by its type name and set up dynamically, so member names
                // misspelled below fail only at run time and end in the catch.
                dynamic frm = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Clients.Clients", this);
                frm.cash_client_id = client.id;
                // A client with no linked client_id passes 0.
                frm.client_id = client.client_id.GetValueOrDefault();

                // Both ids are assigned before the form is filled, so the form has them when it
                // loads the record.
                frm.FillFormRecord(client);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ApplyPermissions()
        {
            try
            {
                List<UserPermission> permissions = UserPermissions.LoadRecordsByUserIdandAction("clients", 0);
                // The add button is enabled only if the user has the "add" action under "clients".
                bool add = SolleRia.permissions.SearchForPermission(permissions, "clients", "add");

                if (add == false)
                {
                    clients_list_add.IsEnabled = false;
                }
                else
                {
                    clients_list_add.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #region Private Function
        private void SelectClientOrDefault()
        {
            try
            {
                // The checks below run in order, and the first one that fails ends selection: no
                // row selected, existing sale lines, existing order lines, then the barcode-only
                // rule.
                if (ClientsDataGrid.SelectedItem == null)
                {
                    return;
                }

                if (saleslines != null && saleslines.Count > 0)
                {
                    // A client can't be swapped once items are in the sale. Focus goes back to the
                    // owner's product entry box.
                    Message.Notify("Customer Selection Cannot be Changed Since Items Already Exist in the Sales", "Error", ToastNotificationType.Error);
                    ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).upc_txt.Focus();
                    return;
                }

                if (orderlines != null && orderlines.Count > 0)
                {
                    Message.Notify("Customer Selection Cannot be Changed Since Items Already Exist in the Order", "Error", ToastNotificationType.Error);
                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).upc_txt.Focus();
                    return;
                }

                // Picking from the list is refused when barcode-only selection is on and the user
                // lacks the manager override. The window closes and the owner is brought back so
                // the loyalty card can be scanned.
                if (ClientSelectionBarcodeOnly && !manager_can_select_client_without_barcode)
                {
                    Message.Notify("Client Selection Not Allowed! Please Scan the Loyalty Card in the Sales Form to Select a Client", "Error", ToastNotificationType.Error);
                    // Close is called before the owner is re-enabled and shown, in the same order
                    // as the back button.
                    this.Close();
                    if (this.Owner != null)
                    {
                        this.Owner.IsEnabled = true;
                        this.Owner.Focusable = true;
                        this.Owner.Show();
                        this.Owner.Focus();
                    }

                    // Focus goes to the loyalty card box of whichever owner form started the
                    // selection.
                    if (Session.GetSessionVariable("selectClientInSales") == "true")
                    {
                        ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).loyalty_card_number_txt.Focus();
                    }
                    else if (Session.GetSessionVariable("selectClientInOrder") == "true")
                    {
                        ((DrameTra.Forms.Transactions.Order.Order)this.Owner).loyalty_card_number_txt.Focus();
                    }

                    return;
                }

                DataRowView row = (DataRowView)ClientsDataGrid.SelectedItems[0];
                string row_id = row["ID"].ToString();
                // The name is read from the selected row itself rather than the loaded record, and
                // is handed to the owner along with the ID.
                string row_name = row["Name"].ToString();

                Client clients = POSSPRO_Models.Clients.LoadRecordByID(Convert.ToInt64(row_id));
                // A priority of "0" marks the client as blocked. The owner is reset to the default
                // cash client, and this window stays open so another client can be chosen.
                if (clients.priority == "0")
                {
                    if (Session.GetSessionVariable("selectClientInSales") == "true")
                    {
                        ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).SelectClient(Session.settings.default_cash_client_id, "");
                        Message.Notify("Customer is Blocked from Sales", "Error", ToastNotificationType.Error);
                    }
                    else if (Session.GetSessionVariable("selectClientInOrder") == "true")
                    {
                        ((DrameTra.Forms.Transactions.Order.Order)this.Owner).SelectClient(Session.settings.default_cash_client_id, "");
                        Message.Notify("Customer is Blocked from Orders", "Error", ToastNotificationType.Error);
                    }
                }
                else
                {
                    // If neither session flag is set, none of these branches runs, and the window
                    // stays open with nothing selected.
                    if (Session.GetSessionVariable("selectClientInSales") == "true")
                    {
                        ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).SelectClient(Convert.ToInt64(row_id), row_name);
                        // The window closes only after the owner has accepted the client, and its
                        // Closed handler then clears the session flag.
                        this.Close();
                    }
                    else if (Session.GetSessionVariable("selectClientInOrder") == "true")
                    {
                        ((DrameTra.Forms.Transactions.Order.Order)this.Owner).SelectClient(Convert.ToInt64(row_id), row_name);
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #endregion

        #region Events

        private void clients_list_add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button stays disabled while the form is being opened, so repeated clicks
                // can't start several add forms. It is enabled again afterwards and also in the
                // catch.
                if (clients_list_add.IsEnabled == true)
                {
                    clients_list_add.IsEnabled = false;
                    dynamic frm = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Clients.Clients", this);
                    clients_list_add.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                clients_list_add.IsEnabled = true;
            }
        }

        private void clients_list_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The owner may have been disabled while this window was open, so it is
                // re-enabled, shown and focused after closing.
                this.Close();
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window opens with no search text, so the grid starts with the model's
                // unfiltered query.
                FillDataGrid("");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void search_clients_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the exact placeholder text is cleared, so a search typed earlier survives
                // when the box gets focus again.
                if (search_clients_txt.Text == "Search...")
                {
                    search_clients_txt.Text = "";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void search_clients_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // The static search string is updated on every key release, but the query runs
                // only when Return is pressed.
                clients_list_search_string = search_clients_txt.Text;
                if (e.Key == Key.Return)
                {
                    FillDataGrid(search_clients_txt.Text);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void edit_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSelectedRecord();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ClientsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The same session flags as in ShowHideSelectButton choose between selecting the
                // client and opening it for editing.
                if (Session.GetSessionVariable("selectClientInSales") == "true" || Session.GetSessionVariable("selectClientInOrder") == "true")
                {
                    SelectClientOrDefault();
                }
                else
                {
                    EditSelectedRecord();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ClientsDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                var column = e.Column as DataGridTextColumn;
                // Only text columns whose data type is Double are reformatted; other types keep
                // their default binding.
                if (column != null && e.PropertyType == typeof(Double))
                {
                    // "N2" shows two decimals with group separators, so 1234.5 appears as
                    // "1,234.50" under a culture that uses commas for grouping.
                    column.Binding = new Binding(e.PropertyName) { StringFormat = "N2" };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // The two checks are independent, so each flag that is still set is handled and
                // removed. Removing the flags means the next window opens in view mode unless the
                // caller sets them again.
                if (Session.GetSessionVariable("selectClientInSales") == "true")
                {
                    ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).Focus();
                    ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).upc_txt.Focus();
                    // Focus goes back to the owner's product entry box before the flag is removed.
                    Session.RemoveSessionVariable("selectClientInSales");
                }
                if (Session.GetSessionVariable("selectClientInOrder") == "true")
                {
                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).Focus();
                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).upc_txt.Focus();
                    Session.RemoveSessionVariable("selectClientInOrder");
                }
            }
            catch { }
        }

        private void select_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs the same checks as a double-click in selection mode, but does not test the
                // session flags first.
                SelectClientOrDefault();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion
    }
}
