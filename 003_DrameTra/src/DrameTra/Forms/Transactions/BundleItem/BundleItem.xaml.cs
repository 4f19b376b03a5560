/*
 * A WPF dialog that lists every bundle containing one item and lets the cashier pick a bundle and
 * a quantity for it. On load, GetData reads the item and a discount from session flash storage,
 * fills the header labels and fetches the item's bundle ids. DrawBundledItems then loads each
 * bundle and has DrawBundle build one row for it. Each row's buttons carry the bundle id in Tag
 * and find their quantity box by the name "qtyNb_" plus that id. Selecting a bundle adds its
 * items, scaled by the quantity, to the owning Sales window and closes the dialog, while a second
 * set of handlers uses a single qty_txt box to add the item alone. Every method catches its own
 * exceptions, logs them and shows them in a message box.
 */
using LorroNia;
using POSSPRO_Models;
using DrameTra.Forms.Transactions.Sales;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using UITouchBox;

namespace DrameTra.Forms.Transactions.BundleItem
{
    public partial class BundleItem : Window
    {
        /// <summary>
        /// The item whose bundles are shown. GetData replaces it from flash storage, and
        /// Select_item_btn_Click later sends it to the owner. If that read throws, it stays the
        /// empty Item created here.
        /// </summary>
        Item item = new Item();
        /// <summary>
        /// Bundle ids filled by GetData and walked by DrawBundledItems. If it is empty, no bundle
        /// rows are drawn.
        /// </summary>
        List<long> bundleIds = new List<long>();
        /// <summary>
        /// Only builds the XAML tree here. Session data is read later, in Window_Loaded.
        /// </summary>
        public BundleItem()
        {
            try
            {
                // A failure here is logged and shown instead of thrown, so construction still
                // returns a window.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Runs GetData before DrawBundledItems because drawing iterates bundleIds. GetData
        /// swallows its own errors, so drawing still runs on whatever bundleIds holds, which is the
        /// empty initial list if the lookup failed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GetData();
                DrawBundledItems();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void GetData()
        {
            try { 
                // The caller must put the chosen item into flash storage under
                // "bundledItemSelected" before showing this window.
                item = Session.GetFlashObject("bundledItemSelected");
                // This discount is only displayed. Nothing else in this class uses it.
                var bundledItemDiscount = Convert.ToDouble(Session.GetFlashVariable("bundledItemDiscount"));
                description_lbl.Content = item.name;
                upc_lbl.Content = "UPC: " + item.barCode;
                sku_lbl.Content = "SKU: " + item.code;
                // "N2" gives two decimals with group separators in the current culture, e.g.
                // 1234.5 shows as "1,234.50" under en-US.
                selling_price_lbl.Content = "Selling Price: " + item.sellingPriceSc.ToString("N2") + " " + Session.primary_currency.code;
                discount_lbl.Content = "Discount: " + bundledItemDiscount.ToString("N2") + " %";

                // These ids decide which rows DrawBundledItems will build.
                bundleIds = POSSPRO_Models.BundleItems.GetBundleIdsByItemId(item.id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void DrawBundledItems()
        {
            try
            {
                // Clearing first means a second call redraws the list instead of appending
                // duplicate rows.
                bundled_items_sp.Children.Clear();

                foreach (var bundleId in bundleIds)
                {
                    // Each bundle is loaded with its own lookup, so n ids cost n loads.
                    var bundle = POSSPRO_Models.BundleItems.LoadBundleById(bundleId);

                    DrawBundle(bundle);
                }


            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Builds one horizontal row: a name label, the original price, the bundle price, then a
        /// nested panel holding "-", the quantity box, "+" and "Select Bundle". A separator line is
        /// added after the row.
        /// </summary>
        private void DrawBundle(POSSPRO_Models.Bundle bundle)
        {
            try
            {
                var tmpSp = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Top
                };

                // Two runs in one wrapping TextBlock, with the bundle name in red at 15 and the
                // bundle.Items text below at 12. They wrap within the 200-wide label.
                var bundleLbl = new Label
                {
                    Width = 200,
                    Margin = new Thickness(10, 0, 0, 0),
                    FontFamily = new FontFamily("Calibri"),
                    FontWeight = FontWeights.Bold,


                    Content = new TextBlock
                    {
                        TextWrapping = TextWrapping.Wrap,
                        Inlines =
                {
                    new Run(bundle.BundleName) { Foreground = new SolidColorBrush(Colors.Red),FontSize=15},
                    new LineBreak(),
                    new Run(bundle.Items) { Foreground = new SolidColorBrush(Color.FromArgb(255, 26, 74, 106)),FontSize=12},

                }
                    }
                };

                // Original and bundle prices are both shown in the session's primary currency
                // code, the bundle price in red.
                var originalPriceLbl = new Label()
                {
                    Content = bundle.OriginalPrice.ToString("N2") + " " + Session.primary_currency.code,
                    Width = 130,
                    Height = 30,
                    Margin = new Thickness(10, 0, 0, 0),
                    FontFamily = new FontFamily("Calibri"),
                    FontSize = 15,
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 26, 74, 106)),
                    FontWeight = FontWeights.Bold,

                };

                var bundlePriceLbl = new Label()
                {
                    Content = bundle.BundlePrice.ToString("N2") + " " + Session.primary_currency.code,
                    Width = 130,
                    Height = 30,
                    Margin = new Thickness(10, 0, 0, 0),
                    FontFamily = new FontFamily("Calibri"),
                    FontSize = 15,
                    Foreground = new SolidColorBrush(Colors.Red),
                    FontWeight = FontWeights.Bold,
                };

                var tmpSp2 = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment=HorizontalAlignment.Left
                };

                // Tag holds the bundle id so the one shared click handler can tell which row's
                // button was pressed.
                var remove_qty_btn = new Button()
                {
                    Tag = bundle.id,
                    Background = new SolidColorBrush(Color.FromArgb(255, 66, 143, 195)),
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                    Margin = new Thickness(5, 2, 5, 2),
                    Style = (Style)Application.Current.Resources["SalesButtonRoundCorner"],
                    Width = 35,
                    Height = 35,
                    FontSize = 18,
                    BorderBrush = null,
                    Content = "-"
                };
                remove_qty_btn.Click += Bundle_Remove_Button_Click;

                // The name "qtyNb_" plus the bundle id is the key the handlers pass to
                // UIHelper.FindChild. Every bundle's quantity starts at "1.00".
                var qty_txt = new TouchNumericBox
                {
                    Name = "qtyNb_" + bundle.id,
                    Margin = new Thickness(10, 0, 5, 0),
                    TextAlignment = TextAlignment.Center,
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 114, 0)),
                    FontFamily = new FontFamily("Calibri"),
                    FontSize = 20,
                    FontWeight = FontWeights.Bold,
                    SelectionBrush = null,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = 30,
                    Width = 50,
                    Text = "1.00"
                };
                // Reverts bad input to "1.00" when the box loses focus, so the select handler
                // normally reads a positive number.
                qty_txt.LostFocus += Bundle_Qty_Lost_Focus;

                var add_qty_btn = new Button()
                {
                    Tag = bundle.id,
                    Background = new SolidColorBrush(Color.FromArgb(255, 66, 143, 195)),
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                    Margin = new Thickness(10, 2, 10, 2),
                    Style = (Style)Application.Current.Resources["SalesButtonRoundCorner"],
                    Width = 35,
                    Height = 35,
                    FontSize = 18,
                    BorderBrush = null,
                    Content = "+"
                };
                // The add and remove buttons share handlers across all rows and tell rows apart
                // only by Tag.
                add_qty_btn.Click += Bundle_Add_Button_Click;

                var select_item_btn = new Button()
                {
                    Tag = bundle.id,
                    Margin = new Thickness(10, 5, 5, 5),
                    Height = 45,
                    Width = 150,
                    Background = new SolidColorBrush(Color.FromArgb(255, 64, 186, 100)),
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                    FontSize = 16,
                    FontWeight = FontWeights.Bold,
                    Style = (Style)Application.Current.Resources["MenuButton"],
                    BorderBrush = null,
                    Content = "Select Bundle",
                    ToolTip = "Select Bundle"
                };
                // Select is the only control here that adds anything to the sale.
                select_item_btn.Click += Bundle_Select_Button_Click;

                tmpSp.Children.Add(bundleLbl);
                tmpSp.Children.Add(originalPriceLbl);
                tmpSp.Children.Add(bundlePriceLbl);

                tmpSp2.Children.Add(remove_qty_btn);
                tmpSp2.Children.Add(qty_txt);
                tmpSp2.Children.Add(add_qty_btn);
                tmpSp2.Children.Add(select_item_btn);

                tmpSp.Children.Add(tmpSp2);

                // The row is added before its separator, so every bundle is followed by a line.
                bundled_items_sp.Children.Add(tmpSp);

                var line = new Separator
                {
                    Height = 2,
                    Margin = new Thickness(10, 1, 10, 1),
                    VerticalAlignment = VerticalAlignment.Top,
                    BorderBrush = new SolidColorBrush(Color.FromArgb(255, 181, 188, 194)),
                    Background = new SolidColorBrush(Color.FromArgb(255, 181, 188, 194)),
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 181, 188, 194))
                };

                bundled_items_sp.Children.Add(line);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Bundle_Remove_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A missing sender or Tag yields "", and the handler then does nothing.
                String bundleId = (sender as Button)?.Tag?.ToString() ?? "";
                if (!String.IsNullOrEmpty(bundleId))
                {
                    var bundle_txt = UIHelper.FindChild<TouchNumericBox>(bundled_items_sp, "qtyNb_" + bundleId);

                    // Subtracts only when the value is above 1, so the result stays above zero:
                    // 2.00 becomes 1.00, 1.00 is left as is, and 1.50 becomes 0.50.
                    if (Convert.ToDouble(bundle_txt.Text) > 1)
                    {
                        // Writes the value back in "N2" form so the box keeps two decimals.
                        bundle_txt.Text = (Convert.ToDouble(bundle_txt.Text) - 1).ToString("N2");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void Bundle_Add_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same Tag lookup as the remove handler. This side has no upper limit.
                String bundleId = (sender as Button)?.Tag?.ToString() ?? "";

                if (!String.IsNullOrEmpty(bundleId))
                {
                    var bundle_txt = UIHelper.FindChild<TouchNumericBox>(bundled_items_sp, "qtyNb_" + bundleId);
                    // Adds one to whatever the box holds, e.g. 1.50 becomes 2.50.
                    bundle_txt.Text = (Convert.ToDouble(bundle_txt.Text) + 1).ToString("N2");
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Bundle_Select_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The id is kept as a string to rebuild the box name and converted to a long for
                // the database lookup.
                String bundleId = (sender as Button)?.Tag?.ToString() ?? "";

                if (!String.IsNullOrEmpty(bundleId))
                {
                    var bundle_id = Convert.ToInt64(bundleId);
                    var bundle_txt = UIHelper.FindChild<TouchNumericBox>(bundled_items_sp, "qtyNb_" + bundleId);
                    // Multiplier applied to every item's quantity in the bundle.
                    var bundle_multiplier = Convert.ToDouble(bundle_txt.Text);

                    var bundleItems = POSSPRO_Models.BundleItems.GetBundleItemsByBundleId(bundle_id);
                   
                    // Read once and passed to every item of this bundle, so all rows added by one
                    // selection share the same number.
                    var nextBundledItemNumber = Session.GetFlashVariable("bundledItemNextNumber");
                    
                    // Quantity sent for each item is its bundle quantity times the multiplier,
                    // e.g. qty 2 with a box value of 3.00 sends 6. The bundle's own discount and
                    // name go with it.
                    foreach (var bundleItem in bundleItems){
                        // Each item is loaded by id, one lookup per bundle line. The cast requires
                        // Owner to be a Sales window.
                        var tmpItem = POSSPRO_Models.Items.LoadRecordByID(bundleItem.item_id);
                        ((Sales.Sales)Owner).AddBundledItemToGrid(tmpItem, bundleItem.qty * bundle_multiplier, bundleItem.discount,bundleItem.bundleName, nextBundledItemNumber);
                    }

                    // Closes only after every item was added. If one fails, the window stays open
                    // and the items already added remain in the grid.
                    Close();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Shared by all bundle quantity boxes. The cast needs the sender to be a TextBox. Text
        /// that is not a number above zero is reset to "1.00" with a warning toast, and valid text
        /// is reformatted as a number.
        /// </summary>
        private void Bundle_Qty_Lost_Focus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!LorroNia.Validation.StringIsNumericAndLargerThanZero(((TextBox)sender).Text))
                {
                    Message.Notify("Please Fill a Numeric Value Greater Than Zero", "Warning", ToastNotificationType.Warning);
                    ((TextBox)sender).Text = "1.00";
                }
                else
                {
                    UITextBoxHelper.FormatTextFieldAsNumber(((TextBox)sender));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Leaves without adding anything to the sale.
        /// </summary>
        private void Back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Gives focus back to the owning Sales window and then its upc_txt box. This handler also
        /// runs after a selection closes the dialog.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                ((Sales.Sales)this.Owner).Focus();
                ((Sales.Sales)this.Owner).upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Works on the single XAML qty_txt box, not the per-bundle boxes, with the same rule of
        /// subtracting only above 1.
        /// </summary>
        private void Remove_qty_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double value = Convert.ToDouble(qty_txt.Text);
                if (value > 1)
                    qty_txt.Text = (value - 1).ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Adds one to qty_txt with no upper limit.
        /// </summary>
        private void Add_qty_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double value = Convert.ToDouble(qty_txt.Text);
                qty_txt.Text = (value + 1).ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Adds the item itself rather than a bundle, with qty_txt as the quantity, through the
        /// owner's AddItemToGrid, then closes.
        /// </summary>
        private void Select_item_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var bundleMultipler = Convert.ToDouble(qty_txt.Text);
                ((Sales.Sales)this.Owner).AddItemToGrid(item, false, 0, bundleMultipler);

                Close();
            }
            
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Same check as the bundle boxes, applied to qty_txt: a value that is not numeric and
        /// above zero becomes "1.00", and anything else is reformatted.
        /// </summary>
        private void Qty_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!LorroNia.Validation.StringIsNumericAndLargerThanZero(qty_txt.Text))
                {
                    Message.Notify("Please Fill a Numeric Value Greater Than Zero", "Warning", ToastNotificationType.Warning);
                    qty_txt.Text = "1.00";
                }
                else
                {
                    UITextBoxHelper.FormatTextFieldAsNumber(qty_txt);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


    }
}
