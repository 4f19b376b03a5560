/*
 * Reprints a stored sales receipt, and turns a stored sale into a void/return by loading it into a
 * sales window in return mode. PrintSalesReceipt reads the header's payments and totals and fills
 * an RDLC LocalReport with data rows and named parameters through UIReportHelper. It then hands
 * the report to a background print task, with GetRewardPointsInfoForReprint supplying the reward
 * points text. VoidSalesReceipt runs a chain of checks, then either reuses an already open sales
 * window or opens a new one, and fills it with the sale's lines; for snack restaurant
 * installations ReconstructSalesLines rebuilds those lines with their extras. Session flags and
 * the tree of open windows decide which branch runs.
 */
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using SolleRia;
using DrameTra.Forms.Loaders;
using DrameTra.Forms.Transactions.Sales;
using DrameTra.Forms.Transactions.SalesSnackRestaurant;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Validation = LorroNia.Validation;

namespace EVBEVEL
{
    /// <summary>
    /// Static helpers only; the class holds no state and reads its context from Session, the
    /// database loaders and the windows passed in.
    /// </summary>
    public class UIPrintVoidSales
    {
        /// <summary>
        /// Fills every parameter the chosen receipt layout can use, then prints without showing the
        /// report. The preferences dictionary is read by key, so it must contain
        /// VerifonePaymentSolutionActive, FooterImageLeftPadding(pt) and ShowInvoiceFooter, and
        /// also InvoiceFooterText when footers are shown; a missing key throws, and the catch below
        /// then closes the loader and shows the error.
        /// </summary>
        public static void PrintSalesReceipt(SalesHeader header, Window currentWindow, Dictionary<string, SystemPreference> preferences)
        {
            try
            {
                //open loader
                Loader loader = UILoader.OpenLoader(currentWindow, "Reprinting Sales Receipt ...");

                loader.SetDescription("Generating Data ...");
                //get sales footer
                double discount = SalesHeaders.GetSalesEOIDiscount(header.id);

                //generate report data source
                System.Data.DataTable dataTable = DBConnect.GenerateDataTable(!Session.isSnackRestaurantInstallation ? SalesPrint.GetSalesReceiptSQL(header.id, discount) : SalesPrint.GetSnackSalesReceiptSQL(header.id, 0L, false, false, false, false));
                // The rows come from the standard receipt query with the footer discount, or from
                // the snack query with fixed arguments. The dataset name "DS" must match the
                // dataset name declared in the .rdlc file, because the report binds its rows by
                // that name.
                ReportDataSource reportDataSource = new ReportDataSource("DS", dataTable);

                //generate payments report data source
                bool isReceiptPageHeightDefinedAs100Inches = false;
                // Only an existing record (id not 0) whose value is exactly the text "100.00"
                // picks the 100-inch layout; a value such as "100" or "100.0" keeps the standard
                // layout. Snack restaurant installations ignore this flag and always use
                // SnackSalesReceipt.rdlc.
                SystemPreference receiptHeightPref = SystemPreferences.LoadRecordByDescription("ReceiptPageHeightInInches");
                if (receiptHeightPref.id != 0 && receiptHeightPref.preferenceValue == "100.00")
                {
                    //a different size will trigger a different sales receipt layout
                    isReceiptPageHeightDefinedAs100Inches = true;
                }

                //load the SalesPayments report
                var reportToLoad = Session.isSnackRestaurantInstallation ?
                    "Reports\\Transactions\\Sales\\SnackSalesReceipt.rdlc" : isReceiptPageHeightDefinedAs100Inches ?
                    "Reports\\Transactions\\Sales\\SalesReceipt100In.rdlc" :
                    "Reports\\Transactions\\Sales\\SalesReceipt.rdlc";

                // The report is only assembled here; rendering happens later inside PrintReport on
                // a background task.
                LocalReport report = new LocalReport()
                {
                    ReportPath = reportToLoad,
                };
                report.DataSources.Add(reportDataSource);

                // External images must be enabled because image_path and footerImage are passed as
                // file URIs rather than embedded images; without this setting, LocalReport does
                // not load them.
                loader.SetDescription("Generating Image Parameters ...");
                //allow reusing local images
                report.EnableExternalImages = true;

                //initiate payments labels and value params
                double paymentsTips1 = 0;
                // These hold the amount of each payment type, used later for the totals and the
                // paid amounts. Each stays 0 when the sale has no payment of that type.
                double paymentsTips2 = 0;
                /////////////////////////////////////////////
                //SECTION - BUILD PAYMENTS PARAMETERS
                double paymentsCash = 0;
                double paymentsCheck = 0;
                double paymentsCCard = 0;
                double paymentsCCardFees = 0;
                double paymentsOthers = 0;
                double paymentsGiftCards = 0;
                double paymentsReturned = 0;
                double paymentsRewardPointsPayment = 0;
                /////////////////////////////////////////////

                loader.SetDescription("Preparing Parameters ...");
                //detect what parameters to pass and pass them
                bool cashAdded = false;
                // There is one flag for each parameter sent inside the loop. After the loop, every
                // parameter whose flag is still false gets "0.00", so the layout always receives a
                // value for these names.
                bool checkAdded = false;
                bool cCardAdded = false;
                bool cCardFeesAdded = false;
                bool othersAdded = false;
                bool rewardPointsPaymentAdded = false;
                bool giftCardAdded = false;
                bool returnedAdded = false;
                bool tip1Added = false;
                bool tip2Added = false;

                //get sales payments
                List<SalesPayment> payments = SalesPayments.LoadPaymentsByHeaderID(header.id);

                // Decides whether the card authorization text carries the stored payment number or
                // stays empty.
                bool isVerifoneActive = preferences["VerifonePaymentSolutionActive"].preferenceValue == "yes";

                // Payment types are matched by exact string, so any other type name is skipped. If
                // two payments share a type, the parameter is sent again and the running amount
                // keeps only the last payment, not the sum.
                foreach (SalesPayment payment in payments)
                {
                    //allow for these 3 types, since they must be printed in receipt
                    //names come from mclt-payment-type
                    if (payment.cltPaymentType == "Cash")
                    {
                        // N2 gives two decimals with the current culture's group separator; for
                        // example, 1234.5 becomes "1,234.50" under an en-US culture.
                        string paymentValue = payment.amountFC.ToString("N2");
                        UIReportHelper.SendParameterToReport("Cash", paymentValue, report);
                        cashAdded = true;
                        paymentsCash = payment.amountFC;
                    }
                    if (payment.cltPaymentType == "Check")
                    {
                        string paymentValue = payment.amountFC.ToString("N2");
                        UIReportHelper.SendParameterToReport("Check", paymentValue, report);
                        checkAdded = true;
                        paymentsCheck = payment.amountFC;
                    }
                    if (payment.cltPaymentType == "Credit Card")
                    {
                        string paymentValue = payment.amountFC.ToString("N2");
                        UIReportHelper.SendParameterToReport("Credit_Card", paymentValue, report);
                        //SEND AUTH CODE TO SALES REPORT
                        if(isVerifoneActive)
                            UIReportHelper.SendParameterToReport("Credit_Card_AUTH", payment.cltPaymentNumber, report);
                        else
                            UIReportHelper.SendParameterToReport("Credit_Card_AUTH", string.Empty, report);
                        cCardAdded = true;
                        paymentsCCard = payment.amountFC;
                    }
                    // This edit overwrites whatever the Credit Card branch put in
                    // Credit_Card_AUTH, so the final text depends on the order of the payment rows
                    // returned by LoadPaymentsByHeaderID.
                    if (payment.cltPaymentType == "Processing Fees")
                    {
                        string paymentValue = payment.amountFC.ToString("N2");
                        UIReportHelper.SendParameterToReport("Credit_Card_Fees", paymentValue, report);
                        //SEND AUTH CODE TO SALES REPORT - because we are editing after it is been added, so we must add it first before editing
                        if (isVerifoneActive)
                            UIReportHelper.EditParameterInReport("Credit_Card_AUTH", "Including Processing Fees" + Environment.NewLine + Environment.NewLine + payment.cltPaymentNumber, report);
                        else
                            UIReportHelper.EditParameterInReport("Credit_Card_AUTH", string.Empty, report);
                        cCardFeesAdded = true;
                        paymentsCCardFees = payment.amountFC;
                    }
                    if (payment.cltPaymentType == "Returned")
                    {
                        string paymentValue = payment.amountFC.ToString("N2");
                        UIReportHelper.SendParameterToReport("Returned", paymentValue, report);
                        returnedAdded = true;
                        paymentsReturned = payment.amountFC;
                    }

                    //SEND HANDLING FOR TIP 1 AND TIP 2
                    if (payment.cltPaymentType == "Tips 1")
                    {
                        // Tips are sent and totalled as absolute values, so a tip stored as -3.00
                        // appears as 3.00.
                        string paymentValue = Math.Abs(payment.amountFC).ToString("N2");
                        UIReportHelper.SendParameterToReport("Tips1", paymentValue, report);
                        tip1Added = true;
                        paymentsTips1 = Math.Abs(payment.amountFC);
                    }
                    if (payment.cltPaymentType == "Tips 2")
                    {
                        string paymentValue = Math.Abs(payment.amountFC).ToString("N2");
                        UIReportHelper.SendParameterToReport("Tips2", paymentValue, report);
                        tip2Added = true;
                        paymentsTips2 = Math.Abs(payment.amountFC);
                    }

                    //always allow this one since its bank names will define the report parameters
                    if (payment.cltPaymentType == "Other Payment Type")
                    {
                        // For this type, the bank name field carries the description printed next
                        // to the amount.
                        string paymentValue = payment.amountFC.ToString("N2");
                        string paymentBankName = payment.cltBankName;
                        UIReportHelper.SendParameterToReport("Others", paymentValue, report);
                        UIReportHelper.SendParameterToReport("OthersDescription", paymentBankName, report);
                        othersAdded = true;
                        paymentsOthers = payment.amountFC;
                    }
                    if (payment.cltPaymentType == "Reward Points")
                    {
                        string paymentValue = payment.amountFC.ToString("N2");
                        UIReportHelper.SendParameterToReport("RewardPointsPayment", paymentValue, report);
                        //the payment number here is the number of points if defined, if not, it will not be an integer
                        string paymentBankName = payment.cltPaymentNumber;

                        // RewardPointsUsed is sent only when the loaded layout declares it, so
                        // layouts without that parameter are left untouched.
                        if(report.GetParameters().Any(p => p.Name == "RewardPointsUsed"))
                            UIReportHelper.SendParameterToReport("RewardPointsUsed", paymentBankName, report);

                        rewardPointsPaymentAdded = true;
                        paymentsRewardPointsPayment = payment.amountFC;
                    }
                    if (payment.cltPaymentType == "Gift Card")
                    {
                        string paymentValue = payment.amountFC.ToString("N2");
                        string paymentBankName = payment.cltBankName;
                        UIReportHelper.SendParameterToReport("GiftCards", paymentValue, report);
                        UIReportHelper.SendParameterToReport("GiftCardsDescription", paymentBankName, report);
                        giftCardAdded = true;
                        paymentsGiftCards = payment.amountFC;
                    }
                }

                // Defaults are set for every payment type the loop did not see. OthersDescription,
                // GiftCardsDescription and Credit_Card_AUTH get no default here.
                if (!cashAdded)
                {
                    UIReportHelper.SendParameterToReport("Cash", "0.00", report);
                }
                if (!checkAdded)
                {
                    UIReportHelper.SendParameterToReport("Check", "0.00", report);
                }
                if (!cCardAdded)
                {
                    UIReportHelper.SendParameterToReport("Credit_Card", "0.00", report);
                }
                if (!cCardFeesAdded)
                {
                    UIReportHelper.SendParameterToReport("Credit_Card_Fees", "0.00", report);
                }
                if (!othersAdded)
                {
                    UIReportHelper.SendParameterToReport("Others", "0.00", report);
                }
                if (!rewardPointsPaymentAdded)
                {
                    UIReportHelper.SendParameterToReport("RewardPointsPayment", "0.00", report);
                    // This uses the same guard as in the loop: only a layout that declares
                    // RewardPointsUsed receives the "0" default.
                    if (report.GetParameters().Any(p => p.Name == "RewardPointsUsed"))
                        UIReportHelper.SendParameterToReport("RewardPointsUsed", "0", report);
                }
                if (!giftCardAdded)
                {
                    UIReportHelper.SendParameterToReport("GiftCards", "0.00", report);
                }
                if (!returnedAdded)
                {
                    UIReportHelper.SendParameterToReport("Returned", "0.00", report);
                }
                if (!tip1Added)
                {
                    UIReportHelper.SendParameterToReport("Tips1", "0.00", report);
                }
                if (!tip2Added)
                {
                    UIReportHelper.SendParameterToReport("Tips2", "0.00", report);
                }

                loader.SetDescription("Generating Report Parameters ...");
                //generate report parameters

                //send image
                UIReportHelper.SendParameterToReport("image_path", new Uri(FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri, report);
                //send image left padding
                UIReportHelper.SendParameterToReport("image_left_padding", Session.settings.receipt_logo_left_padding.ToString() + "pt", report);
                //send footer image left padding
                UIReportHelper.SendParameterToReport("footer_image_left_padding", preferences["FooterImageLeftPadding(pt)"].preferenceValue + "pt", report);
                //send company name
                UIReportHelper.SendParameterToReport("company_name", Session.company.name, report);
                //send company tax id number
                UIReportHelper.SendParameterToReport("company_tax_id", Session.company.vatRegistrationNum, report);
                //send pos name
                UIReportHelper.SendParameterToReport("pos_name", (Session.GetSessionVariable("posName")), report);
                //send invoice details
                UIReportHelper.SendParameterToReport("invoice_number", header.mvtNumber.ToString(), report);
                // Order number and notes are sent only for snack restaurant installations.
                // ToString is called on notes, so it must be non-null there.
                if (Session.isSnackRestaurantInstallation) UIReportHelper.SendParameterToReport("order_number", header.orderNumber.ToString(), report);
                if (Session.isSnackRestaurantInstallation) UIReportHelper.SendParameterToReport("notes", header.notes.ToString(), report);
                // movementDate is held as a dash-separated string and reformatted as yyyy-MM-dd,
                // while the time is taken separately from the created value.
                UIReportHelper.SendParameterToReport("invoice_date", UIDateTime.FormatStringDashSeperatedAsDateString(header.movementDate, "yyyy-MM-dd"), report);
                // Convert.ToDateTime parses with the current culture, so created must be text that
                // culture can read.
                DateTime invoiceTime = Convert.ToDateTime(header.created);
                UIReportHelper.SendParameterToReport("invoice_time", UIDateTime.FormatTimeAsString(invoiceTime), report);

                // The client and the salesman are loaded by id only for their names.
                Client invoiceClient = POSSPRO_Models.Clients.LoadRecordByID(header.cashClient_id);
                UIReportHelper.SendParameterToReport("client_name", invoiceClient.name, report);

                Salesman salesman = Salesmen.LoadRecordByID(Convert.ToInt64(header.salesman_id));
                UIReportHelper.SendParameterToReport("sales_salesman_name", salesman.name, report);

                //get extended sales total
                double salesTotal = SalesHeaders.GetSalesTotal(header.id);
                // The sales total is fetched from the database by header id, while discount and
                // VAT come from the header itself.
                UIReportHelper.SendParameterToReport("sales_payment_total", salesTotal.ToString("N2"), report);
                UIReportHelper.SendParameterToReport("sales_payment_discount", header.eoiDiscount.ToString("N2"), report);
                UIReportHelper.SendParameterToReport("sales_payment_tips1", paymentsTips1.ToString("N2"), report);
                UIReportHelper.SendParameterToReport("sales_payment_total_after_discount", (salesTotal - header.eoiDiscount).ToString("N2"), report);
                UIReportHelper.SendParameterToReport("sales_payment_tax", header.vat.ToString("N2"), report);
                // Worked example: salesTotal 100, eoiDiscount 10, vat 5 and tips 1 of 2 give 90
                // after discount and a general total of 97. Tips 2 is not part of this figure.
                UIReportHelper.SendParameterToReport("sales_payment_general_total", (salesTotal - header.eoiDiscount + header.vat + paymentsTips1).ToString("N2"), report);

                UIReportHelper.SendParameterToReport("sales_footer_message", Session.settings.footer_message, report);
                UIReportHelper.SendParameterToReport("sales_currency_code", Session.primary_currency.nativeDescription, report);
                //send other info to populate report
                UIReportHelper.SendParameterToReport("company_address", Session.settings.address_on_receipt, report);
                UIReportHelper.SendParameterToReport("company_phone", Session.settings.phone_number_on_receipt, report);
                // The register number is padded to three digits, so 7 becomes "007"; longer
                // numbers are left as they are.
                UIReportHelper.SendParameterToReport("register", Session.settings.register_number.ToString().PadLeft(3, '0'), report);
                UIReportHelper.SendParameterToReport("currency", Session.primary_currency.nativeDescription, report);
                var total = salesTotal - header.eoiDiscount + header.vat + paymentsTips1;
                // net adds tips 2 to the general total; with the numbers above and tips 2 of 3, it
                // is 100. It uses the default ToString, so unlike the N2 values it has no group
                // separators and no fixed decimals.
                var net = total + Convert.ToDouble(paymentsTips2);
                UIReportHelper.SendParameterToReport("net", net.ToString(), report);
                // The cash shown is the Cash payment plus the Returned payment; for example, cash
                // 50 and a Returned amount of -5 give 45.
                double cashDisplayed = Convert.ToDouble(paymentsCash) + Convert.ToDouble(paymentsReturned);
                UIReportHelper.SendParameterToReport("cashDisplayed", cashDisplayed.ToString("N2"), report);
                // Total paid adds cashDisplayed to every other payment type except the two tips.
                double totalPaid = cashDisplayed + Convert.ToDouble(paymentsCheck) + Convert.ToDouble(paymentsCCard) + Convert.ToDouble(paymentsCCardFees) + Convert.ToDouble(paymentsOthers) + Convert.ToDouble(paymentsGiftCards) + Convert.ToDouble(paymentsRewardPointsPayment);
                UIReportHelper.SendParameterToReport("totalPaid", totalPaid.ToString("N2"), report);
                // These fixed values mark the printout as a reprint: the barcode is off, the
                // watermark is on with the reprint image name, and a header banner is added.
                UIReportHelper.SendParameterToReport("show_barcode", "no", report);
                //show reprint watermark
                UIReportHelper.SendParameterToReport("showWatermark", "yes", report);
                UIReportHelper.SendParameterToReport("watermarkUsed", "ReprintWatermark", report);
                UIReportHelper.SendParameterToReport("extraHeader", " -- REPRINT -- ", report);
                // giftCardInfo is trimmed before sending, so it must not be null.
                UIReportHelper.SendParameterToReport("giftCardInfo", header.giftCardInfo.Trim(), report);
                // With footers off, both parameters still get "n/a", so the layout has a value for
                // each.
                if (preferences["ShowInvoiceFooter"].preferenceValue == "yes")
                {
                    UIReportHelper.SendParameterToReport("footerImage", new Uri(FilesAndFolders.GetReceiptFooterImageFilePath()).AbsoluteUri, report);
                    UIReportHelper.SendParameterToReport("footerText", preferences["InvoiceFooterText"].preferenceValue, report);
                }
                else
                {
                    UIReportHelper.SendParameterToReport("footerImage", "n/a", report);
                    UIReportHelper.SendParameterToReport("footerText", "n/a", report);
                }

                //send the report type to the report
                if (Session.isSnackRestaurantInstallation)
                {
                    // For snack restaurants, the header's vatSuppNb is sent as the sales type; it
                    // is the same value passed to NewSales when voiding.
                    UIReportHelper.SendParameterToReport("salesType", header.vatSuppNb, report);
                }

                // The first setup with printerType 1 is taken as the register printer. If none
                // matches, FirstOrDefault yields null, and the ?. and ?? below turn the name into
                // an empty string.
                List<POSSPRO_Models.PrinterSetup> ps = POSSPRO_Models.PrinterSetups.LoadAllRecordsToList(true, false);
                POSSPRO_Models.PrinterSetup registerPrinter = ps.Where(x => x.printerType == 1).FirstOrDefault();

                // Non-snack installations always pass an empty printer name.
                var registerPrinterName = Session.isSnackRestaurantInstallation ? registerPrinter?.printerName ?? "" : "";
                //notify user
                if (Session.isSnackRestaurantInstallation && registerPrinterName == "")
                {
                    // The notification does not stop the method; printing still goes ahead with
                    // the empty name.
                    Message.Notify("Register Printer Not Defined/Enabled", "Error", ToastNotificationType.Error);
                }

                // ebtNotes is sent only for non-snack sales whose notes are exactly "EBT SNAP" or
                // "EBT CASH"; otherwise this parameter is never set.
                if (!Session.isSnackRestaurantInstallation && ("EBT SNAP" == header.notes || "EBT CASH" == header.notes)) UIReportHelper.SendParameterToReport("ebtNotes", header.notes, report);

                // Get always, regardless of whether preference is enabled (reprints must display reward points)
                string rewardPointsTitle = "";
                // Both texts start empty, so the report gets empty reward text for snack
                // installations or when no rewards transaction is found.
                string rewardPointsBody = "";

                // Snack restaurant installations skip the lookup entirely; all others fetch the
                // text whatever the rewards preference says.
                if (!Session.isSnackRestaurantInstallation)
                {
                    GetRewardPointsInfoForReprint(header.id, out rewardPointsTitle, out rewardPointsBody);
                }

                UIReportHelper.SendParameterToReport("rewardPointsTitle", rewardPointsTitle, report);
                UIReportHelper.SendParameterToReport("rewardPointsBody", rewardPointsBody, report);

                //close loader
                UILoader.CloseLoader(currentWindow, loader);

                // Printing runs on a thread-pool task after the loader has closed. This method
                // therefore returns before the print finishes, and an exception thrown inside the
                // task does not reach the catch below.
                System.Threading.Tasks.Task.Run(() =>
                {
                    PrintReport printReport = new PrintReport();
                    printReport.PrintToPrinter(report, registerPrinterName);
                });
            }
            catch (Exception ex)
            {
                //log error
                Log.LogError(ex);

                //close any open loader form
                Window loaderInstance = UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader");
                // The loader is found by its type name rather than through the local variable,
                // which is out of scope in the catch.
                loaderInstance?.Close();

                //send error message
                Message.Show(currentWindow, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Looks up the most recent rewards transaction for the sales header being reprinted
        /// and returns the title and body strings ready to inject into the report parameters.
        /// Outputs empty strings if no transaction is found.
        /// </summary>
        private static void GetRewardPointsInfoForReprint(long header_id, out string title, out string body)
        {
            // The out values are assigned before the try, so they are already set, and empty, if
            // loading or parsing throws and the catch only logs.
            title = "";
            body = "";

            try
            {
                // Only the first element of the returned list is used, so which transaction is
                // shown depends on the order LoadRecordsByStockMvtHeaderId returns.
                List<RewardPointsTransaction> rewardsTransactions = RewardPointsTransactions.LoadRecordsByStockMvtHeaderId(header_id, true);

                if (rewardsTransactions != null && rewardsTransactions.Count > 0)
                {
                    RewardPointsTransaction rewardTransaction = rewardsTransactions[0];
                    string formattedValueDate = rewardTransaction.valueDate;

                    // Parsing and formatting use the same UIDateTime.DateFormat. When the stored
                    // text does not match that format exactly, it is printed as stored.
                    if (DateTime.TryParseExact(formattedValueDate, UIDateTime.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime validValueDate))
                    {
                        formattedValueDate = validValueDate.ToString(UIDateTime.DateFormat);
                    }

                    title = "Reward Points:";
                    // For 25 points, the body reads "Current Sales Points: 25", then a line break
                    // and "(Value Date …)", with the transaction notes on a third line when
                    // present.
                    body = $"Current Sales Points: {rewardTransaction.points}" + Environment.NewLine + $"(Value Date {formattedValueDate})";

                    if (!String.IsNullOrEmpty(rewardTransaction.notes))
                        body += Environment.NewLine + rewardTransaction.notes;
                }
            }
            catch (Exception ex)
            {
                // A failure here leaves both texts empty instead of stopping the reprint.
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// Loads an existing sale into a sales window switched to return mode. salesNumber is only
        /// checked for being numeric and shown in messages; the sale's data comes from header,
        /// where an id of 0 means it was not found.
        /// </summary>
        public static void VoidSalesReceipt(Window currentWindow, Button button, string salesNumber, bool IsSalesVisibleToCurrentUser, SalesHeader header)
        {
            try
            {
                // The button's enabled state guards against running twice. It is disabled at the
                // start, every exit path (including the catch) enables it again, and a call while
                // it is disabled does nothing.
                if (button.IsEnabled)
                {
                    //am I in Req-void mode
                    bool isVoidMode = Session.GetFlashVariable("ReturnVoidSalesResetting") == "true";

                    // Automatic connection closing is turned off before the series of loads below;
                    // the same setting is applied again right before each NewSales call and after
                    // each OpenForm call.
                    DBConnect.SetAutoCloseConnection(false);

                    button.IsEnabled = false;

                    //open loader
                    Loader loader = UILoader.OpenLoader(currentWindow, "Generating Report...");

                    //check if form is open
                    bool isSalesOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.Sales.Sales") || UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.SalesSnackRestaurant.SalesSnackRestaurant");
                    // Which forms are open decides the branch. An open sales form is reused
                    // through the window owners; otherwise a new one is opened. An open clients
                    // form means the invoice view sits one level deeper, under the clients form.
                    bool isClientsOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.BasicInformation.Clients.Clients");
                    //reuse the open sales window if there is one, if not, open a new one
                    bool openInCurrentWindow = !isSalesOpen;
                    // closeSalesWindow matters only in the new-form branch, where it decides
                    // whether the owner window is hidden.
                    bool closeSalesWindow = isClientsOpen;

                    //---------------------------------------------
                    loader.SetDescription("Validating ...");
                    //validate sales number
                    if (!Validation.StringIsNumeric(salesNumber))
                    {
                        //close loader
                        UILoader.CloseLoader(currentWindow, loader);

                        //local variable based on record we're voiding - blank handling
                        var recordMessageToUser = !Session.isSnackRestaurantInstallation ? "Sales" : "Order";
                        // Each failed check closes the loader, shows a toast, re-enables the
                        // button and returns. The checks run in this order: numeric number,
                        // existing header, visibility to the user, linked salesperson, business
                        // unit, open shift.
                        Message.Notify("Please Fill a valid " + recordMessageToUser + " Number", "Warning", ToastNotificationType.Warning);
                        button.IsEnabled = true;
                        return;
                    }
                    //check if sales exists
                    if (header.id == 0)
                    {
                        //close loader
                        UILoader.CloseLoader(currentWindow, loader);

                        //local variable based on record we're voiding - invalid number handling
                        var recordMessageToUser = !Session.isSnackRestaurantInstallation ? "Sales" : "Order";
                        Message.Notify("Sales " + recordMessageToUser + " does not exist in local records", "Error", ToastNotificationType.Error);
                        button.IsEnabled = true;
                        return;
                    }
                    //check if sales is visible to the user
                    if (!IsSalesVisibleToCurrentUser)
                    {
                        //close loader
                        UILoader.CloseLoader(currentWindow, loader);

                        //local variable based on record we're voiding - not allowed to void handling
                        var recordMessageToUser = !Session.isSnackRestaurantInstallation ? "Sales" : "Order";
                        Message.Notify(recordMessageToUser + " number filled belongs to a shift not allowed to be Voided/Returned by the current user", "Error", ToastNotificationType.Error);
                        button.IsEnabled = true;
                        return;
                    }
                    //check if user is associated to a salesman
                    if (Session.user_salesman.id == 0)
                    {
                        //close loader
                        UILoader.CloseLoader(currentWindow, loader);

                        Message.Notify("User not linked to salesperson", "Error", ToastNotificationType.Error);
                        button.IsEnabled = true;
                        return;
                    }
                    //check if user is associated to a department
                    if (Session.user_profile.department_id == 0)
                    {
                        //close loader
                        UILoader.CloseLoader(currentWindow, loader);

                        Message.Notify("User not Allocated to a Business Unit", "Error", ToastNotificationType.Error);
                        button.IsEnabled = true;
                        return;
                    }
                    //check if shift is open
                    PosShift openPOSShift = PosShifts.LoadUnclosedShiftForCurrentPOSandRegister(Session.company.id, Session.settings.pos_id, Session.settings.register_number);
                    // The open shift is looked up for this company, POS and register, and is only
                    // checked for existence, with id 0 meaning none.
                    if (openPOSShift.id == 0)
                    {
                        //close loader
                        UILoader.CloseLoader(currentWindow, loader);

                        Message.Notify("Cannot find an open shift", "Error", ToastNotificationType.Error);
                        button.IsEnabled = true;
                        return;
                    }
                    //---------------------------------------------
                    loader.SetDescription("Confirming User Action ...");
                    //ask confirmation if not in void mode
                    if (!isVoidMode)
                    {
                        //local variable based on record we're voiding - void action notification
                        var recordMessageToUser = !Session.isSnackRestaurantInstallation ? "Sales" : "Order";
                        // Message.Show returns the text of the clicked button, so "No" is compared
                        // literally and any other answer continues.
                        string answer = Message.Show(currentWindow, "Are you sure you want to Void/Return the " + recordMessageToUser + " " + salesNumber + " ?" + Environment.NewLine + "Items already filled in the sales form, if any, will be cleared.", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                        if (answer == "No")
                        {
                            //close loader
                            UILoader.CloseLoader(currentWindow, loader);

                            button.IsEnabled = true;
                            return;
                        }
                    }
                    //---------------------------------------------
                    loader.SetDescription("Generating Sales View ...");
                    // This branch runs when a sales form is already open; that form is reused
                    // instead of opening another.
                    if (!openInCurrentWindow)
                    {
                        // The invoice view's owner is cast to SalesSnackRestaurant, so this path
                        // expects the view to be owned directly by that form; any other owner
                        // makes the cast throw and ends in the catch.
                        if (Session.isSnackRestaurantInstallation)
                        {
                            //assumption in this cycle, the window will always be operable in dine-in, delivery or sales take out mode
                            //these are the only modes possible

                            //open sales form
                            SalesSnackRestaurant salesWindow = (SalesSnackRestaurant)currentWindow.Owner;
                            //open new sales
                            DBConnect.SetAutoCloseConnection(false);
                            // NewSales starts a fresh sale with vatSuppNb, and only then is the
                            // window switched to return mode and given the rebuilt lines.
                            salesWindow.NewSales(false, header.vatSuppNb);
                            //set sales format to return and void
                            salesWindow.SetIsReturnMode(true);
                            //set sales details
                            SortedDictionary<long, SnackSalesLine> salesLines = ReconstructSalesLines(header, currentWindow);
                            // The rebuilt lines are stored in the session as JSON under
                            // returnSnackSalesSalesLines before they are displayed. If
                            // ReconstructSalesLines failed, an empty set is stored and shown.
                            Session.SetSessionObject("returnSnackSalesSalesLines", JsonConvert.SerializeObject(salesLines));
                            salesWindow.SetAndDisplaySalesLines(salesLines);

                            //close invoice view
                            currentWindow.Close();
                        }
                        else
                        {
                            //open sales form
                            Sales salesWindow = null;
                            // In void mode the current window is the sales form itself. Otherwise
                            // the sales form is the owner, or the owner's owner when the clients
                            // form sits in between.
                            if (isVoidMode)
                                salesWindow = (Sales)currentWindow;
                            else
                                salesWindow = (Sales)(isClientsOpen ? currentWindow.Owner.Owner : currentWindow.Owner);

                            //open new sales
                            DBConnect.SetAutoCloseConnection(false);
                            // After NewSales resets the form and return mode is set, the client,
                            // details, non-scannable items and extras are each loaded by header id
                            // and handed to the form.
                            salesWindow.NewSales(false, true);
                            //set sales format to return and void
                            salesWindow.SetIsReturnMode(true);
                            //set sales details
                            salesWindow.SelectClient(header.cashClient_id, "");
                            List<SalesDetail> details = SalesDetails.LoadDetailsByHeaderID(Convert.ToInt64(header.id));
                            salesWindow.SetDatagridSourceFromSales(details, true, "N2");
                            List<SalesDetailNonScannableItem> nonScannableItems = SalesDetailNonScannableItems.LoadDetailsByHeaderID(Convert.ToInt64(header.id));
                            salesWindow.SetNonScannableItemsListFromSales(nonScannableItems);
                            List<SalesDetailExtra> extraDetails = SalesDetailsExtra.LoadDetailsByHeaderID(Convert.ToInt64(header.id));
                            salesWindow.SetExtraItemDetailsListFromOrder(extraDetails);
                            // The discount and tips 1 boxes are filled from the header with two
                            // decimals; tips 1 takes the header's clientBalanceRisk value.
                            salesWindow.discount_txt.Text = header.eoiDiscount.ToString("N2");
                            //reassign tips 1 amount
                            salesWindow.tips1_txt.Text = header.clientBalanceRisk.ToString("N2");
                            //add notes
                            salesWindow.SetSalesNotes("Void/Return Sales # " + header.mvtNumber.ToString() + " Date " + UIDateTime.FormatStringDashSeperatedAsDateString(header.movementDate, "yyyy-MM-dd"));

                            //close invoice view
                            if (!isVoidMode) currentWindow.Close();
                            // In void mode the invoice view is the sales form and stays open; when
                            // the clients form is open, that owner window is closed as well.
                            if (isClientsOpen) currentWindow.Owner.Close();
                        }
                    }
                    else
                    {
                        // This branch runs when no sales form is open; a new one is opened owned
                        // by the invoice view's owner.
                        if (Session.isSnackRestaurantInstallation)
                        {
                            //open sales form
                            SalesSnackRestaurant salesWindow = UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.SalesSnackRestaurant.SalesSnackRestaurant", currentWindow.Owner, true, false); //open it in main window always
                            DBConnect.SetAutoCloseConnection(false);
                            // The new form gets a fresh sale and return mode before the invoice
                            // view is closed and its owner hidden; the lines are filled in
                            // afterwards.
                            salesWindow.NewSales(false, header.vatSuppNb);
                            //set sales format to return and void
                            salesWindow.SetIsReturnMode(true);

                            //close invoice view
                            currentWindow.Close();
                            //close main window
                            currentWindow.Owner.Hide();

                            // This repeats the reconstruction and session storage of the reuse
                            // path.
                            SortedDictionary<long, SnackSalesLine> salesLines = ReconstructSalesLines(header, currentWindow);
                            Session.SetSessionObject("returnSnackSalesSalesLines", JsonConvert.SerializeObject(salesLines));
                            salesWindow.SetAndDisplaySalesLines(salesLines);
                        }
                        else
                        {
                            //open sales form
                            Sales salesWindow = UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.Sales.Sales", currentWindow.Owner, true, false); //open it in main window always
                            // The form opened here is new, so this path goes to return mode
                            // without calling NewSales.
                            DBConnect.SetAutoCloseConnection(false);

                            //close invoice view
                            currentWindow.Close();
                            // With the clients form open, the owner stays visible; otherwise it is
                            // hidden behind the new sales form.
                            if (!closeSalesWindow)
                            {
                                currentWindow.Owner?.Hide();
                            }

                            //set sales format to return and void
                            salesWindow.SetIsReturnMode(true);
                            //set sales details
                            salesWindow.SelectClient(header.cashClient_id, "");
                            // This follows the same filling sequence as the reuse path: client,
                            // details, non-scannable items, extras, discount, tips 1 and notes.
                            List<SalesDetail> details = SalesDetails.LoadDetailsByHeaderID(Convert.ToInt64(header.id));
                            salesWindow.SetDatagridSourceFromSales(details, true, "N2");
                            List<SalesDetailNonScannableItem> nonScannableItems = SalesDetailNonScannableItems.LoadDetailsByHeaderID(Convert.ToInt64(header.id));
                            salesWindow.SetNonScannableItemsListFromSales(nonScannableItems);
                            List<SalesDetailExtra> extraDetails = SalesDetailsExtra.LoadDetailsByHeaderID(Convert.ToInt64(header.id));
                            salesWindow.SetExtraItemDetailsListFromOrder(extraDetails);
                            salesWindow.discount_txt.Text = header.eoiDiscount.ToString("N2");
                            //reassign tips 1 amount
                            salesWindow.tips1_txt.Text = header.clientBalanceRisk.ToString("N2");
                            //add notes
                            salesWindow.SetSalesNotes("Void/Return Sales # " + header.mvtNumber.ToString() + " Date " + UIDateTime.FormatStringDashSeperatedAsDateString(header.movementDate, "yyyy-MM-dd"));
                        }

                    }

                    //close loader
                    UILoader.CloseLoader(currentWindow, loader);

                    // This is reached on success, and re-enabling here matches what each early
                    // return does.
                    button.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                //log error
                Log.LogError(ex);

                //close any open loader form
                Window loaderInstance = UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader");
                loaderInstance?.Close();

                //send error message
                Message.Show(currentWindow, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // The button is re-enabled after a failure too, so the user can try again.
                button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Rebuilds snack restaurant sales lines from stored details, keyed by main line number,
        /// with each line's extras attached. On any exception it logs the error, shows it with
        /// currentWindow as owner and returns an empty dictionary instead of throwing.
        /// </summary>
        private static SortedDictionary<long, SnackSalesLine> ReconstructSalesLines(SalesHeader header, Window currentWindow)
        {
            // Per-type key counters for extras are created once for the whole sale, so their
            // numbering continues across main lines instead of restarting for each one.
            Dictionary<long, long> extraItemsCount = new Dictionary<long, long>();

            try
            {
                SortedDictionary<long, SnackSalesLine> salesItems = new SortedDictionary<long, SnackSalesLine>();

                // The loader returns "details" and "items" entries that are cast to typed
                // dictionaries. Each detail's item is looked up by item_id, so a missing item
                // throws KeyNotFoundException and ends in the catch.
                Dictionary<string, dynamic> detailsMain = SalesDetails.LoadMainItemDetailsByHeaderIDSnackSales(header.id);
                Dictionary<long, SalesDetail> salesDetailsMain = (Dictionary<long, SalesDetail>)detailsMain["details"];
                Dictionary<long, Item> itemsMain = (Dictionary<long, Item>)detailsMain["items"];

                // On every pass, the extras are loaded again for the whole header and then
                // filtered to those whose lineNbr equals this main line's mainLineNbr.
                foreach (var item in salesDetailsMain)
                {
                    SortedDictionary<long, SnackExtraItem> extraItems = new SortedDictionary<long, SnackExtraItem>();

                    //get extra items for this purticular main item
                    Dictionary<string, dynamic> detailsExtra = SalesDetailsExtra.LoadExtraItemDetailsByHeaderIDSnackSales(header.id);
                    // A missing "extraItems" or "items" entry is treated as an empty dictionary,
                    // so a sale without extras yields lines with empty extra lists.
                    Dictionary<long, SalesDetailExtraItem> extraItemSalesDetails = !detailsExtra.ContainsKey("extraItems") ? new Dictionary<long, SalesDetailExtraItem>() : (Dictionary<long, SalesDetailExtraItem>)detailsExtra["extraItems"];
                    Dictionary<long, Item> extraItemDetails = !detailsExtra.ContainsKey("items") ? new Dictionary<long, Item>() : (Dictionary<long, Item>)detailsExtra["items"];
                    //get items for the  main salesline
                    foreach (var i2 in extraItemSalesDetails.Where(e => e.Value.lineNbr == item.Value.mainLineNbr).ToList())
                    {
                        // An extra with item_id 0 gets a blank Item instead of a lookup; any other
                        // id must exist among the loaded items.
                        SnackExtraItem newITem = new SnackExtraItem()
                        {
                            extraItemDescription = i2.Value.description,
                            extraItemLineNbr = i2.Value.lineNbr,
                            extraItemType = i2.Value.type,
                            extraItem = i2.Value.item_id == 0 ? new Item() : extraItemDetails[i2.Value.item_id],
                        };

                        if (extraItemsCount.ContainsKey(i2.Value.type))
                        {
                            extraItemsCount[i2.Value.type] += 1;
                        }
                        else
                        {
                            // The first extra of a type gets the key 1000 × type + 1, and later
                            // ones count up from there. For type 2 the keys run 2001, 2002, 2003,
                            // and a type 3 extra gets 3001. Sorted by key, extras group by type
                            // and keep their load order within a type.
                            extraItemsCount.Add(i2.Value.type, 1000 * i2.Value.type + 1);
                        }
                        // Because the counters are shared across the whole sale, keys from
                        // different main lines do not collide here.
                        extraItems.Add(extraItemsCount[i2.Value.type], newITem);
                    }

                    //create salesline
                    SnackSalesLine salesLine = SalesSnackResaurant.FillSalesLineFromHistory((SalesDetail)item.Value, (Item)itemsMain[item.Value.item_id], extraItems);
                    //insert sales line with unique key
                    salesItems.Add(item.Value.mainLineNbr, salesLine);
                }

                // The SortedDictionary keeps the lines in ascending main line number. Two details
                // with the same mainLineNbr would make Add throw and end in the catch.
                return salesItems;
            }
            catch (Exception ex)
            {
                //log error
                Log.LogError(ex);

                //send error message
                Message.Show(currentWindow, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                //empty list
                SortedDictionary<long, SnackSalesLine> emptyLines = new SortedDictionary<long, SnackSalesLine>();
                // Callers receive an empty collection rather than null, and go on to store and
                // display it.
                return emptyLines;
            }
        }
    }
}
