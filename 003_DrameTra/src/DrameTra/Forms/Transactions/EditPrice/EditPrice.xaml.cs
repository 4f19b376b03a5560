/*
 * Collects a price change for the current snack/restaurant sale and adds it to the owning sales
 * window as one line for a preference-configured item. The constructor reads the sale's subtotal
 * and tax total from session flash objects, builds one button per sales discount and loads the
 * item. The mode buttons set selectionType and taxType, and Save validates the item and the
 * inputs. CalculatePriceChangeAmount then turns the typed amount into a before-tax change, stores
 * it in a field and returns the resulting sale total. Only when that total is not negative is the
 * before-tax amount passed to the owner, after which the window closes.
 */
using ZALTEVIK;
using DrameTra.Forms.Transactions.SalesSnackRestaurant;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using UITouchBox;

namespace DrameTra.Forms.Transactions.EditPrice
{
    public partial class EditPrice : Window
    {
        /// <summary>
        /// Replaced by ShowItem; while the item has an id of 0, Save refuses to add a line.
        /// </summary>
        private Item item = new Item();

        /// <summary>
        /// Keyed by preference description; ShowItem reads the price-change item SKU from here, so
        /// it must be loaded first.
        /// </summary>
        private Dictionary<string, SystemPreference> preferences = new Dictionary<string, SystemPreference>();

        /// <summary>
        /// 0 means no mode is chosen yet, 1 means add/deduct and 2 means overwrite; Save rejects 0.
        /// </summary>
        int selectionType = 0;
        /// <summary>
        /// 0 means unchosen, 1 means before tax and 2 means after tax (tax included); Save rejects
        /// 0.
        /// </summary>
        int taxType = 0;

        /// <summary>
        /// Written by CalculatePriceChangeAmount and read by Save right after it, so it is only
        /// valid directly after that call; this rounded value is what the owner receives.
        /// </summary>
        double calculatedPriceChangeAmountBeforeTax = 0;

        SolidColorBrush green = (SolidColorBrush)new BrushConverter().ConvertFromString("#FF3B9D7D");
        SolidColorBrush blue = (SolidColorBrush)new BrushConverter().ConvertFromString("#FF45859B");

        /// <summary>
        /// Totals of the sale before this change; generalTotal is their sum and is the baseline for
        /// overwrite-after-tax and for the negative-total check.
        /// </summary>
        double subTotal = 0;
        double taxTotal = 0;
        double generalTotal = 0;

