/*
 * Item entry for the Order window. A code typed or scanned into upc_txt is looked up together with
 * its discount and selling-price matrix, and the item must pass the legal-age check. Special items
 * (gift card, lottery, non-scannable, gasoline, lottery payout, scratch ticket payout) are handed
 * off to their own forms through flash variables, while ordinary items become a new OrderLine in
 * the shared orderlines collection. After each line is added, the customer display receives the
 * collection, both windows recalculate totals, and the new row is selected. The discount and tips
 * boxes are normalized when they lose focus and recalculated on every text change, with their
 * values mirrored to customerDisplay. Grid key handling tidies an edited line on Return and asks
 * for confirmation before Delete.
 */
using LorroNia;
using POSSPRO_Models;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using POSSPRO_Notifications;
using Validation = LorroNia.Validation;

namespace DrameTra.Forms.Transactions.Order
{
    /// <summary>
    /// Interaction logic for Order.xaml
    /// </summary>
    public partial class Order : Window
    {
        /// <summary>
        /// Handles Return and Delete on the order grid before the grid itself sees the key, so it
        /// can normalize a line or block a deletion.
        /// </summary>
        private void OrderDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                DataGrid OrderGrid = sender as DataGrid;

                if (OrderGrid != null)
                {
                    // ContainerFromIndex can give null, for example when nothing is selected. The
                    // Return branch tests row for null, and the SelectedIndex check below runs
                    // before the Delete branch reads row.IsEditing.
                    DataGridRow row = (DataGridRow)OrderGrid.ItemContainerGenerator.ContainerFromIndex(OrderGrid.SelectedIndex);
                    OrderLine salesLine = null;
                    salesLine = OrderGrid.SelectedItem as OrderLine;

                    // Return on a line that is not being edited commits it. Non-numeric QTY or
                    // Discount becomes "0" and both are reformatted to two decimals, so QTY "abc"
                    // ends as "0.00" and QTY "2" as "2.00". The handler returns without setting
                    // e.Handled, so the grid still processes the key.
                    if (e.Key == Key.Return && row != null && !row.IsEditing && salesLine != null)
                    {
                        if (!Validation.StringIsNumeric(salesLine.QTY)) //validate data
                        {
                            salesLine.QTY = "0";
                        }

                        if (!Validation.StringIsNumeric(salesLine.Discount)) //validate data
                        {
                            salesLine.Discount = "0";
                        }

                        salesLine.QTY = Convert.ToDouble(Validation.SanitizeString(salesLine.QTY)).ToString("N2");
                        salesLine.Discount = Convert.ToDouble(Validation.SanitizeString(salesLine.Discount)).ToString("N2");

                        // Moves the cursor back to upc_txt so the next scan goes to the entry box
                        // and not to the grid.
                        upc_txt.Focus(); //focus back on txtCode

                        return;
                    }

                    if (OrderGrid.SelectedIndex < 0)
                    {
                        return;
                    }

                    // Setting e.Handled to true when the user answers "No" stops the key from
                    // reaching the grid, so the row stays. On "Yes" the key passes through and the
                    // grid's own delete handling proceeds.
                    if (e.Key == Key.Delete && !row.IsEditing && salesLine != null)
                    {
                        string notify = Message.Show(this, "Are you sure you want to delete?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No");
                        e.Handled = notify == "No";
                    }
                }
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                // Every handler in this file uses the same catch. It logs the exception, then
                // shows its full text with the current method's name in the caption, and the
                // exception does not propagate to WPF.
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OrderDataGrid_Loaded(object sender, RoutedEventArgs e) //automatically calculate totals whenever grid changes (list changed event)
        {
            try
            {
                // A direct cast is used here, so a sender that is not a DataGrid throws into the
                // catch. It never reaches the null test below.
                DataGrid grid = (DataGrid)sender;

                if (grid == null) return;
                if (grid.ItemsSource == null) return;

                // The "as" cast means an ItemsSource that is not an
                // ObservableCollection<OrderLine> is skipped silently, and no handler is attached.
                var orderlines_collection = (grid.ItemsSource) as ObservableCollection<OrderLine>;
                if (orderlines_collection == null) return;

                // From here on, DataGrid_CollectionChanged runs on every add or remove in the
                // order lines. The subscription is made only when the grid loads with a collection
                // already bound.
                orderlines_collection.CollectionChanged += DataGrid_CollectionChanged;
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Normalizes the manual discount once the user leaves the box. Text that fails
        /// StringIsNumericAndLargerThanZero becomes "0.00", and an amount above order_total is
        /// dropped to 0. With a total of 50, typing 60 gives "0.00" and typing 12.5 gives "12.50".
        /// </summary>
        private void discount_txt_LostFocus(object sender, RoutedEventArgs e) //manual discount
        {
            try
            {
                if (!Validation.StringIsNumericAndLargerThanZero(discount_txt.Text)) //validate data
                {
                    discount_txt.Text = "0.00";
                }

                double discount_val = 0;

                discount_val = Convert.ToDouble(discount_txt.Text);

                // The discount is compared as a currency amount against the order total, not as a
                // percentage.
                if (discount_val > Convert.ToDouble(order_total))
                {
                    discount_val = 0;
                }

                // Writing Text here raises discount_txt_TextChanged, which recalculates the totals
                // with the normalized value.
                discount_txt.Text = discount_val.ToString("N2");

                if (customerDisplay != null)
                {
                    customerDisplay.discount_txt.Text = discount_val.ToString("N2");
                }
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same normalization as the discount box, but without an upper limit: any value that
        /// passes validation is kept and formatted to two decimals.
        /// </summary>
        private void tips1_txt_LostFocus(object sender, RoutedEventArgs e) //manual tips
        {
            try
            {
                if (!Validation.StringIsNumericAndLargerThanZero(tips1_txt.Text)) //validate data
                {
                    tips1_txt.Text = "0.00";
                }

                double tips_val = 0;

                tips_val = Convert.ToDouble(tips1_txt.Text);

                // Reformatting raises tips1_txt_TextChanged, which recalculates totals on both
                // screens.
                tips1_txt.Text = tips_val.ToString("N2");

                if (customerDisplay != null)
                {
                    customerDisplay.tips1_txt.Text = tips_val.ToString("N2");
                }
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs on every change to the discount text, including each keystroke and the reformatting
        /// done in discount_txt_LostFocus. This window's totals are recalculated first.
        /// </summary>
        private void discount_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                CalculateTotals();

                if (customerDisplay != null)
                {
                    double discount_val = 0;

                    // Only the customer display's copy is reformatted to N2. The main box keeps
                    // whatever was typed until it loses focus.
                    discount_val = Convert.ToDouble(discount_txt.Text);


                    customerDisplay.discount_txt.Text = discount_val.ToString("N2");
                    // The customer display recalculates its own totals after its discount text is
                    // updated, so its figures include the new discount.
                    customerDisplay.CalculateTotals();
                }
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Mirrors tips1_txt into the customer display on every change, following the same order as
        /// discount_txt_TextChanged: local totals first, then the display's text, then its totals.
        /// </summary>
        private void tips1_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                CalculateTotals();

                if (customerDisplay != null)
                {
                    double tips_val = 0;

                    tips_val = Convert.ToDouble(tips1_txt.Text);


                    customerDisplay.tips1_txt.Text = tips_val.ToString("N2");
                    customerDisplay.CalculateTotals();
                }
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Puts the configured gift card barcode into upc_txt and runs the normal lookup, so the
        /// gift card branch of AddItemToGridIfValid opens the GiftCardSales form as if the card had
        /// been scanned.
        /// </summary>
        private void SimulateGiftCardItemFilled()
        {
            try
            {
                upc_txt.Text = Session.gift_card_item.barCode;
                AddItemToGridIfValid();
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void upc_txt_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Return with non-blank text starts a lookup. IsNullOrWhiteSpace already
                // covers the empty case, so blank or whitespace-only input is ignored.
                if (e.Key == Key.Return && !string.IsNullOrEmpty(upc_txt.Text) && !string.IsNullOrWhiteSpace(upc_txt.Text))
                {
                    AddItemToGridIfValid();
                }
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Maps an item to the type string used for the back-end. Ordinary items give an empty
        /// string. The checks do not return early, so later matches win: a gasoline match overrides
        /// the first chain, and the two payout sub-group tests override everything before them.
        /// </summary>
        private string GetItemType(long item_id, long sub_group_id = 0) //in order to send to the back-end
        {
            string itemType = string.Empty;

            if (item_id == Session.gift_card_item.id)
            {
                itemType = "GiftCard";
            }
            else if (item_id == lotteryItem.id)
            {
                itemType = "Lottery";
            }
            else if (item_id == nonScannableItemTaxable || item_id == nonScannableItemNonTaxable)
            {
                itemType = "NonScannableItem";
            }

            // This runs even when an earlier branch already matched. An item that is both the
            // lottery item and in gasolineItems is reported as "Gasoline".
            Item gasolineItem = gasolineItems.Find(x => x.id == item_id);
            if (gasolineItem != null)
            {
                itemType = "Gasoline";
            }

            // The payout tests use only sub_group_id, which defaults to 0 when the caller passes
            // no sub group.
            if (sub_group_id == Session.lotteryPrizeSubGroup)
            {
                itemType = "LotteryPayout";
            }

            if (sub_group_id == Session.scratchPrizeTicketSubGroup)
            {
                itemType = "ScratchTicketPayout";
            }

            return itemType;
        }

        /// <summary>
        /// Returns true when the item may be sold at the customer age recorded for this order. The
        /// required age comes from the item's sub group, and null or 0 means no check.
        /// legal_age_txt holds the age already verified, so once 21 is recorded, items that require
        /// 18 or 21 pass without another prompt.
        /// </summary>
        private bool IsLegalAgeValidated(Item item)
        {
            try
            {
                long requiredLegalAgeForSales = SubGroups.LoadRecordByid(item.sub_group_id).requiredLegalAgeForSales.GetValueOrDefault();

                //save the verification of cutomer legal age
                if (requiredLegalAgeForSales != 0)
                {
                    // The user is asked only when no age is recorded or the recorded age is below
                    // the requirement. A recorded 18 against a required 21 prompts, while a
                    // recorded 21 against 18 goes straight to return true.
                    if (string.IsNullOrEmpty(legal_age_txt.Content.ToString()) || Convert.ToInt64(requiredLegalAgeForSales) > Convert.ToInt64(legal_age_txt.Content))
                    {
                        string messageWarning = "The Legal Age Required for Order of the Selected Item is " + Environment.NewLine + "**************************** " + requiredLegalAgeForSales + " ****************************" + Environment.NewLine + "Please Confirm Age Verification, Fill the Driver's License Information or Cancel your selection." + Environment.NewLine + "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~" + Environment.NewLine + "Aged Verified by User: " + Environment.NewLine + "User Verified the Customer's Age and Takes Full Responsibility of the Order" + Environment.NewLine + Environment.NewLine + "Driver's License: " + Environment.NewLine + "Fill Driver's License Record to Verify Customer's Age" + Environment.NewLine + Environment.NewLine + "Cancel: " + Environment.NewLine + "Cancel Adding the Selected Item to the Order" + Environment.NewLine + "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~" + Environment.NewLine;
                        // According to the branches below, "Yes" is the "Aged Verified by User"
                        // button and "No" is the "Driver's License" button. Any other answer,
                        // including Cancel, returns false.
                        string responseChoice = Message.Show(this, messageWarning, "Legal Age Verification Required", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, "", "Cancel", "Aged Verified by User", "Driver's License");

                        if (responseChoice == "Yes") //if aged verified by user by pressing "Yes"
                        {
                            showLegalAge();
                            // Records the manual verification as an order extra. It then stores
                            // the required age as the verified age, so later items with the same
                            // or a lower requirement skip the prompt.
                            listOrderDetailExtra.Add(new OrderDetailExtra { extraType = "DriversLicense", extraDetails = "Manually Verified" });
                            legal_age_txt.Content = requiredLegalAgeForSales.ToString();

                            return true;
                        }
                        else if (responseChoice == "No") //if driver's license required to by pressing "No"
                        {
                            // This flag tells the DriversLicense form that it was opened from an
                            // order. The age is read right after OpenForm, so this code relies on
                            // the call returning only once that form has finished.
                            Session.SetFlashVariable("LicenseInOrder", "true");
                            //show driver's license
                            UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.Sales.DriversLicense", this, false, true);

                            string driversLicenseAge = Session.GetFlashVariable("driversLicenseAge");

                            // The flash variable is empty when the license form did not produce an
                            // age, for example when it was closed early. The item is then refused.
                            if (string.IsNullOrEmpty(driversLicenseAge))
                            {
                                Message.Notify("Cannot Calculate Age", "Error", ToastNotificationType.Error);

                                return false; //returning false to indicate not required validation due to the required fields are missing
                            }

                            // The license age is parsed as an int and compared with the long
                            // requirement. For example, 19 against a required 21 shows the refusal
                            // toast and returns false.
                            if (Convert.ToInt32(driversLicenseAge) >= requiredLegalAgeForSales)
                            {
                                showLegalAge();
                                // The license record object that the DriversLicense form put in
                                // the flash store is attached to the order extras, and the actual
                                // license age becomes the verified age.
                                listOrderDetailExtra.Add(Session.GetFlashObject("driversLicenseRecord"));
                                legal_age_txt.Content = driversLicenseAge.ToString();
                                return true;
                            }
                            else
                            {
                                Message.Notify("Customer Age of " + driversLicenseAge + " does not qualify for order." + Environment.NewLine + "Minimum Legal Age Required is " + requiredLegalAgeForSales.ToString(), "Error", ToastNotificationType.Error);
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // On any exception the item is treated as not validated, so callers skip adding
                // it.
                return false;
            }
        }

        /// <summary>
        /// Main path from the entry box to the grid. It looks up the code, handles unknown codes,
        /// checks legal age, sends special items to their own forms, and otherwise appends a priced
        /// OrderLine and refreshes totals, both displays and the selection. Each exit clears
        /// upc_txt and returns focus to it.
        /// </summary>
        private void AddItemToGridIfValid()
        {
            try
            {
                // Without a loyalty card (id 0) the lookup gets 0. With one, it gets
                // order_client_id, the order's client id, not the card id.
                long order_loy_id = 0;
                if (orderLoyaltyCard.id == 0)
                {
                    order_loy_id = 0;
                }
                else
                {
                    order_loy_id = order_client_id;
                }

                // The lookup returns a dictionary, and both "item" and "discSellpriceMatrix" must
                // be present before either is read.
                Dictionary<string, dynamic> result = Items.LoadItemWithDiscountByUPCorSKU(upc_txt.Text, Session.company.id, order_loy_id);

                if (!(result.ContainsKey("item") && result.ContainsKey("discSellpriceMatrix")))
                {
                    Message.Notify("Item Information Cannot be Found", "Error", ToastNotificationType.Error);
                    upc_txt.Text = ""; //clear upc textbox
                    upc_txt.Focus(); //focus to upc textbox
                    
                    //the functions below changes the focus from upc_txt to somewhere else and focusing back to the upc_txt, due to error in dispatcher focus
                    upc_txt.Text = ""; //clear upc textbox
                    upc_txt.Focus(); //focus to upc textbox
                    return;
                }

                Item item = result["item"];
                DiscSellpriceMatrix discSellpriceMatrix = result["discSellpriceMatrix"];

                // An item id of 0 means the code matched nothing. The code is saved to a flash
                // variable before upc_txt is cleared, so the NonScannableItems form can still show
                // what was scanned.
                if (item.id == 0) //undefined UPC
                {
                    //Item has not been found in the database. Please try another scan.
                    Message.Notify(upc_txt.Text + " NOT FOUND", "Warning", ToastNotificationType.Warning);
                    
                    Session.SetFlashVariable("UPCNonScannableItem", upc_txt.Text); //to view the item name in the view text box

                    upc_txt.Text = ""; //clear upc textbox
                    upc_txt.Focus(); //focus to upc textbox

                    Session.SetFlashVariable("NonScannableItemInOrder", "true");
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.NonScannableItems.NonScannableItems", this, false, true);
                }
                else //valid UPC
                {
                    // Legal age is checked before any special routing, so age-restricted gift
                    // cards, lottery items or gasoline also go through the prompt here.
                    if (!IsLegalAgeValidated(item))
                    {
                        upc_txt.Text = null; //clear the scanned input
                        upc_txt.Focus(); //focus upc text box
                        return;
                    }

                    string taxable = "";

                    // Blank or whitespace vat becomes "No". Other values have their first letter
                    // capitalized, so "yes" becomes "Yes". Only an exact "Yes" adds the " (T)"
                    // marker later.
                    if (string.IsNullOrEmpty(item.vat) || string.IsNullOrWhiteSpace(item.vat))
                    {
                        taxable = "No";
                    }
                    else
                    {
                        taxable = StringManipulation.FirstCharToUpper(item.vat);
                    }

                    // Special items are tried in a fixed order: gift card, lottery, non-scannable,
                    // gasoline, lottery payout, scratch ticket payout. The first match clears the
                    // box, sets its flash flag, opens its form and returns without adding a line.
                    if (item.id == Session.gift_card_item.id) //special handle for gift card
                    {
                        upc_txt.Text = ""; //clear upc textbox
                        upc_txt.Focus(); //focus to upc textbox

                        // Both the gift card account number for orders and the configured gift
                        // card item id must be positive before the gift card form is opened.
                        if (giftCardOrderAccNum <= 0)
                        {
                            Message.Notify("Cannot Add a Gift Card to the Order. Contact your system administrator", "Error", ToastNotificationType.Error);
                            return;
                        }

                        if (Session.gift_card_item.id <= 0)
                        {
                            Message.Notify("Cannot Add a Gift Card to the Order. Contact your system administrator", "Error", ToastNotificationType.Error);
                            return;
                        }

                        Session.SetFlashVariable("GiftCardFromOrder", "true");
                        UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.GiftCardSales.GiftCardSales", this, false, true);

                        return;
                    }
                    else if (item.id == lotteryItem.id) //special handle for lottery ticket (aka lottery turn in)
                    {
                        upc_txt.Text = ""; //clear upc textbox
                        upc_txt.Focus(); //focus to upc textbox

                        // The lottery branch is entered by matching lotteryItem.id, but the guard
                        // checks the id stored in Session.stock_parameters.
                        if (Session.stock_parameters.lotteryItem_id <= 0)
                        {
                            Message.Notify("Cannot Add Lottery to the Order. Contact your system administrator", "Error", ToastNotificationType.Error);
                            return;
                        }

                        Session.SetFlashVariable("LotteryItemInOrder", "true");
                        UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.LotterySales.LotterySales", this, false, true);

                        return;
                    }
                    else if (item.id == nonScannableItemTaxable || item.id == nonScannableItemNonTaxable) //special handle for non-scannable items
                    {
                        upc_txt.Text = ""; //clear upc textbox
                        upc_txt.Focus(); //focus to upc textbox

                        Session.SetFlashVariable("NonScannableItemInOrder", "true");
                        UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.NonScannableItems.NonScannableItems", this, false, true);

                        return;
                    }

                    Item gasolineItem = gasolineItems.Find(x => x.id == item.id);

                    if (gasolineItem != null) //special handle for gasoline items
                    {
                        upc_txt.Text = ""; //clear upc textbox
                        upc_txt.Focus(); //focus to upc textbox

                        Session.SetFlashVariable("GasolineItemInOrder", "true");
                        UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.GasolineSales.GasolineSales", this, false, true);

                        return;
                    }

                    if (item.sub_group_id == Session.lotteryPrizeSubGroup) //special handle for lottery payout
                    {
                        upc_txt.Text = ""; //clear upc textbox
                        upc_txt.Focus(); //focus to upc textbox

                        Session.SetFlashVariable("LotteryPayoutInOrder", "true");
                        UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.LotteryPayout.LotteryPayout", this, false, true);

                        return;
                    }

                    if (item.sub_group_id == Session.scratchPrizeTicketSubGroup) //special handle for scratch ticket payout
                    {
                        upc_txt.Text = ""; //clear upc textbox
                        upc_txt.Focus(); //focus to upc textbox

                        Session.SetFlashVariable("ScratchTicketPayoutInOrder", "true");
                        UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.ScratchTicketPayout.ScratchTicketPayout", this, false, true);

                        return;
                    }

                    // Null discount or selling price in the matrix becomes 0. The discount is used
                    // as a percentage when TOTAL is computed below.
                    double discount = discSellpriceMatrix.discount.GetValueOrDefault();
                    double salesPrice = discSellpriceMatrix.sellingPrice.GetValueOrDefault();
                    double UP = 0;

                    // salesPrice.ToString() never gives an empty string, so the real test is
                    // salesPrice == 0. A matrix price of 3.49 is used as is, and a matrix price of
                    // 0 falls back to item.sellingPriceSc.
                    if (!(string.IsNullOrEmpty(salesPrice.ToString()) || salesPrice == 0))
                    {
                        UP = salesPrice;
                    }
                    else
                    {
                        UP = Convert.ToDouble(item.sellingPriceSc);
                    }

                    // Taxable lines show a marker in the grid, for example "3.49 (T)", while UP
                    // keeps the plain number for calculations.
                    string upInGrid = taxable == "Yes" ? UP.ToString("N2") + " (T)" : UP.ToString("N2");

                    // New lines start at quantity 1. VATRate is "0" for non-taxable items,
                    // otherwise the item's rate or "0.00" when it has none. TOTAL is taken from
                    // item.sellingPriceSc and the discount percent, not from UP: a price of 10.00
                    // with a 15 discount gives 1 * 10 * 0.85 = "8.50".
                    orderlines.Add(new OrderLine()
                    {
                        ItemID = item.id.ToString(),
                        UPC = item.barCode,
                        Description = item.name,
                        UP = UP.ToString("N2"), //same as pure UP value
                        UPInGrid = upInGrid, //displayed in the grid - user can notice if it is taxable or not
                        QTY = "1.00", //1
                        Taxable = taxable,
                        VATRate = taxable == "No" ? "0" : item.vatRate?.ToString("N2") ?? "0.00",
                        Unit = item.unit,
                        Discount = discount.ToString("N2"), //0.00
                        TOTAL = (Convert.ToDouble("1.00") * Convert.ToDouble(item.sellingPriceSc) * (1 - discount / 100)).ToString("N2"), //0.00
                        ITEMTYPE = "",
                        MainLineNbr = null,
                        AvCostPriceSc = item.avCostPriceSc.ToString(),
                        AvCostPriceLc = item.avCostPriceLc.ToString(),
                        AvCostPriceFc = item.avCostPriceFc.ToString(),
                        ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto),
                    });

                    // The customer display receives the whole collection after the add, so it
                    // matches the main grid before either side recalculates.
                    if (customerDisplay != null) //if customer display screen accessible
                    {
                        customerDisplay.SetOrderLines(orderlines);
                    }

                    upc_txt.Text = ""; //clear upc_txt textbox
                    upc_txt.Focus(); //focus to upc textbox

                    // This window's totals are recalculated first, then the customer display
                    // recalculates its own from the lines it was just given.
                    CalculateTotals(); //calcuate order total and others

                    if (customerDisplay != null) //if customer display screen accessible
                    {
                        customerDisplay.CalculateTotals();
                    }

                    // The last index is the line just added. Focus is set back to upc_txt
                    // afterwards so the next scan does not land in the grid.
                    UIDatagridHelper.SelectRowByIndex(OrderDataGrid, orderlines.Count - 1); //select row
                    upc_txt.Focus(); //focus to upc textbox
                }
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Public entry used to add a gift card line once a card number and amount are known. It
        /// passes the gift card item through the legal-age check and then follows the same add,
        /// sync, recalculate and select sequence as AddItemToGridIfValid.
        /// </summary>
        public void AddGiftCardItemToGrid(string cardNumber, double cardAmount)
        {
            try
            {
                if (!IsLegalAgeValidated(Session.gift_card_item))
                {
                    upc_txt.Text = null; //clear the scanned input
                    upc_txt.Focus(); //focus upc text box
                    return;
                }

                // Unlike AddItemToGridIfValid, this does not default a blank vat to "No". The
                // value from FirstCharToUpper is used directly for the marker, Taxable and
                // VATRate.
                string upInGrid = StringManipulation.FirstCharToUpper(Session.gift_card_item.vat) == "Yes" ? cardAmount.ToString("N2") + " (T)" : cardAmount.ToString("N2");

                // The card number is kept in GiftCardNumber and shown in brackets before the item
                // name. ITEMTYPE is "GiftCard". UP and UPInGrid carry cardAmount, while TOTAL is
                // computed from the gift card item's sellingPriceSc.
                orderlines.Add(new OrderLine()
                {
                    ItemID = Session.gift_card_item.id.ToString(),
                    UPC = Session.gift_card_item.barCode,
                    Description = "[" + cardNumber + "] " + Session.gift_card_item.name,
                    UP = cardAmount.ToString("N2"), //similar to UP val, this is dynamic, on the other hand
                    UPInGrid = upInGrid, //displayed in the grid - user can notice if it is taxable or not
                    QTY = "1.00", //set to 1
                    Taxable = StringManipulation.FirstCharToUpper(Session.gift_card_item.vat),
                    VATRate = StringManipulation.FirstCharToUpper(Session.gift_card_item.vat) == "No" ? "0" : Session.gift_card_item.vatRate?.ToString("N2") ?? "0.00",
                    Unit = Session.gift_card_item.unit,
                    Discount = "0.00", //0.00
                    GiftCardNumber = cardNumber, //!important
                    ITEMTYPE = "GiftCard", //!important
                    TOTAL = (Convert.ToDouble("1.00") * Convert.ToDouble(Session.gift_card_item.sellingPriceSc)).ToString("N2"), //0.00
                    MainLineNbr = null,
                    AvCostPriceSc = Session.gift_card_item.avCostPriceSc.ToString(),
                    AvCostPriceLc = Session.gift_card_item.avCostPriceLc.ToString(),
                    AvCostPriceFc = Session.gift_card_item.avCostPriceFc.ToString(),
                    ImageUrl = FilesAndFolders.GetDefaultImageOrImage(Session.gift_card_item.itemPhoto),
                });

                if (customerDisplay != null) //if customer display screen accessible
                {
                    customerDisplay.SetOrderLines(orderlines);
                }

                upc_txt.Text = ""; //clear upc_txt textbox
                upc_txt.Focus(); //focus to upc textbox

                CalculateTotals(); //calcuate order total and others

                if (customerDisplay != null) //if customer display screen accessible
                {
                    customerDisplay.CalculateTotals();
                }

                UIDatagridHelper.SelectRowByIndex(OrderDataGrid, orderlines.Count - 1); //select row
                this.Focus(); //focus to the current window, maybe it remains in the gift card window
                upc_txt.Focus(); //focus to upc textbox
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Public entry that adds a gasoline line with the price, quantity, zone, warehouse and
        /// pump supplied by the caller. Amounts use four decimals instead of two, and the pump id
        /// is stored in RELATEDTO.
        /// </summary>
        public void AddGasolineItemToGrid(Item item, double UP, double QTY, long zone_id, long warehouse_id, long pump_id, string negativeQtyReason = "")
        {
            try
            {
                // The gasoline item goes through the same age check as a scanned item. If it is
                // refused, the entry box is cleared and no line is added.
                if (!IsLegalAgeValidated(item))
                {
                    upc_txt.Text = null; //clear the scanned input
                    upc_txt.Focus(); //focus upc text box
                    return;
                }

                // The gasoline unit price is shown with four decimals, with the " (T)" marker when
                // vat normalizes to "Yes".
                string upInGrid = StringManipulation.FirstCharToUpper(item.vat) == "Yes" ? UP.ToString("N4") + " (T)" : UP.ToString("N4");

                // QTY and UP are rounded to four-decimal strings before they are multiplied, so
                // TOTAL matches the values shown. For QTY 10.5 and UP 3.459: 10.5000 * 3.4590 =
                // "36.3195". NegativeQtyReason is passed through unchanged and is empty by
                // default.
                orderlines.Add(new OrderLine()
                {
                    ItemID = item.id.ToString(),
                    UPC = item.barCode,
                    Description = item.name,
                    UP = UP.ToString("N4"), //same as pure UP value
                    UPInGrid = upInGrid, //displayed in the grid - user can notice if it is taxable or not
                    QTY = QTY.ToString("N4"),
                    Taxable = StringManipulation.FirstCharToUpper(item.vat),
                    VATRate = StringManipulation.FirstCharToUpper(item.vat) == "No" ? "0" : item.vatRate?.ToString("N2") ?? "0.00",
                    Unit = item.unit,
                    Discount = "0.00", //0.00
                    TOTAL = (Convert.ToDouble(QTY.ToString("N4")) * Convert.ToDouble(UP.ToString("N4"))).ToString("N4"),
                    WAREHOUSEID = warehouse_id.ToString(),
                    ITEMTYPE = "Gasoline",
                    ZONEID = zone_id.ToString(),
                    RELATEDTO = pump_id.ToString(),
                    MainLineNbr = null,
                    AvCostPriceSc = item.avCostPriceSc.ToString(),
                    AvCostPriceLc = item.avCostPriceLc.ToString(),
                    AvCostPriceFc = item.avCostPriceFc.ToString(),
                    NegativeQtyReason = negativeQtyReason, //if negative qty reason provided
                    ImageUrl = FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto),
                });

                if (customerDisplay != null) //if customer display screen accessible
                {
                    customerDisplay.SetOrderLines(orderlines);
                }

                upc_txt.Text = ""; //clear upc_txt textbox
                upc_txt.Focus(); //focus to upc textbox

                CalculateTotals(); //calcuate order total and others

                if (customerDisplay != null) //if customer display screen accessible
                {
                    customerDisplay.CalculateTotals();
                }

                UIDatagridHelper.SelectRowByIndex(OrderDataGrid, orderlines.Count - 1); //select row
                this.Focus(); //focus to the current window, maybe it remains in the gift card window
                upc_txt.Focus(); //focus to upc textbox
            }
            catch (Exception x)
            {
                Log.LogError(x); //in order to check the exception type on the database
                Message.Show(this, x.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
