/*
 * Prints receipts for a completed sale from the values gathered on the payment screen.
 * PrintSalesReceipt is the entry point: it loads the sale's line data once, queues the register
 * receipt and an optional card-approval copy, and, in snack-restaurant installations, queues a
 * ticket for each kitchen printer. Each receipt is a LocalReport filled with named parameters
 * taken from the payment rows, the formFields, stringFields and salesMetaData dictionaries, and
 * Session settings. Printing runs on thread-pool tasks, so the entry point returns before any page
 * prints. Errors are logged and shown in a message box, and a failed receipt does not stop the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Reporting.WinForms;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace SolleRia
{
    /// <summary>
    /// Stateless helper; the only data passed between its methods is the DataTable, the three
    /// dictionaries and the printer details.
    /// </summary>
    public static class PrintSalesFromPaymentScreen
    {
        /// <summary>
        /// formFields holds numbers and 0/1 flags, stringFields holds preformatted text, and
        /// salesMetaData holds objects such as the register printer. Any key that is read but
        /// absent throws KeyNotFoundException, which the catch below logs and shows.
        /// </summary>
        public static void PrintSalesReceipt(bool printReceipt, long header_id, Dictionary<string, double> formFields, Dictionary<string, object> salesMetaData, Dictionary<string, string> stringFields, RewardPointsBalanceResponse rewardPointsBalance = null)
        {
            try
            {
                // Called before the receipt queries below run.
                DBConnect.SetAutoCloseConnection(false);

                // When no receipt is wanted, the only possible action is opening the cash drawer.
                if (printReceipt)
                {
                    // Snack installations use their own query, with a zero printer id and four
                    // false flags. Other installations pass the eoiDisc value into the query.
                    DataTable DT = DBConnect.GenerateDataTable(
                        !Session.isSnackRestaurantInstallation
                        ? SalesPrint.GetSalesReceiptSQL(header_id, formFields["eoiDisc"])
                        : SalesPrint.GetSnackSalesReceiptSQL(header_id, 0, false, false, false, false)
                    );

                    // The register receipt and the approval copy below share this one DataTable.
                    // Both calls only schedule work and return at once.
                    PrintRegisterReceipt(false, formFields, DT, header_id, salesMetaData, stringFields, rewardPointsBalance);

                    // The approval copy is queued only when the session variable is exactly "yes"
                    // and the credit card amount received is above zero. For example, a sale paid
                    // fully in cash gets no copy even when the setting is on.
                    if (Session.GetSessionVariable("printCardPaymentApprovalReceipt") == "yes" && formFields["received_credit_card_txt"] > 0)
                        PrintRegisterReceipt(true, formFields, DT, header_id, salesMetaData, stringFields, rewardPointsBalance);

                    // A negative general total skips kitchen tickets, so a sale totalling -12.00
                    // prints only the register receipt.
                    if (Session.isSnackRestaurantInstallation && formFields["sales_payment_general_total"] >= 0)
                        PrintKitchenReceipts(header_id, salesMetaData, stringFields);
                }
                else
                {
                    // The flag is stored as a double, so only a value of exactly 1 opens the
                    // drawer.
                    if (formFields["openDrawerAfterEachSalesIfNoReceiptPrinted"] == 1)
                        Drawer.OpenDrawer(false);
                }
            }
            catch (Exception ex)
            {
                // This catch handles only errors thrown before the print tasks are scheduled.
                // Failures inside the tasks are reported by their own handlers.
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// isCardPaymentApproval switches this method between the normal receipt and the approval
        /// copy. Everything else is the same for both.
        /// </summary>
        private static void PrintRegisterReceipt(bool isCardPaymentApproval, Dictionary<string, double> formFields, DataTable DT, long header_id, Dictionary<string, object> salesMetaData, Dictionary<string, string> stringFields, RewardPointsBalanceResponse rewardPointsBalance = null)
        {
            try
            {
                // The whole report is built and printed on a thread-pool task. Exceptions raised
                // in it go to the OnlyOnFaulted continuation below, not to this method's catch.
                Task.Run(() => {

                    LocalReport report = new LocalReport();
                    ReportDataSource rptDataSrc = new ReportDataSource("DS", DT);

                    // The comparison is with the exact text "100.00", so a stored value such as
                    // "100" selects the regular receipt layout.
                    bool is100PageHeight = "100.00" == SystemPreferences.LoadRecordByDescription("ReceiptPageHeightInInches").preferenceValue;

                    // Snack installations always use their own layout, whatever the page-height
                    // preference.
                    report.ReportPath = !Session.isSnackRestaurantInstallation
                        ? (is100PageHeight ? @"Reports\Transactions\Sales\SalesReceipt100In.rdlc" : @"Reports\Transactions\Sales\SalesReceipt.rdlc")
                        : @"Reports\Transactions\Sales\SnackSalesReceipt.rdlc";
                    report.DataSources.Add(rptDataSrc);
                    report.EnableExternalImages = true;

                    // Each flag records whether a payment row of that type set its parameter.
                    // After the loop, any parameter that is still missing is sent as zero, so
                    // every payment parameter the report uses gets a value.
                    bool cashPaymentMethodExists = false;
                    bool checkPaymentMethodExists = false;
                    bool creditCardPaymentMethodExists = false;
                    bool creditCardFeesPaymentMethodExists = false;
                    bool otherPaymentMethodExists = false;
                    bool giftCardPaymentMethodExists = false;
                    bool returnedPaymentMethodExists = false;
                    bool tips1PaymentMethodExists = false;
                    bool tips2PaymentMethodExists = false;
                    bool rewardPointsPaymentMethodExists = false;

                    double tips2 = 0;

                    // Payment types are matched by exact, case-sensitive text. A row whose type
                    // matches none of the branches is ignored, and if a type appears twice the
                    // later row sends its parameter again.
                    List<SalesPayment> salesPayments = SalesPayments.LoadPaymentsByHeaderID(header_id);
                    foreach (SalesPayment sp in salesPayments)
                    {
                        if (sp.cltPaymentType == "Cash")
                        {
                            string amountCash = sp.amountFC.ToString("N2");
                            PrintParameters.SendParameterToReport("Cash", amountCash, report);
                            cashPaymentMethodExists = true;
                        }
                        if (sp.cltPaymentType == "Check")
                        {
                            string amountCheck = sp.amountFC.ToString("N2");
                            PrintParameters.SendParameterToReport("Check", amountCheck, report);
                            checkPaymentMethodExists = true;
                        }
                        if (sp.cltPaymentType == "Credit Card")
                        {
                            string amountCardPayment = sp.amountFC.ToString("N2");
                            PrintParameters.SendParameterToReport("Credit_Card", amountCardPayment, report);
                            // The authorisation number is printed only when the
                            // verifoneIntegrationActive flag is 1. Otherwise it is an empty
                            // string.
                            PrintParameters.SendParameterToReport("Credit_Card_AUTH", formFields["verifoneIntegrationActive"] == 1 ? sp.cltPaymentNumber : string.Empty, report);
                            creditCardPaymentMethodExists = true;
                        }
                        if (sp.cltPaymentType == "Processing Fees")
                        {
                            string amountCardFees = sp.amountFC.ToString("N2");
                            PrintParameters.SendParameterToReport("Credit_Card_Fees", amountCardFees, report);
                            // Uses EditParameterInReport instead of Send for Credit_Card_AUTH.
                            // With the flag at 1, the value becomes the fee wording, two line
                            // breaks, and this row's payment number.
                            PrintParameters.EditParameterInReport("Credit_Card_AUTH", formFields["verifoneIntegrationActive"] == 1 ? "Including Processing Fees" + Environment.NewLine + Environment.NewLine + sp.cltPaymentNumber : string.Empty, report);
                            creditCardFeesPaymentMethodExists = true;
                        }
                        if (sp.cltPaymentType == "Returned")
                        {
                            string amountReturned = sp.amountFC.ToString("N2");
                            PrintParameters.SendParameterToReport("Returned", amountReturned, report);
                            returnedPaymentMethodExists = true;
                        }
                        if (sp.cltPaymentType == "Tips 1")
                        {
                            // Tips are printed as absolute values, so a stored -3.5 shows as
                            // "3.50".
                            string amountTips1 = Math.Abs(sp.amountFC).ToString("N2");
                            PrintParameters.SendParameterToReport("Tips1", amountTips1, report);
                            tips1PaymentMethodExists = true;
                        }
                        if (sp.cltPaymentType == "Tips 2")
                        {
                            string amountTips2 = Math.Abs(sp.amountFC).ToString("N2");
                            PrintParameters.SendParameterToReport("Tips2", amountTips2, report);

                            // Keeps the absolute Tips 2 amount so it can be added into the net
                            // figure further down.
                            tips2 = Math.Abs(sp.amountFC);
                            tips2PaymentMethodExists = true;
                        }
                        if (sp.cltPaymentType == "Reward Points")
                        {
                            string amountRewardPointsPayment = sp.amountFC.ToString("N2");
                            // Only report layouts that declare these parameters receive them. The
                            // flag is set only inside this check, so a layout without
                            // RewardPointsPayment is treated as having no reward-points payment.
                            if (report.GetParameters().Any(p => p.Name == "RewardPointsPayment"))
                            {
                                PrintParameters.SendParameterToReport("RewardPointsPayment", amountRewardPointsPayment, report);

                                string numberOfRewardPointsUsed = sp.cltPaymentNumber;
                                if (report.GetParameters().Any(p => p.Name == "RewardPointsUsed"))
                                    PrintParameters.SendParameterToReport("RewardPointsUsed", numberOfRewardPointsUsed, report);

                                rewardPointsPaymentMethodExists = true;
                            }
                        }
                        if (sp.cltPaymentType == "Other Payment Type")
                        {
                            string amountOtherPaymentType = sp.amountFC.ToString("N2");
                            // For Other Payment Type and Gift Card, the description printed next
                            // to the amount comes from the payment's bank-name field.
                            string otherPaymentTypeDescription = sp.cltBankName;
                            PrintParameters.SendParameterToReport("Others", amountOtherPaymentType, report);
                            PrintParameters.SendParameterToReport("OthersDescription", otherPaymentTypeDescription, report);
                            otherPaymentMethodExists = true;
                        }
                        if (sp.cltPaymentType == "Gift Card")
                        {
                            string amountGiftCard = sp.amountFC.ToString("N2");
                            string giftCardDescription = sp.cltBankName;
                            PrintParameters.SendParameterToReport("GiftCards", amountGiftCard, report);
                            PrintParameters.SendParameterToReport("GiftCardsDescription", giftCardDescription, report);
                            giftCardPaymentMethodExists = true;
                        }
                    }

                    // Defaults each payment type that no row supplied to "0.00".
                    if (!cashPaymentMethodExists)
                    {
                        PrintParameters.SendParameterToReport("Cash", "0.00", report);
                    }
                    if (!checkPaymentMethodExists)
                    {
                        PrintParameters.SendParameterToReport("Check", "0.00", report);
                    }
                    if (!creditCardPaymentMethodExists)
                    {
                        PrintParameters.SendParameterToReport("Credit_Card", "0.00", report);
                    }
                    if (!creditCardFeesPaymentMethodExists)
                    {
                        PrintParameters.SendParameterToReport("Credit_Card_Fees", "0.00", report);
                    }
                    if (!otherPaymentMethodExists)
                    {
                        PrintParameters.SendParameterToReport("Others", "0.00", report);
                    }
                    if (!giftCardPaymentMethodExists)
                    {
                        PrintParameters.SendParameterToReport("GiftCards", "0.00", report);
                    }
                    if (!returnedPaymentMethodExists)
                    {
                        PrintParameters.SendParameterToReport("Returned", "0.00", report);
                    }
                    if (!tips1PaymentMethodExists)
                    {
                        PrintParameters.SendParameterToReport("Tips1", "0.00", report);
                    }
                    if (!tips2PaymentMethodExists)
                    {
                        PrintParameters.SendParameterToReport("Tips2", "0.00", report);
                    }
                    // The reward-points defaults are guarded the same way as above, because only
                    // some layouts declare these parameters.
                    if (!rewardPointsPaymentMethodExists && report.GetParameters().Any(p => p.Name == "RewardPointsPayment"))
                    {
                        PrintParameters.SendParameterToReport("RewardPointsPayment", "0.00", report);
                    }
                    if (!rewardPointsPaymentMethodExists && report.GetParameters().Any(p => p.Name == "RewardPointsUsed"))
                    {
                        PrintParameters.SendParameterToReport("RewardPointsUsed", "0", report);
                    }

                    // The logo path is turned into an absolute file URI. This goes with
                    // EnableExternalImages, which lets the report load the image from disk.
                    PrintParameters.SendParameterToReport("image_path", new Uri(FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri, report);
                    PrintParameters.SendParameterToReport("image_left_padding", Session.settings.receipt_logo_left_padding.ToString() + "pt", report);
                    PrintParameters.SendParameterToReport("footer_image_left_padding", formFields["FooterImageLeftPadding(pt)"].ToString() + "pt", report);

                    PrintParameters.SendParameterToReport("company_name", Session.company.name, report);
                    PrintParameters.SendParameterToReport("company_tax_id", Session.company.vatRegistrationNum, report);
                    PrintParameters.SendParameterToReport("pos_name", Session.GetSessionVariable("posName"), report);
                    PrintParameters.SendParameterToReport("invoice_number", formFields["sales_number"].ToString(), report);
                    if (Session.isSnackRestaurantInstallation) PrintParameters.SendParameterToReport("order_number", salesMetaData["orderNumber"].ToString(), report);
                    if (Session.isSnackRestaurantInstallation) PrintParameters.SendParameterToReport("notes", salesMetaData["notes"].ToString(), report);
                    PrintParameters.SendParameterToReport("invoice_date", stringFields["sales_date"], report);
                    PrintParameters.SendParameterToReport("invoice_time", UIDateTime.FormatStringAsTimeString(stringFields["sales_time"]), report);
                    PrintParameters.SendParameterToReport("client_name", stringFields["sales_payment_client_name"], report);
                    PrintParameters.SendParameterToReport("sales_salesman_name", Session.user_salesman.name, report);
                    PrintParameters.SendParameterToReport("sales_payment_total", stringFields["sales_payment_total"], report);
                    PrintParameters.SendParameterToReport("sales_payment_discount", stringFields["sales_payment_discount"], report);
                    PrintParameters.SendParameterToReport("sales_payment_tips1", stringFields["sales_payment_tips1"], report);
                    PrintParameters.SendParameterToReport("sales_payment_total_after_discount", stringFields["sales_payment_total_after_discount"], report);
                    PrintParameters.SendParameterToReport("sales_payment_tax", stringFields["sales_payment_tax"], report);
                    PrintParameters.SendParameterToReport("sales_payment_general_total", formFields["sales_payment_general_total"].ToString("N2"), report);
                    PrintParameters.SendParameterToReport("sales_footer_message", Session.settings.footer_message, report);
                    PrintParameters.SendParameterToReport("sales_currency_code", Session.primary_currency.nativeDescription, report);
                    PrintParameters.SendParameterToReport("company_address", Session.settings.address_on_receipt, report);
                    PrintParameters.SendParameterToReport("company_phone", Session.settings.phone_number_on_receipt, report);
                    // The register number is padded to three digits, so register 7 prints as
                    // "007".
                    PrintParameters.SendParameterToReport("register", Session.settings.register_number.ToString().PadLeft(3, '0'), report);
                    PrintParameters.SendParameterToReport("currency", Session.primary_currency.nativeDescription, report);
                    // Net adds the general total, the tips2_txt field and the Tips 2 amount from
                    // the payment rows. For example, 50 + 0 + 5 gives 55. The value is sent
                    // unformatted, not in N2 format.
                    double net = formFields["sales_payment_general_total"] + formFields["tips2_txt"] + tips2;
                    PrintParameters.SendParameterToReport("net", net.ToString(), report);
                    PrintParameters.SendParameterToReport("net_cash", "0.00", report);
                    PrintParameters.SendParameterToReport("show_pay_with_cash", "no", report);

                    // Cash shown is what was received minus the change returned. For example, 100
                    // received with 20 returned shows 80.00.
                    double cashDisplayed = formFields["received_cash_txt"] - formFields["amount_returned_txt"];
                    PrintParameters.SendParameterToReport("cashDisplayed", cashDisplayed.ToString("N2"), report);

                    // Total paid adds the net cash to every other received amount. Reward points
                    // count only when that key is present, so a missing key adds 0 instead of
                    // throwing.
                    double totalPaid = cashDisplayed + formFields["received_check_txt"] + formFields["received_credit_card_txt"] + formFields["received_credit_card_fees_txt"] + formFields["received_others_txt"] + formFields["received_gift_card_txt"] + (formFields.ContainsKey("received_reward_points_txt") ? formFields["received_reward_points_txt"] : 0);
                    PrintParameters.SendParameterToReport("totalPaid", totalPaid.ToString("N2"), report);

                    // A nullable setting; both null and false print "no".
                    string showBarcode = Session.settings.show_barcode_on_receipt != null && (bool)Session.settings.show_barcode_on_receipt ? "yes" : "no";
                    PrintParameters.SendParameterToReport("show_barcode", showBarcode, report);

                    // A bool true in salesMetaData turns into "True" through ToString. Returns get
                    // the watermark and a "-- RETURN --" header.
                    if (salesMetaData.ContainsKey("isReturnMode") && salesMetaData["isReturnMode"].ToString() == "True")
                    {
                        PrintParameters.SendParameterToReport("showWatermark", "yes", report);
                        PrintParameters.SendParameterToReport("watermarkUsed", "ReturnWatermark", report);
                        PrintParameters.SendParameterToReport("extraHeader", "-- RETURN --", report);
                    }
                    else
                    {
                        PrintParameters.SendParameterToReport("showWatermark", "no", report);
                    }

                    double giftCardTotal = formFields["received_gift_card_txt"];
                    // Gift card details are printed only when some gift card amount was received.
                    PrintParameters.SendParameterToReport("giftCardInfo", giftCardTotal == 0 ? string.Empty : stringFields["giftCardInfo"], report);

                    // The layout receives "n/a" in both footer parameters when the footer is
                    // turned off.
                    if (formFields["ShowInvoiceFooter"] == 1)
                    {
                        PrintParameters.SendParameterToReport("footerImage", new Uri(FilesAndFolders.GetReceiptFooterImageFilePath()).AbsoluteUri, report);
                        PrintParameters.SendParameterToReport("footerText", stringFields["InvoiceFooterText"], report);
                    }
                    else
                    {
                        PrintParameters.SendParameterToReport("footerImage", "n/a", report);
                        PrintParameters.SendParameterToReport("footerText", "n/a", report);
                    }

                    // Only the approval copy sends isCardPaymentApproval, as "True", together with
                    // its own header text.
                    if (isCardPaymentApproval)
                    {
                        PrintParameters.SendParameterToReport("isCardPaymentApproval", isCardPaymentApproval.ToString(), report);
                        PrintParameters.SendParameterToReport("extraHeader", "Card Payment Approval", report);
                    }

                    if (Session.isSnackRestaurantInstallation)
                    {
                        PrintParameters.SendParameterToReport("salesType", salesMetaData["selectedSalesType"].ToString(), report);
                    }

                    // Non-snack installations always pass an empty printer name. A snack
                    // installation with no register printer gets an error toast and still goes on
                    // to PrintToPrinter with an empty name.
                    string registerPrinterName = !Session.isSnackRestaurantInstallation ? "" : ((POSSPRO_Models.PrinterSetup)salesMetaData["registerPrinter"])?.printerName ?? "";
                    if (Session.isSnackRestaurantInstallation && registerPrinterName == "")
                    {
                        Message.Notify("Register Printer Not Defined/Enabled", "Error", ToastNotificationType.Error);
                    }

                    // EBT notes are sent only for the two exact values shown. The && order means
                    // snack installations never read the ebtNotes key.
                    if (!Session.isSnackRestaurantInstallation && !string.IsNullOrEmpty(stringFields["ebtNotes"]) && ("EBT SNAP" == stringFields["ebtNotes"] || "EBT CASH" == stringFields["ebtNotes"]))
                        PrintParameters.SendParameterToReport("ebtNotes", stringFields["ebtNotes"], report);

                    // The reward-points section is built only for non-snack installations. It uses
                    // the balance passed in by the caller.
                    if (!Session.isSnackRestaurantInstallation)
                    {
                        GetRewardPointsInfo(header_id, rewardPointsBalance, out string rewardPointsTitle, out string rewardPointsBody, out string rewardPointsBoldText, out string rewardPointsNotes, salesMetaData);
                        PrintParameters.SendParameterToReport("rewardPointsTitle", rewardPointsTitle, report);
                        PrintParameters.SendParameterToReport("rewardPointsBody", rewardPointsBody, report);
                        PrintParameters.SendParameterToReport("rewardPointsBoldText", rewardPointsBoldText, report);
                        PrintParameters.SendParameterToReport("rewardPointsNotes", rewardPointsNotes, report);
                    }

                    PrintReport printer = new PrintReport();
                    printer.PrintToPrinter(report, registerPrinterName);
                }).ContinueWith(t =>
                {
                    // Reports the inner exception when there is one, so the message shows the real
                    // failure and not the AggregateException that wraps it.
                    Exception taskEx = t.Exception.InnerException ?? t.Exception;
                    Log.LogError(taskEx);
                    Message.Show(null, taskEx.ToString(), "TELBEVIO ERROR - " + nameof(PrintRegisterReceipt));
                }, TaskContinuationOptions.OnlyOnFaulted);

            }
            catch (Exception ex)
            {
                // Handles only errors raised while starting the task.
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Builds the four reward-points text blocks for the receipt. Any block that is never
        /// filled is returned as an empty string, and none of them is ever null.
        /// </summary>
        private static void GetRewardPointsInfo(long header_id, RewardPointsBalanceResponse rewardPointsBalance, out string title, out string body, out string boldText, out string notes, Dictionary<string, object> salesMetaData)
        {
            // out parameters must all be assigned. Starting them empty means the early-exit paths
            // and the exception path still return usable strings.
            title = "";
            body = "";
            boldText = "";
            notes = "";

            // First pull notes from RewardPointsDefinition (if available)
            if (salesMetaData.ContainsKey("rewardPointsDefinition"))
            {
                RewardPointsDefinition rewardPointsDefinition = (RewardPointsDefinition)salesMetaData["rewardPointsDefinition"];
                notes = rewardPointsDefinition.notes;
            }

            long totalPoints = 0;
            // A sale counts as walk-in only when the client id key exists and matches the default
            // cash client. When the key is missing, the customer is treated as a valid client.
            bool isWalkInCustomer = salesMetaData.ContainsKey("sales_payment_client_id") && Convert.ToInt64(salesMetaData["sales_payment_client_id"]) == Session.settings.default_cash_client_id;

            // If valid client, then include previous balance and total reward points...
            if (rewardPointsBalance != null && !isWalkInCustomer)
            {
                // The previous balance is shown only for a known, non-walk-in customer with a
                // balance response.
                title = "Reward Points:";
                body = $"Previous Sales Active Points: {rewardPointsBalance.active}{Environment.NewLine}";
                body += $"Previous Sales Inactive Points: {rewardPointsBalance.inactive}{Environment.NewLine}";

                // For example, 120 active plus 30 inactive gives 150 before this sale's points.
                totalPoints = rewardPointsBalance.active + rewardPointsBalance.inactive;
            }

            try
            {
                // Load reward points transactions by stockMvtHeaderId
                List<RewardPointsTransaction> rewardPointsTransactions = RewardPointsTransactions.LoadRecordsByStockMvtHeaderId(header_id);
                // A null list and an empty list both go to the else branch.
                if (rewardPointsTransactions != null && rewardPointsTransactions.Count > 0)
                {
                    // Only the first transaction in the returned list is used.
                    RewardPointsTransaction mostRecentlyLoadedTransaction = rewardPointsTransactions[0];
                    if (rewardPointsBalance != null && !isWalkInCustomer)
                    {
                        // For a walk-in customer or a null balance, no body text is added here.
                        // boldText then reports a total of 0.
                        body += $"Current Sales Points: {mostRecentlyLoadedTransaction.points}";

                        string valueDate = UIDateTime.FormatStringDashSeperatedAsDateString(mostRecentlyLoadedTransaction.valueDate);
                        body += Environment.NewLine + "(Value Date " + valueDate + ")";

                        totalPoints += mostRecentlyLoadedTransaction.points;

                        // Replaces the notes taken from the definition. An empty transaction note
                        // clears them.
                        notes = !string.IsNullOrEmpty(mostRecentlyLoadedTransaction.notes) ? mostRecentlyLoadedTransaction.notes : "";
                    }
                }
                else
                {
                    // Added whether or not the customer is a known client, so a walk-in sale can
                    // still print this line on its own.
                    body += "Current Sales Points: 0";
                }

                // Continuing the example, 150 plus 15 points from this sale gives "Total Reward
                // Points: 165".
                boldText = $"Total Reward Points: {totalPoints}";
            }
            catch (Exception ex)
            {
                // Errors here are only logged. boldText stays empty and the body may be partly
                // built, but the receipt still prints.
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// Chooses which kitchen printers get a ticket and builds each printer's data on the
        /// calling thread. The printing itself is queued as one task per printer.
        /// </summary>
        private static void PrintKitchenReceipts(long header_id, Dictionary<string, object> salesMetaData, Dictionary<string, string> stringFields)
        {
            try
            {
                // In print-all mode, every printer from LoadAllRecordsToList(true) gets the same
                // query with printer id 0. The enabled flag is not checked in this branch.
                if (Session.GetSessionVariable("snackRestaurantPrintAllItemsToAllPrinters") == "yes")
                {
                    List<POSSPRO_Models.PrinterSetup> allPrinters = POSSPRO_Models.PrinterSetups.LoadAllRecordsToList(true);
                    foreach (POSSPRO_Models.PrinterSetup kitchenPrinter in allPrinters)
                    {
                        {
                            DataTable DT = DBConnect.GenerateDataTable(
                                SalesPrint.GetSnackSalesReceiptSQL(header_id, 0, true, false, false, true)
                            );
                            bool modifiedItemsExist = SalesPrint.SnackSalesReceiptHasModifiedItems(header_id, 0, true, false);

                            // Each foreach iteration has its own kitchenPrinter variable, so every
                            // task prints to its own printer. The tasks have no continuation, and
                            // their errors are handled inside PrintSpecificKitchenReceipt.
                            Task.Run(() => PrintSpecificKitchenReceipt(kitchenPrinter.printerName, kitchenPrinter.description, 0, DT, salesMetaData, stringFields, modifiedItemsExist));
                        }
                    }
                }
                else
                {
                    // Otherwise, the printers come from the sale's own lines. Each printer gets
                    // only the items routed to it.
                    List<POSSPRO_Models.PrinterSetup> rewardPointsPrinters = SalesDetails.GetSnackSalesDistinctPrinters(header_id, false);
                    foreach (POSSPRO_Models.PrinterSetup kitchenPrinter in rewardPointsPrinters)
                    {
                        // Check kitchenPrinter.enabled
                        if (kitchenPrinter.enabled == "1")
                        {
                            // The third argument is true exactly when the printer id is 0, both
                            // here and in the modified-items check below.
                            DataTable DT = DBConnect.GenerateDataTable(
                                SalesPrint.GetSnackSalesReceiptSQL(header_id, kitchenPrinter.id, kitchenPrinter.id == 0, false, false, true)
                            );
                            bool modifiedItemsExist = SalesPrint.SnackSalesReceiptHasModifiedItems(header_id, kitchenPrinter.id, kitchenPrinter.id == 0, false);

                            Task.Run(() => PrintSpecificKitchenReceipt(kitchenPrinter.printerName, kitchenPrinter.description, kitchenPrinter.id, DT, salesMetaData, stringFields, modifiedItemsExist));
                        }
                        else
                        {
                            // A disabled printer produces a warning toast, and its items are not
                            // printed.
                            Message.Notify($"{kitchenPrinter.description} Disabled", "Print Disabled", ToastNotificationType.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Prints one kitchen ticket. It runs on a thread-pool task, so its errors are shown from a
        /// background thread.
        /// </summary>
        private static void PrintSpecificKitchenReceipt(string printerName, string printerDescription, long printerId, DataTable DT, Dictionary<string, object> salesMetaData, Dictionary<string, string> stringFields, bool modifiedItemsExist)
        {
            try
            {
                // When the check finds no modified items, nothing prints and nothing is reported.
                if (modifiedItemsExist)
                {
                    LocalReport report = new LocalReport();
                    ReportDataSource rptDataSrc = new ReportDataSource("DS", DT);

                    report.ReportPath = @"Reports\Transactions\Sales\SnackSalesKitchenReceipt.rdlc";
                    report.DataSources.Add(rptDataSrc);

                    PrintParameters.SendParameterToReport("company_name", Session.company.name, report);
                    PrintParameters.SendParameterToReport("order_number", salesMetaData["orderNumber"].ToString(), report);
                    PrintParameters.SendParameterToReport("notes", salesMetaData["notes"].ToString(), report);
                    // The date and time are taken when the ticket prints, not from the sale
                    // record.
                    PrintParameters.SendParameterToReport("invoice_date", UIDateTime.FormatDateAsString(DateTime.Now), report);
                    PrintParameters.SendParameterToReport("invoice_time", UIDateTime.FormatTimeAsString(DateTime.Now), report);
                    PrintParameters.SendParameterToReport("sales_salesman_name", Session.user_salesman.name, report);
                    PrintParameters.SendParameterToReport("register", Session.settings.register_number.ToString().PadLeft(3, '0'), report);
                    PrintParameters.SendParameterToReport("printer_description", printerDescription, report);
                    PrintParameters.SendParameterToReport("salesType", salesMetaData["selectedSalesType"].ToString(), report);
                    PrintParameters.SendParameterToReport("extraHeader", stringFields["extraHeader"], report);

                    // printerName comes from the printer setup, so each ticket goes straight to
                    // its own device.
                    PrintReport printer = new PrintReport();
                    printer.PrintToPrinter(report, printerName);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }
    }
}
