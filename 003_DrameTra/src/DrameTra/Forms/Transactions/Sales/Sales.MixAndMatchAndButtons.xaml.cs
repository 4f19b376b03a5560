/*
 * Mix-and-match discount handling and most button handlers of the sales window. For mix-and-match,
 * the current lines are cloned into a snapshot. The result dictionary is then shown to the cashier
 * as a UPC list with a yes/no prompt. If accepted, each discount value is applied to the line
 * listed before it, splitting off single units where needed. Most button handlers follow one
 * pattern: return if the button is already disabled, disable it, close the sliders, check
 * preconditions, open another form by its type name, then re-enable the button. Each method
 * catches its own exceptions, logs them and shows an error dialog instead of letting them
 * propagate.
 */
using DrameTra.Forms.DescriptionInputBox;
using DrameTra.Forms.Reports;
using DrameTra.Forms.Transactions.GasolineSales;
using DrameTra.Forms.Transactions.LotteryPayout;
using DrameTra.Forms.Transactions.LotterySales;
using DrameTra.Forms.Transactions.NonScannableItems;
using DrameTra.Forms.Transactions.PlaceOnHold;
using DrameTra.Forms.Transactions.ReprintSales;
using DrameTra.Forms.Transactions.SalesCustomerDisplay;
using DrameTra.Forms.Transactions.ScratchTicketPayout;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using POSSPRO_Verifone;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UITouchBox;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for Sales.xaml
    /// </summary>
    public partial class Sales : Window
    {
        /// <summary>
        /// Replaces the snapshot in salesLinesBeforeMixAndMatch with the objects returned by Clone,
        /// not the live saleslines entries, so later edits to a line don't go through the
        /// snapshot's references.
        /// </summary>
        private void SaveSalesLinesBeforeMixAndMatch()
        {
            try
            {
                // Cleared first so repeated calls don't pile up older snapshots. If a Clone throws
                // partway, the snapshot is left holding only the lines copied before the failure.
                salesLinesBeforeMixAndMatch.Clear();
                foreach (SalesLine salesLine in saleslines)
                {
                    salesLinesBeforeMixAndMatch.Add((SalesLine)salesLine.Clone());
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a comma-separated UPC list from the dictionary entries whose value is a
        /// SalesLine, stores it as a sales note and asks the cashier whether to apply the deal.
        /// Returns false when the answer is "No" or when any exception is caught, and true
        /// otherwise.
        /// </summary>
        private bool GenerateUserMessage(Dictionary<string, object> mixMatchItemsResults)
        {
            try
            {
                string UPCs = string.Empty;
                // i counts every dictionary entry, discount values included, so only a line at
                // position 0 is written without a leading comma. For example, entries [line A, 10,
                // line B] give "A,B".
                var i = 0;
                foreach (KeyValuePair<string, object> keyValuePair in mixMatchItemsResults)
                {
                    // Matches on the exact runtime type name, as in
                    // ApplyMixAndMatchChangesToSales. A null value throws here, which ends in the
                    // catch and returns false.
                    if (keyValuePair.Value.GetType().ToString() == "POSSPRO_Models.SalesLine")
                    {
                        SalesLine sl = (SalesLine)keyValuePair.Value;
                        if (i == 0) UPCs += sl.UPC; else UPCs += ("," + sl.UPC);
                    }
                    i++;
                }
                // The note is written before the question is asked, so it is recorded even when
                // the cashier declines.
                SetSalesNotes("Mix and Match Items: " + UPCs);
                var question = POSSPRO_Notifications.Message.Show(this, "Mix and Match Items Found! Apply for Below Items?" +
                    Environment.NewLine + UPCs, "Apply Mix and Match?",
                        MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                // Only the literal answer "No" declines; any other returned string counts as
                // acceptance.
                if (question == "No") return false;
                return true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Walks the dictionary in enumeration order. Each SalesLine entry picks the target line,
        /// and each entry after it that is not a line is a discount for that target. Because of
        /// this, entry order matters. A discount entry that comes before any line entry acts on the
        /// blank SalesLine created below, which is not part of saleslines.
        /// </summary>
        private void ApplyMixAndMatchChangesToSales(Dictionary<string, object> mixMatchItemsResults)
        {
            try
            {
                // Both start as blank placeholders and are overwritten when the first line entry
                // is reached.
                SalesLine appliedSalesLine = new SalesLine();
                SalesLine salesLineBeforeValue = new SalesLine();
                foreach (KeyValuePair<string, object> keyValuePair in mixMatchItemsResults)
                {
                    // The exact runtime type name is compared, so only objects whose type is
                    // exactly POSSPRO_Models.SalesLine count as lines. Anything else, including a
                    // subclass, is treated as a discount value.
                    if (keyValuePair.Value.GetType().ToString() == "POSSPRO_Models.SalesLine")
                    {
                        appliedSalesLine = (SalesLine)keyValuePair.Value;
                        // Looks the line up in saleslines so that discounts and quantity changes
                        // land on the line actually in the sale, not just on the dictionary's
                        // object.
                        salesLineBeforeValue = saleslines[saleslines.IndexOf(appliedSalesLine)];
                    }
                    else
                    {
                        // QTY is kept as a string and parsed on each pass, so a quantity reduced
                        // by an earlier discount entry is seen by the next one.
                        if (Convert.ToDouble(salesLineBeforeValue.QTY) > 1)
                        {
                            // One unit is taken off the target and kept with two decimals, for
                            // example "3.00" becomes "2.00".
                            salesLineBeforeValue.QTY = (Convert.ToDouble(salesLineBeforeValue.QTY) - 1).ToString("N2");
                            // The clone is made after the decrement, and its QTY is then
                            // overwritten with "1.00", so the new line always holds exactly one
                            // unit.
                            SalesLine newSalesLine = (SalesLine)salesLineBeforeValue.Clone();
                            newSalesLine.QTY = "1.00";
                            newSalesLine.Discount = keyValuePair.Value.ToString();
                            // New lines are appended at the end of saleslines. Worked example: a
                            // line at QTY 3 followed by discounts d1 and d2. The first leaves QTY
                            // 2 plus a new 1-unit line with d1. The second leaves QTY 1 plus a new
                            // 1-unit line with d2. A third discount would fall to the else branch
                            // and set the original line's discount.
                            saleslines.Add(newSalesLine);
                        }
                        else
                        {
                            // With one unit or fewer, the discount goes straight onto the line and
                            // no split happens. A later discount for the same line overwrites this
                            // value.
                            salesLineBeforeValue.Discount = keyValuePair.Value.ToString();
                        }
                    }
                }
                // Totals are recomputed once, after all splits and discounts, not per entry.
                CalculateTotals();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes a plain-text snapshot of the sale header and totals to a new log file, and only
        /// when logSalesPayments is set.
        /// </summary>
        private void CreateLogPayment()
        {
            try
            {
                if (logSalesPayments)
                {
                    DateTime _tm = DateTime.UtcNow;
                    // Whole seconds since 1970-01-01 taken from UTC time. Two calls for the same
                    // sale within one second give the same file name, and the second write
                    // replaces the first.
                    int _int_tm = (int)_tm.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

                    StringBuilder paymentLog = new StringBuilder();
                    string longBarrier = "=================================";
                    // Each log line is prefixed with the local time, while the file name uses the
                    // UTC-based seconds from above.
                    string timeTag = ToDBDateTime.FormatDateTimeAsString(DateTime.Now, false) + " ";

                    string _Sales_log_text = timeTag + "Sales Number:" + sales_number.ToString() + Environment.NewLine +
                        timeTag + "Sales Date:" + sales_date + Environment.NewLine +
                        timeTag + "Sales Time:" + sales_time + Environment.NewLine +
                        timeTag + "Sales Client:" + sales_client_name + Environment.NewLine +
                        timeTag + longBarrier + Environment.NewLine;
                    _Sales_log_text += timeTag + "Payment Button Clicked" + Environment.NewLine;
                    _Sales_log_text += timeTag + "Sales Total:" + sales_total + Environment.NewLine +
                        timeTag + "Sales Discount:" + sales_discount + Environment.NewLine +
                        timeTag + "Sales Total After Discount:" + sales_total_after_discount + Environment.NewLine +
                        timeTag + "Sales Tax:" + sales_total_tax + Environment.NewLine +
                        timeTag + "Sales Tips 1:" + sales_tips1 + Environment.NewLine +
                        timeTag + "Sales General Total:" + sales_general_total + Environment.NewLine +
                        timeTag + longBarrier;
                    paymentLog.AppendLine(_Sales_log_text);
                    // logFileName is a field, so the path of the last written log stays on the
                    // window after this method returns.
                    logFileName = FilesAndFolders.GetPaymentLogFilePath(sales_number.ToString() + "_" + _int_tm.ToString() + ".log");
                    // Creates the file, or overwrites it if the name already exists.
                    File.WriteAllText(logFileName, paymentLog.ToString());
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The IsEnabled check plus disabling stops a second click from starting another payment
        /// flow while the first one is still open.
        /// </summary>
        private async void payment_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (payment_btn.IsEnabled == false) return;
                payment_btn.IsEnabled = false;
                pinned_items_grid.Children.Clear();
                // Dispatcher.Invoke runs DrawPinnedItemCategories back on the UI thread; the pool
                // thread only waits for it. The pinned grid is emptied first so that items are not
                // drawn twice.
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => DrawPinnedItemCategories(false)));
                // The button is re-enabled only after OpenPaymentForm returns. The catch block
                // also re-enables it, so a failure doesn't leave it stuck disabled.
                OpenPaymentForm();
                payment_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                MessageBoxButton.OK, MessageBoxImage.Error);
                payment_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns "Valid" when every line's discount lies within 0–100. Otherwise it returns a
        /// message listing the offending lines as 1-based row numbers with their UPC, for example
        /// "Discount(s) Not Allowed on Line(s) 2 (111),5 (222)". Returns "Error" if an exception is
        /// caught.
        /// </summary>
        private string DiscountValidation()
        {
            try
            {
                string finalstr = "Valid";
                int ct = 0;
                int rows = 0;
                List<string> missingDiscountRows = new List<string>();
                foreach (SalesLine sl in saleslines)
                {
                    rows++;
                    // A null Discount converts to 0 and passes. A non-numeric string throws a
                    // FormatException, which makes the method return "Error".
                    if (Convert.ToDouble(sl.Discount) < 0 || Convert.ToDouble(sl.Discount) > 100)
                    {
                        ct++;
                        missingDiscountRows.Add(rows + " (" + sl.UPC + ")");
                    }
                }
                if (ct > 0)
                {
                    string rowsinfo = "";
                    foreach (string rw in missingDiscountRows)
                    {
                        rowsinfo = rowsinfo + rw + ",";
                    }
                    // Drops the comma left after the last entry.
                    rowsinfo = rowsinfo.TrimEnd(',');
                    finalstr = "Discount(s) Not Allowed on Line(s) " + rowsinfo;
                }
                return finalstr;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                return "Error";
            }
        }

        /// <summary>
        /// Clears the current sale through NewSales without asking for confirmation first.
        /// </summary>
        private async void discard_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (discard_btn.IsEnabled == false) return;
                discard_btn.IsEnabled = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                NewSales(true, true);
                discard_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                discard_btn.IsEnabled = true;
            }
        }

        private async void sales_place_on_hold_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sales_place_on_hold_btn.IsEnabled == false) return;
                sales_place_on_hold_btn.IsEnabled = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                // The customer check comes before the empty-sale check, so with both problems only
                // the customer error is reported.
                if (!ClientIsValid())
                {
                    POSSPRO_Notifications.Message.Notify("Cusomter Selection is not Valid. Please select an existing Customer", "Error",
                  ToastNotificationType.Error);
                    customer_txt.Focus();
                    sales_place_on_hold_btn.IsEnabled = true;
                    return;
                }
                if (!(saleslines.Count > 0))
                {
                    POSSPRO_Notifications.Message.Notify("Cannot Continue with Empty Sales", "Error",
                  ToastNotificationType.Error);
                    upc_txt.Focus();
                    sales_place_on_hold_btn.IsEnabled = true;
                    return;
                }
                // Opened by its type name; the button is re-enabled once OpenForm returns.
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.PlaceOnHold.PlaceOnHold", this, false);
                sales_place_on_hold_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                sales_place_on_hold_btn.IsEnabled = true;
            }
        }

        private async void restore_sales_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (restore_sales_btn.IsEnabled == false) return;
                restore_sales_btn.IsEnabled = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                // Confirmation is asked only when the general total is above zero. A sale with a
                // zero or negative total is left for the restore form without a prompt.
                if (Convert.ToDouble(sales_general_total) > 0)
                {
                    var messageResult = POSSPRO_Notifications.Message.Show(this, "Are you sure to discard the current sales and restore another sales?",
                    "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question,
                    "", "", "Yes", "No", false);

                    // Only "No" cancels; any other answer goes on to open the restore form.
                    if (messageResult == "No")
                    {
                        upc_txt.Focus();
                        restore_sales_btn.IsEnabled = true;
                        return;
                    }
                }
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.RestoreSale.RestoreSale", this, false);
                restore_sales_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                restore_sales_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Validates the discount of the selected line when a grid row edit ends. It works on the
        /// line returned by GetDatagridSelectedLine rather than on e.Row.
        /// </summary>
        private void SalesDataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            try
            {
                SalesLine sl = GetDatagridSelectedLine();
                if (sl == null) return;
                // A non-numeric discount is silently replaced by "0.00" before the range check.
                if (LorroNia.Validation.StringIsNumeric(sl.Discount) == false) sl.Discount = "0.00";
                double newDiscount = Convert.ToDouble(sl.Discount);
                // Allowed range is 0 to 100 inclusive, the same bounds DiscountValidation uses.
                // For example, 150 cancels the edit, shows a toast, resets the discount to "0.00"
                // and skips the totals update.
                if (newDiscount < 0 || newDiscount > 100)
                {
                    e.Cancel = true;
                    POSSPRO_Notifications.Message.Notify("Discount Not Allowed", "Error",
                  ToastNotificationType.Error);
                    sl.Discount = "0.00";
                    return;
                }
                CalculateTotals();
                // The customer display gets the formatted text box values only after
                // CalculateTotals, so it mirrors the updated figures; nothing is sent when no
                // display is open.
                if (customerDisplay != null)
                    customerDisplay.CalculateTotals(total_txt.Text, discount_txt.Text, tips1_txt.Text, total_after_discount_txt.Text,
                    tax_txt.Text, general_total_txt.Text, credit_card_general_total_txt.Text, total_items_txt.Text, total_qty_txt.Text);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Recomputes totals whenever the grid loses focus, picking up edits that did not end
        /// through RowEditEnding.
        /// </summary>
        private void SalesDataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                CalculateTotals();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void gift_card_sales_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (gift_card_sales_btn.IsEnabled == false) return;
                gift_card_sales_btn.IsEnabled = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                // Hands off to SimulateGiftCardItemFilled; this handler has no precondition of its
                // own.
                SimulateGiftCardItemFilled();
                gift_card_sales_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                gift_card_sales_btn.IsEnabled = true;
            }
        }

        private async void gasoline_sales_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (gasoline_sales_btn.IsEnabled == false) return;
                gasoline_sales_btn.IsEnabled = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                // Requires at least one gasoline item defined for the session's company before the
                // gasoline form is opened.
                if (!(GasolineItems.Count(Session.company.id) > 0))
                {
                    POSSPRO_Notifications.Message.Notify("Cannot Add Gasoline Items to the Sales. Contact your system administrator."
                        + Environment.NewLine + "Gasoline Items are Not Defined", "Error",
                 ToastNotificationType.Error);
                    gasoline_sales_btn.IsEnabled = true;
                    return;
                }
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.GasolineSales.GasolineSales",
                    this, false);
                gasoline_sales_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                gasoline_sales_btn.IsEnabled = true;
            }
        }

        private async void lottery_sales_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lottery_sales_btn.IsEnabled == false) return;
                lottery_sales_btn.IsEnabled = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                // A lottery item id of zero or less means no lottery item is configured, so the
                // form is not opened.
                if (Session.stock_parameters.lotteryItem_id <= 0)
                {
                    POSSPRO_Notifications.Message.Notify("Cannot Add Lottery to the Sales. Contact your system administrator."
                        + Environment.NewLine + "Lottery Item was Not Defined", "Error",
                 ToastNotificationType.Error);
                    lottery_sales_btn.IsEnabled = true;
                    return;
                }
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.LotterySales.LotterySales",
                    this, false);
                lottery_sales_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                lottery_sales_btn.IsEnabled = true;
            }
        }

        private async void lottery_payout_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lottery_payout_btn.IsEnabled == false) return;
                lottery_payout_btn.IsEnabled = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                // Needs at least one item in the lottery prize subgroup for the session's company.
                if (!(Items.CountItemsBySubgroupId(Session.company.id, Session.lotteryPrizeSubGroup) > 0))
                {
                    POSSPRO_Notifications.Message.Notify("Cannot Add Lottery Payout to the Sales. Contact your system administrator."
                        + Environment.NewLine + "Lottery Payout Items were Not Defined or Not Found", "Error",
                 ToastNotificationType.Error);
                    lottery_payout_btn.IsEnabled = true;
                    return;
                }
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.LotteryPayout.LotteryPayout",
                    this, false);
                lottery_payout_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                lottery_payout_btn.IsEnabled = true;
            }
        }

        private async void scratch_ticket_payout_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (scratch_ticket_payout_btn.IsEnabled == false) return;
                scratch_ticket_payout_btn.IsEnabled = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                // Same check as the lottery payout, but against the scratch ticket prize subgroup.
                // Unlike that handler, this one also moves focus back to the UPC box.
                if (!(Items.CountItemsBySubgroupId(Session.company.id, Session.scratchPrizeTicketSubGroup) > 0))
                {
                    POSSPRO_Notifications.Message.Notify("Cannot Add Scratch Ticket Payout to the Sales. Contact your system administrator."
                        + Environment.NewLine + "Scratch Ticket Payout Items were Not Defined or Not Found", "Error",
                 ToastNotificationType.Error);
                    upc_txt.Focus();
                    scratch_ticket_payout_btn.IsEnabled = true;
                    return;
                }
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.ScratchTicketPayout.ScratchTicketPayout",
                    this, false);
                scratch_ticket_payout_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                scratch_ticket_payout_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the non-scannable item form with no precondition; the button's field name differs
        /// from the handler's name.
        /// </summary>
        private async void nonscannable_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (nonscannable_item_btn.IsEnabled == false) return;
                nonscannable_item_btn.IsEnabled = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.NonScannableItems.NonScannableItems",
                    this, false);
                nonscannable_item_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                nonscannable_item_btn.IsEnabled = true;
            }
        }

        private async void loyalty_card_number_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                // Once lines exist, focus is pushed back to the UPC box with a warning, so the
                // customer can't be changed mid-sale. With no lines the field keeps focus.
                if (saleslines.Count > 0)
                {
                    POSSPRO_Notifications.Message.Notify("Customer Selection Cannot be Changed Since Items Already Exist in the Sales", "Warning",
                  ToastNotificationType.Warning);
                    upc_txt.Focus();
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Selects the whole customer text on a mouse press, so typing replaces it.
        /// </summary>
        private void customer_txt_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                customer_txt.SelectAll();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void scan_item_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (scan_item_btn.IsEnabled == false) return;
                scan_item_btn.IsEnabled = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                // These flash variables set the input box's labels and let it close without a
                // value; the box's answer comes back in the "FilledDescription" flash variable.
                Session.SetFlashVariable("InputDescriptionLabel", "UPC/SKU");
                Session.SetFlashVariable("InputDescriptionMainLabel", "Scan Item UPC/SKU");
                Session.SetFlashVariable("allowCloseWithoutDescription", "yes");
                UIFormsHelper.OpenForm("DrameTra.Forms.DescriptionInputBox.DescriptionInputBox",
                    this, false, true);
                // Read right after OpenForm returns, so this depends on that call returning only
                // once the input box has stored its value. An empty or missing value skips the
                // lookup.
                string upcsku = Session.GetFlashVariable("FilledDescription");
                if (!string.IsNullOrEmpty(upcsku))
                {
                    long itemId = Items.GetIDbyUPCorSKU(upcsku);
                    Item item = Items.LoadRecordByID(itemId);
                    // An id of 0 is taken as not found.
                    if (item.id == 0)
                    {
                        POSSPRO_Notifications.Message.Notify(upcsku + " NOT FOUND", "Error",
                 ToastNotificationType.Error);
                        // These flash variables pass the unknown code to the non-scannable item
                        // form and mark the entry as not belonging to a sale.
                        Session.SetFlashVariable("UPCNonScannableItem", upcsku);
                        Session.SetFlashVariable("NonScannableItemWithoutSales", "yes");
                        upc_txt.Text = "";
                        upc_txt.Focus();
                        UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.NonScannableItems.NonScannableItems", this, false);
                    }
                    else
                    {
                        // The form is typed dynamic, so item_id and FillFormRecord are bound at
                        // run time. If the form lacks either member, the exception lands in the
                        // catch below.
                        dynamic form = UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Items.Items", this, true, false);
                        form.item_id = item.id;
                        form.FillFormRecord(item);
                    }
                }
                scan_item_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
                scan_item_btn.IsEnabled = true;
            }
        }

        private async void reprint_sales_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the other buttons, this handler has no IsEnabled guard, so repeated
                // clicks can each open the reprint form.
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                // The window's permissions are passed to the reprint form through a flash object
                // rather than as a parameter.
                Session.SetFlashObject("salesPermissions", permissions);
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.ReprintSales.ReprintSales",
                    this);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                 MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
