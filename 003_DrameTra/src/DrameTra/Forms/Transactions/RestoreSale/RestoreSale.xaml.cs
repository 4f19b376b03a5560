/*
 * A WPF window that lists held sales for the current company and either restores a chosen one into
 * the owning Sales form or deletes it. When the window loads, a DataGrid is filled from SQL built
 * for Session.company.id, and the selected row's ID column keys every later load and delete.
 * Restoring clears the owner sale, loads the header, its detail lines and its non-scannable items
 * into the owner, and then removes the hold records and closes. Deleting asks for confirmation,
 * removes the hold records and reloads the grid. A static flag stops a second restore from
 * starting while one is already in progress.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace DrameTra.Forms.Transactions.RestoreSale
{
    public partial class RestoreSale : Window
    {
        public static long sales_payment_client_id = 0;
        public static long sales_number = 0;
        public static string sales_date = "";
        public static string sales_time = "";
        public static string sales_payment_client_name = "";
        public static double sales_payment_total = 0;
        public static double sales_payment_discount = 0;
        public static double sales_payment_tips1 = 0;
        public static double sales_payment_total_after_discount = 0;
        public static double sales_payment_tax = 0;
        public static double sales_payment_general_total = 0;

        public static long header_id = 0;

        /// <summary>
        /// Static, so it is shared by every RestoreSale instance. The constructor sets it to false,
        /// and restore_btn_Click sets it while a restore is running and clears it on every exit
        /// path.
        /// </summary>
        public static bool restoreStarted = false;

        public RestoreSale()
        {
            try
            {
                InitializeComponent();

                restoreStarted = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Loads the grid, closes the shared DB connection after the source is built, then adjusts
        /// the columns and writes the record count into the title label. With no held sales the
        /// label reads "Restore Sales - 0 Record(s)".
        /// </summary>
        public void FillDataGrid()
        {
            try
            {
                RestoreDataGrid.ItemsSource = (IEnumerable)DBConnect.GenerateDataGridSource(RestoreSales.GetDataGridSQL(Session.company.id), true);
                DBConnect.CloseDBConnection();

                SetDataGridHeaders(RestoreDataGrid);

                restore_sales_main_lbl.Content = "Restore Sales - " + RestoreDataGrid.Items.Count.ToString() + " Record(s)";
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
                // Column positions depend on the column order the SQL returns. If there are fewer
                // than seven columns, an index here throws and the catch reports it.
                dg.Columns[1].Visibility = Visibility.Collapsed;
                dg.Columns[2].Width = 150;
                dg.Columns[6].Width = 200;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void sales_payment_back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Fills the grid when the window loads, so Owner and the session must already be set by
        /// then.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FillDataGrid();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Applies one held sale to the owner in a fixed order: NewSales first, then the client,
        /// the detail lines, the non-scannable items and the discount and tips fields. After that
        /// it deletes the hold records and closes. A click that arrives while restoreStarted is
        /// true does nothing.
        /// </summary>
        private void restore_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(!restoreStarted)
                {
                    restoreStarted = true;

                    // With no row selected the owner's sale is left as it is.
                    if (RestoreDataGrid.SelectedItem == null)
                    {
                        // The flag is cleared on this early return so a later click can start a
                        // restore.
                        restoreStarted = false;
                        return;
                    }

                    ((Sales.Sales)Owner).NewSales(false, true);

                    DataRowView row_view = (DataRowView)RestoreDataGrid.SelectedItems[0];
                    string id = row_view["ID"].ToString();

                    // The header supplies the client ID and the discount and tips values. The
                    // detail and non-scannable item lists are loaded by the same header ID.
                    SalesHeaderHold sales_header = SalesHeadersHold.LoadRecordByID(Convert.ToInt64(id));
                    ((Sales.Sales)Owner).SelectClient(sales_header.cashClient_id);

                    List<SalesDetailHold> filesDetails = SalesDetailsHold.LoadDetailsByHeaderID(id: Convert.ToInt64(id));
                    ((Sales.Sales)Owner).SetDatagridSourceFromHold(filesDetails);

                    List<SalesDetailNonScannableItemHold> nsi = SalesDetailNonScannableItemsHold.LoadDetailsByHeaderID(id: Convert.ToInt64(id));
                    ((Sales.Sales)Owner).SetNonScannableItemsListFromHold(nsi);

                    ((Sales.Sales)Owner).discount_txt.Text = sales_header.eoiDiscount.ToString("N2");
                    ((Sales.Sales)Owner).tips1_txt.Text = sales_header.clientBalanceRisk.ToString("N2");

                    // Detail rows are deleted before the header row with the same ID. A result of
                    // zero or fewer affected rows only shows an error toast and does not stop the
                    // restore.
                    if (SalesDetailsHold.DeleteRecord(Convert.ToInt64(id))["number_of_affected_rows"] <= 0)
                        Message.Notify("Delete Details Operation From History Failed", "Error", ToastNotificationType.Error);

                    if (SalesHeadersHold.DeleteRecord(Convert.ToInt64(id))["number_of_affected_rows"] <= 0)
                        Message.Notify("Delete Header Operation From History Failed", "Error", ToastNotificationType.Error);
                    else
                        Message.Notify("Deleted From History!", "Success", (ToastNotificationType)ToastNotificationType.Success);

                    // Shown after the delete steps whatever their outcome, because those steps
                    // only notify on failure.
                    Message.Notify("Sales Restored!", "Success", (ToastNotificationType)ToastNotificationType.Success);

                    restoreStarted = false;

                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                // Clearing the flag here means a failed restore does not block later attempts.
                restoreStarted = false;
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Does nothing with no selection or if the user declines the confirmation. Otherwise it
        /// deletes the non-scannable items, details and header for the selected ID in that order,
        /// then reloads the grid so the count label is updated.
        /// </summary>
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (RestoreDataGrid.SelectedItem == null)
                {
                    return;
                }

                if (!Message.UserValidatedAction("Are you sure you want to delete?", this))
                {
                    return;
                }

                DataRowView row_view = (DataRowView)RestoreDataGrid.SelectedItems[0];
                string id = row_view["ID"].ToString();

                // The result of this delete is not checked, unlike the two deletes after it.
                SalesDetailNonScannableItemsHold.DeleteRecord(Convert.ToInt64(id));
                if (SalesDetailsHold.DeleteRecord(Convert.ToInt64(id))["number_of_affected_rows"] <= 0)
                    Message.Notify("Delete Details Operation From History Failed", "Error", ToastNotificationType.Error);

                if (SalesHeadersHold.DeleteRecord(Convert.ToInt64(id))["number_of_affected_rows"] <= 0)
                    Message.Notify("Delete Header Operation From History Failed", "Error", ToastNotificationType.Error);
                
                FillDataGrid();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Runs for each generated column. Every text column gets wrapping text, and only the
        /// column whose header equals "Sales Total " plus the primary currency's nativeDescription
        /// is made dark red, bold, centered and formatted with N2.
        /// </summary>
        private void RestoreDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                // The as cast gives null for columns that are not text columns, and setting
                // ElementStyle on it then throws into the catch below.
                var dataGridTextColumn = e.Column as DataGridTextColumn;

                //General fields
                Style textBlockStyle = new Style(typeof(TextBlock));
                textBlockStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));

                //Formatting Histroy Datagrid
                if (e.Column.Header.ToString() == "Sales Total " + Session.primary_currency.nativeDescription)
                {
                    dataGridTextColumn.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkRed);
                    dataGridTextColumn.FontWeight = FontWeights.Bold;
                    // The binding is replaced so the total shows with two decimals, such as 1234.5
                    // as 1,234.50.
                    dataGridTextColumn.Binding = new System.Windows.Data.Binding(e.PropertyName) { StringFormat = "{0:N2}" };

                    Style textBlockStyle2 = new Style(typeof(TextBlock));
                    textBlockStyle2.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                    textBlockStyle2.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));

                    dataGridTextColumn.ElementStyle = textBlockStyle2;
                }
                else
                {
                    // Non-total columns keep the default alignment and only get wrapping text.
                    dataGridTextColumn.ElementStyle = textBlockStyle;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
