/*
 * Shows the current sale to the customer on a second monitor: the order lines appear in a grid
 * over a half-transparent logo, with item and quantity counts, total, discount, tips, tax and
 * grand total in the primary currency. The caller either passes in its own line collection through
 * SetOrderLines or appends held sale details through SetDatagridSource, and CalculateTotals turns
 * the lines and the discount and tips boxes into the summary text. Edits to the discount and tips
 * boxes, and changes to the grid's collection, rerun the totals. The header values and the line
 * collection are static fields, so every instance and any outside code share them. Every method
 * except the window state handler catches its own exceptions, logs them and shows them in an error
 * dialog instead of throwing.
 */
using LorroNia;
using POSSPRO_Models;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Validation = LorroNia.Validation;

namespace DrameTra.Forms.Transactions.OrderCustomerDisplay
{
    public partial class OrderCustomerDisplay : Window
    {
        /// <summary>
        /// Display strings for the order date and time. FillDefaultValues and setOrderNumberAndDate
        /// set them, and NewOrder empties them.
        /// </summary>
        public static string order_date = "";
        public static string order_time = "";

        public static long order_client_id = 0;
        public static string order_client_name = "";
        /// <summary>
        /// CalculateTotals keeps its sums in local variables and text boxes, not in these fields.
        /// Within this class, only NewOrder sets them, and it sets them to zero.
        /// </summary>
        public static double order_total = 0.00;
        public static double order_discount = 0.00;
        public static double order_tips1 = 0.00;
        public static double order_total_after_discount = 0.00;
        public static double order_tax = 0.00;
        public static double order_general_total = 0.00;
        public static long order_number = 0;

        /// <summary>
        /// Static, so it is shared across instances. The constructor replaces it with an empty
        /// collection, and SetOrderLines replaces it with the caller's collection.
        /// </summary>
        public static ObservableCollection<OrderLine> orderlines;

