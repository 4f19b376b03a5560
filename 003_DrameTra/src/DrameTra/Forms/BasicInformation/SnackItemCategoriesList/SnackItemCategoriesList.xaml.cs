/*
 * Lists snack item categories and opens the SnackItemCategories maintenance form to add or edit
 * one. The add button needs the "items_and_categories" add permission and also a session where
 * Session._POSMaster is true; in other sessions the list label marks the data as mirrored.
 * Window_Loaded fills the grid with an empty search string, and Enter in the search box refills
 * it. Each fill sets the column headers by position and shows the row count. Editing loads the
 * record for the selected row's ID and hands it to the form through SetRecordId and then
 * FillFormRecord.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolleRia;
using DrameTra.Forms.BasicInformation.SnackItemCategories;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;

namespace DrameTra.Forms.BasicInformation.SnackItemCategoriesList
{
    /// <summary>
    /// Interaction logic for SnackItemCategoriesList.xaml
    /// </summary>
    public partial class SnackItemCategoriesList : Window
    {
        /// <summary>
        /// Shared across all instances of this window. The constructor resets it, and it is
        /// rewritten on every key release in the search box, whether or not the grid was refreshed.
        /// </summary>
        public static string list_search_string = "";
        public SnackItemCategoriesList()
        {
            try
            {
                // Must precede ApplyPermissions, which reads list_add; that field exists only once
                // the XAML is loaded.
                InitializeComponent();
                list_search_string = string.Empty;
                ApplyPermissions();
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        //PRIVATE FUNCTIONS
        public void FillDataGrid(string searchString)
        {
            try
            {
                DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.SnackItemCategories.GetDataGridSQL(searchString));
                DBConnect.CloseDBConnection();
                SetDataGridHeaders(DataGrid);
                // When Session._POSMaster is false the label gains a suffix, for example
                // "Categories List - 4 Record(s) - MIRRORRED FROM SOURCE". On a master session it
                // ends at "Record(s)".
                form_lbl.Content = "Categories List - " + DataGrid.Items.Count + " Record(s)" + (Session._POSMaster ? "" : " - MIRRORRED FROM SOURCE");
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Sets headers for columns 1 to 5 by index and makes them read-only; column 0 is
        /// untouched. ID is collapsed yet remains in each row's data. Only Description gets a fixed
        /// width of 250, and the other visible columns keep their generated widths. A source with
        /// fewer than six columns throws on indexing, which the catch reports.
        /// </summary>
        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                dg.Columns[1].Header = "ID";
                dg.Columns[1].IsReadOnly = true;
                dg.Columns[1].Visibility = Visibility.Collapsed;
                dg.Columns[2].Header = "Description";
                dg.Columns[2].IsReadOnly = true;
                dg.Columns[2].Width = 250;
                dg.Columns[3].Header = "On Screen Order";
                dg.Columns[3].IsReadOnly = true;
                dg.Columns[4].Header = "No. of Defined Items";
                dg.Columns[4].IsReadOnly = true;
                dg.Columns[5].Header = "No. of Defined AddOns";
                dg.Columns[5].IsReadOnly = true;
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void EditSelectedRecord()
        {
            try
            {
                // Returns without any message when no row is selected.
                if (DataGrid.SelectedItem == null)
                {
                    return;
                }
                else
                {
                    //Get the ID and Load the record
                    System.Data.DataRowView dataRowView = (System.Data.DataRowView)DataGrid.SelectedItems[0];
                    // The ID comes from the DataRowView itself, so hiding its column has no effect
                    // here. When several rows are selected, only SelectedItems[0] is used.
                    string id_string = dataRowView["ID"].ToString();
                    SnackItemCategory record = POSSPRO_Models.SnackItemCategories.LoadRecordById(Convert.ToInt64(id_string));
                    //Show the Maintenance Form
                    SnackItemCategories.SnackItemCategories frm = (SnackItemCategories.SnackItemCategories)EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategories.SnackItemCategories", this, true, false);
                    // The cast on the line above throws InvalidCastException if OpenForm returns
                    // another type, and the catch reports it. Otherwise the id is set before the
                    // record's values are filled in.
                    frm.SetRecordId(record.id);
                    frm.FillFormRecord(record);
                }
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        
        private void ApplyPermissions()
        {
            try
            {
                // Permissions for the "items_and_categories" area; only its "add" right is
                // consulted below.
                List<UserPermission> permissions = UserPermissions.LoadRecordsByUserIdandAction("items_and_categories", 0);
                bool canAdd = permissions.SearchForPermission("items_and_categories", "add");
                if (canAdd == false) { list_add.IsEnabled = false; } else { list_add.IsEnabled = true; };
                // Runs after the permission check, so a non-master session always ends with adding
                // disabled, whatever the permission says.
                if (!Session._POSMaster) { list_add.IsEnabled = false; };
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        //EVENTS
        private void list_add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Show the Maintenance Form
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SnackItemCategories.SnackItemCategories", this, true, false);
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void list_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes first, then restores the owner if there is one: re-enabled, made
                // focusable, shown and focused.
                Close();
                if(Owner != null)
                {
                    Owner.IsEnabled = true;
                    Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses an empty search string on first load. The search box text is not read here,
                // so anything typed before loading only applies after Enter.
                FillDataGrid("");
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void search_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes the "Search..." placeholder on focus; any other text stays as typed.
                if(search_txt.Text == "Search...")
                {
                    search_txt.Text = "";
                }
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void search_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                list_search_string = search_txt.Text;
                // Only Enter requeries the grid; other keys just record the text in
                // list_search_string.
                if (e.Key == Key.Enter)
                {
                    FillDataGrid(search_txt.Text);
                }
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        private void edit_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSelectedRecord();
            }
            catch (Exception msg)
            {
                Log.LogError(msg);
                Message.Show(this, msg.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// MouseDoubleClick fires anywhere on the grid, headers included, so a double-click there
        /// still opens the selected row if one exists. Errors here are ignored, while
        /// EditSelectedRecord reports its own.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                EditSelectedRecord();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Double-typed columns get "N2" formatting, so 2.5 shows as "2.50". Columns of any other
        /// type keep their generated binding.
        /// </summary>
        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.Column is DataGridTextColumn && e.PropertyType == typeof(double))
            {
                ((DataGridTextColumn)e.Column).Binding = new System.Windows.Data.Binding(e.PropertyName) { StringFormat = "N2" };
            }
        }
    }
}
