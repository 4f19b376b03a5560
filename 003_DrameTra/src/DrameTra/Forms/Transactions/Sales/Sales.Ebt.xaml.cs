/*
 * Handles the EBT and auxiliary actions of the sales window: SNAP and cash EBT payment buttons, an
 * EBT balance lookup through a Verifone terminal, the miscellaneous sales and return reset
 * buttons, and a sync status indicator. The SNAP path checks the sales lines for EBT flags and
 * refreshes totals. It then either opens the payment form for the whole sale, or splits the lines
 * into EBT and non-EBT lists held in fields, pays each part in turn and clears both lists. Session
 * flash variables pass the payment mode and EBT mode to the payment form, and the session variable
 * "MergingEBTAndNONEBTItems" stays "yes" while a split or merge is running. Each handler logs
 * errors and shows them in a message box instead of rethrowing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Reporting.WinForms;
using System.Reflection;
using LorroNia;
using POSSPRO_Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameTra.Forms.Loaders;
using POSSPRO_Notifications;
using POSSPRO_Verifone;
using EVBEVEL;
using SolleRia;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for Sales.xaml
    /// </summary>
    public partial class Sales : Window
    {
        /// <summary>
        /// Attaches Element_GotFocus to every UIElement that FindVisualChildren returns under this
        /// window, not only to text boxes. It then makes upc_txt the last focused input before any
        /// real focus event has happened. Each call adds another subscription, because += on an
        /// event does not check for one already attached.
        /// </summary>
        private void SubScribeToFocusEvent()
        {
            try
            {
                var textBoxes = LorroNia.UINumpadHelper.FindVisualChildren<UIElement>(this);
                foreach (var TextBox in textBoxes)
                {
                    TextBox.GotFocus += new RoutedEventHandler(Element_GotFocus);
                }
                lastFocusedInputElement = upc_txt;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                MessageBoxButton.OK,
                MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        /// <summary>
        /// Pays for the sale with EBT SNAP. It first requires at least one EBT line. It then
        /// redraws the pinned categories and recalculates totals. If every item is EBT it opens the
        /// payment form directly; otherwise it hands off to the split flow.
        /// </summary>
        private async void ebt_snap_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ////From Button Doble Click
                if (ebt_snap_btn.IsEnabled) //this is a fix we done to prevent on double click the event to get triggered twice..
                {
                    // Disabling the button first means a second click that arrives before the work
                    // ends fails the IsEnabled check above and does nothing.
                    ebt_snap_btn.IsEnabled = false;
                    

                    Session.SetSessionVariable("MergingEBTAndNONEBTItems", "yes");

                    // With no EBT lines the handler undoes its own state before returning: the
                    // merging flag goes back to "no" and the button is enabled again.
                    if (EbtItemsExist() == false)
                    {
                        POSSPRO_Notifications.Message.Notify("EBT Items Not Found", "Not Allowed", ToastNotificationType.Error);
                        Session.SetSessionVariable("MergingEBTAndNONEBTItems", "no");
                        ebt_snap_btn.IsEnabled = true;
                        return;
                    }


                    #region Remove Unpaid Sales Session buttons
                    // The grid is emptied and then redrawn with the argument false. The Task.Run
                    // wrapper only gives the handler something to await, because the drawing
                    // itself runs on the UI thread through Dispatcher.Invoke.
                    pinned_items_grid.Children.Clear();
                    await Task.Run(() => Application.Current.Dispatcher.Invoke(new Action(() => DrawPinnedItemCategories(false))));
                    #endregion

                    // Totals are recalculated before sales_total is compared with
                    // sales_ebt_items_total, so the comparison below uses current amounts.
                    await Task.Run(() => Application.Current.Dispatcher.Invoke(new Action(() => CalculateTotals(true))));

                    // The payment form reads these two flash variables to know the card path and
                    // the EBT type. The split flow may overwrite them for its non-EBT part.
                    Session.SetFlashVariable("paymentModeSelected", "creditCard");
                    Session.SetFlashVariable("ebtPaymentMode", "SNAP");




                    //If all items are EBT then continue normally without asking/splitting
                    if (sales_total == sales_ebt_items_total)
                    {
                        // Reached only when the two totals are exactly equal. For example, a total
                        // of 20.00 with 20.00 in EBT items pays at once, while 30.00 with 20.00 in
                        // EBT items goes to the split prompt.
                        OpenPaymentForm();
                    }
                    else
                    {
                        InitiateSplitEbtAndNonEbtItems();
                    }


                    // This resets the merging flag for both branches once the payment or split
                    // flow has returned. The split flow also sets and clears the flag itself.
                    Session.SetSessionVariable("MergingEBTAndNONEBTItems", "no");


                    ebt_snap_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error, "OK", "", "", "", true);
                // Re-enabling the button here keeps it usable after a failure, since the normal
                // re-enable line is skipped when an exception is thrown.
                ebt_snap_btn.IsEnabled = true;
            }
        }




        /// <summary>
        /// Stops scanning at the first line whose IsEbt is exactly the string "1". An empty list
        /// returns false. On an exception it reports the error and returns false, so the SNAP
        /// handler treats the sale as having no EBT items.
        /// </summary>
        private bool EbtItemsExist()
        {
            try
            {
                bool result = false;

                foreach (var item in saleslines)
                {
                    if (("1" == item.IsEbt))
                    {
                        result = true;
                        break;
                    }
                }

                return result;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
        }



        /// <summary>
        /// Removes placeholder sales lines and then hides the data grid's new-item row. The "as"
        /// cast gives null when the grid's Items does not support IEditableCollectionView, and then
        /// the placeholder step is skipped. Errors here are only logged and never shown to the
        /// user.
        /// </summary>
        public void RemoveEmptyDatagridSalesLine()
        {
            try
            {
                RemoveEmptySalesLines();
                var editableItems = SalesDataGrid.Items as System.ComponentModel.IEditableCollectionView;
                if (editableItems != null) editableItems.NewItemPlaceholderPosition = System.ComponentModel.NewItemPlaceholderPosition.None;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// A line counts as empty when its ItemID is null, empty or "0". Matches are collected into
        /// a separate list first, because removing items from saleslines while iterating over it
        /// would throw. Nothing happens when saleslines is null.
        /// </summary>
        public void RemoveEmptySalesLines()
        {
            try
            {
                if (saleslines != null)
                {
                    var deletesalesline = new List<SalesLine>();
                    foreach (var salesline in saleslines)
                        if ("0" == salesline.ItemID || String.IsNullOrEmpty(salesline.ItemID)) deletesalesline.Add(salesline);
                    foreach (var sl in deletesalesline) saleslines.Remove(sl);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                MessageBoxButton.OK,
                MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }



        /// <summary>
        /// Asks whether to split a mixed sale into two transactions. On "Yes" it pays the EBT part
        /// first, then either loads and pays the non-EBT part or, for a sale loaded from unpaid
        /// sales, restores all lines. On "No" it clears the EBT mode. Any other reply changes
        /// nothing.
        /// </summary>
        private void InitiateSplitEbtAndNonEbtItems()
        {
            try
            {
                // Worked example: with sales_total 30.00, sales_tax_ebt 1.00, EBT items 20.00 and
                // EBT tax 0.50, the prompt shows a whole of 31.00, an EBT part of 20.50 and a
                // non-EBT part of 10.50.
                string str = "EBT and Non EBT Items were found in the same transaction." + Environment.NewLine +
                    "Are you sure you want to split total of " + Session.primary_currency.nativeDescription +
                    (sales_total + sales_tax_ebt).ToString("0.00") + " into 2 sales transactions?" + Environment.NewLine + Environment.NewLine +
                    "EBT Items Total (with Tax if applied): " + Session.primary_currency.nativeDescription +
                    (sales_ebt_items_total + sales_ebt_items_tax).ToString("0.00") + Environment.NewLine +
                    "NON EBT Items Total (with Tax if applied): " + Session.primary_currency.nativeDescription +
                    (sales_total + sales_tax_ebt - sales_ebt_items_total - sales_ebt_items_tax).ToString("0.00");

                string userReply = POSSPRO_Notifications.Message.Show(this, str,
                    "Split EBT Items Required",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question, "", "", "Split Into 2 Transactions", "Cancel", false);


                if (userReply == "Yes")
                {
                    // The two lists must be filled before saleslines is replaced with the EBT
                    // lines, since they hold the only copy of the non-EBT lines used afterwards.
                    StoreEbtAndNonEbtItemsInMemory();

                    #region Start with EBT Sale First
                    SetSalesLines(saleslines_ebt);
                    customerDisplay?.SetSalesLines(saleslines_ebt);

                    CalculateTotals(true);

                    // This flag is set before the EBT payment form opens, so that form can read it
                    // during the first of the two payments.
                    Session.SetFlashVariable("ebtSkipNewSalesAfterPayment", "true");
                    POSSPRO_Notifications.Message.Notify("Please Proceed with EBT Items Payment", "EBT Items Loaded", ToastNotificationType.Information);
                    OpenPaymentForm();


                    // The unpaidSales flash value is read only after the EBT payment has returned,
                    // and it decides whether the non-EBT lines are paid now or merged back.
                    bool loadedFromUnpaidSales = ("true" == Session.GetFlashVariable("unpaidSales"));

                    Session.SetSessionVariable("MergingEBTAndNONEBTItems", "yes");

                    if (loadedFromUnpaidSales)
                    {
                        // For a sale loaded from unpaid sales, the EBT and non-EBT lines are put
                        // back together in saleslines, and no second payment form is opened.
                        MergeEbtAndNonEbtItemsFromMemory();
                    }
                    else
                    {
                        // A new sale is started before the non-EBT lines are loaded, so they are
                        // paid as a separate transaction. That payment uses cash mode with the EBT
                        // mode cleared.
                        NewSales(false, false);

                        SetSalesLines(saleslines_non_ebt);
                        customerDisplay?.SetSalesLines(saleslines_non_ebt);

                        CalculateTotals(true);


                        POSSPRO_Notifications.Message.Notify("Please Proceed with Normal Payment", "NON EBT Items Loaded", ToastNotificationType.Information);
                        Session.SetFlashVariable("paymentModeSelected", "cash");
                        Session.SetFlashVariable("ebtPaymentMode", "");
                        OpenPaymentForm();
                    }

                    Session.SetSessionVariable("MergingEBTAndNONEBTItems", "no");

                    // Both lists are cleared once the flow finishes, so their lines cannot carry
                    // over into a later split. StoreEbtAndNonEbtItemsInMemory also clears them on
                    // entry.
                    saleslines_ebt.Clear();
                    saleslines_non_ebt.Clear();
                    #endregion
                }
                else if (userReply == "No")
                {
                    Session.SetFlashVariable("ebtPaymentMode", "");
                    POSSPRO_Notifications.Message.Notify("Please select another mode of payment", "Split Cancelled", ToastNotificationType.Warning);
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Partitions saleslines into the two split lists. For example, a line with IsEbt "1" and
        /// ItemID "12" goes to the EBT list, a line with IsEbt "0" and ItemID "7" goes to the
        /// non-EBT list, and a line with ItemID "0" goes to neither, so placeholder rows are
        /// dropped.
        /// </summary>
        private void StoreEbtAndNonEbtItemsInMemory()
        {
            try
            {
                saleslines_ebt.Clear();
                saleslines_non_ebt.Clear();

                foreach (var item in saleslines)
                {
                    if (("1" == item.IsEbt) && !string.IsNullOrEmpty(item.ItemID) && (item.ItemID != "0")) saleslines_ebt.Add(item);
                    else if (!string.IsNullOrEmpty(item.ItemID) && (item.ItemID != "0")) saleslines_non_ebt.Add(item);
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Rebuilds saleslines with the EBT lines first and the non-EBT lines after them, then
        /// pushes the result to the grid and the customer display. It removes empty lines and
        /// recalculates totals with the argument false. It reads both split lists, so it must run
        /// before InitiateSplitEbtAndNonEbtItems clears them.
        /// </summary>
        private void MergeEbtAndNonEbtItemsFromMemory()
        {
            try
            {
                saleslines.Clear();

                foreach (var item in saleslines_ebt) saleslines.Add(item);
                foreach (var item in saleslines_non_ebt) saleslines.Add(item);

                SetSalesLines(saleslines);
                customerDisplay?.SetSalesLines(saleslines);

                RemoveEmptyDatagridSalesLine();
                CalculateTotals(false);

                POSSPRO_Notifications.Message.Notify("All Items Restored to Sales", "Split Cancelled", ToastNotificationType.Information);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        /// <summary>
        /// Pays with EBT cash. It uses the same double-click guard and the same refresh steps as
        /// the SNAP button, but it skips the EBT item check and the split. The whole total goes to
        /// the payment form with ebtPaymentMode set to "CASH".
        /// </summary>
        private async void ebt_cash_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ////From Button Doble Click
                if (ebt_cash_btn.IsEnabled) //this is a fix we done to prevent on double click the event to get triggered twice..
                {
                    ebt_cash_btn.IsEnabled = false;

                    #region Remove Unpaid Sales Session buttons
                    pinned_items_grid.Children.Clear();
                    await Task.Run(() => Application.Current.Dispatcher.Invoke(new Action(() => DrawPinnedItemCategories(false))));
                    #endregion

                    await Task.Run(() => Application.Current.Dispatcher.Invoke(new Action(() => CalculateTotals(true))));

                    Session.SetFlashVariable("paymentModeSelected", "creditCard");
                    Session.SetFlashVariable("ebtPaymentMode", "CASH");
                    OpenPaymentForm();


                    ebt_cash_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error, "OK", "", "", "", true);
                ebt_cash_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the balance selection form and reads the mode it leaves in the
        /// EBTBalanceSelectedMode flash variable. An empty value means nothing was chosen, and then
        /// no lookup runs.
        /// </summary>
        private void ebt_balance_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.EBTBalanceSelection.EBTBalanceSelection", this, false, true);

                string EBTBalanceSelectedMode = Session.GetFlashVariable("EBTBalanceSelectedMode");

                if (!string.IsNullOrEmpty(EBTBalanceSelectedMode))
                {
                    ShowEbtBalance(EBTBalanceSelectedMode);
                }

                // ShowEbtBalance is async void, so this focus call runs as soon as ShowEbtBalance
                // reaches its first incomplete await, not after the balance lookup has finished.
                upc_txt.Focus();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Runs a terminal session: start, balance command, finish. The shared Verifone counter is
        /// incremented and passed to the request after the start and again before the finish. A
        /// loader stays visible for the whole exchange. If the start fails, only the loader is
        /// closed.
        /// </summary>
        private async void ShowEbtBalance(string EbtBalanceMode)
        {
            Loader loader = null;
            try
            {
                loader = UILoader.OpenLoader(this, "Fetching EBT Balance ...");

                VerifoneRequests request = new VerifoneRequests(Session.GetVerifoneVariables(true));

                // The sales number, the user id and the shift number are passed to the session
                // start as strings.
                Dictionary<string, string> _start = await Task.Run(() => request.SessionStart(sales_number.ToString(),
                    Session.user_profile.user_id.ToString(),
                    Session.current_shift.shiftNumber.ToString()));

                Dictionary<string, string> start = _start;

                await Task.Run(() => SystemPreferences.IncrementVerifoneCounter());
                await Task.Run(() => request.setCounter(Session.VerifoneCounter));

                bool startSuccess = await Task.Run(() => ResponseSuccessfull(start, false));

                if (startSuccess)
                {
                    Dictionary<string, string> verifoneResponse = await Task.Run(
                        () => VerifoneHelper.EBTBalanceCommand(EbtBalanceMode));

                    string ResultCode = Dictionary.GetDictionaryEntry(verifoneResponse, "RESULT_CODE");
                    // Only result codes "4" and "5" lead to the balance display. Any other code
                    // goes to the error toast built below.
                    if (ResultCode == "4" || ResultCode == "5")
                    {
                        // "CASH" reads the CB_AVAIL_BALANCE field, and any other mode, such as
                        // "SNAP", reads FS_AVAIL_BALANCE.
                        string BalanceType = (EbtBalanceMode == "CASH") ? "CB_AVAIL_BALANCE" : "FS_AVAIL_BALANCE";
                        string StringBalance = Dictionary.GetDictionaryEntry(verifoneResponse, BalanceType);

                        // The Yes and No buttons carry the labels "Print" and "Close", so a reply
                        // of "Yes" means the user asked for a printed receipt.
                        string MessageResult = Message.Show(this,
                                    EbtBalanceMode + " Balance: " + StringBalance,
                                    $"EBT {EbtBalanceMode} Balance",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Asterisk, "", "", "Print", "Close", false);
                        if ("Yes" == MessageResult)
                        {
                            // The receipt text is built from the account number, the auth code and
                            // the balance returned by the terminal, stamped with the local time
                            // formatted by UIDateTime.
                            string PrintString =
                            $"EBT {EbtBalanceMode} Balance" + Environment.NewLine +
                            "____________________________" + Environment.NewLine +
                            Environment.NewLine +
                            "Account Number: " + Dictionary.GetDictionaryEntry(verifoneResponse, "ACCT_NUM") + Environment.NewLine +
                            "Auth Code: " + Dictionary.GetDictionaryEntry(verifoneResponse, "AUTH_CODE") + Environment.NewLine +
                            "____________________________" + Environment.NewLine +
                            Environment.NewLine +
                            "Balance as of " + Environment.NewLine +
                            UIDateTime.FormatDateAndTimeAsString(DateTime.Now) + ":" + Environment.NewLine +
                            Session.primary_currency.nativeDescription + " " + StringBalance + Environment.NewLine +
                            "____________________________";


                            await Task.Run(() => PrintReports.PrintEBTBalanceReceipt(PrintString));
                        }
                    }
                    else
                    {
                        string message = ResultCode + " / " + Dictionary.GetDictionaryEntry(verifoneResponse, "RESULT") +
                            " / " + Dictionary.GetDictionaryEntry(verifoneResponse, "RESPONSE_TEXT")
                            + " / " + Dictionary.GetDictionaryEntry(verifoneResponse, "TERMINATION_STATUS") + " / ";


                        // The error toast combines the result code, the result, the response text
                        // and the termination status, separated by " / ".
                        Application.Current.Dispatcher.Invoke(new Action(() => Message.Notify(message, "Error (20)", ToastNotificationType.Error)));
                    }

                    await Task.Run(() => SystemPreferences.IncrementVerifoneCounter());
                    await Task.Run(() => request.setCounter(Session.VerifoneCounter));


                    Dictionary<string, string> finish = await Task.Run(() => request.SessionFinish());

                    bool finishSuccess = VerifoneHelper.ResponseSuccessfull(finish, false, false);

                    // When the finish response is not successful, a second request object is built
                    // from fresh Verifone variables and sends its own session finish. Then the
                    // original request sends its finish again. Neither of these last two responses
                    // changes what the method does next.
                    if (!finishSuccess)
                    {
                        VerifoneRequests finishRequest = new VerifoneRequests(Session.GetVerifoneVariables(true));

                        Dictionary<string, string> finishRequestD = await Task.Run(() => finishRequest.SessionFinish());

                        bool finishRequestDSuccess = VerifoneHelper.ResponseSuccessfull(finishRequestD, false, false);
                        
                        Dictionary<string, string> finish2 = await Task.Run(() => request.SessionFinish());
                    }
                }

                UILoader.CloseLoader(this, loader);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                // The loader is closed only when it was opened before the exception, because the
                // error could come from OpenLoader itself.
                if (loader != null) UILoader.CloseLoader(this, loader);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }



        /// <summary>
        /// Opens the miscellaneous sales form by its full type name as a string, so a wrong name
        /// fails only at run time and is reported by the catch below.
        /// </summary>
        private void misc_sales_btn_Click(object sender, RoutedEventArgs e)
        {
            #region Launch Miscellaneous Sales Form
            try
            {
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.MiscellaneousSales.MiscellaneousSales", this, false, true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                MessageBoxButton.OK,
                MessageBoxImage.Error, "OK", "", "", "", true);
            }
            #endregion
        }

        /// <summary>
        /// Reprints the void receipt for the sale being returned. It reads the sale's number and
        /// date and time from session variables and marks the reset with a flash variable. The
        /// stored date is converted from UIDateTime.DateFormat to "yyyy-MM-dd" before the header is
        /// loaded. A number that is not numeric makes Convert.ToInt64 throw, and the catch below
        /// reports it.
        /// </summary>
        private void Return_reset_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string returnVoidSalesNumber = Session.GetSessionVariable("ReturnVoidSalesNumber");
                string returnVoidSalesDateTime = Session.GetSessionVariable("ReturnVoidSalesDateTime");
                Session.SetFlashVariable("ReturnVoidSalesResetting", "true");
                POSSPRO_Models.SalesHeader sales_header = POSSPRO_Models.SalesHeaders.LoadRecordBySalesNumber(System.Convert.ToInt64(returnVoidSalesNumber), Session.isSnackRestaurantInstallation, LorroNia.DateTimeHelper.ConvertStringDateTimeToString(returnVoidSalesDateTime, UIDateTime.DateFormat, "yyyy-MM-dd"));
                EVBEVEL.UIPrintVoidSales.VoidSalesReceipt(this, return_reset_btn, sales_number_txt.Text, true, sales_header);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
					MessageBoxButton.OK,
					MessageBoxImage.Error, "OK", "", "", "", true);
			}
        }

        #region Sync & Error Functions
        /// <summary>
        /// Runs through Dispatcher.Invoke, so background sync code can call it. All three icons are
        /// hidden first so that at most one is visible. The status is matched without regard to
        /// case, and an unknown status hides the whole indicator.
        /// </summary>
        public void ShowSyncIndicator(string status)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    sync_spinning_icon.Visibility = Visibility.Collapsed;
                    sync_success_icon.Visibility = Visibility.Collapsed;
                    sync_error_icon.Visibility = Visibility.Collapsed;

                    switch (status.ToLower())
                    {
                        case "syncing":
                            sync_indicator_border.Visibility = Visibility.Visible;
                            sync_spinning_icon.Visibility = Visibility.Visible;
                            sync_indicator_lbl.Text = "";
                            break;
                        case "success":
                            sync_indicator_border.Visibility = Visibility.Visible;
                            sync_success_icon.Visibility = Visibility.Visible;
                            sync_indicator_lbl.Text = "";
                            // After 1500 ms a thread-pool continuation hides the border, and it
                            // goes back through the dispatcher because WPF elements may only be
                            // changed on the UI thread. The "syncing" state has no such timer and
                            // stays until the next call.
                            Task.Delay(1500).ContinueWith(_ =>
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                    sync_indicator_border.Visibility = Visibility.Collapsed);
                            });
                            break;
                        case "error":
                            sync_indicator_border.Visibility = Visibility.Visible;
                            sync_error_icon.Visibility = Visibility.Visible;
                            sync_indicator_lbl.Text = "";
                            Task.Delay(1500).ContinueWith(_ =>
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                    sync_indicator_border.Visibility = Visibility.Collapsed);
                            });
                            break;
                        default:
                            sync_indicator_border.Visibility = Visibility.Collapsed;
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the invoked delegate, such as from a null status, reach
                // this catch and are only logged.
                Log.LogError(ex);
            }
        }
        #endregion

    }
}
