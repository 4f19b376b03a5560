/*
 * Lets the user pick a business day for a Z Reading report and opens that report. The constructor
 * fills the day combo from a company-scoped query. When the user clicks show, the handler reads
 * the selected day's open and close dates and times. With these it loads that day's shifts for
 * this POS and register, then hands the list to the report form through the session flash store.
 * Each handler logs its own exceptions and shows them to the user.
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

namespace DrameTra.Forms.Reports.ZReadingFilters
{
    /// <summary>
    /// Interaction logic for ZReadingFilters.xaml
    /// </summary>
    public partial class ZReadingFilters : Window
    {

        public static PosShift PosShift = new PosShift();

        public ZReadingFilters()
        {
            // FillDaysCombo handles its own errors, so this catch mostly covers
            // InitializeComponent.
            try
            {
                InitializeComponent();
                FillDaysCombo();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
            }
        }

        /// <summary>
        /// Fills in the Days combobox
        /// </summary>
        private void FillDaysCombo()
        {
            try
            {
                string sql = PosShifts.GetDayComboSQL(Session.company.id, out var parameters);

                // Same combo pattern as the shift filter, with "day" as the display column and
                // "id" as the value column.
                using (DataSet records = DBConnect.GenerateComboDataset(sql, "day", "--- Select Day ---", true, "id", parameters))
                {
                    day_cmb.ItemsSource = records.Tables[0].DefaultView;
                    day_cmb.DisplayMemberPath = records.Tables[0].Columns["day"].ToString();
                    // Selects the first row, so a day must be picked on purpose before the Id
                    // check in the show handler will pass.
                    day_cmb.SelectedIndex = 0;
                }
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
                // Closes first, then re-enables and refocuses the owner if there is one.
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
                // Disabling the button guards against a repeated click while the report loads; the
                // finally block always re-enables it.
                if (show_report_btn.IsEnabled == true)
                {
                    show_report_btn.IsEnabled = false;
                    DataRow row = null;
                    long day_id = 0;
                    if (day_cmb.SelectedItem != null)
                    {
                        row = ((DataRowView)day_cmb.SelectedItem).Row;
                        day_id = Convert.ToInt64(row["Id"]);
                    }

                    // Both a null selection and a row whose Id converts to 0 leave day_id at 0 and
                    // give a warning toast instead of opening the report.
                    if (day_id == 0)
                    {
                        Message.Notify("Select Day", "Warning", ToastNotificationType.Warning);
                    }
                    else
                    {
                        // The shifts are scoped by company, by the POS id and register number from
                        // the session settings, and by the day row's opened and closed date and
                        // time columns, each passed as a string.
                        ShowZReading(PosShifts.LoadDayShiftsForCurrentPOSandRegister(Session.company.id, Session.settings.pos_id, Session.settings.register_number, row["dayOpenedOnDate"].ToString(), row["dayOpenedOnTime"].ToString(), row["dayClosedOnDate"].ToString(), row["dayClosedOnTime"].ToString()));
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
        /// Shows the Z Reading Report with the Selected Filters
        /// </summary>
        /// <param name="z_reading_shifts"></param>
        private void ShowZReading(List<PosShift> z_reading_shifts)
        {
            try
            {
                // The whole shift list goes into the flash store, along with "1" or "0" for the
                // detailed radio; no single shift id is stored here.
                Session.SetFlashObject("zReadingShifts", z_reading_shifts);

                if (detailed_radio.IsChecked == true)
                {
                    Session.SetFlashVariable("detailedZReading", "1");
                }
                else
                {
                    Session.SetFlashVariable("detailedZReading", "0");
                }

                // Opens the Z Reading form by its full type name, with this window passed in to
                // the helper.
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.CloseDay.ZReading.ZReading", this, false, true);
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
