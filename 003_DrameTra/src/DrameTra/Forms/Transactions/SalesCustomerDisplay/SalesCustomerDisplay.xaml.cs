/*
 * Shows a sale in progress on a customer-facing window: a grid of line items over a
 * half-transparent logo, plus total texts that an owning sales window pushes in. State lives in
 * public static fields, so every instance shares it. The owner feeds line items through
 * SetSalesLines or SetDatagridSource, feeds totals through CalculateTotals, and resets the window
 * with NewSales; the two total buttons pass their clicks back to the owner's cash and credit card
 * handlers. On load the window moves itself, maximized, to the first non-primary screen, or closes
 * when there is only one screen. Each method except the state-change handler catches its own
 * exceptions, logs them and shows an error dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using DrameTra.Forms.Transactions.Sales;

namespace DrameTra.Forms.Transactions.SalesCustomerDisplay
{
    /// <summary>
    /// Interaction logic for SalesCustomerDisplay.xaml
    /// </summary>

    public partial class SalesCustomerDisplay : Window
    {
        /// <summary>
        /// Static, so all instances share this collection. SetSalesLines replaces it with a new
        /// object rather than filling it, so the CollectionChanged handler attached in
        /// SalesDataGrid_Loaded stays on the old collection.
        /// </summary>
        public static ObservableCollection<SalesLine> saleslines;
        /// <summary>
        /// Within this class, FillDefaultValues sets date, time and number, and NewSales zeroes
        /// every field below; the client and amount fields are not written anywhere else here.
        /// </summary>
        public static string sales_date = "";
        public static string sales_time = "";
        public static long sales_client_id = 0;
        public static string sales_client_name = "";
        public static double sales_total = 0;
        public static double sales_discount = 0;
        public static double sales_tips1 = 0;
        public static double sales_total_after_discount = 0;
        public static double sales_tax = 0;
        public static double sales_general_total = 0;
        public static long sales_number = 0;

        public SalesCustomerDisplay()
        {
            try
            {
                // Must run first, because the named controls used by the fill methods are null
                // until the XAML is loaded.
                InitializeComponent();

                FillDefaultValues();
                FillCurrencyInLabels();

                // Created before the grid's Loaded event, so SalesDataGrid_Loaded finds a non-null
                // ItemsSource and can attach its CollectionChanged handler.
                saleslines = new ObservableCollection<SalesLine>();
                SalesDataGrid.ItemsSource = saleslines;

                // Create a semi-transparent background with the logo image
                ImageBrush backgroundImageBrush = new ImageBrush
                {
                    ImageSource = new BitmapImage(new Uri(FilesAndFolders.GetLogoImageFilePath())),
                    Stretch = Stretch.None,
                    TileMode = TileMode.None
                };
                // Stretch.None keeps the logo at its native size instead of scaling it to the
                // grid.
                SalesDataGrid.Background = backgroundImageBrush;
                // The opacity is set on the brush, not on the grid, so only the logo fades and the
                // rows stay fully opaque.
                SalesDataGrid.Background.Opacity = 0.5;
            }
            catch (Exception ex)
            {
                // If the logo path gives an invalid Uri, the exception lands here after the
                // collection is already bound, so the window still works without a background.
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Toggle the visibility and text of the general_total_lbl,
        /// general_total_txt, credit_card_general_total_lbl, and
        /// credit_card_general_total_txt.
        /// </summary>
        /// <param name="dualPricingActive">A boolean to indicate whether
        /// the dual pricing is active or not.</param>
        public void ToggleDualPricingTotals(bool dualPricingActive)
        {
            try
            {
                // In dual pricing mode the single total splits into a cash total and a credit card
                // total. The font drops from 85 to 40 so both fit.
                general_total_lbl.Text = dualPricingActive ?
                    "Cash Total" : "General Total";
                general_total_txt.FontSize = dualPricingActive ? 40 : 85;
                credit_card_general_total_lbl.Visibility = dualPricingActive ?
                    Visibility.Visible : Visibility.Collapsed;
                credit_card_general_total_txt.Visibility = dualPricingActive ?
                    Visibility.Visible : Visibility.Collapsed;
                // The pay buttons appear only in dual pricing mode, so the click forwarding
                // further down can only be reached then.
                general_total_btn.Visibility = dualPricingActive ?
                    Visibility.Visible : Visibility.Collapsed;
                credit_card_general_total_btn.Visibility = dualPricingActive ?
                    Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        public void SetSalesLines(ObservableCollection<SalesLine> sales_saleslines)
        {
            try
            {
                // Create a new ObservableCollection to update the reference
                saleslines = new ObservableCollection<SalesLine>(sales_saleslines.ToList());

                // Rebinding is needed because ItemsSource still points at the previous collection
                // object.
                SalesDataGrid.ItemsSource = saleslines;

                // Scrolls so the last line, usually the newest item, is visible on the customer
                // screen.
                UIDatagridHelper.ScrollDatagridIntoView(SalesDataGrid, SalesDataGrid.Items.Count - 1);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void FillDefaultValues()
        {
            try
            {
                // The sales number shown is whatever GetMaxSalesNumber returns. The POS name is
                // looked up from the session's pos_id.
                sales_date = UIDateTime.FormatDateAsString(DateTime.Now); date_txt.Text = sales_date;
                sales_time = UIDateTime.FormatTimeAsString(DateTime.Now); time_txt.Text = sales_time;
                sales_number = SalesHeaders.GetMaxSalesNumber(); sales_number_txt.Text = sales_number.ToString();
                pos_txt.Text = Warehouses.GetFieldbyID("name", Session.settings.pos_id);
                register_txt.Text = Session.settings.register_number.ToString();
                total_items_txt.Text = "0.00"; total_qty_txt.Text = "0.00";
                // Amount fields carry the primary currency text as a prefix. Discount and tips do
                // not, because FillCurrencyInLabels puts the currency into their labels instead.
                total_txt.Text = Session.primary_currency.nativeDescription + " 0.00"; discount_txt.Text = "0.00"; tips1_txt.Text = "0.00"; total_after_discount_txt.Text = Session.primary_currency.nativeDescription + " 0.00"; tax_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                general_total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                credit_card_general_total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Does not compute the header totals; it copies the strings it is given. It then
        /// recomputes each line TOTAL as QTY × UP × (1 − Discount/100), with Discount as a percent:
        /// QTY "2.00", UP "10.00", Discount "15.00" gives 2 × 10 × 0.85 = "17.00".
        /// </summary>
        public void CalculateTotals(string totalTxt, string discountTxt, string tips1Txt, string totalAfterDiscountTxt, string taxTxt, string generalTotalTxt,string credtiCardTotalTxt, string totalItemsTxt, string totalQtyTxt)
        {
            try
            {
                total_txt.Text = totalTxt;
                discount_txt.Text = discountTxt;
                tips1_txt.Text = tips1Txt;
                total_after_discount_txt.Text = totalAfterDiscountTxt;
                tax_txt.Text = taxTxt;
                general_total_txt.Text = generalTotalTxt;
                credit_card_general_total_txt.Text = credtiCardTotalTxt;
                total_items_txt.Text = totalItemsTxt;
                total_qty_txt.Text = totalQtyTxt;

                // saleslines is static and assigned only in the constructor and SetSalesLines, so
                // it can be null before either has run.
                if (saleslines != null)
                {
                    foreach (SalesLine item in saleslines)
                    {
                        // Text that is not numeric throws. The header texts above are already set
                        // by then, but lines after the failing one keep their old TOTAL.
                        item.TOTAL = (Convert.ToDouble(item.QTY) * Convert.ToDouble(item.UP) * (1 - Convert.ToDouble(item.Discount) / 100)).ToString("N2");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        public void NewSales()
        {
            try
            {
                // Clearing these is partly undone at once: FillDefaultValues below sets date, time
                // and number again.
                sales_date = "";
                sales_time = "";
                sales_client_id = 0;
                sales_client_name = "";
                sales_total = 0;
                sales_discount = 0;
                sales_tips1 = 0;
                sales_total_after_discount = 0;
                sales_tax = 0;
                sales_general_total = 0;
                sales_number = 0;

                // Cleared in place, so a handler attached to this collection gets a Reset event
                // and calls CalculateTotals on an empty list. A null collection throws here and is
                // caught below.
                saleslines.Clear();
                SalesDataGrid.ItemsSource = saleslines;

                FillDefaultValues();
                this.InvalidateVisual();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Appends with +=, so each call adds the currency again; in this class only the
        /// constructor calls it.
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
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        /// <summary>
        /// Appends to the current collection without clearing it first. Item details are loaded per
        /// line by item_id.
        /// </summary>
        public void SetDatagridSource(List<SalesDetailHold> stock_mvtdetails)
        {
            try
            {
                string vat;
                foreach (SalesDetailHold item in stock_mvtdetails)
                {
                    Item i = Items.LoadRecordByID(item.item_id);
                    // A blank or whitespace vat becomes "No"; any other value has its first letter
                    // upper-cased and is shown as given.
                    if (string.IsNullOrEmpty(i.vat) || string.IsNullOrWhiteSpace(i.vat))
                    {
                        vat = "No";
                    }
                    else
                    {
                        vat = StringManipulation.FirstCharToUpper(i.vat);
                    }
                    double discountValue = Convert.ToDouble(item.disc1);

                    // Gift card lines are shown with the card number in brackets before the item
                    // name.
                    string itemName = string.IsNullOrEmpty(item.giftCardNumber) ? i.name : "[" + item.giftCardNumber + "]" + " " + i.name;

                    // TOTAL here leaves out the discount. CalculateTotals applies it later: qty 3,
                    // price 4.5, disc1 10 gives TOTAL "13.50" here and "12.15" after. VATRate is
                    // "0" for non-taxable items and "0.00" when vatRate is null. Each Add raises
                    // CollectionChanged, so an attached handler runs once per line.
                    saleslines.Add(new SalesLine { ItemID = item.item_id.ToString(), UPC = i.barCode, Description = itemName, UP = Convert.ToDouble(item.unitPriceSC).ToString("N2"), QTY = Convert.ToDouble(item.qty).ToString("N2"), Taxable = vat, VATRate = vat == "No" ? "0" : i.vatRate?.ToString("N2") ?? "0.00", Unit = i.unit, Discount = discountValue.ToString("N2"), TOTAL = (Convert.ToDouble(item.qty) * Convert.ToDouble(item.unitPriceSC)).ToString("N2") });
                }
                SalesDataGrid.ItemsSource = saleslines;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With a second screen, the window moves to the first non-primary one and is
                // maximized; on a single-screen setup it closes, so no customer display is shown.
                if (UIScreenHandler.ScreenCount() > 1)
                {
                    // sender is this window, since the handler is attached to its own Loaded
                    // event.
                    Window windowOnNonPrimaryScreen = sender as Window;

                    UIScreenHelper.ShowOnMonitor(UIScreenHandler.GetFirstNonPrimaryScreen(), this);

                    windowOnNonPrimaryScreen.WindowState = WindowState.Maximized;
                }
                else
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Reformats the typed value to two decimals. Empty or non-numeric text throws a
        /// FormatException, which shows the error dialog.
        /// </summary>
        private void Discount_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                double value = 0;
                value = Convert.ToDouble(discount_txt.Text);
                discount_txt.Text = value.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Tips1_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                double value = 0;
                value = Convert.ToDouble(tips1_txt.Text);
                tips1_txt.Text = value.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Passes the current texts back in, so the header stays as it is and only the line TOTALs
        /// are recomputed with the current discounts.
        /// </summary>
        private void Discount_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                CalculateTotals(total_txt.Text, discount_txt.Text, tips1_txt.Text, total_after_discount_txt.Text, tax_txt.Text, general_total_txt.Text, credit_card_general_total_txt.Text, total_items_txt.Text, total_qty_txt.Text);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Tips1_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                CalculateTotals(total_txt.Text, discount_txt.Text, tips1_txt.Text, total_after_discount_txt.Text, tax_txt.Text, general_total_txt.Text, credit_card_general_total_txt.Text, total_items_txt.Text, total_qty_txt.Text);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        #region TotalsHandling

        /// <summary>
        /// Runs on every add, remove or clear of the collection that was bound when the grid
        /// loaded.
        /// </summary>
        private void DataGrid_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                CalculateTotals(total_txt.Text, discount_txt.Text, tips1_txt.Text, total_after_discount_txt.Text, tax_txt.Text, general_total_txt.Text, credit_card_general_total_txt.Text, total_items_txt.Text, total_qty_txt.Text);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Attaches only to the collection bound at this moment. A collection bound later through
        /// SetSalesLines gets no handler.
        /// </summary>
        private void SalesDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DataGrid dataGrid = (DataGrid)sender;
                if (dataGrid != null && dataGrid.ItemsSource != null)
                {
                    ObservableCollection<SalesLine> collection = dataGrid.ItemsSource as ObservableCollection<SalesLine>;
                    if (collection != null)
                    {
                        collection.CollectionChanged += this.DataGrid_CollectionChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Whenever the display is activated, the owner is re-enabled, shown and focused, so input
        /// goes back to the sales window.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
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
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void General_total_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Casts the owner to the Sales window. Any other owner type throws
                // InvalidCastException, which is caught and shown.
                if (this.Owner != null) ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).cash_btn_Click(sender, e);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Credit_card_general_total_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same forwarding as the cash button, but to the owner's credit card handler.
                if (this.Owner != null) ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).credit_card_btn_Click(sender, e);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        #endregion

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Any restore to normal size is snapped straight back to maximized; only minimizing is
            // kept.
            if (WindowState != WindowState.Minimized) WindowState = WindowState.Maximized;
        }
    
    }
}