        public OrderCustomerDisplay()
        {
            try
            {
                InitializeComponent();

                FillDefaultValues();

                FillCurrencyInLabels();

                // FillDefaultValues runs before this line, so the TextChanged events it fires
                // reach CalculateTotals while this field is still null or still holds an earlier
                // window's collection.
                orderlines = new ObservableCollection<OrderLine>();

                OrderDataGrid.ItemsSource = orderlines;

                // Stretch.None keeps the logo at its native size without tiling. The opacity is
                // set on the brush after it is assigned, so the lines stay readable over it.
                ImageBrush myBrush1 = new ImageBrush();
                // If the logo file cannot be loaded, the exception goes to the catch below. The
                // grid is already bound by then, so only the background is lost.
                myBrush1.ImageSource = new BitmapImage(new Uri(FilesAndFolders.GetLogoImageFilePath()));
                myBrush1.Stretch = Stretch.None;
                myBrush1.TileMode = TileMode.None;
                OrderDataGrid.Background = myBrush1;
                OrderDataGrid.Background.Opacity = 0.5;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// SetOrderLines
        /// </summary>
        /// <param name="order_orderlines"></param>
        public void SetOrderLines(ObservableCollection<OrderLine> order_orderlines)
        {
            try
            {
                // Replacing the reference, rather than copying, means that lines the caller later
                // adds or removes show up in the grid directly.
                orderlines = order_orderlines;
                OrderDataGrid.ItemsSource = orderlines;
                // Selects the last row, the most recently added line.
                UIDatagridHelper.SelectRowByIndex(OrderDataGrid, OrderDataGrid.Items.Count - 1);
                // Recalculates straight away so the summary matches the new collection.
                CalculateTotals();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// FillDefaultValues
        /// </summary>
        private void FillDefaultValues()
        {
            try
            {
                // Each value is written both to its static field and to its text box.
                order_date = UIDateTime.FormatDateAsString(DateTime.Now); date_txt.Text = order_date;
                order_time = UIDateTime.FormatTimeAsString(DateTime.Now); time_txt.Text = order_time;
                // Shows the value returned by GetMaxOrderNumber as it is, with nothing added to
                // it.
                order_number = OrderHeaders.GetMaxOrderNumber(); order_number_txt.Text = order_number.ToString();
                pos_txt.Text = Warehouses.GetFieldbyID("name", Session.settings.pos_id);
                register_txt.Text = Session.settings.register_number.ToString();
                // The discount and tips boxes carry no currency prefix because
                // FillCurrencyInLabels appends the currency to their labels. The money totals are
                // prefixed with the currency text instead.
                total_items_txt.Text = "0.00";
                total_qty_txt.Text = "0.00";
                total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                discount_txt.Text = "0.00";
                tips1_txt.Text = "0.00";
                total_after_discount_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                tax_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                general_total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// CalculateTotals
        /// </summary>
        public void CalculateTotals()
        {
            try
            {
                double total = 0.00;
                double discount = 0.00;
                double tips1 = 0.00;
                double total_after_discount = 0.00;
                double taxes = 0.00;
                double tmp_taxes = 0.00;
                double general_total = 0.00;

                // With no collection, nothing is recalculated and every summary box keeps its
                // text.
                if (orderlines != null)
                {
                    int i = 0;
                    double total_qty = 0.00;
                    foreach (OrderLine order in orderlines)
                    {
                        i = i + 1;
                        total_qty = total_qty + Convert.ToDouble(order.QTY);
                        // Overwrites each line's TOTAL with the discounted amount. For example,
                        // QTY 2, UP 10.00 and Discount 15 give 2 × 10 × 0.85 = "17.00".
                        order.TOTAL = (Convert.ToDouble(order.QTY) * Convert.ToDouble(order.UP) * (1 - (Convert.ToDouble(order.Discount) / 100))).ToString("N2");

                        // Only "Yes" and "yes" count as taxable. SetDatagridSource capitalises the
                        // first letter, so its values arrive as "Yes".
                        if (order.Taxable == "Yes" || order.Taxable == "yes")
                        {
                            // Tax is taken from the rounded line total string. For example, 17.00
                            // at a VATRate of 10 adds 1.70.
                            tmp_taxes = tmp_taxes + Convert.ToDouble(order.TOTAL) * (Convert.ToDouble(order.VATRate) / 100);
                        }

                        total = total + Convert.ToDouble(order.TOTAL);
                    }

                    total_txt.Text = Session.primary_currency.nativeDescription + " " + total.ToString("N2");

                    // Blank or non-numeric text is replaced with "0.00". Setting Text fires
                    // TextChanged, which calls this method again while it is still running, and
                    // that inner call sees the valid value.
                    if (!Validation.StringIsNumeric(discount_txt.Text) || discount_txt.Text == "" || string.IsNullOrEmpty(discount_txt.Text))
                    {
                        discount_txt.Text = "0.00";
                    }
                    if (!Validation.StringIsNumeric(tips1_txt.Text) || tips1_txt.Text == "" || string.IsNullOrEmpty(tips1_txt.Text))
                    {
                        tips1_txt.Text = "0.00";
                    }

                    discount = Convert.ToDouble(discount_txt.Text);
                    tips1 = Convert.ToDouble(tips1_txt.Text);

                    // Tips are added after the discount. For example, a total of 17.00, a discount
                    // of 2.00 and tips of 1.00 give 16.00.
                    total_after_discount = total - discount + tips1;

                    total_after_discount_txt.Text = Session.primary_currency.nativeDescription + " " + total_after_discount.ToString("N2");

                    // The summed tax is scaled by the share of the total left after the discount,
                    // and tips play no part. With tax 1.70, discount 2 and total 17, the result is
                    // 1.70 × (1 − 2/17) = 1.50. The zero check avoids dividing by zero.
                    if (total != 0.00)
                    {
                        taxes = tmp_taxes * (1 - (discount / total));
                    }
                    else
                    {
                        taxes = tmp_taxes;
                    }

                    tax_txt.Text = Session.primary_currency.nativeDescription + " " + taxes.ToString("N2");

                    // Continuing the example, 1.50 + 16.00 gives a grand total of 17.50.
                    general_total = taxes + total_after_discount;

                    general_total_txt.Text = Session.primary_currency.nativeDescription + " " + general_total.ToString("N2");

                    // The line count is formatted like a quantity, so three lines show as "3.00".
                    total_items_txt.Text = i.ToString("N2");
                    total_qty_txt.Text = total_qty.ToString("N2");
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// NewOrder
        /// </summary>
        public void NewOrder()
        {
            try
            {
                // Resets the shared header fields. FillDefaultValues below then refills the date,
                // time and order number, so only the money fields and the client fields stay at
                // their reset values.
                order_date = "";
                order_time = "";
                order_client_id = 0;
                order_client_name = "";
                order_total = 0.00;
                order_discount = 0.00;
                order_tips1 = 0.00;
                order_total_after_discount = 0.00;
                order_tax = 0.00;
                order_general_total = 0.00;
                order_number = 0;

                // Clears the shared collection in place, so any collection subscribed in
                // OrderDataGrid_Loaded raises CollectionChanged and the totals are recomputed over
                // no lines.
                orderlines.Clear();
                OrderDataGrid.ItemsSource = orderlines;

                // Writing "0.00" into the discount and tips boxes fires their TextChanged handlers
                // as well.
                FillDefaultValues();

                this.InvalidateVisual();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// Appends to the label text rather than replacing it. The constructor calls it once, and a
        /// second call would add the currency a second time.
        /// </summary>
        private void FillCurrencyInLabels()
        {
            try
            {
                discount_lbl.Content += " " + Session.primary_currency.nativeDescription;
                tips1_lbl.Content += " " + Session.primary_currency.nativeDescription;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Appends to the current orderlines without clearing them first. Each held detail becomes
        /// one OrderLine, built from the item record loaded by its ID.
        /// </summary>
        public void SetDatagridSource(List<SalesDetailHold> stock_mvtdetails)
        {
            try
            {
                string taxstatus = "";

                foreach (SalesDetailHold stk_mvtd in stock_mvtdetails)
                {
                    Item item = Items.LoadRecordByID(stk_mvtd.item_id);

                    // A blank or whitespace VAT value becomes "No". Any other value has its first
                    // letter made upper case, so "yes" becomes "Yes" and CalculateTotals treats it
                    // as taxable.
                    if (string.IsNullOrEmpty(item.vat) || string.IsNullOrWhiteSpace(item.vat))
                    {
                        taxstatus = "No";
                    }
                    else
                    {
                        taxstatus = StringManipulation.FirstCharToUpper(item.vat);
                    }

                    double disc1 = Convert.ToDouble(stk_mvtd.disc1);

                    string description = "";
                    // A detail with a gift card number gets that number in square brackets in
                    // front of the item name.
                    if (string.IsNullOrEmpty(stk_mvtd.giftCardNumber))
                    {
                        description = item.name;
                    }
                    else
                    {
                        description = "[" + stk_mvtd.giftCardNumber + "] " + item.name;
                    }

                    // TOTAL here is quantity × unit price with no discount, and CalculateTotals
                    // replaces it with the discounted figure. A null VAT rate is shown as 0.00.
                    orderlines.Add(new OrderLine
                    {
                        ItemID = stk_mvtd.item_id.ToString(),
                        UPC = item.barCode,
                        Description = description,
                        UP = Convert.ToDouble(stk_mvtd.unitPriceSC).ToString("N2"),
                        QTY = Convert.ToDouble(stk_mvtd.qty).ToString("N2"),
                        Taxable = taxstatus,
                        VATRate = (item.vatRate ?? 0.0).ToString("N2"),
                        Unit = item.unit,
                        Discount = disc1.ToString("N2"),
                        TOTAL = (Convert.ToDouble(stk_mvtd.qty) * Convert.ToDouble(stk_mvtd.unitPriceSC)).ToString("N2")
                    });
                }
                OrderDataGrid.ItemsSource = orderlines;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Replaces the default number, date and time with those of a stored header. movementDate
        /// is read as yyyy-MM-dd, and created is read as yyyy-MM-dd HH:mm:ss and rewritten in the
        /// UI time format.
        /// </summary>
        public void setOrderNumberAndDate(OrderHeader header)
        {
            try
            {
                order_number = header.mvtNumber;
                order_number_txt.Text = order_number.ToString();
                // The chained assignment updates the static field and the text box with the same
                // string.
                date_txt.Text = order_date = UIDateTime.FormatStringDashSeperatedAsDateString(header.movementDate, "yyyy-MM-dd");
                time_txt.Text = order_time = DateTimeHelper.ConvertStringDateTimeToString(header.created, "yyyy-MM-dd HH:mm:ss", UIDateTime.TimeFormat);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With two or more screens, the window moves to the first non-primary screen and
                // is maximized. With only one screen, it closes itself.
                if (UIScreenHandler.ScreenCount() > 1)
                {
                    Window window = sender as Window;
                    UIScreenHelper.ShowOnMonitor(UIScreenHandler.GetFirstNonPrimaryScreen(), this);
                    window.WindowState = WindowState.Maximized;
                }
                else
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Rewrites the entered amount in "N2" form, so "5" becomes "5.00". Setting Text fires
        /// TextChanged, which recalculates the totals. Text that cannot be parsed goes to the error
        /// dialog.
        /// </summary>
        private void discount_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                double discount = 0.00;

                discount = Convert.ToDouble(discount_txt.Text);

                discount_txt.Text = discount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Works the same way as the discount box: it reformats to "N2", and the change of text
        /// triggers a recalculation.
        /// </summary>
        private void tips1_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                double tips = 0.00;
                tips = Convert.ToDouble(tips1_txt.Text);
                tips1_txt.Text = tips.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Each keystroke in the discount box recalculates the totals, and CalculateTotals resets
        /// text that is not numeric.
        /// </summary>
        private void discount_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                CalculateTotals();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Each change to the tips box recalculates the totals in the same way as the discount box.
        /// </summary>
        private void tips1_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                CalculateTotals();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Raised for adds, removes, replacements and clears on the subscribed collection. Editing
        /// a property of an existing OrderLine does not raise it.
        /// </summary>
        private void DataGrid_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                CalculateTotals();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Subscribes to whichever collection is the grid's ItemsSource when the grid loads. The
        /// method returns without subscribing if there is no source or the source is not an
        /// ObservableCollection of OrderLine.
        /// </summary>
        private void OrderDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DataGrid dataGrid = (DataGrid)sender;
                if (dataGrid is null || dataGrid.ItemsSource is null)
                    return;

                var collection = dataGrid.ItemsSource as ObservableCollection<OrderLine>;
                if (collection is null)
                    return;

                collection.CollectionChanged += DataGrid_CollectionChanged;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                // When this display window is activated, the owner window is enabled, shown and
                // given focus.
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
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Window_StateChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // The window may be minimized, but any other state, such as Normal, is forced back to
            // Maximized.
            if (WindowState != WindowState.Minimized) WindowState = WindowState.Maximized;
        }

    }
}
