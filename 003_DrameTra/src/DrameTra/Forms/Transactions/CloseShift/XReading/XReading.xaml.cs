/*
 * Shows a shift's X reading in a report viewer window. The constructor reads the selected shift
 * and a detailed-or-summary flag from flashed session values, then starts BindReportViewer. That
 * method fills five named data sources (items, payments, cash outs, safe drops and, when a
 * preference allows, negative inventory from the sync API), picks the detailed or summary embedded
 * report, and sends header, totals and cash reconciliation parameters. A loader window shows each
 * stage; it is closed at the end, or looked up by name and closed if an error occurs. The back
 * button closes the window and refocuses its owner.
 */
using Microsoft.Reporting.WinForms;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using LorroNia;
using EVBEVEL;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System.Threading.Tasks;
using System.Collections.Generic;
using ZALTEVIK;

namespace DrameTra.Forms.Transactions.CloseShift.XReading
{
    /// <summary>
    /// Interaction logic for XReading.xaml
    /// </summary>
    public partial class XReading : Window
    {
        /// <summary>
        /// Starts as an empty PosShift so the field is never null, even when no shift was flashed;
        /// its id drives every query and total below.
        /// </summary>
        public PosShift shift = new PosShift();
        /// <summary>
        /// Chooses both the items query and which embedded report definition is loaded.
        /// </summary>
        public bool detailed = false;

