/*
 * Turns the cart lines and the tender boxes of the sales payment window into records to save, and
 * keeps those boxes consistent while the cashier types. LoadDetailData and
 * LoadDetailDataNonScannable each map one cart line to a detail record inside a UI dispatcher
 * call. They read window state such as sales_payment_discount, sales_payment_total, the EBT flags
 * and the loyalty card. LoadPaymentData builds one payment row for a tender and picks its ledger
 * account from the tender-type string. TextChanged handlers log each edit and call
 * CalculateTotals, GotFocus handlers store the box in LastFocusedControl, and LostFocus handlers
 * reformat the amounts; in EBT split-tender mode the cash and credit card boxes fill each other.
 * Every method catches its own exceptions, logs them and shows an error dialog, then returns an
 * empty record or false instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using POSSPRO_Models;
using LorroNia;
using System.Data;
using System.Reflection;
using POSSPRO_Notifications;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    /// <summary>
    /// Interaction logic for SalesPayment.xaml
    /// </summary>
    public partial class SalesPayment : Window
    {
        /// <summary>
        /// Load the sales detail data
        /// </summary>
        /// <param name="salesline"></param>
        /// <param name="header_id"></param>
        /// <returns></returns>
        private SalesDetail LoadDetailData(SalesLine salesline, long header_id)
        {
            // On any failure, including a non-numeric ItemID, WAREHOUSEID or price string that
            // makes Convert throw, the catch below returns a blank SalesDetail, so callers always
            // get a record and never an exception.
            try
            {
                SalesDetail salesdetail = new SalesDetail();
                // Invoke runs the lambda synchronously on the UI thread, so the method can be
                // called from a worker thread and still read window fields. salesdetail is
                // captured and fully filled before Invoke returns, which is why the return after
                // it sees a complete record.
                App.Current.Dispatcher.Invoke(() =>
                {
                    salesdetail.header_id = header_id;
                    salesdetail.company_id = Session.company.id;
                    salesdetail.item_id = Convert.ToInt64(salesline.ItemID);

                    // A line warehouse of "0" falls back to the session's default warehouse; any
                    // other value must parse as a long or Convert throws into the catch.
                    if (salesline.WAREHOUSEID != "0")
                    {
                        salesdetail.warehouse_id = Convert.ToInt64(salesline.WAREHOUSEID);
                    }
                    else
                    {
                        salesdetail.warehouse_id = Session.settings.warehouse_id;
                    }

                    // Same rule as the warehouse: a zone of "0" takes the session default zone.
                    if (salesline.ZONEID != "0")
                    {
                        salesdetail.zone_id = Convert.ToInt64(salesline.ZONEID);
                    }
                    else
                    {
                        salesdetail.zone_id = Session.settings.zone_id;
                    }

                    // Every detail built here carries inOut -1, whatever the line holds.
                    salesdetail.inOut = -1;
                    salesdetail.qty = Convert.ToDouble(salesline.QTY);
                    // The one line price UP is written unchanged to all three currency price
                    // fields; no exchange rate is applied.
                    salesdetail.unitPriceFC = Convert.ToDouble(salesline.UP);
                    salesdetail.unitPriceLC = Convert.ToDouble(salesline.UP);
                    salesdetail.unitPriceSC = Convert.ToDouble(salesline.UP);
                    // Unlike the price, the average cost comes from the line separately for each
                    // currency.
                    salesdetail.costPriceFC = Convert.ToDouble(salesline.AvCostPriceFc);
                    salesdetail.costPriceLC = Convert.ToDouble(salesline.AvCostPriceLc);
                    salesdetail.costPriceSC = Convert.ToDouble(salesline.AvCostPriceSc);
                    // disc1 and disc2 start at zero so that any branch below that does not set
                    // them leaves them at no discount.
                    salesdetail.discRate = 0;
                    salesdetail.disc1 = 0;
                    salesdetail.disc2 = 0;

                    // A line discount in the range (0, 100] becomes disc1, and the sale-level
                    // discount is added as disc2, a percent of the sale total. Example: line
                    // discount 10, sales_payment_discount 5 and sales_payment_total 50 give disc1
                    // 10 and disc2 100 * 5 / 50 = 10.
                    if (Convert.ToDouble(salesline.Discount) > 0 && Convert.ToDouble(salesline.Discount) <= 100)
                    {
                        salesdetail.disc1 = Convert.ToDouble(salesline.Discount);
                        // A line discount of exactly 100 skips the ratio. When a sale-level
                        // discount exists, disc2 becomes the tiny nonzero 0.0000001 instead, and
                        // calculatedDisc stays 0 either way because (1 - 100/100) is 0.
                        if (Convert.ToDouble(salesline.Discount) != 100)
                        {
                            // A zero total would make the ratio divide by zero, which gives NaN or
                            // Infinity for doubles, so disc2 is held at 0 instead.
                            if (sales_payment_total == 0)
                            {
                                salesdetail.disc2 = 0;
                            }
                            else
                            {
                                salesdetail.disc2 = 100 * (sales_payment_discount / sales_payment_total);
                            }
                        }
                        else if (0 != sales_payment_discount)
                        {
                            salesdetail.disc2 = 0.0000001;
                        }
                    }
                    else
                    {
                        // When the line discount is zero, negative or above 100, it is ignored and
                        // the sale-level discount becomes disc1. Example: discount 5 on a total of
                        // 200 gives disc1 2.5. With a zero total, disc1 stays 0.
                        if (sales_payment_total != 0)
                        {
                            salesdetail.disc1 = 100 * (sales_payment_discount / sales_payment_total);
                        }
                    }

                    // Only disc1 and disc2 are ever filled here; disc3 to disc10 are always zero
                    // for these lines.
                    salesdetail.disc3 = 0;
                    salesdetail.disc4 = 0;
                    salesdetail.disc5 = 0;
                    salesdetail.disc6 = 0;
                    salesdetail.disc7 = 0;
                    salesdetail.disc8 = 0;
                    salesdetail.disc9 = 0;
                    salesdetail.disc10 = 0;
                    // calculatedDisc is the price multiplier that stacks the two percents.
                    // Example: disc1 10 and disc2 10 give 0.9 * 0.9 = 0.81. A 100 percent line
                    // discount gives 0.
                    salesdetail.calculatedDisc = (1 - salesdetail.disc1 / 100) * (1 - salesdetail.disc2 / 100);
                    salesdetail.origCalcDisc = 0;

                    // VAT is zeroed only when all three hold: the window is in EBT payment mode,
                    // the override flag is set, and the line's IsEbt is the string "1". Otherwise
                    // the line's own VATRate is used.
                    salesdetail.vatRate = IsEbtPaymentMode && OverrideEbtItemsNonTaxable && salesline.IsEbt == "1" ? 0 : Convert.ToDouble(salesline.VATRate);

                    salesdetail.batch = Config.default_batch;
                    salesdetail.batchInput = Config.default_batch_input;
                    salesdetail.giftCardNumber = salesline.GiftCardNumber;
                    salesdetail.bundleNumber = salesline.BundleNumber;
                    salesdetail.bundleName = salesline.BundleName;
                    // An empty RELATEDTO or one of "0" leaves relatedTo at its default.
                    if (!string.IsNullOrEmpty(salesline.RELATEDTO) && salesline.RELATEDTO != "0")
                    {
                        salesdetail.relatedTo = Convert.ToInt64(salesline.RELATEDTO);
                    }
                    // The loyalty card number is copied only when the window's loyalty card has a
                    // nonzero id.
                    if (!string.IsNullOrEmpty(salesPaymentLoyaltyCard.id.ToString()) && salesPaymentLoyaltyCard.id != 0)
                    {
                        salesdetail.loyaltyCardNumber = salesPaymentLoyaltyCard.cardNbr;
                    }
                    // mainLineNbr is set only for non-empty text, which must parse as a long.
                    if (salesline.MainLineNbr != null && !(String.IsNullOrEmpty(salesline.MainLineNbr)))
                    {
                        salesdetail.mainLineNbr = Convert.ToInt64(salesline.MainLineNbr);
                    }
                    salesdetail.hasChanges = salesline.HASCHANGES;
                });
                return salesdetail;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                // The blank record returned on error has default ids and amounts; callers cannot
                // tell it apart from a real line by its type alone.
                return new SalesDetail();
            }
        }

        /// <summary>
        /// Maps a line for an item without a scan code into its own detail type; unlike
        /// LoadDetailData it sets no discounts, warehouse or cost.
        /// </summary>
        private SalesDetailNonScannableItem LoadDetailDataNonScannable(NonScannableItemLine nonScannableItemLine, long header_id)
        {
            try
            {
                // A null line returns a blank record at once, with no log entry and no dialog.
                if(nonScannableItemLine == null)
                    return new SalesDetailNonScannableItem();

                // The catalog lookup runs before the dispatcher call, so the database read stays
                // on the calling thread and only the field copies run on the UI thread.
                Item item = Items.LoadRecordByID(Convert.ToInt64(nonScannableItemLine.item_id));
                SalesDetailNonScannableItem salesDetailNonScannable = new SalesDetailNonScannableItem();
                App.Current.Dispatcher.Invoke(() =>
                {
                    salesDetailNonScannable.header_id = header_id;
                    salesDetailNonScannable.company_id = Session.company.id;
                    salesDetailNonScannable.item_id = Convert.ToInt64(nonScannableItemLine.item_id);
                    salesDetailNonScannable.itemCode = nonScannableItemLine.UPC;
                    salesDetailNonScannable.description = nonScannableItemLine.description;

                    salesDetailNonScannable.qty = nonScannableItemLine.qty;
                    // Only the local-currency price is set for these lines.
                    salesDetailNonScannable.unitPriceLC = nonScannableItemLine.up;
                    // The VAT rate comes from the catalog item rather than from the line, and is 0
                    // when the lookup returns null.
                    salesDetailNonScannable.vatRate = item?.vatRate ?? 0;
                    salesDetailNonScannable.notes = nonScannableItemLine.notes;
                    salesDetailNonScannable.mainLineNbr = nonScannableItemLine.mainLineNbr;
                });
                return salesDetailNonScannable;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return new SalesDetailNonScannableItem();
            }
        }

        /// <summary>
        /// Load the payment data
        /// </summary>
        /// <param name="header_id"></param>
        /// <param name="amount"></param>
        /// <param name="cltPaymentType"></param>
        /// <param name="cltPaymentNumber"></param>
        /// <param name="cltBankName"></param>
        /// <returns></returns>
        private POSSPRO_Models.SalesPayment LoadPaymentData(long header_id, double amount, string cltPaymentType, string cltPaymentNumber, string cltBankName, long paymentId = 0)
        {
            try
            {
                // The one amount is copied into all three currency fields; account_id is filled
                // below from the tender type.
                POSSPRO_Models.SalesPayment salespayment = new POSSPRO_Models.SalesPayment
                {
                    company_id = Session.company.id,
                    stock_mvtheader_id = header_id,
                    amountFC = amount,
                    amountSC = amount,
                    amountLC = amount,
                    cltPaymentType = cltPaymentType,
                    cltPaymentNumber = cltPaymentNumber,
                    cltBankName = cltBankName
                };

                // The tender type is matched by exact, case-sensitive string compare; Cash, Check,
                // Tips 1 and Tips 2 each read their account from the POS payment settings for this
                // company, POS and register.
                if (cltPaymentType == "Cash")
                {
                    salespayment.account_id = POSPaySettings.LoadRecordByDescription(Session.company.id, Session.settings.pos_id, Session.settings.register_number, "Cash").account_id;
                }
                else if (cltPaymentType == "Check")
                {
                    salespayment.account_id = POSPaySettings.LoadRecordByDescription(Session.company.id, Session.settings.pos_id, Session.settings.register_number, "Check").account_id;
                }
                else if (cltPaymentType == "Gift Card")
                {
                    // Gift card payments use the account stored in the window's giftCardAccountId
                    // field.
                    salespayment.account_id = giftCardAccountId;
                }
                else if (cltPaymentType == "Tips 1")
                {
                    salespayment.account_id = POSPaySettings.LoadRecordByDescription(Session.company.id, Session.settings.pos_id, Session.settings.register_number, "Tips 1").account_id;
                }
                else if (cltPaymentType == "Tips 2")
                {
                    salespayment.account_id = POSPaySettings.LoadRecordByDescription(Session.company.id, Session.settings.pos_id, Session.settings.register_number, "Tips 2").account_id;
                }
                else if (cltPaymentType == "Returned")
                {
                    salespayment.account_id = POSPaySettings.LoadRecordByDescription(Session.company.id, Session.settings.pos_id, Session.settings.register_number, "Cash").account_id;
                }
                else if (cltPaymentType == "Credit Card")
                {
                    // Credit card rows take their account from creditCardLine, and its cardType
                    // replaces the cltBankName passed in.
                    salespayment.account_id = creditCardLine.account_id;
                    salespayment.cltBankName = creditCardLine.cardType;
                    // paymentId defaults to 0, which leaves the row without a link to a card
                    // payment.
                    if (paymentId != 0)
                    {
                        salespayment.credit_card_payment_id = paymentId;
                    }
                }
                else if (cltPaymentType == "Processing Fees")
                {
                    // Processing fees use the dual-pricing fee account and a fixed bank name, and
                    // may be linked to a card payment like a credit card row.
                    salespayment.account_id = dualPricingProcessingFeesAccountId;
                    salespayment.cltBankName = "Processing Fees";
                    if (paymentId != 0)
                    {
                        salespayment.credit_card_payment_id = paymentId;
                    }
                }
                else if (cltPaymentType == "Reward Points")
                {
                    // The reward-points account is read from a system preference. A missing
                    // record, an empty value or text that TryParse rejects all leave the account
                    // at 0, since TryParse writes 0 on failure.
                    SystemPreference rewardPointsPaymentAccountNumber = SystemPreferences.LoadRecordByDescription("rewardPointsPaymentAccountNumber");
                    long rewardPointsPaymentAccountNumberValue = 0;
                    if (rewardPointsPaymentAccountNumber.id > 0 && !string.IsNullOrEmpty(rewardPointsPaymentAccountNumber.preferenceValue))
                    {
                        Int64.TryParse(rewardPointsPaymentAccountNumber.preferenceValue, out rewardPointsPaymentAccountNumberValue);
                    }
                    salespayment.account_id = rewardPointsPaymentAccountNumberValue;
                }
                else
                {
                    // Any other type string is treated as an other-tender payment and reads the
                    // row selected in other_payment_type_cmb. With nothing selected, reading Row
                    // throws, and the catch returns a blank payment.
                    DataRow payment_type = ((DataRowView)other_payment_type_cmb.SelectedItem).Row;

                    // The selected row's "id" column is the key into the other payment options,
                    // whose account_id is used.
                    salespayment.account_id = PosOtherPaymentOptions.LoadRecordByID(Convert.ToInt64(payment_type["id"])).account_id;
                }

                return salespayment;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return new POSSPRO_Models.SalesPayment();
            }
        }

        /// <summary>
        /// Check if return is validated
        /// </summary>
        /// <returns></returns>
        private bool IsReturnAndRemainingValidated()
        {
            try
            {
                // The payment is rejected when more is still owed than the configured allowance.
                // Example: an allowance of 0.05 and a remaining of 0.10 fail. Text that cannot
                // convert throws, and the catch also returns false.
                if (Convert.ToDouble(remaining_txt.Text) > Config.allowable_sales_payment_difference)
                {
                    Message.Notify("Remaining (" + remaining_txt.Text + ") not allowed to be greater than " + Config.allowable_sales_payment_difference.ToString("N2"), "Warning", ToastNotificationType.Warning);
                    return false;
                }

                // For store-credit or correction sales, at least one of cash, credit card, gift
                // card or others must be nonzero. Check and tips amounts are not counted in this
                // test.
                if ((storeCreditItem || correctionItem)
                    && Convert.ToDouble(received_others_txt.Text) == 0
                    && Convert.ToDouble(received_cash_txt.Text) == 0
                    && Convert.ToDouble(received_credit_card_txt.Text) == 0
                    && Convert.ToDouble(received_gift_card_txt.Text) == 0
                    )
                {
                    Message.Notify("Payment Amounts Not Filled", "Warning", ToastNotificationType.Warning);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                //If error
                return false;
            }
        }

        /// <summary>
        /// Update the cash received
        /// </summary>
        /// <param name="amount"></param>
        public void UpdateCashReceived(double amount)
        {
            try
            {
                // N2 writes two decimals with the current culture's group separators.
                received_cash_txt.Text = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Update the amount returned
        /// </summary>
        /// <param name="amount"></param>
        public void UpdateReturned(double amount)
        {
            try
            {
                // Sets the change box in the same two-decimal format.
                amount_returned_txt.Text = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Update the tips 2
        /// </summary>
        /// <param name="amount"></param>
        public void UpdateTips2(double amount)
        {
            try
            {
                // Sets the second tips box in the same two-decimal format.
                tips2_txt.Text = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void UpdateGiftCard(double amount)
        {
            try
            {
                // Sets the gift card received box in the same two-decimal format.
                received_gift_card_txt.Text = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Closing the window here saves nothing.
        /// </summary>
        private void Sales_payment_back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// TextChanged fires on every keystroke, and on every programmatic assignment such as the
        /// ones in the LostFocus handlers, so each change is logged and totals are recalculated.
        /// </summary>
        private void Received_cash_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LogPayment("Received Cash Changed to:" + received_cash_txt.Text, true);

                CalculateTotals();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Received_check_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LogPayment("Received Check Changed to:" + received_check_txt.Text, true);

                // Totals are recalculated before the numeric check, so the check number box state
                // below is only updated for text that StringIsNumeric accepts.
                CalculateTotals();

                // Partial or non-numeric text is skipped, so Convert cannot throw. The check
                // number box is disabled while the check amount is zero and enabled for any other
                // number.
                if (LorroNia.Validation.StringIsNumeric(received_check_txt.Text))
                {
                    if (Convert.ToDouble(received_check_txt.Text) == 0)
                    {
                        EVBEVEL.UITextBoxHelper.DisableTextBox(check_number_txt, true);
                    }
                    else
                    {
                        EVBEVEL.UITextBoxHelper.EnableTextBox(check_number_txt);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Received_credit_card_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LogPayment("Received Credit Card Changed to:" + received_credit_card_txt.Text, true);

                CalculateTotals();

                // The credit card buttons are refreshed after CalculateTotals, so they see the new
                // totals.
                EnableOrDisabledCreditCardButtons();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Received_others_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LogPayment("Received Others Changed to:" + received_others_txt.Text, true);

                CalculateTotals();

                // other_payment_type_cmb is the combo that LoadPaymentData reads for other
                // tenders; it is enabled only while the others amount is a nonzero number.
                if (LorroNia.Validation.StringIsNumeric(received_others_txt.Text))
                {
                    if (Convert.ToDouble(received_others_txt.Text) == 0)
                    {
                        EVBEVEL.UIComboBoxHelper.DisableComboBox(other_payment_type_cmb);
                    }
                    else
                    {
                        EVBEVEL.UIComboBoxHelper.EnableComboBox(other_payment_type_cmb);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Amount_returned_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LogPayment("Amount Returned Changed to:" + amount_returned_txt.Text, true);

                CalculateTotals();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Tips2_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LogPayment("Tips 2 Changed to:" + tips2_txt.Text, true);

                CalculateTotals();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Each GotFocus handler stores the focused box in the shared LastFocusedControl field;
        /// `as` yields null when the sender is not a TextBox.
        /// </summary>
        private void Received_cash_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                LastFocusedControl = sender as TextBox;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Received_check_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                LastFocusedControl = sender as TextBox;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Received_credit_card_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                LastFocusedControl = sender as TextBox;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Received_others_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                LastFocusedControl = sender as TextBox;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Amount_returned_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                LastFocusedControl = sender as TextBox;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Check_number_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                LastFocusedControl = sender as TextBox;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Authorization_number_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                LastFocusedControl = sender as TextBox;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Card_type_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                LastFocusedControl = sender as TextBox;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Tips2_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                LastFocusedControl = sender as TextBox;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Split-tender mode needs EBT payment mode and an AllowEbtSplitTender preference of
        /// exactly lowercase "yes". In that mode, leaving the cash box sets the credit card box to
        /// the rest of the total.
        /// </summary>
        private void Received_cash_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var ebtAndSplitTendersSettingEnabled = (IsEbtPaymentMode && "yes" == preferences["AllowEbtSplitTender"].preferenceValue);
                if (ebtAndSplitTendersSettingEnabled)
                {
                    // 1. read input
                    // 2. validate input
                    //    1.1 if not valid then reset and display message
                    // 3. if valid, calculate the other and set the other one
                    string fieldValueToValidate = received_cash_txt.Text;
                    double inputValueFromUser;
                    var canConvert = double.TryParse(fieldValueToValidate, out inputValueFromUser);
                    if (canConvert)
                    {
                        // The cap is the EBT total when EBT items are made non-taxable, otherwise
                        // the general total. Example: a total of 40 and cash of 15 set credit card
                        // to 25.00.
                        double maxAllowedValue = OverrideEbtItemsNonTaxable ? sales_payment_general_total_ebt : sales_payment_general_total;
                        // An amount over the cap clears both tender boxes to 0.00 rather than
                        // clamping either one.
                        if (inputValueFromUser > maxAllowedValue)
                        {
                            received_credit_card_txt.Text = "0.00";
                            received_cash_txt.Text = "0.00";
                            Message.Notify("Please fill an amount less than the Total", "Not Valid", ToastNotificationType.Warning);
                        }
                        else
                        {
                            double valueToSetInTheOtherField = maxAllowedValue - inputValueFromUser;
                            received_credit_card_txt.Text = valueToSetInTheOtherField.ToString("N2");
                        }
                    }
                    else
                    {
                        //remove the last char entered
                        if (!string.IsNullOrEmpty(fieldValueToValidate))
                        {
                            // Unparsable text loses only its last character. Example: "12a"
                            // becomes "12"; for "1a2" the shortened "1a" is passed on to the final
                            // normalization below.
                            received_cash_txt.Text = fieldValueToValidate.Substring(0, fieldValueToValidate.Length - 1);
                            received_cash_txt.CaretIndex = fieldValueToValidate.Length;
                        }

                        Message.Notify("Please fill a valid numeric value for the amount", "Not Valid", ToastNotificationType.Warning);
                    }
                }

                // This final step runs in every mode: non-numeric or negative cash becomes 0.00,
                // and anything else is reformatted by FormatNumber.
                if (!LorroNia.Validation.StringIsNumeric(received_cash_txt.Text) || Convert.ToDouble(received_cash_txt.Text) < 0)
                    received_cash_txt.Text = "0.00";
                else
                    received_cash_txt.Text = Formatting.FormatNumber(received_cash_txt.Text);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Received_check_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The check amount gets the same normalization: non-numeric or negative becomes
                // 0.00, and valid text is reformatted.
                if (!LorroNia.Validation.StringIsNumeric(received_check_txt.Text) || Convert.ToDouble(received_check_txt.Text) < 0)
                {
                    received_check_txt.Text = "0.00";
                }
                else
                {
                    received_check_txt.Text = Formatting.FormatNumber(received_check_txt.Text);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Received_credit_card_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirror of the cash handler. In split-tender mode the credit card amount sets the
                // cash box to the rest of the EBT or general total, and over-cap or unparsable
                // input is handled the same way.
                var ebtAndSplitTendersSettingEnabled = (IsEbtPaymentMode && "yes" == preferences["AllowEbtSplitTender"].preferenceValue);
                if (ebtAndSplitTendersSettingEnabled)
                {
                    // 1. read input
                    // 2. validate input
                    //    1.1 if not valid then reset and display message
                    // 3. if valid, calculate the other and set the other one
                    string fieldValueToValidate = received_credit_card_txt.Text;
                    double inputValueFromUser;
                    var canConvert = double.TryParse(fieldValueToValidate, out inputValueFromUser);
                    if (canConvert)
                    {
                        double maxAllowedValue = OverrideEbtItemsNonTaxable ? sales_payment_general_total_ebt : sales_payment_general_total;
                        if (inputValueFromUser > maxAllowedValue)
                        {
                            received_credit_card_txt.Text = "0.00";
                            received_cash_txt.Text = "0.00";
                            Message.Notify("Please fill an amount less than the Total", "Not Valid", ToastNotificationType.Warning);
                        }
                        else
                        {
                            double valueToSetInTheOtherField = maxAllowedValue - inputValueFromUser;
                            // Example: a total of 40 and a credit card amount of 30 set cash to
                            // 10.00.
                            received_cash_txt.Text = valueToSetInTheOtherField.ToString("N2");
                        }
                    }
                    else
                    {
                        //remove the last char entered
                        if (!string.IsNullOrEmpty(fieldValueToValidate))
                        {
                            received_credit_card_txt.Text = fieldValueToValidate.Substring(0, fieldValueToValidate.Length - 1);
                            received_credit_card_txt.CaretIndex = fieldValueToValidate.Length;
                        }

                        Message.Notify("Please fill a valid numeric value for the amount", "Not Valid", ToastNotificationType.Warning);
                    }
                }

                // Only non-numeric text is reset to 0.00 here; unlike the cash and check handlers,
                // a negative amount is kept and reformatted.
                if (!LorroNia.Validation.StringIsNumeric(received_credit_card_txt.Text))
                    received_credit_card_txt.Text = "0.00";
                else
                {
                    received_credit_card_txt.Text = Formatting.FormatNumber(received_credit_card_txt.Text);
                    double receivedTxt = Convert.ToDouble(received_credit_card_txt.Text);
                    // The fee label is rebuilt from the formatted amount, calling
                    // CalculateCreditCardFees once for the fee and again for the sum. Example:
                    // 100.00 with a fee of 3.00 reads "+ <currency> 3.00 Fee = <currency> 103.00
                    // (Credit Card)", where <currency> is the primary currency's native
                    // description.
                    credit_card_fees_txt.Text = "+ " + Session.primary_currency.nativeDescription + " " + CalculateCreditCardFees(receivedTxt).ToString("N2") + " Fee = " + Session.primary_currency.nativeDescription + " " + (receivedTxt + CalculateCreditCardFees(receivedTxt)).ToString("N2") + " (Credit Card)";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Received_others_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The others amount is reset only when it is non-numeric; otherwise it is
                // reformatted, and negative values are kept.
                if (!LorroNia.Validation.StringIsNumeric(received_others_txt.Text))
                {
                    received_others_txt.Text = "0.00";
                }
                else
                {
                    received_others_txt.Text = Formatting.FormatNumber(received_others_txt.Text);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
