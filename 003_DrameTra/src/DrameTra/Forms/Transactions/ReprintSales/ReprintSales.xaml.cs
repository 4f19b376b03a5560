/*
 * Shows one day's sales in a grid and lets the user pick a sale by number, then reprint, view or
 * void it. The constructor loads preferences and permissions. Window_Loaded then calls SetDate
 * with today, which stores the database-format date in reprintDate and fills the grid through a
 * query limited by the "see all employees" permission. Selecting a row copies its number into
 * sales_number_txt. Print, view and void each reload the header by number and date, and each runs
 * the shift-ownership check in IsSalesVisibleToCurrentUser; void passes that result on rather than
 * stopping. In snack-restaurant installations, printing keeps the header in salesHeaderSelected
 * and swaps the grid for buttons built at runtime: register receipt, one per enabled printer, and
 * back. Kitchen receipts are built as local RDLC reports and printed on a background task.
 */
#pragma warning disable CS1591
#pragma warning disable SYSLIB0003
#pragma warning disable SYSLIB0004

using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Reporting.WinForms;

namespace DrameTra.Forms.Transactions.ReprintSales
{
    /// <summary>
    /// Interaction logic for ReprintSales.xaml
    /// </summary>
    public partial class ReprintSales : Window
    {
        /// <summary>
        /// Current day in the form made by ToDBDateTime, which Previous/Next parse back with
        /// "yyyy-MM-dd". It is empty until SetDate runs, so the day-stepping buttons depend on
        /// Window_Loaded having called SetDate first.
        /// </summary>
        private string reprintDate = "";

        /// <summary>
        /// Permission list read by ApplyPermissions, UpdateNotice, FillDataGrid and
        /// IsSalesVisibleToCurrentUser. It is set once in the constructor and never reloaded while
        /// the window is open.
        /// </summary>
        private List<POSSPRO_Models.UserPermission> permissions = new List<POSSPRO_Models.UserPermission>();
        /// <summary>
        /// Starts as an empty header. Only the snack-restaurant branch of
        /// PrintSalesReceiptAndKitchenReceipts replaces it, and the kitchen and register button
        /// handlers read it later.
        /// </summary>
        private POSSPRO_Models.SalesHeader salesHeaderSelected = new POSSPRO_Models.SalesHeader();
        /// <summary>
        /// Preferences keyed by description, handed unchanged to the register receipt printer in
        /// both printing paths.
        /// </summary>
        private Dictionary<string, POSSPRO_Models.SystemPreference> preferences = new Dictionary<string, POSSPRO_Models.SystemPreference>();

        //Methods

        #region Constructor

