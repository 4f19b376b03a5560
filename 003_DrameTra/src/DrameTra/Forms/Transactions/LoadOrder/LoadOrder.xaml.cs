/*
 * Lists stored orders that have not been posted, either for one day or for a customer-name search,
 * and lets the user reprint, view, delete or reload one into the order form that owns this window.
 * The selected order number always passes through sales_number_txt. Grid selection, the start-up
 * number and typing all write to it, and the print, view and load paths read it and validate it
 * before they look up the header. The field reprintDate keeps the current day in database format
 * so that the previous and next buttons can step from it. Each handler catches its own exceptions,
 * logs them and shows them, and re-enables the button it locked where it locked one.
 */
using SolleRia;
using DrameTra.Forms.Loaders;
using DrameTra.FormControllers.Transactions;
using LorroNia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DrameTra.Forms.Transactions.LoadOrder
{
    /// <summary>
    /// Interaction logic for LoadOrder.xaml
    /// </summary>
    public partial class LoadOrder : Window
    {
        //date in database format
        string reprintDate = "";
        /// <summary>
        /// Permission rows fetched once in the constructor. ApplyPermissions searches this list,
        /// and the list stays empty if the fetch throws.
        /// </summary>
        List<POSSPRO_Models.UserPermission> permissions = new List<POSSPRO_Models.UserPermission>();

        /// <summary>
        /// Builds the window and sets the load button from the user's permissions. The grid and the
        /// order number are filled later, in Window_Loaded.
        /// </summary>
        public LoadOrder()
        {
            try
            {
                InitializeComponent();     
                
                permissions = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction("pos_manager, load_order", 0);
                // Runs only if the fetch above succeeds. If the fetch throws, the catch skips this
                // call and load_btn keeps the state set in markup.
                ApplyPermissions();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Caters for access control
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                // LoadCurrentOrder does nothing while load_btn is disabled. So this one result
                // gates both the load button and the grid double-click.
                bool can_view_load_other_orders = SolleRia.permissions.SearchForPermission(permissions, "load_order", "load_order");
                if (can_view_load_other_orders == true)
                {
                    load_btn.IsEnabled = true;
                }
                else
                {
                    load_btn.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Keeps two forms of one date: reprintDate in database format for querying and
        /// day-stepping, and date_txt in UI format for display. The previous and next handlers
        /// parse reprintDate with "yyyy-MM-dd", and the date-change and delete handlers parse
        /// date_txt with UIDateTime.DateFormat. Each formatter must produce the pattern its reader
        /// expects.
        /// </summary>
        private void SetDate(DateTime date)
        {
            try
            {
                reprintDate = ToDBDateTime.FormatDateAsString(date);
                //now set the date picker to a different format whilst leaving the program with one variable
                date_txt.Text = UIDateTime.FormatDateAsString(date);
                // FillDataGrid catches its own errors. The stepped date therefore stays in
                // reprintDate even if the reload fails.
                this.FillDataGrid(reprintDate);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Shows the user the last order number they entered into order form
        /// </summary>
        private void ShowLastOrderNumber()
        {
            try
            {                
                // Example: if GetMaxOrderNumber returns 1500, the box shows 1499. This overwrites
                // whatever sales_number_txt held, and the view, print and load paths all read that
                // box.
                long maxOrderNumber = POSSPRO_Models.OrderHeaders.GetMaxOrderNumber();
                long lastOrderNumber = maxOrderNumber - 1;//the last known available order number taking maximum out of buffer                        
                sales_number_txt.Text = lastOrderNumber.ToString();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Lists orders for the session's company on the given database-format date, with the third
        /// query argument fixed to true. It then writes the heading and fixes the column layout.
        /// </summary>
        public void FillDataGrid(string reprintDate)
        {
            try
            {
                string reprintDataGridSQL = POSSPRO_Models.OrderHeaders.GetReprintDataGridSQL(Session.company.id, reprintDate, true);

                // The heading below reads Items.Count after this assignment, so it counts the new
                // rows. The date is converted back from database format to UI format for display.
                ReprintDataGrid.ItemsSource = DBConnect.GenerateDataGridSource(reprintDataGridSQL);

                //for a specific date
                this.load_order_main_lbl.Content = "Unposted Orders - " + UIDateTime.FormatStringDashSeperatedAsDateString(reprintDate) + " - " + ReprintDataGrid.Items.Count.ToString() + " Record(s)";

                SetDataGridHeaders(ReprintDataGrid);
                // Only this path resets the notice text. The client search leaves it as it was.
                notice_lbl.Text = "All Orders Showing";

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Blank or whitespace-only input returns at once and leaves the current rows in place.
        /// Otherwise the trimmed text alone builds the query, with no date or company passed to the
        /// builder. The caller writes the heading.
        /// </summary>
        public void FillDataGridForClient(string clientNameIncluding)
        {
            try
            {
                if (string.IsNullOrEmpty(clientNameIncluding.Trim()))
                {
                    return;
                }
                //fill datagrid with data for particular client
                string reprintDataGridSQL = POSSPRO_Models.OrderHeaders.GetReprintDataGridSQLForClient(clientNameIncluding.Trim());
                ReprintDataGrid.ItemsSource = DBConnect.GenerateDataGridSource(reprintDataGridSQL);

                //Do the following for clients searching only
                SetDataGridHeaders(ReprintDataGrid);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Indexes columns 0 through 6 directly, so the query must yield at least seven columns.
        /// With fewer, the indexer throws and the catch shows the error. Column 1 is collapsed
        /// rather than removed, so it keeps its index. Columns 0 and 2 to 5 get 100 each, and
        /// column 6 gets 340.
        /// </summary>
        private void SetDataGridHeaders(DataGrid dg)
        {
            try
            {
                //Show the following information
                dg.Columns[0].Width = 100;

                dg.Columns[1].Visibility = System.Windows.Visibility.Collapsed;
                dg.Columns[2].Width = 100;
                dg.Columns[3].Width = 100;
                dg.Columns[4].Width = 100;
                dg.Columns[5].Width = 100;
                dg.Columns[6].Width = 340;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                this.Close();

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The IsEnabled check, with the button disabled straight after, stops a second click from
        /// starting another reprint while one runs. Every exit path below, including the catch,
        /// re-enables the button.
        /// </summary>
        private void print_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (print_btn.IsEnabled)
                {
                    print_btn.IsEnabled = false;

                    //first validate sales number
                    if (LorroNia.Validation.StringIsNumeric(sales_number_txt.Text) == false)
                    {
                        POSSPRO_Notifications.Message.Notify("Please Fill a valid order number", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        print_btn.IsEnabled = true;
                        return;
                    }

                    //now load data into order header, details and non scannable items
                    POSSPRO_Models.OrderHeader orderHeader = POSSPRO_Models.OrderHeaders.LoadRecordByOrderNumber(Session.company.id, Session.settings.pos_id, Session.settings.register_number, Convert.ToInt64(sales_number_txt.Text));

                    //validate that there is a record else show error
                    if (orderHeader.id == 0)
                    {
                        // The code treats an id of 0 as no header matching the company, POS,
                        // register and number given.
                        POSSPRO_Notifications.Message.Notify("Order number does not exist in local records", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        print_btn.IsEnabled = true;
                        return;
                    }

                    // The loader opens only after both checks pass, so the early returns above
                    // have no loader to close.
                    Loader loader = EVBEVEL.UILoader.OpenLoader(this, "Reprinting Order");

                    FormControllers.Transactions.Orders.PrintOrder(orderHeader, loader);

                    EVBEVEL.UILoader.CloseLoader(this, loader);
                    print_btn.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                print_btn.IsEnabled = true;
            }
        }

        private void Reprint_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                DataGridTextColumn col = e.Column as DataGridTextColumn;

                Style textTrimming = new Style(typeof(TextBlock));

                //Sets word wrap
                textTrimming.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));

                if (e.Column.Header.ToString() == "Order Total " + Session.primary_currency.nativeDescription)
                {
                    col.Foreground = new SolidColorBrush(Colors.DarkRed);
                    col.FontWeight = FontWeights.Bold;
                    // Rebinds to the same property with N2. Under a culture with comma grouping
                    // and a dot decimal, 1234.5 shows as 1,234.50.
                    col.Binding = new System.Windows.Data.Binding(e.PropertyName) { StringFormat = "{0:N2}" };

                    // A column holds one ElementStyle and this one has no BasedOn, so the wrap
                    // setter is repeated here or this column would lose wrapping.
                    Style centerAllign = new Style(typeof(TextBlock));
                    centerAllign.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                    centerAllign.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));

                    col.ElementStyle = centerAllign;
                }
                else
                {

                    col.ElementStyle = textTrimming;
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Steps back one day from reprintDate, not from date_txt, and AddDays carries across month
        /// and year ends. Disabling the button during the reload stops repeated clicks from
        /// stacking. The catch re-enables it.
        /// </summary>
        private void previous_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (this.previous_btn.IsEnabled)
                {
                    this.previous_btn.IsEnabled = false;

                    //- the datagrid is loaded using this date property and formatted in db format                    
                    SetDate(DateTimeHelper.ConvertStringDateToDateTime(reprintDate, "yyyy-MM-dd").AddDays(-1));
                    this.previous_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                this.previous_btn.IsEnabled = true;
            }

        }

        /// <summary>
        /// Same as previous_btn_Click with one day forward. The parsed day is stepped by +1 and
        /// reloaded through SetDate.
        /// </summary>
        private void next_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (next_btn.IsEnabled)
                {
                    next_btn.IsEnabled = false;

                    //- the datagrid is loaded using this date property and formatted in db format                    
                    SetDate(DateTimeHelper.ConvertStringDateToDateTime(reprintDate, "yyyy-MM-dd").AddDays(1));
                    next_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                this.next_btn.IsEnabled = true;
            }

        }

        /// <summary>
        /// The null check covers the selection being cleared, for example when the rows are
        /// replaced. Only the first selected row is read. Its "Number" value fills
        /// sales_number_txt, which the view, print and load paths then use.
        /// </summary>
        private void ReprintDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (ReprintDataGrid.SelectedItem == null)
                {
                    return;
                }

                DataRowView row = (DataRowView)ReprintDataGrid.SelectedItems[0];

                sales_number_txt.Text = row["Number"].ToString();
                // Flashes the number box so the change is noticed.
                AnimateSelectionChanged();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Reads the date from the control's text rather than from the event arguments. SetDate
        /// then refreshes reprintDate and reloads the grid.
        /// </summary>
        private void date_txt_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SetDate(DateTimeHelper.ConvertStringDateToDateTime(this.date_txt.Text, UIDateTime.DateFormat));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// SetDate runs first so that reprintDate holds today before the previous or next button
        /// can step from it. ShowLastOrderNumber then fills the number box, and the selection
        /// handler can later overwrite it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SetDate(System.DateTime.Now);

                ShowLastOrderNumber();

                this.date_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Validates the number as the print path does, then hands it to the print view form
        /// through the session flash variable "ReprintViewSalesNumber". The variable is set before
        /// OpenForm so the value is in place when that form opens. Button locking is left to
        /// view_btn_Click.
        /// </summary>
        private void ViewOrder()
        {
            try
            {
                //first validate sales number
                if (LorroNia.Validation.StringIsNumeric(sales_number_txt.Text) == false)
                {
                    POSSPRO_Notifications.Message.Notify("Please Fill a valid order number", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    return;
                }
                //now load data into order header, details and non scannable items
                POSSPRO_Models.OrderHeader orderHeader = POSSPRO_Models.OrderHeaders.LoadRecordByOrderNumber(Session.company.id, Session.settings.pos_id, Session.settings.register_number, Convert.ToInt64(sales_number_txt.Text));

                //validate that there is a record else show error
                if (orderHeader.id == 0)
                {
                    POSSPRO_Notifications.Message.Notify("Order number does not exist in local records", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    return;
                }

                Session.SetFlashVariable("ReprintViewSalesNumber", sales_number_txt.Text);

                EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.OrderPrint.OrderPrint", this, false, true);
                

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void view_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same guard as the print button. The button is disabled for the call and
                // re-enabled after it, or in the catch if ViewOrder throws.
                if (this.view_btn.IsEnabled)
                {
                    view_btn.IsEnabled = false;
                    ViewOrder();
                    view_btn.IsEnabled = true;                    
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                view_btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// Fades the opacity of sales_number_txt from 1 to 0 over 240 ms, and AutoReverse brings it
        /// back to 1 over another 240 ms, about half a second in all. A new storyboard is built on
        /// each call.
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
                Storyboard story = new Storyboard();
                story.Children.Add(animation);
                story.Begin(sales_number_txt);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Follows the same path as the load button, including the permission gate on load_btn.
        /// </summary>
        private void ReprintDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LoadCurrentOrder();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void load_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadCurrentOrder();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Copies a stored order into the owning order form. Precondition: Owner is the Order form.
        /// Any other owner makes the cast throw, and the catch reports it. Steps run in order:
        /// validate the number, look up the header, confirm, then fill the owner.
        /// </summary>
        private void LoadCurrentOrder()
        {
            try
            {
                if (load_btn.IsEnabled)
                {
                    load_btn.IsEnabled = false;
                    // The loader opens before validation. Each early return below must close it,
                    // set "OrderOpenedFromMenu" to "no" and re-enable load_btn.
                    Loader loader = EVBEVEL.UILoader.OpenLoader(this, "Generating Report...");
                    loader.SetDescription("Validating ...");

                    //first validate sales number
                    if (LorroNia.Validation.StringIsNumeric(sales_number_txt.Text) == false)
                    {
                        EVBEVEL.UILoader.CloseLoader(this, loader);

                        POSSPRO_Notifications.Message.Notify("Please Fill a valid order number", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        Session.SetFlashVariable("OrderOpenedFromMenu", "no");
                        load_btn.IsEnabled = true;
                        return;
                    }

                    POSSPRO_Models.OrderHeader orderHeader = POSSPRO_Models.OrderHeaders.LoadRecordByOrderNumber(Session.company.id, Session.settings.pos_id, Session.settings.register_number, Convert.ToInt64(sales_number_txt.Text));

                    //validate that there is a record else show error
                    if (orderHeader.id == 0)
                    {
                        EVBEVEL.UILoader.CloseLoader(this, loader);
                        POSSPRO_Notifications.Message.Notify("Order number does not exist in local records", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        Session.SetFlashVariable("OrderOpenedFromMenu", "no");
                        load_btn.IsEnabled = true;
                        return;
                    }
                    loader.SetDescription("Confirming User Action ...");
                    string response = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to reload the order " + sales_number_txt.Text + " ?" + System.Environment.NewLine + "Items already filled in the order form will be cleared.", "Confirm Action", MessageBoxButton.YesNo,
MessageBoxImage.Question, "", "", "Yes", "No", false);

                    // Only the exact answer "No" cancels. Any other response goes on to overwrite
                    // the order form.
                    if (response == "No")
                    {
                        //do nothing
                        EVBEVEL.UILoader.CloseLoader(this, loader);

                        Session.SetFlashVariable("OrderOpenedFromMenu", "no");
                        load_btn.IsEnabled = true;
                        return;
                    }
                    // NewOrder runs before anything is written, so the loaded client, number,
                    // date, rows, non-scannable items, extras, discount and tips are not mixed
                    // with what the form already held, as the prompt warns. The three child lists
                    // are each fetched by the header id, and the detail rows are shown with two
                    // decimals.
                    loader.SetDescription("Generating Order View ...");

                    //now assign values to Order Screen
                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).NewOrder();//clear all loaded
                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).SelectClient(orderHeader.cashClient_id, "");

                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).setOrderNumberAndDate(orderHeader);

                    List<POSSPRO_Models.OrderDetail> orderDetails = POSSPRO_Models.OrderDetails.LoadDetailsByHeaderID(Convert.ToInt64(orderHeader.id));

                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).SetDatagridSourceFromOrder(orderDetails, "N2");//2 DECIMALS

                    List<POSSPRO_Models.OrderDetailNonScannableItem> orderDetailNonScannableItems = POSSPRO_Models.OrderDetailNonScannableItems.LoadDetailsByHeaderID(Convert.ToInt64(orderHeader.id));

                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).SetNonScannableItemsListFromOrder(orderDetailNonScannableItems);

                    List<POSSPRO_Models.OrderDetailExtra> orderDetailExtras = POSSPRO_Models.OrderDetailsExtra.LoadDetailsByHeaderID(Convert.ToInt64(orderHeader.id));

                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).SetExtraItemDetailsListFromOrder(orderDetailExtras);

                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).discount_txt.Text = orderHeader.eoiDiscount.ToString("N2");
                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).tips1_txt.Text = orderHeader.clientBalanceRisk.ToString("N2");

                    // Close returns and the remaining lines still run, so the loader is closed and
                    // the button re-enabled after this window closes.
                    this.Close();

                    EVBEVEL.UILoader.CloseLoader(this, loader);

                    load_btn.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                // The local loader is out of scope here, so any open loader window is found by its
                // type name and closed.
                if (EVBEVEL.UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader") != null)
                {
                    EVBEVEL.UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader").Close();
                }
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                load_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Re-queries on every keystroke. When the text is blank the grid keeps its previous rows,
        /// and the heading then counts those rows.
        /// </summary>
        private void client_name_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                FillDataGridForClient(client_name_txt.Text);
                load_order_main_lbl.Content = "Unposted Orders - Including " + client_name_txt.Text + " in Customer Name - " + ReprintDataGrid.Items.Count.ToString() + " Record(s)";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                next_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// The user is asked to confirm before the selection is checked. Deletion uses the hidden
        /// "ID" of the first selected row and removes child rows first (non-scannable items, extras
        /// and details), then the header. Only the header delete result is checked.
        /// </summary>
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string response = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to delete the selected order?" + System.Environment.NewLine + "This action is irreversible!", "Confirm Action", MessageBoxButton.YesNo,
MessageBoxImage.Question, "", "", "Yes", "No", false);

                if (response == "No")
                {
                    //do nothing
                    return;
                }

                if (ReprintDataGrid.SelectedItem == null)
                {
                    return;
                }

                DataRowView row = (DataRowView)ReprintDataGrid.SelectedItems[0];
                string orderHeaderId = row["ID"].ToString();
                POSSPRO_Models.OrderDetailNonScannableItems.DeleteOrderDetails(Convert.ToInt64(orderHeaderId));
                POSSPRO_Models.OrderDetailsExtra.DeleteRecordsByHeaderId(Convert.ToInt64(orderHeaderId));
                POSSPRO_Models.OrderDetails.DeleteOrderDetails(Convert.ToInt64(orderHeaderId));

                Dictionary<string, long> dataOrderHeaderDelete = POSSPRO_Models.OrderHeaders.DeleteRecord(Convert.ToInt64(orderHeaderId));

                // The key "number_of_affected_rows" must be present in the returned dictionary.
                // Zero or fewer affected rows counts as failure.
                if (dataOrderHeaderDelete["number_of_affected_rows"] <= 0)
                {
                    POSSPRO_Notifications.Message.Notify("Delete Header Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify("Deleted!", "Success", POSSPRO_Notifications.ToastNotificationType.Success);
                }

                //if there is the client name loaded, reload client related orders                
                if (!string.IsNullOrEmpty(client_name_txt.Text))
                {
                    this.FillDataGridForClient(client_name_txt.Text);
                }
                else//by default refresh on the date 
                {
                    SetDate(DateTimeHelper.ConvertStringDateToDateTime(date_txt.Text, UIDateTime.DateFormat));
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
