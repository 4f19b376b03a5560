/*
 * Prints an order on hold from the hold record and its receipt queries: a register slip with the
 * hold's totals and zero payments, and kitchen tickets, each as an RDLC LocalReport sent to a
 * printer through PrintReport. Records, preferences, receipt tables and the changed-lines flags
 * are all read on the calling thread. Only building and printing each report runs inside Task.Run,
 * so the caller returns before paper comes out. Errors inside those tasks are only logged, while
 * errors before them are also shown in a message box. After the kitchen tasks are queued, the hold
 * lines' change marks are reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Reporting.WinForms;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace SolleRia
{
    /// <summary>
    /// Prints a snack order placed on hold (snack_sales_hold), the twin of
    /// PrintSalesFromPaymentScreen for an order not paid yet: the register slip with the order's
    /// totals and nothing paid, and the kitchen tickets of its printers.
    /// </summary>
    public static class PrintSalesFromHold
    {
        /// <summary>
        /// formFields carries the amounts of the payment screen (all zero for a hold) and
        /// "FooterImageLeftPadding(pt)"; stringFields carries "extraHeader" ("ORDER MODIFIED" for
        /// a changed order). printRegisterReceipt prints the slip for the table,
        /// printKitchenReceipts the tickets for the kitchen printers.
        /// </summary>
        public static void PrintSalesReceiptFromHold(long hold_id, Dictionary<string, double> formFields, Dictionary<string, string> stringFields, bool printRegisterReceipt, bool printKitchenReceipts)
        {
            // An exception from loading the hold, running the receipt queries or queuing the tasks
            // lands here and is shown in a message box titled with this method's name.
            try
            {
                SnackSalesHold hold = SnackSalesHolds.LoadRecordById(hold_id);
                // An id of 0 is taken as no hold with hold_id: the user gets an error toast and
                // neither the slip nor the tickets print.
                if (hold.id == 0)
                {
                    Message.Notify("Sales On Hold Not Found", "Error", ToastNotificationType.Error);
                    return;
                }

                if (printRegisterReceipt)
                {
                    // The receipt table is filled here, before the task starts, so the background
                    // task only renders data that has already been read.
                    DataTable DT = DBConnect.GenerateDataTable(SalesPrint.GetSnackSalesReceiptSQL(hold_id, 0, false, true, false, false));
                    PrintRegisterReceipt(hold, formFields, stringFields, DT);
                }

                if (printKitchenReceipts)
                {
                    PrintKitchenReceipts(hold, stringFields);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// hold.time is the sales date and time as shown ("date time"); the date is the part
        /// before the first space.
        /// </summary>
        private static void SplitHoldTime(string time, out string date, out string clock)
        {
            // Null becomes empty. "X Y Z" splits into date "X" and clock "Y Z", while a string
            // with no space is all date with an empty clock.
            time = (time ?? "").Trim();
            int space = time.IndexOf(' ');
            date = space < 0 ? time : time.Substring(0, space);
            clock = space < 0 ? "" : time.Substring(space + 1);
        }

        private static void PrintRegisterReceipt(SnackSalesHold hold, Dictionary<string, double> formFields, Dictionary<string, string> stringFields, DataTable DT)
        {
            // The printer and preferences are read here, on the calling thread.
            POSSPRO_Models.PrinterSetup registerPrinter = POSSPRO_Models.PrinterSetups.LoadAllRecordsToList().FirstOrDefault(x => x.printerType == 1);
            string registerPrinterName = registerPrinter?.printerName ?? "";
            // A missing register printer only raises a toast. Printing still goes ahead with an
            // empty name, and PrintToPrinter then uses the default printer.
            if (registerPrinterName == "")
            {
                Message.Notify("Register Printer Not Defined/Enabled", "Error", ToastNotificationType.Error);
            }
            // The footer is shown only when the preference value is exactly "yes".
            bool showInvoiceFooter = SystemPreferences.LoadRecordByDescription("ShowInvoiceFooter").preferenceValue == "yes";
            string invoiceFooterText = SystemPreferences.LoadRecordByDescription("InvoiceFooterText").preferenceValue;
            string clientName = POSSPRO_Models.Clients.LoadRecordByID(Session.settings.default_cash_client_id).name ?? "";
            // Without the key the padding is 0, which the report later receives as "0pt".
            double footerPadding = formFields.ContainsKey("FooterImageLeftPadding(pt)") ? formFields["FooterImageLeftPadding(pt)"] : 0;
            string extraHeader = stringFields.ContainsKey("extraHeader") ? stringFields["extraHeader"] : "";

            // Fire and forget: nothing waits for this task, and a failure in it reaches only the
            // log.
            Task.Run(() =>
            {
                try
                {
                    LocalReport report = new LocalReport();
                    report.ReportPath = @"Reports\Transactions\Sales\SnackSalesReceipt.rdlc";
                    report.DataSources.Add(new ReportDataSource("DS", DT));
                    report.EnableExternalImages = true;

                    // Nothing is paid on an order on hold.
                    foreach (string payment in new[] { "Cash", "Check", "Credit_Card", "Credit_Card_Fees", "Others", "GiftCards", "Returned", "Tips1", "Tips2" })
                    {
                        // Every payment parameter gets "0.00".
                        PrintParameters.SendParameterToReport(payment, "0.00", report);
                    }
                    // The reward-point parameters are set only when the report defines them.
                    if (report.GetParameters().Any(p => p.Name == "RewardPointsPayment"))
                    {
                        PrintParameters.SendParameterToReport("RewardPointsPayment", "0.00", report);
                    }
                    if (report.GetParameters().Any(p => p.Name == "RewardPointsUsed"))
                    {
                        PrintParameters.SendParameterToReport("RewardPointsUsed", "0", report);
                    }

                    string salesDate;
                    string salesTime;
                    SplitHoldTime(hold.time, out salesDate, out salesTime);
                    // Total 10.00 with taxTotal 0.80 gives a general total of 10.80.
                    double generalTotal = hold.total + hold.taxTotal;

                    // The logo is passed as a file URI, which the report can load because
                    // EnableExternalImages is on.
                    PrintParameters.SendParameterToReport("image_path", new Uri(FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri, report);
                    PrintParameters.SendParameterToReport("image_left_padding", Session.settings.receipt_logo_left_padding.ToString() + "pt", report);
                    PrintParameters.SendParameterToReport("footer_image_left_padding", footerPadding.ToString() + "pt", report);
                    PrintParameters.SendParameterToReport("company_name", Session.company.name, report);
                    PrintParameters.SendParameterToReport("company_tax_id", Session.company.vatRegistrationNum, report);
                    PrintParameters.SendParameterToReport("pos_name", Session.GetSessionVariable("posName"), report);
                    // The invoice number is left empty.
                    PrintParameters.SendParameterToReport("invoice_number", "", report);
                    PrintParameters.SendParameterToReport("order_number", hold.orderNumber.ToString(), report);
                    PrintParameters.SendParameterToReport("notes", hold.notes, report);
                    PrintParameters.SendParameterToReport("invoice_date", salesDate, report);
                    PrintParameters.SendParameterToReport("invoice_time", salesTime, report);
                    PrintParameters.SendParameterToReport("client_name", clientName, report);
                    PrintParameters.SendParameterToReport("sales_salesman_name", Session.user_salesman.name, report);
                    PrintParameters.SendParameterToReport("sales_payment_total", hold.total.ToString("N2"), report);
                    PrintParameters.SendParameterToReport("sales_payment_discount", "0.00", report);
                    PrintParameters.SendParameterToReport("sales_payment_tips1", "0.00", report);
                    PrintParameters.SendParameterToReport("sales_payment_total_after_discount", "0.00", report);
                    PrintParameters.SendParameterToReport("sales_payment_tax", hold.taxTotal.ToString("N2"), report);
                    PrintParameters.SendParameterToReport("sales_payment_general_total", generalTotal.ToString("N2"), report);
                    PrintParameters.SendParameterToReport("sales_footer_message", Session.settings.footer_message, report);
                    PrintParameters.SendParameterToReport("sales_currency_code", Session.primary_currency.nativeDescription, report);
                    PrintParameters.SendParameterToReport("company_address", Session.settings.address_on_receipt, report);
                    PrintParameters.SendParameterToReport("company_phone", Session.settings.phone_number_on_receipt, report);
                    // Register 7 is printed as "007".
                    PrintParameters.SendParameterToReport("register", Session.settings.register_number.ToString().PadLeft(3, '0'), report);
                    PrintParameters.SendParameterToReport("currency", Session.primary_currency.nativeDescription, report);
                    // net is the general total plus "tips2_txt" from formFields when that key is
                    // present. It uses plain ToString, not N2, so 10.8 prints as "10.8".
                    PrintParameters.SendParameterToReport("net", (generalTotal + (formFields.ContainsKey("tips2_txt") ? formFields["tips2_txt"] : 0)).ToString(), report);
                    PrintParameters.SendParameterToReport("net_cash", "0.00", report);
                    PrintParameters.SendParameterToReport("show_pay_with_cash", "no", report);
                    PrintParameters.SendParameterToReport("cashDisplayed", "0.00", report);
                    PrintParameters.SendParameterToReport("totalPaid", "0.00", report);
                    PrintParameters.SendParameterToReport("show_barcode", Session.settings.show_barcode_on_receipt == true ? "yes" : "no", report);
                    PrintParameters.SendParameterToReport("showWatermark", "no", report);
                    PrintParameters.SendParameterToReport("extraHeader", extraHeader, report);
                    PrintParameters.SendParameterToReport("giftCardInfo", "", report);
                    // With the footer off, both footer parameters are "n/a".
                    PrintParameters.SendParameterToReport("footerImage", showInvoiceFooter ? new Uri(FilesAndFolders.GetReceiptFooterImageFilePath()).AbsoluteUri : "n/a", report);
                    PrintParameters.SendParameterToReport("footerText", showInvoiceFooter ? invoiceFooterText : "n/a", report);
                    PrintParameters.SendParameterToReport("salesType", hold.salesType, report);

                    new PrintReport().PrintToPrinter(report, registerPrinterName);
                }
                catch (Exception ex)
                {
                    Log.LogError(ex);
                }
            });
        }

        /// <summary>
        /// As from the payment screen, with the held order's tables: every printer gets the whole
        /// order when SnackRestaurantPrintAllItemsToAllPrinters is on, otherwise each enabled
        /// printer gets its own items; a ticket prints only when the order has changed lines. The
        /// lines are then marked as sent.
        /// </summary>
        private static void PrintKitchenReceipts(SnackSalesHold hold, Dictionary<string, string> stringFields)
        {
            // A missing "extraHeader" key gives an empty header.
            string extraHeader = stringFields.ContainsKey("extraHeader") ? stringFields["extraHeader"] : "";

            // Only the exact value "yes" turns on printing every item to every printer.
            if (Session.GetSessionVariable("snackRestaurantPrintAllItemsToAllPrinters") == "yes")
            {
                // The query passes printer id 0 for every printer, so each one gets the same
                // whole-order table. Each iteration has its own kitchenPrinter, so every task
                // captures its own printer.
                foreach (POSSPRO_Models.PrinterSetup kitchenPrinter in POSSPRO_Models.PrinterSetups.LoadAllRecordsToList(true))
                {
                    DataTable DT = DBConnect.GenerateDataTable(SalesPrint.GetSnackSalesReceiptSQL(hold.id, 0, true, true, false, true));
                    // The changed-lines check is made now, before the reset at the end of this
                    // method clears the marks.
                    bool modifiedItemsExist = SalesPrint.SnackSalesReceiptHasModifiedItems(hold.id, 0, true, true);
                    Task.Run(() => PrintKitchenReceipt(kitchenPrinter, hold, extraHeader, DT, modifiedItemsExist));
                }
            }
            else
            {
                // Otherwise only the printers that the hold's lines point to are visited, each one
                // once.
                foreach (POSSPRO_Models.PrinterSetup kitchenPrinter in SnackSalesHoldDetails.GetSnackSalesDistinctPrinters(hold.id))
                {
                    if (kitchenPrinter.enabled == "1")
                    {
                        // A printer with id 0 passes true in the third argument, as the
                        // all-printers branch does.
                        DataTable DT = DBConnect.GenerateDataTable(SalesPrint.GetSnackSalesReceiptSQL(hold.id, kitchenPrinter.id, kitchenPrinter.id == 0, true, false, true));
                        bool modifiedItemsExist = SalesPrint.SnackSalesReceiptHasModifiedItems(hold.id, kitchenPrinter.id, kitchenPrinter.id == 0, true);
                        Task.Run(() => PrintKitchenReceipt(kitchenPrinter, hold, extraHeader, DT, modifiedItemsExist));
                    }
                    else
                    {
                        // A disabled printer gets a warning toast and no ticket.
                        Message.Notify($"{kitchenPrinter.description} Disabled", "Print Disabled", ToastNotificationType.Warning);
                    }
                }
            }

            // This runs as soon as the tasks are queued, not after they print. The tables and
            // flags have already been captured, so the tickets are unaffected, and the next print
            // of this hold tickets only lines changed after this point.
            SnackSalesHoldDetails.ResetSnackSalesHoldDetailsHasChanges(hold.id);
        }

        private static void PrintKitchenReceipt(POSSPRO_Models.PrinterSetup printer, SnackSalesHold hold, string extraHeader, DataTable DT, bool modifiedItemsExist)
        {
            try
            {
                // With no changed lines the ticket is skipped entirely.
                if (!modifiedItemsExist)
                {
                    return;
                }

                LocalReport report = new LocalReport();
                report.ReportPath = @"Reports\Transactions\Sales\SnackSalesKitchenReceipt.rdlc";
                report.DataSources.Add(new ReportDataSource("DS", DT));

                PrintParameters.SendParameterToReport("company_name", Session.company.name, report);
                PrintParameters.SendParameterToReport("order_number", hold.orderNumber.ToString(), report);
                PrintParameters.SendParameterToReport("notes", hold.notes, report);
                // The ticket shows when it was printed.
                PrintParameters.SendParameterToReport("invoice_date", UIDateTime.FormatDateAsString(DateTime.Now), report);
                PrintParameters.SendParameterToReport("invoice_time", UIDateTime.FormatTimeAsString(DateTime.Now), report);
                PrintParameters.SendParameterToReport("sales_salesman_name", Session.user_salesman.name, report);
                PrintParameters.SendParameterToReport("register", Session.settings.register_number.ToString().PadLeft(3, '0'), report);
                PrintParameters.SendParameterToReport("printer_description", printer.description, report);
                PrintParameters.SendParameterToReport("salesType", hold.salesType, report);
                PrintParameters.SendParameterToReport("extraHeader", extraHeader, report);

                // An empty printer name falls back to the default printer inside PrintToPrinter.
                new PrintReport().PrintToPrinter(report, printer.printerName);
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so a missing kitchen ticket shows no message to
                // the user.
                Log.LogError(ex);
            }
        }
    }
}
