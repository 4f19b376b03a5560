/*
 * Lists the current company's sales discounts in a grid and opens the single-discount window to
 * add or edit one. The grid is filled on load and again when Return is pressed in the search box,
 * from SQL built with the company id and the search text. The discount window calls FillDataGrid
 * on this window after it saves or deletes. The static search text is updated on every key press,
 * so the discount window can reuse the last filter. Add is enabled from the user's sales_discounts
 * add permission.
 */
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Reflection;

using System.Windows.Documents;

namespace DrameTra.Forms.BasicInformation.SalesDiscountsList
{
    /// <summary>
    /// Interaction logic for SalesDiscountsList.xaml
    /// </summary>
    public partial class SalesDiscountsList : Window
    {
        /// <summary>
        /// Static so that the discount window can read it on load. It is reset to empty each time a
        /// list window is created.
        /// </summary>
        public static string list_search_string = "";

        public bool IsEditEnabled = false;

        public SalesDiscountsList()
        {
            try
            {
                InitializeComponent();
                list_search_string = string.Empty;
                ApplyPermissions();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        public void FillDataGrid(string Search_string)
        {
            try
            {
                // Builds the grid source from SQL filtered by the session company and the search
                // text. Columns are generated from the result and formatted in
                // ItemsDataGrid_AutoGeneratingColumn.
                DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.SalesDiscounts.GetDataGridSQL(Session.company.id, Search_string), true, false, "");
                DBConnect.CloseDBConnection();

                // Headers are set again after every refill because a new ItemsSource produces a
                // fresh set of generated columns.
                SetDataGridHeaders(DataGrid);

                // For example, three rows show "Sales Discounts List - 3 Record(s)".
                form_lbl.Content = "Sales Discounts List - " + DataGrid.Items.Count.ToString() + " Record(s)";
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                // Column 0 from the query keeps its generated header. ID and company_id stay in
                // the row but are hidden, and EditSelectedRecord reads ID back from the row.
                dg.Columns[1].Header = "ID";
                dg.Columns[1].IsReadOnly = true;
                dg.Columns[1].Visibility = Visibility.Collapsed;

                dg.Columns[2].Header = "company_id";
                dg.Columns[2].IsReadOnly = true;
                dg.Columns[2].Visibility = Visibility.Collapsed;

                dg.Columns[3].Header = "Discount";
                dg.Columns[3].Width = 250;
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void EditSelectedRecord()
        {
            try
            {
                // With no selection, both the edit button and a double-click do nothing.
                if (DataGrid.SelectedItem == null)
                {
                    return;
                }

                // Rows are DataRowView objects because the source is a data table. Only the first
                // selected row is opened.
                System.Data.DataRowView dataRow = (System.Data.DataRowView)DataGrid.SelectedItems[0];
                string selected_id = dataRow["ID"].ToString();

                POSSPRO_Models.SalesDiscount itm = POSSPRO_Models.SalesDiscounts.LoadRecordById(Convert.ToInt64(selected_id));

                // dynamic lets this code reach the opened window's public discount_id and
                // FillFormRecord without a cast. discount_id must be set first, so that the
                // permission check in FillFormRecord runs in edit mode.
                dynamic newForm = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SalesDiscounts.SalesDiscounts", this);
                newForm.discount_id = itm.id;
                newForm.FillFormRecord((POSSPRO_Models.SalesDiscount)itm);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }

        }

        private void ApplyPermissions()
        {
            try
            {
                // Only the add permission matters here, because editing and deleting are governed
                // inside the discount window.
                List<UserPermission> user_permissions = UserPermissions.LoadRecordsByUserIdandAction("sales_discounts");
                bool add_permission = permissions.SearchForPermission(user_permissions, "sales_discounts", "add");

                if (!add_permission)
                {
                    list_add.IsEnabled = false;
                }

                else
                {
                    list_add.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void items_list_add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // discount_id is left at 0, so the opened form works in add mode.
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SalesDiscounts.SalesDiscounts", this);
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void items_list_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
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
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

      

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loads all rows with an empty search the first time the window is shown.
                FillDataGrid("");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void search_items_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the placeholder text when the box gets focus, so the placeholder itself
                // is never searched for.
                if (search_txt.Text == "Search...")
                {
                    search_txt.Text = "";
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void search_items_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Stored on every key so that the discount window sees the current text. The grid
                // itself reloads only on Return.
                list_search_string = search_txt.Text;

                if (e.Key == Key.Return)
                {

                    FillDataGrid(search_txt.Text);

                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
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
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }

        }

        private void ItemsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                EditSelectedRecord();
            }

            catch
            {
                //do nothing just let it cancel
            }
        }

        private void ItemsDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                //our source is a Datatable so the autogenerated columns are of type DataGridTextColumn
                DataGridTextColumn column = e.Column as DataGridTextColumn;
                // Only double columns get the "N2" format, so 7.5 shows as "7.50". Columns of
                // other types keep their default binding.
                if (column != null && e.PropertyType == typeof(double))
                {
                    //Here set the StringFormat property to show only two decimals
                    column.Binding = new Binding(e.PropertyName) { StringFormat = "N2" };
                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

    }
}
