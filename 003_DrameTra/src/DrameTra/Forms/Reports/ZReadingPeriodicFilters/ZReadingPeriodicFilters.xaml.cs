/*
 * Collects a date range and a detailed or summary choice, then opens the Z reading for the day
 * shifts found in that range. The search uses the current company, POS and register. The show
 * button checks and parses both pickers and passes the formatted dates to
 * PosShifts.LoadDayShiftsBetweenDatesForCurrentPOSandRegister. ShowZReading puts the resulting
 * shift list and a detail flag into the session as flash values, then opens the ZReading form,
 * which reads them. An empty result only shows a warning.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using LorroNia;
using EVBEVEL;
using POSSPRO_Models;
using Microsoft.Reporting.WinForms;

namespace DrameTra.Forms.Reports.ZReadingPeriodicFilters
{
    /// <summary>
    /// Interaction logic for ZReadingPeriodicFilters.xaml
    /// </summary>
    public partial class ZReadingPeriodicFilters : Window
    {
        /// <summary>
        /// Static, so one PosShift is shared by all instances of this window.
        /// </summary>
        public static PosShift PosShift = new PosShift();
        #region Initialize
        public ZReadingPeriodicFilters()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

        /// <summary>
        /// Closes first, then re-enables, shows and focuses the owner, but only when one was set.
        /// </summary>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();

                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        private void show_report_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Guards against re-entry; the finally block turns the button back on whatever
                // path is taken, including the early returns.
                if (show_report_btn.IsEnabled)
                {
                    show_report_btn.IsEnabled = false;

                    DateTime from_date = new DateTime();
                    DateTime to_date = new DateTime();

                    #region From Date                    
                    // Empty text warns and returns, while unparseable text throws from
                    // DateTime.Parse and is reported by the catch.
                    if (String.IsNullOrEmpty(from_date_dtpckr.Text))
                    {
                        POSSPRO_Notifications.Message.Notify("Please Select From Date", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                        show_report_btn.IsEnabled = true;
                        return;
                    }
                    else from_date = DateTime.Parse(from_date_dtpckr.Text);
                    #endregion

                    #region To Date
                    if (String.IsNullOrEmpty(to_date_dtpckr.Text))
                    {
                        POSSPRO_Notifications.Message.Notify("Please Select To Date", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                        show_report_btn.IsEnabled = true;
                        return;
                    }
                    else to_date = DateTime.Parse(to_date_dtpckr.Text);
                    #endregion

                    // Besides the formatted range, the loader receives the company id, POS id and
                    // register number held in Session.
                    ShowZReading(PosShifts.LoadDayShiftsBetweenDatesForCurrentPOSandRegister(Session.company.id, Session.settings.pos_id, Session.settings.register_number, ToDBDateTime.FormatDateAsString(from_date), ToDBDateTime.FormatDateAsString(to_date)));
                    show_report_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                show_report_btn.IsEnabled = true;
            }
            finally
            {
                DBConnect.CloseDBConnection();
                show_report_btn.IsEnabled = true;
            }
        }
        private void ShowZReading(List<PosShift> z_reading_shifts)
        {
            try
            {
                // With no shifts, nothing is stored and the warning below is shown instead of
                // opening an empty reading.
                if (z_reading_shifts.Count > 0)
                {
                    Session.SetFlashObject("zReadingShifts", z_reading_shifts);

                    // IsChecked is a nullable bool, and an unset radio counts as false, so the
                    // flag is "0" unless the detailed option is checked.
                    if (detailed_radio.IsChecked.GetValueOrDefault()) Session.SetFlashVariable("detailedZReading", "1");
                    else Session.SetFlashVariable("detailedZReading", "0");

                    // Opened only after both flash values are set, so the ZReading form can read
                    // them when it starts.
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.CloseDay.ZReading.ZReading", this, false, true);
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify("No Day Closing Between Selected Dates", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
