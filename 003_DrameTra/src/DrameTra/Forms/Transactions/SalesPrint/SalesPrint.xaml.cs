/*
 * Shows a stored sale as a reprinted receipt in a report viewer. When the window loads,
 * BindReportViewer reads the sales number and an optional reprint date from session flash
 * variables. It loads the sale header and fills the report's "DS" data table, then chooses an RDLC
 * layout and pushes named parameters into the local report: amounts per payment type, totals,
 * company and register details, reward points and footer. A loader window shows progress and is
 * closed after rendering; if anything fails, it is found by type name and closed in the catch.
 * Each handler logs exceptions and shows them in an error box instead of letting them escape.
 */
using System;
using System.Collections.Generic;

namespace DrameTra.Forms.Transactions.SalesPrint {
    
    public partial class SalesPrint : System.Windows.Window {
        
        /// <summary>
        /// If InitializeComponent throws, the error is logged and shown, and the window is left
        /// without its controls.
        /// </summary>
        public SalesPrint() {
			try {
				this.InitializeComponent();
			}
			catch (Exception ex) {
				LorroNia.Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
			}
        }

		/// <summary>
		/// The order of steps matters: Reset clears the viewer, then the data source is added and
		/// the layout path set before any parameter. LocalReport checks parameters against the
		/// loaded report definition, so they can only be set once ReportPath is assigned.
		/// </summary>
		private void BindReportViewer() {
			try {

				DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UILoader.OpenLoader(this, "Generating Report...");
				loader.SetDescription("Generating Data ...");

				// Clears the previous data sources and report definition, so binding again does
				// not leave a second "DS" source behind.
				sales_rv.Reset();

				//We'll Check if this invoice is a reprint first by checking flash variable
				string reprintViewSalesDate = LorroNia.Session.GetFlashVariable("ReprintViewSalesDate");
				// Converts the stored UI-format date to yyyy-MM-dd for the header query.
				string reprintDate = LorroNia.DateTimeHelper.ConvertStringDateTimeToString(reprintViewSalesDate, LorroNia.UIDateTime.DateFormat, "yyyy-MM-dd");


				//We'll Now Check if this is a snack restaurant installation, if yes, we'll also send reprint date
				bool isBeingReprinted = string.Empty != reprintViewSalesDate && LorroNia.Session.isSnackRestaurantInstallation;

				// The reprint flag is true only on snack installations that have a stored reprint
				// date. Convert.ToInt64 throws on a missing or non-numeric sales number, which
				// lands in the catch below.
				POSSPRO_Models.SalesHeader sales_header = POSSPRO_Models.SalesHeaders.LoadRecordBySalesNumber(Convert.ToInt64(LorroNia.Session.GetFlashVariable("ReprintViewSalesNumber")), isBeingReprinted, reprintDate);
				// Only the standard receipt query uses this discount; the snack query gets 0 and
				// all its flags set to false.
				double header_eoi_discount = POSSPRO_Models.SalesHeaders.GetSalesEOIDiscount(sales_header.id);

				// The query is chosen by installation type, and its rows become the report's
				// dataset.
				System.Data.DataTable sales_payments_print_datatable = LorroNia.DBConnect.GenerateDataTable(!LorroNia.Session.isSnackRestaurantInstallation ?
					POSSPRO_Models.SalesPrint.GetSalesReceiptSQL(sales_header.id, header_eoi_discount)
					: POSSPRO_Models.SalesPrint.GetSnackSalesReceiptSQL(sales_header.id, 0, false, false, false, false)
				);

				// The name "DS" must match the dataset name declared in the RDLC files.
				Microsoft.Reporting.WinForms.ReportDataSource report_datasource = new Microsoft.Reporting.WinForms.ReportDataSource("DS", sales_payments_print_datatable);
				sales_rv.LocalReport.DataSources.Add(report_datasource);

				// The taller layout is used only when the preference record exists (id not 0) and
				// its value is exactly "100.00". A value of "100" keeps the normal layout, and
				// snack installations ignore this preference.
				bool use100mAsHeight = false;
				POSSPRO_Models.SystemPreference receiptBigHeight = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("ReceiptPageHeightInInches");
				if (receiptBigHeight.id != 0 && receiptBigHeight.preferenceValue == "100.00")
					use100mAsHeight = true;

				// The path is relative to the working directory.
				sales_rv.LocalReport.ReportPath =
					!LorroNia.Session.isSnackRestaurantInstallation
						? (use100mAsHeight ? @"Reports\Transactions\Sales\SalesReceipt100In.rdlc" : @"Reports\Transactions\Sales\SalesReceipt.rdlc")
						: @"Reports\Transactions\Sales\SnackSalesReceipt.rdlc";

				loader.SetDescription("Generating View ...");
				sales_rv.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
				sales_rv.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
				sales_rv.ZoomPercent = 100;

				//Send Company Logo to Report View
				loader.SetDescription("Generating Image Parameters ...");
				Microsoft.Reporting.WinForms.ReportParameter logo_parameter = new Microsoft.Reporting.WinForms.ReportParameter();
				logo_parameter.Name = "image_path";
				logo_parameter.Values.Add(new Uri(LorroNia.FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri);
				// External images must be enabled, or the report will not load the logo from a
				// file URI.
				sales_rv.LocalReport.EnableExternalImages = true;
				sales_rv.LocalReport.SetParameters(logo_parameter);


				loader.SetDescription("Preparing Parameters ...");
				// Running amounts for the totals below. Each Used flag records whether a row of
				// that type was seen, so the report can get "0.00" for types that were not.
				double tips1Amount = 0;
				double tips2Amount = 0;
				double cashAmount = 0;
				double checkAmount = 0;
				double ccAmount = 0;
				double giftCardAmount = 0;
				double ccPaymentFees = 0;
				double voucherAmount = 0;
				double rewardPointsAmount = 0;
				double returningAmount = 0;
				bool cashUsed = false;
				bool checkUsed = false;
				bool ccUsed = false;
				bool ppFeesUsed = false;
				bool otherPaymentUsed = false;
				bool rewardPointsUsed = false;
				bool giftCardUsed = false;
				bool returnedUsed = false;
				bool tips1Used = false;
				bool tips2Used = false;
				List<POSSPRO_Models.SalesPayment> sales_payments = POSSPRO_Models.SalesPayments.LoadPaymentsByHeaderID(sales_header.id);

				// The authorisation number is printed only when this preference is exactly "yes";
				// otherwise the parameter gets an empty string.
				bool verifonePaymentSolutionActive = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("VerifonePaymentSolutionActive").preferenceValue == "yes";
				// Each payment row is matched by its exact type text; rows with any other type are
				// skipped. Amounts are assigned, not added, so if one type has several rows, the
				// amount of the last row is kept.
				foreach (POSSPRO_Models.SalesPayment sales_payment in sales_payments) {
					if (sales_payment.cltPaymentType == "Cash") {
						string paymentAmount = sales_payment.amountFC.ToString("N2");
						EVBEVEL.UIReportHelper.SendParameterToReport("Cash", paymentAmount, sales_rv.LocalReport);
						cashUsed = true;
						cashAmount = sales_payment.amountFC;
					}
					if (sales_payment.cltPaymentType == "Check") {
						string paymentAmount = sales_payment.amountFC.ToString("N2");
						EVBEVEL.UIReportHelper.SendParameterToReport("Check", paymentAmount, sales_rv.LocalReport);
						checkUsed = true;
						checkAmount = sales_payment.amountFC;
					}
					if (sales_payment.cltPaymentType == "Credit Card") {
						string paymentAmount = sales_payment.amountFC.ToString("N2");
						EVBEVEL.UIReportHelper.SendParameterToReport("Credit_Card", paymentAmount, sales_rv.LocalReport);
						EVBEVEL.UIReportHelper.SendParameterToReport("Credit_Card_AUTH", verifonePaymentSolutionActive ? sales_payment.cltPaymentNumber : string.Empty, sales_rv.LocalReport);
						ccUsed = true;
						ccAmount = sales_payment.amountFC;
					}


					// Processing fees rewrite the Credit_Card_AUTH text that a credit-card row
					// sends, prefixing "Including Processing Fees" and two line breaks to this
					// row's payment number.
					if (sales_payment.cltPaymentType == "Processing Fees") {
						string paymentAmount = sales_payment.amountFC.ToString("N2");
						EVBEVEL.UIReportHelper.SendParameterToReport("Credit_Card_Fees", paymentAmount, sales_rv.LocalReport);
						EVBEVEL.UIReportHelper.EditParameterInReport("Credit_Card_AUTH", verifonePaymentSolutionActive ? ("Including Processing Fees" + Environment.NewLine + Environment.NewLine + sales_payment.cltPaymentNumber) : string.Empty, sales_rv.LocalReport);
						ppFeesUsed = true;
						ccPaymentFees = sales_payment.amountFC;
					}

					if (sales_payment.cltPaymentType == "Returned") {
						string paymentAmount = sales_payment.amountFC.ToString("N2");
						EVBEVEL.UIReportHelper.SendParameterToReport("Returned", paymentAmount, sales_rv.LocalReport);
						returnedUsed = true;
						returningAmount = sales_payment.amountFC;
					}

					// Tips are printed and summed as absolute values; for example, a stored -2.50
					// becomes "2.50" and adds 2.50.
					if (sales_payment.cltPaymentType == "Tips 1") {
						string paymentAmount = Math.Abs(sales_payment.amountFC).ToString("N2");
						EVBEVEL.UIReportHelper.SendParameterToReport("Tips1", paymentAmount, sales_rv.LocalReport);
						tips1Used = true;
						tips1Amount = Math.Abs(sales_payment.amountFC);
					}

					if (sales_payment.cltPaymentType == "Tips 2") {
						string paymentAmount = Math.Abs(sales_payment.amountFC).ToString("N2");
						EVBEVEL.UIReportHelper.SendParameterToReport("Tips2", paymentAmount, sales_rv.LocalReport);
						tips2Used = true;
						tips2Amount = Math.Abs(sales_payment.amountFC);
					}

					// For these rows the bank name field holds the description, and the amount is
					// kept in voucherAmount.
					if (sales_payment.cltPaymentType == "Other Payment Type") {
						string paymentAmount = sales_payment.amountFC.ToString("N2");
						string paymentDescription = sales_payment.cltBankName;
						EVBEVEL.UIReportHelper.SendParameterToReport("Others", paymentAmount, sales_rv.LocalReport);
						EVBEVEL.UIReportHelper.SendParameterToReport("OthersDescription", paymentDescription, sales_rv.LocalReport);
						otherPaymentUsed = true;
						voucherAmount = sales_payment.amountFC;
					}

					// For reward-point rows the payment number field holds the number of points
					// spent.
					if (sales_payment.cltPaymentType == "Reward Points") {
						string paymentAmount = sales_payment.amountFC.ToString("N2");
						EVBEVEL.UIReportHelper.SendParameterToReport("RewardPointsPayment", paymentAmount, sales_rv.LocalReport);
						string paymentQuantity = sales_payment.cltPaymentNumber;
						EVBEVEL.UIReportHelper.SendParameterToReport("RewardPointsUsed", paymentQuantity, sales_rv.LocalReport);
						rewardPointsUsed = true;
						rewardPointsAmount = sales_payment.amountFC;
					}
					if (sales_payment.cltPaymentType == "Gift Card") {
						string paymentAmount = sales_payment.amountFC.ToString("N2");
						string paymentDescription = sales_payment.cltBankName;
						EVBEVEL.UIReportHelper.SendParameterToReport("GiftCards", paymentAmount, sales_rv.LocalReport);
						EVBEVEL.UIReportHelper.SendParameterToReport("GiftCardsDescription", paymentDescription, sales_rv.LocalReport);
						giftCardUsed = true;
						giftCardAmount = sales_payment.amountFC;
					}
				}

				//Set Zeros for payment modes not used
				if (!cashUsed) {
					// Every payment parameter gets a value, so types with no row are sent as zero.
					EVBEVEL.UIReportHelper.SendParameterToReport("Cash", "0.00", sales_rv.LocalReport);
				}
				if (!checkUsed) {
					EVBEVEL.UIReportHelper.SendParameterToReport("Check", "0.00", sales_rv.LocalReport);
				}
				if (!ccUsed) {
					EVBEVEL.UIReportHelper.SendParameterToReport("Credit_Card", "0.00", sales_rv.LocalReport);
				}
				if (!ppFeesUsed) {
					EVBEVEL.UIReportHelper.SendParameterToReport("Credit_Card_Fees", "0.00", sales_rv.LocalReport);
				}
				if (!otherPaymentUsed) {
					EVBEVEL.UIReportHelper.SendParameterToReport("Others", "0.00", sales_rv.LocalReport);
				}
				if (!rewardPointsUsed) {
					EVBEVEL.UIReportHelper.SendParameterToReport("RewardPointsPayment", "0.00", sales_rv.LocalReport);
					// The points count is sent as a whole number, not as a money amount.
					EVBEVEL.UIReportHelper.SendParameterToReport("RewardPointsUsed", "0", sales_rv.LocalReport);
				}
				if (!giftCardUsed) {
					EVBEVEL.UIReportHelper.SendParameterToReport("GiftCards", "0.00", sales_rv.LocalReport);
				}
				if (!returnedUsed) {
					EVBEVEL.UIReportHelper.SendParameterToReport("Returned", "0.00", sales_rv.LocalReport);
				}
				if (!tips1Used) {
					EVBEVEL.UIReportHelper.SendParameterToReport("Tips1", "0.00", sales_rv.LocalReport);
				}
				if (!tips2Used) {
					EVBEVEL.UIReportHelper.SendParameterToReport("Tips2", "0.00", sales_rv.LocalReport);
				}

				//Send Parameters to Report View
				loader.SetDescription("Generating Parameters ...");
				// image_path is sent again through the helper, with the same logo URI set above.
				EVBEVEL.UIReportHelper.SendParameterToReport("image_path", new Uri(LorroNia.FilesAndFolders.GetLogoImageFilePath()).AbsoluteUri, sales_rv.LocalReport);
				// Paddings get a "pt" suffix; for example, a setting of 12 becomes "12pt".
				EVBEVEL.UIReportHelper.SendParameterToReport("image_left_padding", LorroNia.Session.settings.receipt_logo_left_padding.ToString() + "pt", sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("footer_image_left_padding", POSSPRO_Models.SystemPreferences.LoadRecordByDescription("FooterImageLeftPadding(pt)").preferenceValue + "pt", sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("company_name", LorroNia.Session.company.name, sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("company_tax_id", LorroNia.Session.company.vatRegistrationNum, sales_rv.LocalReport);
				// The point-of-sale name is the name field of the warehouse whose id matches the
				// session's pos_id.
				EVBEVEL.UIReportHelper.SendParameterToReport("pos_name", POSSPRO_Models.Warehouses.GetFieldbyID("name", LorroNia.Session.settings.pos_id), sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("invoice_number", sales_header.mvtNumber.ToString(), sales_rv.LocalReport);
				// Order number and notes are sent only on snack installations.
				if (LorroNia.Session.isSnackRestaurantInstallation)
					EVBEVEL.UIReportHelper.SendParameterToReport("order_number", sales_header.orderNumber.ToString(), sales_rv.LocalReport); 
				if (LorroNia.Session.isSnackRestaurantInstallation)
					EVBEVEL.UIReportHelper.SendParameterToReport("notes", sales_header.notes.ToString(), sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("invoice_date", LorroNia.UIDateTime.FormatStringDashSeperatedAsDateString(sales_header.movementDate, "yyyy-MM-dd"), sales_rv.LocalReport);
				DateTime sales_created = Convert.ToDateTime(sales_header.created);
				EVBEVEL.UIReportHelper.SendParameterToReport("invoice_time", LorroNia.UIDateTime.FormatTimeAsString(sales_created), sales_rv.LocalReport);

				POSSPRO_Models.Client cash_client = POSSPRO_Models.Clients.LoadRecordByID(sales_header.cashClient_id);
				EVBEVEL.UIReportHelper.SendParameterToReport("client_name", cash_client.name, sales_rv.LocalReport);
				POSSPRO_Models.Salesman sales_person = POSSPRO_Models.Salesmen.LoadRecordByID(Convert.ToInt64(sales_header.salesman_id));
				EVBEVEL.UIReportHelper.SendParameterToReport("sales_salesman_name", sales_person.name, sales_rv.LocalReport);


				// With a sales total of 50.00, a discount of 5.00, VAT of 3.60 and Tips 1 of 2.00,
				// the total after discount is 45.00 and the general total is 50.60.
				double sales_total = POSSPRO_Models.SalesHeaders.GetSalesTotal(sales_header.id);
				EVBEVEL.UIReportHelper.SendParameterToReport("sales_payment_total", sales_total.ToString("N2"), sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("sales_payment_discount", sales_header.eoiDiscount.ToString("N2"), sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("sales_payment_tips1", tips1Amount.ToString("N2"), sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("sales_payment_total_after_discount", (sales_total - sales_header.eoiDiscount).ToString("N2"), sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("sales_payment_tax", sales_header.vat.ToString("N2"), sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("sales_payment_general_total", ((sales_total) - (sales_header.eoiDiscount) + (sales_header.vat) + tips1Amount).ToString("N2"), sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("sales_footer_message", LorroNia.Session.settings.footer_message, sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("sales_currency_code", LorroNia.Session.primary_currency.nativeDescription, sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("company_address", LorroNia.Session.settings.address_on_receipt, sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("company_phone", LorroNia.Session.settings.phone_number_on_receipt, sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("register", LorroNia.Session.settings.register_number.ToString().PadLeft(3,'0'), sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("currency", LorroNia.Session.primary_currency.nativeDescription, sales_rv.LocalReport);


				double net = 0;
				// This repeats the general-total formula; net also adds Tips 2. Unlike the other
				// amounts it is sent without "N2" formatting, so 50.60 + 1.50 prints as "52.1".
				double invoiceTotal = (sales_total) - (sales_header.eoiDiscount) + (sales_header.vat) + tips1Amount;
				net = invoiceTotal + Convert.ToDouble(tips2Amount);
				EVBEVEL.UIReportHelper.SendParameterToReport("net", net.ToString(), sales_rv.LocalReport);

				// The displayed cash is the cash amount plus the "Returned" amount.
				double cashRelatedPayments = Convert.ToDouble(cashAmount) + Convert.ToDouble(returningAmount);
				EVBEVEL.UIReportHelper.SendParameterToReport("cashDisplayed", cashRelatedPayments.ToString("N2"), sales_rv.LocalReport);

				// The total paid adds every payment type except the two tips.
				double totalPaid = cashRelatedPayments + Convert.ToDouble(checkAmount) + Convert.ToDouble(ccAmount) + Convert.ToDouble(ccPaymentFees) + Convert.ToDouble(voucherAmount) + Convert.ToDouble(giftCardAmount) + Convert.ToDouble(rewardPointsAmount);

				EVBEVEL.UIReportHelper.SendParameterToReport("totalPaid", totalPaid.ToString("N2"), sales_rv.LocalReport);

				// These values are fixed, so every receipt shown here has no barcode, carries the
				// reprint watermark and shows the " -- REPRINT -- " header, whatever
				// isBeingReprinted is.
				EVBEVEL.UIReportHelper.SendParameterToReport("show_barcode", "no", sales_rv.LocalReport);

				EVBEVEL.UIReportHelper.SendParameterToReport("showWatermark", "yes", sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("watermarkUsed", "ReprintWatermark", sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("extraHeader", " -- REPRINT -- ", sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("giftCardInfo", sales_header.giftCardInfo.Trim(), sales_rv.LocalReport);

				// EBT notes are sent only on non-snack installations and only for exactly "EBT
				// SNAP" or "EBT CASH"; otherwise the parameter is not sent.
				if (!LorroNia.Session.isSnackRestaurantInstallation)
					if (sales_header.notes == "EBT SNAP" || sales_header.notes == "EBT CASH")
						EVBEVEL.UIReportHelper.SendParameterToReport("ebtNotes", sales_header.notes, sales_rv.LocalReport);

				//Here we decide if there is any reward points to output
				string rewardPointsTitle = "";
				// The reward texts default to empty, so the report gets blanks when no transaction
				// exists or on snack installations.
				string rewardPointsBody = "";
				string rewardPointsBoldText = "";
				string rewardPointsNotes = "";
				if (!LorroNia.Session.isSnackRestaurantInstallation)
				{
					// Only the first returned transaction is shown, and the body text is always
					// empty.
					List<POSSPRO_Models.RewardPointsTransaction> transactions = POSSPRO_Models.RewardPointsTransactions.LoadRecordsByStockMvtHeaderId(sales_header.id, true);
					if (transactions != null && transactions.Count > 0)
					{
						POSSPRO_Models.RewardPointsTransaction transaction = transactions[0];
						string valueDate = LorroNia.UIDateTime.FormatStringDashSeperatedAsDateString(transaction.valueDate, "yyyy-MM-dd");
						rewardPointsTitle = "Reward Points:";
						rewardPointsBody = "";
						rewardPointsBoldText = String.Format("Current Sales Points: {0}{1}(Value Date {2})", transaction.points, Environment.NewLine, valueDate);
						rewardPointsNotes = !string.IsNullOrEmpty(transaction.notes) ? transaction.notes : "";
					}
				}

				EVBEVEL.UIReportHelper.SendParameterToReport("rewardPointsTitle", rewardPointsTitle, sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("rewardPointsBody", rewardPointsBody, sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("rewardPointsBoldText", rewardPointsBoldText, sales_rv.LocalReport);
				EVBEVEL.UIReportHelper.SendParameterToReport("rewardPointsNotes", rewardPointsNotes, sales_rv.LocalReport);


				// Footer content is sent only when the preference is exactly "yes"; any other
				// value sends "n/a" for both the image and the text.
				if (POSSPRO_Models.SystemPreferences.LoadRecordByDescription("ShowInvoiceFooter").preferenceValue == "yes") {
					//Send Footer Image
					EVBEVEL.UIReportHelper.SendParameterToReport("footerImage", new Uri(LorroNia.FilesAndFolders.GetReceiptFooterImageFilePath()).AbsoluteUri, sales_rv.LocalReport);
					EVBEVEL.UIReportHelper.SendParameterToReport("footerText", POSSPRO_Models.SystemPreferences.LoadRecordByDescription("InvoiceFooterText").preferenceValue, sales_rv.LocalReport);
				} else {
					EVBEVEL.UIReportHelper.SendParameterToReport("footerImage", "n/a", sales_rv.LocalReport);
					EVBEVEL.UIReportHelper.SendParameterToReport("footerText", "n/a", sales_rv.LocalReport);
				}

				loader.SetDescription("Generating View ...");
				// Renders the report with everything set above, then closes the loader opened at
				// the start.
				sales_rv.RefreshReport();
				EVBEVEL.UILoader.CloseLoader(this, loader);

			}
			catch (Exception ex) {
				// The local loader is out of scope here, so any open loader window is looked up by
				// its type name and closed.
				LorroNia.Log.LogError(ex);

				//Close Loader in case of Problem
				DrameTra.Forms.Loaders.Loader loader = EVBEVEL.UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader") as DrameTra.Forms.Loaders.Loader;
				if(loader != null) loader.Close();

				POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
			}
		}

		/// <summary>
		/// Closing the window is all this button does.
		/// </summary>
		private void Back_btn_Click(object sender, System.Windows.RoutedEventArgs e) {
			try {
                this.Close();
            }
            catch (Exception ex) {
				LorroNia.Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
			}
        }

		/// <summary>
		/// Binding starts on load, so the viewer control exists. BindReportViewer catches its own
		/// errors, so this catch only covers what escapes it.
		/// </summary>
		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
			try {
				BindReportViewer();
			}
			catch (Exception ex) {
				LorroNia.Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
			}
		}
    }
}
