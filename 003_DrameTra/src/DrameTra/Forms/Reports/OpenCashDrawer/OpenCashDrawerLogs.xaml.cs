/*
 * Builds and shows the open cash drawer log report for a date range handed over through session
 * flash variables. The constructor reads both dates, widens them to whole days and starts
 * BindReportViewer. That method fetches the rows with the SQL from PosDrawers and binds them as
 * the report data source. It then points the viewer at the embedded RDLC, sets display options and
 * parameters, renders the report and closes the loading window. Both methods close the database
 * connection in their finally blocks.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using LorroNia;
using EVBEVEL;
using POSSPRO_Models;
using Microsoft.Reporting.WinForms;
using System.Data;

namespace DrameTra.Forms.Reports.OpenCashDrawer
{
    /// <summary>
    /// Interaction logic for OpenCashDrawerLogs.xaml
    /// </summary>
    public partial class OpenCashDrawerLogs : Window
    {
        #region Variable Initialize
        /// <summary>
        /// Hold the range as text with the time of day appended; they feed both the SQL query and
        /// the from_date and to_date report parameters.
        /// </summary>
        public string fromDate = String.Empty;
        public string toDate = String.Empty;
        #endregion

        #region Initialize
        public OpenCashDrawerLogs()
        {
            try
            {
                InitializeComponent();

                this.fromDate = Session.GetFlashVariable("OpenCashDrawerLogsFromDate");
                // Start-of-day time so the range covers the whole first day: a stored value D
                // becomes "D 00:00:00", and the to date gets " 23:59:59" so it reaches the last
                // second of the last day.
                this.fromDate += " 00:00:00";

                this.toDate = Session.GetFlashVariable("OpenCashDrawerLogsToDate");
                this.toDate += " 23:59:59";

                // BindReportViewer is async void, so the constructor only waits for the part
                // before its first await, which includes the database query. The rest continues on
                // the UI thread later, and its errors are handled inside that method, not in this
                // catch.
                if (!string.IsNullOrEmpty(this.fromDate) && !string.IsNullOrEmpty(this.toDate)) this.BindReportViewer();
                else POSSPRO_Notifications.Message.Notify("Missing From Date and To Date", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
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
        #endregion

        #region Bind Report Viewer
        private async void BindReportViewer()
        {
            try
            {
                UILoader.loader_description = "Generating Report...";
                // The loader is opened without an owner and held as dynamic so SetDescription can
                // be called on it as each stage starts.
                dynamic loader = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", null, false, false);
                UILoader.DoEvents();

                this.report_rv.LocalReport.EnableExternalImages = true;
                this.report_rv.Refresh();

                #region Get Data Table
                loader.SetDescription("Generating Items Data ...");
                // The data source name must match the dataset name defined in the RDLC file, or
                // the report cannot find these rows.
                DataTable DT = DBConnect.GenerateDataTable(PosDrawers.GetOpenCashDrawerLogsReportSQL(this.fromDate, this.toDate));
                ReportDataSource ds = new ReportDataSource("DSOpenCashDrawerLogs", DT);
                this.report_rv.LocalReport.DataSources.Add(ds);
                #endregion

                #region Set Report Information            
                loader.SetDescription("Generating View ...");
                // Task.Run plus Dispatcher.Invoke sends the work straight back to the UI thread,
                // which owns the viewer's LocalReport; the await then resumes on the UI thread
                // too.
                await Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        this.report_rv.LocalReport.ReportEmbeddedResource = "DrameTra.Reports.Transactions.CashDrawer.OpenCashDrawerLogs.rdlc";
                    }));
                });
                #endregion

                #region Set Report Options
                loader.SetDescription("Generating View Options ...");
                this.report_rv.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
                this.report_rv.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.PageWidth;
                this.report_rv.ZoomPercent = 100;
                #endregion

                #region Send Parameters
                await Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        loader.SetDescription("Generating Parameters ...");
                        UIReportHelper.SendParameterToReport("company_name", Session.company.name, this.report_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("pos_name", Warehouses.GetFieldbyID("name", Session.settings.pos_id), this.report_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("from_date", this.fromDate, this.report_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("to_date", this.toDate, this.report_rv.LocalReport);
                    }));
                });
                #endregion

                // Rendering is requested only after the data source, report definition and
                // parameters are all in place, and the loader closes after it.
                this.report_rv.RefreshReport();
                UILoader.CloseLoader(this, loader);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                // The loader variable is out of scope here, so any open loader is found by its
                // type name and closed.
                UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader")?.Close();
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }


        }
        #endregion

        #region Button Clicks
        private void Back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the report and returns focus to the window that opened it.
                this.Close();
                this.Owner.Focus();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion
    }
}