        public ReprintSales()
        {
            // InitializeComponent has to run first, because UpdateNotice and ApplyPermissions
            // write to notice_lbl and void_btn, which the XAML creates.
            try
            {
                //Load XAML Configurations
                this.InitializeComponent();

                //load system preference
                preferences = POSSPRO_Models.SystemPreferences.LoadRecordsByDescription(new List<string>() {"VerifonePaymentSolutionActive",
                                                                                                    "FooterImageLeftPadding(pt)",
                                                                                                    "ShowInvoiceFooter",
                                                                                                    "InvoiceFooterText"});


                //Load Permissions
                List<POSSPRO_Models.UserPermission> salesPermissions = LorroNia.Session.GetFlashObject("salesPermissions");
                // A permission list left in the session as a flash object is preferred. Only when
                // it is null is the list loaded from the database for the two listed actions. This
                // must finish before the two calls below, which both read permissions.
                permissions = (salesPermissions != null ? salesPermissions : POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction("pos_manager, reprint_sales", 0L));

                // This notice text is temporary: FillDataGrid overwrites notice_lbl with its own
                // wording when the grid is first filled on load.
                UpdateNotice();
                ApplyPermissions();
            }
            catch (Exception ex)
            {
                // Every method in this window uses this same catch: it logs the exception and then
                // shows its full text in an error dialog titled with the failing method's name.
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion

        #region Permissions

        private void ApplyPermissions()
        {
            try
            {
                // The void button is enabled only when the reprint_sales action grants
                // void_return_sales. Otherwise it stays disabled for the life of the window.
                void_btn.IsEnabled = SolleRia.permissions.SearchForPermission(permissions, "reprint_sales", "void_return_sales");
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void UpdateNotice()
        {
            try
            {
                // The same permission key is checked again in FillDataGrid and
                // IsSalesVisibleToCurrentUser, so the notice, the grid contents and the per-sale
                // check all follow one rule.
                bool seeAll = SolleRia.permissions.SearchForPermission(permissions, "pos_manager", "view_sales_from_shifts_for_all_employees_in_reprint_sales");

                if (seeAll)
                {
                    notice_lbl.Text = "Sales from shifts belonging to ALL USERS are showing";
                }
                else
                {
                    notice_lbl.Text = "Only sales from shifts belonging to the user " + LorroNia.Session.GetSessionVariable("username") + " are showing";
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        #endregion

        #region Events

        #region Window

        /// <summary>
        /// Turns one DateTime into two strings. The database form goes into reprintDate and the
        /// query, and the UI form goes into the date box. Both the stepping buttons and the date
        /// picker go through here.
        /// </summary>
        private void SetDate(DateTime date)
        {
            try
            {
                // reprintDate has to be assigned before FillDataGrid, because Previous/Next
                // compute the next day from this field, not from the date box.
                this.reprintDate = LorroNia.ToDBDateTime.FormatDateAsString(date);
                date_txt.Text = LorroNia.UIDateTime.FormatDateAsString(date);
                FillDataGrid(reprintDate);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Pre-fills the number box with the highest number minus one. For example, if the lookup
        /// returns 1250 the box shows 1249. Restaurant installations use the highest order number
        /// of the unclosed day; other installations use the highest sales number.
        /// </summary>
        private void ShowLastSalesOrderNumber()
        {
            try
            {
                long last = (LorroNia.Session.isSnackRestaurantInstallation ? POSSPRO_Models.SalesHeaders.GetMaxOrderNumberForUnclosedDay() - 1 : POSSPRO_Models.SalesHeaders.GetMaxSalesNumber() - 1);
                sales_number_txt.Text = last.ToString();
                // The label wording follows the installation type, matching the "Sales"/"Order"
                // wording used in the notifications.
                sales_number_lbl.Content = (LorroNia.Session.isSnackRestaurantInstallation ? "Order Number" : "Sales Number");
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Rebuilds the grid for the given database-format date. The SQL is filtered by the session
        /// company, the date and the see-all flag. The title then shows the date reformatted for
        /// display and the row count; with 12 rows it ends in " - 12 Record(s)".
        /// </summary>
        public void FillDataGrid(string reprintDate)
        {
            try
            {
                //Load by Date and filter it for only the ones the pos_manager role is allowed to see

                bool seeAll = SolleRia.permissions.SearchForPermission(permissions, "pos_manager", "view_sales_from_shifts_for_all_employees_in_reprint_sales");
                // Assigning ItemsSource makes the grid generate its columns, each passing through
                // Reprint_AutoGeneratingColumn. SetDataGridHeaders below indexes those generated
                // columns, so it must run after this line.
                ReprintDataGrid.ItemsSource = LorroNia.DBConnect.GenerateDataGridSource(POSSPRO_Models.SalesHeaders.GetReprintDataGridSQL(LorroNia.Session.company.id, reprintDate, seeAll), true, false, "");
                print_sales_main_lbl.Content = "Reprint Sales - " + LorroNia.UIDateTime.FormatStringDashSeperatedAsDateString(reprintDate, "yyyy-MM-dd") + " - " + ReprintDataGrid.Items.Count.ToString() + " Record(s)";

                // Column widths and visibility are set by position, so the query must keep
                // returning at least eight columns in the same order.
                SetDataGridHeaders(ReprintDataGrid);

                if (seeAll)
                {
                    // This replaces the text UpdateNotice set in the constructor, with slightly
                    // different wording.
                    notice_lbl.Text = "Sales from shifts belonging to ALL USERS are visible below";
                }
                else
                {
                    notice_lbl.Text = "Sales from shifts belonging to the current user " + LorroNia.Session.GetSessionVariable("username") + " are visible";
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Column 0 is always hidden. Column 2 is shown only outside snack-restaurant installations
        /// and column 7 only inside them, so each installation type sees one of the two number
        /// columns.
        /// </summary>
        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                dg.Columns[0].Visibility = Visibility.Hidden;
                dg.Columns[1].Width = 100;
                dg.Columns[2].Width = 100;
                dg.Columns[2].Visibility = (LorroNia.Session.isSnackRestaurantInstallation ? Visibility.Collapsed : Visibility.Visible);
                dg.Columns[3].Width = 100;
                dg.Columns[4].Width = 100;
                dg.Columns[5].Width = 340;
                dg.Columns[6].Width = 100;
                dg.Columns[7].Width = 100;
                dg.Columns[7].Visibility = (LorroNia.Session.isSnackRestaurantInstallation ? Visibility.Visible : Visibility.Collapsed);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing goes through Window_Closing, which currently does nothing.
                this.Close();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Print_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Wording for the messages below: "Sales" normally, "Order" in snack-restaurant
                // installations.
                string wording = (!LorroNia.Session.isSnackRestaurantInstallation ? "Sales" : "Order");

                // Disabling the button while the handler runs keeps a second click from starting
                // another print. Each early return below and the catch turn it back on.
                if (print_btn.IsEnabled)
                {
                    print_btn.IsEnabled = false;

                    // A non-numeric box is rejected before Convert.ToInt64, which would otherwise
                    // throw.
                    if (!LorroNia.Validation.StringIsNumeric(sales_number_txt.Text))
                    {
                        POSSPRO_Notifications.Message.Notify("Please Fill a valid " + wording + " Number", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                        print_btn.IsEnabled = true;
                        return;
                    }

                    // The header is looked up by number, installation type, and the date box
                    // converted from the UI format to "yyyy-MM-dd". The date comes from date_txt,
                    // not reprintDate.
                    POSSPRO_Models.SalesHeader header = POSSPRO_Models.SalesHeaders.LoadRecordBySalesNumber(Convert.ToInt64(sales_number_txt.Text), LorroNia.Session.isSnackRestaurantInstallation, LorroNia.DateTimeHelper.ConvertStringDateTimeToString(date_txt.Text, LorroNia.UIDateTime.DateFormat, "yyyy-MM-dd"));

                    // An id of 0 is treated as "no such record".
                    if (header.id == 0)
                    {
                        POSSPRO_Notifications.Message.Notify(wording + " number does not exist in local records", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        print_btn.IsEnabled = true;
                        return;
                    }

                    //Check for the authorization to view these sales
                    if (!IsSalesVisibleToCurrentUser(header))
                    {
                        POSSPRO_Notifications.Message.Notify(wording + " number filled belongs to a shift not allowed to be printed by the current user", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        print_btn.IsEnabled = true;
                        return;
                    }

                    //Print the Sales
                    PrintSalesReceiptAndKitchenReceipts(header);

                    // In restaurant mode the call above only builds the printer buttons, so the
                    // button is enabled again while that panel is still shown.
                    print_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                print_btn.IsEnabled = true;
            }
        }



        #endregion

        #region Restaurant Supporting

        /// <summary>
        /// The panel's name is how Print_back_btn_Click finds it again with FindChild to remove it.
        /// The unnamed panel returned on error could not be found that way.
        /// </summary>
        WrapPanel CreateWrapPanel(string name)
        {
            try
            {
                WrapPanel wp = new WrapPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 30, 0, 0),
                    Name = name
                };

                return wp;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new WrapPanel();
            }
        }

        /// <summary>
        /// Builds the bold, left-aligned order-number heading. The name given here, "lbl_tblk", is
        /// what Print_back_btn_Click looks up for removal.
        /// </summary>
        TextBlock CreateTextBlock(string text, string name, SolidColorBrush brushColor, int fontSize)
        {
            try
            {
                TextBlock tblk = new TextBlock
                {
                    Margin = new Thickness(5),
                    Foreground = brushColor,
                    FontWeight = FontWeights.Bold,
                    FontSize = fontSize,
                    Text = text,
                    TextAlignment = TextAlignment.Left,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Name = name
                };

                return tblk;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        #endregion

        #region Printing

        /// <summary>
        /// Reprints a sale in one of two ways. Outside snack-restaurant installations the register
        /// receipt prints at once. Inside them, the method only builds a choice panel, and the
        /// button handlers do the printing later.
        /// </summary>
        private void PrintSalesReceiptAndKitchenReceipts(POSSPRO_Models.SalesHeader header)
        {
            try
            {
                if (LorroNia.Session.isSnackRestaurantInstallation)
                {
                    // Saved in a field because the button click handlers created below receive no
                    // header argument.
                    salesHeaderSelected = header;

                    //Dynamically Generate Options/Printers based on Restaurant Printers

                    //initialize header to hide
                    //hide datagrid
                    header_sp.Visibility = Visibility.Hidden;
                    // The header and grid are hidden so only the new heading and buttons show.
                    // Print_back_btn_Click makes them visible again.
                    details_grid.Visibility = Visibility.Hidden;

                    //Get the Printers for the Selected SalesHeader
                    List<POSSPRO_Models.PrinterSetup> printers = POSSPRO_Models.SalesDetails.GetSnackSalesDistinctPrinters(header.id, false);

                    //place the order number
                    string orderNumber = "Order # " + header.orderNumber.ToString();
                    // The heading shows "Order # " plus the order number, for example "Order #
                    // 57".
                    TextBlock lbl_tblk = CreateTextBlock(orderNumber, "lbl_tblk", (SolidColorBrush)new BrushConverter().ConvertFromString("#FF159547"), 20);
                    WrapPanel wp_btn = CreateWrapPanel("btn_wp");

                    //create register button

                    Button registerPrintButton = new Button
                    {
                        Margin = new Thickness(5),
                        MinWidth = 150,
                        Height = 80,
                        Content = "Register Receipt",
                        Foreground = Brushes.White,
                        Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#FF45859B"),
                        Style = (Style)FindResource("MenuButton")
                    };
                    // The register button reprints the customer receipt through
                    // RegisterPrintReceipt_Click, which reads salesHeaderSelected.
                    registerPrintButton.Click += RegisterPrintReceipt_Click;

                    wp_btn.Children.Add(registerPrintButton);

                    //create button per printer
                    foreach (POSSPRO_Models.PrinterSetup ps in printers)
                    {
                        //dont create if printer is deactivated
                        if (ps.enabled == "1")
                        {
                            // The tag packs three fields separated by '|', which
                            // KitchenPrintReceipt_Click splits by position. A printer named
                            // "Kitchen1" described as "Grill" with id 4 gives "Kitchen1|Grill|4",
                            // so names and descriptions must not contain '|'.
                            Button printerButton = new Button
                            {
                                Tag = ps.printerName + "|" + ps.description + "|" + ps.id.ToString(),
                                Content = ps.description,
                                Margin = new Thickness(5),
                                MinWidth = 150,
                                Height = 80,
                                Foreground = Brushes.White,
                                Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#FF3F9F73"),
                                Style = (Style)FindResource("MenuButton")
                            };
                            printerButton.Click += KitchenPrintReceipt_Click;

                            wp_btn.Children.Add(printerButton);
                        }
                        else
                        {
                            // A disabled printer gets no button; instead a warning toast appears
                            // for it every time the panel is built.
                            POSSPRO_Notifications.Message.Notify(ps.description + " Disabled", "Print Disabled", POSSPRO_Notifications.ToastNotificationType.Warning);
                        }

                    }

                    //create back button

                    Button back_btn = new Button
                    {
                        Content = "Back",
                        Margin = new Thickness(5),
                        MinWidth = 150,
                        Height = 80,
                        Foreground = Brushes.White,
                        Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#FFE0991D"),
                        Style = (Style)FindResource("MenuButton")
                    };
                    // Back undoes this panel and returns to the grid view.
                    back_btn.Click += Print_back_btn_Click;

                    wp_btn.Children.Add(back_btn);

                    //do this only if initialization was successful
                    main_grid.Children.Add(lbl_tblk);
                    // Both elements are added straight to main_grid, with no explicit row or
                    // column set.
                    main_grid.Children.Add(wp_btn);
                }

                else
                {
                    //Printer Library
                    EVBEVEL.UIPrintVoidSales.PrintSalesReceipt(header, this, preferences);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // The print button is enabled again here as well as in the caller, because this
                // method catches its own exceptions and the caller would not see them.
                print_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reads the printer details back out of the clicked button's tag (see the tag format where
        /// the buttons are built) and prints one kitchen receipt.
        /// </summary>
        private void KitchenPrintReceipt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string tag = (sender as Button).Tag.ToString();
                string[] fields = tag.Split('|');

                //Kitchenreceipt attributes
                string printerName = fields[0];
                string printerDescription = fields[1];
                // When the session variable "snackRestaurantPrintAllItemsToAllPrinters" is "yes",
                // the id becomes 0. PrintSpecificKitchenReceipt passes that 0 on and also passes
                // printerId == 0 as a flag to the SQL builder.
                long printerId = (LorroNia.Session.GetSessionVariable("snackRestaurantPrintAllItemsToAllPrinters") == "yes" ? 0 : Convert.ToInt64(fields[2]));

                PrintSpecificKitchenReceipt(printerName, printerDescription, printerId);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                view_btn.IsEnabled = true;
            }

        }

        /// <summary>
        /// Builds a kitchen receipt for salesHeaderSelected as a local report, then prints it to
        /// the named printer. The loader window shows progress while the data, view and parameters
        /// are prepared.
        /// </summary>
        private void PrintSpecificKitchenReceipt(string printerName, string printerDescription, long printerId)
        {
            try
            {
                LocalReport report = new LocalReport();

                //Load Form
                DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, "Reprinting Kitchen Receipt ...");
                loader.SetDescription(printerDescription + " ... Generating Sales Data ...");
                double eoidiscount = POSSPRO_Models.SalesHeaders.GetSalesEOIDiscount(salesHeaderSelected.id);

                //Prepare Sales Data
                DataTable data = LorroNia.DBConnect.GenerateDataTable(POSSPRO_Models.SalesPrint.GetSnackSalesReceiptSQL(salesHeaderSelected.id, printerId, printerId == 0, false, false, true));
                // "DS" has to match the dataset name inside the RDLC file, or the report will not
                // find its data.
                ReportDataSource source = new ReportDataSource("DS", data);

                loader.SetDescription(printerDescription + " ... Generating View ...");

                //Generate Sales Data
                report.ReportPath = "Reports\\Transactions\\Sales\\SnackSalesKitchenReceipt.rdlc";
                report.DataSources.Add(source);

                loader.SetDescription(printerDescription + " ... Generating Parameters ...");

                // Every parameter sent below must be declared in the RDLC report definition.
                EVBEVEL.UIReportHelper.SendParameterToReport(name: "company_name", value: LorroNia.Session.company.name, report: report);
                EVBEVEL.UIReportHelper.SendParameterToReport(name: "order_number", value: salesHeaderSelected.orderNumber.ToString(), report: report);
                EVBEVEL.UIReportHelper.SendParameterToReport(name: "notes", value: salesHeaderSelected.notes.ToString(), report: report);
                // Invoice date and time come from DateTime.Now, so the reprint carries the moment
                // of reprinting, not of the sale.
                EVBEVEL.UIReportHelper.SendParameterToReport(name: "invoice_date", value: LorroNia.UIDateTime.FormatDateAsString(DateTime.Now), report: report);
                EVBEVEL.UIReportHelper.SendParameterToReport(name: "invoice_time", value: LorroNia.UIDateTime.FormatTimeAsString(DateTime.Now), report: report);
                EVBEVEL.UIReportHelper.SendParameterToReport(name: "sales_salesman_name", value: LorroNia.Session.user_salesman.name, report: report);
                // The register number is left-padded to three digits: register 7 prints as "007".
                EVBEVEL.UIReportHelper.SendParameterToReport(name: "register", value: LorroNia.Session.settings.register_number.ToString().PadLeft(3, '0'), report: report);
                EVBEVEL.UIReportHelper.SendParameterToReport(name: "printer_description", value: printerDescription, report: report);
                EVBEVEL.UIReportHelper.SendParameterToReport(name: "salesType", value: salesHeaderSelected.vatSuppNb, report: report);
                // Marks the kitchen copy as a reprint.
                EVBEVEL.UIReportHelper.SendParameterToReport(name: "extraHeader", value: " -- REPRINT -- ", report: report);

                // The loader is closed before printing starts, so the window is usable while the
                // printer works.
                EVBEVEL.UILoader.CloseLoader(this, loader);

                //Print the report in it's own thread

                Task.Run(() =>
                {
                    // Printing runs on a thread-pool task and the method returns at once.
                    // Exceptions inside the task are not seen by the catch below.
                    SolleRia.PrintReport p = new SolleRia.PrintReport();
                    p.PrintToPrinter(report, printerName);
                });
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Restores the view that PrintSalesReceiptAndKitchenReceipts replaced. It shows the header
        /// and grid again and removes the heading and button panel, finding them by the names given
        /// when they were created.
        /// </summary>
        private void Print_back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                header_sp.Visibility = Visibility.Visible;
                details_grid.Visibility = Visibility.Visible;

                WrapPanel wp_btn = EVBEVEL.UIHelper.FindChild<WrapPanel>(main_grid, "btn_wp");
                TextBlock lbl_tblk = EVBEVEL.UIHelper.FindChild<TextBlock>(main_grid, "lbl_tblk");

                main_grid.Children.Remove(wp_btn);
                main_grid.Children.Remove(lbl_tblk);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                view_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reprints the customer receipt for the header saved when the printer panel was built,
        /// using the same preferences as the non-restaurant path.
        /// </summary>
        private void RegisterPrintReceipt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EVBEVEL.UIPrintVoidSales.PrintSalesReceipt(salesHeaderSelected, this, preferences);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                view_btn.IsEnabled = true;
            }
        }

        #endregion

        #region Reprint Datagrid

        /// <summary>
        /// Styles each column as the grid generates it. Every column wraps its text, and two
        /// columns, matched by header text, get special formatting.
        /// </summary>
        private void Reprint_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                DataGridTextColumn dgtbox = e.Column as DataGridTextColumn;

                Style style = new Style(typeof(TextBlock));
                style.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));

                // The total column's header includes the primary currency's native description,
                // for example "Sales Total USD". It is shown dark red, bold and centred, with
                // "{0:N2}", so 1234.5 displays with two decimals, as in "1,234.50" in an English
                // culture.
                if (e.Column.Header.ToString() == "Sales Total " + LorroNia.Session.primary_currency.nativeDescription)
                {
                    dgtbox.Foreground = new SolidColorBrush(System.Windows.Media.Colors.DarkRed);
                    dgtbox.FontWeight = FontWeights.Bold;
                    dgtbox.Binding = new Binding(e.PropertyName) { StringFormat = "{0:N2}" };

                    //create custom stype
                    Style custom = new Style(typeof(TextBlock));
                    custom.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                    custom.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));

                    //modify the textbox highlight too
                    dgtbox.ElementStyle = custom;
                }
                else if (e.Column.Header.ToString() == "Date")
                {
                    // The date column is bold and gets 5-unit side margins.
                    dgtbox.FontWeight = FontWeights.Bold;

                    //create custom stype
                    Style custom = new Style(typeof(TextBlock));
                    custom.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(5, 0, 5, 0)));
                    custom.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));

                    //modify the textbox highlight too
                    dgtbox.ElementStyle = custom;
                }
                else
                {
                    dgtbox.ElementStyle = style;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Steps the grid back one day from reprintDate. AddDays handles month and year rollover,
        /// and the button is disabled during the reload so repeated clicks cannot overlap.
        /// </summary>
        private void Previous_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (previous_btn.IsEnabled)
                {
                    previous_btn.IsEnabled = false;
                    SetDate(LorroNia.DateTimeHelper.ConvertStringDateToDateTime(this.reprintDate, "yyyy-MM-dd").AddDays(-1));
                    previous_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                previous_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Steps the grid forward one day from reprintDate, the same way Previous_btn_Click steps
        /// back.
        /// </summary>
        private void Next_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (next_btn.IsEnabled)
                {
                    next_btn.IsEnabled = false;
                    SetDate(LorroNia.DateTimeHelper.ConvertStringDateToDateTime(this.reprintDate, "yyyy-MM-dd").AddDays(1));
                    next_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                next_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Copies the chosen row's number into the number box, which print, view and void all read.
        /// </summary>
        private void ReprintDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (ReprintDataGrid.SelectedItem == null)
                {
                    // Selection becomes null when the grid is refilled or cleared, and this
                    // handler also runs then.
                    return;
                }

                DataRowView selectedItem = (DataRowView)ReprintDataGrid.SelectedItems[0];

                // The column names "Order Number" and "Number" must match the aliases in the
                // grid's SQL. Which one is read depends on the installation type.
                sales_number_txt.Text = (LorroNia.Session.isSnackRestaurantInstallation ? selectedItem["Order Number"].ToString() : selectedItem["Number"].ToString());

                // Flashes the number box so the user sees it changed.
                AnimateSelectionChanged();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Parses the picker's text in the UI date format and reloads through SetDate.
        /// </summary>
        private void Date_txt_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SetDate(LorroNia.DateTimeHelper.ConvertStringDateToDateTime(date_txt.Text, LorroNia.UIDateTime.DateFormat));
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Order matters on load: SetDate fills the grid for today first, then
        /// ShowLastSalesOrderNumber fills the number box, then focus moves to the date box.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SetDate(DateTime.Now);
                ShowLastSalesOrderNumber();
                date_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion

        #region view sales

        /// <summary>
        /// Runs the same checks as printing: a numeric number, an existing header for that number
        /// and date, and shift visibility. It then hands the number and date to the SalesPrint form
        /// through session flash variables and opens that form as a modal dialog.
        /// </summary>
        private void ViewSales()
        {
            try
            {
                //Prepare
                string wording = (!LorroNia.Session.isSnackRestaurantInstallation ? "Sales" : "Order");

                if (!LorroNia.Validation.StringIsNumeric(sales_number_txt.Text))
                {
                    POSSPRO_Notifications.Message.Notify("Please Fill a valid " + wording + " Number", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }

                POSSPRO_Models.SalesHeader header = POSSPRO_Models.SalesHeaders.LoadRecordBySalesNumber(Convert.ToInt64(sales_number_txt.Text), LorroNia.Session.isSnackRestaurantInstallation, LorroNia.DateTimeHelper.ConvertStringDateTimeToString(date_txt.Text, LorroNia.UIDateTime.DateFormat, "yyyy-MM-dd"));

                if (header.id == 0)
                {
                    POSSPRO_Notifications.Message.Notify(wording + " number does not exist in local records", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    return;
                }

                //Check for the authorization to view these sales
                if (!IsSalesVisibleToCurrentUser(header))
                {
                    // The message says "viewed" here; the same check in Print_btn_Click says
                    // "printed".
                    POSSPRO_Notifications.Message.Notify(wording + " number filled belongs to a shift not allowed to be viewed by the current user", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    return;
                }

                // Both values are passed as the raw text of the boxes, so the date is in the UI
                // format, not the database format.
                LorroNia.Session.SetFlashVariable("ReprintViewSalesNumber", sales_number_txt.Text);
                LorroNia.Session.SetFlashVariable("ReprintViewSalesDate", date_txt.Text);
                EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.SalesPrint.SalesPrint", this, isTransient: false, isDialog: true);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Returns true at once when the user may see all employees' sales. Otherwise it loads the
        /// sale's shift by header.shift_id and allows the sale only if that shift's user_o_id
        /// equals the logged-in user's id. Any exception shows the error and returns false, so a
        /// failed lookup counts as not allowed.
        /// </summary>
        private bool IsSalesVisibleToCurrentUser(POSSPRO_Models.SalesHeader header)
        {
            try
            {
                //Check for the authorization to view these sales
                bool seeAll = SolleRia.permissions.SearchForPermission(permissions, "pos_manager", "view_sales_from_shifts_for_all_employees_in_reprint_sales");
                POSSPRO_Models.PosShift shift = POSSPRO_Models.PosShifts.LoadRecordByID(header.shift_id);

                if (!seeAll && shift.user_o_id != LorroNia.Session.user_profile.user_id)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
        }

        /// <summary>
        /// Same guard pattern as the print button: the button is disabled while ViewSales runs and
        /// enabled again afterwards or in the catch.
        /// </summary>
        private void View_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (view_btn.IsEnabled)
                {
                    view_btn.IsEnabled = false;
                    this.ViewSales();
                    view_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                view_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Fades the number box from opacity 1 to 0 over 240 ms. AutoReverse then fades it back to
        /// 1, so the whole flash takes 480 ms and ends fully visible.
        /// </summary>
        private void AnimateSelectionChanged()
        {
            try
            {
                DoubleAnimation animation = new DoubleAnimation();
                Storyboard.SetTargetName(animation, "sales_number_txt");
                Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
                animation.From = 1;
                animation.To = 0;
                animation.BeginTime = TimeSpan.FromMilliseconds(0);
                animation.Duration = new Duration(TimeSpan.FromMilliseconds(240));
                animation.AutoReverse = true;

                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(animation);
                // Begin is called with sales_number_txt so the target name set above can be
                // resolved.
                storyboard.Begin(sales_number_txt);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// A double-click opens the same view as the view button. It uses whatever number the
        /// selection already copied into the box.
        /// </summary>
        private void ReprintDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.ViewSales();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion

        #region void sales

        /// <summary>
        /// Stores the number and date text as session variables, not flash variables. It then loads
        /// the header and hands the number, the void button, the visibility check result and the
        /// header to the shared void routine.
        /// </summary>
        private void Void_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LorroNia.Session.SetSessionVariable("ReturnVoidSalesNumber", sales_number_txt.Text);
                LorroNia.Session.SetSessionVariable("ReturnVoidSalesDateTime", date_txt.Text);

                // Unlike print and view, there is no numeric check before Convert.ToInt64. A
                // non-numeric box throws here and ends in the catch below, without reaching the
                // void routine.
                POSSPRO_Models.SalesHeader header = POSSPRO_Models.SalesHeaders.LoadRecordBySalesNumber(Convert.ToInt64(sales_number_txt.Text), LorroNia.Session.isSnackRestaurantInstallation, LorroNia.DateTimeHelper.ConvertStringDateTimeToString(date_txt.Text, LorroNia.UIDateTime.DateFormat, "yyyy-MM-dd"));
                EVBEVEL.UIPrintVoidSales.VoidSalesReceipt(this, void_btn, sales_number_txt.Text, IsSalesVisibleToCurrentUser(header), header);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion

        #region Reserved for Future Use

        /// <summary>
        /// Empty handler: closing the window does not clean up any state.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        #endregion

        #endregion
    }
}
