/*
 * Shows a cashier how to pay out the change due as a set of bills and coins. The constructor reads
 * the change amount from a static field on SalesPayment into the amount field. It then splits that
 * amount greedily into counts per denomination, largest first, and marks each denomination's
 * button, image and text block on the window. GetDataFromSalesPayment must run before
 * CalculateBillsAndCoins, because the split reads the amount field it sets. Every method logs any
 * exception and shows it in a message box named after the failing method, rather than letting it
 * propagate.
 */
using LorroNia;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Ink;

namespace DrameTra.Forms.Transactions.ReturnVisual
{
    /// <summary>
    /// Interaction logic for ReturnVisual.xaml
    /// </summary>
    public partial class ReturnVisual : Window
    {
        /// <summary>
        /// Change to hand back, copied from SalesPayment; it stays 0 if that read fails.
        /// </summary>
        double amount = 0;
        

        /// <summary>
        /// The order of the calls matters: the amount has to be loaded before it is split.
        /// </summary>
        public ReturnVisual()
        {
            try
            {
                InitializeComponent();
                GetDataFromSalesPayment();
                CalculateBillsAndCoins();

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void GetDataFromSalesPayment()
        {
            try
            {
                amount = Forms.Transactions.SalesPayment.SalesPayment.sales_payment_toreturn;
                // Shown with two decimals and group separators in the current culture.
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The parameter hides the amount field, so only the local copy changes.
        /// </summary>
        public double CleanDecimalsTo2Digits(double amount)
        {
            try
            {
                // Convert.ToInt32 rounds to the nearest integer, not down, so 0.8599999 becomes 86
                // and then 0.86. A value above about 21.4 million overflows Int32 and throws, and
                // the catch then returns 0.
                amount = Convert.ToInt32(amount * 100);
                amount = amount / 100;
                return amount;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return 0.00;
            }
        }



        public void CalculateBillsAndCoins()
        {
            try
            {
                // Works on a copy so the field still holds the full amount after the split.
                double amount_to_count = amount;
                // Only the keys of these two tables are read; they give the denominations in
                // descending order. The counts are stored in the _to_pay tables.
                Dictionary<double, int> bills = new Dictionary<double, int>
                {
                    { 100, 0 },
                    { 50, 0 },
                    { 20, 0 },
                    { 10, 0 },
                    { 5, 0 },
                    { 1, 0 }
                };
                Dictionary<double, int> coins = new Dictionary<double, int>
                {
                    { 0.50, 0 },
                    { 0.25, 0 },
                    { 0.20, 0 },
                    { 0.10, 0 },
                    { 0.05, 0 },
                    { 0.01, 0 }
                };



                Dictionary<double, int> bills_to_pay = new Dictionary<double, int>
                {
                    { 100, 0 },
                    { 50, 0 },
                    { 20, 0 },
                    { 10, 0 },
                    { 5, 0 },
                    { 1, 0 }
                };
                Dictionary<double, int> coins_to_pay = new Dictionary<double, int>
                {
                    { 0.50, 0 },
                    { 0.25, 0 },
                    { 0.20, 0 },
                    { 0.10, 0 },
                    { 0.05, 0 },
                    { 0.01, 0 }
                };


                // Greedy split, for example 137.86: 100 gives 1 (37.86 left), 50 gives 0, 20 gives
                // 1, 10 gives 1, 5 gives 1, and 1 gives 2, leaving 0.86 for the coins.
                foreach (KeyValuePair<double, int> bill in bills)
                {
                    bills_to_pay[bill.Key] = Convert.ToInt32(Math.Floor(amount_to_count / bill.Key));
                    // Subtracts the value of the bills just counted, so the next smaller bill sees
                    // only what remains.
                    amount_to_count -= bill.Key * Math.Floor(amount_to_count / bill.Key);

                }




                // Rounds off the floating-point drift left by the bill subtractions before any
                // coin division.
                amount_to_count = CleanDecimalsTo2Digits(amount_to_count);

                // Continuing 0.86: 0.50 gives 1, 0.25 gives 1, 0.20 gives 0, 0.10 gives 1, 0.05
                // gives 0, and 0.01 gives 1.
                foreach (KeyValuePair<double, int> coin in coins)
                {
                    // Rounds again on each pass so a remainder like 0.0099999 is counted as one
                    // cent instead of floored to zero.
                    amount_to_count = CleanDecimalsTo2Digits(amount_to_count);
                    coins_to_pay[coin.Key] = Convert.ToInt32(Math.Floor(amount_to_count / coin.Key));
                    amount_to_count -= coin.Key * Math.Floor(amount_to_count / coin.Key);
                }





                foreach (KeyValuePair<double, int> bill_to_pay in bills_to_pay)
                {

                    string btn = "";
                    string txt = "";
                    string img = "";

                    // Control names are built from the bill value, for example 20 becomes
                    // payment_20_btn. A name that does not exist gives null, and the first
                    // property set then throws into the catch.
                    btn = "payment_" + bill_to_pay.Key + "_btn";
                    txt = "payment_" + bill_to_pay.Key + "_txt";
                    img = "payment_" + bill_to_pay.Key + "_img";

                    Button button_to_change = (Button)this.FindName(btn);
                    TextBlock textblock_to_change = (TextBlock)this.FindName(txt);
                    Image image_to_change = (Image)this.FindName(img);



                    // A denomination that is not needed is dimmed, and its text goes back to the
                    // default colour with no count.
                    if (bills_to_pay[bill_to_pay.Key] == 0)
                    {
                        textblock_to_change.ClearValue(TextBlock.ForegroundProperty);
                        textblock_to_change.Text = "";

                        image_to_change.Opacity = 0.35;
                        button_to_change.Opacity = 0.35;
                        textblock_to_change.FontSize = 16;
                    }
                    else
                    {
                        textblock_to_change.Foreground = Brushes.Red;
                        // Shows the count in red as a multiplier label, for example "2 X ".
                        textblock_to_change.Text = bills_to_pay[bill_to_pay.Key] + " X ";

                        image_to_change.Opacity = 1;
                        button_to_change.Opacity = 1;
                        textblock_to_change.FontSize = 16;

                    }


                }
                foreach (KeyValuePair<double, int> coin_to_pay in coins_to_pay)
                {
                    string btn = "";
                    string txt = "";
                    string img = "";
                    // Coin names use the value in cents, so 0.25 becomes payment_coin_25_btn.
                    btn = "payment_coin_" + (coin_to_pay.Key * 100) + "_btn";
                    txt = "payment_coin_" + (coin_to_pay.Key * 100) + "_txt";
                    img = "payment_coin_" + (coin_to_pay.Key * 100) + "_img";

                    Button button_to_change = (Button)this.FindName(btn);
                    TextBlock textblock_to_change = (TextBlock)this.FindName(txt);
                    Image image_to_change = (Image)this.FindName(img);



                    // Uses the same dimming and highlighting rule as the bills.
                    if (coins_to_pay[coin_to_pay.Key] == 0)
                    {
                        textblock_to_change.ClearValue(TextBlock.ForegroundProperty);
                        textblock_to_change.Text = "";

                        image_to_change.Opacity = 0.35;

                        button_to_change.Opacity = 0.35;
                        textblock_to_change.FontSize = 16;

                    }
                    else
                    {

                        textblock_to_change.Foreground = Brushes.Red;
                        textblock_to_change.Text = coins_to_pay[coin_to_pay.Key] + " X ";
                        image_to_change.Opacity = 1;
                        button_to_change.Opacity = 1;
                        textblock_to_change.FontSize = 16;

                    }

                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Closes the window without changing anything; the split is only displayed.
        /// </summary>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
               
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

      
    }
}
