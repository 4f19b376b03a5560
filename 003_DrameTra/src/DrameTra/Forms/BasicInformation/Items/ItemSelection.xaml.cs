/*
 * Lists items from the database in a grid and returns the chosen row to the window that owns this
 * one. The "ItemSelectionMode" session variable, set before this window is used, decides which
 * owner type gets the selection and how; the closed handler removes it. Search text and an
 * optional group filter, read from a flash variable on load, shape the query behind the grid. In
 * the "PinnedItemsMultiple" mode, each double-click or edit click toggles an item id in a static
 * list, the selected codes are shown as text, and the save button hands the whole list to the
 * owner.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using DrameTra.Forms.BasicInformation.Clients.ClientDiscount;
using DrameTra.Forms.BasicInformation.SnackItemCategoriesItems;
using DrameTra.Forms.BasicInformation.SnackItemCategoriesAddOns;
using DrameTra.Forms.Transactions.PinnedItems;
using LorroNia;

namespace DrameTra.Forms.BasicInformation.Items
{
    /// <summary>
    /// Interaction logic for ItemSelection.xaml
    /// </summary>
    public partial class ItemSelection : Window
    {
        /// <summary>
        /// Holds the search box text as of the last key-up; it is static, so every instance shares
        /// it.
        /// </summary>
        public static string items_list_search_string = "";
        /// <summary>
        /// Ids toggled in multiple-selection mode, kept in click order. It is static and cleared by
        /// the constructor, so each new window starts with an empty list. On save, this same list
        /// object goes to both the owner and flash storage.
        /// </summary>
        public static List<long> itemIds = new List<long>();
        public bool IsEditEnabled = false;
        /// <summary>
        /// When true, FillDataGrid limits the query to the group named by a system preference;
        /// Window_Loaded sets it before the first fill.
        /// </summary>
        public bool filterByGroup = false;
        public ItemSelection()
        {
            try
            {
                InitializeComponent();
                search_items_txt.Focus();
                itemIds.Clear();
                // Only the multiple pinned-items mode shows the save button, and it starts
                // disabled until SelectRecord toggles the first item.
                if (Session.GetSessionVariable("ItemSelectionMode") == "PinnedItemsMultiple")
                {
                    save_button.Visibility = Visibility.Visible;
                    save_button.IsEnabled = false;
                }
                else
                {
                    save_button.Visibility = Visibility.Collapsed;
                }
                
               
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }
        public void FillDataGrid(string Search_string)
        {
            try
            {
                
                // Stays 0 unless group filtering is on.
                var groupOfFilter = 0L;
                if(filterByGroup)
                {
                    // A missing preference value becomes an empty name before the id lookup.
                    var groupName = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("SnackRestaurantAddOnItemGroup").preferenceValue ?? "";
                    groupOfFilter = POSSPRO_Models.Groups.GetIdByName(groupName);
                }

                string sql_string = POSSPRO_Models.Items.GetDataGridSQL(Session.company.id, Search_string, groupOfFilter);

                #region Databindings
                // The rows come from whatever columns the SQL returns, so the AutoGeneratingColumn
                // handler and SetDataGridHeaders work by column type and position rather than by
                // name.
                ItemsDataGrid.ItemsSource = DBConnect.GenerateDataGridSource(sql_string, true);
                DBConnect.CloseDBConnection();
                #endregion

                SetDataGridHeaders(ItemsDataGrid);

                // Shows the row count after each fill, e.g. "Items List - 42 Record(s)".
                items_form_lbl.Content = "Items List - " + ItemsDataGrid.Items.Count + " Record(s)";
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #region DataGrid
        /// <summary>
        /// Works by column position, so it depends on the column order of the SQL from
        /// GetDataGridSQL. Fewer than 13 columns makes the index at 12 throw, and that error is
        /// logged and shown.
        /// </summary>
        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                dg.Columns[1].Header = "ID";
                dg.Columns[1].IsReadOnly = true;
                dg.Columns[1].Visibility = Visibility.Collapsed;

                dg.Columns[12].IsReadOnly = true;
                dg.Columns[12].Visibility = Visibility.Collapsed;

            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion
        #region Events
        private void back_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Closes this window first, then re-enables, shows and focuses the owner so control goes
        /// back to it.
        /// </summary>
        private void CloseForm()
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
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Reads the mode again on each call and passes the selection to the owner, cast to the
        /// type that mode expects. A different owner type throws an InvalidCastException, which is
        /// logged and shown. No selected row means nothing happens. The client discount mode passes
        /// the SKU and the row, the pinned-items mode passes the row, and the two snack category
        /// modes pass only the id.
        /// </summary>
        private void SelectRecord()
        {
            try
            {
                
                if (Session.GetSessionVariable("ItemSelectionMode") == "ClientDiscount")
                {
                    if (ItemsDataGrid.SelectedItem == null)
                    {
                        return;
                    }
                    // Only the first selected row is used, even if several are selected.
                    DataRowView row = (DataRowView)ItemsDataGrid.SelectedItems[0];
                    string sku = row["SKU"].ToString();
                    ((ClientDiscount)Owner).SetSelectedItem(sku, row);
                    ((ClientDiscount)Owner).discount_txt.Focus();
                    CloseForm();
                }
                else if (Session.GetSessionVariable("ItemSelectionMode") == "SnackItemCategoriesItems")
                {
                    if (ItemsDataGrid.SelectedItem == null)
                    {
                        return;
                    }
                    DataRowView row = (DataRowView)ItemsDataGrid.SelectedItems[0];
                    ((SnackItemCategoriesItems.SnackItemCategoriesItems)Owner).SetSelectedItem(Convert.ToInt64(row["id"].ToString()));
                    ((SnackItemCategoriesItems.SnackItemCategoriesItems)Owner).printer_cmb.Focus();
                    CloseForm();
                }
                else if (Session.GetSessionVariable("ItemSelectionMode") == "SnackItemCategoriesAddOns")
                {
                    if (ItemsDataGrid.SelectedItem == null)
                    {
                        return;
                    }
                    DataRowView row = (DataRowView)ItemsDataGrid.SelectedItems[0];
                    ((SnackItemCategoriesAddOns.SnackItemCategoriesAddOns)Owner).SetSelectedItem(Convert.ToInt64(row["id"].ToString()));
                    ((SnackItemCategoriesAddOns.SnackItemCategoriesAddOns)Owner).select_item_btn.Focus();
                    CloseForm();
                }
                else if (Session.GetSessionVariable("ItemSelectionMode") == "PinnedItems")
                {
                    if (ItemsDataGrid.SelectedItem == null)
                    {
                        return;
                    }
                    DataRowView row = (DataRowView)ItemsDataGrid.SelectedItems[0];
                    ((PinnedItems)Owner).SetSelectedItem(row);
                    // Unlike the other single-selection modes, this one closes before it focuses
                    // the owner's field.
                    CloseForm();
                    ((PinnedItems)Owner).display_number_txt.Focus();
                }
                else if (Session.GetSessionVariable("ItemSelectionMode") == "PinnedItemsMultiple")
                {
                    if (ItemsDataGrid.SelectedItem == null)
                    {
                        return;
                    }
                    DataRowView row = (DataRowView)ItemsDataGrid.SelectedItems[0];
                    // Toggles the id: one already in the list is removed, otherwise it is
                    // appended. For example, clicking ids 7, 3, 7 leaves [3]. The value is
                    // converted to int and widened to long for the list.
                    if(itemIds.Contains(Convert.ToInt32(row["id"]))){
                        itemIds.Remove(Convert.ToInt32(row["id"]));
                    }
                    else
                    {
                        itemIds.Add(Convert.ToInt32(row["id"]));
                    }
                    regenerateFilledItemsString();
                    // The button is enabled even when the toggle leaves the list empty.
                    save_button.IsEnabled = true;
                }
                
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Rebuilds the shown codes from the ids in click order, with one lookup for all of them.
        /// For example, ids [7, 3] with codes A1 and B2 give "A1,B2". An empty list gives empty
        /// text.
        /// </summary>
        private void regenerateFilledItemsString()
        {
            try
            {
                var idToModelDictionary = POSSPRO_Models.Items.GetRecordsByListOfIds(itemIds);
                string newSkus = String.Empty;
                foreach(var id in itemIds)
                {

                    newSkus += idToModelDictionary[id].code + ",";
                }
                // TrimEnd removes the trailing comma left by the loop.
                selected_items.Text = newSkus.TrimEnd(',');
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }
        #endregion
        #region Controls Events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // Only the exact string "true" turns the group filter on. It is set here so the
                // first FillDataGrid call already uses it.
                filterByGroup = Session.GetFlashVariable("ItemSelectionShowSnackRestaurantAddOnGroup") == "true";
                FillDataGrid("");
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #region Search
        private void search_items_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the placeholder only while it is still there, so text the user typed is
                // kept.
                if (search_items_txt.Text == "Search...")
                {
                    search_items_txt.Text = "";
                }
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void search_items_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // The text is recorded on every key, but the grid reloads only on Return.
                items_list_search_string = search_items_txt.Text;
                if (e.Key == Key.Return)
                {
                    FillDataGrid(search_items_txt.Text);
                }
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #endregion
        #region ItemsDataGrid
        private void ItemsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // SelectRecord handles its own exceptions; this empty catch swallows anything that
                // escapes it.
                SelectRecord();
            }
            catch
            { }
        }
        private void ItemsDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try {

                // Double columns get a two-decimal number format with group separators. For
                // example, 1234.5 shows as 1,234.50 under an en-US culture.
                if (e.Column is DataGridTextColumn && e.PropertyType == typeof(Double))
                {
                    var column = e.Column as DataGridTextColumn;
                    column.Binding = new Binding(e.PropertyName) { StringFormat = "N2" };
                }
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    
        
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Removing the mode on close keeps a later opening of the window from inheriting
                // it.
                if(!String.IsNullOrEmpty(Session.GetSessionVariable("ItemSelectionMode")))
                {
                    Session.RemoveSessionVariable("ItemSelectionMode");
                }

            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void save_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The check and the disable that follows stop a repeated click from handing the
                // list over twice. The button is enabled again after closing, and also in the
                // catch block.
                if (save_button.IsEnabled)
                {
                    save_button.IsEnabled = false;
                    Session.SetFlashVariable("SaveMultiplePinnedItems", "true");
                    // The list goes into flash storage and also directly to the owner through
                    // SetMultipleItemsMode.
                    Session.SetFlashObject("ListOfSelectedPinnedItems", itemIds);
                    ((PinnedItems)Owner).SetMultipleItemsMode(
                        itemIds
                    );
                    CloseForm();
                    save_button.IsEnabled = true;
                }
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex);
                POSSPRO_Notifications.Message.Show(this, Ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                save_button.IsEnabled = true;
            }
        }

 

        #endregion

        private void edit_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Edit does the same as a double-click on the grid and also swallows any exception
                // that escapes.
                SelectRecord();
            }
            catch { }
        }
        #endregion
    }
}
