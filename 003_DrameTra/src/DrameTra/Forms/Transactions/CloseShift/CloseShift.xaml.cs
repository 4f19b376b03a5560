/*
 * Lets the cashier close the open shift and then see its X reading. The constructor shows the
 * shift, or disables closing when Session.current_shift has id 0; the cash counting window can
 * fill the close cash through UpdateAmount; and the close button checks the counted amounts
 * against the expected total, saves the shift, syncs it and opens the detailed X reading on the
 * owner window. The order matters because the shift is shared through Session: the record is saved
 * before the session shift is replaced, and the X reading's flash values are set before this
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using EVBEVEL;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using ZALTEVIK;

namespace DrameTra.Forms.Transactions.CloseShift
{
    /// <summary>
    /// Closes the current shift with the counted cash and checks, shows its X reading and sends
    /// the closed shift to the online ERP.
    /// </summary>
    public partial class CloseShift : Window
    {
        public CloseShift()
        {
            try
            {
                InitializeComponent();
                // Both totals start at 0.00, which passes the numeric check, so a shift without
                // cash or checks can be closed without typing.
                close_cash_txt.Text = "0.00";
                close_check_txt.Text = "0.00";
                // Id 0 is the no-open-shift case, as in the main menu's display.
                if (Session.current_shift.id == 0)
                {
                    shift_lbl.Content = "No Open Shift";
                    close_shift_btn.IsEnabled = false;
                }
                else
                {
                    shift_lbl.Content = "Close Shift # " + Session.current_shift.shiftNumber.ToString() + " - Opened " + Session.current_shift.openedOnDate + " " + Session.current_shift.openedOnTime;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Fills the close cash from the cash counting window.
        /// </summary>
        public void UpdateAmount(double amount)
        {
            // Shown with two decimals, e.g. 152.5 becomes 152.50.
            close_cash_txt.Text = amount.ToString("N2");
        }

        private void cash_visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CashReceivingVisual.CashReceivingVisual cash_receiving_visual = new CashReceivingVisual.CashReceivingVisual();
                cash_receiving_visual.Owner = this;
                cash_receiving_visual.fill_visual = "closeshift";
                // ShowDialog blocks this window until the count is finished.
                cash_receiving_visual.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void close_shift_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabled at once against a double click. Each early exit below enables it again,
                // and on a "No" at the confirmation UserValidatedAction re-enables the button
                // passed to it.
                close_shift_btn.IsEnabled = false;
                if (!Validation.StringIsNumericAndLargerThanOrEqualsZero(close_cash_txt.Text) || !Validation.StringIsNumericAndLargerThanOrEqualsZero(close_check_txt.Text))
                {
                    Message.Notify("Please Fill Close Cash and Close Checks", "Warning", ToastNotificationType.Warning);
                    close_shift_btn.IsEnabled = true;
                    return;
                }
                // Expected as the X reading computes it: the opening float, plus cash, returned and
                // check payments, minus paid-outs. Past the allowed margin a reason is required.
                PosShift shift = Session.current_shift;
                double expectedCashandChecks = shift.openCash + shift.openChecks + SalesPayments.GetTotalByTypeForShift(shift.id, "Cash", Session.company.id) + SalesPayments.GetTotalByTypeForShift(shift.id, "Returned", Session.company.id) + SalesPayments.GetTotalByTypeForShift(shift.id, "Check", Session.company.id) - CashOutHeaders.GetTotalCashoutsForShift(shift.id, Session.company.id, Session.settings.register_number);
                // Rounding to cents keeps floating-point noise out of the comparison. Example:
                // expected 500.00 and counted 480.00 + 15.00 gives a difference of 5.00. With a
                // margin of 2 a reason is required; with a margin of 5 the shift closes without
                // one.
                if (Math.Round(Math.Abs(expectedCashandChecks - (Convert.ToDouble(close_cash_txt.Text) + Convert.ToDouble(close_check_txt.Text))), 2) > Convert.ToDouble(SystemPreferences.LoadRecordByDescription("AllowedShortAndOverMargin").preferenceValue) && Validation.StringIsEmptyOrNull(short_over_reason_txt.Text))
                {
                    Message.Notify("Shift is Short or Over, Please Fill the Short / Over Reason", "Warning", ToastNotificationType.Warning);
                    close_shift_btn.IsEnabled = true;
                    return;
                }
                if (!Message.UserValidatedAction("Are you sure you want to Close the Shift with " + Environment.NewLine + "Close Cash " + close_cash_txt.Text + " and Close Checks " + close_check_txt.Text + "?", this, close_shift_btn))
                {
                    return;
                }

                // One timestamp feeds both the date and the time, so they cannot fall on either
                // side of midnight.
                DateTime closingTime = DateTime.Now;
                shift.closeCash = Convert.ToDouble(close_cash_txt.Text);
                shift.closeChecks = Convert.ToDouble(close_check_txt.Text);
                shift.shortOverReason = short_over_reason_txt.Text;
                shift.closedOnDate = ToDBDateTime.FormatDateAsString(closingTime);
                shift.closedOnTime = ToDBDateTime.FormatTimeAsString(closingTime, "HH:mm:ss");
                shift.user_c_id = Session.user_profile.user_id;
                shift.toSync = "1";

                // If no row was affected, nothing was saved; the session shift is kept, so the
                // cashier can try again.
                if (PosShifts.UpdateRecord(shift.id, shift)["number_of_affected_rows"] <= 0)
                {
                    Message.Notify("Update Operation Failed", "Error", ToastNotificationType.Error);
                    close_shift_btn.IsEnabled = true;
                    return;
                }
                // The session shift is replaced only after a successful save, so the menu and
                // later forms see the new PosShift.
                Session.current_shift = new PosShift();
                Message.Notify("Shift Closed!", "Success", ToastNotificationType.Success);

                // Runs before Close because its loader is opened with this window as owner.
                SyncAfterTransaction();

                // The selected shift and the detailed flag are handed to the X reading through
                // flash values.
                Session.SetFlashObject("selectedShift", shift);
                Session.SetFlashVariable("detailedXReading", "1");
                // The owner is read before Close so that the X reading can still open on it. The
                // cast below refreshes the shift label only when the owner is a MainMenu.
                Window owner = Owner;
                Close();
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.CloseShift.XReading.XReading", owner, false, true);
                (owner as MainMenu)?.RefreshCompanyandUserandShiftDisplay();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                close_shift_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sends the closed shift to the online ERP, with the sync loader showing its progress,
        /// unless the sync is paused.
        /// </summary>
        private void SyncAfterTransaction()
        {
            // While the sync is paused, no loader opens and nothing is sent.
            if (SystemPreferences.LoadRecordByDescription("SyncPaused").preferenceValue == "yes")
            {
                return;
            }
            UILoader.loader_description = "Closing Shift...";
            UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.SyncAfterTransactionsLoader.SyncAfterTransactionsLoader", this, false, false);
            // Lets the loader repaint between the blocking requests, which run on the UI thread.
            UILoader.DoEvents();
            if (Internet.IsConnectionToServerAvailable())
            {
                foreach (string part in new[] { "SendDataToServer", "GetClients", "GetItems", "itemImagesSyncInfo" })
                {
                    RequestController.SyncAfterTransactions(part, 0, true);
                    UILoader.DoEvents();
                }
            }
            else
            {
                // Offline, each sync status is set to the reason, so the loader can show why
                // nothing was synced.
                foreach (string status in new[] { "basicInformationSyncInfo", "clientsSyncInfo", "itemsSyncInfo", "itemImagesSyncInfo", "sendDataToServerInfo" })
                {
                    Session.SetFlashVariable(status, "No Connection to Server");
                }
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
