/*
 * Shows gasoline pump nozzle records in a grid, filters them by a search string and opens a
 * separate editing form to add or change a record. The constructor builds the UI, clears the
 * shared static search string and sets the add button from the user's permissions. The grid is
 * first filled on Loaded with an empty search, and pressing Return in the search box refills it.
 * The edit button or a double-click opens the selected row's record in the editing form. Most
 * methods catch exceptions, log them and show the full exception text in an error message box.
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
using static LorroNia.Log;
using static POSSPRO_Models.GasolinePumps;

namespace DrameTra.Forms.BasicInformation.GasolinePumps
{
    /// <summary>
    /// Interaction logic for GasolinePumpsList.xaml
    /// </summary>
    public partial class GasolinePumpsList : Window
    {
        public GasolinePumpsList()
        {
            try
            {
                this.InitializeComponent();

                // The field is static and shared by every instance of this window, so resetting it
                // here drops any text left by an earlier instance.
                items_list_search_string = string.Empty;

                // This must come after InitializeComponent, because add_btn exists only once the
                // XAML has been loaded.
                this.ApplyPermissions();
            }
            catch (Exception ex)
            {
                LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Written on every key release in the search box, so it holds the latest typed text even
        /// when Return was never pressed.
        /// </summary>
        public static string items_list_search_string = "";
        public bool IsEditEnabled = false;

        public void FillDataGrid(string Search_string)
        {
            try
            {
                // The search text and the current POS id build the query, and its result becomes
                // the grid's source; the connection is closed straight after.
                DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.GasolinePumps.GetDataGridSQL(Search_string, Session.settings.pos_id));
                DBConnect.CloseDBConnection();

                SetDataGridHeaders(DataGrid);

                // The count is read from the grid after binding; for example, 12 rows give
                // "Gasoline Pumps - Nozzles List - 12 Record(s)".
                items_form_lbl.Content = "Gasoline Pumps - Nozzles List - " + DataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void SetDataGridHeaders(System.Windows.Controls.DataGrid dg)
        {
            try
            {
                // headers
                dg.Columns[1].Header = "id";
                dg.Columns[1].IsReadOnly = true;
                dg.Columns[1].Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void EditSelectedRecord()
        {
            try
            {
                // With no selection, nothing happens and no message is shown.
                if (DataGrid.SelectedItem == null)
                {
                    return;
                }

                // Only the first selected row is used, and the cast assumes the grid's items are
                // DataRowView rows.
                System.Data.DataRowView rows = (System.Data.DataRowView)DataGrid.SelectedItems[0];

                string RecordID = rows["ID"].ToString();
                // Convert.ToInt64 throws if the ID cell is not numeric, and the catch below shows
                // that error.
                GasolinePump rec = LoadRecordById(Convert.ToInt64(RecordID));

                // The form is found by its full type name and held as dynamic, so gasoline_pump_id
                // and FillFormRecord are bound at run time; a missing member throws here.
                dynamic new_form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.GasolinePumps.GasolinePumps", this);
                new_form.gasoline_pump_id = rec.id;
                new_form.FillFormRecord(rec);
            }
            catch (Exception ex)
            {
                LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ApplyPermissions()
        {
            try
            {
                List<POSSPRO_Models.UserPermission> p = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction("gasoline_pumps_nozzles");

                // Only the "add" right is checked; it alone decides whether the add button is
                // enabled.
                if (permissions.SearchForPermission(p, "gasoline_pumps_nozzles", "add") == false)
                {
                    this.add_btn.IsEnabled = false;
                }
                else
                {
                    this.add_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void add_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A disabled button ends the handler, and disabling it while the form opens stops
                // a second click from opening another form.
                if (this.add_btn.IsEnabled == true)
                {
                    this.add_btn.IsEnabled = false;

                    dynamic new_form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.GasolinePumps.GasolinePumps", this);

                    this.add_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                // Re-enables the button after a failure too; otherwise it would stay disabled.
                this.add_btn.IsEnabled = true;
            }
        }

        private void items_list_back_Click(object sender, RoutedEventArgs e)
        {
            try {
                this.Close();

                // After this window closes, its owner is enabled, made focusable, shown and
                // focused so that control returns to it.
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
                LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.FillDataGrid("");
            }
            catch (Exception ex)
            {
                LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void search_items_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try {
                // The placeholder is cleared only when the text is exactly "Search...", so real
                // search text is kept.
                if (this.search_items_txt.Text == "Search...")
                {
                    this.search_items_txt.Text = "";
                }
            }
            catch (Exception ex)
            {
                LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void search_items_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                items_list_search_string = this.search_items_txt.Text;

                // Only Return runs the query; other keys just update the stored search string.
                if (e.Key == Key.Return)
                {
                    this.FillDataGrid(this.search_items_txt.Text);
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
                LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ItemsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // EditSelectedRecord catches its own errors, and any exception that still reaches
                // here is dropped with no message.
                this.EditSelectedRecord();
            }
            catch
            {

            }
        }

        private void DataGrid_AutoGeneratingColumn(object sender,
                                  DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.Column is DataGridTextColumn && e.PropertyType == typeof(Double))
            {
                DataGridTextColumn column = e.Column as DataGridTextColumn;
                column.Binding = new Binding(e.PropertyName) { StringFormat = "N2" };
            }
        }
    }
}
