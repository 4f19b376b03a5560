/*
 * Lists a company's items in a WPF data grid and works in one of two modes, chosen by the
 * "selectItemInSales" and "selectItemInOrder" session variables. In browse mode a double-click
 * opens the item editor. In pick mode the chosen item is passed to the owning Sales or Order
 * window. The constructor sets the add permission, the select column and label for the mode, and
 * loads the lottery and gasoline items used for screening. The grid is filled on Loaded and again
 * each time Return is pressed in the search box. ItemCanBeAddedToSales rejects special items
 * before any hand-off, and closing the window returns focus to the owner's UPC box and clears the
 * mode flag.
 */
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DrameTra.Forms.Transactions.Sales;
using DrameTra.Forms.Transactions.Order;

namespace DrameTra.Forms.BasicInformation.Items
{

    /// <summary>
    /// Interaction logic for ItemsList.xaml
    /// </summary>
    public partial class ItemsList : Window
    {
        /// <summary>
        /// Holds the text last typed in the search box. Being static, it is shared by every
        /// instance and outlives the window; the constructor resets it to empty each time a list
        /// opens.
        /// </summary>
        static public string items_list_search_string = "";
        /// <summary>
        /// Written by ItemCanBeAddedToSales only when it rejects an item, then read to build the
        /// warning toast, so it holds the kind of the last rejected item. Being static, it is
        /// shared by all instances.
        /// </summary>
        static private string itemType = String.Empty;

        public bool IsEditEnabled = false;
        /// <summary>
        /// Starts as a new Item so ItemCanBeAddedToSales can read an id even if GetExtraInformation
        /// fails to load the real lottery item.
        /// </summary>
        private Item lotteryItem = new Item();
        /// <summary>
        /// Stays null if GetExtraInformation throws; the Find call in ItemCanBeAddedToSales would
        /// then throw, be caught there, and the item would be rejected with an error box.
        /// </summary>
        private List<Item> gasolineItems = null;
        /// <summary>
        /// Field initializers run before the constructor body, so these reads of session,
        /// preference and item data happen before InitializeComponent; a null id in stock
        /// parameters becomes 0.
        /// </summary>
        private long nonScannableItemTaxable = (Session.stock_parameters.nonscannable_vat_item_id == null) ? 0 : Convert.ToInt32(Session.stock_parameters.nonscannable_vat_item_id);
        private long nonScannableItemNonTaxable = (Session.stock_parameters.nonscannable_item_id == null) ? 0 : Convert.ToInt32(Session.stock_parameters.nonscannable_item_id);
        /// <summary>
        /// The preference is looked up twice: once to test for empty and once to resolve the SKU to
        /// an item id. An empty SKU gives 0.
        /// </summary>
        private long correctionItem = (String.IsNullOrEmpty(SystemPreferences.LoadRecordByDescription("CorrectionItemSku").preferenceValue) ? 0 : POSSPRO_Models.Items.LoadRecordBySKU(SystemPreferences.LoadRecordByDescription("CorrectionItemSku").preferenceValue).id);
        private long storeCreditReceiptItem = (String.IsNullOrEmpty(SystemPreferences.LoadRecordByDescription("StoreCreditReceiptItemSku").preferenceValue) ? 0 : POSSPRO_Models.Items.LoadRecordBySKU(SystemPreferences.LoadRecordByDescription("StoreCreditReceiptItemSku").preferenceValue).id);

