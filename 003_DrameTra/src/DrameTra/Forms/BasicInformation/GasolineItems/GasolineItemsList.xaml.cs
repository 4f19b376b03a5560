/*
 * Lists the gasoline items of the session's company in a data grid and opens the item form to add
 * or edit a record. On construction it clears the shared search string and enables or disables the
 * Add button from the user's permissions. On load it fills the grid with an empty search, and
 * pressing Enter in the search box refills it with the typed text. Editing, by button or
 * double-click, reads the ID of the selected row, loads that record and hands it to the form
 * opened with this window. Most handlers log caught exceptions and show their text, but the
 * double-click handler discards them silently.
 */
using LorroNia;
using EVBEVEL;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrameTra.Forms.BasicInformation.GasolineItems
{
    /// <summary>
    /// Interaction logic for GasolineItemsList.xaml
    /// </summary>
    public partial class GasolineItemsList : Window
    {
        /// <summary>
        /// Being static, this value outlives any single window and is shared by every instance of
        /// this list.
        /// </summary>
        public static string items_list_search_string = "";
        public bool IsEditEnabled = false;

        public GasolineItemsList()
        {
            try
            {
                InitializeComponent();
                // Cleared here because the static field would otherwise still hold the text from a
                // previously opened list.
                items_list_search_string = string.Empty;

                // Runs after InitializeComponent because it sets items_list_add, which exists only
                // once the XAML has loaded.
                ApplyPermissions();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// For populating the data grid with source
        /// </summary>
        public void FillDataGrid(string Search_string)
        {
            try
            {
                // C# evaluates arguments left to right, so GetDataGridSQL assigns the out variable
                // parameters before it is passed as the named argument in the same call.
                ItemsDataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.GasolineItems.GetDataGridSQL(Session.company.id, Search_string, out var parameters), parameters: parameters);
                DBConnect.CloseDBConnection();
                // The header settings use column positions from the new source; if column 1 or 4
                // is absent, the Columns indexer throws and the catch below reports it.
                SetDataGridHeaders(ItemsDataGrid);
                // For example, 12 rows give the label "Gasoline Items List - 12 Record(s)".
                items_form_lbl.Content = "Gasoline Items List - " + ItemsDataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// For setting the data grid headers; only the columns you want to display as well as in what order
        /// The column id numbers start with 0
        /// </summary>
        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                // set column 1 as the ID column
                dg.Columns[1].Header = "ID";
                dg.Columns[1].IsReadOnly = true;
                // The column is only hidden, so each DataRowView still carries the ID that
                // EditSelectedRecord reads.
                dg.Columns[1].Visibility = Visibility.Collapsed;

                // set column 4 as the description column
                dg.Columns[4].Header = "Description";
                dg.Columns[4].Width = 250;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// For editing the selected record in the data grid
        /// </summary>
        private void EditSelectedRecord()
        {
            try
            {
                // With nothing selected there is nothing to edit; with several rows selected, only
                // the first in SelectedItems is used.
                if (ItemsDataGrid.SelectedItem == null)
                    return;

                // The cast requires the grid's items to be DataRowView objects; anything else
                // throws and is reported by the catch.
                DataRowView row_selected = (DataRowView)ItemsDataGrid.SelectedItems[0];
                string id = row_selected["ID"].ToString();

                // Convert.ToInt64 throws when the ID text is not a whole number, which also ends
                // in the catch.
                GasolineItem record = POSSPRO_Models.GasolineItems.LoadRecordById(Convert.ToInt64(id));

                // The result is dynamic, so a missing gasoline_item_id or FillFormRecord member
                // fails only at run time. The id is set first, then the loaded record is passed
                // in.
                dynamic itemForm = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.GasolineItems.GasolineItems", this);
                itemForm.gasoline_item_id = record.id;
                itemForm.FillFormRecord(record);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Mask controls per access rights
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                // Loads this user's permission records for the gasoline_items area, which are then
                // searched for the specific actions.
                var permission_records = UserPermissions.LoadRecordsByUserIdandAction("gasoline_items", 0);

                // ADD
                bool can_add = SolleRia.permissions.SearchForPermission(permission_records, "gasoline_items", "add");
                // Add is enabled only when the search returns true.
                if (can_add == false)
                {
                    items_list_add.IsEnabled = false;
                }
                else
                {
                    items_list_add.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        private void items_list_add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the same form as editing, but sets no id and passes no record.
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.GasolineItems.GasolineItems", this);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        private void items_list_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The owner is made enabled and focusable again and brought forward, so that it
                // can take input after this list closes.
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
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty search string loads the full list on first display.
                FillDataGrid("");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        private void search_items_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the exact placeholder text is cleared, so text the user has already typed
                // stays when the box regains focus.
                if (search_items_txt.Text == "Search...")
                {
                    search_items_txt.Text = "";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        private void search_items_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // The shared string follows every keystroke, but the grid is reloaded only when
                // Return is pressed.
                items_list_search_string = search_items_txt.Text;
                if (e.Key == Key.Return)
                {
                    FillDataGrid(search_items_txt.Text);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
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
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        private void ItemsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Any exception here is discarded without logging or a message, unlike the Edit
                // button path.
                EditSelectedRecord();
            }
            catch
            { }
        }

        private void ItemsDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                if (e.Column is DataGridTextColumn column && e.PropertyType == typeof(double))
                {
                    // N2 shows two decimals with group separators, so 1234.5 appears as 1,234.50
                    // in an en-US culture.
                    column.Binding = new System.Windows.Data.Binding(e.PropertyName) { StringFormat = "N2" };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), string.Format("POSSPRO ERROR - {0}", MethodBase.GetCurrentMethod().Name));
            }
        }

        private void ItemsDataGrid_AutoGeneratingColumn_1(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
        }
    }
}
