/*
 * A WPF dialog that adds up a cash amount from banknote and coin buttons and passes the total back
 * to the window that opened it. Each denomination handler adds its value to the private running
 * total and shows it in the main label with two decimals. The caller must set Owner and
 * fill_visual before the window is shown. On accept, fill_visual picks which owner type the Owner
 * is cast to and which update method gets the total. On reject the window closes and nothing is
 * passed back. Every handler catches any exception, logs it and shows it in an error dialog
 * instead of letting it reach WPF.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace DrameTra.Forms.Transactions.CashReceivingVisual
{
    public partial class CashReceivingVisual : Window
    {
        /// <summary>
        /// Running total for this window only; it starts at 0 and changes only through the
        /// denomination buttons and reset, so it can never go below zero.
        /// </summary>
        double amount = 0;
        /// <summary>
        /// Routing key read only in accept_btn_Click; it must match one of the exact,
        /// case-sensitive strings tested there, and the default empty string matches none of them.
        /// </summary>
        public string fill_visual = "";

        /// <summary>
        /// If InitializeComponent throws, the error is logged and shown, and the window is left
        /// without its controls.
        /// </summary>
        public CashReceivingVisual()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                // The dialog title adds the name of the failing handler, taken from
                // MethodBase.GetCurrentMethod, so the message shows which button failed.
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Casts Owner to the form type that matches fill_visual and calls its update method with
        /// the total, then closes the window. The four payment keys cash, returned, tips2 and
        /// giftcard all go to SalesPayment, through different methods. Every other known key goes
        /// to its own form's UpdateAmount.
        /// </summary>
        private void accept_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The branches are exclusive and checked in order. If fill_visual matches none of
                // them, no owner method is called but the window still closes. If Owner is not of
                // the type a branch casts to, the cast throws, the catch below reports it, and the
                // window stays open.
                if (fill_visual == "cash")
                {
                    ((SalesPayment.SalesPayment)Owner).UpdateCashReceived(amount);
                }
                else if (fill_visual == "returned")
                {
                    ((SalesPayment.SalesPayment)Owner).UpdateReturned(amount);
                }
                else if(fill_visual == "tips2")
                {
                    ((SalesPayment.SalesPayment)Owner).UpdateTips2(amount);
                }
                else if(fill_visual == "giftcard")
                {
                    ((SalesPayment.SalesPayment)Owner).UpdateGiftCard(amount);
                }
                else if (fill_visual == "gasoline")
                {
                    ((GasolineSales.GasolineSales)Owner).UpdateAmount(amount);
                }
                else if (fill_visual == "lottery")
                {
                    ((LotterySales.LotterySales)Owner).UpdateAmount(amount);
                }
                else if (fill_visual == "lotterypayout")
                {
                    ((LotteryPayout.LotteryPayout)Owner).UpdateAmount(amount);
                }
                else if(fill_visual == "scratchticketpayout")
                {
                    ((ScratchTicketPayout.ScratchTicketPayout)Owner).UpdateAmount(amount);
                }
                else if (fill_visual == "openshift")
                {
                    ((OpenShift.OpenShift)Owner).UpdateAmount(amount);
                }
                else if (fill_visual == "closeshift")
                {
                    ((CloseShift.CloseShift)Owner).UpdateAmount(amount);
                }
                else if (fill_visual == "nonScannableItems")
                {
                    ((NonScannableItems.NonScannableItems)Owner).UpdateAmount(amount);
                }

                // Close runs only after the owner update returns, so a failed update leaves the
                // dialog open with its total kept.
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Sets the running total back to zero without closing, so the cashier can start counting
        /// again.
        /// </summary>
        private void reset_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = 0;
                // N2 formats with two decimals and the current culture's group separator, so a
                // total of 1234.5 shows as 1,234.50 in an en-US culture.
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Banknote handlers add whole amounts (1, 2, 5, 10, 20, 50, 100). Pressing 20 twice and
        /// then 5 gives 45, shown as 45.00.
        /// </summary>
        private void payment_1_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each press adds to the total and does not replace it, so the total is the sum of
                // all presses since the window opened or since the last reset.
                amount = amount + 1;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void payment_2_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 2;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void payment_5_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 5;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void payment_10_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 10;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void payment_20_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 20;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void payment_50_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 50;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void payment_100_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 100;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Closes without calling the owner, so the amount counted here is thrown away.
        /// </summary>
        private void reject_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Coin handlers add fractional values to a double. The label is rounded by N2, so 0.10
        /// followed by 0.20 shows 0.30, even though the stored double is not exactly 0.3.
        /// </summary>
        private void payment_coin_1_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // One press adds 0.01. A hundred presses add 1.00, the same as the payment_1 or
                // payment_coin_100 button.
                amount = amount + 0.01;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void payment_coin_5_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 0.05;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void payment_coin_10_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 0.10;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void payment_coin_20_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 0.20;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Adds 0.25, so four presses add 1.00. Mixed with 0.10 coins, the displayed total is the
        /// N2-rounded sum, such as 0.25 + 0.10 = 0.35.
        /// </summary>
        private void payment_coin_25_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 0.25;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void payment_coin_50_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 0.50;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The coin for 1.00 adds the same value as payment_1_btn_Click. The two handlers differ
        /// only in which button they are wired to.
        /// </summary>
        private void payment_coin_100_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amount = amount + 1.00;
                amount_main_lbl.Content = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