        /// <summary>
        /// Permissions, the select column and the extra lookups are set up here, but the grid rows
        /// are only loaded later in Window_Loaded.
        /// </summary>
        public ItemsList()
        {
            try
            {
                InitializeComponent();

                items_list_search_string = string.Empty;

                this.ApplyPermissions();
                this.ShowHideSelectButton();
                this.GetExtraInformation();

                this.search_items_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Either session flag equal to "true" means pick mode. It shows the select column and
        /// changes the hint text, and browse mode hides the column again.
        /// </summary>
        private void ShowHideSelectButton()
        {
            try
            {
                if (Session.GetSessionVariable("selectItemInSales") == "true" || Session.GetSessionVariable("selectItemInOrder") == "true")
                {
                    this.doubleClickActionLbl.Text = "Double Click to Select Item";
                    this.ItemsDataGrid.Columns[1].Visibility = Visibility.Visible;
                }
                else
                {
                    this.doubleClickActionLbl.Text = "Double Click to View Item";
                    this.ItemsDataGrid.Columns[1].Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Builds the grid source from the SQL that Items.GetDataGridSQL returns for the company
        /// and search text, then closes the shared connection. Headers are applied next and the
        /// record count goes in the title, so 25 rows read "Items List - 25 Record(s)".
        /// </summary>
        public void FillDataGrid(String Search_string)
        {
            try
            {
                ItemsDataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.Items.GetDataGridSQL(Session.company.id, Search_string), true);
                // The connection is closed straight after the source is built, so the rows must
                // already be loaded by GenerateDataGridSource.
                DBConnect.CloseDBConnection();

                SetDataGridHeaders(ItemsDataGrid);

                items_form_lbl.Content = "Items List - " + ItemsDataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Columns are addressed by position, so these indexes depend on the markup columns plus
        /// the column order of the SQL; reordering the query shifts which column gets each header.
        /// Hiding the ID column does not affect code that reads the "ID" field from the row view.
        /// </summary>
        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                dg.Columns[2].Header = "ID";
                dg.Columns[2].IsReadOnly = true;
                dg.Columns[2].Visibility = Visibility.Hidden;

                dg.Columns[5].Header = "Description";
                dg.Columns[5].Width = 400;

                dg.Columns[13].Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Reads the "ID" field of the first selected row, reloads the full item from the database,
        /// and pushes it into a newly opened editor. With nothing selected it returns silently.
        /// </summary>
        private void EditSelectedRecord()
        {
            try
            {
                if (ItemsDataGrid.SelectedItem == null) { return; }

                DataRowView dr = (DataRowView)ItemsDataGrid.SelectedItems[0];
                string record_id = dr["ID"].ToString();

                Item item = POSSPRO_Models.Items.LoadRecordByID(Convert.ToInt64(record_id));

                // The editor is opened from its type name and held as dynamic, so item_id and
                // FillFormRecord are resolved only at run time; renaming them on that form fails
                // only when this line runs.
                dynamic items_form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Items.Items", this, false, false);
                items_form.item_id = item.id;
                items_form.FillFormRecord(item);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The global Config switch takes precedence. Only when it is off are the user's "items"
        /// permissions loaded and checked for the "add" action, and the Add button is enabled or
        /// disabled to match.
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                if (Config.disable_item_add_edit_delete)
                {
                    this.items_list_add.IsEnabled = false;
                }
                else
                {
                    List<UserPermission> us = UserPermissions.LoadRecordsByUserIdandAction("items", 0);

                    bool canItemAdd = permissions.SearchForPermission(us, "items", "add");

                    if (canItemAdd == false)
                    {
                        this.items_list_add.IsEnabled = false;
                    }
                    else
                    {
                        this.items_list_add.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Loads the records ItemCanBeAddedToSales compares against: the lottery item (id 0 when
        /// stock parameters have none) and every gasoline item of the current company. If this
        /// throws, the default field values stay in place.
        /// </summary>
        private void GetExtraInformation()
        {
            try
            {
                long lotteryItemID = (Session.stock_parameters.lotteryItem_id == null) ? 0 : Convert.ToInt32(Session.stock_parameters.lotteryItem_id);

                this.lotteryItem = POSSPRO_Models.Items.LoadRecordByID(lotteryItemID);

                this.gasolineItems = POSSPRO_Models.GasolineItems.LoadAllGasolineItems(Session.company.id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Opens the item editor with no record loaded, for adding a new item.
        /// </summary>
        private void items_list_add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Items.Items", this);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Closes this list, then re-enables, shows and focuses the owner window if there is one.
        /// </summary>
        private void items_list_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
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
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Fills the grid with an empty search string once the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FillDataGrid("");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        
        /// <summary>
        /// Clears the text only when it is exactly the "Search..." placeholder, so text the user
        /// typed is kept on refocus.
        /// </summary>
        private void search_items_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (search_items_txt.Text == "Search...")
                {
                    search_items_txt.Text = "";
                }                
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Every key release copies the text to the static search string, but the database is
        /// queried only when the key is Return.
        /// </summary>
        private void search_items_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                items_list_search_string = search_items_txt.Text;

                if (e.Key == Key.Return)
                {
                    FillDataGrid(search_items_txt.Text);
                }                
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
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
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ItemsDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                var textColumn = e.Column as DataGridTextColumn;
                if (textColumn != null && e.PropertyType == typeof(double))
                {
                    // apply the N2 format
                    textColumn.Binding = new System.Windows.Data.Binding(e.PropertyName) { StringFormat = "N2" };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Whichever mode flag is set decides whether the owner is cast to Sales or Order. That
        /// owner's UPC box gets focus and the flag is removed, which ends pick mode. Any exception
        /// here is swallowed without logging.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (Session.GetSessionVariable("selectItemInSales") == "true")
                {
                    Sales owner = (Sales)this.Owner;

                    owner.Focus();
                    owner.upc_txt.Focus();

                    Session.RemoveSessionVariable("selectItemInSales");
                }
                else if (Session.GetSessionVariable("selectItemInOrder") == "true")
                {
                    Order owner = (Order)this.Owner;

                    owner.Focus();
                    owner.upc_txt.Focus();

                    Session.RemoveSessionVariable("selectItemInOrder");
                }
            }
            catch {}
        }

        /// <summary>
        /// The checks run in order and the first match sets itemType and returns false. Example: an
        /// id equal to correctionItem sets "Correction" and returns false. Prize items are
        /// identified by sub_group_id, which defaults to 0 when not passed. An exception reports an
        /// error and also rejects the item.
        /// </summary>
        private bool ItemCanBeAddedToSales(long record_id, long sub_group_id = 0)
        {
            try
            {
                if (record_id == Session.gift_card_item.id)
                {
                    itemType = "Gift Card";
                    return false;
                }

                //If we have a Lottery Item, Find the Lottery Item. If matches, prevent user from adding it to Sales
                if (record_id == this.lotteryItem.id)
                {
                    itemType = "Lottery";
                    return false;
                }

                // Both the taxable and the non-taxable non-scannable item ids are rejected under
                // the same label.
                if (record_id == this.nonScannableItemTaxable || record_id == this.nonScannableItemNonTaxable)
                {
                    itemType = "Non Scannable";
                    return false;
                }

                if (record_id == this.correctionItem)
                {
                    itemType = "Correction";
                    return false;
                }

                if (record_id == this.storeCreditReceiptItem)
                {
                    itemType = "Store Credit Receipt";
                    return false;
                }

                Item foundGasoline = this.gasolineItems.Find(x => x.id == record_id);
                if (foundGasoline != null)
                {
                    itemType = "Gasoline";
                    return false;
                }

                // Lottery and scratch-ticket payouts are recognised by their sub-group rather than
                // by item id.
                if (sub_group_id == Session.lotteryPrizeSubGroup)
                {
                    itemType = "Lottery Payout";
                    return false;
                }

                if (sub_group_id == Session.scratchPrizeTicketSubGroup)
                {
                    itemType = "Scratch Ticket Payout";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
        }

        /// <summary>
        /// Works only in pick mode and otherwise does nothing. The selected row's "ID" and
        /// "sub_group_id" are converted to long, and the item must pass ItemCanBeAddedToSales
        /// before it is loaded and handed to the owner.
        /// </summary>
        private void select_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Session.GetSessionVariable("selectItemInSales") == "true" || Session.GetSessionVariable("selectItemInOrder") == "true")
                {
                    if (ItemsDataGrid.SelectedItem == null) { return; }

                    DataRowView dr = (DataRowView)ItemsDataGrid.SelectedItems[0];
                    string record_id = dr["ID"].ToString();
                    string formType = string.Empty;

                    if (ItemCanBeAddedToSales(Convert.ToInt64(record_id), Convert.ToInt64(dr["sub_group_id"].ToString())))
                    {
                        Item item = POSSPRO_Models.Items.LoadRecordByID(Convert.ToInt64(record_id));

                        if (Session.GetSessionVariable("selectItemInSales") == "true")
                        {
                            // The owner is re-enabled and this window closed before AddItemToGrid
                            // runs; the Owner reference is still read afterwards to make that
                            // call.
                            if (this.Owner != null)
                            {
                                this.Owner.IsEnabled = true;
                                this.Owner.Focusable = true;

                                this.Owner.Show();
                                this.Owner.Focus();
                            }

                            this.Close();

                            // This flash variable is set just before the Sales hand-off. The Order
                            // branch and the double-click path do not set it.
                            Session.SetFlashVariable("ApplyBundlesForSelectedItem", "true");
                            ((Sales)this.Owner).AddItemToGrid(item, false, item.sellingPriceSc, 1);
                        }
                        else if (Session.GetSessionVariable("selectItemInOrder") == "true")
                        {
                            if (this.Owner != null)
                            {
                                this.Owner.IsEnabled = true;
                                this.Owner.Focusable = true;

                                this.Owner.Show();
                                this.Owner.Focus();
                            }

                            this.Close();
                            ((Order)this.Owner).AddItemToGrid(item, false, item.sellingPriceSc, 1);
                        }
                    }
                    else
                    {
                        if (Session.GetSessionVariable("selectItemInSales") == "true")
                        {
                            formType = "Sales";
                        }
                        else if (Session.GetSessionVariable("selectItemInOrder") == "true")
                        {
                            formType = "Order";
                        }

                        // Built from the static itemType and the form name. For example, a
                        // rejected gasoline item in Sales reads "Gasoline Items cannot be added to
                        // Sales." followed by a line pointing to the Gasoline Items interface on
                        // the Sales form.
                        Message.Notify(itemType + " Items cannot be added to " + formType + "." + Environment.NewLine + "Access the " + itemType + " Items Interface from the " + formType + " Form", "Warning", ToastNotificationType.Warning);
                    }

                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// In pick mode this matches select_btn_Click, except that the item goes to the owner's
        /// grid before this window closes and no bundle flash variable is set. In browse mode a
        /// double-click opens the editor instead.
        /// </summary>
        private void ItemsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (Session.GetSessionVariable("selectItemInSales") == "true" || Session.GetSessionVariable("selectItemInOrder") == "true")
                {
                    if (ItemsDataGrid.SelectedItem == null) { return; }

                    DataRowView dr = (DataRowView)ItemsDataGrid.SelectedItems[0];
                    string record_id = dr["ID"].ToString();
                    string formType = string.Empty;

                    if (ItemCanBeAddedToSales(Convert.ToInt64(record_id), Convert.ToInt64(dr["sub_group_id"].ToString())))
                    {
                        Item item = POSSPRO_Models.Items.LoadRecordByID(Convert.ToInt64(record_id));

                        if (Session.GetSessionVariable("selectItemInSales") == "true")
                        {
                            ((Sales)this.Owner).AddItemToGrid(item, false, item.sellingPriceSc, 1);
                        }
                        else if (Session.GetSessionVariable("selectItemInOrder") == "true")
                        {
                            ((Order)this.Owner).AddItemToGrid(item, false, item.sellingPriceSc, 1);
                        }
                        

                        // Closing here runs Window_Closed, which focuses the owner's UPC box and
                        // removes the mode flag before the owner is re-enabled and shown below.
                        this.Close();

                        if (this.Owner != null)
                        {
                            this.Owner.IsEnabled = true;
                            this.Owner.Focusable = true;

                            this.Owner.Show();
                            this.Owner.Focus();
                        }
                    }
                    else
                    {
                        if (Session.GetSessionVariable("selectItemInSales") == "true")
                        {
                            formType = "Sales";
                        }
                        else if (Session.GetSessionVariable("selectItemInOrder") == "true")
                        {
                            formType = "Order";
                        }

                        // This is the same warning as the select button's, using the itemType set
                        // by the failed check.
                        Message.Notify(itemType + " Items cannot be added to " + formType + "." + Environment.NewLine + "Access the " + itemType + " Items Interface from the " + formType + " Form", "Warning", ToastNotificationType.Warning);
                    }

                }
                else
                {
                    EditSelectedRecord();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
