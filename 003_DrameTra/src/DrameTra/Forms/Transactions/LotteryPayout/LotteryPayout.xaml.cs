/*
 * Lets the user pick a payout item from a combo filled from the company's lottery prize subgroup
 * and enter an amount, either typed or set through a cash visual window. It then hands the item to
 * the owning window's grid and closes. A session flash variable, read once at construction,
 * decides whether the owner is an Order or a Sales window. Both the add and the close handlers
 * cast Owner to that type, so the window must be opened with the matching owner. The amount is
 * always passed as an absolute value, and its sign travels in a separate multiplier.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using LorroNia;
using POSSPRO_Models;
using Validation = LorroNia.Validation;

namespace DrameTra.Forms.Transactions.LotteryPayout
{
    /// <summary>
    /// Interaction logic for LotteryPayout.xaml
    /// </summary>
    public partial class LotteryPayout : Window
    {

        /// <summary>
        /// Item sent to the owner's grid; it is replaced whenever the combo selection changes,
        /// including the selection set while the combo is filled.
        /// </summary>
        Item lotteryPayoutItem = new Item();
        /// <summary>
        /// Kept once filled, so later negative adds in the same window don't prompt again; it is
        /// cleared when a positive amount is checked.
        /// </summary>
        string NegativeQtyReason = "";
        /// <summary>
        /// True only when the flash variable equals exactly "true"; any other value makes the
        /// handlers treat the owner as a Sales window.
        /// </summary>
        bool LotteryPayoutInOrder = false;

        public LotteryPayout()
        {
            try
            {
                InitializeComponent();
                amount_txt.Focus();
                // Filling the combo sets its selection, which fires the selection handler and
                // loads lotteryPayoutItem before the user acts.
                FillItemsCombo();
                LotteryPayoutInOrder = Session.GetFlashVariable("LotteryPayoutInOrder") == "true" ? true : false; 
            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        private void FillItemsCombo()
        {
            try
            {
                string query = Items.GetComboSQLBySubgroupId(LorroNia.Session.company.id, LorroNia.Session.lotteryPrizeSubGroup);
                using (DataSet ds = DBConnect.GenerateComboDataset(query, "name", "--- Select Item ---", true))
                {
                    this.payout_item_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    this.payout_item_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    // Index 1 is the second row of the view. Setting it raises SelectionChanged,
                    // which loads the matching Item.
                    this.payout_item_cmb.SelectedIndex = 1;
                }

            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                // Runs whether or not the query succeeded, so the connection is closed after every
                // fill.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Prompts for a reason only when the amount is below zero and no reason is stored yet. The
        /// prompt labels go out through flash variables, and the typed text comes back through
        /// FilledDescription. An amount above zero clears the reason, while exactly zero leaves it
        /// unchanged.
        /// </summary>
        private void RequireReasonForNegativeQty()
        {
            try
            {
                if (Convert.ToDouble(amount_txt.Text) < 0 & string.IsNullOrEmpty(NegativeQtyReason))
                {
                    LorroNia.Session.SetFlashVariable("InputDescriptionLabel", "Fill your Reason Below for Negative Qty");
                    LorroNia.Session.SetFlashVariable("InputDescriptionMainLabel", "Fill Negative Quantity Reason");
                    EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.DescriptionInputBox.DescriptionInputBox", this, false, true);
                    NegativeQtyReason = LorroNia.Session.GetFlashVariable("FilledDescription");
                }
                else if (Convert.ToDouble(amount_txt.Text) > 0)
                    NegativeQtyReason = string.Empty;
            }
            catch (Exception ex)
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
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Each failed check shows a toast and returns with the window still open; only a fully
        /// valid entry reaches the owner and closes the window.
        /// </summary>
        private void add_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A payout defaults to -1. For example, 25 gives quantity 25 with multiplier -1,
                // while a confirmed -25 gives quantity 25 with multiplier 1.
                Int64 multiplier = -1;

                if (payout_item_cmb.SelectedItem != null)
                {
                    DataRow row = ((DataRowView)payout_item_cmb.SelectedItem).Row;
                    // A row whose id is 0 is rejected just like an empty selection.
                    if (Convert.ToInt64(row["id"]) == 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Payout Selected Item is Not Valid", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                        return;
                    }
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify("Payout Selected Item is Not Valid", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }

                if (!(amount_txt.Text.Length > 0))
                {
                    amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Fill Payout Amount", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }
                else if (!Validation.StringIsNumeric(amount_txt.Text))
                {
                    amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Payout Amount Invalid", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }
                else if (!Validation.StringIsNumericAndLargerThanZero(amount_txt.Text))
                {
                    // Reached for text that is numeric but not accepted as larger than zero.
                    // Answering Yes sends multiplier 1 instead of -1.
                    amount_txt.Focus();
                    string result = POSSPRO_Notifications.Message.Show(this, "Payout Amount is Negative. Continue?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (result == "No")
                        return;
                    else
                        multiplier = 1;
                }
                // Called only after validation, so the amount text it parses is already known to
                // be numeric.
                RequireReasonForNegativeQty();
                add_btn.IsEnabled = false;
                if (LotteryPayoutInOrder)
                {
                    // The cast assumes the owner matches the flag; any other owner type throws and
                    // lands in the catch without adding anything.
                    DrameTra.Forms.Transactions.Order.Order form = (DrameTra.Forms.Transactions.Order.Order)this.Owner;
                    // Math.Abs drops the typed sign so the multiplier alone carries the direction;
                    // "LotteryPayout" is the tag passed with the line.
                    form.AddItemToGrid(lotteryPayoutItem, true, Math.Abs(Convert.ToDouble(amount_txt.Text)), multiplier, "LotteryPayout", null, null, NegativeQtyReason);   
                }
                else
                {
                    DrameTra.Forms.Transactions.Sales.Sales form = (DrameTra.Forms.Transactions.Sales.Sales)this.Owner;
                    form.AddItemToGrid(lotteryPayoutItem, true, Math.Abs(Convert.ToDouble(amount_txt.Text)), multiplier, "LotteryPayout", null, null, NegativeQtyReason);
                }

                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Opens the cash visual window modally in "lotterypayout" mode; control returns here only
        /// after it closes.
        /// </summary>
        private void visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual newWindow = new DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual();
                newWindow.Owner = this;
                newWindow.fill_visual = "lotterypayout";
                newWindow.ShowDialog();
            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Formats with N2 under the current culture, for example 1234.5 becomes 1,234.50 under
        /// en-US. The add handler then validates this text the same way as a typed value.
        /// </summary>
        public void UpdateAmount(double amount)
        {
            try
            {
                amount_txt.Text = amount.ToString("N2");
            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Loads the full Item for the selected row's id; if the selection becomes null, the
        /// previously loaded item is kept.
        /// </summary>
        private void payout_item_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (payout_item_cmb.SelectedItem != null)
                {
                    DataRow row = ((DataRowView)payout_item_cmb.SelectedItem).Row;
                    lotteryPayoutItem = Items.LoadRecordByID(Convert.ToInt64(row["id"]));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Runs after any close, whether from back or add, and returns focus to the owner's upc_txt
        /// using the same owner-type flag as the add handler.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (LotteryPayoutInOrder)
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
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
