/*
 * Opens a new POS shift for the current company, POS and register, and then returns to the owner
 * window. At construction, a field initializer loads the shift with the oldest unclosed day. The
 * constructor then fills default values, shows a caution if that day is not today, and disables
 * the open button if an unclosed shift already exists. The open button confirms, validates, builds
 * the record through GetFormRecord, inserts it and stores it in Session.current_shift. It may also
 * rebuild the inventory audit for the previous shift. The field warningMessage is shared by
 * ShowWarnings and the confirmation prompt.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace DrameTra.Forms.Transactions.OpenShift
{
    /// <summary>
    /// Interaction logic for OpenShift.xaml
    /// </summary>
    public partial class OpenShift : Window
    {
        /// <summary>
        /// Runs as a field initializer, so the database load happens before the constructor body
        /// and outside its try block. An id of 0 is treated throughout as no unclosed day.
        /// </summary>
        PosShift shift_with_oldest_unclosed_day = PosShifts.LoadMinUnclosedDayForCurrentPOSandRegister(Session.company.id, Session.settings.pos_id, Session.settings.register_number);        

        /// <summary>
        /// Stays empty unless ShowWarnings finds an old unclosed day; it is appended to the
        /// confirmation prompt in open_shift_btn_Click.
        /// </summary>
        string warningMessage = "";

        public OpenShift()
        {
            try
            {
                InitializeComponent();
                FillDefaultValues();
                // ShowWarnings must run before EnableDisableOpenShiftButton, because it hides
                // notice_lbl and may set its text, while the later call appends to that text.
                ShowWarnings();
                EnableDisableOpenShiftButton();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void EnableDisableOpenShiftButton ()
        {
            try
            {
                // Passes false, so no toast appears when the window opens; only the returned text
                // is used, and an empty string means no unclosed shift was found.
                string existing_shift_message = AnUnclosedShiftExists(false);

                if (existing_shift_message != String.Empty)
                {
                    notice_lbl.Visibility = Visibility.Visible;

                    // If ShowWarnings already placed the old-day caution here, the shift message
                    // is appended after a blank line instead of replacing it.
                    if(String.IsNullOrEmpty(notice_lbl.Text))
                    {
                        notice_lbl.Text = existing_shift_message;
                    }

                    else
                    {
                        notice_lbl.Text += Environment.NewLine + Environment.NewLine + existing_shift_message;
                    }                    

                    // Appended in every blocked case, so the label always ends with the reason the
                    // button is disabled.
                    notice_lbl.Text += Environment.NewLine + "Cannot open a new shift before closing the existing one";
                    open_shift_btn.IsEnabled = false;
                }

                else
                {
                    open_shift_btn.IsEnabled = true;
                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ShowWarnings ()
        {
            try
            {
                // Hides the label but leaves any existing text; later code makes it visible again
                // when there is something to show.
                notice_lbl.Visibility = Visibility.Hidden;

                if (shift_with_oldest_unclosed_day.id != 0)
                {
                    // Both sides are reduced to the same database date string, so the caution
                    // appears only when the oldest unclosed day falls on a different calendar date
                    // than today.
                    if (ToDBDateTime.FormatDateAsString(DateTime.Now) != ToDBDateTime.FormatStringDashSeperatedAsDateString(shift_with_oldest_unclosed_day.openedOnDate))
                    {
                        warningMessage = "Caution!!!" + Environment.NewLine +
                            "A previous shift with date " + UIDateTime.FormatStringDashSeperatedAsDateString(shift_with_oldest_unclosed_day.openedOnDate, "yyyy-MM-dd") + " exists without a day closing!" + Environment.NewLine +
                            "You are advised to close the previous day before opening a new shift!" + Environment.NewLine +
                            "Opening a new shift without closing the previous day, " + Environment.NewLine +
                            "will result in all new sales following the old day!";

                        notice_lbl.Text = warningMessage;
                        notice_lbl.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void FillDefaultValues ()
        {
            try
            {
                // Display only; GetFormRecord reads DateTime.Now again at save time, so the stored
                // date and time can differ from what is shown here.
                date_txt.Text = UIDateTime.FormatDateAsString(DateTime.Now);
                time_txt.Text = UIDateTime.FormatTimeAsString(DateTime.Now);
                open_cash_txt.Text = "0.00";
                open_check_txt.Text = "0.00";

                // Uses += so the label keeps its markup text and gains the primary currency
                // description as a suffix.
                open_cash_lbl.Content += " " + Session.primary_currency.nativeDescription;
                open_check_lbl.Content += " " + Session.primary_currency.nativeDescription;

                open_cash_txt.Focus();
                open_cash_txt.SelectAll();
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private PosShift GetFormRecord()
        {
            try
            {
                PosShift formRecord = new PosShift
                {
                    company_id = Session.company.id,
                    warehouse_id = Session.settings.pos_id,
                    registerNumber = Session.settings.register_number,
                    openedOnDate = ToDBDateTime.FormatDateAsString(DateTime.Now),
                    openedOnTime = ToDBDateTime.FormatTimeAsString(DateTime.Now, "HH:mm:ss"),
                    user_o_id = Session.user_profile.user_id,
                    openCash = Convert.ToDouble(open_cash_txt.Text),
                    openChecks = Convert.ToDouble(open_check_txt.Text),
                };

                // With no unclosed day, this shift starts a new day, so the day-opened date and
                // time equal the shift's own opening values.
                if(shift_with_oldest_unclosed_day.id == 0)
                {
                    formRecord.dayOpenedOnDate = formRecord.openedOnDate;
                    formRecord.dayOpenedOnTime = formRecord.openedOnTime;
                }

                else
                {
                    // Otherwise the new shift inherits the old day's opening date and time, which
                    // is how its sales end up under the old day, as the caution text warns.
                    formRecord.dayOpenedOnDate = ToDBDateTime.FormatStringDashSeperatedAsDateString(shift_with_oldest_unclosed_day.openedOnDate);
                    formRecord.dayOpenedOnTime = ToDBDateTime.FormatStringAsTimeString(shift_with_oldest_unclosed_day.openedOnTime);
                }                

                return formRecord;
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        private string AnUnclosedShiftExists (bool ShowWarningMessage)
        {
            try
            {
                string existing_unclosed_shift = string.Empty;

                // Looks for an open shift, not an open day, using the same company, POS and
                // register keys as the field initializer.
                PosShift existing_shift = PosShifts.LoadUnclosedShiftForCurrentPOSandRegister(Session.company.id, Session.settings.pos_id, Session.settings.register_number);

                if (existing_shift.id != 0)
                {
                    // Builds a message of the form "An unclosed shift with Date: … and Time: …
                    // Number: … Already Exists." from the stored shift's values.
                    existing_unclosed_shift = "An unclosed shift with " + Environment.NewLine + "Date: " + UIDateTime.FormatStringDashSeperatedAsDateString(existing_shift.openedOnDate, "yyyy-MM-dd") + " and Time: " + UIDateTime.FormatStringAsTimeString(existing_shift.openedOnTime) + " Number: " + existing_shift.shiftNumber.ToString() + " Already Exists. ";

                    if (ShowWarningMessage)
                    {
                        Message.Notify("Unclosed Shift Already Exists", "Error", ToastNotificationType.Error);
                    }
                }

                return existing_unclosed_shift;
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // On failure it returns empty, which callers read as no unclosed shift.
                return string.Empty;
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Owner property is still used after Close, to re-enable, show and focus the
                // window that opened this one.
                this.Close();

                if(this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void open_shift_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Together with the next line, this guards against a second click while the first
                // is being handled; every early return below re-enables the button.
                if (open_shift_btn.IsEnabled)
                {
                    open_shift_btn.IsEnabled = false;

                    //Confirm Action by Yes or No.
                    string confirmation = Message.Show(
                        this,
                        "Are you sure you want to Open a new Shift with " + Environment.NewLine + "Open Cash " 
                        + open_cash_txt.Text + " and Open Checks " + open_check_txt.Text + "?" + Environment.NewLine + warningMessage,
                        "Confirm Action",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question,
                        "",
                        "",
                        "Yes",
                        "No",
                        false);

                    //Ensure Confirmation is Yes if Confirmed Else Enable Button and Break
                    if (confirmation == "No")
                    {
                        // Only an exact "No" result cancels; any other return value continues to
                        // validation.
                        open_shift_btn.IsEnabled = true;
                        return;
                    }

                    //Validate All Fields Are Valid
                    if (!LorroNia.Validation.StringIsNumericAndLargerThanZero(open_cash_txt.Text))
                    {
                        // Open cash must be strictly greater than zero here, even though the
                        // LostFocus handler accepts and formats zero.
                        Message.Notify("Please Fill Open Cash", "Warning", ToastNotificationType.Warning);
                        open_shift_btn.IsEnabled = true;
                        return;
                    }

                    // A salesman id of 0 means the logged-in user has no linked salesperson, so
                    // opening is refused.
                    if (Session.user_salesman.id == 0)
                    {
                        Message.Notify("User not linked to salesperson", "Error", ToastNotificationType.Error);
                        open_shift_btn.IsEnabled = true;
                        return;
                    }

                    //Validate That An Unclosed Shift Does Not Already Exists and If It Exists Stop the Insert Operation
                    if (AnUnclosedShiftExists(true) != String.Empty)
                    {
                        open_shift_btn.IsEnabled = true;
                        return;
                    }

                    //Get Form Record To Insert
                    PosShift shift = GetFormRecord();
                    // A null result means GetFormRecord caught an exception, usually unparseable
                    // amount text, and has already shown it.
                    if (shift == null)
                    {
                        open_shift_btn.IsEnabled = true;
                        return;
                    }
                    // Sets toSync to "1" and takes a new shift number before the insert, so both
                    // are stored with the row.
                    shift.toSync = "1";
                    shift.shiftNumber = PosShifts.GetNewShiftNumber();                   

                    //Insert Record And Get Metrics
                    Dictionary<string, long> metrics = PosShifts.InsertRecord(shift);

                    //Ensure Query was Successful Else Display Operation Failed.
                    if (metrics["number_of_affected_rows"] > 0)
                    {
                        //Get The Inserted Id After Successful Insert Operation
                        shift.id = Convert.ToInt64(metrics["inserted_id"]);

                        //Store the shift in current session
                        Session.current_shift = shift;

                        //Close Shift Opening Form
                        this.Close();

                        //Return Back To Dashboard
                        if (this.Owner != null)
                        {
                            this.Owner.IsEnabled = true;
                            this.Owner.Focusable = true;
                            this.Owner.Show();
                            this.Owner.Focus();
                            (this.Owner as MainMenu)?.RefreshCompanyandUserandShiftDisplay();
                        }

                        // Shown after the window has closed and the owner's shift display has been
                        // refreshed.
                        Message.Notify("Shift Open!", "Success", ToastNotificationType.Success);

                        // The audit step runs only when the stored preference value is exactly
                        // "yes".
                        if(SystemPreferences.LoadRecordByDescription("InventoryAuditActive").preferenceValue == "yes")
                        {
                            // Looks up the shift before the newly inserted id; a value of 0 or
                            // less means no earlier shift, so the audit is skipped.
                            long previous_shift_id = PosShifts.GetPreviousShiftId(shift.id);
                            if (previous_shift_id > 0)
                            {
                                // Clears any audit rows already stored for the previous shift
                                // before refilling them from that shift's sales, so the fill
                                // starts from an empty set.
                                InventoryAudits.DeleteRecordByShift(previous_shift_id);
                                Dictionary<string, long> inventoryAuditmetrics = InventoryAudits.FillInventoryAuditWithShiftSales(previous_shift_id);
                                if (inventoryAuditmetrics["number_of_affected_rows"] > 0)
                                {
                                    // The audit form opens only when the fill wrote at least one
                                    // row.
                                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.InventoryAudit.InventoryAudit", null, false, false);
                                }
                            }
                        }
                    }

                    else
                    {
                        // Reached when the insert reports zero affected rows; the window stays
                        // open so the user can retry.
                        Message.Notify("Insert Operation Failed", "Error", ToastNotificationType.Error);
                    }

                    // Re-enables the button on both success and failure paths; after success, the
                    // window has already been closed.
                    open_shift_btn.IsEnabled = true;

                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // Re-enables the button so a thrown exception cannot leave it stuck disabled.
                open_shift_btn.IsEnabled = true;
            }
        }

        private void open_cash_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Text that is not numeric, or is negative, is reset to "0.00"; valid text is
                // reformatted by Formatting.FormatNumber.
                if (!LorroNia.Validation.StringIsNumericAndLargerThanOrEqualsZero(open_cash_txt.Text))
                {
                    open_cash_txt.Text = "0.00";
                    return;
                }

                open_cash_txt.Text = Formatting.FormatNumber(open_cash_txt.Text);

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void open_check_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same rule as the open cash field: invalid or negative input becomes "0.00",
                // otherwise the number is reformatted.
                if (!LorroNia.Validation.StringIsNumericAndLargerThanOrEqualsZero(open_check_txt.Text))
                {
                    open_check_txt.Text = "0.00";
                    return;
                }

                open_check_txt.Text = Formatting.FormatNumber(open_check_txt.Text);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Public, so another window can set the open cash amount; it writes only the cash field,
        /// not the checks field.
        /// </summary>
        public void UpdateAmount(double amount)
        {
            try
            {
                // N2 gives two decimals with group separators under the current culture; for
                // example, 1234.5 becomes 1,234.50 under an en-US culture.
                open_cash_txt.Text = amount.ToString("N2");
            }

            catch(Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private void cash_visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the cash visual window as a modal child with this window as owner and
                // fill_visual set to "openshift"; ShowDialog blocks until it closes.
                Forms.Transactions.CashReceivingVisual.CashReceivingVisual cash_receiving_visual = new Forms.Transactions.CashReceivingVisual.CashReceivingVisual();
                cash_receiving_visual.Owner = this;
                cash_receiving_visual.fill_visual = "openshift";
                cash_receiving_visual.ShowDialog();
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
