/*
 * Lets the user enter an item that has no barcode: a description, a unit price, whether it is
 * taxable, notes and, in sales mode, a quantity. Session flash variables set the mode. With
 * NonScannableItemWithoutSales set to "yes", the window only inserts a NonScannableItem record.
 * Otherwise it builds a NonScannableItemLine and hands it to the owner window's grid. That owner
 * is cast to Order.Order or Sales.Sales according to the NonScannableItemInOrder flag, so it must
 * be of that type. Both target item ids come from the stock parameters, and the window disables
 * itself if either is missing or not positive.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Reflection;
using System.Windows;

namespace DrameTra.Forms.Transactions.NonScannableItems
{
    public partial class NonScannableItems : Window
    {
        /// <summary>
        /// Field initializers run before the constructor body and so outside its try block; a null
        /// id becomes 0, which CheckforDefinitions later treats as undefined.
        /// </summary>
        long nonScannableItemTaxableId = Session.stock_parameters.nonscannable_vat_item_id == null ? 0 : Convert.ToInt32(Session.stock_parameters.nonscannable_vat_item_id);
        /// <summary>
        /// Item id used when the "taxable" radio is not checked; it goes through the same null-to-0
        /// rule as the taxable id.
        /// </summary>
        long nonScannableItemNonTaxableId = Session.stock_parameters.nonscannable_item_id == null ? 0 : Convert.ToInt32(Session.stock_parameters.nonscannable_item_id);
        /// <summary>
        /// Reason text for a negative quantity, filled by RequireReasonForNegativeQty and passed to
        /// AddItemToGrid; it stays empty for positive quantities.
        /// </summary>
        string NegativeQtyReason = "";
        /// <summary>
        /// Holds the flash variable read in ShowOrHideQty; add_btn_Click compares it to "yes" to
        /// choose saving over adding to a sale.
        /// </summary>
        string nonScannableItemWithoutSales = "";
        /// <summary>
        /// True makes every owner cast use Order.Order, false uses Sales.Sales, in both
        /// add_btn_Click and Window_Closed.
        /// </summary>
        bool NonScannableItemInOrder = false;
        public NonScannableItems()
        {
            try
            {
                InitializeComponent();

                upc_txt.Focus();

                // Must run before any click, because it is what stores
                // nonScannableItemWithoutSales for add_btn_Click.
                ShowOrHideQty();

                // May leave the whole window disabled, so this check comes after the controls are
                // set up.
                CheckforDefinitions();

                NegativeQtyReason = "";

                // Only the exact string "true" selects the order owner; any other value, empty
                // included, means a sales owner.
                NonScannableItemInOrder = Session.GetFlashVariable("NonScannableItemInOrder") == "true" ? true : false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// In save-only mode the quantity is irrelevant, so its label and box are collapsed and the
        /// button caption becomes "Save"; in any other mode both stay visible and the caption is
        /// "Add to Sales".
        /// </summary>
        private void ShowOrHideQty()
        {
            try
            {
                nonScannableItemWithoutSales = Session.GetFlashVariable("NonScannableItemWithoutSales");

                if (nonScannableItemWithoutSales == "yes")
                {
                    qty_lbl.Visibility = Visibility.Collapsed;
                    qty_txt.Visibility = Visibility.Collapsed;

                    add_btn_lbl.Text = "Save";
                }
                else
                {
                    qty_lbl.Visibility = Visibility.Visible;
                    qty_txt.Visibility = Visibility.Visible;

                    add_btn_lbl.Text = "Add to Sales";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Both item ids must be non-null and greater than zero, because add_btn_Click uses one or
        /// the other depending on the taxable choice.
        /// </summary>
        private void CheckforDefinitions()
        {
            try
            {
                var stockParameter = Session.stock_parameters;

                if (
                         stockParameter.nonscannable_item_id == null || stockParameter.nonscannable_vat_item_id == null ||
                         stockParameter.nonscannable_item_id <= 0 || stockParameter.nonscannable_vat_item_id <= 0
                    )
                {
                    // Setting IsEnabled on the window disables all of its child controls, so no
                    // item can be added while the definitions are missing.
                    IsEnabled = false;

                    Message.Notify("Non-Scannable Items were Not Defined. Contact your system administrator", "Error", ToastNotificationType.Error);
                }
                else
                {
                    IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Runs from Window_Loaded. The quantity always starts at "1", and when a UPC was passed in
        /// through the flash variable it is prefilled and focus moves on to the description.
        /// </summary>
        private void SetDefaultValues()
        {
            try
            {
                qty_txt.Text = "1";

                var upc = Session.GetFlashVariable("UPCNonScannableItem");

                if (upc != string.Empty)
                {
                    upc_txt.Text = upc;

                    description_txt.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Validates the description and the price, picks the item id from the taxable choice, then
        /// either inserts a record or adds a grid line to the owner, and finally closes the window.
        /// </summary>
        private void add_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (description_txt.Text.Length == 0)
                {
                    description_txt.Focus();

                    Message.Notify("Fill Description", "Warning", ToastNotificationType.Warning);

                    return;
                }

                // The price must be numeric and above zero. The quantity is checked later and only
                // in sales mode.
                if (!Validation.StringIsNumericAndLargerThanZero(unit_retail_price_txt.Text))
                {
                    unit_retail_price_txt.Focus();

                    Message.Notify("Unit Retail Price is Not Valid", "Warning", ToastNotificationType.Warning);

                    return;
                }

                long itemId = 0;

                double vatRate = 0;

                // IsChecked is a nullable bool, so an unset radio counts as not taxable.
                if (taxable_yes_rdo.IsChecked == true)
                {
                    itemId = nonScannableItemTaxableId;

                    // Only taxable items load a VAT rate from the item record, with null read as
                    // 0; non-taxable items keep a rate of 0.
                    vatRate = Items.LoadRecordByID(itemId).vatRate.GetValueOrDefault();
                }
                else
                {
                    itemId = nonScannableItemNonTaxableId;
                }

                // The button stays disabled until the window closes or the quantity is rejected, so
                // a second click cannot save or add the item again.
                add_btn.IsEnabled = false;

                // Save-only path: the quantity is neither validated nor stored, and the record is
                // flagged with toSync "1".
                if (nonScannableItemWithoutSales == "yes")
                {
                    var nonScannableItem = new NonScannableItem()
                    {
                        company_id = Session.company.id,
                        description = description_txt.Text,
                        itemCode = upc_txt.Text,
                        item_id = itemId,
                        notes = notes_txt.Text,
                        toSync = "1",
                        unitPriceLC = Convert.ToDouble(unit_retail_price_txt.Text),
                        vatRate = vatRate,
                    };

                    POSSPRO_Models.NonScannableItems.InsertRecord(nonScannableItem);
                }
                else
                {
                    // Only numeric is required here, so zero and negative quantities pass;
                    // negatives are handled by RequireReasonForNegativeQty.
                    if (!Validation.StringIsNumeric(qty_txt.Text))
                    {
                        qty_txt.Focus();

                        Message.Notify("Quantity is Not Valid", "Warning", ToastNotificationType.Warning);

                        // Re-enables the button so the user can correct the quantity and try
                        // again.
                        add_btn.IsEnabled = true;

                        return;
                    }

                    // Must run before the line is built, because NegativeQtyReason is passed to
                    // AddItemToGrid.
                    RequireReasonForNegativeQty();

                    //Add Item
                    if (NonScannableItemInOrder)
                    {
                        ((Order.Order)this.Owner).OrderMainLineNbr++;

                        // The owner's counter is incremented first, so the new line takes the next
                        // number, e.g. a counter of 4 gives mainLineNbr 5, and the same value goes
                        // to AddItemToGrid as a string.
                        var item = new NonScannableItemLine()
                        {
                            UPC = upc_txt.Text,
                            description = description_txt.Text,
                            qty = Convert.ToDouble(qty_txt.Text),
                            up = Convert.ToDouble(unit_retail_price_txt.Text),
                            taxable = taxable_yes_rdo.IsChecked == true ? true : false,
                            notes = notes_txt.Text,
                            item_id = itemId,
                            mainLineNbr = ((Order.Order)this.Owner).OrderMainLineNbr
                        };

                        ((Order.Order)this.Owner).AddItemToGrid(Items.LoadRecordByID(itemId), true, Convert.ToDouble(unit_retail_price_txt.Text), Convert.ToDouble(qty_txt.Text), "NonScannableItem", item, ((Order.Order)this.Owner).OrderMainLineNbr.ToString(), NegativeQtyReason);
                    }
                    else
                    {
                        ((Sales.Sales)this.Owner).SalesMainLineNbr++;

                        // Same line shape as the order branch, but numbered from the sales
                        // window's SalesMainLineNbr.
                        var item = new NonScannableItemLine()
                        {
                            UPC = upc_txt.Text,
                            description = description_txt.Text,
                            qty = Convert.ToDouble(qty_txt.Text),
                            up = Convert.ToDouble(unit_retail_price_txt.Text),
                            taxable = taxable_yes_rdo.IsChecked == true ? true : false,
                            notes = notes_txt.Text,
                            item_id = itemId,
                            mainLineNbr = ((Sales.Sales)this.Owner).SalesMainLineNbr
                        };

                        ((Sales.Sales)this.Owner).AddItemToGrid(Items.LoadRecordByID(itemId), true, Convert.ToDouble(unit_retail_price_txt.Text), Convert.ToDouble(qty_txt.Text), "NonScannableItem", item, ((Sales.Sales)this.Owner).SalesMainLineNbr.ToString(), NegativeQtyReason);
                    }
                }

                // Closing here triggers Window_Closed, which hands focus back to the owner's UPC
                // box.
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Opens CashReceivingVisual with this window as its owner and fill_visual set to
        /// "nonScannableItems".
        /// </summary>
        private void visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var cashReceivingVisual = new Forms.Transactions.CashReceivingVisual.CashReceivingVisual();

                cashReceivingVisual.Owner = this;

                cashReceivingVisual.fill_visual = "nonScannableItems";

                cashReceivingVisual.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Public so that a price can be set from outside this window; it is written in N2 format,
        /// e.g. 12.5 becomes "12.50".
        /// </summary>
        public void UpdateAmount(double amount)
        {
            try
            {
                unit_retail_price_txt.Text = amount.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Unless the window was opened from the menu, returns focus to the owner and its upc_txt
        /// box, using the same owner type rule as add_btn_Click.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                string NonScannableItemOpenFromMenu = Session.GetFlashVariable("NonScannableItemOpenFromMenu");

                if (NonScannableItemOpenFromMenu != "yes")
                {
                    if (NonScannableItemInOrder)
                    {
                        ((Order.Order)this.Owner).Focus();
                        ((Order.Order)this.Owner).upc_txt.Focus();
                    }
                    else
                    {
                        ((Sales.Sales)this.Owner).Focus();
                        ((Sales.Sales)this.Owner).upc_txt.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SetDefaultValues();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Asks for a reason only when the quantity is negative and no reason is stored yet. The
        /// two label flash variables are set before the input form opens, and the answer is read
        /// back from FilledDescription after the OpenForm call returns. A positive quantity clears
        /// any stored reason, while a quantity of zero leaves it as it is.
        /// </summary>
        private void RequireReasonForNegativeQty()
        {
            try
            {
                if (Convert.ToDouble(qty_txt.Text) < 0 && String.IsNullOrEmpty(NegativeQtyReason))
                {
                    Session.SetFlashVariable("InputDescriptionLabel", "Fill your Reason Below for Negative Qty");
                    Session.SetFlashVariable("InputDescriptionMainLabel", "Fill Negative Quantity Reason");

                    UIFormsHelper.OpenForm("DrameTra.Forms.DescriptionInputBox.DescriptionInputBox", this, false, true);

                    NegativeQtyReason = Session.GetFlashVariable("FilledDescription");
                }
                else if (Convert.ToDouble(qty_txt.Text) > 0)
                {
                    NegativeQtyReason = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Reformats a numeric quantity to two decimals when the box loses focus, e.g. "3" becomes
        /// "3.00"; non-numeric text is left as typed.
        /// </summary>
        private void qty_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Validation.StringIsNumeric(qty_txt.Text))
                {
                    qty_txt.Text = Convert.ToDouble(qty_txt.Text).ToString("N2");
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Applies the same two-decimal formatting to the unit price, e.g. "7.5" becomes "7.50".
        /// </summary>
        private void unit_retail_price_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Validation.StringIsNumeric(unit_retail_price_txt.Text))
                {
                    unit_retail_price_txt.Text = Convert.ToDouble(unit_retail_price_txt.Text).ToString("N2");
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);

                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
