/*
 * Lets the user pick a shift for an X Reading report and opens that report. The constructor turns
 * on the current-shift checkbox only for users who have the permission, then loads the shift list
 * into the combo. When the user clicks show, the handler takes the shift id either from the
 * session's current shift or from the selected combo row. It loads that shift and passes it on
 * through the static field and the session flash values. Every handler logs its own exceptions and
 * shows them in a message box instead of passing them up.
 */
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DrameTra.Forms.Reports.XReadingFilters
{
    /// <summary>
    /// Interaction logic for XReadingFilters.xaml
    /// </summary>
    public partial class XReadingFilters : Window
    {

        /// <summary>
        /// Class-wide rather than per window, so it keeps whichever shift any instance passed to
        /// ShowXReading last; until then it is a blank PosShift.
        /// </summary>
        public static PosShift PosShift = new PosShift();

        public XReadingFilters()
        {
            try
            {
                // ApplyPermissions and FillShiftsCombo each catch their own errors, so this outer
                // catch mostly covers InitializeComponent; both calls need the controls it
                // creates.
                InitializeComponent();
                ApplyPermissions();
                FillShiftsCombo();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
            }
        }

        /// <summary>
        /// Fills in the Shifts/Day combobox
        /// </summary>
        private void FillShiftsCombo()
        {
            try
            {
                // The query text and its parameter values come back separately; the company id
                // goes in as a parameter, not into the text.
                string sql = PosShifts.GetShiftComboSQL(Session.company.id, out var parameters);

                // The helper is given a placeholder label and the column names "shift" and "id" to
                // build the combo rows; only the first table of the result is bound.
                using (DataSet records = DBConnect.GenerateComboDataset(sql, "shift", "--- Select Shift ---", true, "id", parameters))
                {
                    shift_cmb.ItemsSource = records.Tables[0].DefaultView;
                    // DataColumn.ToString gives the column name here, so the combo shows the
                    // "shift" column of each row.
                    shift_cmb.DisplayMemberPath = records.Tables[0].Columns["shift"].ToString();
                    // Starts on the first row, so an untouched combo sends whatever that row holds
                    // to the show handler's Id check.
                    shift_cmb.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK");
            }
            finally
            {
                // Runs after success or failure, so the database connection is closed even when
                // the query throws.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Applies Permissions (for Current Shift basis)
        /// </summary>
        private void ApplyPermissions()
        {
            try
            {
                List<UserPermission> holder = UserPermissions.LoadRecordsByUserIdandAction("x_reading", 0);
                // The checkbox is enabled only when the user's "x_reading" permissions include
                // "submit_for_current_shift"; any other result disables it.
                bool with_permission = permissions.SearchForPermission(holder, "x_reading", "submit_for_current_shift");

                if (!with_permission)
                {
                    current_shift_chkbox.IsEnabled = false;
                }
                else
                {
                    current_shift_chkbox.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK");
            }
        }

        /// <summary>
        /// Events that happens when the back button is clicked
        /// </summary>
        /// <remarks>Returns to the calling form</remarks>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close runs before the owner is restored; the Owner reference can still be read
                // afterwards, and a window with no owner just closes.
                this.Close();

                if (Owner != null)
                {
                    Owner.IsEnabled = true;
                    Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
            }
        }

        /// <summary>
        /// Triggered when user clicks the print
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void show_report_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is disabled for the whole run, so a second click that arrives while a
                // report is opening is ignored; the finally block turns it back on on every path.
                if (show_report_btn.IsEnabled == true)
                {
                    show_report_btn.IsEnabled = false;
                    DataRow row = null;
                    long shift_id = 0;
                    string notif = string.Empty;

                    // A checked box takes the open shift from the session and ignores the combo;
                    // an id of 0 means no shift is open.
                    if (current_shift_chkbox.IsChecked == true)
                    {
                        shift_id = Session.current_shift.id;

                        if (shift_id == 0)
                        {
                            notif = "Cannot Find an Open Shift";
                        }
                    }
                    else
                    {
                        if (shift_cmb.SelectedItem != null)
                        {
                            row = ((DataRowView)shift_cmb.SelectedItem).Row;
                            // Reads the row behind the selected item; an Id that converts to 0
                            // counts as no choice, the same as having no item selected.
                            shift_id = Convert.ToInt64(row["Id"]);

                            if (shift_id == 0)
                            {
                                notif = "Select Shift";
                            }
                        }
                        else
                        {
                            notif = "Select Shift";
                        }
                    }

                    // A non-empty notif means one of the checks above failed, so a toast is shown
                    // and no record is loaded; the finally block still re-enables the button and
                    // closes the connection.
                    if (!string.IsNullOrEmpty(notif))
                    {
                        Message.Notify(notif, "Error", ToastNotificationType.Error);
                        return;
                    }
                    else
                    {
                        ShowXReading(PosShifts.LoadRecordByID(shift_id));
                    }

                    show_report_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
            }
            finally
            {
                DBConnect.CloseDBConnection();
                show_report_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shows the X Reading Report with the Selected Filters
        /// </summary>
        /// <param name="x_reading_shift"></param>
        private void ShowXReading(PosShift x_reading_shift)
        {
            try
            {
                // Puts the shift object, its id as a string and the detailed flag ("1" when the
                // detailed radio is checked, otherwise "0") into the session flash store before
                // the form is opened.
                Session.SetFlashObject("selectedShift", x_reading_shift);
                Session.SetFlashVariable("shiftId", x_reading_shift.id.ToString());

                if (detailed_radio.IsChecked == true)
                {
                    Session.SetFlashVariable("detailedXReading", "1");
                }
                else
                {
                    Session.SetFlashVariable("detailedXReading", "0");
                }

                // Also stored in the static field, so the shift can be read without a reference to
                // this window.
                PosShift = x_reading_shift;

                // Opens the X Reading form by its full type name, with this window passed in to
                // the helper.
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.CloseShift.XReading.XReading", this, false, true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK");
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
