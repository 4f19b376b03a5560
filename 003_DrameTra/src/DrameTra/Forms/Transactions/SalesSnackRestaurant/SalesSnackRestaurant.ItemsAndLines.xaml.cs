/*
 * Turns menu taps, scanned codes and calls from other screens into sales lines, draws each line in
 * the preview list, and keeps the totals up to date. An add method fills a line through a
 * SalesSnackResaurant helper and stores it in salesLines under its lineNbr. It then calls
 * AddItemPreview, which draws the line, recalculates totals into the labels and salesMetaData, and
 * mirrors both to the customer display when one is attached. Each preview panel is named "slSP_"
 * plus its line number, which is how the update and delete paths find it again. Every method here
 * catches its own exceptions, logs them and shows an error dialog instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SolleRia;
using LorroNia;
using POSSPRO_Models;

namespace DrameTra.Forms.Transactions.SalesSnackRestaurant
{
    /// <summary>
    /// Interaction logic for SalesSnackRestaurant.xaml
    /// </summary>
    public partial class SalesSnackRestaurant : Window
    {
        #region Private Methods
        /// <summary>
        /// Fills the given panel with a previous button, a "page / total" label and a next button
        /// for the category menu, reading the current page from categoriesPageNumber.
        /// </summary>
        private void AddCategoryPaginationElements(ref StackPanel categoryPaginationStackPanel, int totalPages)
        {
            try
            {
                //Add Category Pagination Elements
                Button categoryPaginationPreviousBtn = new Button();
                categoryPaginationPreviousBtn.Margin = new Thickness(5);
                categoryPaginationPreviousBtn.Width = categoryPaginationPreviousBtn.Height = 60;
                categoryPaginationPreviousBtn.Content = "◄";
                categoryPaginationPreviousBtn.FontSize = 26;
                categoryPaginationPreviousBtn.Foreground = Brushes.White;
                categoryPaginationPreviousBtn.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#6a978b");
                categoryPaginationPreviousBtn.Style = (Style)FindResource("MenuButton");
                categoryPaginationPreviousBtn.Click += new RoutedEventHandler(previous_category_btn_Click);
                categoryPaginationPreviousBtn.Name = "category_pagination_previous_btn";

                TextBlock categoryPaginationTextBlock = new TextBlock();
                categoryPaginationTextBlock.Text = "N / M";
                categoryPaginationTextBlock.Foreground = Brushes.White;
                categoryPaginationTextBlock.FontSize = 20;
                categoryPaginationTextBlock.FontWeight = FontWeights.ExtraBold;
                categoryPaginationTextBlock.TextAlignment = TextAlignment.Center;
                categoryPaginationTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                // Each arrow button is 60 wide with a margin of 5 on both sides, so each takes 70.
                // The label gets the remaining width: a grid 500 wide leaves 360.
                categoryPaginationTextBlock.Width = categories_main_grid.ActualWidth - 70 - 70;
                categoryPaginationTextBlock.Name = "category_pagination_lbl";
                // Replaces the placeholder text set above, for example "2 / 5" when
                // categoriesPageNumber is 2 and totalPages is 5.
                categoryPaginationTextBlock.Text = categoriesPageNumber.ToString() + " / " + totalPages.ToString();

                Button categoryPaginationNextBtn = new Button();
                categoryPaginationNextBtn.Margin = new Thickness(5);
                categoryPaginationNextBtn.Width = categoryPaginationNextBtn.Height = 60;
                categoryPaginationNextBtn.Content = "►";
                categoryPaginationNextBtn.FontSize = 26;
                categoryPaginationNextBtn.Foreground = Brushes.White;
                categoryPaginationNextBtn.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#6a978b");
                categoryPaginationNextBtn.Style = (Style)FindResource("MenuButton");
                categoryPaginationNextBtn.Click += new RoutedEventHandler(next_category_btn_Click);
                categoryPaginationNextBtn.Name = "item_pagination_next_btn";

                categoryPaginationStackPanel.Children.Add(categoryPaginationPreviousBtn);
                categoryPaginationStackPanel.Children.Add(categoryPaginationTextBlock);
                categoryPaginationStackPanel.Children.Add(categoryPaginationNextBtn);

                // Buttons are enabled only where a page exists in that direction. On page 1 of 3
                // only next is enabled, on page 3 of 3 only previous, and with a single page both
                // are disabled.
                categoryPaginationNextBtn.IsEnabled = categoriesPageNumber < totalPages;
                categoryPaginationPreviousBtn.IsEnabled = categoriesPageNumber > 1;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Builds the previous button, label and next button for one category's item pages. Both
        /// buttons carry categoryId in Tag so the shared click handlers know which category to
        /// page. All three names end in the id, so each category's controls can be told apart.
        /// Unlike the category version, this neither sets the label's page text nor enables or
        /// disables the buttons.
        /// </summary>
        private void AddPaginationElements(ref StackPanel itemsPaginationStackPanel, long categoryId)
        {
            try
            {
                //Add Item Pagination Elements
                Button itemPaginationPreviousBtn = new Button() { Tag = categoryId };
                itemPaginationPreviousBtn.Margin = new Thickness(5);
                itemPaginationPreviousBtn.Width = itemPaginationPreviousBtn.Height = 60;
                itemPaginationPreviousBtn.Content = "◄";
                itemPaginationPreviousBtn.FontSize = 26;
                itemPaginationPreviousBtn.Foreground = Brushes.Black;
                itemPaginationPreviousBtn.Style = (Style)FindResource("MenuButton");
                itemPaginationPreviousBtn.Click += new RoutedEventHandler(items_pagination_previous_button_Click);
                itemPaginationPreviousBtn.Name = "item_pagination_previous_btn_" + categoryId.ToString();

                TextBlock itemPaginationTextBlock = new TextBlock();
                itemPaginationTextBlock.Text = "N / M";
                itemPaginationTextBlock.Foreground = Brushes.Black;
                itemPaginationTextBlock.FontSize = 12;
                itemPaginationTextBlock.FontWeight = FontWeights.ExtraBold;
                itemPaginationTextBlock.TextAlignment = TextAlignment.Center;
                itemPaginationTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                // Uses the panel's assigned Width rather than ActualWidth, minus 70 for each arrow
                // button, so the caller must set Width before calling.
                itemPaginationTextBlock.Width = itemsPaginationStackPanel.Width - 70 - 70;
                itemPaginationTextBlock.Name = "item_pagination_lbl_" + categoryId.ToString();

                Button itemPaginationNextBtn = new Button() { Tag = categoryId };
                itemPaginationNextBtn.Margin = new Thickness(5);
                itemPaginationNextBtn.Width = itemPaginationNextBtn.Height = 60;
                itemPaginationNextBtn.Content = "►";
                itemPaginationNextBtn.FontSize = 26;
                itemPaginationNextBtn.Foreground = Brushes.Black;
                itemPaginationNextBtn.Style = (Style)FindResource("MenuButton");
                itemPaginationNextBtn.Click += new RoutedEventHandler(items_pagination_next_button_Click);
                itemPaginationNextBtn.Name = "item_pagination_next_btn_" + categoryId.ToString();

                itemsPaginationStackPanel.Children.Add(itemPaginationPreviousBtn);
                itemsPaginationStackPanel.Children.Add(itemPaginationTextBlock);
                itemsPaginationStackPanel.Children.Add(itemPaginationNextBtn);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Adds one menu button for a category item, sized so that numberOfItemsFittingOnScreen
        /// buttons stack in the panel's height. In zoomed-in mode, buttonsPerRow buttons share the
        /// width of categories_main_sp.
        /// </summary>
        private void AddItem(SnackItemCategoriesItem item, int totalPages, ref WrapPanel itemsStackPanel, bool zoomedIn, long categoryId, long totalNumberOfItems)
        {
            try
            {
                int numberOfItemsFittingOnScreen = SalesSnackResaurant.GetNumberOfItemsFittingOnScreen(itemsStackPanel.Height);
                int numberOfItemsFittingOnScreenWidth = SalesSnackResaurant.GetNumberOfItemsFittingOnScreenWidth(categories_main_sp.ActualWidth);
                // Rows needed for all items, rounded up: 10 items with 4 fitting vertically gives
                // ceil(2.5) = 3. If the vertical count is 0, the decimal division throws and the
                // catch below reports it.
                long buttonsPerRow = Convert.ToInt64(Math.Ceiling((decimal)totalNumberOfItems / numberOfItemsFittingOnScreen));

                // The "itemId|categoryId" tag is split again by AddItemToSalesLines when the
                // button is clicked.
                Button item_btn = new Button() { Tag = item.item_id.ToString() + "|" + categoryId.ToString() };
                item_btn.Margin = new Thickness(5, 5, 0, 0);
                // Buttons are coloured by the seqOrder of the item's own category, looked up in
                // allCategories.
                item_btn.Background = GetCategoryBackgroundColor(Convert.ToInt32(allCategories[item.snack_item_categories_id]["seqOrder"]), false);
                // Subtracts a top margin of 5 per button plus 5 spare. A 425-high panel with 4 per
                // column gives (425 - 20 - 5) / 4 = 100.
                item_btn.Height = (itemsStackPanel.Height - (numberOfItemsFittingOnScreen * 5) - 5) / numberOfItemsFittingOnScreen;
                // When zoomed in, the width is shared in the same way: 800 wide with 3 per row
                // gives (800 - 15 - 15) / 3 ≈ 256.7. Otherwise the buttonWidth field is used.
                item_btn.Width = zoomedIn ? (categories_main_sp.ActualWidth - (buttonsPerRow * 5) - 15) / buttonsPerRow : buttonWidth;
                item_btn.Style = (Style)FindResource("MenuButton");
                item_btn.Click += new RoutedEventHandler(item_button_Click);

                TextBlock item_tb = new TextBlock();
                // The page query brings the item's name in customizable.
                item_tb.Text = item.customizable;
                item_tb.Foreground = Brushes.White;
                item_tb.FontSize = 13;
                item_tb.TextWrapping = TextWrapping.Wrap;
                item_tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                item_tb.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                item_btn.Content = item_tb;
                itemsStackPanel.Children.Add(item_btn);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }
        
        /// <summary>
        /// Passes only the sender, so AddItemToSalesLines takes its tag-parsing path.
        /// </summary>
        private void item_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddItemToSalesLines(sender);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Loads a set of existing lines into the current sale, but only when their pre-tax total
        /// is below zero. A zero or positive total starts a new sale instead and shows a warning.
        /// </summary>
        public void SetAndDisplaySalesLines(SortedDictionary<long, SnackSalesLine> slines)
        {
            try
            {
                // Copying lets the total be checked without touching salesLines or the on-screen
                // totals.
                SortedDictionary<long, SnackSalesLine> tempSalesLine = new SortedDictionary<long, SnackSalesLine>(slines);
                // Passing a dictionary makes CalculateTotals compute only, returning the pre-tax
                // total. If it fails it returns 0, which sends control to the rejecting branch.
                if (CalculateTotals(tempSalesLine) < 0)
                {
                    foreach (var sl in tempSalesLine)
                    {
                        // Lines are re-keyed by their own lineNbr. A number already present in
                        // salesLines makes Add throw, and lines added before that point stay in
                        // the sale.
                        salesLines.Add(sl.Value.lineNbr, sl.Value);
                        // Each call redraws one line and recalculates the totals over everything
                        // loaded so far.
                        AddItemPreview(sl.Value);
                    }
                }
                else
                {
                    // The notice is shown after NewSales(false) has already reset the sale.
                    NewSales(false);
                    POSSPRO_Notifications.Message.Notify("Returns of Sales with Negative Total is not Allowed", "Returns Not Allowed", POSSPRO_Notifications.ToastNotificationType.Warning);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Adds a line for a given item with an explicit amount and description, following the same
        /// fill, store and preview sequence as the other add methods.
        /// </summary>
        public void AddItemWithAmountAndDescriptionToSalesLines(Item item, double amount, string description)
        {
            try
            {
                SnackSalesLine sl = new SnackSalesLine();
                // Passes the highest existing line key (0 for an empty sale) to the fill helper.
                // The line is then stored under whatever lineNbr the helper set, and a clash makes
                // Add throw.
                long salesLineID = salesLines.Count > 0 ? salesLines.Keys.Max() : 0;
                sl = SalesSnackResaurant.FillSalesLineWithItemAmountDescription(salesLineID, item, amount, description);

                salesLines.Add(sl.lineNbr, sl);
                // Sets salesModified to true only for a sale that was restored, and to false
                // otherwise. The cast throws if salesRestored is missing or not a bool.
                salesMetaData["salesModified"] = ((bool)salesMetaData["salesRestored"] == true);

                AddItemPreview(sl);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Same sequence as the method above, for an item with an amount but no description.
        /// </summary>
        public void AddItemWithAmountToSalesLines(Item item, double amount)
        {
            try
            {
                SnackSalesLine sl = new SnackSalesLine();
                long salesLineID = salesLines.Count > 0 ? salesLines.Keys.Max() : 0;
                sl = SalesSnackResaurant.FillSalesLineWithItemAndAmount(salesLineID, item, amount);

                salesLines.Add(sl.lineNbr, sl);
                salesMetaData["salesModified"] = ((bool)salesMetaData["salesRestored"] == true);

                AddItemPreview(sl);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Same sequence, building a gift card line from the card number and amount.
        /// </summary>
        public void AddGiftCardItemToSalesLines(string cardNumber, double cardAmount)
        {
            try
            {
                SnackSalesLine sl = new SnackSalesLine();
                long salesLineID = salesLines.Count > 0 ? salesLines.Keys.Max() : 0;
                sl = SalesSnackResaurant.FillSalesLineGiftCard(salesLineID, cardNumber, cardAmount);

                salesLines.Add(sl.lineNbr, sl);
                salesMetaData["salesModified"] = ((bool)salesMetaData["salesRestored"] == true);

                AddItemPreview(sl);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Adds one unit of an item either from a clicked menu button (item is null) or from an
        /// Item object. Afterwards it opens the customization panel when the item's category link
        /// asks for it.
        /// </summary>
        private void AddItemToSalesLines(object sender, Item item = null)
        {
            try
            {
                long itemId = 0;
                long categoryId = 0;
                SnackItemCategoriesItem catItem = new SnackItemCategoriesItem();

                long salesLineID = salesLines.Count > 0 ? salesLines.Keys.Max() : 0;
                SnackSalesLine sl = new SnackSalesLine();

                if (item == null)
                {
                    // Reads the "itemId|categoryId" tag set by AddItem. A sender that is not a
                    // Button makes this throw into the catch.
                    string[] tagDetails = (sender as Button).Tag.ToString().Split('|');
                    itemId = Convert.ToInt64(tagDetails[0]);
                    categoryId = Convert.ToInt64(tagDetails[1]);
                    sl = SalesSnackResaurant.FillSalesLine(salesLineID, itemId, categoryId, 1);
                }
                else
                {
                    // Without a button, the category comes from the first category link found for
                    // the item's id.
                    catItem = POSSPRO_Models.SnackItemCategoriesItems.LoadRecordByStringValue("item_id", item.id.ToString());
                    categoryId = catItem.snack_item_categories_id;
                    itemId = item.id;
                    // Here the helper receives the Item object with an item id of 0 instead of a
                    // looked-up id.
                    sl = SalesSnackResaurant.FillSalesLine(salesLineID, 0, categoryId, 1, null, item);
                }

                salesLines.Add(sl.lineNbr, sl);
                salesMetaData["salesModified"] = ((bool)salesMetaData["salesRestored"] == true);

                AddItemPreview(sl);

                if (item == null)
                    catItem = POSSPRO_Models.SnackItemCategoriesItems.LoadRecordByItemIdAndCategory(itemId, categoryId);

                // The panel opens on its own only when both flags are "1". Otherwise the user
                // reaches it through the line's customize button.
                if (catItem.customizable == "1" && catItem.autoOpenCustomizationScreen == "1")
                    ShowItemCustomizationDialog(sl.lineNbr, itemId, categoryId);

                // Returns focus to the UPC box so the next scan or typed code goes there.
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }
        
        /// <summary>
        /// Adds one unit of the item found for a scanned or typed UPC/SKU. Special items that have
        /// their own buttons are refused with a warning toast.
        /// </summary>
        private void AddUPCToSalesLines(string UPC)
        {
            try
            {
                // Invoke runs the body synchronously on the UI thread, so callers off that thread
                // can use it. Exceptions inside the body come back out of Invoke and reach this
                // catch.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    long itemId = POSSPRO_Models.Items.GetIDbyUPCorSKU(UPC);
                    // An id of 0 means no match. The gift card check compares item ids, while the
                    // later checks compare the scanned string with SKUs stored in preferences.
                    if (itemId == 0)
                    {
                        // The message shows the current text of the UPC box, not the UPC argument.
                        POSSPRO_Notifications.Message.Notify(upc_txt.Text + " UPC/SKU NOT FOUND", "Error", POSSPRO_Notifications.ToastNotificationType.Warning);
                    }
                    else if (itemId == Session.gift_card_item.id)
                    {
                        POSSPRO_Notifications.Message.Notify("Gift Card Item cannot be scanned, use the Gift Card Sales Button.", "Error", POSSPRO_Notifications.ToastNotificationType.Warning);
                    }
                    else if (UPC == preferences["CorrectionItemSku"].preferenceValue)
                    {
                        POSSPRO_Notifications.Message.Notify("Correction Item cannot be scanned, use the Payment Correction Button.", "Error", POSSPRO_Notifications.ToastNotificationType.Warning);
                    }
                    else if (UPC == preferences["SnackRestaurantOnlineSalesItemSku"].preferenceValue)
                    {
                        POSSPRO_Notifications.Message.Notify("Online Sales Item cannot be scanned, use the Online Sales Button.", "Error", POSSPRO_Notifications.ToastNotificationType.Warning);
                    }
                    else if (UPC == preferences["TaxableMiscellaneousItemSku"].preferenceValue)
                    {
                        POSSPRO_Notifications.Message.Notify("Miscellaneous Sales Item cannot be scanned, use the Miscellaneous Sales Button.", "Error", POSSPRO_Notifications.ToastNotificationType.Warning);
                    }
                    else if (UPC == preferences["SnackRestaurantTaxablePriceChangeItemSku"].preferenceValue)
                    {
                        POSSPRO_Notifications.Message.Notify("Price Change Item cannot be scanned, use the Edit Price Button.", "Error", POSSPRO_Notifications.ToastNotificationType.Warning);
                    }
                    else
                    {
                        // Only a code that passed every check above reaches the add sequence.
                        long salesLineID = salesLines.Count > 0 ? salesLines.Keys.Max() : 0;
                        SnackSalesLine sl = new SnackSalesLine();

                        // A category id of 0 is passed because a scan carries no menu category.
                        sl = SalesSnackResaurant.FillSalesLine(salesLineID, itemId, 0, 1);

                        salesLines.Add(sl.lineNbr, sl);
                        salesMetaData["salesModified"] = ((bool)salesMetaData["salesRestored"] == true);

                        AddItemPreview(sl);
                    }
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Draws a newly added line at the end of the list, scrolls to it, refreshes totals and
        /// forwards the line to the customer display when one exists.
        /// </summary>
        public void AddItemPreview(SnackSalesLine sl)
        {
            try
            {
                // Index 0 makes DrawItemPreview append rather than insert.
                DrawItemPreview(sl, 0);

                items_preview_scrollviewer.ScrollToEnd();

                CalculateTotals();
                customerDisplay?.AddItemPreview(sl);
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Redraws an existing line in place after its data changed, refreshes totals and flags
        /// both the line and, for restored sales, the sale as modified.
        /// </summary>
        private void UpdateItemPreview(SnackSalesLine sl, bool focusOnUPC = true)
        {
            try
            {
                // Finds the line's panel by the "slSP_" + lineNbr name given in DrawItemPreview.
                StackPanel slsp = EVBEVEL.UIHelper.FindChild<StackPanel>(items_preview_grid, "slSP_" + sl.lineNbr);
                int slsp_index = items_preview_grid.Children.IndexOf(slsp);
                items_preview_grid.Children.Remove(slsp);

                // The old panel's position is kept so the redrawn one goes back into the same
                // slot.
                DrawItemPreview(sl, slsp_index);

                CalculateTotals();
                customerDisplay?.UpdateItemPreview(sl);
                // hasChanges is a string flag, set to "1" after each update.
                sl.hasChanges = "1";
                salesMetaData["salesModified"] = ((bool)salesMetaData["salesRestored"] == true);
                // Callers that want to keep focus elsewhere pass false.
                if (focusOnUPC)
                {
                    upc_txt.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Removes a line's panel from the preview and refreshes the totals and customer display.
        /// The salesLines entry itself is not removed here.
        /// </summary>
        private void DeleteItemPreview(long lineNbr)
        {
            try
            {
                StackPanel slsp = EVBEVEL.UIHelper.FindChild<StackPanel>(items_preview_grid, "slSP_" + lineNbr.ToString());
                items_preview_grid.Children.Remove(slsp);

                // Totals are computed from salesLines, so the deleted line still counts until its
                // entry is removed there.
                CalculateTotals();
                customerDisplay?.DeleteItemPreview(lineNbr);
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Builds the full preview block for one line. The block holds a customize button showing
        /// quantity, description, total and the described extras, followed by a summary row with +,
        /// - and delete buttons and the line's amount due.
        /// </summary>
        private void DrawItemPreview(SnackSalesLine sl, int index)
        {
            try
            {
                // The sales notes block is taken off first and drawn again at the end, after the
                // new panel is placed.
                RemoveSalesNotesTextBlock();

                double itemPreviewWidth = items_preview_grid.ActualWidth - 10;
                double amountDue = 0;

                // This name is what UpdateItemPreview and DeleteItemPreview search for.
                StackPanel slStackPanel = new StackPanel() { Name = "slSP_" + sl.lineNbr };

                Button customizeBtn = DrawCustomizeButton(sl);
                StackPanel itemPreviewLine = DrawLineStackPanel(sl);

                DrawQtyTextBlock(sl, itemPreviewWidth, itemPreviewLine);

                StackPanel itemAndExtraStackPanel = DrawItemsAndExtraStackPanel(sl);
                StackPanel itemStackPanel = DrawItemsStackPanel(sl);

                TextBlock itemDescription = DrawDescriptionTextBlock(sl, itemPreviewWidth);
                TextBlock itemTotal = DrawTotalTextBlock(sl, itemPreviewWidth);

                itemStackPanel.Children.Add(itemDescription);
                itemStackPanel.Children.Add(itemTotal);
                itemAndExtraStackPanel.Children.Add(itemStackPanel);
                itemPreviewLine.Children.Add(itemAndExtraStackPanel);

                // The unit price is rounded to cents before it is multiplied: up 3.50 with qty 2
                // gives 7.00.
                amountDue += System.Math.Round(sl.up, 2) * sl.qty;

                foreach (var ex in sl.extraItems)
                {
                    // Extras with an empty description are neither drawn nor counted in this
                    // line's displayed amount.
                    if (!string.IsNullOrEmpty(ex.Value.extraItemDescription))
                    {
                        StackPanel extraStackPanel = DrawExtraItemsStackPanel(sl);

                        TextBlock extraDescription = DrawExtraDescriptionTextBlock(itemPreviewWidth, ex);
                        TextBlock extraTotal = DrawExtraTotalTextBlock(sl, itemPreviewWidth, ex.Value);
                        // Only extras of type 3 add money, per unit of the line. An extra at 0.75
                        // on qty 2 adds 1.50, making the example 8.50.
                        amountDue += ex.Value.extraItemType == 3 ? System.Math.Round(ex.Value.extraItem.sellingPriceSc, 2) * sl.qty : 0;

                        extraStackPanel.Children.Add(extraDescription);
                        extraStackPanel.Children.Add(extraTotal);
                        itemAndExtraStackPanel.Children.Add(extraStackPanel);
                    }
                }

                customizeBtn.Content = itemPreviewLine;
                slStackPanel.Children.Add(customizeBtn);

                #region Preview Summary

                // The summary row shows the amount due computed above, next to the quantity and
                // delete buttons.
                StackPanel summaryPreviewLine = DrawSummaryStackPanel(sl);
                Border seperator = DrawSummarySeparator(itemPreviewWidth);

                StackPanel addSubtractDeleteLineBtnsStackPanel = DrawButtonsStackPanel(sl, itemPreviewWidth);
                Button increaseQty = DrawAddQtyButton(sl);
                Button subtractQty = DrawSubtractQtyButton(sl);
                Button deleteQty = DrawDeleteButton(sl);

                TextBlock summaryItemTotal = DrawSummaryTotalTextBlock(sl, itemPreviewWidth, amountDue);
                Border summaryEndSeperator = DrawSeparator(itemPreviewWidth);

                addSubtractDeleteLineBtnsStackPanel.Children.Add(increaseQty);
                addSubtractDeleteLineBtnsStackPanel.Children.Add(subtractQty);
                addSubtractDeleteLineBtnsStackPanel.Children.Add(deleteQty);
                summaryPreviewLine.Children.Add(addSubtractDeleteLineBtnsStackPanel);
                summaryPreviewLine.Children.Add(summaryItemTotal);

                slStackPanel.Children.Add(seperator);
                slStackPanel.Children.Add(summaryPreviewLine);
                slStackPanel.Children.Add(summaryEndSeperator);
                #endregion

                // 0 appends at the end. Any other value inserts at that child position.
                if (index == 0)
                {
                    items_preview_grid.Children.Add(slStackPanel);
                }
                else
                {
                    items_preview_grid.Children.Insert(index, slStackPanel);
                }

                DrawSalesNotesTextBlock(itemPreviewWidth);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        /// <summary>
        /// Adds up the pre-tax total and tax over either the given lines or salesLines, and returns
        /// the pre-tax total. Only when no lines are passed does it write the figures to the
        /// labels, salesMetaData and the customer display.
        /// </summary>
        private double CalculateTotals(SortedDictionary<long, SnackSalesLine> sls = null)
        {

            try
            {
                double total = 0;
                double tax = 0;

                foreach (var sl in sls == null ? salesLines : sls)
                {
                    double lineTotal = 0;
                    double lineTax = 0;
                    // Example: qty 2 at up 10.00 with vatRate 15 and taxable set gives a total of
                    // 20.00 and tax of 3.00.
                    lineTotal += sl.Value.qty * Math.Round(sl.Value.up, 2);
                    lineTax += sl.Value.taxable ? sl.Value.qty * Math.Round(sl.Value.up, 2) * sl.Value.vatRate / 100 : 0;

                    foreach (var ex in sl.Value.extraItems)
                    {
                        lineTotal += ex.Value.extraItemType == 3 ? sl.Value.qty * Math.Round(ex.Value.extraItem.sellingPriceSc, 2) : 0;
                        // A type-3 extra is taxed only when vat is "Yes" or "yes", and a null
                        // vatRate counts as 0. An extra at 1.00 with rate 15 on qty 2 adds 2.00
                        // and 0.30, giving 22.00 and 3.30.
                        lineTax += ex.Value.extraItemType == 3 ? ex.Value.extraItem.vat == "Yes" || ex.Value.extraItem.vat == "yes" ? sl.Value.qty * Math.Round(ex.Value.extraItem.sellingPriceSc, 2) * ex.Value.extraItem.vatRate.GetValueOrDefault() / 100 : 0 : 0;
                    }

                    total += lineTotal;
                    tax += lineTax;
                }

                // A passed-in dictionary is only being checked, so the screen and metadata are
                // left unchanged.
                if (sls == null)
                {
                    sub_total_amount.Content = salesMetaData["salesTotal"] = total.ToString("N2");
                    tax_total_amount.Content = salesMetaData["salesTotalTax"] = tax.ToString("N2");
                    // Net is total plus tax, 25.30 in the example, shown after the primary
                    // currency's native description. Values use the current culture's N2 format.
                    net_total_amount.Content = Session.primary_currency.nativeDescription + " " + (total + tax).ToString("N2");
                    credit_card_net_total_amount.Content = Session.primary_currency.nativeDescription + " " + CalculateCreditCardTotal(total + tax).ToString("N2");
                    salesMetaData["salesGeneralTotal"] = (total + tax).ToString("N2");

                    customerDisplay?.DisplayTotals(sub_total_amount.Content.ToString(), tax_total_amount.Content.ToString(), net_total_amount.Content.ToString(), credit_card_net_total_amount.Content.ToString());
                }

                // The returned value excludes tax. SetAndDisplaySalesLines relies on its sign.
                return total;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                // On failure the caller gets 0, not a partial sum.
                return 0;
            }
        }

        /// <summary>
        /// Opens the customization panel for a line shown in the preview, when its category link is
        /// customizable. Unlike a new add, the auto-open flag is not required.
        /// </summary>
        private void customizeBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The tag holds "lineNbr|itemId|categoryId" in that order, as the indexes below
                // read it.
                string[] tagDetails = (sender as Button).Tag.ToString().Split('|');
                SnackItemCategoriesItem catItem = POSSPRO_Models.SnackItemCategoriesItems.LoadRecordByItemIdAndCategory(Convert.ToInt64(tagDetails[1]), Convert.ToInt64(tagDetails[2]));
                if (catItem.customizable == "1")
                    ShowItemCustomizationDialog(Convert.ToInt64(tagDetails[0]), Convert.ToInt64(tagDetails[1]), Convert.ToInt64(tagDetails[2]));
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }

        private void ShowItemCustomizationDialog(long lineNbr, long itemId, long categoryId)
        {
            try
            {
                // Hides the category menu and its pagination, because the customization panel
                // takes their place in categories_main_grid.
                categories_main_sp.Visibility = Visibility.Collapsed;
                if (GetCategoryPaginationSP() != null) GetCategoryPaginationSP().Visibility = Visibility.Collapsed;

                StackPanel customisationSP = GetCustomizationSP();
                // Removes any earlier customization panel so only one is in the grid at a time.
                if (customisationSP != null) categories_main_grid.Children.Remove(GetCustomizationSP());

                // The new panel is built for this line, item and category.
                categories_main_grid.Children.Add(DrawCustomizationMainStackPanel(lineNbr, itemId, categoryId));
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
            }
        }
        #endregion        
    }
}
