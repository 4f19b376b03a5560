/*
 * A WPF dialog that records a scratch-ticket payout. The combo is filled with the company's items
 * from the scratch-prize subgroup, the amount is typed in or set through UpdateAmount, and the add
 * button validates both before handing the loaded item, the absolute amount and a sign flag to the
 * owner window's grid. A session flash variable read once in the constructor decides whether the
 * owner is an Order or a Sales window. That flag picks the cast both when adding and when
 * restoring focus on close. Negative or zero amounts need confirmation, and a reason is collected
 * through a separate description input form that exchanges values through flash variables.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using UITouchBox;
using Validation = LorroNia.Validation;
using Message = POSSPRO_Notifications.Message;

namespace DrameTra.Forms.Transactions.ScratchTicketPayout
{
    /// <summary>
    /// Interaction logic for ScratchTicketPayout.xaml
    /// </summary>
    public partial class ScratchTicketPayout : Window
    {
        /// <summary>
        /// Starts as an empty Item and is replaced by the record loaded in
        /// payout_item_cmb_SelectionChanged; the add button passes whatever it holds at that
        /// moment.
        /// </summary>
        private Item scratchTicketPayoutItem = new Item();
        /// <summary>
        /// Kept across calls to RequireReasonForNegativeQty, so a reason given once is reused; it
        /// is cleared only when the amount is positive.
        /// </summary>
        private string NegativeQtyReason = "";
        /// <summary>
        /// Set only when the flash variable equals exactly "true"; it decides whether Owner is cast
        /// to Order.Order or Sales.Sales, so it must match the real owner type or the cast throws.
        /// </summary>
        bool ScratchTicketPayoutInOrder = false;
        public ScratchTicketPayout()
        {
            try
            {
                InitializeComponent();
                amount_txt.Focus();
                // The combo is filled after InitializeComponent because the control must exist;
                // setting SelectedIndex there raises SelectionChanged, which loads the first
                // payout item.
                FillItemsCombo();
                ScratchTicketPayoutInOrder =  Session.GetFlashVariable("ScratchTicketPayoutInOrder") == "true";
                
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, "OK");
            }
        }

        ///<summary>
        ///Prompts for a reason when the payout amount is negative and no reason has been given yet.
        ///</summary>
        private void RequireReasonForNegativeQty()
        {
            try
            {
                //PROMPT FOR EXPLANATION IF PAYOUT AMOUNT IS NEGATIVE 
                if (Convert.ToDouble(amount_txt.Text) < 0 && string.IsNullOrEmpty(NegativeQtyReason))
                {
                    // Reached only when the amount is below zero and no reason is stored yet; for
                    // example -5 prompts, and a later -3 reuses the stored reason without
                    // prompting.
                    Session.SetFlashVariable("InputDescriptionLabel", ("Fill your Reason Below for Negative Qty"));
                    Session.SetFlashVariable("InputDescriptionMainLabel", ("Fill Negative Quantity Reason"));
                    UIFormsHelper.OpenForm("DrameTra.Forms.DescriptionInputBox.DescriptionInputBox", this, false, true);
                    // The reason is read from the flash variable right after OpenForm returns.
                    NegativeQtyReason = (Session.GetFlashVariable("FilledDescription"));

                }
                else if (Convert.ToDouble(amount_txt.Text) > 0)
                {
                    // Only a positive amount clears the reason; an amount of exactly 0 leaves any
                    // earlier reason in place.
                    NegativeQtyReason = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Fills the drop down combo with retrieved Items. It depends on the Subgroup identifier,it only retrieves those items that have the corresponding subgroup id. 
        /// </summary>
        private void FillItemsCombo()
        {
            try
            {
                //This query retrieves all records that have the same subgroup ID.
                string sql = Items.GetComboSQLBySubgroupId(Session.company.id, Session.scratchPrizeTicketSubGroup);
                // The dataset is built with the "--- Select Item ---" entry, with name as the
                // display column and id as the value column.
                using (DataSet ds = DBConnect.GenerateComboDataset(sql, "name", "--- Select Item ---",true, "id"))
                {
                    payout_item_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    payout_item_cmb.DisplayMemberPath = ds.Tables[0].Columns["name"].ToString();
                    // Index 1 selects the row after the first; the add button rejects any selected
                    // row whose id is 0.
                    payout_item_cmb.SelectedIndex = 1;
                }


            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, "OK");
            }
            finally
            {
                // Runs on success and on failure, so the connection used for the combo query is
                // closed either way.
                DBConnect.CloseDBConnection();
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        private void add_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sign flag passed to AddItemToGrid next to the absolute amount: it stays -1 for a
                // positive amount and becomes 1 after the user confirms a non-positive one, e.g.
                // "-12.50" is sent as 12.5 with flag 1.
                long negativeAmountConfirm = -1;

                //CHECK IF TEXTBOX IS NOT EMTPY
                if(amount_txt.Text.Length > 0)
                {
                    //SCRATCH TICKET PAYOUT ITEM IS SELECTED IN COMBO
                    if (payout_item_cmb.SelectedItem != null)
                    {
                        // The cast relies on the combo items being rows of the DataView bound in
                        // FillItemsCombo.
                        DataRow view = ((DataRowView)payout_item_cmb.SelectedItem).Row;

                        //ABORT IF ID = 0
                        if(Convert.ToInt64(view["id"]) == 0)
                        {
                            Message.Notify("Payout Selected Item is Not Valid", "Error", ToastNotificationType.Error);
                            return;
                        }
                    }
                    else
                    {
                        Message.Notify("Payout Selected Item is Not Valid", "Error", ToastNotificationType.Error);
                        return;
                    }

                    //validate that amount is number
                    if (!Validation.StringIsNumeric(amount_txt.Text))
                    {
                        Message.Notify("Invalid Amount", "Warning", ToastNotificationType.Warning);
                        return;
                    }

                    //validate that the amount is larger than 0
                    if (!Validation.StringIsNumericAndLargerThanZero(amount_txt.Text))
                    {

                        amount_txt.Focus();
                        string msgBoxResult = Message.Show(this, ("Payout Amount is Negative. Continue?"), ("Confirm Action"), MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, "", "", "Yes", "No", false);

                        if (msgBoxResult == "No")
                        {
                            return;
                        }

                        negativeAmountConfirm = 1;
                    }

                    // Disabled before the reason prompt and the hand-off so a second click cannot
                    // add the payout twice; on success the window closes at the end.
                    add_btn.IsEnabled = false;

                    RequireReasonForNegativeQty();

                    // The same flag used on close selects the owner type; the item, amount, sign
                    // flag and reason are passed unchanged to either grid.
                    if (ScratchTicketPayoutInOrder)
                    {
                        ((Order.Order)Owner).AddItemToGrid(scratchTicketPayoutItem, true, Math.Abs(Convert.ToDouble(amount_txt.Text)), negativeAmountConfirm, "ScratchTicketPayout",null,null, NegativeQtyReason);
                    }
                    else
                    {
                        ((Sales.Sales)Owner).AddItemToGrid(scratchTicketPayoutItem, true, Math.Abs(Convert.ToDouble(amount_txt.Text)), negativeAmountConfirm, "ScratchTicketPayout", null, null, NegativeQtyReason);
                    }

                    Close();

                }
                else
                {
                    amount_txt.Focus();
                    Message.Notify("Fill Payout Amount", "Warning", ToastNotificationType.Warning);
                }               
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, "OK");
            }
        }

        private void visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opened modally and owned by this dialog; ShowDialog blocks until it closes.
                CashReceivingVisual.CashReceivingVisual cs = new CashReceivingVisual.CashReceivingVisual();
                cs.Owner = this;
                cs.fill_visual = "scratchticketpayout";
                cs.ShowDialog();

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, "OK");
            }
        }

        public void UpdateAmount(double amount)
        {
            try
            {
                // The amount is written with two decimals and group separators, e.g. 1234.5
                // becomes "1,234.50" under an en-US culture, and add_btn_Click later parses this
                // text.
                amount_txt.Text = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, "OK");
            }
        }

        private void payout_item_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if(payout_item_cmb.SelectedItem != null)
                {
                    DataRow view = ((DataRowView)payout_item_cmb.SelectedItem).Row;

                    // The full item record is loaded on every change, including for a row with id
                    // 0, which the add button then rejects.
                    scratchTicketPayoutItem = Items.LoadRecordByID(Convert.ToInt64(view["id"]));
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, "OK");
            }
        }

        void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Returns focus to the owner's upc_txt box; any exception here is swallowed
                // because the dialog is already closed.
                if (ScratchTicketPayoutInOrder)
                {
                    ((Order.Order)this.Owner).Focus();
                    ((Order.Order)this.Owner).upc_txt.Focus();
                }
                else
                {
                    ((Sales.Sales)this.Owner).Focus();
                    ((Sales.Sales)this.Owner).upc_txt.Focus();
                }
            }
            catch { }
        }
    }
}