        public XReading()
        {
            try
            {
                this.InitializeComponent();

                dynamic selectedShift = Session.GetFlashObject("selectedShift");

                if (selectedShift != null)
                {
                    shift = (PosShift)selectedShift;

                    // Any value other than "0", including a missing variable, selects the detailed
                    // report.
                    detailed = Session.GetFlashVariable("detailedXReading") != "0" ? true : false;

                    // BindReportViewer is async void, so it runs synchronously up to its first
                    // await; the data table queries and the API call finish before this
                    // constructor's finally runs, while the later parameter queries rely on the
                    // method's own finally.
                    BindReportViewer();
                }
                else
                {
                    // With no shift the report is never bound, so the window opens with an empty
                    // viewer.
                    Message.Notify("Shift Not Found", "Error", ToastNotificationType.Error);
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                // The window title names the method that failed, read through reflection.
                Message.Show(
                    this,
                    err.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                    );
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Fills the report viewer in stages: data sources first, then the report definition, view
        /// settings and parameters, then the render; RefreshReport must come last so the report
        /// sees everything set before it.
        /// </summary>
        private async void BindReportViewer()
        {
            try
            {

                UILoader.loader_description = "Generating Report...";
                // The loader returned here is used dynamically for its stage descriptions and must
                // be passed to CloseLoader at the end.
                dynamic loader = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", null, false, false);
                UILoader.DoEvents();

                //ensure the report gets the latest icon.
                reading_rv.LocalReport.EnableExternalImages = true;
                // Refreshing right after enabling external images makes the logo path supplied
                // later load from disk.
                reading_rv.Refresh();

                loader.SetDescription("Generating Items Data ...");

                // Each data source Name must match a dataset name in the RDLC definitions, or the
                // report cannot bind its tables.
                DataTable DT = DBConnect.GenerateDataTable(POSSPRO_Models.XReading.GetReportSQL(shift.id, detailed));

                ReportDataSource ds = new ReportDataSource
                {
                    Name = "DS",
                    Value = DT
                };
                reading_rv.LocalReport.DataSources.Add(ds);

                loader.SetDescription("Generating Payments Data ...");


                DataTable DTPayments = DBConnect.GenerateDataTable(POSSPRO_Models.XReading.GetReportPaymentsSQL(shift.id));

                ReportDataSource dsPayments = new ReportDataSource
                {
                    Name = "DSPayments",
                    Value = DTPayments
                };
                reading_rv.LocalReport.DataSources.Add(dsPayments);

                loader.SetDescription("Generating Paid Out Data ...");

                // The same query serves cash outs and safe drops; only the type string differs,
                // "Cash Out" here and "Cash Delivery" below.
                DataTable DTCashOut = DBConnect.GenerateDataTable(POSSPRO_Models.XReading.GetReportCashOutSQL(shift.id, "Cash Out"));

                ReportDataSource dsCashOut = new ReportDataSource
                {
                    Name = "DSCashOut",
                    Value = DTCashOut
                };
                reading_rv.LocalReport.DataSources.Add(dsCashOut);
                // Report flag: "1" hides the paid-out section when the table has no rows, "0"
                // shows it; the flag is sent at the end of the parameter block.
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
                // Safe drops are the rows of type "Cash Delivery".
                DataTable DTCashDelivery = DBConnect.GenerateDataTable(POSSPRO_Models.XReading.GetReportCashOutSQL(shift.id, "Cash Delivery"));

                ReportDataSource dsCashDelivery = new ReportDataSource
                {
                    Name = "DSCashDelivery",
                    Value = DTCashDelivery
                };
                reading_rv.LocalReport.DataSources.Add(dsCashDelivery);
                // "1" hides the safe-drop section when no rows came back.
                string hide_cash_delivery = "0";
                if (DTCashDelivery.Rows.Count > 0)
                {
                    hide_cash_delivery = "0";
                }
                else
                {
                    hide_cash_delivery = "1";
                }

                loader.SetDescription("Retrieving Negative Inventory Data From Online ERP...");
                // Starts empty so the data source still exists and the section is hidden when the
                // preference is off.
                DataTable DTnegativeInventoryItems = new DataTable();
                // Only the exact value "yes" turns on the online lookup.
                if (SystemPreferences.LoadRecordByDescription("ShowNegativeInventoryOfSoldItemsOnXReading").preferenceValue == "yes")
                {
                    // Builds the shift key the API expects: warehouse, register padded to three
                    // digits, opening user, then opening date and time. For warehouse 5, register
                    // 7 and user 12 it begins "5-007-12-"; a register above 999 keeps all its
                    // digits, since PadLeft never truncates.
                    string apiShift = shift.warehouse_id.ToString() + "-" + shift.registerNumber.ToString().PadLeft(3, '0') + "-" + shift.user_o_id.ToString() + "-" + shift.openedOnDate + " " + shift.openedOnTime;
                    DTnegativeInventoryItems = SyncAPI.GetPosShiftNegativeInventorybyWarehouseDT(apiShift , shift.id);
                }
                

                ReportDataSource dsnegativeInventoryItems = new ReportDataSource
                {
                    Name = "DSNegativeInventoryItems",
                    Value = DTnegativeInventoryItems
                };
                reading_rv.LocalReport.DataSources.Add(dsnegativeInventoryItems);
                // "1" hides the negative inventory section when the lookup returned no rows or was
                // skipped.
                string hide_negative_inventory_items = "0";
                if (DTnegativeInventoryItems.Rows.Count > 0)
                {
                    hide_negative_inventory_items = "0";
                }
                else
                {
                    hide_negative_inventory_items = "1";
                }

                loader.SetDescription("Generating View ...");
                // The lambda is run through the application dispatcher, so the report viewer is
                // still changed on the UI thread that owns it.
                await System.Threading.Tasks.Task.Run(() =>
                    Application.Current.Dispatcher.Invoke(() =>
                {
                    // The definition is chosen by the same flag that chose the items query, so the
                    // detailed columns only appear with detailed data.
                    if (detailed)
                    {
                        reading_rv.LocalReport.ReportEmbeddedResource = "DrameTra.Reports.Transactions.Shifts.XReading.rdlc";
                    }
                    else
                    {
                        reading_rv.LocalReport.ReportEmbeddedResource = "DrameTra.Reports.Transactions.Shifts.XReadingSummary.rdlc";
                    }
                })
                );

                loader.SetDescription("Generating View Options ...");
                // Print layout at a fixed 100 percent shows the reading as it would print.
                reading_rv.SetDisplayMode(DisplayMode.PrintLayout);
                reading_rv.ZoomMode = ZoomMode.Percent;
                reading_rv.ZoomPercent = 100;
                await Task.Run(() =>
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        loader.SetDescription("Generating Logo ...");
                        var paramImagePath = new ReportParameter { Name = "image_path" };
                        // The logo file path is turned into an absolute file URI, the form an
                        // external image parameter needs.
                        paramImagePath.Values.Add(new Uri(FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri);
                        reading_rv.LocalReport.SetParameters(paramImagePath);
                    })
                );
                await Task.Run(() =>
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        loader.SetDescription("Generating Parameters ...");
                        // Send Parameter To Report.
                        UIReportHelper.SendParameterToReport("image_path", new Uri(FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri, reading_rv.LocalReport);
                        // The padding is sent as a point value, for example 10 becomes "10pt".
                        UIReportHelper.SendParameterToReport("image_left_padding", Session.settings.receipt_logo_left_padding.ToString() + "pt", reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("company_name", Session.company.name, reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("company_tax_id", Session.company.vatRegistrationNum, reading_rv.LocalReport);
                        // The POS name is the name field of the warehouse whose id is the
                        // configured pos_id.
                        UIReportHelper.SendParameterToReport("pos_name", Warehouses.GetFieldbyID("name", Session.settings.pos_id), reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("from_date", UIDateTime.FormatStringDashSeperatedAsDateString(shift.openedOnDate, "yyyy-MM-dd") + " " + UIDateTime.FormatStringAsTimeString(shift.openedOnTime), reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("to_date", UIDateTime.FormatStringDashSeperatedAsDateString(shift.closedOnDate, "yyyy-MM-dd") + " " + UIDateTime.FormatStringAsTimeString(shift.closedOnTime), reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("shift_number", shift.shiftNumber.ToString(), reading_rv.LocalReport);

                        Double EOIDiscounts = SalesHeaders.GetTotalDiscountsForShift(shift.id);
                        Dictionary<string, double> totals = SalesHeaders.GetTotalsForShift(shift.id);
                        UIReportHelper.SendParameterToReport("eoi_discounts", EOIDiscounts.ToString("N2"), reading_rv.LocalReport);
                        // The totals dictionary must contain totalTax, taxableTotal and
                        // nonTaxableTotal; a missing key throws and is handled by the catch below.
                        UIReportHelper.SendParameterToReport("total_tax", totals["totalTax"].ToString("N2"), reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("taxableTotal", totals["taxableTotal"].ToString("N2"), reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("nonTaxableTotal", totals["nonTaxableTotal"].ToString("N2"), reading_rv.LocalReport);

                        UIReportHelper.SendParameterToReport("company_address", Session.settings.address_on_receipt, reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("company_phone", Session.settings.phone_number_on_receipt, reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("register", Session.settings.register_number.ToString(), reading_rv.LocalReport);

                        // Tips are shown as absolute values, so the sign stored with the payments
                        // does not show on the report.
                        UIReportHelper.SendParameterToReport("tips1", Math.Abs(SalesPayments.GetTotalByTypeForShift(shift.id, "Tips 1", Session.company.id)).ToString("N2"), reading_rv.LocalReport);

                        UIReportHelper.SendParameterToReport("tips2", Math.Abs(SalesPayments.GetTotalByTypeForShift(shift.id, "Tips 2", Session.company.id)).ToString("N2"), reading_rv.LocalReport);
                        // Cash for the report is the sum of the shift's "Cash" and "Returned"
                        // payment totals.
                        Double cash = SalesPayments.GetTotalByTypeForShift(shift.id, "Cash", Session.company.id) + SalesPayments.GetTotalByTypeForShift(shift.id, "Returned", Session.company.id);
                        UIReportHelper.SendParameterToReport("cash", cash.ToString("N2"), reading_rv.LocalReport); 

                        UIReportHelper.SendParameterToReport("hide_cash_out", hide_cash_out, reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("hide_cash_delivery", hide_cash_delivery, reading_rv.LocalReport);
                        UIReportHelper.SendParameterToReport("hide_negative_inventory_items", hide_negative_inventory_items, reading_rv.LocalReport);


                        // Opening float in cash and checks together; it starts the expected drawer
                        // total.
                        Double shiftOpenCashandChecks = shift.openCash + shift.openChecks;
                        UIReportHelper.SendParameterToReport("shiftOpenCashandChecks", shiftOpenCashandChecks.ToString("N2"), reading_rv.LocalReport);
                     

                        Double totalShiftCash = SalesPayments.GetTotalByTypeForShift(shift.id, "Cash", Session.company.id) + SalesPayments.GetTotalByTypeForShift(shift.id, "Returned", Session.company.id);
                        Double totalShiftChecks = SalesPayments.GetTotalByTypeForShift(shift.id, "Check", Session.company.id);
                        // Shift sales here count only cash (with returned) and check payments;
                        // other payment types are left out of the drawer reconciliation.
                        Double totalShift = totalShiftCash + totalShiftChecks;
                        UIReportHelper.SendParameterToReport("totalShiftSales", totalShift.ToString("N2"), reading_rv.LocalReport);
 
                        Double totalShiftCashouts = CashOutHeaders.GetTotalCashoutsForShift(shift.id, Session.company.id , Session.settings.register_number);
                        UIReportHelper.SendParameterToReport("totalShiftCashouts", totalShiftCashouts.ToString("N2"), reading_rv.LocalReport);

                        // Expected drawer amount: opening float plus cash and check sales minus
                        // the register's paid-outs.
                        Double actualCloseCashandChecks = shiftOpenCashandChecks + totalShift - totalShiftCashouts;
                        UIReportHelper.SendParameterToReport("actualCloseCashandChecks", actualCloseCashandChecks.ToString("N2"), reading_rv.LocalReport);


                        // What the cashier counted and entered at close, cash plus checks.
                        Double closeCashandChecksFilled = shift.closeCash + shift.closeChecks;
                        UIReportHelper.SendParameterToReport("closeCashandChecksFilled", closeCashandChecksFilled.ToString("N2"), reading_rv.LocalReport);

                        String shortAndOverText = "";

                        // A positive difference means the drawer holds less than expected, so it
                        // is reported as short. For example, opening 100.00 plus sales 500.00
                        // minus paid-outs 50.00 expects 550.00; if 540.00 was counted, the
                        // difference is 10.00 and the text reads "Shift Short for 10.00". The
                        // balanced case needs the difference to round to zero at two decimals.
                        if (Math.Round(actualCloseCashandChecks - closeCashandChecksFilled, 2) == 0)
                        {
                            shortAndOverText = "Shift Balanced";
                        }
                        else if (actualCloseCashandChecks - closeCashandChecksFilled > 0)
                        {
                            shortAndOverText = "Shift Short for " + Math.Abs((actualCloseCashandChecks - closeCashandChecksFilled)).ToString("N2");
                        }
                        else
                        {
                            shortAndOverText = "Shift Over for " + Math.Abs((actualCloseCashandChecks - closeCashandChecksFilled)).ToString("N2");
                        }

                        UIReportHelper.SendParameterToReport("shortAndOverText", shortAndOverText, reading_rv.LocalReport);
                       
                        // The reason entered for a short or over is passed through unchanged.
                        UIReportHelper.SendParameterToReport("shortShiftReason", shift.shortOverReason, reading_rv.LocalReport);


                        UserProfile user = UserProfiles.LoadRecordByUserId(shift.user_o_id);
                        // A shift with no closing user id uses the type's default value for the
                        // lookup.
                        UserProfile closedByUser = UserProfiles.LoadRecordByUserId(shift.user_c_id.GetValueOrDefault());
                        string shiftUserInfo = "";
                        // When the same user opened and closed the shift, one name line is shown;
                        // otherwise both users appear on separate lines.
                        if (user.user_id == closedByUser.user_id)
                        {
                            shiftUserInfo = "User: " + user.firstName + " " + user.lastName ;
                        }
                        else
                        {
                            shiftUserInfo = "Shift Opened by User: " + user.firstName + " " + user.lastName + Environment.NewLine + "Shift Closed by User: " + closedByUser.firstName + " " + closedByUser.lastName;
                        }
                        UIReportHelper.SendParameterToReport("ShiftUserInfo", shiftUserInfo, reading_rv.LocalReport);

                    })
                );
                // Renders the report now that data sources, definition and parameters are all in
                // place.
                reading_rv.RefreshReport();
                UILoader.CloseLoader(this, loader);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                // The loader from the try block is out of scope here, so the open instance is
                // found by form name; the null-conditional covers the case where it was never
                // opened.
                dynamic loader = UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader");
                loader?.Close();
                Message.Show(
                    this,
                    err.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                    );
            }
            finally
            {
                // Runs after success or failure, so the parameter queries above leave no
                // connection open.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Closes the reading and hands focus back to the window that opened it.
        /// </summary>
        private void Back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
                this.Owner.Focus();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(
                    this,
                    err.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                    );
            }
        }
    }
}
