/*
 * Handles parts of the order window: order-line grid edits, the slider buttons that start
 * specialty sales, loyalty card entry, and closing the sliders. Most slider buttons follow one
 * pattern. The button disables itself, closes the sliders, checks that the needed items are
 * configured, sets a Session flash variable, opens a form by its type name, and then re-enables
 * itself. Loyalty card entry keeps keystroke timing in the loyaltyCardStartInputTime and
 * loyaltyCardEndInputTime fields. IsInputScannedOrAllowed turns that timing into
 * LoyaltyCardInputScannedOrAllowed, which the KeyUp handler reads on Return to accept or reject
 * the card. Every handler catches exceptions, logs them and shows an error box titled with the
 * method name.
 */
using System;
using LorroNia;
using EVBEVEL;
using POSSPRO_Models;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;
using POSSPRO_Notifications;
using System.Reflection;
using WindowsInput;
using System.Windows.Media.Animation;

namespace DrameTra.Forms.Transactions.Order
{
    /// <summary>
    /// Interaction logic for Order.xaml
    /// </summary>
    public partial class Order : Window
    {
        #region OrderLinesGrid
        /// <summary>
        /// Checks the discount on the selected order line when a grid row edit ends. A non-numeric
        /// discount is quietly reset to "0.00". A discount outside 0 to 100 cancels the edit with a
        /// warning. Otherwise totals are recalculated on the window and on the customer display, if
        /// one is open.
        /// </summary>
        private void OrderDataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            try
            {
                int rowindex = 0;
                OrderLine orderline = null;
                if (this.OrderDataGrid.CurrentItem == null)
                {
                    return;
                }
                // IndexOf returns -1 when the current item is not in the grid's Items, and the
                // method then stops without validating or recalculating anything.
                rowindex = this.OrderDataGrid.Items.IndexOf(this.OrderDataGrid.CurrentItem);

                if (rowindex < 0)
                {
                    return;
                }

                // The discount check below reads SelectedItem. When nothing is selected, row 0 is
                // selected first so that there is a line to check.
                if ((this.OrderDataGrid.SelectedItem as OrderLine) == null)
                {
                    UIDatagridHelper.SelectRowByIndex(OrderDataGrid, 0);
                }

                orderline = (this.OrderDataGrid.SelectedItem as OrderLine);

                if (orderline == null)
                {
                    return;
                }

                if (!LorroNia.Validation.StringIsNumeric(orderline.Discount))
                {
                    orderline.Discount = "0.00";
                }
                Double discount = Convert.ToDouble(orderline.Discount);
                // The range is inclusive: 0 and 100 pass, while -5 or 100.01 fail. Setting
                // e.Cancel keeps the row in edit mode, and this path skips CalculateTotals.
                if (discount < 0 || discount > 100)
                {
                    e.Cancel = true;
                    Message.Notify("Discount Not Allowed", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    orderline.Discount = "0.00";
                    return;
                }
                CalculateTotals();

                // customerDisplay is null when no customer-facing display is open, so its totals
                // are only refreshed when it exists.
                if (customerDisplay != null)
                {
                    customerDisplay.CalculateTotals();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Recalculates totals whenever focus leaves the grid, so the totals also follow edits that
        /// did not end through RowEditEnding.
        /// </summary>
        private void OrderDataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                CalculateTotals();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Sliders
        /// <summary>
        /// Unlike the other slider buttons, this one opens no form and sets no flash variable. It
        /// closes the sliders and calls SimulateGiftCardItemFilled. The IsEnabled check and toggle
        /// stop a second click from running the handler while it is disabled. The catch block
        /// re-enables the button so that a failure does not leave it dead.
        /// </summary>
        private void gift_card_order_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (gift_card_order_btn.IsEnabled)
                {
                    gift_card_order_btn.IsEnabled = false;
                    AnimateCloseSliders();
                    SimulateGiftCardItemFilled();
                    gift_card_order_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                gift_card_order_btn.IsEnabled = true;
            }
        }

        private void gasoline_order_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (gasoline_order_btn.IsEnabled)
                {
                    gasoline_order_btn.IsEnabled = false;
                    AnimateCloseSliders();
                    // A count of zero or less for the current company means no gasoline items are
                    // configured. The handler warns and returns before the flag is set or the form
                    // is opened.
                    if (GasolineItems.Count(Session.company.id) <= 0)
                    {
                        Message.Notify("Cannot Add Gasoline Items to the Order. Contact your system administrator." + Environment.NewLine + "Gasoline Items are Not Defined", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        gasoline_order_btn.IsEnabled = true;
                        return;
                    }
                    // The flag is set before OpenForm, so it is already in the Session when the
                    // gasoline form starts.
                    Session.SetFlashVariable("GasolineItemInOrder", "true");
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.GasolineSales.GasolineSales", this, false, true);
                    gasoline_order_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                gasoline_order_btn.IsEnabled = true;
            }
        }

        private void lottery_order_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lottery_order_btn.IsEnabled)
                {
                    lottery_order_btn.IsEnabled = false;
                    AnimateCloseSliders();
                    // A lotteryItem_id of zero or less in the stock parameters is treated as no
                    // lottery item being defined.
                    if (Session.stock_parameters.lotteryItem_id <= 0)
                    {
                        Message.Notify("Cannot Add Lottery to the Order. Contact your system administrator." + Environment.NewLine + "Lottery Item was Not Defined", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        lottery_order_btn.IsEnabled = true;
                        return;
                    }
                    // Same order as the gasoline path: flag first, then the form opened by its
                    // fully qualified type name.
                    Session.SetFlashVariable("LotteryItemInOrder", "true");
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.LotterySales.LotterySales", this, false, true);
                    lottery_order_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                lottery_order_btn.IsEnabled = true;
            }
        }

        private void lottery_payout_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lottery_payout_btn.IsEnabled)
                {
                    lottery_payout_btn.IsEnabled = false;
                    AnimateCloseSliders();
                    // Payout items are counted by the company and by the subgroup held in
                    // Session.lotteryPrizeSubGroup. No items in that subgroup blocks the payout.
                    if (Items.CountItemsBySubgroupId(Session.company.id, Session.lotteryPrizeSubGroup) <= 0)
                    {
                        Message.Notify("Cannot Add Lottery Payout to the Order. Contact your system administrator." + Environment.NewLine + "Lottery Payout Items were Not Defined or Not Found", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        lottery_payout_btn.IsEnabled = true;
                        return;
                    }
                    Session.SetFlashVariable("LotteryPayoutInOrder", "true");
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.LotteryPayout.LotteryPayout", this, false, true);
                    lottery_payout_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                lottery_payout_btn.IsEnabled = true;
            }
        }

