/*
 * Runs the window for selling a new gift card: the cashier scans or types a card number and an
 * amount, and the card is added as a line to the window that opened this one. Typing in the number
 * field is timed by the KeyUp handler, and the LostFocus check uses that timing to clear input
 * that looks hand-typed unless a preference or a manager permission allows it. Save checks both
 * fields and looks for duplicate sales locally and then online before passing the card to the
 * owner and closing. A separate button fetches a card's balance online and shows it in a label.
 */
using FontAwesome.WPF;
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Notifications = POSSPRO_Notifications;

namespace DrameTra.Forms.Transactions.GiftCardSales
{
    /// <summary>
    /// Logica di interazione per giftcardsales.xaml
    /// </summary>
    public partial class GiftCardSales : Window
    {
        /// <summary>
        /// These timing fields are static, so every instance of this window shares them; the
        /// default DateTime has Year 1, which card_number_txt_KeyUp reads as "start not yet
        /// recorded".
        /// </summary>
        static DateTime CardStartInputTime = new DateTime();
        static DateTime CardEndInputTime = new DateTime();
        /// <summary>
        /// Result of the last timing check: true when the average time per character was 32 ms or
        /// less.
        /// </summary>
        static bool CardInputScannedOrAllowed = false;

        /// <summary>
        /// Static, so it keeps the value read by the most recently built window; it picks which
        /// owner type Save and Window_Closed cast Owner to.
        /// </summary>
        static bool GiftCardFromOrder = false;

        //When True, Gift Cards can only be selected with barcode scanner. Options table. 
        private bool GiftCardSelectionBarcodeOnly = true;

        /// <summary>
        /// When true, the barcode-only rule is skipped and typed numbers are kept.
        /// </summary>
        private bool manager_can_fill_gift_card_without_barcode = false;

