/*
 * Collects a from/to date range for the open cash drawer log report and hands it to the
 * OpenCashDrawerLogs window. The show button checks both pickers, parses their text and formats
 * each date through ToDBDateTime. It passes the pair to ShowOpenCashLogsReading, which stores them
 * as session flash variables and then opens the logs form. That form reads the variables back in
 * its constructor, so they must be set before it opens. The back button closes this window and
 * restores its owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using LorroNia;
using EVBEVEL;
using POSSPRO_Models;
using Microsoft.Reporting.WinForms;

namespace DrameTra.Forms.Reports.OpenCashDrawer
{
    /// <summary>
    /// Interaction logic for OpenCashDrawerFilters.xaml
    /// </summary>
    public partial class OpenCashDrawerFilters : Window
    {
        /// <summary>
        /// Static, so a single PosShift created on first use of the class is shared by every
        /// instance of this window.
        /// </summary>
        public static PosShift PosShift = new PosShift();

        #region Initialize
        public OpenCashDrawerFilters()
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
        /// Closes first, then restores the owner by re-enabling it, making it focusable, showing it
        /// and focusing it; this part is skipped when no owner was set.
        /// </summary>
        private void Back_btn_Click(object sender, RoutedEventArgs e)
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

        private void Show_report_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                // Guards against a second click while the report is being opened; the button stays
                // disabled for the duration and the finally block turns it back on.
                if (show_report_btn.IsEnabled)
                {
                    show_report_btn.IsEnabled = false;

                    DateTime from_date = new DateTime();
                    DateTime to_date = new DateTime();

                    #region From Date                    
                    // An empty picker stops here with a warning, while text that is present but
                    // not a valid date makes DateTime.Parse throw into the catch below.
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

                    // The logs form appends the start and end times of day to these strings
                    // itself.
                    ShowOpenCashLogsReading(ToDBDateTime.FormatDateAsString(from_date), ToDBDateTime.FormatDateAsString(to_date));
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
                // Also runs after the early returns, so the button is re-enabled and the database
                // connection closed however the handler exits.
                DBConnect.CloseDBConnection();
                show_report_btn.IsEnabled = true;
            }
        }
        private void ShowOpenCashLogsReading(string fromDate, string toDate)
        {
            try
            {
                // If either string is empty, nothing is stored and no form opens, and the user
                // gets no message.
                if (!String.IsNullOrEmpty(fromDate) && !String.IsNullOrEmpty(toDate))
                {
                    // These keys are the ones OpenCashDrawerLogs reads in its constructor, so they
                    // must be written before OpenForm creates that window.
                    Session.SetFlashVariable("OpenCashDrawerLogsFromDate", fromDate);
                    Session.SetFlashVariable("OpenCashDrawerLogsToDate", toDate);

                    UIFormsHelper.OpenForm("DrameTra.Forms.Reports.OpenCashDrawer.OpenCashDrawerLogs", this, false, true);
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
