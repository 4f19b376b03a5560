/*
 * Shows a Z reading report for a list of POS shifts passed in through session flash storage. The
 * constructor reads the shift list and a detail flag and, when shifts are present, starts
 * BindReportViewer. That method runs four queries and attaches each table to the report viewer as
 * a named data source. It then picks the detailed or summary layout, sends header, date range,
 * totals and section visibility as report parameters, and refreshes the viewer. A loader window
 * shows progress and is closed on success or on error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using LorroNia;
using Microsoft.Reporting.WinForms;
using EVBEVEL;
using POSSPRO_Notifications;
using POSSPRO_Models;
using System.Threading.Tasks;

namespace DrameTra.Forms.Transactions.CloseDay.ZReading
{
    /// <summary>
    /// Interaction logic for ZReading.xaml
    /// </summary>
    public partial class ZReading : Window
    {
        /// <summary>
        /// Shift list the report covers; its order matters because the first element supplies
        /// from_date and the last supplies to_date. An empty list makes shifts[0] throw, which
        /// BindReportViewer catches and shows as an error.
        /// </summary>
        public List<PosShift> shifts = new List<PosShift>(); 
        /// <summary>
        /// Selects the report layout and is also passed to the items query builder, so both must
        /// agree.
        /// </summary>
        public bool detailed = false;

        public ZReading()
        {


            try
            {

                InitializeComponent();

                // Read as dynamic, so the assignment to shifts below is checked at runtime; a
                // stored object of another type throws there and lands in the catch.
                dynamic data = Session.GetFlashObject("zReadingShifts");

               

                if (data != null)
                {
                    shifts = data;
                    // Only the exact string "0" gives false; "1", any other value and null all
                    // give true.
                    detailed = (Session.GetFlashVariable("detailedZReading") == "0" ? false : true);
                    // Async void and not awaited: the call returns at its first await and handles
                    // its own later exceptions.
                    BindReportViewer();
                }
                else
                {
                    // Nothing is bound in this case, so the window stays open with an empty
                    // viewer.
                    POSSPRO_Notifications.Message.Notify("Shifts Not Found", "Error", ToastNotificationType.Error);
                }



            }
            catch (Exception err)
            {
                Log.LogError(err);
                // Inside a constructor GetCurrentMethod().Name is ".ctor", so the caption ends
                // with that.
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                // Runs when the constructor returns, which can be while BindReportViewer is still
                // suspended at an await.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        private async void BindReportViewer()
        {
            try
            {
                EVBEVEL.UILoader.loader_description = "Generating Report...";
                // Loader is dynamic, so SetDescription calls below are resolved at runtime.
                dynamic loader = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader");
                // Pumps pending UI messages so the loader paints before the queries run on this
                // thread.
                UILoader.DoEvents();

                loader.SetDescription("Preparing Data ...");

                // Clears earlier data sources and report definition so the Adds below do not pile
                // up on a second bind.
                this.reading_rv.Reset();
                // Required for the report to load the logo from the file URI passed as image_path.
                this.reading_rv.LocalReport.EnableExternalImages = true;

                loader.SetDescription("Generating Items Data ...");
                // GetReportSQL returns the SQL text and hands back its parameters through the out
                // variable. The name "DS" must match a dataset name in the report layout.
                DataTable DT = DBConnect.GenerateDataTable(POSSPRO_Models.ZReading.GetReportSQL(shifts, detailed, out var itemsParameters), itemsParameters);

                ReportDataSource ds = new ReportDataSource("DS", DT);
                reading_rv.LocalReport.DataSources.Add(ds);


                loader.SetDescription("Generating Payments Data ...");
                DataTable DTPayments = DBConnect.GenerateDataTable(POSSPRO_Models.ZReading.GetReportPaymentsSQL(shifts, out var paymentsParameters), paymentsParameters);
                ReportDataSource dsPayments = new ReportDataSource("DSPayments", DTPayments);
                reading_rv.LocalReport.DataSources.Add(dsPayments);


                loader.SetDescription("Generating Cash Out Data ...");
                // The same builder serves cash out and safe drop rows, told apart only by the type
                // string.
                DataTable DTCashOut = DBConnect.GenerateDataTable(POSSPRO_Models.ZReading.GetReportCashOutSQL(shifts, "Cash Out", out var cashOutParameters), cashOutParameters);
                ReportDataSource dsCashOut = new ReportDataSource("DSCashOut", DTCashOut);
                reading_rv.LocalReport.DataSources.Add(dsCashOut);
                // Becomes a report parameter: "1" when the query returns no rows so the layout can
                // hide the section, "0" otherwise.
                string hide_cash_out = "0";
                if (DTCashOut.Rows.Count > 0)
                {
                    hide_cash_out = "0";
                }
                else
                {
                    hide_cash_out = "1";
                }

                loader.SetDescription("Generating Safe Drop Data ...");
                DataTable DTCashDelivery = DBConnect.GenerateDataTable(POSSPRO_Models.ZReading.GetReportCashOutSQL(shifts, "Cash Delivery", out var cashDeliveryParameters), cashDeliveryParameters);
                ReportDataSource dsCashDelivery = new ReportDataSource("DSCashDelivery", DTCashDelivery);
                reading_rv.LocalReport.DataSources.Add(dsCashDelivery);
                string hide_cash_delivery = "0";
                if (DTCashDelivery.Rows.Count > 0)
                {
                    hide_cash_delivery = "0";
                }
                else
                {
                    hide_cash_delivery = "1";
                }
                loader.SetDescription("Generating View ...");
                // Task.Run hops off the UI thread and Dispatcher.Invoke hops straight back, so the
                // work still runs on the UI thread; the await mainly yields so the loader can
                // repaint.
                await Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                    // The layout must be set before SetParameters, since parameters are checked
                    // against the loaded report definition.
                    if (detailed == true)
                        this.reading_rv.LocalReport.ReportEmbeddedResource = "DrameTra.Reports.Transactions.Shifts.ZReading.rdlc";
                    else
                        this.reading_rv.LocalReport.ReportEmbeddedResource = "DrameTra.Reports.Transactions.Shifts.ZReadingSummary.rdlc";
                    })
                    );
                });

                loader.SetDescription("Generating Default Settings ...");

                this.reading_rv.SetDisplayMode(DisplayMode.PrintLayout);
                this.reading_rv.ZoomMode = ZoomMode.Percent;
                this.reading_rv.ZoomPercent = 100;

                await Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {

                        loader.SetDescription("Generating Logo Image ...");

                        ReportParameter p = new ReportParameter();
                        p.Name = "image_path";
                        p.Values.Add(new Uri(FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri);
                        this.reading_rv.LocalReport.SetParameters(p);
                    })
                    );
                });

                await Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {


                        loader.SetDescription("Sending Parameters ...");

                        // image_path was already set above; this sets it again through the helper
                        // along with the other parameters.
                        EVBEVEL.UIReportHelper.SendParameterToReport("image_path", new Uri(FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri, reading_rv.LocalReport);
                        // Padding is sent as a point length, e.g. 10 becomes "10pt".
                        EVBEVEL.UIReportHelper.SendParameterToReport("image_left_padding", Session.settings.receipt_logo_left_padding + "pt", reading_rv.LocalReport);
                        EVBEVEL.UIReportHelper.SendParameterToReport("company_name", Session.company.name, reading_rv.LocalReport);
                        EVBEVEL.UIReportHelper.SendParameterToReport("company_tax_id", Session.company.vatRegistrationNum, reading_rv.LocalReport);
                        EVBEVEL.UIReportHelper.SendParameterToReport("pos_name", Warehouses.GetFieldbyID("name", Session.settings.pos_id), reading_rv.LocalReport);

                        PosShift FirstShift = shifts[0];
                        PosShift LastShift = shifts[shifts.Count - 1];

                        EVBEVEL.UIReportHelper.SendParameterToReport("from_date", UIDateTime.FormatStringDashSeperatedAsDateString(FirstShift.dayOpenedOnDate, "yyyy-MM-dd") + " " + UIDateTime.FormatStringAsTimeString(FirstShift.dayOpenedOnTime), reading_rv.LocalReport); 
                        EVBEVEL.UIReportHelper.SendParameterToReport("to_date", UIDateTime.FormatStringDashSeperatedAsDateString(LastShift.dayClosedOnDate, "yyyy-MM-dd") + " " + UIDateTime.FormatStringAsTimeString(LastShift.dayClosedOnTime), reading_rv.LocalReport);

                        // The keys read below must be present in the returned dictionary or the
                        // indexer throws KeyNotFoundException.
                        Dictionary<string, double> totals = SalesHeaders.GetTotalsForShifts(shifts);

                        // "N2" gives two decimals with group separators under the current culture,
                        // e.g. 1234.5 becomes "1,234.50" in en-US.
                        EVBEVEL.UIReportHelper.SendParameterToReport("total_tax", totals["totalTax"].ToString("N2"), reading_rv.LocalReport);
                        EVBEVEL.UIReportHelper.SendParameterToReport("taxableTotal", totals["taxableTotal"].ToString("N2"), reading_rv.LocalReport);
                        EVBEVEL.UIReportHelper.SendParameterToReport("nonTaxableTotal", totals["nonTaxableTotal"].ToString("N2"), reading_rv.LocalReport);

                        double DisAmount = SalesHeaders.GetTotalDiscountsForShifts(shifts);

                        EVBEVEL.UIReportHelper.SendParameterToReport("eoi_discounts", DisAmount.ToString("N2"), reading_rv.LocalReport);

                        EVBEVEL.UIReportHelper.SendParameterToReport("company_address", Session.settings.address_on_receipt, reading_rv.LocalReport);
                        EVBEVEL.UIReportHelper.SendParameterToReport("company_phone", Session.settings.phone_number_on_receipt, reading_rv.LocalReport);
                        EVBEVEL.UIReportHelper.SendParameterToReport("register", Session.settings.register_number.ToString(), reading_rv.LocalReport);

                        // Math.Abs shows tip totals as positive whatever sign they are stored
                        // with.
                        EVBEVEL.UIReportHelper.SendParameterToReport("tips1", Math.Abs(SalesPayments.GetTotalByTypeForShifts(shifts, "Tips 1", Session.company.id)).ToString("N2"), reading_rv.LocalReport);
                        EVBEVEL.UIReportHelper.SendParameterToReport("tips2", Math.Abs(SalesPayments.GetTotalByTypeForShifts(shifts, "Tips 2", Session.company.id)).ToString("N2"), reading_rv.LocalReport);

                        // Adds the two totals as stored, e.g. Cash 500 and Returned -20 give
                        // "480.00".
                        double cash = SalesPayments.GetTotalByTypeForShifts(shifts, "Cash", Session.company.id) + SalesPayments.GetTotalByTypeForShifts(shifts, "Returned", Session.company.id);
                        EVBEVEL.UIReportHelper.SendParameterToReport("cash", cash.ToString("N2"), reading_rv.LocalReport);

                        EVBEVEL.UIReportHelper.SendParameterToReport("hide_cash_out", hide_cash_out, reading_rv.LocalReport);
                        EVBEVEL.UIReportHelper.SendParameterToReport("hide_cash_delivery", hide_cash_delivery, reading_rv.LocalReport);



                    })
                    );
                });



                // Renders with all data sources and parameters set above.
                reading_rv.RefreshReport();

                // The success path closes the loader here; the catch finds it by name instead,
                // because the local is out of scope there.
                UILoader.CloseLoader(this, loader);

            }
            catch (Exception err)
            {
                Log.LogError(err);
                // The loader is closed only if it is still open, so a failure before it opened
                // does not cause a second error.
                if (UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader") != null)
                    UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader").Close();
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                this.Close();
                // Runs after Close; a null Owner would throw here, and the catch below logs and
                // shows it.
                Owner.Focus();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

    }
}