        private void scratch_ticket_payout_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (scratch_ticket_payout_btn.IsEnabled)
                {
                    scratch_ticket_payout_btn.IsEnabled = false;
                    AnimateCloseSliders();
                    // Same check as the lottery payout, but against
                    // Session.scratchPrizeTicketSubGroup.
                    if (Items.CountItemsBySubgroupId(Session.company.id, Session.scratchPrizeTicketSubGroup) <= 0)
                    {
                        Message.Notify("Cannot Add Scratch Ticket Payout to the Order. Contact your system administrator." + Environment.NewLine + "Scratch Ticket Payout Items were Not Defined or Not Found", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                        // Only this failure path also returns focus to the UPC box before
                        // re-enabling the button.
                        upc_txt.Focus();
                        scratch_ticket_payout_btn.IsEnabled = true;
                        return;
                    }
                    Session.SetFlashVariable("ScratchTicketPayoutInOrder", "true");
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.ScratchTicketPayout.ScratchTicketPayout", this, false, true);
                    scratch_ticket_payout_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                scratch_ticket_payout_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// No configuration check is made here: the flag is always set and the non-scannable items
        /// form always opened.
        /// </summary>
        private void nonscannable_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (nonscannable_item_btn.IsEnabled)
                {
                    nonscannable_item_btn.IsEnabled = false;
                    AnimateCloseSliders();
                    Session.SetFlashVariable("NonScannableItemInOrder", "true");
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.NonScannableItems.NonScannableItems", this, false, true);
                    nonscannable_item_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                nonscannable_item_btn.IsEnabled = true;
            }
        }
        #endregion

        #region Loyalty Card Number
        /// <summary>
        /// Once the order has any line, focusing the loyalty box warns and sends focus back to
        /// upc_txt, so the customer cannot be changed mid-order. The sliders close either way.
        /// </summary>
        private void loyalty_card_number_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                AnimateCloseSliders();
                if (orderlines.Count > 0)
                {
                    Message.Notify("Customer Selection Cannot be Changed. Items Already Exist in the Order", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    upc_txt.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Selecting all text on mouse down lets the next keystrokes replace the existing customer
        /// text.
        /// </summary>
        private void customer_txt_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                customer_txt.SelectAll();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Decides whether a loyalty card number came from a scanner by average time per character.
        /// KeyUp fires after the character is already in the box, so a length of 0 or 1 means the
        /// first key. That key sets start to now and end to start plus 2 seconds. Each later key
        /// moves end to now. On Return, an empty box gives false. Otherwise an average of 32 ms or
        /// less per character counts as scanned. Example: 12 characters over 300 ms averages 25,
        /// giving true. Over 1200 ms it averages 100, giving false.
        /// </summary>
        private void IsInputScannedOrAllowed(KeyEventArgs e)
        {
            try
            {
                TimeSpan totalTime = new TimeSpan();
                long TotalMs = 0;
                double averageKeyStroke = 0;

                if (e.Key != Key.Return)
                {
                    if (loyalty_card_number_txt.Text.Length <= 1)
                    {
                        loyaltyCardStartInputTime = DateTime.Now;
                        loyaltyCardEndInputTime = DateTime.Now.AddSeconds(2);
                    }
                    else
                    {
                        // Year 1 means start still holds DateTime's default value and was never
                        // set, so it is set now.
                        if (loyaltyCardStartInputTime.Year == 1)
                        {
                            loyaltyCardStartInputTime = DateTime.Now;
                        }
                        // End tracks the latest keystroke, so time spent between the last
                        // character and Return is not counted.
                        loyaltyCardEndInputTime = DateTime.Now;
                    }                    
                }
                else
                {
                    if (loyalty_card_number_txt.Text.Length == 0)
                    {
                        LoyaltyCardInputScannedOrAllowed = false;
                        return;
                    }
                    // With only one character typed, end is still start plus 2 seconds, so 2000 /
                    // 1 gives 2000 ms and the input counts as typed.
                    totalTime = loyaltyCardEndInputTime - loyaltyCardStartInputTime;
                    // Math.Abs keeps the result positive even if end is earlier than start.
                    TotalMs = Math.Abs((long)totalTime.TotalMilliseconds);
                    // TotalMs is a long and Length an int, so this is integer division: 100 ms
                    // over 12 characters gives 8, not 8.33.
                    averageKeyStroke = TotalMs / loyalty_card_number_txt.Text.Length;
                    if (averageKeyStroke > 32)
                    {
                        LoyaltyCardInputScannedOrAllowed = false;
                    }
                    else
                    {
                        LoyaltyCardInputScannedOrAllowed = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs the timing check first, so on Return the scanned flag is up to date before it is
        /// tested below.
        /// </summary>
        private void loyalty_card_number_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                IsInputScannedOrAllowed(e);

                if (e.Key == Key.Return)
                {
                    // Keyboard entry is rejected only when the barcode-only mode is on, the
                    // manager override is off, and the timing did not look like a scan. The text
                    // is cleared, and the warning appears only if something had been entered.
                    if ((ClientSelectionBarcodeOnly && !manager_can_select_client_without_barcode && !LoyaltyCardInputScannedOrAllowed))
                    {
                        Int64 len = loyalty_card_number_txt.Text.Length;
                        loyalty_card_number_txt.Text = String.Empty;
                        if (len > 0)
                        {
                            Message.Notify("Keyboard Input not allowed. Please Scan the Loyalty Card Using a Scanner or Try Again if you are using a Barcode Scanner", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                        }
                        return;
                    }

                    if (!String.IsNullOrEmpty(loyalty_card_number_txt.Text) && !String.IsNullOrWhiteSpace(loyalty_card_number_txt.Text))
                    {
                        // Loads the active allocation for the entered number. A client_id of 0
                        // means no active card, so the text is cleared and orderLoyaltyCard is
                        // reset to an empty allocation.
                        LoyaltyCardAllocation lca = LoyaltyCardAllocations.LoadActiveRecordByLoyaltyCardNumber(loyalty_card_number_txt.Text);

                        if (string.IsNullOrEmpty(lca.client_id.ToString()) || lca.client_id == 0)
                        {
                            loyalty_card_number_txt.Text = "";
                            orderLoyaltyCard = new LoyaltyCardAllocation();
                            Message.Notify("Loyalty Card Number Not Found or was Deactivated", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                            return;
                        }

                        Client client = Clients.LoadRecordByID(lca.client_id);
                        // A client whose priority is "0" is refused, with the same reset of the
                        // text and orderLoyaltyCard.
                        if (client.priority == "0")
                        {
                            loyalty_card_number_txt.Text = "";
                            orderLoyaltyCard = new LoyaltyCardAllocation();
                            Message.Notify("Customer is Blocked from Order", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                            return;
                        }
                        // The client is selected before the allocation is stored on the order. The
                        // box is then cleared and focus goes back to the UPC box, ready for items.
                        SelectClient(lca.client_id);
                        orderLoyaltyCard = lca;
                        loyalty_card_number_txt.Text = "";
                        upc_txt.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Swallows copy, cut and paste in the loyalty box, so text can only enter it through
        /// keystrokes, which the timing check measures.
        /// </summary>
        private void loyalty_card_number_txt_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (e.Command == ApplicationCommands.Copy ||
                    e.Command == ApplicationCommands.Cut ||
                    e.Command == ApplicationCommands.Paste)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region Close Sliders
        /// <summary>
        /// Closes the sliders first and then returns focus to the UPC box so scanning can continue.
        /// </summary>
        private void close_menu_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AnimateCloseSliders();
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same result as the other close button, with focus moved before the sliders close.
        /// </summary>
        private void close_menu_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                upc_txt.Focus();
                AnimateCloseSliders();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
