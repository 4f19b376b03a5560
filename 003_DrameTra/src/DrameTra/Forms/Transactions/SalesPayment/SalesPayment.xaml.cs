/*
 * Runs the payment window for a sale. The constructor turns system preferences into flags.
 * InitializeFormData then does the setup behind a loader window: it resets the payment state,
 * loads defaults and sale data, applies permissions, inserts header and detail records, logs each
 * step and prepares the payment panels. The Show...PaymentOptions methods switch between payment
 * panels; each first calls HideAllPaymentOptions and makes its changes through the application
 * dispatcher, so it can also be called from Task.Run threads. Cash payment draws quick-amount
 * buttons that fill the received cash box. Credit card payment draws one button per manual card
 * account, and pressing one confirms, validates and saves the sale.
 */
using DrameTra.Forms.Loaders;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Deployment.Application;
using UITouchBox;
using ZALTEVIK;
using System.Windows.Threading;
using System.Threading.Tasks;
using EVBEVEL;
using POSSPRO_Models;
using LorroNia;
using POSSPRO_Notifications;
using POSSPRO_Verifone;
using MessageBox = System.Windows.MessageBox;
using MessageBoxResult = System.Windows.MessageBoxResult;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    /// <summary>
    /// Interaction logic for SalesPayment.xaml
    /// </summary>
    public partial class SalesPayment : Window
    {
        /// <summary>
        /// Static, so one collection is shared by every SalesPayment window in the process rather
        /// than held per window.
        /// </summary>
        public static ObservableCollection<SalesLine> saleslines;
        private IInputElement LastFocusedControl;

        /// <summary>
        /// Both entries start at zero and keep the keys "inserted_id" and
        /// "number_of_affected_rows".
        /// </summary>
        private Dictionary<string, long> insert_header = new Dictionary<string, long>()
        {
            {"inserted_id", 0},
            {"number_of_affected_rows", 0}
        };
        private bool DeleteHeadersandDetailsWhenClosing = true;

        /// <summary>
        /// Read once when the window object is built; GetValueOrDefault gives 0 when the nullable
        /// stock parameter has no value.
        /// </summary>
        public long giftCardAccountId = LorroNia.Session.stock_parameters.prepaidSalesAccForGiftCard.GetValueOrDefault();
        public double giftCardBalance = 0;
        public long giftCardPaymentId = 0;
        /// <summary>
        /// Starts as true and is replaced by the GiftCardInputAllowedOnlyWithBarcodeScanner
        /// preference in the constructor; if the constructor fails before that assignment, true
        /// remains.
        /// </summary>
        private bool GiftCardSelectionBarcodeOnly = true;
        private bool manager_can_fill_gift_card_without_barcode = false;
        private long rewardPointsActiveBalance = 0;
        private long rewardPointsInactiveBalance = 0;
        private double rewardPointsAmountPaidWithOnePoint = 0;
        private long rewardPointsRequired = 0;
        private bool rewardPointsPaymentAllowed = false;

        /// <summary>
        /// InitializeFormData replaces this with a new empty dictionary, so values from an earlier
        /// payment do not carry over.
        /// </summary>
        public Dictionary<string, string> fattmerchantPayment = new Dictionary<string, string>();
        private DateTime _startFattmerchant = new DateTime();
        private string msg = string.Empty;
        /// <summary>
        /// Together with correctionItem, decides in ShowCreditCardPaymentOptions whether the
        /// Fattmerchant button is offered.
        /// </summary>
        private bool fattmerchantIntegrationActive = false;
        /// <summary>
        /// Controls both the Verifone settings button and the Verifone payment button on the credit
        /// card panel.
        /// </summary>
        private bool verifoneIntegrationActive = false;
        private DispatcherTimer verifoneHeartBeatCheckTimer = new DispatcherTimer();
        private bool verifoneStopCaptureAndFinish = false;
        private Dictionary<string, object> salesMetaData = new Dictionary<string, object>();
        /// <summary>
        /// Filled in the constructor and read later by key, for example the three ManualEbt entries
        /// in PopulateManualCreditCards; a key that was not loaded throws KeyNotFoundException
        /// inside the caller's try block.
        /// </summary>
        private Dictionary<string, SystemPreference> preferences = new Dictionary<string, SystemPreference>();
        private bool creditCardReturnsAllowed = false;

        /// <summary>
        /// Sets up the window and converts preference values into booleans; each flag is true only
        /// for the exact lowercase string "yes", so "Yes" or "no" both give false.
        /// </summary>
        public SalesPayment()
        {

            try
            {
                // Called before InitializeComponent and before the preference query below, so that
                // query already runs with auto-close turned off.
                DBConnect.SetAutoCloseConnection(false);
                InitializeComponent();

                // Must follow InitializeComponent, because the named panels it collapses are only
                // assigned there; the window therefore opens with every payment panel hidden.
                HideAllPaymentOptions();

                // Several preferences in this list are not turned into flags here and are only
                // kept in the dictionary for later lookups by other members.
                preferences = SystemPreferences.LoadRecordsByDescription(new List<string> { "VerifonePaymentSolutionActive", "FattmerchantPaymentSolutionActive","CreditCardRefundsAllowed","LogSalesPayments","GiftCardInputAllowedOnlyWithBarcodeScanner", "PrintFattmerchantReceiptOnTerminal", "OpenDrawerAfterEachSalesIfNoReceiptPrinted", "SyncPaused", "ShowInvoiceFooter", "StoreCreditOtherPaymentMethod", "FooterImageLeftPadding(pt)", "InvoiceFooterText", "ShowConfirmationForSaveAndSaveAndPrintInSalesPayment", "ManualEbtActive", "ManualEbtCashCreditCardAccount", "ManualEbtSnapCreditCardAccount", "AllowEbtSplitTender" });
                // For example a stored value of "yes" makes this true, while "YES" or an empty
                // value makes it false.
                verifoneIntegrationActive = preferences["VerifonePaymentSolutionActive"].preferenceValue == "yes";
                fattmerchantIntegrationActive = preferences["FattmerchantPaymentSolutionActive"].preferenceValue == "yes";
                creditCardReturnsAllowed = preferences["CreditCardRefundsAllowed"].preferenceValue == "yes";
                logSalesPayments = preferences["LogSalesPayments"].preferenceValue == "yes";
                GiftCardSelectionBarcodeOnly = preferences["GiftCardInputAllowedOnlyWithBarcodeScanner"].preferenceValue == "yes";                
                printFattmerchantReceiptOnTerminal = preferences["PrintFattmerchantReceiptOnTerminal"].preferenceValue == "yes";
                openDrawerAfterEachSalesIfNoReceiptPrinted = preferences["OpenDrawerAfterEachSalesIfNoReceiptPrinted"].preferenceValue == "yes";
                syncPaused = preferences["SyncPaused"].preferenceValue == "yes";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                // The null-conditional call skips Close when no loader window is open.
                UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader")?.Close();
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Each step is awaited in turn, so every Task.Run body starts only after the previous one
        /// has finished; work inside those bodies that touches controls has to go through the
        /// dispatcher, as HideAllPaymentOptions does. Being async void, it has no task for callers
        /// to await, and its own catch is the only place its errors are handled.
        /// </summary>
        private async void InitializeFormData()
        {

            try
            {
                Loader loader = UILoader.OpenLoader(this, "Setting Up ...");
                // Reset before any other step, so the save and charge steps start with nothing
                // marked as already done.
                saveStarted = false;
                creditCardPaymentCharged = false;
                giftCardPaymentCharged = false;
                fattmerchantPayment = new Dictionary<string, string>();
                // A flash variable counts as set only when it equals "yes"; any other value,
                // including a missing one, leaves the mode off.
                storeCreditItem = Session.GetFlashVariable("StoreCreditItem") == "yes";
                correctionItem = Session.GetFlashVariable("CorrectionItem") == "yes";
                await Task.Run(() => FillDefaultValues());
                await Task.Run(() => GetDataFromSales());
                await Task.Run(() => ApplyPermissions());
                // Runs after an await on the UI thread's context, so it is back on the dispatcher
                // thread and can touch the text box directly.
                received_cash_txt.Focus();
                loader.SetDescription("Inserting Headers...");
                // Headers and details are inserted only after defaults, sale data and permissions
                // are loaded, and before the payment panels are prepared.
                await Task.Run(() => InsertHeadersandDetails());
                await Task.Run(() => LogPayment("Headers and Details Inserted"));
                await Task.Run(() => LogPayment("Pending User Actions", true));
                loader.SetDescription("Preparing Payment...");
                // Can run on a worker thread here only because HideAllPaymentOptions marshals its
                // work through Dispatcher.Invoke.
                await Task.Run(() => HideAllPaymentOptions());
                await Task.Run(() => ChangeHeaderButtonsIfSalesTotalIsNegativeOrZero());

                // Filling Credit Cards ComboBox when its correction mode
                if (correctionItem) FillCreditCardCombo();

                // Closed before the last two steps, so those run with no loader shown; if an
                // exception occurs earlier, the catch below closes the loader instead.
                UILoader.CloseLoader(this, loader);
                await Task.Run(() => SimulateUserPaymentOption());
                await Task.Run(() => CheckPaymentSettingsRecords());
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader")?.Close();
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /*Hide all payment options and disabled all buttons*/
        public void HideAllPaymentOptions()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    received_cash_sp.Visibility = System.Windows.Visibility.Collapsed;
                    received_credit_card_sp.Visibility = System.Windows.Visibility.Collapsed;
                    credit_card_sp.Visibility = System.Windows.Visibility.Collapsed;
                    credit_card_buttons_sp.Visibility = System.Windows.Visibility.Collapsed;
                    manual_credit_card_sp.Visibility = System.Windows.Visibility.Collapsed;
                    verifone_settings_btn.Visibility = System.Windows.Visibility.Collapsed;
                    credit_card_cmb.Visibility = System.Windows.Visibility.Collapsed;
                    received_gift_card_number_sp.Visibility = System.Windows.Visibility.Collapsed;
                    gift_card_information_lbl.Visibility = System.Windows.Visibility.Collapsed;     // This label is used for cash back information and also to inform the original value or zero value card
                    received_reward_points_sp.Visibility = System.Windows.Visibility.Collapsed;
                    others_buttons_sp.Visibility = System.Windows.Visibility.Collapsed;
                    received_check_sp.Visibility = System.Windows.Visibility.Collapsed;
                    received_others_sp.Visibility = System.Windows.Visibility.Collapsed;
                    tips2_sp.Visibility = System.Windows.Visibility.Collapsed;
                    total_received_sp.Visibility = System.Windows.Visibility.Collapsed;
                    remaining_sp.Visibility = System.Windows.Visibility.Collapsed;
                    to_return_sp.Visibility = System.Windows.Visibility.Collapsed;
                    amount_returned_sp.Visibility = System.Windows.Visibility.Collapsed;
                    buttons_sp.Visibility = System.Windows.Visibility.Collapsed;
                    separator_1.Visibility = System.Windows.Visibility.Collapsed;
                    separator_2.Visibility = System.Windows.Visibility.Collapsed;
                    separator_3.Visibility = System.Windows.Visibility.Collapsed;
                    separator_4.Visibility = System.Windows.Visibility.Collapsed;
                    quick_cash_sp.Visibility = System.Windows.Visibility.Collapsed;
                }));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /*Show all other payment options*/
        public void ShowOtherPaymentOptions()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    HideAllPaymentOptions();
                    received_others_sp.Visibility = System.Windows.Visibility.Visible;
                    EnabledSaveAndSaveAndPrintButtons(true);
                    save_btn.Visibility = Session.isSnackRestaurantInstallation ? Visibility.Collapsed : Visibility.Visible;
                    save_and_print_btn.Visibility = System.Windows.Visibility.Visible;
                    buttons_sp.Visibility = System.Windows.Visibility.Visible;
                    others_buttons_sp.Visibility = System.Windows.Visibility.Collapsed;
                    to_return_sp.Visibility = System.Windows.Visibility.Visible;
                }));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /*Show cash payment options*/
        public void ShowCashPaymentOptions()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    HideAllPaymentOptions();                    
                    received_cash_sp.Visibility = System.Windows.Visibility.Visible;                    
                    to_return_sp.Visibility = System.Windows.Visibility.Visible;
                    EnabledSaveAndSaveAndPrintButtons(true);
                    save_btn.Visibility = Session.isSnackRestaurantInstallation ? Visibility.Collapsed : Visibility.Visible;
                    save_and_print_btn.Visibility = System.Windows.Visibility.Visible;
                    buttons_sp.Visibility = System.Windows.Visibility.Visible;                  
                    if (sales_payment_general_total < 0)
                    {
                        received_cash_txt.IsEnabled = false;
                        cash_visual_btn.IsEnabled = false;
                    }
                    DrawQuickCashButtons();
                }));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Draws the quick cash buttons
        private void DrawQuickCashButtons()
        {
            try
            {
                quick_cash_grid.Children.Clear();
                DrawQuickCashButton(1);
                DrawQuickCashButton(5);
                DrawQuickCashButton(10);
                DrawQuickCashButton(20);
                DrawQuickCashButton(50);
                DrawQuickCashButton(100);
                DrawQuickCashButton(0, true);

                UIUniformGridHelper.DynamicallySetNumberOfRows(7, 3, quick_cash_grid);
                quick_cash_sp.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Draws the button in the grid
        private void DrawQuickCashButton(double QuickCashAmount, bool isClearButton = false)
        {
            try
            {
                // create main button

                var button = new System.Windows.Controls.Button
                {
                    Tag = QuickCashAmount
                };

                button.Click += Quick_cash_button_Click;
                button.Height = 75;
                // The CLEAR button gets its own colour; every amount button gets the shared normal
                // colour, which ChangeQuickCashButtonsColors later reuses.
                button.Background = isClearButton ? new SolidColorBrush(Color.FromArgb(255, 214, 154, 15)) : new SolidColorBrush(Color.FromArgb(255, 69, 133, 155));
                button.Margin = new Thickness(0, 0, 10, 10);
                button.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

                // inner container
                var stackPanel = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                };

                // text
                var textBlock = new System.Windows.Controls.Label
                {
                    Content = isClearButton == true ? "CLEAR" : QuickCashAmount.ToString(),
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                    FontSize = 16,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                // image (embedded resource)
                var uri = new Uri("/DrameTra;component/Public/Images/2_White/Dollar_Sign.png", UriKind.Relative);

                // Each button loads its own BitmapImage from the application's packed resources
                // through the relative component URI.
                var bitmap = new BitmapImage(uri);

                var image = new Image
                {
                    Source = bitmap,
                    Stretch = Stretch.Uniform,
                    Width = 35,
                    Height = 35,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                // add image only if NOT clear button
                if (!isClearButton)
                    stackPanel.Children.Add(image);

                stackPanel.Children.Add(textBlock);

                // assign content
                button.Content = stackPanel;

                // add to grid
                quick_cash_grid.Children.Add(button);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes the pressed button's amount into the received cash box using the "N2" format of
        /// the current culture. For example, the 20 button gives "20.00", and CLEAR (Tag 0) gives
        /// "0.00" rather than an empty box.
        /// </summary>
        private void Quick_cash_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                received_cash_txt.Text = Convert.ToDouble((sender as System.Windows.Controls.Button).Tag).ToString("N2");
                ChangeQuickCashButtonsColors(sender);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Changes the colors of all quick cash buttons ('CLEAR' is always yellow)
        private void ChangeQuickCashButtonsColors(object sender)
        {
            try
            {

                // The loop casts every child to Button, which holds as long as DrawQuickCashButton
                // is the only code adding to this grid.
                foreach (System.Windows.Controls.Button button in quick_cash_grid.Children)
                {
                    if (Convert.ToInt64(button.Tag) != Convert.ToInt64((sender as System.Windows.Controls.Button).Tag))
                    {
                        button.Background = Convert.ToInt64(button.Tag) == 0 ? new SolidColorBrush(Color.FromArgb(255, 214, 154, 15)) : new SolidColorBrush(Color.FromArgb(255, 69, 133, 155));
                    }
                    else
                    {
                        button.Background = Convert.ToInt64(button.Tag) == 0 ? new SolidColorBrush(Color.FromArgb(255, 214, 154, 15)) : new SolidColorBrush(Color.FromArgb(255, 141, 108, 159));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /* This function will display the Credit Card buttons in the panel with the image*/
        public void ShowCreditCardPaymentOptions()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    HideAllPaymentOptions();
                    PopulateManualCreditCards();
                    credit_card_sp.Visibility = System.Windows.Visibility.Visible;
                    credit_card_buttons_sp.Visibility = System.Windows.Visibility.Visible;
                    received_credit_card_sp.Visibility = System.Windows.Visibility.Collapsed;
                    EnabledSaveAndSaveAndPrintButtons(true);
                    save_btn.Visibility = System.Windows.Visibility.Collapsed;
                    save_and_print_btn.Visibility = System.Windows.Visibility.Collapsed;
                    verifone_settings_btn.Visibility = verifoneIntegrationActive ? Visibility.Visible : Visibility.Collapsed;
                    buttons_sp.Visibility = System.Windows.Visibility.Visible;
                    manual_credit_card_sp.Visibility = System.Windows.Visibility.Visible;
                    ShowFattmerchantPaymentSolutionButton(!correctionItem && fattmerchantIntegrationActive);
                    ShowVerifonePaymentSolutionButton(!correctionItem && verifoneIntegrationActive);
                    EnableOrDisabledCreditCardButtons();

                }));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /*This function will query manual credit cards available to generate the buttons in the form*/
        public void PopulateManualCreditCards()
        {
            try
            {
                manual_credit_card_sp.Children.Clear();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    bool manualEbtActive = "yes" == preferences["ManualEbtActive"].preferenceValue;
                    List<ScmCreditCardAccount> acum = new List<ScmCreditCardAccount>();
                    if (!IsEbtPaymentMode || !manualEbtActive)
                    {
                        // Cases: EBT on and not in EBT mode gives true; EBT off gives false
                        // whatever the mode.
                        bool IsEbtAndActive = manualEbtActive && !IsEbtPaymentMode;
                        acum = ScmCreditCardAccounts.LoadAllManualCreditCards(IsEbtAndActive, preferences["ManualEbtCashCreditCardAccount"].preferenceValue, preferences["ManualEbtSnapCreditCardAccount"].preferenceValue);
                    }
                    else
                    {
                        // - IS EBT MODE AND EBT ACTIVE
                        string ebt_cc_id = EbtPaymentMode == "CASH" ? preferences["ManualEbtCashCreditCardAccount"].preferenceValue : preferences["ManualEbtSnapCreditCardAccount"].preferenceValue;
                        acum = ScmCreditCardAccounts.LoadManualEbtCreditCard(ebt_cc_id);
                    }
                    //realizamos el loop dibujando el boton
                    foreach (ScmCreditCardAccount detail in acum)
                    {
                        // create man button
                        System.Windows.Controls.Button manual_credit_card_button = new System.Windows.Controls.Button
                        {
                            Tag = detail.id,
                            Margin = new Thickness(0, 5, 5, 5),
                            Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF45859B"),
                            Height = 60,
                            Width = 160,
                            Style = (Style)FindResource("FormButton")
                        };

                        // Manual_credit_card_button_Click later reads the account id back from
                        // this button's Tag.
                        manual_credit_card_button.Click += new RoutedEventHandler(Manual_credit_card_button_Click);

                        // create text
                        System.Windows.Controls.TextBlock text = new System.Windows.Controls.TextBlock
                        {
                            Text = detail.cardType,
                            Foreground = System.Windows.Media.Brushes.White,
                            FontSize = 14,
                            TextWrapping = TextWrapping.Wrap,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center
                        };

                        manual_credit_card_button.Content = text;

                        // add button to stackpanel
                        manual_credit_card_sp.Children.Add(manual_credit_card_button);
                    }
                }));

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /*This function will assign the efective credit card when a manual credit card button is pressed and call SAVE in order to complete the Sales*/
        private void Manual_credit_card_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Verification done before showing confirmation popup
                if (!OtherPaymentTypeFilledWhenAmountExists())
                {
                    return;
                }

                long scm_credit_card_account_id = Convert.ToInt64((sender as System.Windows.Controls.Button).Tag.ToString());
                ScmCreditCardAccount record = ScmCreditCardAccounts.LoadRecordByID(scm_credit_card_account_id);
                // The prompt shows the received credit card box text exactly as entered, together
                // with the primary currency's native description.
                if (Message.UserValidatedAction("Was the payment on [" + record.cardType + "] successful for ["+received_credit_card_txt.Text+"] "+LorroNia.Session.primary_currency.nativeDescription+" ?", this))
                {
                    creditCardLine = record;                   

                    if (IsFormValid())
                    {
                        bool print_receipt = true;

                        // Snack restaurant installations always print without asking; elsewhere
                        // the user chooses, and answering no skips printing.
                        if(!Session.isSnackRestaurantInstallation)
                        {
                            if (!Message.UserValidatedAction("Do you want to Print a Receipt?", this))
                            {
                                print_receipt = false;
                            }
                        }

                        // Logged before SaveSales so the print choice is recorded even if saving
                        // then fails.
                        LogPayment("Print Receipt = "+ print_receipt.ToString() + " - Calling Save Payment", true);
                        // CreditCard reference is NULL so automatically for this payment option is filled as MANUALLY CONFIRMED
                        SaveSales(0, "Manually Confirmed by User", false, print_receipt);
                    }
                    else
                    {
                        creditCardLine = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
