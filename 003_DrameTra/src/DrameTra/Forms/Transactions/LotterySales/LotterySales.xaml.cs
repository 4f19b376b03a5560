/*
 * Adds the configured lottery item to the owning Order or Sales window's grid with an entered
 * amount, then closes. The item id comes from the session stock parameters when the window opens,
 * and the item's name is shown in a text field. Before validating the amount, the add handler
 * checks that an id is set and reloads the item to confirm it is active. Unlike the payout window,
 * the multiplier defaults to 1 and a confirmed negative amount turns it to -1. The amount itself
 * is always passed as an absolute value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using Validation = LorroNia.Validation;

namespace DrameTra.Forms.Transactions.LotterySales
{
    /// <summary>
    /// Interaction logic for LotterySales.xaml
    /// </summary>
    public partial class LotterySales : Window
    {

        /// <summary>
        /// Loaded once in ShowLotteryItem and sent to the owner as loaded; the active check in the
        /// add handler uses a fresh load instead.
        /// </summary>
        Item lotteryItem = new Item();
        /// <summary>
        /// A value of 0 means no lottery item is configured, and the add handler refuses to proceed
        /// in that case.
        /// </summary>
        long lotteryItemId = 0;
        /// <summary>
        /// Filled by the reason prompt for a negative amount and reused while this window stays
        /// open.
        /// </summary>
        string NegativeQtyReason = "";
        /// <summary>
        /// True only for an exact "true" flash value; it picks the owner type cast in the add and
        /// close handlers.
        /// </summary>
        bool LotteryItemInOrder = false;

        public LotterySales()
        {
            try
            {
                InitializeComponent();
                lottery_amount_txt.Focus();
                ShowLotteryItem();
                LotteryItemInOrder = Session.GetFlashVariable("LotteryItemInOrder") == "true" ? true : false;
            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        public void ShowLotteryItem()
        {
            try
            {
                // A null setting maps to 0. Otherwise the value goes through Convert.ToInt32, so
                // an id outside the int range throws here and is only logged and shown.
                lotteryItemId = Session.stock_parameters.lotteryItem_id == null ? 0 : Convert.ToInt32(Session.stock_parameters.lotteryItem_id);
                // The item is loaded even when the id is 0; it is the add handler that refuses
                // that case.
                lotteryItem = Items.LoadRecordByID(lotteryItemId);
                lottery_item_txt.Text = lotteryItem.name;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Same rule as in the payout window: prompt only for an amount below zero with no stored
        /// reason, clear the reason for an amount above zero, and leave it unchanged at exactly
        /// zero.
        /// </summary>
        private void RequireReasonForNegativeQty()
        {
            try
            {
                if (Convert.ToDouble(lottery_amount_txt.Text) < 0 & string.IsNullOrEmpty(NegativeQtyReason))
                {
                    LorroNia.Session.SetFlashVariable("InputDescriptionLabel", "Fill your Reason Below for Negative Qty");
                    LorroNia.Session.SetFlashVariable("InputDescriptionMainLabel", "Fill Negative Quantity Reason");
                    EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.DescriptionInputBox.DescriptionInputBox", this, false, true);
                    NegativeQtyReason = LorroNia.Session.GetFlashVariable("FilledDescription");
                }
                else if (Convert.ToDouble(lottery_amount_txt.Text) > 0)
                    NegativeQtyReason = string.Empty;
            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Checks run in a fixed order: item id, item active, amount present, numeric, larger than
        /// zero. Each failure shows a toast and returns before anything reaches the owner.
        /// </summary>
        private void add_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A sale defaults to 1. For example, 20 gives quantity 20 with multiplier 1, and a
                // confirmed -20 gives quantity 20 with multiplier -1.
                Int64 multiplier = 1;

                if (lotteryItemId == 0)
                {
                    lottery_amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Lottery Item Not Defined", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    return;
                }
                else if (lotteryItemId != 0 && Items.LoadRecordByID(lotteryItemId).isActive != "1")
                {
                    // The item is reloaded at click time, so an item deactivated after the window
                    // opened is still refused; only an isActive value of "1" passes.
                    lottery_amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Lottery Item Not Active", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    return;
                }
                else if (!(lottery_amount_txt.Text.Length > 0))
                {
                    lottery_amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Fill Lottery Amount", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }
                else if (!Validation.StringIsNumeric(lottery_amount_txt.Text))
                {
                    lottery_amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Lottery Amount Invalid", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }
                else if (!Validation.StringIsNumericAndLargerThanZero(lottery_amount_txt.Text))
                {
                    // Reached for text that is numeric but not accepted as larger than zero.
                    // Answering Yes sets the multiplier to -1, and answering No leaves the window
                    // open.
                    lottery_amount_txt.Focus();
                    string result = POSSPRO_Notifications.Message.Show(this, "Lottery Amount is Negative. Continue?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (result == "No")
                        return;
                    else
                        multiplier = -1;
                }
                add_btn.IsEnabled = false;
                // Runs after every amount check, so the text it parses has already been accepted
                // as numeric.
                RequireReasonForNegativeQty();
                if (LotteryItemInOrder)
                {
                    // The cast assumes the owner matches the flag; a different owner type throws
                    // into the catch and nothing is added.
                    DrameTra.Forms.Transactions.Order.Order form = (DrameTra.Forms.Transactions.Order.Order)this.Owner;
                    // "Lottery" tags the line; together, the absolute amount and the multiplier
                    // give its sign.
                    form.AddItemToGrid(lotteryItem, true, Math.Abs(Convert.ToDouble(lottery_amount_txt.Text)), multiplier, "Lottery", null, null, NegativeQtyReason);
                }
                else
                {
                    DrameTra.Forms.Transactions.Sales.Sales form = (DrameTra.Forms.Transactions.Sales.Sales)this.Owner;
                    form.AddItemToGrid(lotteryItem, true, Math.Abs(Convert.ToDouble(lottery_amount_txt.Text)), multiplier, "Lottery", null, null, NegativeQtyReason);
                }





                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        private void visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the cash visual window modally in "lottery" mode with this window as its
                // owner.
                DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual newWindow = new DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual();
                newWindow.Owner = this;
                newWindow.fill_visual = "lottery";
                newWindow.ShowDialog();
            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        public void UpdateAmount(double amount)
        {
            try
            {
                // Formats with N2 under the current culture, so 20 becomes 20.00; the add handler
                // validates this text the same way as a typed value.
                lottery_amount_txt.Text = amount.ToString("N2");
            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Returns focus to the owner's upc_txt after any close, casting Owner according to the
        /// same flag as the add handler.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (LotteryItemInOrder)
                {
                    DrameTra.Forms.Transactions.Order.Order form = (DrameTra.Forms.Transactions.Order.Order)this.Owner;
                    form.Focus();
                    form.upc_txt.Focus();
                }
                else
                {
                    DrameTra.Forms.Transactions.Sales.Sales form = (DrameTra.Forms.Transactions.Sales.Sales)this.Owner;
                    form.Focus();
                    form.upc_txt.Focus();
                }
            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
