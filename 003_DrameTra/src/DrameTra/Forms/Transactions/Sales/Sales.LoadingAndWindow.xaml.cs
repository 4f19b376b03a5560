/*
 * Rebuilds the sales grid, the non-scannable item list and the extra detail list from held sales
 * or from past sales being voided or returned. It also runs the window's lifecycle. On load it
 * sets up an idle-sync timer, defaults, the cash client, a customer display, pinned items, the
 * scale and Verifone terminal requests. On close it undoes the scale and timer setup, saves the
 * pinned-items preference and shows the owner again. The Set... methods share the saleslines,
 * nonScannableItemLines and listSalesDetailExtra collections: each clears its collection first, so
 * a call replaces the content rather than appending to it. The grid loaders then push the lines to
 * the customer display and recalculate totals, in that order. Client-autocomplete and focus
 * handlers keep the client picker and the slide-out panels in step. Nearly every handler catches
 * its own exceptions, logs them and shows an error dialog; idleTimer_Tick only logs.
 */
using LorroNia;
using POSSPRO_Models;
using DrameTra.Forms.Loaders.IdleSyncLoader;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using MP7000;
using System.Resources;
using System.Collections.ObjectModel;
using UITouchBox;
using ZALTEVIK;
using System.Dynamic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DrameTra.Forms.Transactions.SalesCustomerDisplay;
using POSSPRO_Verifone;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Media;
using System.Windows.Threading;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for Sales.xaml
    /// </summary>
    public partial class Sales : Window
    {
        /// <summary>
        /// Turns held sale details into grid lines, re-reading each item record for barcode, name,
        /// unit, VAT, EBT flag, cost prices and photo, while prices, quantities and discounts come
        /// from the held detail. UP_QTY_decimal_precision is a numeric format string used for unit
        /// price and quantity only; discount and total are always formatted with "N2".
        /// </summary>
        public void SetDatagridSourceFromHold(List<SalesDetailHold> holdDetails, string UP_QTY_decimal_precision = "N2")
        {
            try
            {
                // Reassigned for every detail before use, so no value carries over from one line
                // to the next.
                string taxableTXT = "";
                // Clearing first means restoring a hold replaces whatever was in the grid instead
                // of merging with it.
                saleslines.Clear();
                foreach (SalesDetailHold detail in holdDetails)
                {
                    // One record lookup per detail line, so a hold with 20 lines causes 20 item
                    // loads.
                    Item item = Items.LoadRecordByID(detail.item_id);

                    // Lines for which IsLegalAgeValidated returns false are left out of the grid
                    // with no message here, so the restored sale can have fewer lines than the
                    // hold.
                    if (IsLegalAgeValidated(item))
                    {
                        // Any non-blank VAT value is capitalised, e.g. "yes" becomes "Yes" and
                        // "no" becomes "No"; a blank or whitespace value becomes "No". Only the
                        // exact text "Yes" later adds the "(T)" marker, and only "No" forces a
                        // zero VAT rate.
                        taxableTXT = string.IsNullOrEmpty(item.vat) == false && string.IsNullOrWhiteSpace(item.vat) == false ? StringManipulation.FirstCharToUpper(item.vat) : "No";

                        // disc1 is treated as a percentage: 10 means ten percent off the line.
                        double discount_percentage = Convert.ToDouble(detail.disc1);
                        string ItemDescription = string.IsNullOrEmpty(detail.giftCardNumber) ? item.name : "[" + detail.giftCardNumber + "] " + item.name;
                        // The " (EBT)" suffix needs three things: the item flag is non-empty, the
                        // flag is not "0", and EBT is switched on in the stock parameters ("1").
                        // If any of these fails, the suffix is empty.
                        string IsEbt = string.IsNullOrEmpty(item.isEbt) || item.isEbt == "0" || Session.stock_parameters.ebtActive != "1" ? "" : " (EBT)";

                        // Display price example: unitPriceSC 3.5, format "N2", taxable "Yes" and
                        // EBT active gives "3.50 (T) (EBT)". The same item when not taxable shows
                        // "3.50 (EBT)". UP keeps the plain "3.50" so calculations never parse the
                        // markers.
                        string ItemInGridUP = taxableTXT == "Yes" ? Convert.ToDouble(detail.unitPriceSC).ToString(UP_QTY_decimal_precision) + " (T)" + IsEbt : Convert.ToDouble(detail.unitPriceSC).ToString(UP_QTY_decimal_precision) + IsEbt;

                        // TOTAL is qty × price × (1 − discount/100); for example, qty 2, price
                        // 3.50 and discount 10 give 2 × 3.50 × 0.9 = "6.30". VATRate is "0" for
                        // non-taxable lines, the item's rate in "N2" when it has one, otherwise
                        // "0.00". MMISkip is true whenever the hold carries a bundle name.
                        saleslines.Add(new SalesLine
                        {
                            ItemID = detail.item_id.ToString(),
                            UPC = item.barCode,
                            Description = ItemDescription,
                            UP = Convert.ToDouble(detail.unitPriceSC).ToString(UP_QTY_decimal_precision), // unit price from database
                            UPInGrid = ItemInGridUP, // unit price display on Sales UI Grid ItemUP
                            QTY = Convert.ToDouble(detail.qty).ToString(UP_QTY_decimal_precision),
                            Taxable = taxableTXT,
                            Unit = item.unit,
                            Discount = discount_percentage.ToString("N2"),
                            GiftCardNumber = detail.giftCardNumber,
                            TOTAL = (Convert.ToDouble(detail.qty) * Convert.ToDouble(detail.unitPriceSC) * (1 - discount_percentage / 100)).ToString("N2"),
                            ITEMTYPE = detail.itemType,
                            WAREHOUSEID = detail.warehouse_id.ToString(),
                            ZONEID = detail.zone_id.ToString(),
                            RELATEDTO = detail.relatedTo.GetValueOrDefault().ToString(),
                            MainLineNbr = detail.mainLineNbr.ToString(),
                            AvCostPriceSc = item.avCostPriceSc.ToString(),
                            AvCostPriceLc = item.avCostPriceLc.ToString(),
                            AvCostPriceFc = item.avCostPriceFc.ToString(),
                            VATRate = taxableTXT == "No" ? "0" : item.vatRate.HasValue ? item.vatRate.GetValueOrDefault().ToString("N2") : "0.00",
                            NegativeQtyReason = detail.negativeQtyReason,
                            ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto),
                            MMIPrice = detail.mixAndMatchPrice.ToString(),
                            MMIRuleCode = detail.mmiRuleCode,
                            MMIRequiredQTY = detail.requiredQty.ToString(),
                            IsEbt = item.isEbt,
                            BundleName = detail.bundleName,
                            BundleNumber = detail.bundleNumber,
                            MMISkip = !string.IsNullOrEmpty(detail.bundleName) //set true is there is a bundle name because as a bundle will later be applied, we do not want our service to do so
                        });
                    }
                }

                // customerDisplay is only opened in Window_Loaded when more than one screen
                // exists, so on a single-screen setup it stays null and this push is skipped.
                customerDisplay?.SetSalesLines(saleslines);

                // Totals are recomputed only after the whole list is rebuilt, so they reflect just
                // the lines that passed the age check.
                CalculateTotals(false);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Loads the lines of an existing sale for a void or return. When negateItemQuantity is
        /// true, each line's QTY is multiplied by −1, e.g. a sold qty of 3 shows as "-3.00" with
        /// "N2". Unlike the hold loader there is no age check, and the item type comes from
        /// GetItemType instead of the stored detail.
        /// </summary>
        public void SetDatagridSourceFromSales(List<SalesDetail> stock_mvtdetails, bool negateItemQuantity, string UP_QTY_decimal_precision = "N2")
        {
            try
            {
                // Recomputed for each detail before use, so a previous line's value never leaks
                // into the next one.
                string taxableTXT = "";
                saleslines.Clear();
                foreach (SalesDetail detail in stock_mvtdetails)
                {
                    // The item record supplies barcode, name, unit, VAT, EBT flag, cost prices and
                    // photo, while price, quantity and discount come from the sale detail.
                    Item item = Items.LoadRecordByID(detail.item_id);

                    // Same VAT rule as the hold loader: a non-blank value is capitalised, a blank
                    // one becomes "No", and only "Yes" later shows "(T)".
                    taxableTXT = string.IsNullOrEmpty(item.vat) == false && string.IsNullOrWhiteSpace(item.vat) == false ? StringManipulation.FirstCharToUpper(item.vat) : "No";

                    double discount_percentage = Convert.ToDouble(detail.disc1);
                    string ItemDescription = string.IsNullOrEmpty(detail.giftCardNumber) ? item.name : "[" + detail.giftCardNumber + "] " + item.name;
                    // EBT suffix appears only for a non-empty flag other than "0" while EBT is
                    // active ("1") in the stock parameters.
                    string IsEbt = string.IsNullOrEmpty(item.isEbt) || item.isEbt == "0" || Session.stock_parameters.ebtActive != "1" ? "" : " (EBT)";

                    string ItemInGridUP = taxableTXT == "Yes" ? Convert.ToDouble(detail.unitPriceSC).ToString(UP_QTY_decimal_precision) + " (T)" + IsEbt : Convert.ToDouble(detail.unitPriceSC).ToString(UP_QTY_decimal_precision) + IsEbt;

                    // The type is looked up from both the item id and its sub-group id, and is
                    // also what ends up in the line's ITEMTYPE.
                    string itemType = GetItemType(detail.item_id, detail.sub_group_id);
                    // Gift card, correction and store credit receipt lines cannot be voided or
                    // returned. The user gets a warning toast and the loop moves on without adding
                    // the line, so these lines never reach the grid or the totals.
                    if (itemType == "GiftCard" || itemType == "CorrectionItem" || itemType == "StoreCreditReceiptItem")
                    {
                        // The caption defaults to the gift card wording and is overwritten for the
                        // other two types, so exactly one caption matches the skipped line.
                        string ItemTypeCaption = "Gift Card Item";
                        if (itemType == "CorrectionItem")
                        {
                            ItemTypeCaption = "Correction Item";
                        }
                        if (itemType == "StoreCreditReceiptItem")
                        {
                            ItemTypeCaption = "Store Credit Receipt Item";
                        }
                        Message.Notify("The sales being Voided/Returned includes a " + ItemTypeCaption + " which cannot be Voided/Returned." + Environment.NewLine + "The " + ItemTypeCaption + " will be skipped in the Void/Return procedure!", "Warning", ToastNotificationType.Warning);
                        continue;
                    }

                    // A factor of 1 leaves quantities unchanged; −1 turns them into return
                    // quantities.
                    double negator = negateItemQuantity ? -1 : 1;

                    saleslines.Add(new SalesLine
                    {
                        ItemID = detail.item_id.ToString(),
                        UPC = item.barCode,
                        Description = ItemDescription,
                        UP = Convert.ToDouble(detail.unitPriceSC).ToString(UP_QTY_decimal_precision), // unit price from database
                        UPInGrid = ItemInGridUP, // unit price display on Sales UI Grid ItemUP
                        QTY = (negator * Convert.ToDouble(detail.qty)).ToString(UP_QTY_decimal_precision),
                        Taxable = taxableTXT,
                        Unit = item.unit,
                        Discount = discount_percentage.ToString("N2"),
                        GiftCardNumber = detail.giftCardNumber,
                        TOTAL = (Convert.ToDouble(detail.qty) * Convert.ToDouble(detail.unitPriceSC) * (1 - discount_percentage / 100)).ToString("N2"),
                        ITEMTYPE = itemType,
                        WAREHOUSEID = detail.warehouse_id.ToString(),
                        ZONEID = detail.zone_id.ToString(),
                        RELATEDTO = detail.relatedTo.GetValueOrDefault().ToString(),
                        MainLineNbr = detail.mainLineNbr.ToString(),
                        AvCostPriceSc = item.avCostPriceSc.ToString(),
                        AvCostPriceLc = item.avCostPriceLc.ToString(),
                        AvCostPriceFc = item.avCostPriceFc.ToString(),
                        VATRate = taxableTXT == "No" ? "0" : item.vatRate.HasValue ? item.vatRate.GetValueOrDefault().ToString("N2") : "0.00",
                        ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto),
                        MMIPrice = detail.mixAndMatchPrice.ToString(),
                        MMIRuleCode = detail.mmiRuleCode,
                        MMIRequiredQTY = detail.requiredQty.ToString(),
                        IsEbt = item.isEbt
                    });
                }

                // Skipped when no customer display was opened because only one screen is attached.
                customerDisplay?.SetSalesLines(saleslines);

                // Runs after all kept lines are added, so skipped gift card, correction and store
                // credit lines do not count toward the totals.
                CalculateTotals(false);

                UILoader.DoEvents();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Rebuilds the non-scannable item list from a hold. Code, description, unit price (the LC
        /// price), quantity, line number and notes come from the held detail; only the taxable flag
        /// is read from the item record. This list is not pushed to the customer display and does
        /// not trigger a totals recalculation here.
        /// </summary>
        public void SetNonScannableItemsListFromHold(List<SalesDetailNonScannableItemHold> stock_mvtdetails_nonscannable)
        {
            try
            {
                var taxableTXT = false;
                nonScannableItemLines.Clear();
                foreach (SalesDetailNonScannableItemHold detail in stock_mvtdetails_nonscannable)
                {
                    var item = Items.LoadRecordByID(detail.item_id);

                    // Taxable is true for any non-whitespace VAT text, whatever it says, so the
                    // value "No" also yields true here. This differs from the grid loaders, which
                    // compare against "Yes" and "No".
                    if (string.IsNullOrEmpty(item.vat) == false && string.IsNullOrWhiteSpace(item.vat) == false)
                    {
                        taxableTXT = true;
                    }
                    else
                    {
                        taxableTXT = false;
                    }

                    nonScannableItemLines.Add(new NonScannableItemLine()
                    {
                        item_id = detail.item_id,
                        UPC = detail.itemCode,
                        description = detail.description,
                        up = detail.unitPriceLC,
                        qty = detail.qty,
                        taxable = taxableTXT,
                        mainLineNbr = detail.mainLineNbr,
                        notes = detail.notes
                    });
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Same rebuild as the hold version, but fed from the details of a saved sale; the list is
        /// cleared first, so an empty input leaves it empty.
        /// </summary>
        public void SetNonScannableItemsListFromSales(List<SalesDetailNonScannableItem> stock_mvtdetails_nonscannable)
        {
            try
            {
                var taxableTXT = false;
                nonScannableItemLines.Clear();
                foreach (SalesDetailNonScannableItem detail in stock_mvtdetails_nonscannable)
                {
                    var item = Items.LoadRecordByID(detail.item_id);

                    // True whenever the item's VAT field holds any non-whitespace text.
                    taxableTXT = string.IsNullOrEmpty(item.vat) == false && string.IsNullOrWhiteSpace(item.vat) == false ? true : false;

                    nonScannableItemLines.Add(new NonScannableItemLine()
                    {
                        item_id = detail.item_id,
                        UPC = detail.itemCode,
                        description = detail.description,
                        up = detail.unitPriceLC,
                        qty = detail.qty,
                        taxable = taxableTXT,
                        mainLineNbr = detail.mainLineNbr,
                        notes = detail.notes
                    });
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Replaces listSalesDetailExtra with the given extras, adding each element as-is in input
        /// order; an empty list simply leaves the collection empty.
        /// </summary>
        public void SetExtraItemDetailsListFromOrder(List<SalesDetailExtra> extra_mvt_details)
        {
            try
            {
                listSalesDetailExtra.Clear();

                foreach (SalesDetailExtra extra_mvt in extra_mvt_details)
                {
                    listSalesDetailExtra.Add(extra_mvt);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
                return;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Fires every 30 seconds once Window_Loaded has started the timer. Example: with a
        /// 5-minute timeout and the last input at 10:00:00, a tick at 10:05:10 sees 5.17 minutes
        /// and may start a sync. Because of the 30-second interval, the sync can start up to half a
        /// minute after the timeout is reached.
        /// </summary>
        private void idleTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // A timeout of zero or less turns idle syncing off even if the timer is running.
                if (syncIdleTimeoutMinutes <= 0)
                    return;
                // Check if user inactivity exceeds the timeout
                if ((DateTime.Now - lastActivityTime).TotalMinutes >= syncIdleTimeoutMinutes)
                {
                    // Only trigger if these forms aren't open and no items are in the sale
                    bool isSalesPaymentOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.SalesPayment.SalesPayment");
                    // The sync is held back while any of these four transaction forms is open. It
                    // is also held back while the current sale has lines, so a sale in progress is
                    // never interrupted.
                    bool isPlaceOnHoldOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.PlaceOnHold.PlaceOnHold");
                    bool isRestoreSaleOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.RestoreSale.RestoreSale");
                    bool isReprintOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.ReprintSales.ReprintSales");

                    if (!isSalesPaymentOpen && !isPlaceOnHoldOpen && !isRestoreSaleOpen && !isReprintOpen && saleslines.Count == 0)
                    {
                        // Stopping before the modal dialog keeps further ticks from starting
                        // another sync while the first dialog's message loop is running.
                        idleTimer.Stop();
                        try
                        {
                            new IdleSyncLoader() { Owner = this }.ShowDialog();
                        }
                        finally
                        {
                            // In finally, so even if the dialog throws, the inactivity clock
                            // restarts from now and the timer runs again; the next sync then needs
                            // a full new timeout of inactivity.
                            lastActivityTime = DateTime.Now;
                            idleTimer.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failing tick never raises a dialog on its own.
                LorroNia.Log.LogError(ex);
            }
        }

        /// <summary>
        /// Called from the preview input handlers set up in Window_Loaded; any mouse, key or touch
        /// input pushes the idle deadline forward.
        /// </summary>
        private void ResetIdleTimer()
        {
            lastActivityTime = DateTime.Now;
        }

        /// <summary>
        /// The startup order matters: UI defaults and the client come first, then the optional
        /// customer display, then the EBT and dual-pricing layout. After that the focus goes to the
        /// barcode box and windowLoaded is set, and only then come the pinned-item animations and
        /// the device setup.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SubScribeToFocusEvent();

                // The timer and its input hooks are only set up when syncing is not paused and a
                // positive timeout is set; otherwise idle sync never runs for this window.
                if (!syncPaused && syncIdleTimeoutMinutes > 0)
                {
                    // Initialize the timer
                    idleTimer.Interval = TimeSpan.FromSeconds(30); // Check every 30 seconds
                    // Preview events tunnel down from the window, so input reaches ResetIdleTimer
                    // even when a child control later handles it.
                    idleTimer.Tick += idleTimer_Tick;
                    idleTimer.Start();

                    // Subscribe to user activity events
                    this.PreviewMouseMove += (s, ev) => ResetIdleTimer();
                    this.PreviewKeyDown += (s, ev) => ResetIdleTimer();
                    this.PreviewMouseLeftButtonDown += (s, ev) => ResetIdleTimer();
                    this.PreviewMouseRightButtonDown += (s, ev) => ResetIdleTimer();
                    this.PreviewTouchDown += (s, ev) => ResetIdleTimer();
                }

                // Defaults are filled before the default cash client is selected, so the client
                // selection is applied on top of them.
                FillDefaultValues();

                // The window starts every sale on the configured default cash client; the empty
                // string is passed as the second argument.
                SelectClient(Session.settings.default_cash_client_id, "");

                if (UIScreenHandler.ScreenCount() > 1)
                {
                    // Only opened when a second screen exists, which is why every use of
                    // customerDisplay in this file is null-conditional.
                    customerDisplay = UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.SalesCustomerDisplay.SalesCustomerDisplay", this, true, false);
                }

                ToggleDualPricingTotals();
                ShowEBTPaymentButtons();

                upc_txt.Focus();

                // Set before the pinned-item animations and the device setup, which are awaited
                // afterwards.
                windowLoaded = true;

                if (PinnedItemsAllowed && PinnedItemsExpanded)
                {
                    // Task.Run wraps a Dispatcher.Invoke, so the animation and category drawing
                    // still run on the UI thread. Awaiting each call in turn keeps them in
                    // sequence: the panel opens before the categories are drawn.
                    await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimatePinnedItems(true)));
                    await Task.Run(() => Application.Current.Dispatcher.Invoke(() => DrawPinnedItemCategories(false)));
                }
                else
                {
                    await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimatePinnedItems(false)));
                }

                // The scale setup and then the Verifone requests run on a thread-pool thread, one
                // after the other, after the pinned-items work.
                await Task.Run(() => LoadScaleLibrary());
                await Task.Run(() => SendVerifoneRequests());
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// With EBT active ("1") the two EBT buttons are shown and the payment grid widens from 3
        /// to 5 columns; otherwise they are collapsed and 3 columns remain.
        /// </summary>
        private void ShowEBTPaymentButtons()
        {
            try
            {
                var isEbtActive = Session.stock_parameters.ebtActive == "1";

                ebt_snap_btn.Visibility = isEbtActive ? Visibility.Visible : Visibility.Collapsed;
                ebt_cash_btn.Visibility = isEbtActive ? Visibility.Visible : Visibility.Collapsed;

                payment_buttons_sp.Columns = isEbtActive ? 5 : 3;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Only the "Zebra-MP7000" scale preference creates a device object: it is built, asked for
        /// its scanner and then enabled, in that order. Any other value leaves mp7000ScannerScale
        /// untouched.
        /// </summary>
        private void LoadScaleLibrary()
        {
            try
            {
                if (preferences["ScaleModel"].preferenceValue == "Zebra-MP7000")
                {
                    mp7000ScannerScale = new MP7000ScannerScale();
                    mp7000ScannerScale.performGetScanner();
                    mp7000ScannerScale.OnEnableScanner();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Undoes LoadScaleLibrary under the same preference check: disable, disconnect, then drop
        /// the reference. If the preference is MP7000 but the object was never created, the
        /// resulting exception is caught and reported.
        /// </summary>
        private void UnLoadScaleLibrary()
        {
            try
            {
                if (preferences["ScaleModel"].preferenceValue == "Zebra-MP7000")
                {
                    mp7000ScannerScale.OnDisableScanner();
                    mp7000ScannerScale.Disconnect();
                    mp7000ScannerScale = null;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Time sync runs first, then partial authorization is switched off. If the time sync
        /// throws, the second request is skipped.
        /// </summary>
        private void SendVerifoneRequests()
        {
            try
            {
                VerifoneHelper.TimeSyncVerifoneTerminal();
                VerifoneHelper.SetPartialAuthorizationOffOnVerifoneTerminal();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Reads a Verifone response dictionary. Success means RESULT_CODE is present and equals
        /// "-1". A missing key or any other code counts as failure, and the error toast joins
        /// RESULT_CODE, RESULT, RESPONSE_TEXT and TERMINATION_STATUS with " / ". Toasts go through
        /// Dispatcher.Invoke so the method can be called from a worker thread.
        /// </summary>
        private bool ResponseSuccessfull(Dictionary<string, string> response, bool showSuccessNotification = true)
        {
            try
            {
                if (response.ContainsKey("RESULT_CODE"))
                {
                    if (response["RESULT_CODE"] == "-1")
                    {
                        // The success toast can be suppressed with showSuccessNotification, but an
                        // error toast is always shown.
                        if (showSuccessNotification)
                            Application.Current.Dispatcher.Invoke(() => { Message.Notify(Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT"), Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS"), ToastNotificationType.Success); });

                        return true;
                    }
                    else
                    {
                        var message = Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + " / " + Dictionary.GetDictionaryEntry(response, "RESULT") + " / " + Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + " / " + Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + " / ";
                        Application.Current.Dispatcher.Invoke(() => { Message.Notify(message, "VERIFONE Time Sync Error", ToastNotificationType.Error); });
                        return false;
                    }
                }
                else
                {
                    var message = Dictionary.GetDictionaryEntry(response, "RESULT_CODE") + " / " + Dictionary.GetDictionaryEntry(response, "RESULT") + " / " + Dictionary.GetDictionaryEntry(response, "RESPONSE_TEXT") + " / " + Dictionary.GetDictionaryEntry(response, "TERMINATION_STATUS") + " / ";
                    Application.Current.Dispatcher.Invoke(() => { Message.Notify(message, "VERIFONE Time Sync Error", ToastNotificationType.Error); });
                    return false;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }

            // Reached only when an exception was caught above, so any failure to read the response
            // counts as unsuccessful.
            return false;
        }

        /// <summary>
        /// Teardown order: release the scale, stop the idle timer, save whether pinned items were
        /// expanded as "yes" or "no", show the owner window again, then switch the database
        /// connection back to auto-close. An exception at any step skips the steps after it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                UnLoadScaleLibrary();

                // Mirrors the start-up condition only partly: the timer is unhooked whenever sync
                // is not paused, whether or not a positive timeout started it.
                if (!syncPaused)
                {
                    idleTimer.Tick -= idleTimer_Tick;
                    idleTimer.Stop();
                }

                var PinnedItemsExpandedPreference = preferences["PinnedItemsExpanded"];
                PinnedItemsExpandedPreference.preferenceValue = PinnedItemsExpanded ? "yes" : "no";
                SystemPreferences.UpdateRecordByDescription(PinnedItemsExpandedPreference);

                this.Owner.Show();
                DBConnect.SetAutoCloseConnection(true);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void customer_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {

                // The client list is reloaded on every key release and handed to the autocomplete
                // along with the results panel. The autocomplete writes the chosen id back through
                // ref into sales_client_id and gets upc_txt as the follow-up control.
                UIAutocomplete.Autocompletetxt(sender, ((TextBox)sender).Text, result_stack_pnl, Clients.LoadClientsList(), ref sales_client_id, upc_txt);

                // The Down arrow moves focus into the results panel so the user can pick a client
                // with the keyboard.
                if (e.Key == Key.Down)
                    result_stack_pnl.Focus();

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {

            try
            {
                // Escape anywhere in the window closes the client suggestions.
                if (e.Key == Key.Escape)
                    UIAutocomplete.HideAutocompleteResults(result_stack_pnl);

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }

        }

        /// <summary>
        /// A click on the window background closes the client suggestions and the slide-out panels,
        /// then returns focus to the barcode box for the next scan.
        /// </summary>
        private async void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UIAutocomplete.HideAutocompleteResults(result_stack_pnl);
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void customer_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Keeps the selected client id in step with the text as it changes.
                ExctractIDFromClientAutocomplete();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Three outcomes: barcode-only client selection without the manager override sends focus
        /// to the loyalty card box; an existing sale that may not change client sends focus back to
        /// the barcode box; otherwise the text is selected for retyping. The first rule is checked
        /// first, so it wins when both apply.
        /// </summary>
        private async void customer_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));

                if (ClientSelectionBarcodeOnly && !manager_can_select_client_without_barcode)
                {
                    Message.Notify("Client Selection Not Allowed! Please Scan the Loyalty Card to Select a Client", "Warning", ToastNotificationType.Warning);
                    loyalty_card_number_txt.Focus();
                }
                else if (saleslines.Count > 0 && !AllowClientChangeAfterItemsAreFilled)
                {
                    Message.Notify("Customer Selection Cannot be Changed Since Items Already Exist in the Sales", "Warning", ToastNotificationType.Warning);
                    upc_txt.Focus();
                }
                else
                {
                    customer_txt.SelectAll();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }

        }

        private void customer_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The suggestions stay open while focus is on the results panel, its border or its
                // scroll viewer, so moving into the list to pick a client does not close it.
                if (!result_stack_pnl.IsFocused && !client_autocomplete_brd.IsFocused && !client_autocomplete_scrlvwr.IsFocused)
                {
                    UIAutocomplete.HideAutocompleteResults(result_stack_pnl);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Entering the barcode box closes the slide-out panels first, then hides any client
        /// suggestions left open.
        /// </summary>
        private async void upc_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                UIAutocomplete.HideAutocompleteResults(result_stack_pnl);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }

        }
    }
}
