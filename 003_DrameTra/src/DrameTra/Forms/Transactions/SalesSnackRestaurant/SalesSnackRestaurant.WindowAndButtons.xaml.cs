/*
 * Runs window startup and the toolbar buttons of the snack sales screen. On load it starts an idle
 * timer that opens a sync loader once no one has touched the window for syncIdleTimeoutMinutes and
 * the sale is empty. It also opens the customer display and sends terminal setup calls on a
 * background thread. Most buttons check flags in the shared salesMetaData dictionary, such as
 * "salesRestored" and "permissions". They then pass data to the next form through Session flash
 * variables or objects, which must be set before UIFormsHelper.OpenForm is called. SetPermissions
 * has to run before ApplyPermissions, because ApplyPermissions reads the permissions field and
 * copies it into salesMetaData, where later handlers look for it.
 */
using SolleRia;
using DrameTra.Forms.Transactions.SalesPayment;
using DrameTra.Forms.Transactions.SnackSalesCustomerDisplay;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using POSSPRO_Verifone;
using ZALTEVIK;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrameTra.Forms.DescriptionInputBox;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Reflection;
using DrameTra.Forms.Transactions.SnackSalesRestore;
using DrameTra.Forms.Transactions.SnackSalesPlaceOnHold;
using DrameTra.Forms.Transactions.GiftCardSales;
using DrameTra.Forms.Transactions.ReprintSales;
using System.Windows.Threading;
using DrameTra.Forms.Loaders.IdleSyncLoader;

namespace DrameTra.Forms.Transactions.SalesSnackRestaurant
{
    /// <summary>
    /// Interaction logic for SalesSnackRestaurant.xaml
    /// </summary>
    public partial class SalesSnackRestaurant : Window
    {
        /// <summary>
        /// Because this handler is async void, the catch below is the only place where a failure of
        /// the awaited terminal task is logged and shown. Task.Run keeps the slow terminal calls
        /// off the UI thread, so the window renders while they run.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Initialize idle timer for background sync
                if (!syncPaused && syncIdleTimeoutMinutes > 0)
                {
                    // The timer only polls every 30 seconds, so a sync starts up to 30 seconds
                    // after the timeout has passed. With a 5 minute timeout and the last touch at
                    // minute 0, the loader opens on the first tick between 5:00 and 5:30.
                    idleTimer.Interval = TimeSpan.FromSeconds(30);
                    idleTimer.Tick += idleTimer_Tick;
                    idleTimer.Start();

                    // Preview events tunnel from the window down, so a move, key or touch over any
                    // child control counts as activity, even if that control marks the event
                    // handled. These lambdas are anonymous and cannot be unsubscribed later.
                    this.PreviewMouseMove += (s, ev) => ResetIdleTimer();
                    this.PreviewKeyDown += (s, ev) => ResetIdleTimer();
                    this.PreviewMouseLeftButtonDown += (s, ev) => ResetIdleTimer();
                    this.PreviewMouseRightButtonDown += (s, ev) => ResetIdleTimer();
                    this.PreviewTouchDown += (s, ev) => ResetIdleTimer();
                }

                //open Customer display
                ShowCustomerDisplay();

                // Show dual pricing totals if enabled
                ToggleDualPricingTotals();

                // send requests to verifone
                await Task.Run(() => SendVerifoneRequests());
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Fires on the UI thread. It compares the time since the last input with the timeout and
        /// opens the loader only when the sale is empty and none of the four named forms is open.
        /// For example, if a sale still holds one line, the tick does nothing and the check repeats
        /// 30 seconds later.
        /// </summary>
        private void idleTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // A timeout of zero or less disables the sync even while the timer is running.
                if (syncIdleTimeoutMinutes <= 0) return;

