/*
 * Builds a window of discount buttons from the company's sales discounts and passes the chosen
 * percentage to the owning Sales window. The constructor loads the XAML and draws one button per
 * SalesDiscount, with its discPerc in the button's Tag. A click reads that Tag into
 * selectedDiscount, highlights the clicked button, calls the owner's ApplyDiscountForAllItems and
 * closes. Window_Closed then returns focus to the owner and its upc_txt box. Each method catches
 * its own exceptions, logs them and shows the text in an error dialog rather than letting them
 * propagate.
 */
namespace DrameTra.Forms.Transactions.Discounts
{
    using POSSPRO_Models;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public partial class Discounts : Window
    {
        /// <summary>
        /// Percentage read from the clicked button's Tag; it stays 0 until a button is clicked, and
        /// it is the value ApplyDiscountInSales hands to the owner.
        /// </summary>
        double selectedDiscount = 0;
        public Discounts()
        {
            try
            {
                this.InitializeComponent();
                // Must follow InitializeComponent, because DrawDiscountButtons adds buttons to
                // items_grid, which InitializeComponent sets up.
                DrawDiscountButtons();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void DrawDiscountButtons()
        {
            try
            {
                // Discounts are scoped to the session's company; an empty list yields no buttons,
                // and the grid helper below is still called with a count of 0.
                List<SalesDiscount> results = SalesDiscounts.LoadAllSalesDiscounts(LorroNia.Session.company.id);

                foreach (SalesDiscount item in results)
                {
                    Button btnG = new Button();

                    // Tag carries the percentage so the shared click handler can tell which
                    // discount was picked without a lookup; the label below shows the same value.
                    btnG.Tag = item.discPerc;
                    btnG.Height = 50;
                    // Default unselected colour; ChangeButtonsColors reapplies this same value to
                    // every button that was not clicked.
                    btnG.Background = new SolidColorBrush(Color.FromArgb(255, 69, 133, 155));
                    btnG.Margin = new Thickness(0, 0, 10, 10);
                    btnG.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

                    // All buttons share one handler, and the sender identifies which one was
                    // pressed.
                    btnG.Click += Discount_button_Click;

                    var stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Horizontal;

                    Label itemName = new Label();
                    itemName.Content = item.discPerc;
                    itemName.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    itemName.FontSize = 12;
                    itemName.Margin = new Thickness(0, 5, 0, 0);

                    // Every button uses the same packed resource icon, which the horizontal
                    // StackPanel places to the left of the label.
                    BitmapImage btnImage = new BitmapImage(new Uri("/DrameTra;component/Public/Images/2_White/Discount_50.png", UriKind.Relative));
                    Image image = new Image();
                    image.Source = btnImage;
                    image.Stretch = Stretch.Uniform;
                    image.Width = 35;
                    image.Height = 35;
                    image.Margin = new Thickness(0, 0, 10, 0);

                    stackPanel.Children.Add(image);
                    stackPanel.Children.Add(itemName);

                    btnG.Content = stackPanel;

                    items_grid.Children.Add(btnG);
                }
                // Called once after the loop with the final button count and 4, so the helper sees
                // every button that was added.
                EVBEVEL.UIUniformGridHelper.DynamicallySetNumberOfRows(results.Count, 4, items_grid);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Discount_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.selectedDiscount = Convert.ToDouble((sender as Button).Tag);

                // The highlight is set before the discount is applied, but ApplyDiscountInSales
                // closes the window right after, so the highlight stays visible only if applying
                // fails.
                this.ChangeButtonsColors(sender);

                this.ApplyDiscountInSales();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void ChangeButtonsColors(object sender)
        {
            try
            {
                foreach (Button children in this.items_grid.Children)
                {
                    // Tags are compared as whole numbers, so any button whose percentage converts
                    // to the same integer as the clicked one gets the highlight colour, and all
                    // others are reset to the default.
                    if (Convert.ToInt64(children.Tag) == Convert.ToInt64((sender as Button).Tag))
                    {
                        children.Background = new SolidColorBrush(Color.FromArgb(255, 141, 108, 159));
                    }
                    else
                    {
                        children.Background = new SolidColorBrush(Color.FromArgb(255, 69, 133, 155));
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Closing without a choice leaves the owner's items without a discount from this window.
        /// </summary>
        private void Back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Applies selectedDiscount to every item through the owning Sales window; if Owner is not
        /// a Sales window, the cast yields null, the call throws, and the catch reports it.
        /// </summary>
        private void ApplyDiscountInSales()
        {
            try
            {
                (this.Owner as DrameTra.Forms.Transactions.Sales.Sales).ApplyDiscountForAllItems(this.selectedDiscount);
                // Close runs only after the owner has applied the discount, so a failed apply
                // keeps the window open for another choice.
                this.Close();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Returns focus first to the owning Sales window and then to its upc_txt box, so input
        /// resumes in that field after this dialog closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                (this.Owner as DrameTra.Forms.Transactions.Sales.Sales).Focus();
                (this.Owner as DrameTra.Forms.Transactions.Sales.Sales).upc_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
