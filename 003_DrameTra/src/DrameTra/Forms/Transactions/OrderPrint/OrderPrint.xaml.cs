/*
 * A WPF window that previews a stored order as a printable receipt report. The constructor builds
 * the window and calls BindReportViewer, which opens a loader window and resets the report viewer.
 * It then hands the viewer's LocalReport to the static FillOrderReport, which finds the order from
 * session settings and a flash variable, attaches its receipt rows and sets the report parameters.
 * The viewer is then switched to a full-page print layout and refreshed. Failures are logged and
 * shown in an error message box, and any open loader is closed. The back button closes the window.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using LorroNia;
using POSSPRO_Notifications;
using POSSPRO_Models;
using Microsoft.Reporting.WinForms;
using EVBEVEL;

namespace DrameTra.Forms.Transactions.OrderPrint
{
    public partial class OrderPrint : Window
    {
        public OrderPrint()
        {
            try
            {
                // InitializeComponent creates sales_rv, so it has to run before BindReportViewer
                // touches the viewer.
                InitializeComponent();

                BindReportViewer();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Loads the order chosen for reprint into the viewer through FillOrderReport, and shows
        /// progress in a loader window. Errors raised in its try block are logged and shown here
        /// rather than reaching the constructor.
        /// </summary>
        private void BindReportViewer()
        {
            try
            {
                UILoader.loader_description = "Generating Report...";
                // The loader is opened first so that the progress text that FillOrderReport sets
                // through SetDescription has a window to appear in. Because loaderWindow is
                // dynamic, SetDescription and Close are resolved only at run time.
                dynamic loaderWindow = UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", null, false, false);
                UILoader.DoEvents();

                // Reset runs before the data source is added, so the viewer holds only the "DS"
                // set FillOrderReport adds.
                sales_rv.Reset();

                FillOrderReport(sales_rv.LocalReport, loaderWindow);

                // These view settings come after FillOrderReport, so they apply to a report that
                // already has its data and resource.
                sales_rv.SetDisplayMode(DisplayMode.PrintLayout);

                sales_rv.ZoomMode = ZoomMode.FullPage;
                sales_rv.ZoomPercent = 100;

                loaderWindow.SetDescription("Generating View ...");

                // Rendering happens here, so the data source, the embedded resource and every
                // parameter must already be set.
                sales_rv.RefreshReport();

                // This line runs only on success. On failure, loaderWindow is out of scope, so the
                // catch finds the loader again by its type name.
                loaderWindow.Close();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                // The null check covers failures that happen before the loader opened, such as
                // OpenForm itself throwing.
                if (UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader") != null)
                {
                    UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader").Close();
                }
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Fills an Order.rdlc report with the data and parameters of the order chosen for reprint
        /// (the flash value ReprintViewSalesNumber). The preview above and Orders.PrintOrder use it.
        /// </summary>
        public static void FillOrderReport(LocalReport report, dynamic loaderWindow)
        {
            loaderWindow.SetDescription("Generating Data ...");

            // A flash value that is not a number makes Convert.ToInt64 throw, and the caller's
            // catch reports it.
            OrderHeader oHeader = OrderHeaders.LoadRecordByOrderNumber(Session.company.id, Session.settings.pos_id, Session.settings.register_number, Convert.ToInt64(Session.GetFlashVariable("ReprintViewSalesNumber")));

            // The order's EOI discount is passed into the SQL builder that produces the receipt
            // rows.
            double totalOfferedDiscount = OrderHeaders.GetOrderEOIDiscount(oHeader.id);

            DataTable salesDT = DBConnect.GenerateDataTable(POSSPRO_Models.OrderPrint.GetOrderReceiptSQL(oHeader.id, totalOfferedDiscount));
            // The name "DS" must match the dataset name declared inside Order.rdlc, or the report
            // finds no rows.
            ReportDataSource sales_dataSource = new ReportDataSource("DS", salesDT);
            report.DataSources.Add(sales_dataSource);

            report.ReportEmbeddedResource = "DrameTra.Reports.Transactions.Orders.Order.rdlc";

            loaderWindow.SetDescription("Generating Image Parameters ...");

            ReportParameter param_image = new ReportParameter();
            param_image.Name = "image_path";
            param_image.Values.Add(new Uri(FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri);

            // External images must be enabled, or the report cannot load the logo from a file URI.
            report.EnableExternalImages = true;

            report.SetParameters(param_image);

            loaderWindow.SetDescription("Preparing Parameters ...");

            loaderWindow.SetDescription("Generating Parameters ...");
            UIReportHelper.SendParameterToReport("image_path", new Uri(FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri, report);
            // Padding values get a "pt" suffix, so a setting of 12 is sent as "12pt".
            UIReportHelper.SendParameterToReport("image_left_padding", Session.settings.receipt_logo_left_padding.ToString() + "pt", report);
            UIReportHelper.SendParameterToReport("footer_image_left_padding", SystemPreferences.LoadRecordByDescription("FooterImageLeftPadding(pt)").preferenceValue + "pt", report);
            UIReportHelper.SendParameterToReport("company_name", Session.company.name, report);
            UIReportHelper.SendParameterToReport("company_tax_id", Session.company.vatRegistrationNum, report);
            UIReportHelper.SendParameterToReport("pos_name", Warehouses.GetFieldbyID("name", Session.settings.pos_id), report);
            UIReportHelper.SendParameterToReport("invoice_number", oHeader.mvtNumber.ToString(), report);

            UIReportHelper.SendParameterToReport("invoice_date", UIDateTime.FormatStringDashSeperatedAsDateString(oHeader.movementDate, "yyyy-MM-dd"), report);

            // Convert.ToDateTime throws if the stored creation value cannot be parsed, and
            // BindReportViewer's catch then reports it.
            DateTime dateTime = Convert.ToDateTime(oHeader.created);
            UIReportHelper.SendParameterToReport("invoice_time", UIDateTime.FormatTimeAsString(dateTime), report);
            Client customer = Clients.LoadRecordByID(oHeader.cashClient_id);
            UIReportHelper.SendParameterToReport("client_name", customer.name, report);

            Salesman cashier = Salesmen.LoadRecordByID(Convert.ToInt64(oHeader.salesman_id));
            UIReportHelper.SendParameterToReport("sales_salesman_name", cashier.name, report);

            double total = OrderHeaders.GetOrderTotal(oHeader.id);

            // The "N2" format gives two decimals with group separators, so 1234.5 is shown as
            // "1,234.50" under an invariant or English culture.
            UIReportHelper.SendParameterToReport("sales_payment_total", total.ToString("N2"), report);
            UIReportHelper.SendParameterToReport("sales_payment_discount", oHeader.eoiDiscount.ToString("N2"), report);
            UIReportHelper.SendParameterToReport("sales_payment_tax", oHeader.vat.ToString("N2"), report);

            UIReportHelper.SendParameterToReport("sales_footer_message", Session.settings.footer_message, report);
            UIReportHelper.SendParameterToReport("sales_currency_code", Session.primary_currency.nativeDescription, report);

            UIReportHelper.SendParameterToReport("company_address", Session.settings.address_on_receipt, report);
            UIReportHelper.SendParameterToReport("company_phone", Session.settings.phone_number_on_receipt, report);
            // Register numbers are padded to three digits: 7 becomes "007", while 1234 is left as
            // "1234".
            UIReportHelper.SendParameterToReport("register", Session.settings.register_number.ToString().PadLeft(3, '0'), report);
            UIReportHelper.SendParameterToReport("currency", Session.primary_currency.nativeDescription, report);
            // The net figure is the total less the discount plus VAT. For example, 100 − 5 + 16 =
            // 111. Unlike the other amounts it uses the default ToString, so 111.5 prints as
            // "111.5".
            double netPrice = total - oHeader.eoiDiscount + oHeader.vat;
            UIReportHelper.SendParameterToReport("net", netPrice.ToString(), report);
            UIReportHelper.SendParameterToReport("show_barcode", "no", report);
            UIReportHelper.SendParameterToReport("giftCardInfo", oHeader.giftCardInfo.Trim(), report);

            // Only the exact string "yes" enables the footer. Any other value, including "Yes",
            // sends the "n/a" placeholders instead.
            if (SystemPreferences.LoadRecordByDescription("ShowInvoiceFooter").preferenceValue == "yes")
            {
                UIReportHelper.SendParameterToReport("footerImage", new Uri(FilesAndFolders.GetReceiptFooterImageFilePath()).AbsoluteUri, report);
                UIReportHelper.SendParameterToReport("footerText", SystemPreferences.LoadRecordByDescription("InvoiceFooterText").preferenceValue, report);
            }
            else
            {
                UIReportHelper.SendParameterToReport("footerImage", "n/a", report);
                UIReportHelper.SendParameterToReport("footerText", "n/a", report);
            }
        }

        /// <summary>
        /// Closes the preview window without printing.
        /// </summary>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(this, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
