/*
 * Shows a two-button chooser, CASH or SNAP, records the pick in a session flash variable and
 * returns focus to the owning Sales window. The constructor loads the XAML and draws both buttons,
 * each tagged with its own label text. Button_Click copies the Tag into selectedMode, highlights
 * the button, stores the value under "EBTBalanceSelectedMode", focuses the owner and closes.
 * Closing through back_btn_Click stores nothing, so this window sets no flash variable on that
 * path. Each method catches and logs its own exceptions and shows them in an error dialog.
 */
namespace DrameTra.Forms.Transactions.EBTBalanceSelection
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public partial class EBTBalanceSelection : Window
    {
        /// <summary>
        /// Holds the clicked button's label; it stays empty until Button_Click sets it just before
        /// storing it in the session.
        /// </summary>
        string selectedMode = string.Empty;

        public EBTBalanceSelection()
        {
            try
            {
                this.InitializeComponent();
                // Runs after InitializeComponent because it adds buttons to items_grid.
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
                // The order of these calls sets the grid position: CASH is added first and SNAP
                // second.
                DrawDiscountButton("CASH");
                DrawDiscountButton("SNAP");

                // The first argument is fixed at 2 to match the two buttons just added; adding
                // another mode above means changing it too.
                EVBEVEL.UIUniformGridHelper.DynamicallySetNumberOfRows(2, 2, items_grid);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        private void DrawDiscountButton(string label)
        {
            try
            {
                Button r = new Button();

                // The label text doubles as the Tag, so the value Button_Click stores is exactly
                // the text shown, e.g. "SNAP".
                r.Tag = label;

                // Both buttons share Button_Click, and the sender tells them apart.
                r.Click += Button_Click;

                r.Height = 50;
                // Default colour; ChangeButtonsColors reapplies it to whichever button was not
                // clicked.
                r.Background = new SolidColorBrush(Color.FromArgb(255, 69, 133, 155));
                r.Margin = new Thickness(0, 0, 10, 10);
                r.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

                StackPanel sp = new StackPanel();

                sp.Orientation = Orientation.Horizontal;

                Label l = new Label();
                l.Content = label;
                l.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                l.FontSize = 12;
                l.Margin = new Thickness(0, 5, 0, 0);

                // Both modes use the same payment icon, placed to the left of the label.
                BitmapImage b = new BitmapImage(new Uri("/DrameTra;component/Public/Images/2_White/Payment.png", UriKind.Relative));
                Image i = new Image();
                i.Source = b;
                i.Stretch = Stretch.Uniform;
                i.Width = 35;
                i.Height = 35;
                i.Margin = new Thickness(0, 0, 10, 0);



                sp.Children.Add(i);
                sp.Children.Add(l);

                r.Content = sp;

                items_grid.Children.Add(r);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tag was set from the label string, so ToString returns "CASH" or "SNAP".
                this.selectedMode = (sender as Button).Tag.ToString();

                this.ChangeButtonsColors(sender);

                // Stored in the session so the choice outlives this window, which closes a few
                // lines later.
                LorroNia.Session.SetFlashVariable("EBTBalanceSelectedMode", this.selectedMode);

                (this.Owner as DrameTra.Forms.Transactions.Sales.Sales).Focus();

                // Closing right after storing the mode means the highlight from
                // ChangeButtonsColors is shown only briefly.
                this.Close();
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
                    // Tags are compared as strings; each button whose Tag differs from the clicked
                    // one is reset to the default colour, and the matching one gets the highlight.
                    if (children.Tag.ToString() != (sender as Button).Tag.ToString())
                    {
                        children.Background = new SolidColorBrush(Color.FromArgb(255, 69, 133, 155));
                    }
                    else
                    {
                        children.Background = new SolidColorBrush(Color.FromArgb(255, 141, 108, 159));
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
        /// Leaves without storing a mode and without refocusing the owner, unlike Button_Click.
        /// </summary>
        private void back_btn_Click(object sender, RoutedEventArgs e)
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
    }
}
