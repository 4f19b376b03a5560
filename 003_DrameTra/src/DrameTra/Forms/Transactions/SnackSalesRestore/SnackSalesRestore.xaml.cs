/*
 * A window that lists held snack and restaurant sales and lets the user restore one into the sales
 * window that owns it, or print a slip for one; its delete button only shows a notice. The
 * constructor loads a fixed set of system preferences by description, and within this window only
 * the footer image padding is read, by the print handler. On load, FillDataGrid binds the holds
 * query to the grid. While the columns are generated, RestoreDataGrid_AutoGeneratingColumn styles
 * each one, and SetDataGridHeaders then hides, sizes and titles them by position. Every handler
 * catches its own exceptions, logs them and shows them in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Microsoft.Reporting.WinForms;
using System.Data;
using LorroNia;
using DrameTra.Forms.Transactions.SalesSnackRestaurant;
using POSSPRO_Models;
using POSSPRO_Notifications;
using SolleRia;

namespace DrameTra.Forms.Transactions.SnackSalesRestore
{
    /// <summary>
    /// Interaction logic for SnackSalesRestore.xaml
    /// </summary>
    public partial class SnackSalesRestore : Window
    {
        // PREFERENCES
        Dictionary<string, SystemPreference> preferences = new Dictionary<string, SystemPreference>();

        /// <summary>
        /// If loading the preferences throws, the field keeps its empty initial dictionary, so the
        /// later preference lookup in print_btn_Click throws and is reported by that handler's
        /// catch.
        /// </summary>
        public SnackSalesRestore()
        {
            try
            {
                InitializeComponent();

                // load system preferences
                preferences = SystemPreferences.LoadRecordsByDescription(new List<string>() { "VerifonePaymentSolutionActive", "FattmerchantPaymentSolutionActive", "CreditCardRefundsAllowed", "LogSalesPayments", "GiftCardInputAllowedOnlyWithBarcodeScanner", "PrintFattmerchantReceiptOnTerminal", "OpenDrawerAfterEachSalesIfNoReceiptPrinted", "SyncPaused", "ShowInvoiceFooter", "StoreCreditOtherPaymentMethod", "FooterImageLeftPadding(pt)", "InvoiceFooterText" });
            }
            catch (Exception ex)
            {
                // For the constructor, GetCurrentMethod().Name gives ".ctor", so the message title
                // reads "POSSPRO ERROR - .ctor".
                Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        ///initializes the data grid
        public void FillDataGrid()
        {
            try
            {
                // The holds query is built with an empty first argument, and its SQL parameters
                // come back through the out variable and are passed on with it, so the grid source
                // is built from a matching query and parameter set.
                RestoreDataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.SnackSalesHolds.GetDataGridSQL("", out var parameters), true, parameters: parameters);
                // The connection is closed once the grid source has been built, before any column
                // handling touches the grid.
                DBConnect.CloseDBConnection();

                // This runs after ItemsSource is assigned because it indexes the columns generated
                // from that source.
                SetDataGridHeaders(RestoreDataGrid);

                // The title counts the loaded rows, so three holds give "Restore Sales - 3
                // Record(s)".
                restore_sales_main_lbl.Content = "Restore Sales - " + RestoreDataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Method for Setting the Header of each column and might also serve as hidding of some columns
        /// </summary>
        /// <param name="dg"></param>
        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                // Columns are addressed by position, so the query's column order must match:
                // column 0 is left as generated, column 1 is hidden and columns 2 to 8 get widths
                // and titles. With fewer than nine columns an out-of-range index throws, the rest
                // of the settings are skipped and the error is shown.
                dg.Columns[1].Visibility = Visibility.Hidden;
                dg.Columns[2].Width = 70;
                dg.Columns[2].Header = "Order #";

                dg.Columns[3].Width = 80;
                dg.Columns[3].Header = "Sales Type";

                dg.Columns[4].Width = 100;
                dg.Columns[4].Header = "Date/Time";

                dg.Columns[5].Width = 150;
                dg.Columns[5].Header = "Description";

                dg.Columns[6].Width = 150;
                dg.Columns[6].Header = "Notes";

                dg.Columns[7].Width = 100;
                dg.Columns[7].Header = "Status";

                dg.Columns[8].Width = 250;
                dg.Columns[8].Header = "Items in Sales";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Called whenever datagrid generates new columns. Adds data binding between 
        /// TextBlock elements and DataGrid columns
        /// </summary>
        /// <param name="sender">The object that invokes the function</param>
        /// <param name="e">Object containing all parameters needed to manipulate the DataGrid</param>
        private void RestoreDataGrid_AutoGeneratingColumn(object sender, System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                // The as-cast yields null for columns that are not bound columns, and those are
                // left unstyled.
                DataGridBoundColumn column = e.Column as DataGridBoundColumn;

                if (column != null)
                {
                    // Setting column binding
                    column.Binding = new Binding(e.PropertyName);

                    // Setting style of each column
                    Style myStyle = new Style(typeof(TextBlock));
                    // The default style wraps text and adds 10 units of left padding, and the
                    // property-specific branches below replace it wholesale.
                    myStyle.Setters.Add(new Setter() { Property = TextBlock.TextWrappingProperty, Value = TextWrapping.Wrap });
                    myStyle.Setters.Add(new Setter { Property = TextBlock.PaddingProperty, Value = new Thickness(10, 0, 0, 0) });
                    column.ElementStyle = myStyle;


                    // Setting style of each column (Items in Sales)
                    if (e.PropertyName == "Items in Sales")
                    {
                        // The property name here contains spaces, while the later checks use lower
                        // camel case names, so at most one of these overrides applies to a column.
                        Style myStyleItemsInSales = new Style(typeof(TextBlock));
                        myStyleItemsInSales.Setters.Add(new Setter() { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3B8F40")) });
                        myStyleItemsInSales.Setters.Add(new Setter() { Property = TextBlock.TextWrappingProperty, Value = TextWrapping.Wrap });
                        myStyleItemsInSales.Setters.Add(new Setter { Property = TextBlock.PaddingProperty, Value = new Thickness(10, 0, 0, 0) });

                        column.ElementStyle = myStyleItemsInSales;
                    }

                    // Setting style of each column (Order number)
                    if (e.PropertyName == "orderNumber" || e.PropertyName == "salesType" || e.PropertyName == "description")
                    {
                        // Order number, sales type and description get red text at size 15, and
                        // because this style replaces the default one they lose the left padding.
                        Style myStyleItemsInSales = new Style(typeof(TextBlock));
                        myStyleItemsInSales.Setters.Add(new Setter() { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ac2422")) });
                        myStyleItemsInSales.Setters.Add(new Setter() { Property = TextBlock.TextWrappingProperty, Value = TextWrapping.Wrap });
                        // The value is declared as a double because FontSize is a double property,
                        // and a boxed int would be rejected as an invalid value for that property
                        // when the style is used.
                        double mysize = 15;
                        myStyleItemsInSales.Setters.Add(new Setter() { Property = TextBlock.FontSizeProperty, Value = mysize });

                        column.ElementStyle = myStyleItemsInSales;
                    }

                    // Setting style of each column (Notes)
                    if (e.PropertyName == "notes")
                    {
                        // Notes are shown in grey, keeping the wrapping and padding of the default
                        // style.
                        Style myStyleItemsInSales = new Style(typeof(TextBlock));
                        myStyleItemsInSales.Setters.Add(new Setter() { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF878787")) });
                        myStyleItemsInSales.Setters.Add(new Setter() { Property = TextBlock.TextWrappingProperty, Value = TextWrapping.Wrap });
                        myStyleItemsInSales.Setters.Add(new Setter { Property = TextBlock.PaddingProperty, Value = new Thickness(10, 0, 0, 0) });
                        column.ElementStyle = myStyleItemsInSales;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Event for Back button which is closing the form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// On Load Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid is filled on Loaded rather than in the constructor, so query errors are
                // reported with this window as the message owner.
                FillDataGrid();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Restore Button Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void restore_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the first selected row is used, and with nothing selected the index throws
                // and the error is shown. The ID column of the row is converted to a long key.
                DataRowView rowSelected = RestoreDataGrid.SelectedItems[0] as DataRowView;
                long id = Convert.ToInt64(rowSelected["ID"]);

                // Owner must be a SalesSnackRestaurant window: any other owner throws on the cast,
                // and no owner gives null, which fails at the next call. A new sale is started
                // before FillSalesFromHold so that the hold is loaded into a sale started by
                // NewSales.
                SalesSnackRestaurant.SalesSnackRestaurant salesSnackrestaurant = (SalesSnackRestaurant.SalesSnackRestaurant)Owner;

                // initialize sales first
                salesSnackrestaurant.NewSales(false, "");

                // call sales process for restoring sales
                salesSnackrestaurant.FillSalesFromHold(id);

                // delete it on list as we restore it back to Sales
                if (POSSPRO_Models.SnackSalesHolds.DeleteRecord(id)["number_of_affected_rows"] <= 0)
                {
                    // A failed delete only raises an error toast, and the method goes on to report
                    // success and close, so the hold can stay in the list and be restored again.
                    POSSPRO_Notifications.Message.Notify("Delete Sales Hold From History Failed", "Error", ToastNotificationType.Error);
                }

                POSSPRO_Notifications.Message.Notify("Sales Restored!", "Success", ToastNotificationType.Success);

                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Delete Button Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is deleted here: the button only shows an information toast.
                POSSPRO_Notifications.Message.Notify("Sales On Hold Cannot be discarded because they are already sent to Kitchen", "Already Printed", ToastNotificationType.Information);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Print Button Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void print_btn_Click(object sender, RoutedEventArgs e)
        {
            // Like the other handlers, a missing selection, a missing preference or a print
            // error is logged and shown by the catch below.
            try
            {
            DataRowView rowSelected = RestoreDataGrid.SelectedItems[0] as DataRowView;
            // The selected row's ID is converted the same way as in the restore handler.
            long id = Convert.ToInt64(rowSelected["ID"]);

            // All payment amounts are passed as zero. The footer padding comes from the preference
            // loaded in the constructor, and a missing key or a non-numeric value throws before
            // anything is printed.
            Dictionary<string, double> detailsNum = new Dictionary<string, double>() { { "tips2_txt", 0 }, { "received_cash_txt", 0 }, { "amount_returned_txt", 0 }, { "received_check_txt", 0 }, { "received_credit_card_txt", 0 }, { "received_credit_card_fees_txt", 0 }, { "received_others_txt", 0 }, { "received_gift_card_txt", 0 }, { "eoiDisc", 0 }, { "FooterImageLeftPadding(pt)", Convert.ToDouble(preferences["FooterImageLeftPadding(pt)"].preferenceValue) } };
            // An empty extra header is passed to the receipt print.
            Dictionary<string, string> detailsWord = new Dictionary<string, string>() { { "extraHeader", "" } };

            // Print sales receipt
            SolleRia.PrintSalesFromHold.PrintSalesReceiptFromHold(id, detailsNum, detailsWord, true, false);

            // Update status
            SnackSalesHold snackSalesHold = SnackSalesHolds.LoadRecordById(id);
            // The status is loaded, changed and saved only after the print call returns, so a
            // print that throws leaves the hold's status unchanged.
            snackSalesHold.status = "Slip at Table";
            SnackSalesHolds.UpdateRecord(snackSalesHold);

            // The window closes after printing without refreshing the grid, so the new status is
            // seen only when the list is next opened.
            Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