        public EditPrice()
        {
            try
            {
                InitializeComponent();

                preferences = SystemPreferences.LoadRecordsByDescription(new List<string>{ "SnackRestaurantTaxablePriceChangeItemSku" });

                amount_txt.Focus();

                // These must be read before any discount button can be clicked, because the
                // discount amount is a share of subTotal.
                subTotal = Convert.ToDouble(Session.GetFlashObject("snackSalesSubTotalEditPrice"));
                taxTotal = Convert.ToDouble(Session.GetFlashObject("snackSalesTaxTotalEditPrice"));

                generalTotal = subTotal + taxTotal;

                DrawDiscountButtons();

                // Runs after the preferences are loaded, since it indexes them; a missing key
                // throws inside ShowItem and is logged there.
                ShowItem();
            }
            catch (Exception m)
            {
                Log.LogError(m);
                Message.Show(this, m.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        public void ShowItem()
        {
            try
            {
                // The SKU comes from the SnackRestaurantTaxablePriceChangeItemSku preference, and
                // the loaded item is used for every line this window adds.
                item = Items.LoadRecordBySKU(preferences["SnackRestaurantTaxablePriceChangeItemSku"].preferenceValue);
                item_txt.Text = item.name;
            }
            catch (Exception m)
            {
                Log.LogError(m);
                Message.Show(this, m.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        private void DrawDiscountButtons()
        {
            try
            {
                List<SalesDiscount> discounts = SalesDiscounts.LoadAllSalesDiscounts(Session.company.id);

                if (discounts.Count > 0)
                {
                    foreach (var discount in discounts)
                    {
                        var dButton = new Button();

                        // The percentage is kept in Tag so the shared click handler can tell which
                        // discount was pressed.
                        dButton.Tag = discount.discPerc;

                        dButton.Click += discount_button_Click;
                        dButton.Height = 50;
                        dButton.Background = new SolidColorBrush(Color.FromArgb(255, 69, 133, 155));
                        dButton.Margin = new Thickness(0, 0, 10, 10);
                        dButton.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

                        var stack = new StackPanel()
                        {
                            Orientation = System.Windows.Controls.Orientation.Horizontal
                        };

                        var label = new Label()
                        {
                            Content = discount.discPerc,
                            Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                            FontSize = 12,
                            Margin = new Thickness(0, 5, 0, 0)
                        };

                        var image_source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DrameTra;component/Public/Images/2_White/Discount_50.png", UriKind.Relative));

                        var dImage = new Image()
                        {
                            Source = image_source,
                            Stretch = System.Windows.Media.Stretch.Uniform,
                            Width = 35,
                            Height = 35,
                            Margin = new Thickness(0, 0, 10, 0)
                        };

                        stack.Children.Add(dImage);
                        stack.Children.Add(label);

                        dButton.Content = stack;

                        discounts_grid.Children.Add(dButton);
                    }

                    // The grid is laid out with 4 passed as the column count, and the window grows
                    // 60 pixels for each additional row returned, matching the 50-pixel button
                    // plus its 10-pixel bottom margin.
                    int additionalRows = UIUniformGridHelper.DynamicallySetNumberOfRows(discounts.Count, 4, discounts_grid);
                    discounts_grid.Visibility = System.Windows.Visibility.Visible;
                    this.Height += (additionalRows * 60);
                }
            }
            catch (Exception m)
            {
                Log.LogError(m);
                Message.Show(this, m.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception m)
            {
                Log.LogError(m);
                Message.Show(this, m.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        private void discount_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Applies the discount as a before-tax deduction on the subtotal, replacing any
                // modes the user picked. For example, 10% of a subtotal of 100 gives an amount of
                // -10 and the description "Discount 10.00%", and Save runs straight away.
                var discountPerc = Convert.ToDouble((sender as Button).Tag);

                AddDeductClicked();
                BeforeTaxClicked();

                amount_txt.Text = ((-1) * discountPerc * subTotal / 100).ToString();
                description_txt.Text = "Discount " + discountPerc.ToString("N2") + "%";

                Save();
            }
            catch (Exception m)
            {
                Log.LogError(m);
                Message.Show(this, m.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        private void add_btn_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private void Save()
        {
            try
            {
                // An id of 0 is treated as no item loaded, for example when the SKU lookup found
                // nothing.
                if (item.id == 0)
                {
                    amount_txt.Focus();

                    Message.Notify("Price Change Item Not Defined", "Error", ToastNotificationType.Error);

                    return;
                }

                if (item.id != 0 && item.isActive != "1")
                {
                    amount_txt.Focus();

                    Message.Notify("Price Change Item Not Active", "Error", ToastNotificationType.Error);

                    return;
                }

                // Only the exact strings "yes" and "Yes" count as taxable, the same test
                // CalculatePriceChangeAmount uses.
                if (item.vat != "yes" && item.vat != "Yes")
                {
                    amount_txt.Focus();

                    Message.Notify("Price Change Item is Not Taxable", "Error", ToastNotificationType.Error);

                    return;
                }

                if (selectionType == 0)
                {
                    amount_txt.Focus();

                    Message.Notify("Specify Type", "Error", ToastNotificationType.Error);

                    return;
                }

                if (taxType == 0)
                {
                    amount_txt.Focus();

                    Message.Notify("Specify Tax Type", "Error", ToastNotificationType.Error);

                    return;
                }

                if (!(amount_txt.Text.Length > 0))
                {
                    amount_txt.Focus();

                    Message.Notify("Fill Price Change Amount", "Warning", ToastNotificationType.Warning);

                    return;
                }

                if (!(description_txt.Text.Length > 0))
                {
                    description_txt.Focus();

                    Message.Notify("Fill Price Change Description", "Warning", ToastNotificationType.Warning);

                    return;
                }

                // Checked last, so an empty field gets the "fill" message rather than the
                // "invalid" one.
                if (!LorroNia.Validation.StringIsNumeric(amount_txt.Text))
                {
                    amount_txt.Focus();

                    Message.Notify("Price Change Amount Invalid", "Warning", ToastNotificationType.Warning);

                    return;
                }

                var calculatedPriceChange = CalculatePriceChangeAmount();

                // A returned total of exactly 0 is accepted; only a total below zero is rejected,
                // and the window then stays open.
                if (calculatedPriceChange >= 0)
                {
                    // Assumes the owner is the SalesSnackRestaurant window; any other owner makes
                    // the cast throw, which the catch below logs.
                    var form = (SalesSnackRestaurant.SalesSnackRestaurant)this.Owner;
                    form.AddItemWithAmountAndDescriptionToSalesLines(item, calculatedPriceChangeAmountBeforeTax, description_txt.Text);

                    Close();
                }
                else
                {
                    Message.Notify("Edit Price changes are not allowed to reach a Negative Total", "Negative Total is not Allowed", ToastNotificationType.Error);
                }
            }
            catch (Exception m)
            {
                Log.LogError(m);
                Message.Show(this, m.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Gives focus back to the sales window whether the dialog closed by Back or after
                // a successful Save.
                var form = (SalesSnackRestaurant.SalesSnackRestaurant)this.Owner;
                form.Focus();
            }
            catch (Exception m)
            {
                Log.LogError(m);
                Message.Show(this, m.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// A selected button gets fill colour c and a white label; an unselected one gets a white
        /// background with a blue border and blue label, whatever c is.
        /// </summary>
        private void SelectButton(Button b, TextBlock l, bool select, SolidColorBrush c)
        {
            b.Background = (select) ? c : Brushes.White;
            b.BorderBrush = (select) ? c : blue;
            l.Foreground = (select) ? Brushes.White : blue;
        }

        private void add_deduct_btn_Click(object sender, RoutedEventArgs e)
        {
            // Choosing add/deduct also switches to before tax, and overwrite switches to after
            // tax; the tax buttons can still change this afterwards.
            AddDeductClicked();
            BeforeTaxClicked();
        }

        private void AddDeductClicked()
        {
            selectionType = 1;
            SelectButton(add_deduct_btn, add_deduct_lbl, true, blue);
            SelectButton(overwrite_btn, overwrite_lbl, false, blue);
        }

        private void overwrite_btn_Click(object sender, RoutedEventArgs e)
        {
            OverwriteClicked();
            AfterTaxClicked();
        }

        private void OverwriteClicked()
        {
            selectionType = 2;
            SelectButton(overwrite_btn, overwrite_lbl, true, blue);
            SelectButton(add_deduct_btn, add_deduct_lbl, false, blue);
        }

        private void before_tax_btn_Click(object sender, RoutedEventArgs e)
        {
            BeforeTaxClicked();
        }

        private void BeforeTaxClicked()
        {
            taxType = 1;
            SelectButton(before_tax_btn, before_tax_lbl, true, green);
            SelectButton(after_tax_btn, after_tax_lbl, false, green);
        }

        private void after_tax_btn_Click(object sender, RoutedEventArgs e)
        {
            AfterTaxClicked();
        }

        private void AfterTaxClicked()
        {
            taxType = 2;
            SelectButton(after_tax_btn, after_tax_lbl, true, green);
            SelectButton(before_tax_btn, before_tax_lbl, false, green);
        }

        /// <summary>
        /// Turns the typed amount into a before-tax change according to the two modes, and returns
        /// the sale total after that change with tax added. With vatRate 10, subTotal 100 and
        /// generalTotal 110: add/deduct after tax with 11 gives 11 / 1.1 = 10; overwrite before tax
        /// with 80 gives 80 - 100 = -20; overwrite after tax with 88 gives (88 - 110) / 1.1 = -20,
        /// and the returned total is 110 - 20 * 1.1 = 88.
        /// </summary>
        private double CalculatePriceChangeAmount()
        {
            bool isTaxable = (item.vat == "yes" || item.vat == "Yes");

            var calculatedPriceChangeAmount = 0.0;

            // The ?? 0 in these branches applies to the whole quotient, so a null item or rate
            // makes the before-tax change 0.
            if (selectionType == 1 && taxType == 1) // +|-
                calculatedPriceChangeAmountBeforeTax = Convert.ToDouble(amount_txt.Text);
            else if (selectionType == 1 && taxType == 2) // + incl tax
                calculatedPriceChangeAmountBeforeTax = (!isTaxable ? Convert.ToDouble(amount_txt.Text) : (Convert.ToDouble(amount_txt.Text) / (1 + item?.vatRate / 100) ?? 0));
            else if (selectionType == 2 && taxType == 1) // overwrite subTotal
                calculatedPriceChangeAmountBeforeTax = Convert.ToDouble(amount_txt.Text) - subTotal;
            else if (selectionType == 2 && taxType == 2) // overwrite total incl tax
                calculatedPriceChangeAmountBeforeTax = (!isTaxable ? Convert.ToDouble(amount_txt.Text) - generalTotal : ((Convert.ToDouble(amount_txt.Text) - generalTotal) / (1 + item?.vatRate / 100) ?? 0));

            // Rounded to cents before the total is worked out, so the returned total and the
            // amount sent to the owner come from the same figure.
            calculatedPriceChangeAmountBeforeTax = Math.Round(calculatedPriceChangeAmountBeforeTax, 2);

            // The tax is added back at the item's rate to compare the new total with zero, and a
            // null rate adds 0 instead of the change.
            calculatedPriceChangeAmount = generalTotal + (calculatedPriceChangeAmountBeforeTax * (1 + item?.vatRate / 100) ?? 0);

            return calculatedPriceChangeAmount;
        }
    }
}