                if ((DateTime.Now - lastActivityTime).TotalMinutes >= syncIdleTimeoutMinutes)
                {
                    // Forms are found by their full type-name string, so renaming one of these
                    // classes makes its check silently return false.
                    bool isPaymentFormOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.SalesPayment.SalesPayment");
                    bool isPlaceOnHoldFormOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.PlaceOnHold.PlaceOnHold");
                    bool isRestoreSaleFormOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.RestoreSale.RestoreSale");
                    bool isReprintSalesFormOpen = UIFormsHelper.IsFormOpen("DrameTra.Forms.Transactions.ReprintSales.ReprintSales");

                    if (!isPaymentFormOpen && !isPlaceOnHoldFormOpen && !isRestoreSaleFormOpen && !isReprintSalesFormOpen && salesLines.Count <= 0)
                    {
                        // Show idle sync loader
                        idleTimer.Stop();
                        // The timer is stopped before the modal loader opens. ShowDialog pumps
                        // messages, and a running timer could otherwise tick again and open a
                        // second loader.
                        try
                        {
                            var loaderWindow = new DrameTra.Forms.Loaders.IdleSyncLoader.IdleSyncLoader();
                            loaderWindow.Owner = this;
                            loaderWindow.ShowDialog();
                        }
                        finally
                        {
                            // Reset activity timer after sync
                            lastActivityTime = DateTime.Now;
                            // The finally block runs even if the loader throws. It stamps the
                            // activity time and restarts the timer, so the next sync waits a full
                            // timeout again instead of firing on the very next tick.
                            idleTimer.Start();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
            }
        }

        /// <summary>
        /// Only records the time of the last input. The timer keeps running, and each tick measures
        /// elapsed time from this stamp.
        /// </summary>
        private void ResetIdleTimer()
        {
            lastActivityTime = DateTime.Now;
        }

        /// <summary>
        /// Called on a thread-pool thread from Window_Loaded. The time sync runs first, and if it
        /// throws, the partial-authorization setting is not sent.
        /// </summary>
        public void SendVerifoneRequests()
        {
            try
            {
                //send times
                VerifoneHelper.TimeSyncVerifoneTerminal();

                //send part auth off
                VerifoneHelper.SetPartialAuthorizationOffOnVerifoneTerminal();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Replaces allCategories with the full category set. If loading fails, the field keeps
        /// whatever it held before.
        /// </summary>
        private void FillCategoriesArray()
        {
            try
            {
                allCategories = SolleRia.SalesSnackResaurant.GetAllCategoriesArray();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The display opens only when more than one screen is present. Otherwise customerDisplay
        /// stays null, which is why every caller checks it before use.
        /// </summary>
        public void ShowCustomerDisplay()
        {
            try
            {
                customerDisplay = UIScreenHandler.ScreenCount() > 1 ? (SnackSalesCustomerDisplay.SnackSalesCustomerDisplay)UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.SnackSalesCustomerDisplay.SnackSalesCustomerDisplay",this) : null;
                if (customerDisplay != null)
                {
                    // Hands the display the same salesMetaData dictionary, so it starts from the
                    // current sale state.
                    customerDisplay.NewSales(salesMetaData);
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }


        /// <summary>
        /// With no argument, permissions are loaded for the four action groups named in the string.
        /// A passed list replaces them as given. If loading throws, the field keeps its previous
        /// value.
        /// </summary>
        public void SetPermissions(List<UserPermission> permissionsList = null)
        {
            try
            {
                if (permissionsList == null)
                {
                    permissions = UserPermissions.LoadRecordsByUserIdandAction("snack_sales, pos_manager, sales_payment, reprint_sales", 0);
                }
                else
                {
                    permissions = permissionsList;
                }                
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }


        public void ApplyPermissions()
        {
            try
            {
                // The list is stored in salesMetaData because the reprint and payment-correction
                // paths read it from there, not from the field.
                if (salesMetaData.ContainsKey("permissions"))
                {
                    salesMetaData["permissions"] = permissions;
                }
                else
                {
                    salesMetaData.Add("permissions", permissions);
                }

                // Each button maps to one action under the "snack_sales" group. Note that the
                // reprint button checks "reprint_sales" within that group.
                edit_price_btn.IsEnabled  = permissions.SearchForPermission("snack_sales", "edit_price");
                place_on_hold_btn.IsEnabled = permissions.SearchForPermission("snack_sales", "place_on_hold");
                restore_btn.IsEnabled = permissions.SearchForPermission("snack_sales", "restore");
                reprint_btn.IsEnabled = permissions.SearchForPermission("snack_sales", "reprint_sales");
                payment_correction_btn.IsEnabled = permissions.SearchForPermission("snack_sales", "correct_payments");
                gift_card_sales_btn.IsEnabled = permissions.SearchForPermission("snack_sales", "gift_card_sales");
                discard_btn.IsEnabled = permissions.SearchForPermission("snack_sales", "discard");
                online_sales_btn.IsEnabled = permissions.SearchForPermission("snack_sales", "online_sales");
                misc_sales_btn.IsEnabled = permissions.SearchForPermission("snack_sales", "miscellaneous_sales");
                // The "other" payment button is enabled whatever the user's permissions are.
                other_btn.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(),"POSSPRO ERROR - "+ MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Asks for confirmation only when the net total label shows a non-zero amount. The label
        /// is compared as text, so both "0.00" and the primary currency's description followed by "
        /// 0.00" count as empty. A label reading "12.50" triggers the prompt.
        /// </summary>
        private void restore_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (net_total_amount.Content.ToString() != "0.00" && net_total_amount.Content.ToString() != Session.primary_currency.nativeDescription + " 0.00")
                {
                    var result = Message.Show(this, "Are you sure to discard the current sales and restore another sales?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // Message.Show returns the chosen button as a string, so "No" cancels the
                    // restore.
                    if (result == "No")
                    {
                        return;
                    }
                }

                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.SnackSalesRestore.SnackSalesRestore", this);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// A sale restored from hold has already been sent to the kitchen, so it may not be
        /// discarded. Any other sale is reset through NewSales(true), while the correction path
        /// resets with NewSales(false).
        /// </summary>
        private void discard_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!(bool)salesMetaData["salesRestored"])
            {
                NewSales(true);
            }
            else
            {
                Message.Notify("Sales On Hold Cannot be discarded because they are already sent to Kitchen", "Already Printed", ToastNotificationType.Warning);
            }
        }
        private void reprint_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (!(bool)salesMetaData["salesRestored"])
                {
                    // The reprint form gets the current user's permissions through a flash object,
                    // which must be set before the form opens.
                    Session.SetFlashObject("salesPermissions", salesMetaData["permissions"]);
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.ReprintSales.ReprintSales", this, true);
                }
                else
                {
                    Message.Notify("Sales On Hold Cannot be discarded because they are already sent to Kitchen", "Already Printed", ToastNotificationType.Warning);
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(),"POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
            
            
        }

        private void payment_correction_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Restored sales are refused here with the same notice the discard button shows.
                if (!(bool)salesMetaData["salesRestored"])
                {
                    AddCorrectionItemAndOpenPayment();
                }
                else
                {
                    Message.Notify("Sales On Hold Cannot be discarded because they are already sent to Kitchen", "Already Printed", ToastNotificationType.Warning);
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Replaces the whole sale with a single correction item and opens payment in
        /// split-tender-only mode. The checks run in order: the user's permission, the user's
        /// confirmation, a configured SKU, and an item found for that SKU. Any failure stops before
        /// the sale is cleared.
        /// </summary>
        private void AddCorrectionItemAndOpenPayment()
        {
            try
            {
                // The permission is checked again from salesMetaData, even though ApplyPermissions
                // already enabled the button from the same list.
                if (!((List<UserPermission>)salesMetaData["permissions"]).SearchForPermission("snack_sales", "correct_payments"))
                {
                    Message.Notify("Correction item not allowed under current user permissions." + Environment.NewLine + "Contact your system administrator", "Warning", ToastNotificationType.Warning);
                    return;
                }

                if (!Message.UserValidatedAction("Are you sure you want to clear all items in the sales, and perform a payment correction?", this, null))
                {
                    return;
                }                

                var sku = preferences["CorrectionItemSku"].preferenceValue;                
                if (string.IsNullOrEmpty(sku))
                {
                    Message.Notify("Correction item was not defined under system preferences." + Environment.NewLine + "Contact your system adminstrator", "Warning", ToastNotificationType.Warning);
                    return;
                }
                var correction_item = POSSPRO_Models.Items.LoadRecordBySKU(sku);
                // An id of 0 means the SKU lookup found no item.
                if (correction_item.id == 0)
                {
                    Message.Notify("Correction item defined under system preferences was not found." + Environment.NewLine + "Contact your system administrator", "Error", ToastNotificationType.Error);
                    return;
                }

                // The sale is cleared before the item is added, so the correction item is the only
                // line.
                NewSales(false);
                AddItemToSalesLines(null, correction_item);
                // These three flash variables tell the payment form that this is a correction and
                // limit it to split tender. They must be set before OpenPaymentForm reads them.
                Session.SetFlashVariable("CorrectionItem", "yes");
                Session.SetFlashVariable("paymentModeSelected", "splitTender");
                Session.SetFlashVariable("paymentModeSelectedSplitTenderOnly", "yes");
                OpenPaymentForm();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this,err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        private void gift_card_sales_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToInt64 turns a null entry into 0, so an account number that is missing
                // as a value is treated the same as an undefined one.
                if (Convert.ToInt64(salesMetaData["giftCardSalesAccNum"])<=0)
                {
                    Message.Notify("Cannot Add Gift Card to the Sales. Contact your system administrator." + Environment.NewLine + "Gift Card Sales Account was Not Defined", "Error", ToastNotificationType.Error);
                    return;
                }


                // The gift card item is shared session state, and an id of zero or less means none
                // is configured.
                if (Session.gift_card_item.id <= 0)
                {
                    Message.Notify("Cannot Add Gift Card to the Sales. Contact your system administrator." + Environment.NewLine + "Gift Card Item was Not Defined", "Error", ToastNotificationType.Error);
                    return;
                }


                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.GiftCardSales.GiftCardSales", this);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this,err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Hands the current sale to the place-on-hold form. An empty sale is rejected first.
        /// </summary>
        private void place_on_hold_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (salesLines.Count <= 0)
                {
                    Message.Notify("Cannot Continue with Empty Sales", "Error", ToastNotificationType.Error);
                    return;
                }

                // The raw snack lines are passed as JSON, and a converted form is passed alongside
                // them.
                Session.SetFlashVariable("serializedJSONSnackSalesLines", JsonConvert.SerializeObject(salesLines));
                // Convert SnackSalesLine to SalesLine.
                Dictionary<int, Object> convertedSalesMetaData = SolleRia.SalesSnackResaurant.ConvertSnackSalesLinesToSalesLines(salesLines);
                Session.SetFlashObject("snackSalesMetaData", salesMetaData);
                // The conversion result uses key 1 for the converted lines and key 2 for the extra
                // item lines.
                Session.SetFlashObject("snackSalesLines", convertedSalesMetaData[1]);
                Session.SetFlashObject("snackSalesLinesExtraItems", convertedSalesMetaData[2]);
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.SnackSalesPlaceOnHold.SnackSalesPlaceOnHold", this);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this,err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Every resize restarts category paging at page 1 and repopulates from offset 0.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            categoriesPageNumber = 1;
            PopulateCategories(0);
        }

        /// <summary>
        /// Rebuilds the sale from a saved hold record. The stored JSON replaces salesLines, each
        /// line's hasChanges is cleared to "0" so restored lines count as unchanged, and the notes,
        /// order number and description are copied back before the screen is redrawn. The
        /// "salesRestored" flag is set last, and it then blocks discard, reprint and payment
        /// correction for this sale.
        /// </summary>
        public void FillSalesFromHold(long recordId)
        {
            var snackSalesHold = SnackSalesHolds.LoadRecordById(recordId);
            salesLines = JsonConvert.DeserializeObject<SortedDictionary<long, SnackSalesLine>>(snackSalesHold.jsonSerializedSalesLines);

            foreach (var item in salesLines)
            {
                item.Value.hasChanges = "0";
            }

            salesMetaData["notes"] = snackSalesHold.notes;
            salesMetaData["orderNumber"] = snackSalesHold.orderNumber;
            salesMetaData["holdDescription"] = snackSalesHold.description;

            UpdateScreenLabels();
            PopulateSalesTypes(snackSalesHold.salesType);

            foreach (var item in salesLines)
            {
                AddItemPreview(item.Value);
            }

            salesMetaData["salesRestored"] = true;
        }

        private void edit_price_btn_Click(object sender, RoutedEventArgs e)
        {
            if (salesLines.Count <= 0)
            {
                Message.Notify("Cannot Continue with Empty Sales", "Error", ToastNotificationType.Error);
                return;
            }

            // The edit-price form receives the current subtotal and tax total through flash
            // objects, which are set before it opens.
            Session.SetFlashObject("snackSalesSubTotalEditPrice",salesMetaData["salesTotal"]);
            Session.SetFlashObject("snackSalesTaxTotalEditPrice", salesMetaData["salesTotalTax"]);

            UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.EditPrice.EditPrice", this);
        }
        /// <summary>
        /// The button is disabled while OpenPaymentForm runs, so a second click cannot open another
        /// payment form. It is re-enabled after the call returns or in the catch. While it is
        /// disabled, a call to this method does nothing.
        /// </summary>
        public void cash_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cash_btn.IsEnabled)
                {
                    cash_btn.IsEnabled = false;
                    // The payment form reads "paymentModeSelected" to choose its starting mode.
                    // Here it is "cash"; the other two buttons set "creditCard" and "more".
                    Session.SetFlashVariable("paymentModeSelected", "cash");
                    OpenPaymentForm();
                    cash_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this,err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                cash_btn.IsEnabled = true;
            }
        }

        public void credit_card_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (credit_card_btn.IsEnabled)
                {
                    credit_card_btn.IsEnabled = false;
                    Session.SetFlashVariable("paymentModeSelected", "creditCard");
                    OpenPaymentForm();
                    credit_card_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this,err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                credit_card_btn.IsEnabled = true;
            }
        }

        private void other_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (other_btn.IsEnabled)
                {
                    other_btn.IsEnabled = false;
                    Session.SetFlashVariable("paymentModeSelected", "more");
                    OpenPaymentForm();
                    other_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this,err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                other_btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// The input box is fed its labels and default text through flash variables, and the result
        /// is read from "FilledDescription" right after OpenForm returns. Nothing changes unless
        /// the text differs from the stored notes.
        /// </summary>
        private void notes_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Session.SetFlashVariable("InputDescriptionLabel", "Fill Sales Notes");
                Session.SetFlashVariable("InputDescriptionMainLabel", "Notes");
                Session.SetFlashVariable("InputDescriptionTextBoxDefaultValue", salesMetaData["notes"].ToString());
                Session.SetFlashVariable("allowCloseWithoutDescription", "yes");
                UIFormsHelper.OpenForm("DrameTra.Forms.DescriptionInputBox.DescriptionInputBox", this, false, true);
                var description = Session.GetFlashVariable("FilledDescription");
                if (salesMetaData["notes"].ToString() != description)
                {
                    salesMetaData["notes"] = description;
                    // The sale is marked modified only if it was restored from hold. For a new
                    // sale the flag is set to false.
                    salesMetaData["salesModified"] = ((bool)salesMetaData["salesRestored"] == true);
                    RemoveSalesNotesTextBlock();
                    // The notes block is removed and redrawn 10 units narrower than the preview
                    // grid. The customer display, when present, is updated to match.
                    DrawSalesNotesTextBlock(items_preview_grid.ActualWidth - 10);
                    if (customerDisplay != null)
                    {
                        customerDisplay.DrawSalesNotesTextBlock(salesMetaData["notes"].ToString());
                    }                    
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
