/*
 * Handles the sales window's loyalty-card entry, the collapsing of its two slide-out menus, and
 * the reloading of sales lines. A key-timing check records when the first and latest characters
 * reach the loyalty card box, and on Enter it decides from the average milliseconds per character
 * whether the number came from a barcode scanner; the KeyUp handler then rejects or accepts the
 * card and selects its client. Closing buttons, focus on the discount or tips boxes, all run one
 * storyboard routine that shrinks both slider grids and fades their labels. Window activation and
 * the sales-line helpers rebind the grid and recalculate totals.
 */
using LorroNia;
using System;
using System.Windows;
using System.Windows.Input;
using POSSPRO_Models;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Media.Effects;
using System.Threading.Tasks;
using POSSPRO_Notifications;
using EVBEVEL;
using WindowsInput;
using System.Windows.Media.Animation;
using POSSPRO_Verifone;
using System.Windows.Threading;
using Newtonsoft.Json;

namespace DrameTra.Forms.Transactions.Sales
{
    public partial class Sales : Window
    {
        /// <summary>
        /// Sets LoyaltyCardInputScannedOrAllowed on Enter and, for every other key, updates the
        /// shared start and end timestamps that the Enter branch reads, so it must run on each
        /// KeyUp of the loyalty card box before the card is acted on.
        /// </summary>
        private void IsInputScannedOrAllowed(KeyEventArgs e)
        {
            try
            {

                // Locals are declared up front so the debug message can report them even when the
                // empty-text branch leaves them at zero.
                TimeSpan inputDuration = new TimeSpan();
                long inputTotalDuration = 0;
                double inputPhysicalAverage = 0;
                bool enableDebug = false;

                // The Enter keystroke itself never moves the timestamps, so the measured span runs
                // from the first character's key-up to the last character's key-up.
                if (e.Key == Key.Return || e.Key == Key.Return)
                {
                    // An empty box is never treated as scanned, so Enter on nothing is rejected
                    // when barcode-only selection is enforced.
                    if (loyalty_card_number_txt.Text.Length == 0)
                    {
                        LoyaltyCardInputScannedOrAllowed = false;
                    }
                    else
                    {
                        // Math.Abs keeps the total positive even if the end stamp sits before the
                        // start stamp.
                        inputDuration = loyaltyCardEndInputTime - loyaltyCardStartInputTime;
                        inputTotalDuration = Math.Abs((long)inputDuration.TotalMilliseconds);
                        // Both operands are integers, so the division truncates before the result
                        // becomes a double: 13 characters over 200 ms gives 200 / 13 = 15, not
                        // 15.38.
                        inputPhysicalAverage = inputTotalDuration / loyalty_card_number_txt.Text.Length;

                        //THE INPUT IS SCANNED IF THE INPUT PHYSICAL AVERAGE IS AT MOST 32 MILLISECONDS
                        if (inputPhysicalAverage > 32)
                        {
                            LoyaltyCardInputScannedOrAllowed = false;
                        }
                        else
                        {
                            LoyaltyCardInputScannedOrAllowed = true;
                        }

                        // When switched on, shows every timing value in a dialog so the 32 ms
                        // threshold can be checked against a real scanner.
                        if (enableDebug)
                        {
                            string message = "Length: " + loyalty_card_number_txt.Text.Length + Environment.NewLine +
                                "Start: " + loyaltyCardStartInputTime + Environment.NewLine +
                                "End: " + loyaltyCardEndInputTime + Environment.NewLine +
                                "Timespan: " + inputDuration + Environment.NewLine +
                                "Total Milliseconds: " + inputTotalDuration + Environment.NewLine +
                                "Average Key Stroke: " + inputPhysicalAverage + Environment.NewLine +
                                "Allowed: " + LoyaltyCardInputScannedOrAllowed;

                            POSSPRO_Notifications.Message.Show(this, message, "Confirm Action", MessageBoxButton.OK, MessageBoxImage.Information, "OK", "", "Yes", "No", false);
                        }
                    }
                }
                else
                {
                    // Key-up fires after the character is in the box, so the first typed character
                    // arrives here with length 1 and takes the else branch.
                    if (loyalty_card_number_txt.Text.Length > 1)
                    {
                        // Year 1 is the default DateTime value, meaning no start has been recorded
                        // yet; once a start exists it is kept until the box drops back to one
                        // character or less.
                        if (loyaltyCardStartInputTime.Year == 1)
                        {
                            loyaltyCardStartInputTime = DateTime.Now;
                        }

                        // Each later key-up moves the end stamp forward, so the end always marks
                        // the most recent keystroke.
                        loyaltyCardEndInputTime = DateTime.Now;
                    }
                    else
                    {
                        // Restarts the timing at the first character, and also on Backspace or any
                        // other key that leaves zero or one character.
                        loyaltyCardStartInputTime = DateTime.Now;
                        // Pushing the end two seconds ahead means Enter after a single character
                        // yields 2000 / 1 = 2000 ms per character, so a lone character is never
                        // taken as scanned; the next key-up overwrites this end with the real
                        // time.
                        loyaltyCardEndInputTime = DateTime.Now.AddSeconds(2);
                    }
                }


            }
            catch (Exception err)
            {
                // Errors are logged and shown in a dialog titled with the method name; the handler
                // does not rethrow, so the window stays open.
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Runs the timing check first, then on Enter either rejects keyboard-typed input or looks
        /// up the card and selects its client.
        /// </summary>
        private void loyalty_card_number_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Must come before the Enter test so LoyaltyCardInputScannedOrAllowed reflects the
                // keystrokes that led up to this Enter.
                IsInputScannedOrAllowed(e);

                if (e.Key == Key.Return || e.Key == Key.Return)
                {
                    // Input is rejected only when barcode-only client selection is on, the manager
                    // override is off and the timing check did not pass; if any of the three
                    // fails, the card is looked up as typed.
                    if (ClientSelectionBarcodeOnly && !manager_can_select_client_without_barcode && !LoyaltyCardInputScannedOrAllowed)
                    {
                        //ENABLE SCANNED BARCODE ONLY
                        long length = loyalty_card_number_txt.Text.Length;

                        // Clearing the box leaves the next attempt with a fresh start time,
                        // because the first new character resets the timestamps.
                        loyalty_card_number_txt.Text = string.Empty;

                        // The warning is skipped for an empty box, so pressing Enter on nothing
                        // stays silent.
                        if(length > 0)
                        POSSPRO_Notifications.Message.Notify("Keyboard Input not allowed. Please Scan the Loyalty Card Using a Scanner or Try Again if you are using a Barcode Scanner", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    }
                    else
                    {
                        // Whitespace-only text is not looked up.
                        if (!string.IsNullOrEmpty(loyalty_card_number_txt.Text.ToString()) && !string.IsNullOrWhiteSpace(loyalty_card_number_txt.Text.ToString()))
                        {
                            //CHECK FIRST IF ACTIVE
                            POSSPRO_Models.LoyaltyCardAllocation loyaltyCardAllocation = POSSPRO_Models.LoyaltyCardAllocations.LoadActiveRecordByLoyaltyCardNumber(loyalty_card_number_txt.Text);

                            // A client_id of 0 is taken to mean no active allocation for this
                            // number; the previous card is dropped by replacing salesLoyaltyCard
                            // with an empty allocation.
                            if (loyaltyCardAllocation.client_id == 0)
                            {
                                loyalty_card_number_txt.Text = "";
                                salesLoyaltyCard = new POSSPRO_Models.LoyaltyCardAllocation();

                                POSSPRO_Notifications.Message.Notify("Loyalty Card Number Not Found or was Deactivated", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                            }
                            else
                            {
                                // The card is active, so the owning client is loaded to check
                                // whether it may buy.
                                Client client = POSSPRO_Models.Clients.LoadRecordByID(loyaltyCardAllocation.client_id);

                                // A priority of the string "0" blocks the client; the card is
                                // cleared and not applied to the sale.
                                if(client.priority == "0")
                                {
                                    loyalty_card_number_txt.Text = "";
                                    salesLoyaltyCard = new POSSPRO_Models.LoyaltyCardAllocation();

                                    POSSPRO_Notifications.Message.Notify("Customer is Blocked from Sales", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                                }
                                else
                                {
                                    // The client is selected before the allocation is stored, and
                                    // focus returns to the item barcode box so scanning can
                                    // continue straight away.
                                    SelectClient(loyaltyCardAllocation.client_id);
                                    salesLoyaltyCard = loyaltyCardAllocation;
                                    loyalty_card_number_txt.Text = "";
                                    upc_txt.Focus();
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception err)
            {
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Cancels copy, cut and paste on the loyalty card box, so text reaches it only through the
        /// keystrokes that the timing check measures.
        /// </summary>
        private void loyalty_card_number_txt_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {

                if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
                {
                    // Marking the command handled in the preview stage stops it before the text
                    // box runs it.
                    e.Handled = true;
                }
            }
            catch (Exception err)
            {
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Collapses both sliders, then returns focus to the item barcode box; the await resumes on
        /// the UI thread, so the Focus call is made there.
        /// </summary>
        private async void close_menu_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Task.Run only hops to a pool thread, and Dispatcher.Invoke brings the animation
                // back onto the UI thread, which the storyboards require.
                await Task.Run(() => Application.Current.Dispatcher.Invoke(new Action(() => AnimateCloseSliders())));
                upc_txt.Focus();
            }
            catch (Exception err)
            {
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// Same collapse as the main menu's close button, but focus is set before the animation is
        /// queued rather than after.
        /// </summary>
        private async void close_menu_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                upc_txt.Focus();
                await Task.Run(() => Application.Current.Dispatcher.Invoke(new Action(() => AnimateCloseSliders())));
            }
            catch (Exception err)
            {
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Builds and starts two storyboards: one collapses the main menu slider and fades its
        /// labels, the other collapses the items slider. No From values are set, so each animation
        /// starts from the property's current value and calling this while already collapsed
        /// changes nothing visible.
        /// </summary>
        private void AnimateCloseSliders()
        {
            try
            {
                // Invoke runs synchronously when already on the UI thread, as it is from every
                // caller here, and marshals there otherwise.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The main slider grid shrinks to 60 units in 100 ms, leaving a narrow strip
                    // visible.
                    DoubleAnimation sliderGridWidthAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(sliderGridWidthAnimation, "SliderGrid");
                    Storyboard.SetTargetProperty(sliderGridWidthAnimation, new PropertyPath(Grid.WidthProperty));
                    sliderGridWidthAnimation.To = 60;
                    sliderGridWidthAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    sliderGridWidthAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    // CloseSliderIcon is moved to Canvas.Left 0 and made fully opaque.
                    DoubleAnimation closeSliderIconMarginPropertyAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(closeSliderIconMarginPropertyAnimation, "CloseSliderIcon");
                    Storyboard.SetTargetProperty(closeSliderIconMarginPropertyAnimation, new PropertyPath(Canvas.LeftProperty));
                    closeSliderIconMarginPropertyAnimation.To = 0;
                    closeSliderIconMarginPropertyAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    closeSliderIconMarginPropertyAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    DoubleAnimation closeSliderIconOpacityPropertyAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(closeSliderIconOpacityPropertyAnimation, "CloseSliderIcon");
                    Storyboard.SetTargetProperty(closeSliderIconOpacityPropertyAnimation, new PropertyPath(Border.OpacityProperty));
                    closeSliderIconOpacityPropertyAnimation.To = 1;
                    closeSliderIconOpacityPropertyAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    closeSliderIconOpacityPropertyAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    // Label fades each last 400 ms and are staggered in 50 ms steps, from back_lbl
                    // at 0 up to search_customers_lbl at 450, so the whole fade ends 850 ms after
                    // start; order_lbl and store_credit_receipt_lbl share the 50 ms slot.
                    DoubleAnimation searchCustomersLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(searchCustomersLabelOpacityAnimation, "search_customers_lbl");
                    Storyboard.SetTargetProperty(searchCustomersLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    searchCustomersLabelOpacityAnimation.To = 0;
                    searchCustomersLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(450);
                    searchCustomersLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                    DoubleAnimation paymentLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(paymentLabelOpacityAnimation, "payment_lbl");
                    Storyboard.SetTargetProperty(paymentLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    paymentLabelOpacityAnimation.To = 0;
                    paymentLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(400);
                    paymentLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                    DoubleAnimation salesPlaceOnHoldLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(salesPlaceOnHoldLabelOpacityAnimation, "sales_place_on_hold_lbl");
                    Storyboard.SetTargetProperty(salesPlaceOnHoldLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    salesPlaceOnHoldLabelOpacityAnimation.To = 0;
                    salesPlaceOnHoldLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(350);
                    salesPlaceOnHoldLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                    DoubleAnimation restoreSalesLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(restoreSalesLabelOpacityAnimation, "restore_sales_lbl");
                    Storyboard.SetTargetProperty(restoreSalesLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    restoreSalesLabelOpacityAnimation.To = 0;
                    restoreSalesLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(300);
                    restoreSalesLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                    DoubleAnimation discardLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(discardLabelOpacityAnimation, "discard_lbl");
                    Storyboard.SetTargetProperty(discardLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    discardLabelOpacityAnimation.To = 0;
                    discardLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(250);
                    discardLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                    DoubleAnimation scanItemLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(scanItemLabelOpacityAnimation, "scan_item_lbl");
                    Storyboard.SetTargetProperty(scanItemLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    scanItemLabelOpacityAnimation.To = 0;
                    scanItemLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(200);
                    scanItemLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                    DoubleAnimation reprintSalesLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(reprintSalesLabelOpacityAnimation, "reprint_sales_lbl");
                    Storyboard.SetTargetProperty(reprintSalesLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    reprintSalesLabelOpacityAnimation.To = 0;
                    reprintSalesLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(150);
                    reprintSalesLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                    DoubleAnimation paymentCorrectionLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(paymentCorrectionLabelOpacityAnimation, "payment_correction_lbl");
                    Storyboard.SetTargetProperty(paymentCorrectionLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    paymentCorrectionLabelOpacityAnimation.To = 0;
                    paymentCorrectionLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(100);
                    paymentCorrectionLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                    DoubleAnimation storeCreditReceiptLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(storeCreditReceiptLabelOpacityAnimation, "store_credit_receipt_lbl");
                    Storyboard.SetTargetProperty(storeCreditReceiptLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    storeCreditReceiptLabelOpacityAnimation.To = 0;
                    storeCreditReceiptLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(50);
                    storeCreditReceiptLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                    DoubleAnimation backLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(backLabelOpacityAnimation, "back_lbl");
                    Storyboard.SetTargetProperty(backLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    backLabelOpacityAnimation.To = 0;
                    backLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    backLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));


                    // Despite its name, this animation raises open_menu_btn to 40 units high,
                    // making the open button available again.
                    DoubleAnimation closeMenuBtnHeightAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(closeMenuBtnHeightAnimation, "open_menu_btn");
                    Storyboard.SetTargetProperty(closeMenuBtnHeightAnimation, new PropertyPath(Control.HeightProperty));
                    closeMenuBtnHeightAnimation.To = 40;
                    closeMenuBtnHeightAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    closeMenuBtnHeightAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    DoubleAnimation openSliderIconOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(openSliderIconOpacityAnimation, "OpenSliderIcon");
                    Storyboard.SetTargetProperty(openSliderIconOpacityAnimation, new PropertyPath(Border.OpacityProperty));
                    openSliderIconOpacityAnimation.To = 1;
                    openSliderIconOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    openSliderIconOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    // OpenSliderIcon is made visible and placed at Canvas.Left 0, matching the
                    // close icon.
                    DoubleAnimation openSliderIconMarginAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(openSliderIconMarginAnimation, "OpenSliderIcon");
                    Storyboard.SetTargetProperty(openSliderIconMarginAnimation, new PropertyPath(Canvas.LeftProperty));
                    openSliderIconMarginAnimation.To = 0;
                    openSliderIconMarginAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    openSliderIconMarginAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    // close_menu_btn is shrunk to zero height, hiding it while the menu is
                    // collapsed.
                    DoubleAnimation closeMenuBtnHeightPropertyAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(closeMenuBtnHeightPropertyAnimation, "close_menu_btn");
                    Storyboard.SetTargetProperty(closeMenuBtnHeightPropertyAnimation, new PropertyPath(Control.HeightProperty));
                    closeMenuBtnHeightPropertyAnimation.To = 0;
                    closeMenuBtnHeightPropertyAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    closeMenuBtnHeightPropertyAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    DoubleAnimation orderLabelOpacityAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(orderLabelOpacityAnimation, "order_lbl");
                    Storyboard.SetTargetProperty(orderLabelOpacityAnimation, new PropertyPath(Label.OpacityProperty));
                    orderLabelOpacityAnimation.To = 0;
                    orderLabelOpacityAnimation.BeginTime = TimeSpan.FromMilliseconds(50);
                    orderLabelOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                    // Animations keep their To values after they finish, as the default fill
                    // behaviour holds the end value, so the collapsed layout stays without further
                    // code.
                    Storyboard hideSlidermenuBtnLabels = new Storyboard();
                    hideSlidermenuBtnLabels.Children.Add(sliderGridWidthAnimation);
                    hideSlidermenuBtnLabels.Children.Add(closeSliderIconMarginPropertyAnimation);
                    hideSlidermenuBtnLabels.Children.Add(closeSliderIconOpacityPropertyAnimation);
                    hideSlidermenuBtnLabels.Children.Add(paymentLabelOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(salesPlaceOnHoldLabelOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(restoreSalesLabelOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(discardLabelOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(scanItemLabelOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(reprintSalesLabelOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(paymentCorrectionLabelOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(storeCreditReceiptLabelOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(backLabelOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(closeMenuBtnHeightAnimation);
                    hideSlidermenuBtnLabels.Children.Add(openSliderIconOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(openSliderIconMarginAnimation);
                    hideSlidermenuBtnLabels.Children.Add(closeMenuBtnHeightPropertyAnimation);
                    hideSlidermenuBtnLabels.Children.Add(searchCustomersLabelOpacityAnimation);
                    hideSlidermenuBtnLabels.Children.Add(orderLabelOpacityAnimation);
                    // Begin resolves the target names through the name scope of close_menu_btn, so
                    // every name above must be registered in the same scope as that button.
                    hideSlidermenuBtnLabels.Begin(close_menu_btn);


                    // The items slider grid shrinks to the same 60-unit width as the main slider.
                    DoubleAnimation sliderItemsGridWidthAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(sliderItemsGridWidthAnimation, "SliderItemsGrid");
                    Storyboard.SetTargetProperty(sliderItemsGridWidthAnimation, new PropertyPath(Grid.WidthProperty));
                    sliderItemsGridWidthAnimation.To = 60;
                    sliderItemsGridWidthAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    sliderItemsGridWidthAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    // The items slider swaps icons: its close icon fades to 0 while its open icon
                    // fades to 1.
                    DoubleAnimation closeSliderItemIconOpacityPropertyAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(closeSliderItemIconOpacityPropertyAnimation, "CloseSliderItemIcon");
                    Storyboard.SetTargetProperty(closeSliderItemIconOpacityPropertyAnimation, new PropertyPath(Border.OpacityProperty));
                    closeSliderItemIconOpacityPropertyAnimation.To = 0;
                    closeSliderItemIconOpacityPropertyAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    closeSliderItemIconOpacityPropertyAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    DoubleAnimation openSliderItemsIconOpacityPropertyAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(openSliderItemsIconOpacityPropertyAnimation, "OpenSliderItemsIcon");
                    Storyboard.SetTargetProperty(openSliderItemsIconOpacityPropertyAnimation, new PropertyPath(Border.OpacityProperty));
                    openSliderItemsIconOpacityPropertyAnimation.To = 1;
                    openSliderItemsIconOpacityPropertyAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    openSliderItemsIconOpacityPropertyAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    // The open and close items buttons swap heights the same way as the main
                    // menu's, 40 for open and 0 for close.
                    DoubleAnimation closeMenuItemsBtnHeightPropertyAnimation = new DoubleAnimation();
                    Storyboard.SetTargetName(closeMenuItemsBtnHeightPropertyAnimation, "open_menu_items_btn");
                    Storyboard.SetTargetProperty(closeMenuItemsBtnHeightPropertyAnimation, new PropertyPath(Control.HeightProperty));
                    closeMenuItemsBtnHeightPropertyAnimation.To = 40;
                    closeMenuItemsBtnHeightPropertyAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                    closeMenuItemsBtnHeightPropertyAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    DoubleAnimation closeMenuBtnHeightAnimation1 = new DoubleAnimation();
                    Storyboard.SetTargetName(closeMenuBtnHeightAnimation1, "close_menu_items_btn");
                    Storyboard.SetTargetProperty(closeMenuBtnHeightAnimation1, new PropertyPath(Control.HeightProperty));
                    closeMenuBtnHeightAnimation1.To = 0;
                    closeMenuBtnHeightAnimation1.BeginTime = TimeSpan.FromMilliseconds(0);
                    closeMenuBtnHeightAnimation1.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                    // The items storyboard is started separately, resolving its names through
                    // close_menu_items_btn, and runs alongside the first.
                    Storyboard hideSliderMenuItemsBorderLabelsHeight = new Storyboard();
                    hideSliderMenuItemsBorderLabelsHeight.Children.Add(sliderItemsGridWidthAnimation);
                    hideSliderMenuItemsBorderLabelsHeight.Children.Add(closeSliderItemIconOpacityPropertyAnimation);
                    hideSliderMenuItemsBorderLabelsHeight.Children.Add(closeMenuItemsBtnHeightPropertyAnimation);
                    hideSliderMenuItemsBorderLabelsHeight.Children.Add(openSliderItemsIconOpacityPropertyAnimation);
                    hideSliderMenuItemsBorderLabelsHeight.Children.Add(closeMenuBtnHeightAnimation1);
                    hideSliderMenuItemsBorderLabelsHeight.Begin(close_menu_items_btn);
                }));

            }
            catch (Exception err)
            {
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Collapsing the sliders when the discount box gets focus keeps them from covering the
        /// input; the collapse runs again even if they are already closed.
        /// </summary>
        private async void discount_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                await Task.Run(() => Application.Current.Dispatcher.Invoke(new Action(() => AnimateCloseSliders())));
            }
            catch (Exception err)
            {
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Same collapse on entering the tips box.
        /// </summary>
        private async void tips1_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                await Task.Run(() => Application.Current.Dispatcher.Invoke(new Action(() => AnimateCloseSliders())));
            }
            catch (Exception err)
            {
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        /// <summary>
        /// On every activation, for instance after returning from another window, tidies the sales
        /// grid, recalculates totals and, if another user has signed in, reapplies permissions and
        /// redraws pinned categories.
        /// </summary>
        private async void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                // Removing the empty grid line before CalculateTotals keeps it out of the totals.
                RemoveEmptyDatagridSalesLine();
                CalculateTotals();

                // Only a session value that is exactly the string "true" counts; null, a missing
                // key or any other value leaves userChanged false.
                userChanged = LorroNia.Session.GetSessionVariable("userChanged") is "true" ? true : false;

                if (userChanged)
                {
                    // In return mode permissions are not reapplied on activation.
                    if (!isReturnMode)
                    {
                        ApplyPermissions();
                    }

                    await Task.Run(() => Application.Current.Dispatcher.Invoke(new Action(() => DrawPinnedItemCategories())));
                }

                // Focus ends on the barcode box whether or not the user changed.
                upc_txt.Focus();
            }
            catch (Exception err)
            {
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        
        /// <summary>
        /// Replaces the bound sales lines with a new collection holding the given lines, then
        /// refreshes the grid, selection and totals.
        /// </summary>
        public void SetSalesLines(ObservableCollection<SalesLine> sl)
        {
            try
            {
                // The new collection holds the same SalesLine objects, but later adds or removes
                // on it do not affect the caller's collection.
                saleslines = new ObservableCollection<POSSPRO_Models.SalesLine>(sl.ToList());
                
                // Empty lines are removed before binding, so the grid and totals never see them.
                RemoveEmptySalesLines();
                SalesDataGrid.ItemsSource = saleslines;
                // Selects the last row, which is the most recently added line.
                UIDatagridHelper.SelectRowByIndex(SalesDataGrid, SalesDataGrid.Items.Count - 1);
                CalculateTotals();
                // Lets pending UI work run so the grid shows the new lines before the method
                // returns.
                UILoader.DoEvents();
            }
            catch (Exception err)
            {
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Puts back the lines saved before mix-and-match pricing, if any were saved, and rebinds
        /// the grid through SetSalesLines.
        /// </summary>
        public void GetSalesLinesBeforeMixAndMatchIfExists()
        {
            try
            {
                // With an empty snapshot the current lines are left exactly as they are.
                if (salesLinesBeforeMixAndMatch.Count > 0)
                {
                    saleslines.Clear();

                    // Copies references into the current collection before the snapshot is
                    // cleared, so clearing it afterwards does not empty the restored lines.
                    foreach (POSSPRO_Models.SalesLine salesLine in salesLinesBeforeMixAndMatch)
                    {
                        saleslines.Add(salesLine);
                    }

                    salesLinesBeforeMixAndMatch.Clear();

                    // Passing saleslines itself is allowed because SetSalesLines copies it with
                    // ToList before replacing the field.
                    SetSalesLines(saleslines);
                }
            }
            catch (Exception err)
            {
                LorroNia.Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
