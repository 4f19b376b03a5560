/*
 * Runs the order window's item grid: it resets the window for a new order, rebuilds the lines from
 * a stored order for a void or return, and handles edits to quantity and discount. Stored details
 * become OrderLine rows in orderlines, which OrderDataGrid shows, while non-scannable and extra
 * detail rows are kept in their own lists. Grid edits and the +/- buttons normalise the line, pass
 * it through RequireReasonForNegativeQty and normally end in CalculateTotals. When a second screen
 * is found at load, customerDisplay mirrors the lines, totals and selected row, and every use of
 * it checks for null first. Each method wraps its body in a try/catch that logs the exception and
 * shows it, except that OrderDataGrid_BeginningEdit drops NullReferenceException silently.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WindowsInput;
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using DrameTra.Forms.Transactions.OrderCustomerDisplay;
using DrameTra.Forms.Transactions.Sales;
using Validation = LorroNia.Validation;

namespace DrameTra.Forms.Transactions.Order
{
    /// <summary>
    /// Interaction logic for Order.xaml
    /// </summary>
    public partial class Order : Window
    {
        #region "UI METHODS"

        /// <summary>
        /// Returns the window to an empty order. Every order header field goes back to its blank or
        /// zero value, the three line lists are emptied and the default cash client is selected
        /// again. Defaults and permissions are applied before the client is selected, and the
        /// customer display is told to start over only after the local lists are cleared.
        /// </summary>
        public void NewOrder()
        {
            try
            {
                order_date = "";
                order_time = "";
                order_client_id = 0;
                order_client_name = "";
                order_total = 0;
                order_total_qty = 0;
                order_total_tax = 0;
                order_discount = 0;
                order_tips1 = 0;
                order_total_after_discount = 0;
                order_tax = 0;
                order_general_total = 0;
                order_number = 0;
                // orderLoyaltyCard is reached through the type name, so it is static and shared by
                // every Order window; a fresh allocation here drops any card that was attached to
                // the previous order.
                Order.orderLoyaltyCard = new LoyaltyCardAllocation();
                OrderMainLineNbr = 0;
                legal_age_txt.Content = string.Empty;
                notes_txt.Text = string.Empty;
                // All three lists are cleared together so nothing from the previous order carries
                // over; nonScannableItemLines entries are later paired with grid rows by main line
                // number in delete_line_Click.
                orderlines.Clear();
                listOrderDetailExtra.Clear();
                nonScannableItemLines.Clear();

                //Display Empty Datagrids   
                OrderDataGrid.ItemsSource = orderlines;


                //hide legal age notice
                HideLegalAge();

                FillDefaultValues();
                ApplyPermissions();
                // The default cash client from session settings becomes the order's client, as it
                // also does in Window_Loaded.
                SelectClient(Session.settings.default_cash_client_id);
                upc_txt.Focus();

                RemoveEmptyDatagridOrderLine();

                // customerDisplay stays null when only one screen was found at load, so the second
                // window is reset only when it exists.
                if (customerDisplay != null)
                {
                    customerDisplay.NewOrder();
                }

                // RefreshScreenAndUIElements already calls UILoader.DoEvents once before
                // invalidating; the call after it runs once more after InvalidateVisual has been
                // requested.
                RefreshScreenAndUIElements();
                UILoader.DoEvents();
                #region After Closing
                // Cleans memory
                GC.Collect();
                // GC.Collect forces a full collection and WaitForPendingFinalizers blocks until
                // the finalizers it queued have run, so the UI thread pauses here for both.
                GC.WaitForPendingFinalizers();
                #endregion
            }

            catch (Exception ex)
            {
                // The exception is logged, then shown in a message box owned by this window with
                // the method name in its title; every method below ends with the same pattern.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Lets pending UI work run and then marks the whole window as needing a new render;
        /// InvalidateVisual schedules the redraw rather than drawing at once.
        /// </summary>
        private void RefreshScreenAndUIElements()
        {
            try
            {
                UILoader.DoEvents();
                this.InvalidateVisual();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This function gets a list of OrderDetails populates the datagrid with the Items
        /// </summary>
        /// <param name="stock_mvtdetails"></param>
        public void SetDatagridSourceFromOrder(List<OrderDetail> stock_mvtdetails, string UP_QTY_decimal_precision = "N2")
        {
            try
            {
                // Declared once outside the loop but set in both branches for every detail, so no
                // value carries over from one item to the next.
                string vatStatus = "";

                //Clear List
                orderlines.Clear();

                // Each stored detail becomes at most one OrderLine; the item record is loaded by
                // id for every detail, so an order with n details does n item lookups.
                foreach (OrderDetail item in stock_mvtdetails)
                {
                    Item item_item = POSSPRO_Models.Items.LoadRecordByID(item.item_id);

                    // A blank vat value means not taxable; any other text has its first character
                    // capitalised, so a stored "yes" becomes "Yes" and gets the taxed marker
                    // below.
                    if (string.IsNullOrEmpty(item_item.vat) || string.IsNullOrWhiteSpace(item_item.vat))
                    {
                        vatStatus = "No";
                    }
                    else
                    {
                        vatStatus = StringManipulation.FirstCharToUpper(item_item.vat);
                    }

                    // disc1 is a percentage: TOTAL below multiplies by (1 - disc1 / 100).
                    double item_discount_value = Convert.ToDouble(item.disc1);

                    // Only a vat status of exactly "Yes" adds the " (T)" marker; with unitPriceSC
                    // 12.5 and the default N2 format the grid shows "12.50 (T)", while UP keeps
                    // the plain "12.50".
                    string item_unit_price_label = vatStatus == "Yes" ? Convert.ToDouble(item.unitPriceSC).ToString(UP_QTY_decimal_precision) + " (T)" : Convert.ToDouble(item.unitPriceSC).ToString(UP_QTY_decimal_precision);
                    // Gift card lines show the card number in brackets before the item name, for
                    // example "[1234] " followed by the name.
                    string item_description = string.IsNullOrEmpty(item.giftCardNumber) ? item_item.name : "[" + item.giftCardNumber + "] " + item_item.name;

                    // The item type decides whether the detail is skipped here and becomes the
                    // row's ITEMTYPE, which IsItemEditAllowed reads when the line is edited later.
                    string itemType = GetItemType(item.item_id, item.sub_group_id);

                    //Validate Void/Refund Procedure - Block Correction Items and Gift Cards
                    if (itemType == "GiftCard" || itemType == "CorrectionItem" || itemType == "StoreCreditReceiptItem")
                    {
                        // The label starts as the gift card text and is overwritten for the other
                        // two blocked types.
                        string item_type_label = "Gift Card Item";

                        if (itemType == "CorrectionItem")
                        {
                            item_type_label = "Correction Item";
                        }

                        if (itemType == "StoreCreditReceiptItem")
                        {
                            item_type_label = "Store Credit Receipt Item";
                        }

                        // Blocked items are announced and skipped with continue, so they never
                        // reach orderlines or the customer display.
                        Message.Notify("The order being Voided/Returned includes a " + item_type_label + " which cannot be Voided/Returned." + System.Environment.NewLine + "The " + item_type_label + " will be skipped in the Void/Return procedure!", "Warning", ToastNotificationType.Warning);
                        continue;
                    }

                    // UP and QTY use the caller's precision format, while Discount and TOTAL
                    // always use N2. Example: qty 2, unitPriceSC 12.5 and disc1 10 give TOTAL 2 ×
                    // 12.5 × 0.9 = "22.50". VATRate is "0" for non-taxable items, otherwise the
                    // item's rate in N2, or "0.00" when the rate is null.
                    orderlines.Add(new OrderLine()
                    {
                        ItemID = item.item_id.ToString(),
                        UPC = item_item.barCode,
                        Description = item_description,
                        UP = Convert.ToDouble(item.unitPriceSC).ToString(UP_QTY_decimal_precision),
                        UPInGrid = item_unit_price_label,
                        QTY = (1 * Convert.ToDouble(item.qty)).ToString(UP_QTY_decimal_precision),
                        Taxable = vatStatus,
                        VATRate = vatStatus == "No" ? "0" : item_item.vatRate?.ToString("N2") ?? "0.00",
                        Unit = item_item.unit,
                        Discount = item_discount_value.ToString("N2"),
                        GiftCardNumber = item.giftCardNumber,
                        TOTAL = (Convert.ToDouble(item.qty) * Convert.ToDouble(item.unitPriceSC) * (1 - item_discount_value / 100)).ToString("N2"),
                        ITEMTYPE = itemType,
                        WAREHOUSEID = item.warehouse_id.ToString(),
                        ZONEID = item.zone_id.ToString(),
                        RELATEDTO = item.relatedTo.GetValueOrDefault().ToString(),
                        MainLineNbr = item.mainLineNbr.ToString(),
                        AvCostPriceSc = item_item.avCostPriceSc.ToString(),
                        AvCostPriceLc = item_item.avCostPriceLc.ToString(),
                        AvCostPriceFc = item_item.avCostPriceFc.ToString(),
                        ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item_item.itemPhoto)
                    });
                }

                // The display gets the finished list once, after the loop; if a lookup throws
                // partway through, the catch skips this call and orderlines keeps only the rows
                // added before the failure.
                if (customerDisplay != null)
                {
                    customerDisplay.SetOrderLines(orderlines);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Rebuilds nonScannableItemLines from a stored order's non-scannable details, replacing
        /// whatever the list held before.
        /// </summary>
        public void SetNonScannableItemsListFromOrder(List<OrderDetailNonScannableItem> stock_mvtdetails_nonscannable)
        {
            try
            {
                bool taxable = false;

                //Clear List
                nonScannableItemLines.Clear();

                foreach (var item in stock_mvtdetails_nonscannable)
                {
                    Item item_item = POSSPRO_Models.Items.LoadRecordByID(item.item_id);

                    // taxable depends only on whether the item's vat field has any non-blank text;
                    // the text itself is not inspected.
                    if (string.IsNullOrEmpty(item_item.vat) || string.IsNullOrWhiteSpace(item_item.vat))
                    {
                        taxable = false;
                    }
                    else
                    {
                        taxable = true;
                    }

                    // Code, description, price, quantity and notes come from the stored detail
                    // rather than the item record, and the price is unitPriceLC, whereas the grid
                    // rows use unitPriceSC. mainLineNbr is kept so delete_line_Click can find this
                    // entry from its grid row.
                    nonScannableItemLines.Add(new NonScannableItemLine
                    {
                        item_id = item.item_id,
                        UPC = item.itemCode,
                        description = item.description,
                        up = item.unitPriceLC,
                        qty = item.qty,
                        taxable = taxable,
                        mainLineNbr = item.mainLineNbr,
                        notes = item.notes
                    });
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Replaces listOrderDetailExtra with the given stored extras in their original order; an
        /// empty input leaves the list empty.
        /// </summary>
        public void SetExtraItemDetailsListFromOrder(List<OrderDetailExtra> extra_mvt_details)
        {
            try
            {
                //Clear List
                listOrderDetailExtra.Clear();

                //Populate List
                foreach (var item in extra_mvt_details)
                {
                    listOrderDetailExtra.Add(item);
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        
        #region"interface controls"

        #region"autocomplete"
        /// <summary>
        /// This function handles the autocomplete event of the client name when the text entry changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void customer_txt_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Runs the shared autocomplete on every key release against the client list, which
                // is loaded again each time. order_client_id is passed by ref, so the helper can
                // write the chosen client's id straight into the field; upc_txt is handed over as
                // well.
                UIAutocomplete.Autocompletetxt(
                    sender,
                    (sender as TextBox).Text,
                    result_stack_pnl,
                    POSSPRO_Models.Clients.LoadClientsList(),
                    ref order_client_id,
                    upc_txt
                );
                // The Down arrow moves focus into the result panel so the suggestions can be
                // reached from the keyboard.
                if (e.Key == Key.Down)
                    result_stack_pnl.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #endregion

        /// <summary>
        /// This function cancels the current transaction
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When the window was opened from the sales screen, that screen is reopened with
                // reload before this one closes, while Owner is still available.
                if (OpenFromSales)
                {
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.Sales.Sales", Owner, reload: true);
                }

                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        
        /// <summary>
        /// This function prepares the order screen when the window is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same start-up steps as NewOrder's defaults and client selection, without
                // ApplyPermissions or clearing any lists.
                FillDefaultValues();
                SelectClient(Session.settings.default_cash_client_id);

                // The customer display opens only when more than one screen is present; otherwise
                // customerDisplay is left unset, and every later use checks it for null.
                if (UIScreenHandler.ScreenCount() > 1)
                {
                    customerDisplay = UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.OrderCustomerDisplay.OrderCustomerDisplay", this);
                }

                upc_txt.Focus();

                // windowLoaded becomes true only after the client, the display and the focus are
                // set up, and before the pinned items panel is drawn.
                windowLoaded = true;

                // Categories are drawn only when pinned items are both allowed and expanded; in
                // every other case the panel is animated closed.
                if (PinnedItemsAllowed && PinnedItemsExpanded)
                {
                    AnimatePinnedItems(true);
                    DrawPinnedItemCategories(false);
                }
                else
                {
                    AnimatePinnedItems(false);
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This function hides the autocomplete results when 'esc' is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Escape has an effect here: it hides the client suggestions, and other keys
                // are ignored.
                if (e.Key == Key.Escape)
                {
                    UIAutocomplete.HideAutocompleteResults(result_stack_pnl);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This function closes the autocomplete when user clicks anywhere in the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any left click on the window hides the client suggestions, closes the sliders and
            // moves focus back to the UPC box, so typed or scanned input goes there next.
            try
            {
                //Hide Autocomplete
                UIAutocomplete.HideAutocompleteResults(result_stack_pnl);

                //Close Menus
                AnimateCloseSliders();

                //Focus UPC TextBox
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This function detects changes in the client name textbox to extract the selected client id
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void customer_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {

                // Runs on every text change, so the client id is derived again for each keystroke
                // as well as for a picked suggestion.
                ExctractIDFromClientAutocomplete();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This function when the focus enters the custoumer field, the whole string gets selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void customer_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {

                AnimateCloseSliders();

                // There are three outcomes. With barcode-only client selection and no manager
                // override, focus is pushed to the loyalty card box. With lines already in the
                // order and client change disabled, focus goes back to the UPC box. Otherwise the
                // whole name is selected so typing replaces it. The barcode rule is checked first,
                // so it wins when both rules apply.
                if (ClientSelectionBarcodeOnly && manager_can_select_client_without_barcode == false)
                {
                    Message.Notify("Client Selection Not Allowed! Please Scan the Loyalty Card to Select a Client", "Warning", ToastNotificationType.Warning);
                    loyalty_card_number_txt.Focus();
                }
                else if(orderlines.Count > 0 && AllowClientChangeAfterItemsAreFilled == false)
                {
                    Message.Notify("Customer Selection Cannot be Changed Since Items Already Exist in the Order", "Warning", ToastNotificationType.Warning);
                    upc_txt.Focus();
                }
                else
                {
                    customer_txt.SelectAll();
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This function when the focus leaves the customer field, the autocomplete results are hidden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void customer_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Suggestions stay open when focus has moved to the result panel, its border or
                // its scroll viewer, so the user can go from the text box into the list; any other
                // focus target hides them.
                if (!result_stack_pnl.IsFocused && !client_autocomplete_brd.IsFocused && !client_autocomplete_scrlvwr.IsFocused)
                {
                    UIAutocomplete.HideAutocompleteResults(result_stack_pnl);
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This function hides the autocomplete results if open when the item upc is in focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void upc_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            // Whenever upc_txt actually gains focus, the sliders and the client suggestions are
            // closed, so every refocus of the UPC box in this file also ends the autocomplete.
            try
            {
                //Close Sliders
                AnimateCloseSliders();

                //Hide Autocomplete
                UIAutocomplete.HideAutocompleteResults(result_stack_pnl);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion

        #region"item datagrid"

        /// <summary>
        /// Returns the exact string "Allowed" only when the item type is null or empty, meaning an
        /// ordinary item. Every listed special type, and any unknown type, gets an explanatory
        /// message instead. Callers here compare only against "Allowed" and show their own generic
        /// notice. On an exception it returns "", which callers also treat as not editable.
        /// </summary>
        private string IsItemEditAllowed(string ItemType)
        {
            try
            {
                string item_edit_allowed = "";

                if (String.IsNullOrEmpty(ItemType) || ItemType == "")
                {
                    item_edit_allowed = "Allowed";
                }
                else if (ItemType == "GiftCard")
                {
                    item_edit_allowed = "Gift Card Items are not Editable" + System.Environment.NewLine + "Delete the Current Line and add Another Gift Card";
                }
                else if (ItemType == "Gasoline")
                {
                    item_edit_allowed = "Gasoline Items are not Editable" + System.Environment.NewLine + "Delete the Current Line and add Another Gasoline Item";
                }
                else if (ItemType == "Lottery")
                {
                    item_edit_allowed = "Lottery Items are not Editable" + System.Environment.NewLine + "Delete the Current Line and add Another Lottery Item";
                }
                else if (ItemType == "LotteryPayout")
                {
                    item_edit_allowed = "Lottery Payouts are not Editable" + System.Environment.NewLine + "Delete the Current Line and add Another Lottery Payout";
                }
                else if (ItemType == "ScratchTicketPayout")
                {
                    item_edit_allowed = "Scratch Ticket Payouts are not Editable" + System.Environment.NewLine + "Delete the Current Line and add Another Scratch Ticket Payout";
                }
                else if (ItemType == "NonScannableItem")
                {
                    item_edit_allowed = "Non Scannable Items are not Editable" + System.Environment.NewLine + "Delete the Current Line and add Another Non Scannable Item";
                }
                else if (ItemType == "CorrectionItem")
                {
                    item_edit_allowed = "Correction Items are not Editable" + System.Environment.NewLine + "Delete the Current Line and add Another Item";
                }
                else if (ItemType == "StoreCreditReceiptItem")
                {
                    item_edit_allowed = "Store Credit Receipt Items are not Editable" + System.Environment.NewLine + "Delete the Current Line and add Another Item";
                }
                else
                {
                    item_edit_allowed = "The Current Item is not Editable" + System.Environment.NewLine + "Delete the Current Line and add Another One for Changes";
                }

                return item_edit_allowed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                return "";
            }
        }

        /// <summary>
        /// This function blocks the Quantity Column to be updated since it must only be updated through the buttons Add/Subtract
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrderDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                string changedColumn = string.Empty;
                // The header text of the current column decides which rule applies; a null header
                // or null Content throws NullReferenceException here, which the dedicated catch
                // below drops without logging or a message.
                changedColumn = UIDatagridHelper.GetColumnHeaderFromColumn(OrderDataGrid.CurrentColumn, OrderDataGrid).Content.ToString();

                //Block Discount field for writing if the user doesn't have permissions
                Boolean allow_discount_btn = SolleRia.permissions.SearchForPermission(permissions, "order", "apply_line_discount");
                // Without the apply_line_discount permission, Discount edits are cancelled with a
                // notice and Description or Total edits are cancelled silently. With the
                // permission this whole block is skipped, and those columns are left to the checks
                // below.
                if (!allow_discount_btn)
                {
                    if (changedColumn == "Discount")
                    {
                        Message.Notify("Changing Discount not Allowed", "Warning", ToastNotificationType.Warning);
                        {
                            // The cancelled edit hands focus back to the UPC box.
                            e.Cancel = true;
                            upc_txt.Focus();
                            return;
                        }
                    }
                    else if (changedColumn == "Description" || changedColumn == "Total")
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                int selected_row = 0;
                OrderLine selected_line = null;


                // Each of these guards returns without cancelling, so the edit goes ahead when no
                // current row or OrderLine selection can be found.
                if (OrderDataGrid.CurrentItem == null)
                {
                    return;
                }
                selected_row = OrderDataGrid.Items.IndexOf(OrderDataGrid.CurrentItem);
                if (selected_row < 0)
                {
                    return;
                }
                if (!(OrderDataGrid.SelectedItem is OrderLine))
                {
                    return;
                }
                selected_line = OrderDataGrid.SelectedItem as OrderLine;
                if (selected_line == null)
                {
                    return;
                }

                // A line with no UPC is cancelled, but execution continues, so its item type is
                // still checked and may add a notice.
                if (string.IsNullOrEmpty(selected_line.UPC))
                {
                    e.Cancel = true;
                }

                // Any non-empty type blocks the edit. For example, ITEMTYPE "Lottery" gets the
                // generic "Operation Not Allowed" notice and the cell never enters edit mode.
                if (IsItemEditAllowed(selected_line.ITEMTYPE) != "Allowed")
                {
                    Message.Notify("Operation Not Allowed", "Warning", ToastNotificationType.Warning);
                    e.Cancel = true;
                    return;
                }
            }
            catch (NullReferenceException)
            {
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This function after editing the datagrid recalculates the order grand total
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrderDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                int selected_row = 0;
                OrderLine selected_line = null;


                #region"Initial Checks"
                if (OrderDataGrid.CurrentItem == null)
                {
                    return;
                }
                selected_row = OrderDataGrid.Items.IndexOf(OrderDataGrid.CurrentItem);
                if (selected_row < 0)
                {
                    return;
                }
                // If the selection is not an OrderLine, the first row is selected and used instead
                // of returning, unlike the other handlers in this file.
                if (!(OrderDataGrid.SelectedItem is OrderLine))
                {
                    UIDatagridHelper.SelectRowByIndex(OrderDataGrid, 0);
                }
                selected_line = OrderDataGrid.SelectedItem as OrderLine;
                if (selected_line == null)
                {
                    return;
                }
                #endregion

                // A null UPC is turned into "" on the line itself.
                if (String.IsNullOrEmpty(selected_line.UPC))
                {
                    selected_line.UPC = "";
                }

                string code = selected_line.UPC;
                code = Validation.SanitizeString(code);

                // Discount is forced to "0.00" when empty or non-numeric, so the conversion below
                // receives numeric text.
                if (string.IsNullOrEmpty(selected_line.Discount) || !Validation.StringIsNumeric(selected_line.Discount))
                {
                    selected_line.Discount = "0.00";
                }

                var discount_value = Convert.ToDouble(selected_line.Discount);

                // Discount is a percentage accepted from 0 to 100 inclusive; a value such as 150
                // or -5 cancels the edit, resets the line to "0.00" and returns before totals are
                // recalculated.
                if (discount_value < 0 || discount_value > 100)
                {
                    e.Cancel = true;

                    Message.Notify("Discount Not Allowed", "Warning", ToastNotificationType.Warning);

                    selected_line.Discount = "0.00";

                    return;
                }

                //If Qty is Empty, the UI may block the Selected Line QTY Assignment
                if (string.IsNullOrEmpty(selected_line.QTY))
                {
                    // An empty quantity becomes "0" before sanitising, so the numeric check below
                    // has text to test.
                    selected_line.QTY = "0";
                }

                //Validations Before Editing Datagrid
                selected_line.QTY = Validation.SanitizeString(selected_line.QTY);
                // A quantity that is still non-numeric after sanitising also falls back to "0", so
                // a bad entry zeroes the line instead of throwing in the conversions below.
                if (!Validation.StringIsNumeric(selected_line.QTY))
                {
                    selected_line.QTY = "0";
                }

                // Discount goes through the same sanitise-and-check step, falling back to "0" this
                // time.
                selected_line.Discount = Validation.SanitizeString(selected_line.Discount);
                if (!Validation.StringIsNumeric(selected_line.Discount))
                {
                    selected_line.Discount = "0";
                }

                //Check if Negative Qty then Require a Reason for Negative Qty
                selected_line = RequireReasonForNegativeQty(selected_line);

                #region "Calculate Total Prices"

                // Both values are rewritten in N2 after the negative-quantity check, so a quantity
                // of "3" shows as "3.00" and a discount of "7.5" as "7.50".
                selected_line.QTY = Convert.ToDouble(selected_line.QTY).ToString("N2");
                selected_line.Discount = Convert.ToDouble(selected_line.Discount).ToString("N2");


                // Totals are recalculated on this window first, then on the customer display if
                // one is open.
                CalculateTotals();
                #endregion

                if (customerDisplay != null)
                {
                    customerDisplay.CalculateTotals();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }



        private void add_qty_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int selected_row = 0;
                OrderLine selected_line = null;

                #region"Initial Checks"
                if (OrderDataGrid.CurrentItem == null)
                {
                    return;
                }
                selected_row = OrderDataGrid.Items.IndexOf(OrderDataGrid.CurrentItem);
                if (selected_row < 0)
                {
                    return;
                }
                // The is test also rejects a null selection, so selected_line is non-null after
                // it.
                if (!(OrderDataGrid.SelectedItem is OrderLine))
                {
                    return;
                }
                selected_line = OrderDataGrid.SelectedItem as OrderLine;

                // Special item types cannot have their quantity stepped, the same rule that blocks
                // editing them in the grid.
                if (IsItemEditAllowed(selected_line.ITEMTYPE) != "Allowed")
                {
                    Message.Notify("Operation Not Allowed", "Warning", ToastNotificationType.Warning);
                    return;
                }

                #endregion

                // Adds one to the current quantity in N2: "-1.00" becomes "0.00" and "2.00"
                // becomes "3.00".
                selected_line.QTY = (Convert.ToDouble(selected_line.QTY) + 1).ToString("N2");

                //Check if Negative Qty then Require a Reason for Negative Qty
                selected_line = RequireReasonForNegativeQty(selected_line);

                CalculateTotals();

                // Focus returns to the UPC box after each step, so keyboard input resumes there.
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Asks for a reason the first time a line's quantity goes below zero, and clears the
        /// reason once the quantity is positive again. A quantity of exactly zero matches neither
        /// branch, so a reason entered at -1 survives a step back to 0 and is cleared only at 1 or
        /// more. A line that already has a reason is not asked again, so its first reason stays
        /// through further negative changes.
        /// </summary>
        private OrderLine RequireReasonForNegativeQty(OrderLine selected_line)
        {
            try
            {
                //Check if Negative Qty
                if (Convert.ToDouble(selected_line.QTY) < 0 && string.IsNullOrEmpty(selected_line.NegativeQtyReason))
                {
                    // The input box takes its labels from flash variables, so they must be set
                    // before OpenForm is called; the user's text is then read back from the
                    // FilledDescription flash variable.
                    Session.SetFlashVariable("InputDescriptionLabel", "Fill your Reason Below for Negative Qty");
                    Session.SetFlashVariable("InputDescriptionMainLabel", "Fill Negative Quantity Reason");

                    UIFormsHelper.OpenForm("DrameTra.Forms.DescriptionInputBox.DescriptionInputBox", this, false, true);

                    // The reason is read as soon as OpenForm returns and stored on the OrderLine
                    // passed in, which in the callers here is the selected grid row itself.
                    selected_line.NegativeQtyReason = Session.GetFlashVariable("FilledDescription");
                }
                else if (Convert.ToDouble(selected_line.QTY) > 0)
                {
                    //Clear Negative Qty Comment
                    selected_line.NegativeQtyReason = string.Empty;
                }

                // The same object is returned, so callers that reassign selected_line normally
                // keep pointing at the grid row.
                return selected_line;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // On failure a new, empty OrderLine is returned; callers then work on that
                // detached object while the grid row keeps its unchecked values.
                return new OrderLine();
            }
        }

        private void remove_qty_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int selected_row = 0;
                OrderLine selected_line = null;

                #region"Initial Checks"
                if (OrderDataGrid.CurrentItem == null)
                {
                    return;
                }
                selected_row = OrderDataGrid.Items.IndexOf(OrderDataGrid.CurrentItem);
                if (selected_row < 0)
                {
                    return;
                }
                if (!(OrderDataGrid.SelectedItem is OrderLine))
                {
                    return;
                }
                selected_line = OrderDataGrid.SelectedItem as OrderLine;

                if (IsItemEditAllowed(selected_line.ITEMTYPE) != "Allowed")
                {
                    Message.Notify("Operation Not Allowed", "Warning", ToastNotificationType.Warning);
                    return;
                }

                #endregion

                // Subtracts one: from "0.00" this gives "-1.00", which triggers the reason prompt
                // below for a line without a reason.
                selected_line.QTY = (Convert.ToDouble(selected_line.QTY) - 1).ToString("N2");

                //Check if Negative Qty then Require a Reason for Negative Qty
                selected_line = RequireReasonForNegativeQty(selected_line);

                CalculateTotals();

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void delete_line_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int selected_row = 0;
                OrderLine selected_line = null;

                #region"Initial Checks"
                if (OrderDataGrid.CurrentItem == null)
                {
                    return;
                }
                selected_row = OrderDataGrid.Items.IndexOf(OrderDataGrid.CurrentItem);
                if (selected_row < 0)
                {
                    return;
                }
                if (!(OrderDataGrid.SelectedItem is OrderLine))
                {
                    return;
                }
                selected_line = OrderDataGrid.SelectedItem as OrderLine;
                if (selected_line == null)
                {
                    return;
                }
                #endregion
                // The grid row is removed first; if the lookup below throws, the row stays removed
                // and totals are not recalculated in this call.
                orderlines.Remove(selected_line);

                // MainLineNbr is text, so null skips the lookup, while an empty or non-numeric
                // value makes Convert.ToInt64 throw inside Find and ends in the catch.
                if (selected_line.MainLineNbr != null)
                {
                    // Only the first non-scannable entry with the same main line number is found
                    // and removed.
                    NonScannableItemLine ItemToRemove = nonScannableItemLines.Find(x => x.mainLineNbr == Convert.ToInt64(selected_line.MainLineNbr));

                    nonScannableItemLines.Remove(ItemToRemove);
                }

                CalculateTotals();

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion

        #region"graphics"
        /// <summary>
        /// This function selects the same row on the customer display when the order datagrid selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrderDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Mirrors the current row index onto the customer display's grid; with no display
                // open the handler does nothing.
                if (customerDisplay != null)
                {
                    int selected_row = 0;


                    if (OrderDataGrid.CurrentItem == null)
                    {
                        return;
                    }
                    // Rows are matched by position, so the display's grid must list the same lines
                    // in the same order for the highlight to land on the same item.
                    selected_row = OrderDataGrid.Items.IndexOf(OrderDataGrid.CurrentItem);
                    if (selected_row < 0)
                    {
                        return;
                    }

                    UIDatagridHelper.SelectRowByIndex(customerDisplay.OrderDataGrid, selected_row);

                    // Focus returns to the UPC box only when a display exists, because this call
                    // sits inside the null check.
                    upc_txt.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// This function calculates the order datagrid totals
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Recalculates totals here and then on the customer display whenever the collection
            // this handler is attached to reports a change, such as lines being added, removed or
            // cleared.
            try
            {
                CalculateTotals();

                if (customerDisplay != null)
                {
                    customerDisplay.CalculateTotals();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #endregion

        #endregion
    }
}
