/*
 * Runs the sales window's two single-item checkout flows, payment correction and store credit
 * receipt, and builds the pinned-items category panel. Each flow's button handler disables its
 * button, closes the sliders and calls a method that checks permissions and confirms with the
 * user. That method then reads an item SKU from preferences, replaces every sale line with that
 * one item, sets session flash variables and opens the payment form. The pinned-items button opens
 * the panel and draws one button per category. Each category button either shows that category's
 * items or, in remove mode, deletes the category and redraws the panel.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for Sales.xaml
    /// </summary>
    public partial class Sales : Window
    {
        /// <summary>
        /// The guards run in a fixed order: permission, then user confirmation, then the preference
        /// SKU, then the item lookup. saleslines is only cleared after every guard has passed, so
        /// any early return leaves the current sale untouched.
        /// </summary>
        private void AddCorrectionItemOpenPayment()
        {
            try
            {
                // Checks the "correct_payments" right in the "sales" group against the window's
                // permissions, before the user is asked anything.
                bool has_rights = SolleRia.permissions.SearchForPermission(permissions, "sales", "correct_payments");

                if (!has_rights)
                {
                    Message.Notify("Correction item not allowed under current user permissions." + Environment.NewLine + "Contact your system administrator", "Warning", ToastNotificationType.Warning);
                    return;
                }

                string messageResult = Message.Show(this, "Are you sure you want to clear all items in the sales, and perform a payment correction?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);

                // Only the exact string "No" aborts; any other value returned by Message.Show lets
                // the correction go ahead.
                if (messageResult == "No")
                    return;

                string CorrectionItemSku = preferences["CorrectionItemSku"].preferenceValue;

                // The preference value may be null or empty when no correction item is configured,
                // and both cases stop here.
                if (string.IsNullOrEmpty(CorrectionItemSku))
                {
                    Message.Notify("Correction item was not defined under system preferences." + Environment.NewLine + "Contact your system adminstrator", "Warning", ToastNotificationType.Warning);
                    return;
                }

                var item = Items.LoadRecordBySKU(CorrectionItemSku);

                // A loaded record with id 0 is treated as "SKU not found".
                if (item.id == 0)
                {
                    Message.Notify("Correction item defined under system preferences was not found." + Environment.NewLine + "Contact your system administrator", "Error", ToastNotificationType.Error);
                    return;
                }

                // The clear is deliberately placed after all checks, so the correction item ends
                // up as the only line in the grid.
                saleslines.Clear();

                AddItemToGrid(item, false, 0, 1, "CorrectionItem", null, null, "");

                // All three flash variables are set before OpenPaymentForm, so they are already in
                // the session when the payment form opens.
                Session.SetFlashVariable("CorrectionItem", "yes");

                Session.SetFlashVariable("paymentModeSelected", "splitTender");
                Session.SetFlashVariable("paymentModeSelectedSplitTenderOnly", "yes");

                OpenPaymentForm();

            }
            catch (Exception err)
            {
                // An exception thrown after saleslines.Clear() leaves the sale already emptied;
                // the handler only logs the error and shows the full exception text.
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name , MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Same flow as the payment correction, with two extra checks on the sale's client. The
        /// client must not be the default cash client and must belong to the session's company, and
        /// both checks come before the confirmation prompt.
        /// </summary>
        private void AddStoreCreditReceiptItemOpenPayment()
        {
            try
            {
                bool has_rights = SolleRia.permissions.SearchForPermission(permissions, "sales", "add_store_credit_receipts");

                if (!has_rights)
                {
                    Message.Notify("Store Credit Receipt Item not allowed under current user permissions." + Environment.NewLine + "Contact your system administrator", "Error", ToastNotificationType.Error);
                    return;
                }

                // Comparing against Session.settings.default_cash_client_id rejects the walk-in
                // cash client before any database load happens.
                if (sales_client_id == Session.settings.default_cash_client_id)
                {
                    Message.Notify("Cannot Add Store Credit Payment Type to the default cash client", "Warning", ToastNotificationType.Warning);
                    return;
                }

                var client = Clients.LoadRecordByID(sales_client_id);

                // Loads the client by sales_client_id and stops when its company_id differs from
                // Session.company.id.
                if (client.company_id != Session.company.id)
                {
                    Message.Notify("Cannot Add Store Credit Payment Type to the cash client not belonging to current company", "Warning", ToastNotificationType.Warning);
                    return;
                }

                string messageResult = Message.Show(this, "Are you sure you want to clear all items in the sales, and perform a store credit receipt?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);

                // As in the correction flow, only "No" cancels; any other result continues.
                if (messageResult == "No")
                    return;

                string StoreCreditReceiptItemSku = preferences["StoreCreditReceiptItemSku"].preferenceValue;

                if (string.IsNullOrEmpty(StoreCreditReceiptItemSku))
                {
                    Message.Notify("Store Credit Receipt item was not defined under system preferences." + Environment.NewLine + "Contact your system adminstrator", "Error", ToastNotificationType.Error);
                    return;
                }

                var item = Items.LoadRecordBySKU(StoreCreditReceiptItemSku);

                if (item.id == 0)
                {
                    Message.Notify("Store Credit Receipt item defined under system preferences was not found." + Environment.NewLine + "Contact your system administrator", "Error", ToastNotificationType.Error);
                    return;
                }

                // Clearing comes only after the SKU and item checks, so a misconfigured preference
                // never wipes the sale.
                saleslines.Clear();

                AddItemToGrid(item, false, 0, 1, "StoreCreditReceiptItem", null, null, "");

                // The flash flag here is "StoreCreditItem", not "CorrectionItem"; the two
                // payment-mode flags are identical in both flows.
                Session.SetFlashVariable("StoreCreditItem", "yes");

                Session.SetFlashVariable("paymentModeSelected", "splitTender");
                Session.SetFlashVariable("paymentModeSelectedSplitTenderOnly", "yes");

                OpenPaymentForm();

            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// The IsEnabled check plus immediately disabling the button stops a second click from
        /// starting the flow again while the await is pending. Task.Run with Dispatcher.Invoke runs
        /// AnimateCloseSliders back on the UI thread, and the handler resumes once that call
        /// returns.
        /// </summary>
        private async void payment_correction_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (payment_correction_btn.IsEnabled)
                {
                    payment_correction_btn.IsEnabled = false;

                    await Task.Run(() => Application.Current.Dispatcher.Invoke((Action)(() => AnimateCloseSliders())));

                    // AddCorrectionItemOpenPayment catches its own exceptions, so this handler's
                    // catch mainly covers the slider animation.
                    AddCorrectionItemOpenPayment();

                    payment_correction_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // The button is re-enabled on failure too; without this an exception would leave
                // it disabled for good.
                payment_correction_btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// Same re-entry guard and ordering as payment_correction_btn_Click, driving the store
        /// credit receipt flow.
        /// </summary>
        private async void store_credit_receipt_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (store_credit_receipt_btn.IsEnabled)
                {
                    store_credit_receipt_btn.IsEnabled = false;

                    await Task.Run(() => Application.Current.Dispatcher.Invoke((Action)(() => AnimateCloseSliders())));

                    AddStoreCreditReceiptItemOpenPayment();

                    store_credit_receipt_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                store_credit_receipt_btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// The steps run in order: clear the item grid, animate the pinned panel open, close the
        /// sliders, mark the panel expanded, focus upc_txt, then draw the categories. Every UI call
        /// is marshalled to the dispatcher and awaited in turn.
        /// </summary>
        private async void pinned_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (pinned_items_btn.IsEnabled)
                {
                    pinned_items_btn.IsEnabled = false;

                    // Clears pinned_items_grid first, so items from a previously chosen category
                    // are not shown while the category list is rebuilt.
                    pinned_items_grid.Children.Clear();

                    await Task.Run(() => Application.Current.Dispatcher.Invoke((Action)(() => AnimatePinnedItems(true))));

                    await Task.Run(() => Application.Current.Dispatcher.Invoke((Action)(() => AnimateCloseSliders())));

                    // The PinnedItemsExpanded flag is set only after both animations have been
                    // awaited.
                    PinnedItemsExpanded = true;

                    upc_txt.Focus();

                    await Task.Run(() => Application.Current.Dispatcher.Invoke((Action)(() => DrawPinnedItemCategories())));

                    pinned_items_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                pinned_items_btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// Rebuilds categories_grid from scratch on every call. With remove false, each category
        /// button gets a palette colour and opens that category. With remove true, each button is
        /// IndianRed, shows "Click to Remove" and deletes the category.
        /// </summary>
        public void DrawPinnedItemCategories(bool remove = false)
        {
            try
            {
                // Reset to false on every call, including remove-mode draws.
                PinnedItemsCategoriesMarkedToBeRemoved = false;

                category_name_lbl.Text = "Pinned Items Categories";

                // Height is half of what remains after subtracting 40, 133 and 40 from the window
                // height. For example, an ActualHeight of 1013 gives (1013 - 213) / 2 = 400. The
                // border and the scroll viewer get the same value.
                categories_grid_brd.Height = ((this.ActualHeight - 40 - 133 - 40) / 2);
                categories_scroll_view.Height = ((this.ActualHeight - 40 - 133 - 40) / 2);

                categories_grid.Children.Clear();

                var categories = POSSPRO_Models.PinnedItems.GetListofDistinctCategories();

                // The counter is incremented before use, so the first category passes 1, the
                // second 2, and so on to ButtonColors.GetButtonBackgroundColor, giving each button
                // its own background.
                long unique_color_selection_tracker_id = 0;
                
                foreach (var category in categories)
                {
                    unique_color_selection_tracker_id++;

                    Button button = new Button
                    {
                        Tag = category,
                        Background = (!remove) ? ButtonColors.GetButtonBackgroundColor(unique_color_selection_tracker_id) : Brushes.IndianRed,
                        Margin = new Thickness(0, 0, 5, 5),
                        Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255))
                    };

                    // The handler is chosen once per button from the remove flag, so one drawing
                    // never mixes open and delete buttons.
                    button.Click += (!remove) ? new RoutedEventHandler(category_button_Click) : new RoutedEventHandler(remove_category_button_Click);

                    StackPanel sp = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Vertical
                    };

                    TextBlock tb = new TextBlock
                    {
                        Text = category.Replace(" ", "\n"),
                        Foreground = (!remove) ? new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)) : Brushes.White,
                        FontSize = 12,
                        FontWeight = FontWeights.DemiBold,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        TextAlignment = TextAlignment.Center,
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(0, 0, 0, 0)
                    };

                    // In remove mode the "Click to Remove" label is added to the stack panel
                    // before the name, so it appears above it.
                    if (remove)
                    {
                        TextBlock tb1 = new TextBlock
                        {
                            Text = "Click to Remove",
                            Foreground = Brushes.White,
                            FontSize = 15,
                            FontWeight = FontWeights.UltraBold,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                            TextAlignment = TextAlignment.Center,
                            TextWrapping = TextWrapping.Wrap,
                            Margin = new Thickness(0, 0, 0, 0)
                        };

                        sp.Children.Add(tb1);
                    }

                    sp.Children.Add(tb);

                    button.Content = sp;

                    categories_grid.Children.Add(button);
                }

                // The plus and minus buttons appear only when the user has the
                // "manage_pinned_items" right and userChanged is false. They are appended after
                // all categories, so they come last in the grid.
                if (SolleRia.permissions.SearchForPermission(permissions, "sales", "manage_pinned_items") && (!userChanged))
                {
                    // This button has no Tag; addPinnedItemCategory is attached as its only
                    // handler.
                    Button button = new Button();
                    button.Click += addPinnedItemCategory;
                    button.Background = Brushes.Transparent;
                    button.Margin = new Thickness(0, 0, 5, 5);

                    StackPanel sp = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Vertical
                    };

                    FontAwesome.WPF.ImageAwesome image = new FontAwesome.WPF.ImageAwesome
                    {
                        Icon = FontAwesome.WPF.FontAwesomeIcon.Plus,
                        Foreground = Brushes.White,
                        Width = 40,
                        Height = 40,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                    };

                    sp.Children.Add(image);

                    button.Content = sp;

                    categories_grid.Children.Add(button);


                    //REMOVING BUTTON SECTION
                    Button button1 = new Button();
                    // The minus button is wired to RemovePinnedItemCategory instead of a
                    // per-category handler, so it carries no category.
                    button1.Click += RemovePinnedItemCategory;
                    button1.Background = Brushes.Transparent;
                    button1.Margin = new Thickness(0, 0, 5, 5);

                    StackPanel sp1 = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Vertical
                    };

                    FontAwesome.WPF.ImageAwesome image1 = new FontAwesome.WPF.ImageAwesome
                    {
                        Icon = FontAwesome.WPF.FontAwesomeIcon.Minus,
                        Foreground = Brushes.White,
                        Width = 40,
                        Height = 40,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                    };

                    sp1.Children.Add(image1);


                    button1.Content = sp1;

                    categories_grid.Children.Add(button1);
                }

                // Only categories.Count is passed for the row layout; the plus and minus buttons
                // are not counted.
                UIUniformGridHelper.DynamicallySetSalesNumberOfRows(categories.Count, 3, false, categories_grid);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Reads the category name from the clicked button's Tag, saves it to the session and draws
        /// that category's items. Sliders are closed afterwards, and the heights are recalculated
        /// first with the same formula as DrawPinnedItemCategories.
        /// </summary>
        private async void category_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                categories_grid_brd.Height = ((this.ActualHeight - 40 - 133 - 40) / 2);
                categories_scroll_view.Height = ((this.ActualHeight - 40 - 133 - 40) / 2);

                // The session variable "pinnedItemsCategory" is written before the items are
                // drawn, so it already holds the chosen category during DrawPinnedItems.
                Session.SetSessionVariable("pinnedItemsCategory", (sender as Button).Tag.ToString());
                await Task.Run(() => Application.Current.Dispatcher.Invoke((Action)(() => DrawPinnedItems((sender as Button).Tag.ToString()))));

                await Task.Run(() => Application.Current.Dispatcher.Invoke((Action)(() => AnimateCloseSliders())));
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Unlike the checkout flows, where only "No" cancels, here only an exact "Yes" deletes.
        /// The delete removes the records under the category named in the button's Tag, and the
        /// panel is then redrawn.
        /// </summary>
        private async void remove_category_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string messageResult = Message.Show(this, "Are you sure you want to remove category " + (sender as Button).Tag.ToString() + " and all its related items?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);

                if (messageResult == "Yes")
                {
                    POSSPRO_Models.PinnedItems.DeleteRecordsUnderCategory((sender as Button).Tag.ToString());
                    // DrawPinnedItemCategories is called without arguments, so remove defaults to
                    // false and the panel returns to normal open-category mode after a deletion.
                    await Task.Run(() => Application.Current.Dispatcher.Invoke((Action)(() => DrawPinnedItemCategories())));
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

    }
}
