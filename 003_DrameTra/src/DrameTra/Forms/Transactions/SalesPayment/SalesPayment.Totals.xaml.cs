/*
 * Builds and refreshes the totals side of the sales payment window. UpdateClassVariables copies
 * the sale into this window's fields and sets the EBT flags that later steps read. On regular
 * installations it copies them from static fields on the Sales window; on snack restaurant
 * installations it reads them from session flash objects. ApplyEBTFormChanges, FillDefaultValues
 * and the two combo fillers then set up the controls. CalculateTotals re-reads the tender text
 * boxes, works out what remains or must be returned, and shows the dual pricing card fee from
 * CalculateCreditCardFees, while LoadHeaderData turns the gathered fields into a SalesHeader. Each
 * method catches its own exceptions, logs them and shows an error box rather than rethrowing, so
 * callers continue with whatever state was reached.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    /// <summary>
    /// Interaction logic for SalesPayment.xaml
    /// </summary>
    public partial class SalesPayment : Window
    {
        /// <summary>
        /// Copies the current sale into this window's fields and sets IsEbtPaymentMode and
        /// OverrideEbtItemsNonTaxable. ApplyEBTFormChanges, FillDefaultValues, CalculateTotals and
        /// LoadHeaderData read these fields, so they see default values if this method has not run
        /// first.
        /// </summary>
        private void UpdateClassVariables()
        {
            try
            {
                // The flash variable is compared with the exact lowercase text "true", so any
                // other value, null included, leaves the flag false.
                skipNewSalesAfterPayment = "true" == Session.GetFlashVariable("ebtSkipNewSalesAfterPayment");
                EbtPaymentMode = Session.GetFlashVariable("ebtPaymentMode");
                // Only the modes "CASH" and "SNAP" count as EBT; any other value, null included,
                // turns EBT handling off for the whole window.
                IsEbtPaymentMode = (EbtPaymentMode == "CASH") || (EbtPaymentMode == "SNAP");
                // All three conditions must hold: EBT mode, and both stock parameters equal to
                // "1". When they do, CalculateTotals and LoadHeaderData use the EBT general total
                // and EBT tax instead of the regular ones.
                OverrideEbtItemsNonTaxable = (IsEbtPaymentMode) && ("1" == Session.stock_parameters.ebtActive) && ("1" == Session.stock_parameters.overrideEbtItemsToNonTaxable);

                // Regular installations take the sale straight from static fields of the Sales
                // window, so the values are whatever that window holds at the moment this runs.
                if (!Session.isSnackRestaurantInstallation)
                {
                    sales_payment_client_id = Forms.Transactions.Sales.Sales.sales_client_id;
                    sales_payment_total = Forms.Transactions.Sales.Sales.sales_total;
                    sales_payment_discount = Forms.Transactions.Sales.Sales.sales_discount;
                    sales_payment_tips1 = Forms.Transactions.Sales.Sales.sales_tips1;
                    sales_payment_total_after_discount = Forms.Transactions.Sales.Sales.sales_total_after_discount;
                    sales_payment_tax = Forms.Transactions.Sales.Sales.sales_tax;
                    sales_payment_tax_ebt = Forms.Transactions.Sales.Sales.sales_tax_ebt;
                    sales_payment_general_total = Forms.Transactions.Sales.Sales.sales_general_total;
                    sales_payment_general_total_ebt = Forms.Transactions.Sales.Sales.sales_general_total_ebt;
                    sales_payment_client_name = Forms.Transactions.Sales.Sales.sales_client_name;
                    sales_number = Forms.Transactions.Sales.Sales.sales_number;
                    saleslines = Forms.Transactions.Sales.Sales.saleslines;
                    listSalesDetailExtra = Forms.Transactions.Sales.Sales.listSalesDetailExtra;
                    nonScannableItemLines = Forms.Transactions.Sales.Sales.nonScannableItemLines;
                    sales_date = Forms.Transactions.Sales.Sales.sales_date;
                    sales_time = Forms.Transactions.Sales.Sales.sales_time;
                    amountAllowedNegativeToReachPayment = Forms.Transactions.Sales.Sales.amountAllowedNegativeToReachPayment;
                    salesPaymentLoyaltyCard = Forms.Transactions.Sales.Sales.salesLoyaltyCard;
                    sales_payment_notes = Forms.Transactions.Sales.Sales.sales_notes;
                    sales_payment_percentage_applied = Forms.Transactions.Sales.Sales.sales_percentage_applied;
                    sales_payment_posted_order_id = Forms.Transactions.Sales.Sales.posted_order_id;
                    logFileName = Forms.Transactions.Sales.Sales.logFileName;
                    permissions = Forms.Transactions.Sales.Sales.permissions;

                    dualPricingEnabled = Forms.Transactions.Sales.Sales.dualPricingEnabled;
                    dualPricingPercentage = Forms.Transactions.Sales.Sales.dualPricingPercentage;
                    dualPricingAmount = Forms.Transactions.Sales.Sales.dualPricingAmount;
                    dualPricingProcessingFeesAccountId = Forms.Transactions.Sales.Sales.dualPricingProcessingFeesAccountId;

                    // Only these two keys are added on this path. CalculateCreditCardFees later
                    // compares the stored isReturnMode text with "True", which is the form
                    // bool.ToString produces.
                    salesMetaData.Add("isReturnMode", Forms.Transactions.Sales.Sales.isReturnMode.ToString());
                    salesMetaData.Add("sales_payment_client_id", sales_payment_client_id);
                }
                else
                {
                    // Snack installations receive the sale as a key/value object from the session.
                    // Each Convert below throws if its stored value cannot be converted, and the
                    // catch then ends the copy part way, with the earlier fields already set.
                    salesMetaData = Session.GetFlashObject("snackSalesMetaData");
                    // Snack sales are always booked to the default cash client from settings
                    // rather than to a chosen client.
                    sales_payment_client_id = Session.settings.default_cash_client_id;
                    sales_payment_total = Convert.ToDouble(salesMetaData["salesTotal"]);
                    sales_payment_discount = Convert.ToDouble(salesMetaData["salesDiscount"]);
                    sales_payment_tips1 = Convert.ToDouble(salesMetaData["salesTips1"]);
                    sales_payment_total_after_discount = Convert.ToDouble(salesMetaData["salesTotalAfterDiscount"]);
                    sales_payment_tax = Convert.ToDouble(salesMetaData["salesTotalTax"]);
                    sales_payment_general_total = Convert.ToDouble(salesMetaData["salesGeneralTotal"]);
                    sales_payment_client_name = salesMetaData["salesClientName"].ToString();
                    sales_number = Convert.ToInt64(salesMetaData["salesNumber"]);
                    // The sales lines and extra items are cast from separate flash objects. Detail
                    // extras and non-scannable lines start empty, and the loyalty card,
                    // percentage, posted order id and negative allowance take neutral defaults.
                    saleslines = (ObservableCollection<POSSPRO_Models.SalesLine>)Session.GetFlashObject("snackSalesLines");
                    listSalesDetailExtra = new List<SalesDetailExtra>();
                    listSalesDetailExtraItem = (List<POSSPRO_Models.SalesDetailExtraItem>)Session.GetFlashObject("snackSalesLinesExtraItems");
                    nonScannableItemLines = new List<NonScannableItemLine>();
                    sales_date = salesMetaData["salesDate"].ToString();
                    sales_time = salesMetaData["salesTime"].ToString();
                    amountAllowedNegativeToReachPayment = 0.0d;
                    salesPaymentLoyaltyCard = new LoyaltyCardAllocation();
                    sales_payment_notes = salesMetaData["notes"].ToString();
                    sales_payment_percentage_applied = 0.0;
                    sales_payment_posted_order_id = 0;
                    logFileName = salesMetaData["logFileName"].ToString();
                    permissions = (List<POSSPRO_Models.UserPermission>)salesMetaData["permissions"];

                    // Dual pricing is on only when the stored text is exactly "yes"; "Yes" or
                    // "true" leave it off.
                    dualPricingEnabled = "yes" == salesMetaData["dualPricingEnabled"].ToString();
                    dualPricingPercentage = Convert.ToDouble(salesMetaData["dualPricingPercentage"]);
                    dualPricingAmount = Convert.ToDouble(salesMetaData["dualPricingAmount"]);
                    dualPricingProcessingFeesAccountId = Convert.ToInt64(salesMetaData["dualPricingProcessingFeesAccountId"]);

                    // Caches every printer setup in the metadata, then picks as the register
                    // printer the first setup whose printerType is 1. FirstOrDefault yields null
                    // when no setup matches.
                    salesMetaData["allPrinters"] = PrinterSetups.LoadAllRecordsToList();
                    salesMetaData["registerPrinter"] = ((List<PrinterSetup>)salesMetaData["allPrinters"]).Where(x => x.printerType == 1).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(),
                    "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    "OK", "", "", "",
                    true);
            }
        }

        /// <summary>
        /// Adjusts the payment buttons and captions to the EBT mode set by UpdateClassVariables and
        /// the AllowEbtSplitTender preference, which must equal "yes" to allow split tender.
        /// </summary>
        private void ApplyEBTFormChanges()
        {
            try
            {
                var splitTender = "yes" == preferences["AllowEbtSplitTender"].preferenceValue;
                var ManualEbtActive = "yes" == preferences["ManualEbtActive"].preferenceValue;
                var validEbtForSplit = ((IsEbtPaymentMode) && (splitTender));
                
                // The payment option panel stays enabled except in EBT mode without split tender.
                // For example, SNAP mode with AllowEbtSplitTender set to "no" disables the whole
                // panel.
                payment_options_sp.IsEnabled = (!IsEbtPaymentMode) || (IsEbtPaymentMode && splitTender);

                if (IsEbtPaymentMode && splitTender)
                {
                    // In EBT split tender only the more-options button stays usable, so cash and
                    // credit card cannot be picked from their direct buttons.
                    pay_with_cash_btn.IsEnabled = false;
                    pay_with_credit_Card_btn.IsEnabled = false;
                    pay_with_more_options_btn.IsEnabled = true;
                }

                // Appends the EBT mode to the terminal caption, giving for example "Verifone EBT
                // SNAP".
                verifone_process_lbl.Text = IsEbtPaymentMode ? ("Verifone EBT " + EbtPaymentMode) : "Verifone";
                ebt_balance_btn.Visibility = IsEbtPaymentMode ? (Visibility.Visible) : (Visibility.Collapsed);
                // Under EBT split tender the card amount box is relabelled as the EBT amount.
                // FillDefaultValues sets the same caption using the same rule.
                received_credit_card_lbl.Content = ((validEbtForSplit) ? ("EBT Amount ") : ("Credit Card Amount ")) + Session.primary_currency.nativeDescription;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(),
                    "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    "OK", "", "", "",
                    true);
            }
        }

        /// <summary>
        /// Returns the dual pricing fee for the given card amount, or 0.0 when dual pricing is
        /// inactive or an exception is caught. As a side effect it also rewrites
        /// refund_processing_fees_lbl on every call.
        /// </summary>
        private double CalculateCreditCardFees(double cashTotal)
        {
            double creditCardFees = 0.0;

            try
            {
                if (IsDualPricingActive())
                {
                    //check first for fixed amount 
                    if (dualPricingAmount > 0.0)
                    {
                        // A fixed fee is taken as is, rounded to cents.
                        creditCardFees = Math.Round(dualPricingAmount, 2);
                    }

                    // A positive percentage replaces any fixed fee set just above. For example,
                    // with amount 1.00, percentage 3 and a total of 20.00, the fee is
                    // Math.Round(20.00 * 3 / 100.0, 2) = 0.60, not 1.00.
                    if (dualPricingPercentage > 0.0)
                    {
                        creditCardFees = Math.Round(cashTotal * dualPricingPercentage / 100.0, 2);
                    }

                    // The refund caption is set whenever dual pricing is active, for sales and
                    // returns alike. The (bool) cast requires refundProcessingFees to hold a boxed
                    // bool, otherwise the catch handles the exception.
                    refund_processing_fees_lbl.Text = (salesMetaData.ContainsKey("refundProcessingFees") && (bool)salesMetaData["refundProcessingFees"]) ?
                        string.Format("Refunding Processing Fees {0} {1:N2}", Session.primary_currency.nativeDescription, creditCardFees) :
                        "NOT Refunding Processing Fees";

                    // In return mode the fee is kept only when refundProcessingFees is true;
                    // otherwise it drops to 0.0. For example, a 0.60 fee becomes 0.00 on a return
                    // without fee refund.
                    if (salesMetaData.ContainsKey("isReturnMode") && salesMetaData["isReturnMode"].ToString() == "True")
                    {
                        creditCardFees = (salesMetaData.ContainsKey("refundProcessingFees") && (bool)salesMetaData["refundProcessingFees"]) ? creditCardFees : 0.0;
                    }

                    //adding epsilon value to negate the effect of rounding near the 5
                    creditCardFees = Math.Round(0.00001 + creditCardFees, 2);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(this, ex.ToString(),
                    "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    "OK", "", "", "",
                    true);
            }

            return creditCardFees;
        }

        /// <summary>
        /// Puts starting values into the tender text boxes and adds the currency description to the
        /// captions. The += lines append to whatever text each label already holds, so every call
        /// extends those captions again.
        /// </summary>
        private void FillDefaultValues()
        {
            try
            {
                // Dispatcher.Invoke runs the block synchronously on the UI thread and passes its
                // exceptions back to this caller, which is how the catch below receives them.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    var splitTender = ((IsEbtPaymentMode) && ("yes" == preferences["AllowEbtSplitTender"].preferenceValue));
                    
                    // total_due_txt gets the currency prefix, because CalculateTotals only checks
                    // that it is non-blank. The other boxes get plain numbers so that
                    // StringIsNumeric accepts them.
                    total_due_lbl.Content += " " + Session.primary_currency.nativeDescription;
                    total_due_txt.Text = Session.primary_currency.nativeDescription + "0.00";
                    total_due_credit_card_txt.Text = "";
                    received_cash_lbl.Content += " " + Session.primary_currency.nativeDescription;
                    received_cash_txt.Text = "0.00";
                    received_check_lbl.Content += " " + Session.primary_currency.nativeDescription;
                    received_check_txt.Text = "0.00";
                    // Uses the same EBT split tender rule as ApplyEBTFormChanges, so either method
                    // leaves the card caption the same.
                    received_credit_card_lbl.Content = (((splitTender) ? ("EBT Amount ") : ("Credit Card Amount "))) + Session.primary_currency.nativeDescription;
                    received_credit_card_txt.Text = "0.00";
                    credit_card_fees_txt.Text = "";
                    received_others_lbl.Content += " " + Session.primary_currency.nativeDescription;
                    received_others_txt.Text = "0.00";
                    received_gift_card_lbl.Content += " " + Session.primary_currency.nativeDescription;
                    received_gift_card_txt.Text = "0.00";
                    reward_pts_to_pay_txt.Text = "0";
                    reward_pts_amount_txt.Text = "0.00";
                    total_received_lbl.Content += " " + Session.primary_currency.nativeDescription;
                    total_received_txt.Text = "0.00";
                    remaining_lbl.Content += " " + Session.primary_currency.nativeDescription;
                    remaining_txt.Text = "0.00";
                    to_return_lbl.Content += " " + Session.primary_currency.nativeDescription;
                    to_return_txt.Text = "0.00";
                    amount_returned_lbl.Content += " " + Session.primary_currency.nativeDescription;
                    amount_returned_txt.Text = "0.00";
                    tips2_lbl.Content += " " + Session.primary_currency.nativeDescription;
                    tips2_txt.Text = "0.00";
                    // Resets the posted order id to 0, replacing the value UpdateClassVariables
                    // copied if that method ran earlier.
                    sales_payment_posted_order_id = 0;
                }));
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(),
                        "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        "OK", "", "", "",
                        true);
            }
        }

        /// <summary>
        /// Loads the credit card processors into credit_card_cmb, adding the "--- Select Credit
        /// Card Processor ---" text as an extra option, and selects index 0.
        /// </summary>
        private void FillCreditCardCombo()
        {
            try
            {
                Application.Current.Dispatcher.Invoke((Action)(() => {
                    String sql = POSSPRO_Models.ScmCreditCardAccounts.GetComboSQL();
                    // The DataSet is disposed when the using block ends, after its first table's
                    // DefaultView has been bound and cardType set as the display column.
                    using (DataSet ds = LorroNia.DBConnect.GenerateComboDataset(sql, "cardType", "--- Select Credit Card Processor ---", true))
                    {
                        credit_card_cmb.ItemsSource = ds.Tables[0].DefaultView;
                        credit_card_cmb.DisplayMemberPath = ds.Tables[0].Columns["cardType"].ToString();
                        credit_card_cmb.SelectedIndex = 0;
                    }
                }));
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(),
                        "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        "OK", "", "", "",
                        true);
            }
            finally
            {
                // The database connection is closed in finally, so this runs whether the query
                // succeeded or threw.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads other payment types into other_payment_type_cmb. When storeCreditItem is set, the
        /// query is limited by the StoreCreditOtherPaymentMethod preference and is built by the
        /// variant that is given no prompt text; otherwise the "--- Select Type ---" option is
        /// added.
        /// </summary>
        private void FillOtherPaymentCombo()
        {
            try
            {
                Application.Current.Dispatcher.Invoke((Action)(() => {
                    string sql = storeCreditItem ?
                        POSSPRO_Models.PosOtherPaymentOptions.GetComboSQLStoreCredit(preferences["StoreCreditOtherPaymentMethod"].preferenceValue.ToString()) :
                        POSSPRO_Models.PosOtherPaymentOptions.GetComboSQL();

                    DataSet ds = storeCreditItem ? LorroNia.DBConnect.GenerateComboDatasetWithoutAddingExtraOption(sql) :
                        LorroNia.DBConnect.GenerateComboDataset(sql, "description", "--- Select Type ---", true);

                    other_payment_type_cmb.ItemsSource = ds.Tables[0].DefaultView;
                    other_payment_type_cmb.DisplayMemberPath = ds.Tables[0].Columns["description"].ToString();
                    // Index 0 is the first row of whichever dataset was built, so the two paths
                    // preselect different kinds of rows.
                    other_payment_type_cmb.SelectedIndex = 0;

                    // Dispose is reached only when nothing before it threw; the finally below
                    // still closes the connection.
                    ds.Dispose();
                }));
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(),
                        "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        "OK", "", "", "",
                        true);
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Recomputes total received, remaining, amount to return and the card fee text from the
        /// text boxes. Any box that StringIsNumeric rejects counts as 0. Nothing changes while
        /// CalculateTotalsAllowed is false or total_due_txt is blank, so the figures shown stay as
        /// they were.
        /// </summary>
        private void CalculateTotals()
        {
            try
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    double flt_received_cash_amount = 0.0;
                    double flt_received_credit_card_amount = 0.0;
                    double flt_received_check_amount = 0.0;
                    double flt_received_other_amount = 0.0;

                    double flt_received_gift_card_amount = 0.0;
                    double flt_received_gift_card_amount_to_use = 0.0;

                    double flt_received_amount = 0.0;
                    double general_total = 0.0;
                    double flt_remaining = 0.0;

                    double flt_to_return = 0.0;
                    double flt_amount_returned = 0.0;

                    double tips2 = 0.0;

                    // This return leaves only the lambda, but the lambda is the whole body, so no
                    // box is updated.
                    if (!CalculateTotalsAllowed)
                    {
                        //Do not auto calculate if no allowed
                        return;
                    }

                    if (String.IsNullOrEmpty(total_due_txt.Text) || String.IsNullOrWhiteSpace(total_due_txt.Text))
                    {
                        return;
                    }

                    // Each tender box is parsed the same way: text that is not numeric, including
                    // an empty box, counts as 0.00 instead of throwing.
                    if (!LorroNia.Validation.StringIsNumeric(received_cash_txt.Text))
                        flt_received_cash_amount = 0.00;
                    else
                        flt_received_cash_amount = Convert.ToDouble(received_cash_txt.Text);

                    if (!LorroNia.Validation.StringIsNumeric(received_credit_card_txt.Text))
                        flt_received_credit_card_amount = 0.00;
                    else
                        flt_received_credit_card_amount = Convert.ToDouble(received_credit_card_txt.Text);

                    if (!LorroNia.Validation.StringIsNumeric(received_check_txt.Text))
                        flt_received_check_amount = 0.00;
                    else
                        flt_received_check_amount = Convert.ToDouble(received_check_txt.Text);

                    if (!LorroNia.Validation.StringIsNumeric(received_others_txt.Text))
                        flt_received_other_amount = 0;
                    else
                        flt_received_other_amount = Convert.ToDouble(received_others_txt.Text);

                    if (!LorroNia.Validation.StringIsNumeric(received_gift_card_txt.Text))
                        flt_received_gift_card_amount = 0.00;
                    else
                        flt_received_gift_card_amount = Convert.ToDouble(received_gift_card_txt.Text);

                    var flt_loyalty_amount_to_use = 0.0;
                    if (!LorroNia.Validation.StringIsNumeric(reward_pts_amount_txt.Text))
                        flt_loyalty_amount_to_use = 0.00;
                    else
                        flt_loyalty_amount_to_use = Convert.ToDouble(reward_pts_amount_txt.Text);

                    if (!LorroNia.Validation.StringIsNumeric(amount_returned_txt.Text))
                        flt_amount_returned = 0.0;
                    else
                        flt_amount_returned = Convert.ToDouble(amount_returned_txt.Text);

                    if (!LorroNia.Validation.StringIsNumeric(tips2_txt.Text))
                        tips2 = 0.0;
                    else
                        tips2 = Convert.ToDouble(tips2_txt.Text);

                    // Amount due is the EBT or regular general total, chosen by
                    // OverrideEbtItemsNonTaxable, plus amount_returned and tips2. For example,
                    // 50.00 + 0.00 + 2.00 = 52.00.
                    var totalSalesAmount = (OverrideEbtItemsNonTaxable ? sales_payment_general_total_ebt : sales_payment_general_total) + flt_amount_returned + tips2;
                    var maxLoyaltyAmountNeeded = totalSalesAmount;

                    //verify if the loyalty to use is bigger than what was allow to use
                    if (flt_loyalty_amount_to_use > maxLoyaltyAmountNeeded)
                    {
                        // Loyalty value above the amount due is capped at the amount due and
                        // written back to the box. For example, 70.00 entered against 52.00 due
                        // shows 52.00.
                        flt_received_gift_card_amount_to_use = maxLoyaltyAmountNeeded;
                        reward_pts_amount_txt.Text = flt_received_gift_card_amount_to_use.ToString("N2");
                    }
                    else
                    {
                        flt_received_gift_card_amount_to_use = flt_loyalty_amount_to_use;
                    }

                    // flt_received_gift_card_amount_to_use holds the capped loyalty amount here,
                    // and it is added alongside the gift card box value.
                    flt_received_amount = (flt_received_cash_amount + flt_received_credit_card_amount + flt_received_check_amount + flt_received_other_amount + flt_received_gift_card_amount + flt_received_gift_card_amount_to_use);
                    // A positive result means money is still owed; a negative one means
                    // overpayment. For example, 52.00 due with 60.00 cash gives -8.00.
                    general_total = (OverrideEbtItemsNonTaxable ? sales_payment_general_total_ebt : sales_payment_general_total) + flt_amount_returned - flt_received_amount + tips2;

                    BrushConverter bc = new BrushConverter();
                    // A sale paid exactly, with general_total at 0, takes this branch: remaining
                    // shows 0.00 in red and nothing is returned.
                    if (general_total >= 0)
                    {
                        flt_remaining = general_total;

                        remaining_lbl.Foreground = Brushes.Red;
                        remaining_txt.Foreground = Brushes.Red;
                        // sales_payment_toreturn is kept in step with the displayed amount so that
                        // other code reading the field sees 0 here.
                        sales_payment_toreturn = flt_to_return = 0;
                        to_return_txt.Foreground = (Brush)bc.ConvertFrom("#FF145886");
                        to_return_lbl.Foreground = (Brush)bc.ConvertFrom("#FF145886");
                    }
                    else
                    {
                        flt_remaining = 0.0;

                        remaining_txt.Foreground = (Brush)bc.ConvertFrom("#FF145886");
                        remaining_lbl.Foreground = (Brush)bc.ConvertFrom("#FF145886");
                        // Overpayment becomes the amount to return, for example 8.00 from -8.00,
                        // and remaining is shown as 0.00.
                        sales_payment_toreturn = flt_to_return = Math.Abs(general_total);

                        // When loyalty was used, the amount to return is limited to what came from
                        // other tenders, so loyalty value is not paid out as change. For example,
                        // 60.00 received with 20.00 loyalty gives a limit of 40.00, and 8.00 stays
                        // 8.00.
                        if (flt_received_gift_card_amount_to_use > 0.0)
                        {
                            double maxToReturn = flt_received_amount - flt_received_gift_card_amount_to_use;
                            if (flt_to_return > maxToReturn)
                            {
                                flt_to_return = maxToReturn;
                                sales_payment_toreturn = flt_to_return;
                            }
                        }

                        to_return_txt.Foreground = Brushes.Red;
                        to_return_lbl.Foreground = Brushes.Red;
                    }

                    total_received_txt.Text = flt_received_amount.ToString("N2");
                    remaining_txt.Text = flt_remaining.ToString("N2");
                    to_return_txt.Text = flt_to_return.ToString("N2");
                    // CalculateCreditCardFees is called twice with the same card amount, once for
                    // the fee and once for the card total, and each call also rewrites the refund
                    // caption. For example, a 20.00 card amount at 3 percent shows a fee of 0.60
                    // and a total of 20.60.
                    credit_card_fees_txt.Text = "+ " + Session.primary_currency.nativeDescription + " " + CalculateCreditCardFees(flt_received_credit_card_amount).ToString("N2")
                                              + " Fee = " + Session.primary_currency.nativeDescription + " " + (flt_received_credit_card_amount + CalculateCreditCardFees(flt_received_credit_card_amount)).ToString("N2")
                                              + " (Credit Card)";
                    // Runs inside the same UI thread block, after all figures are written.
                    DisablePaymentSolutionButtonsIfPaymentCharged();
                }));
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(),
                        "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        "OK", "", "", "",
                        true);
            }
        }

        /// <summary>
        /// Builds the SalesHeader for the current sale from session settings, the client and the
        /// fields copied by UpdateClassVariables. When an exception is caught it shows the error
        /// and returns a new, unfilled SalesHeader rather than null.
        /// </summary>
        private POSSPRO_Models.SalesHeader LoadHeaderData()
        {
            try
            {
                POSSPRO_Models.SalesHeader curr_sales_header = new POSSPRO_Models.SalesHeader();

                Application.Current.Dispatcher.Invoke((Action)(() => {
                    // A client from another company is replaced by the default cash client.
                    // cash_group is then loaded by that client's client_id, so the header's
                    // client_id comes from cash_group while cashClient_id stays the cash client.
                    if (client.company_id != Session.company.id)
                    {
                        sales_payment_client_id = Session.settings.default_cash_client_id;
                        client = POSSPRO_Models.Clients.LoadRecordByID(sales_payment_client_id);
                        cash_group = POSSPRO_Models.Clients.LoadRecordByID(Convert.ToInt64(client.client_id));
                    }

                    curr_sales_header.company_id = Session.company.id;
                    curr_sales_header.currency_id = cash_group.currency_id;
                    curr_sales_header.client_id = cash_group.id;
                    curr_sales_header.user_id = Session.user_profile.user_id;
                    // Both created and movementDate use the clock at the time of this call, not
                    // sales_date or sales_time.
                    curr_sales_header.created = LorroNia.ToDBDateTime.FormatDateTimeAsString(DateTime.Now);
                    // Type, payment mode, export, taxable, posCashSales and toSync are fixed
                    // values on every header built here.
                    curr_sales_header.type = "I";
                    curr_sales_header.mvtNumber = sales_number;
                    curr_sales_header.movementDate = LorroNia.ToDBDateTime.FormatDateAsString(DateTime.Now);
                    curr_sales_header.eoiDiscount = sales_payment_discount;
                    // VAT follows the same EBT override as the totals in CalculateTotals, so the
                    // stored tax matches the amount charged.
                    curr_sales_header.vat = OverrideEbtItemsNonTaxable ? sales_payment_tax_ebt : sales_payment_tax;
                    curr_sales_header.modeOfPay = "Cash";
                    curr_sales_header.export = "No";
                    curr_sales_header.posWarehouse_id = Session.settings.pos_id;
                    curr_sales_header.cashClient_id = sales_payment_client_id;
                    curr_sales_header.salesman_id = Session.user_salesman.id;
                    curr_sales_header.salesAcc_id = LorroNia.Config.salesAcc_id;
                    // A null client limit is stored as 0; overLimitAmount is converted with
                    // Convert.ToInt64.
                    curr_sales_header.clientLimit = client.limit == null ? 0 : Convert.ToDouble(client.limit);
                    curr_sales_header.clientOverLimit = Convert.ToInt64(client.overLimitAmount);
                    curr_sales_header.taxable = "Yes";
                    curr_sales_header.shift_id = Session.current_shift.id;
                    curr_sales_header.register_number = Session.settings.register_number;
                    curr_sales_header.posCashSales = "1";
                    curr_sales_header.toSync = "1";
                    curr_sales_header.notes = GetHeaderNotes(saleslines);
                    // Snack headers also carry the order number and sales type. modified is "1"
                    // only when the sale was both restored and modified, so a restored but
                    // unchanged sale stores "0".
                    if (Session.isSnackRestaurantInstallation)
                    {
                        curr_sales_header.orderNumber = Convert.ToInt64(salesMetaData["orderNumber"]);
                        curr_sales_header.vatSuppNb = salesMetaData["selectedSalesType"].ToString();
                        var salesRestored = (bool)salesMetaData["salesRestored"];
                        var salesModified = (bool)salesMetaData["salesModified"];
                        var salesAreModified = salesRestored && salesModified;
                        curr_sales_header.modified = salesAreModified ? "1" : "0";
                    }
                }));

                // Because Dispatcher.Invoke is synchronous, the header is fully filled by the time
                // it is returned.
                return curr_sales_header;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(),
                            "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error,
                            "OK", "", "", "",
                            true);

                return new POSSPRO_Models.SalesHeader();
            }
        }
    }
}
