using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Data;
using LorroNia;
using EVBEVEL;
using SolleRia;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace DrameTra.Forms.BasicInformation.SalesTypes
{
    /// <summary>
    /// Interaction logic for SalesTypesList.xaml
    /// </summary>
    public partial class SalesTypesList : Window
    {
        /// <summary>
        /// Holds the search box text as typed. Because it is static, one value is shared by every
        /// instance of this window and outlives each of them.
        /// </summary>
        public static string list_search_string = "";

        #region "Constructor"

        public SalesTypesList()
        {
            try
            {
                InitializeComponent();
                // Cleared so a new window does not start with text typed into an earlier instance.
                list_search_string = string.Empty;
                // Runs after InitializeComponent because it sets the add button, which only exists
                // once the XAML has been loaded.
                ApplyPermissions();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #endregion

        #region "Functions"

        public void FillDataGrid(string searchString)
        {
            try
            {
                // The SQL comes from the model class for the given search text. The grid generates
                // its columns from the returned source.
                DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.SalesTypes.GetDataGridSQL(searchString), true, false, "");
                // The connection is closed once the grid source has been produced, before the
                // columns are relabelled.
                DBConnect.CloseDBConnection();

                // Must follow the ItemsSource assignment, since the columns it changes are
                // generated from that source.
                SetDataGridHeaders(DataGrid);

                // Shows the number of rows the current search returned, so three matches end the
                // label with "3 Record(s)".
                form_lbl.Content = "Printer Setup List - " + DataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Columns are addressed by position. Index 0 is left as generated, 1 holds the ID and 2
        /// and 3 are shown. A result with fewer than four columns throws here, and the catch
        /// reports it.
        /// </summary>
        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                dg.Columns[1].Header = "ID";
                dg.Columns[1].IsReadOnly = true;
                // The ID column is hidden but stays in each row, so EditSelectedRecord can still
                // read it by name.
                dg.Columns[1].Visibility = Visibility.Collapsed;

                dg.Columns[2].Header = "Description";
                dg.Columns[2].IsReadOnly = true;
                dg.Columns[2].Width = 300;

                dg.Columns[3].Header = "Default Selection";
                dg.Columns[3].IsReadOnly = true;
                dg.Columns[3].Width = 150;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void EditSelectedRecord()
        {
            try
            {
                // With no row selected, nothing happens.
                if (DataGrid.SelectedItem == null)
                    return;

                // Only the first selected row is edited, even if several are selected.
                DataRowView drv = (DataRowView)DataGrid.SelectedItems[0];
                string id = drv["ID"].ToString();

                // The ID text is converted to a long. A non-numeric value throws, and the catch
                // below reports it.
                SalesType st = POSSPRO_Models.SalesTypes.LoadRecordById(Convert.ToInt64(id));

                // The opened form is used as a SalesTypes window, so its record id and fields can
                // be set on it directly.
                SalesTypes form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SalesTypes.SalesTypes", this, false, false);
                // The id is taken from the loaded record, not from the grid text.
                form.record_id = st.id;
                form.FillFormRecord(st);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion 

        #region "Permissions"

        private void ApplyPermissions()
        {
            try
            {
                // Only the add button is gated here. Its enabled state follows whether an "add"
                // entry for sales types is found in the loaded permissions.
                List<UserPermission> per = UserPermissions.LoadRecordsByUserIdandAction("sales_types", 0);

                bool blAdd = permissions.SearchForPermission(per, "sales_types", "add");
                if (blAdd == false)
                    this.list_add.IsEnabled = false;
                else
                    this.list_add.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

     
        #endregion 

        #region "Control Events" "

        private void list_add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the form without a record, so it starts empty for a new entry.
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.SalesTypes.SalesTypes", this, false, false);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void list_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After this window closes, its owner, if there is one, is re-enabled, made
                // focusable, shown and given focus.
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
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FillDataGrid("");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void search_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the text only when it is exactly the "Search..." placeholder, so text the
                // user typed is kept.
                if (search_txt.Text == "Search...")
                    search_txt.Text = "";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void search_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Every key updates the stored text, but only Return runs a query. Typing "cash"
                // and then pressing Enter fills the grid with the results for "cash".
                list_search_string = search_txt.Text;
                if (e.Key == Key.Return)
                    FillDataGrid(search_txt.Text);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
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
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Unlike the other handlers, errors here are swallowed with no log entry or
                // message.
                EditSelectedRecord();
            }
            catch { }
        }

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var dataGridTextColumn = e.Column as DataGridTextColumn;

            // Only double columns get the N2 format, so 1234.5 shows with two decimals in the
            // current culture's number style. Other columns keep their generated binding.
            if (dataGridTextColumn != null && (e.PropertyType == typeof(double)))
            {
                dataGridTextColumn.Binding = new System.Windows.Data.Binding(e.PropertyName) { StringFormat = "N2" };
            }
        }

        #endregion
    }

}