        public GiftCardSales()
        {
            try
            {
                InitializeComponent();

                card_number_txt.Focus();

                // Only the exact string "yes" turns the barcode-only rule on; any other value
                // turns it off. If this line throws, the field keeps its default of true and the
                // two settings below are not loaded.
                this.GiftCardSelectionBarcodeOnly = SystemPreferences.LoadRecordByDescription("GiftCardInputAllowedOnlyWithBarcodeScanner").preferenceValue == "yes" ? true : false;

                List<UserPermission> p_list = UserPermissions.LoadRecordsByUserIdandAction("pos_manager", 0L);
                // User id 0 stands for the logged-in user, whose pos_manager rights are read.
                manager_can_fill_gift_card_without_barcode = permissions.SearchForPermission(p_list, "pos_manager", "fill_gift_card_number_without_scanning");

                // Only the exact string "true" marks this window as opened from an order.
                GiftCardFromOrder = Session.GetFlashVariable("GiftCardFromOrder") == "true" ? true : false;

            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void gift_card_back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Checks run in this order: number present, number numeric and above zero, amount present,
        /// amount numeric and above zero, number not already sold. The first check that fails
        /// focuses and highlights its field, and the window stays open.
        /// </summary>
        private void Save()
        {
            try
            {
                // Clearing both styles first means only the field that fails this time stays
                // highlighted.
                UITextBoxHelper.RemoveTextBoxStyle(card_number_txt);
                UITextBoxHelper.RemoveTextBoxStyle(card_amount_txt);

                //input of the gift card number
                if (card_number_txt.Text.Length > 0)
                {
                    if (Validation.StringIsNumericAndLargerThanZero(card_number_txt.Text))
                    {

                        //Input of the gift card amount
                        if (card_amount_txt.Text.Length > 0)
                        {
                            if (Validation.StringIsNumericAndLargerThanZero(card_amount_txt.Text))
                            {
                                if (!GiftCardNumberAlreadySold())
                                {
                                    // Disabled before the card is handed to the owner so that a
                                    // second click or Enter cannot add the same card twice before
                                    // Close runs.
                                    add_btn.IsEnabled = false;
                                    // The owner type is chosen from the order flag first, then
                                    // from the installation type; a mismatched owner would make
                                    // the cast throw, which the catch below reports.
                                    if (GiftCardFromOrder)
                                    {
                                        ((Order.Order)Owner).AddGiftCardItemToGrid(card_number_txt.Text, Convert.ToDouble(card_amount_txt.Text));
                                    }
                                    else
                                    {
                                        if (Session.isSnackRestaurantInstallation)
                                        {
                                            ((SalesSnackRestaurant.SalesSnackRestaurant)Owner).AddGiftCardItemToSalesLines(card_number_txt.Text, Convert.ToDouble(card_amount_txt.Text));
                                        }
                                        else
                                        {
                                            ((Sales.Sales)Owner).AddGiftCardItemToGrid(card_number_txt.Text, Convert.ToDouble(card_amount_txt.Text));
                                        }
                                    }

                                    Close();
                                }

                            }
                            else
                            {
                                card_amount_txt.Focus();
                                UITextBoxHelper.ChangeTextBoxStyle(card_amount_txt);
                            }
                        }
                        else
                        {
                            card_amount_txt.Focus();
                            UITextBoxHelper.ChangeTextBoxStyle(card_amount_txt);
                        }

                    }
                    else
                    {
                        card_number_txt.Focus();
                        UITextBoxHelper.ChangeTextBoxStyle(card_number_txt);
                    }
                }
                else
                {
                    card_number_txt.Focus();
                    UITextBoxHelper.ChangeTextBoxStyle(card_number_txt);
                }
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Returns true when the number is already sold or when the lookup fails, so an error
        /// blocks the sale instead of letting a possible duplicate through. The loader is closed on
        /// both paths.
        /// </summary>
        private bool GiftCardNumberAlreadySold()
        {
            DrameTra.Forms.Loaders.Loader loader = null;
            try
            {
                bool isGiftCardSold = false;

                loader = EVBEVEL.UILoader.OpenLoader(this, "Searching for Gift Card Number Duplicates...");

                loader.SetDescription("Searching for Gift Card Number Duplicates Locally ...");
                // The local sales details are searched first; the online check runs only when no
                // local match is found.
                long count = SalesDetails.CountRecordsByGiftCardNumber(card_number_txt.Text);
                if (count > 0)
                {
                    Notifications.Message.Notify("Gift Card Number Already Sold Locally", "Error", Notifications.ToastNotificationType.Error);
                    card_number_txt.Focus();
                    isGiftCardSold = true;
                }
                else
                {
                    loader.SetDescription("Searching for Gift Card Number Duplicates with Online ERP...");
                    isGiftCardSold = ZALTEVIK.SyncAPI.IsGiftCardSold(card_number_txt.Text);
                    if (isGiftCardSold)
                    {
                        Notifications.Message.Notify("Gift Card Number Already Sold", "Error", Notifications.ToastNotificationType.Error);
                        card_number_txt.Focus();
                    }
                }

                EVBEVEL.UILoader.CloseLoader(this, loader);
                return isGiftCardSold;
            }
            catch (Exception error)
            {
                if (loader != null)
                {
                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // A failed lookup counts as "sold" so that Save does not add the card.
                return true;
            }
        }

        private void add_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Save();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Returns focus to the owner's product code field so scanning can resume; the snack
        /// restaurant owner only gets window focus.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (GiftCardFromOrder)
                {
                    ((Order.Order)Owner).Focus();
                    ((Order.Order)Owner).upc_txt.Focus();
                }
                else
                {
                    Owner.Focus();
                    if (!Session.isSnackRestaurantInstallation)
                        ((Sales.Sales)Owner).upc_txt.Focus();
                }
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Sets CardInputScannedOrAllowed from the times recorded in card_number_txt_KeyUp.
        /// Example: 13 digits with first and last key 240 ms apart give 240 / 13 = 18 ms per key,
        /// which passes; the same digits over 1300 ms give 100 ms and fail.
        /// </summary>
        private void IsInputScannedOrAllowed()
        {
            try
            {
                TimeSpan timeDifference = new TimeSpan();
                long totalMilliseconds = 0;
                double averageKeyStroke = 0;
                bool showDebug = false;
                if (card_number_txt.Text.Length == 0)
                {
                    CardInputScannedOrAllowed = false;
                }
                else
                {
                    timeDifference = CardEndInputTime - CardStartInputTime;
                    totalMilliseconds = (long)Math.Abs(timeDifference.TotalMilliseconds);
                    // Both operands are integers, so the division truncates before the result is
                    // stored as a double.
                    averageKeyStroke = totalMilliseconds / card_number_txt.Text.Length;

                    //32 ms
                    if (averageKeyStroke > 32)
                    {
                        CardInputScannedOrAllowed = false;
                    }
                    else
                    {
                        CardInputScannedOrAllowed = true;
                    }
                    // showDebug is a local set to false, so this statistics dialog only appears if
                    // that line is edited.
                    if (showDebug)
                    {
                        String message = "Length: " + card_number_txt.Text.Length + System.Environment.NewLine +
                            "Start: " + CardStartInputTime + System.Environment.NewLine +
                            "End: " + CardEndInputTime + System.Environment.NewLine +
                            "Timespan: " + timeDifference + System.Environment.NewLine +
                        "Total Milliseconds: " + totalMilliseconds + System.Environment.NewLine +
                        "Average Key Stroke: " + averageKeyStroke + System.Environment.NewLine +
                        "Allowed: " + CardInputScannedOrAllowed;

                        POSSPRO_Notifications.Message.Show(this, message, "Statistics", MessageBoxButton.OK, MessageBoxImage.Information, "OK");
                    }
                }
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Clears the card number when the barcode-only rule is on, the user lacks the manager
        /// permission and the timing check failed. The warning is shown only if something was
        /// actually cleared, so leaving an empty field stays silent.
        /// </summary>
        private void CheckIfAllowed()
        {
            try
            {
                IsInputScannedOrAllowed();
                if (this.GiftCardSelectionBarcodeOnly && !this.manager_can_fill_gift_card_without_barcode && !CardInputScannedOrAllowed)
                {
                    long countNumberInText = card_number_txt.Text.Length;
                    card_number_txt.Text = string.Empty;
                    if (countNumberInText > 0)
                    {
                        POSSPRO_Notifications.Message.Notify("Keyboard Input not allowed. Please Scan the Loyalty Card Using a Scanner or Try Again if you are using a Barcode Scanner", "Warning", Notifications.ToastNotificationType.Warning);
                    }

                }
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Runs the scan check whenever the number field loses focus, including when Enter moves
        /// focus to the amount field.
        /// </summary>
        private void card_number_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckIfAllowed();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Enter moves on to the amount field without updating the end time. On the first character
        /// the end time is set two seconds ahead, so a single character alone averages 2000 ms and
        /// fails the check. Each later key moves the end time to now.
        /// </summary>
        private void card_number_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter || e.Key == Key.Return)
                {
                    card_amount_txt.Focus();
                }
                else
                {
                    if (card_number_txt.Text.Length <= 1)
                    {
                        CardStartInputTime = DateTime.Now;
                        CardEndInputTime = DateTime.Now.AddSeconds(2);
                    }
                    else
                    {
                        // Covers the case where the first KeyUp already sees more than one
                        // character, so the start is still the default Year 1 value.
                        if (CardStartInputTime.Year == 1)
                        {
                            CardStartInputTime = DateTime.Now;
                        }

                        CardEndInputTime = DateTime.Now;
                    }
                }
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void card_amount_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter || e.Key == Key.Return)
                {
                    Save();
                }
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Blocks copy, cut and paste in the number field, so the number can only be entered by
        /// keys, which the KeyUp timing measures.
        /// </summary>
        private void card_number_txt_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (e.Command == ApplicationCommands.Copy ||
                    e.Command == ApplicationCommands.Cut ||
                    e.Command == ApplicationCommands.Paste)
                {
                    e.Handled = true;
                }
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void check_balance_btn_Click(object sender, RoutedEventArgs e)
        {
            this.GetGiftCardInformation();
        }

        /// <summary>
        /// Shows the balance of the card number in the field. It stops early with a message when
        /// the number is empty or not numeric, or when the server cannot be reached; otherwise it
        /// fetches the card in the primary currency and closes the loader before the label is
        /// filled.
        /// </summary>
        public void GetGiftCardInformation()
        {
            DrameTra.Forms.Loaders.Loader loader = null;
            try
            {
                loader = EVBEVEL.UILoader.OpenLoader(this, "Fetching Gift Card Information...");
                gift_card_information_lbl.Text = "Loading Data from Online System ... Please wait ...";

                // Only a numeric check is made here, unlike Save, which also requires the number
                // to be above zero.
                if (string.IsNullOrEmpty(card_number_txt.Text) || !Validation.StringIsNumeric(card_number_txt.Text))
                {
                    gift_card_information_lbl.Text = "Gift Card Not Valid";
                    EVBEVEL.UILoader.CloseLoader(this, loader);
                    return;
                }

                if (!Internet.IsConnectionToServerAvailable())
                {
                    // With no connection the number field is cleared and the no-internet message
                    // is shown instead of card data.
                    this.card_number_txt.Text = null;
                    this.displayGiftCardInformation(new GiftCard(), "", "noInternet");
                    EVBEVEL.UILoader.CloseLoader(this, loader);
                    return;
                }


                GiftCard giftCardReturned = ZALTEVIK.RequestController.FetchGiftCardBalance(card_number_txt.Text, Session.primary_currency.code);

                EVBEVEL.UILoader.CloseLoader(this, loader);
                this.displayGiftCardInformation(giftCardReturned, Session.primary_currency.code);

            }
            catch (Exception error)
            {
                if (loader != null)
                {
                    EVBEVEL.UILoader.CloseLoader(this, loader);
                }
                // Replaces the "Loading" text so the label does not stay in its waiting state
                // after a failure.
                gift_card_information_lbl.Text = "Gift Card Information Cannot be Fetched.";
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }


        /// <summary>
        /// The status "noInternet" takes precedence over the card data. A card whose number is
        /// empty or differs from the text now in the field is shown as not found, which also
        /// rejects a result for a number that was changed during the request.
        /// </summary>
        public void displayGiftCardInformation(GiftCard giftCard, String currencyCode = "", string status = "")
        {
            try
            {

                gift_card_information_lbl.Visibility = Visibility.Visible;

                if (status == "noInternet")
                {
                    this.gift_card_information_lbl.Text = "Internet Connection Not Available." + Environment.NewLine + "Gift Card Information Cannot be Fetched without an Internet Connection.";
                    return;
                }

                if (giftCard.cardNumber == "" || giftCard.cardNumber != card_number_txt.Text)
                {
                    this.gift_card_information_lbl.Text = "Gift Card Information Not Found." + Environment.NewLine + "Please Check that you Filled the Correct Gift Card Number.";
                    return;
                }


                // Setting Text replaces all earlier content, including the red balance run from a
                // previous lookup; the lines after it build on that new text.
                this.gift_card_information_lbl.Text = "Card Number: " + giftCard.cardNumber + Environment.NewLine; ;
                this.gift_card_information_lbl.Text += "Purchased on " + giftCard.salesDate + " from " + giftCard.companyName + Environment.NewLine;
                this.gift_card_information_lbl.Text += "Initial Amount: " + giftCard.cardAmount + " " + currencyCode + " | Total Payments: " + giftCard.totalPaid + " " + currencyCode + Environment.NewLine;

                // The balance is added as a separate Run so that only this line is shown in red
                // after the text lines above.
                this.gift_card_information_lbl.Inlines.Add(new System.Windows.Documents.Run("Balance: " + giftCard.cardBalance + " " + currencyCode) { Foreground = System.Windows.Media.Brushes.Red });

            }
            catch (Exception error)
            {
                Log.LogError(error);
                Notifications.Message.Show(this, error.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

    }
}
