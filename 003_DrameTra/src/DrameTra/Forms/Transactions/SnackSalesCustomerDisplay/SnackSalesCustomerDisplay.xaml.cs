/*
 * Drives a customer-facing display on a second monitor for a snack sale. The owning sales window
 * calls NewSales to set header data and reset the preview. It then calls AddItemPreview,
 * UpdateItemPreview and DeleteItemPreview as lines change, DisplayTotals for the running figures,
 * and ToggleDualPricingTotals to switch between one total and separate cash and card totals. Each
 * sale line is one StackPanel in items_preview_grid, assembled from small Draw helpers and found
 * again later by its "slSP_" name, so element names and grid positions carry the state between
 * calls. The grid holds the "Items Preview" label first, item panels next and an optional notes
 * block last. Every method except Window_StateChanged catches its own exceptions, logs them and
 * shows the exception text in a message box rather than rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using EVBEVEL;
using System.Windows;
using POSSPRO_Models;
using System.Windows.Media;
using LorroNia;
using ZALTEVIK;
using System.Windows.Media.Imaging;

namespace DrameTra.Forms.Transactions.SnackSalesCustomerDisplay
{
    public partial class SnackSalesCustomerDisplay : Window
    {
        /// <summary>
        /// Public and static, so one dictionary is shared by every instance and reachable from
        /// other classes; the constructor replaces it with an empty one, so opening a new display
        /// discards whatever was stored there.
        /// </summary>
        public static SortedDictionary<long, SnackSalesLine> saleslines = new SortedDictionary<long, SnackSalesLine>();
        /// <summary>
        /// Static holder for the current sale's header values, read here by the keys "register",
        /// "orderNumber", "salesDate" and "notes". NewSales stores the caller's dictionary
        /// reference, so a note written into it later by DrawSalesNotesTextBlock is also visible to
        /// the caller.
        /// </summary>
        static Dictionary<string, object> salesMetaData = new Dictionary<string, object>();

        /// <summary>
        /// Builds the window, empties the shared saleslines dictionary and paints the logo. A
        /// failure here is logged and shown, and the window is still constructed.
        /// </summary>
        public SnackSalesCustomerDisplay()
        {
            try
            {
                InitializeComponent();

                saleslines = new SortedDictionary<long, SnackSalesLine>();

                // Must run after InitializeComponent, because logo_sp is only assigned once the
                // XAML has been loaded.
                SetBackgroundImageWithLogo();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Paints the logo file as the background brush of logo_sp.
        /// </summary>
        public void SetBackgroundImageWithLogo()
        {
            try
            {
                // Uniform stretch scales the image to fit inside the panel without distorting it,
                // and TileMode.None draws it once. A path that is not absolute makes the Uri
                // constructor throw, which is caught and leaves the panel without a background.
                ImageBrush logo = new ImageBrush()
                {
                    ImageSource = new BitmapImage(new Uri(LorroNia.FilesAndFolders.GetLogoImageFilePath())),
                    Stretch = Stretch.Uniform,
                    TileMode = TileMode.None
                };

                logo_sp.Background = logo;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Switches the totals area between a single general total and a cash-plus-card pair;
        /// calling it with false restores the single-total layout.
        /// </summary>
        public void ToggleDualPricingTotals(bool dualPricingActive)
        {
            try
            {
                // In dual mode the existing general total is relabelled as the cash total rather
                // than a new control being added.
                general_total_lbl.Text = dualPricingActive ? "Cash Total" : "General Total";
                // The main total shrinks from 85 to 40 points while the card total is also
                // visible, and returns to 85 when dual pricing is off.
                general_total_txt.FontSize = dualPricingActive ? 40 : 85;

                credit_card_general_total_lbl.Visibility = dualPricingActive ? Visibility.Visible : Visibility.Collapsed;
                credit_card_general_total_txt.Visibility = dualPricingActive ? Visibility.Visible : Visibility.Collapsed;

                // The two buttons are collapsed outside dual mode, so their click handlers can
                // only be reached from the screen while dual pricing is active.
                general_total_btn.Visibility = dualPricingActive ? Visibility.Visible : Visibility.Collapsed;
                credit_card_general_total_btn.Visibility = dualPricingActive ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Starts a fresh sale on the display: stores the metadata, resets header labels and
        /// totals, and empties the preview grid. Item lines must be added only after this call,
        /// because the header and notes read from the stored metadata.
        /// </summary>
        public void NewSales(Dictionary<string, object> smd)
        {
            try
            {
                salesMetaData = smd;
                FillDefaultValuesAndHeadersFillDefaultValues();
                // Clearing before DrawItemsPreviewLabel makes the label child 0. DrawItemPreview
                // and UpdateItemPreview rely on that, since item panels then never sit at index 0.
                items_preview_grid.Children.Clear();
                DrawItemsPreviewLabel();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Writes the header labels from the stored metadata and zeroes every counter and total.
        /// </summary>
        void FillDefaultValuesAndHeadersFillDefaultValues()
        {
            try
            {
                // The null-conditional only covers a key that maps to null. A missing key makes
                // the indexer throw KeyNotFoundException, which skips the remaining resets and
                // ends in the catch below.
                register_lbl.Content = "Register " + salesMetaData["register"]?.ToString();
                // The shift number comes from the session, not from the metadata. The run of
                // spaces is the only gap separating it from the order number.
                order_no_lbl.Content = "Shift # " + Session.current_shift.shiftNumber.ToString() + "          Order # " + salesMetaData["orderNumber"]?.ToString();
                date_lbl.Content = "Date " + salesMetaData["salesDate"]?.ToString();

                // Item and quantity counts reset to the plain text "0.00". Nothing else in this
                // class writes these two fields afterwards.
                total_items_txt.Text = "0.00";
                total_qty_txt.Text = "0.00";

                // Money fields get the primary currency's native description as a prefix, for
                // example "$ 0.00" when that description is "$".
                total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                tax_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                general_total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";
                credit_card_general_total_txt.Text = Session.primary_currency.nativeDescription + " 0.00";                
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Shows the four totals exactly as passed in. No rounding, currency prefix or formatting
        /// is added, so the caller supplies finished strings.
        /// </summary>
        public void DisplayTotals(string totalTxt, string taxTxt, string generalTotalTxt, string credtiCardTotalTxt)
        {
            try
            {
                total_txt.Text = totalTxt;
                tax_txt.Text = taxTxt;
                general_total_txt.Text = generalTotalTxt;
                credit_card_general_total_txt.Text = credtiCardTotalTxt;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Runs once the window is loaded and decides whether the display is shown at all.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With a single screen there is nowhere separate to show customers, so the window
                // closes itself. With two or more it moves to the first non-primary screen.
                if (UIScreenHandler.ScreenCount() > 1)
                {
                    Window wnd = sender as Window;
                    UIScreenHelper.ShowOnMonitor(UIScreenHandler.GetFirstNonPrimaryScreen(), this);
                    // Maximizing is applied after the move, so the window fills the secondary
                    // monitor rather than the one it opened on. Window_StateChanged then keeps it
                    // maximized.
                    wnd.WindowState = WindowState.Maximized;
                }
                else
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// Whenever this display becomes the active window, control is handed straight back to the
        /// owning window.
        /// </summary>
        void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                // Without an owner nothing is handed back and the display keeps focus.
                if (Owner != null)
                {
                    Owner.IsEnabled = true;
                    Owner.Focusable = true;
                    Owner.Show();
                    Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }


        /// <summary>
        /// Appends a newly added sale line to the preview and scrolls so it is visible.
        /// </summary>
        public void AddItemPreview(SnackSalesLine sl)
        {
            try
            {                               
                // Index 0 tells DrawItemPreview to append, so the line lands after every existing
                // panel and before the re-added notes block.
                DrawItemPreview(sl, 0);             
                // Scrolling to the end keeps the newest line in view once the list is taller than
                // the viewer.
                items_preview_scrollviewer.ScrollToEnd();               
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }        

        /// <summary>
        /// Redraws an existing line in place after its quantity, price or extras change.
        /// </summary>
        public void UpdateItemPreview(SnackSalesLine sl)
        {
            try
            {
                // The panel is located by the "slSP_" plus line number name that DrawItemPreview
                // gave it. Its position is read before removal, so the redraw can go back into the
                // same slot.
                StackPanel itemSP = UIHelper.FindChild<StackPanel>(items_preview_grid, "slSP_" + sl.lineNbr.ToString());
                var index = items_preview_grid.Children.IndexOf(itemSP);
                items_preview_grid.Children.Remove(itemSP);
                // The rebuilt panel gets the same name, so later updates and deletes still find
                // it. Because the label occupies index 0, the saved index is 1 or more and the
                // panel is inserted rather than appended.
                DrawItemPreview(sl,index);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Removes a line's panel by name. The panels after it move up one place, which is harmless
        /// because lines are always found by name, not by position.
        /// </summary>
        public void DeleteItemPreview(long lineNbr)
        {
            try
            {
                StackPanel itemSP = UIHelper.FindChild<StackPanel>(items_preview_grid, "slSP_" + lineNbr.ToString());
                items_preview_grid.Children.Remove(itemSP);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Adds the underlined "Items Preview" heading. NewSales calls it right after clearing the
        /// grid, so the heading is the grid's first child.
        /// </summary>
        void DrawItemsPreviewLabel()
        {
            try
            {
                TextBlock itemsPreviewLabelTB = new TextBlock()
                {
                    Margin = new Thickness(5, 0, 0, 5),
                    Text = "Items Preview",
                    Foreground = Brushes.Black,
                    FontSize = 20,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontWeight = FontWeights.ExtraBold,
                    TextDecorations = TextDecorations.Underline
                };

                items_preview_grid.Children.Add(itemsPreviewLabelTB);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// Builds one sale line as a named vertical panel and places it in the grid. The clickable
        /// button holds the quantity, description, unit price and one row per described extra.
        /// Below it sit a thin separator, a summary row ending with the line total, and a thick
        /// separator.
        /// </summary>
        void DrawItemPreview(SnackSalesLine sl, int index)
        {
            try
            {
                // The notes block is taken out first and re-added at the end, so it stays below
                // all item panels whether this line is appended or inserted.
                RemoveSalesNotesTextBlock();

                // Column widths are fractions of the grid width less 10. For a grid 510 wide,
                // totalWidth is 500: quantity 75 (15%), description 300 (60%) and price 120 (25%
                // minus 5).
                var totalWidth = items_preview_grid.ActualWidth - 10;
                // Accumulates the amount shown in the summary row for this line.
                var itemTotal = default(double);

                StackPanel itemSP = new StackPanel()
                {
                    Name = "slSP_" + sl.lineNbr.ToString()
                };

                Button custBtn = DrawCustomizeButton(sl);

                StackPanel lineSP = DrawLineStackPanel(sl);

                // This helper adds the quantity block straight into lineSP rather than returning
                // it, so it comes before itemAndExtraSP in the horizontal row.
                DrawQtyTextBlock(sl, totalWidth, lineSP);

                StackPanel itemAndExtraSP = DrawItemsAndExtraStackPanel(sl);
                StackPanel itemsSP = DrawItemsStackPanel(sl);
                TextBlock descriptionTB = DrawDescriptionTextBlock(sl, totalWidth);
                TextBlock totalTB = DrawTotalTextBlock(sl, totalWidth);

                itemsSP.Children.Add(descriptionTB);
                itemsSP.Children.Add(totalTB);
                itemAndExtraSP.Children.Add(itemsSP);
                lineSP.Children.Add(itemAndExtraSP);

                // The line total uses the unit price rounded to two places before multiplying. For
                // example, qty 2 and price 3.456 gives 2 × 3.46 = 6.92.
                itemTotal = itemTotal + (sl.qty * Math.Round(sl.up, 2));
                foreach (var extra in sl.extraItems)
                {
                    // Extras with an empty description are skipped completely: they get no row and
                    // add nothing to the total, whatever their type.
                    if (!string.IsNullOrEmpty(extra.Value.extraItemDescription))
                    {
                        StackPanel extraItemsSP = DrawExtraItemsStackPanel(sl);
                        TextBlock extraDescriptionTB = DrawExtraDescriptionTextBlock(totalWidth, extra);
                        TextBlock extraTotalTB = DrawExtraTotalTextBlock(totalWidth, extra.Value);

                        // Only type 3 extras add money, again scaled by the line quantity. With
                        // qty 2 and an extra priced 0.50, the 6.92 above becomes 7.92; types 1 and
                        // 2 add 0.
                        itemTotal = itemTotal + ((extra.Value.extraItemType == 3) ? sl.qty * Math.Round(extra.Value.extraItem.sellingPriceSc, 2) : 0);
                        extraItemsSP.Children.Add(extraDescriptionTB);
                        extraItemsSP.Children.Add(extraTotalTB);
                        itemAndExtraSP.Children.Add(extraItemsSP);
                    }
                }

                // The button gets its content only after all extra rows are attached, so the whole
                // description block is one click target.
                custBtn.Content = lineSP;
                itemSP.Children.Add(custBtn);

                StackPanel summarySP = DrawSummaryStackPanel(sl);
                Border summarySep = DrawSummarySeparator(totalWidth);
                StackPanel buttonsSP = DrawButtonsStackPanel(sl, totalWidth);
                TextBlock summaryTotalTB = DrawSummaryTotalTextBlock(sl, totalWidth, itemTotal);
                Border separator = DrawSeparator(totalWidth);

                summarySP.Children.Add(buttonsSP);
                summarySP.Children.Add(summaryTotalTB);
                itemSP.Children.Add(summarySep);
                itemSP.Children.Add(summarySP);
                itemSP.Children.Add(separator);

                // Index 0 means append, which is what AddItemPreview passes; any other value
                // inserts at that position, as UpdateItemPreview does.
                if (index == 0)
                {
                    items_preview_grid.Children.Add(itemSP);
                }
                else
                {
                    items_preview_grid.Children.Insert(index, itemSP);
                }

                // Called without notes, so it redraws whatever note is already stored in the
                // metadata.
                DrawSalesNotesTextBlock();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }
                     
        /// <summary>
        /// Takes the "sales_notes_txt" block out of the grid so it can be re-added at the bottom or
        /// replaced.
        /// </summary>
        void RemoveSalesNotesTextBlock()
        {
            try
            {
                TextBlock note = UIHelper.FindChild<TextBlock>(items_preview_grid, "sales_notes_txt");
                items_preview_grid.Children.Remove(note);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Creates the white, borderless button that wraps a line's content. On failure an
        /// unconfigured button is returned so the caller can keep building.
        /// </summary>
        Button DrawCustomizeButton(SnackSalesLine sl)
        {
            try
            {
                Button custBtn = new Button()
                {
                    Tag = sl.lineNbr.ToString() + "|" + sl.item_id.ToString() + "|" + sl.category_id.ToString(),
                    Margin = new Thickness(0),
                    BorderThickness = new Thickness(0),
                    BorderBrush = Brushes.White,
                    Background = Brushes.White,
                    Name = "customize_btn_" + sl.lineNbr.ToString()
                };

                return custBtn;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Button();
            }
        }

        /// <summary>
        /// Creates the horizontal row that places the quantity to the left of the description
        /// block.
        /// </summary>
        StackPanel DrawLineStackPanel(SnackSalesLine sl)
        {
            try
            {
                StackPanel lineSP = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(5, 0, 5, 0),
                    Name = "line_sp_" + sl.lineNbr.ToString()
                };

                return lineSP;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Adds the quantity as a 15%-wide block reading, for example, "2 X " before the
        /// description.
        /// </summary>
        void DrawQtyTextBlock(SnackSalesLine sl, double totalWidth, StackPanel line_SP)
        {
            try
            {
                TextBlock qtyTB = new TextBlock()
                {
                    Width = (1.5) * totalWidth / 10,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.UltraBold,
                    FontSize = 20,
                    Text = sl.qty.ToString() + " X ",
                    TextWrapping = TextWrapping.Wrap,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Name = "qty_txt_" + sl.lineNbr.ToString()
                };


                line_SP.Children.Add(qtyTB);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Creates the vertical column that stacks the item row above its extra rows.
        /// </summary>
        StackPanel DrawItemsAndExtraStackPanel(SnackSalesLine sl)
        {
            try
            {
                StackPanel itemAndExtraSP = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Name = "items_sp_" + sl.lineNbr.ToString()
                };

                return itemAndExtraSP;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Creates the horizontal row pairing the description with the unit price.
        /// </summary>
        StackPanel DrawItemsStackPanel(SnackSalesLine sl)
        {
            try
            {
                StackPanel itemsSP = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Name = "items_sp_" + sl.lineNbr.ToString()
                };

                return itemsSP;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new StackPanel();
            }
        }

        /// <summary>
        /// The 60%-wide description wraps onto more lines instead of pushing the price column out
        /// of place.
        /// </summary>
        TextBlock DrawDescriptionTextBlock(SnackSalesLine sl, double totalWidth)
        {
            try
            {
                TextBlock descriptionTB = new TextBlock()
                {
                    Width = (6) * totalWidth / 10,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.UltraBold,
                    FontSize = 20,
                    Text = sl.description,
                    TextWrapping = TextWrapping.Wrap,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Name = "description_txt_" + sl.lineNbr.ToString()
                };

                return descriptionTB;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        /// <summary>
        /// Despite the total_txt name, this shows the unit price, not the quantity times price; the
        /// line total is drawn separately in the summary row.
        /// </summary>
        TextBlock DrawTotalTextBlock(SnackSalesLine sl, double totalWidth)
        {
            try
            {
                // "N2" formats with the current culture's separators, so 1234.5 shows as
                // "1,234.50" under an en-US culture.
                TextBlock totalTB = new TextBlock()
                {
                    Width = (2.5) * totalWidth / 10 - 5,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.UltraBold,
                    FontSize = 20,                   
                    Text = Math.Round(Convert.ToDouble(sl.up), 2).ToString("N2"),
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Right,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Name = "total_txt_" + sl.lineNbr.ToString()
                };

                return totalTB;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        /// <summary>
        /// Creates the horizontal row for one extra. Every extra row of a line gets the same name.
        /// </summary>
        StackPanel DrawExtraItemsStackPanel(SnackSalesLine sl)
        {
            try
            {
                StackPanel extraItemsSP = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Name = "extra_items_sp_" + sl.lineNbr.ToString()
                };

                return extraItemsSP;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Stores or redraws the sale note at the bottom of the preview. Passing a string,
        /// including an empty one, replaces the stored note and removes the old block; passing
        /// nothing reuses the stored note.
        /// </summary>
        public void DrawSalesNotesTextBlock(string notes = null)
        {
            try
            {
                // When notes is null the old block is not removed here, so a caller redrawing with
                // null must have removed it first, as DrawItemPreview does.
                if (notes != null)
                {
                    salesMetaData["notes"] = notes;
                    RemoveSalesNotesTextBlock();
                }

                // An empty note draws nothing, which is how a note is cleared. A missing "notes"
                // key throws in the indexer and ends in the catch.
                if (salesMetaData["notes"].ToString() != string.Empty)
                {
                    TextBlock salesNoteTB = new TextBlock()
                    {
                        Margin = new Thickness(5),
                        Foreground = Brushes.DarkGreen,
                        FontWeight = FontWeights.Bold,
                        FontSize = 20,
                        Text = salesMetaData["notes"].ToString(),
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Left,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                        Name = "sales_notes_txt"
                    };

                    // Appended last, so the note sits below the item panels until the next
                    // DrawItemPreview moves it down again.
                    items_preview_grid.Children.Add(salesNoteTB);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Creates the extra's description block, the same width as the item description but in
        /// normal weight.
        /// </summary>
        TextBlock DrawExtraDescriptionTextBlock(double totalWidth, KeyValuePair<long, SnackExtraItem> extra)
        {
            try
            {
                TextBlock extraDescriptionTB = new TextBlock()
                {
                    Width = (6) * totalWidth / 10,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.Normal,
                    FontSize = 20,
                    Text = GetTextPrefix(extra.Value),
                    TextWrapping = TextWrapping.Wrap,
                    HorizontalAlignment = HorizontalAlignment.Left
                };

                return extraDescriptionTB;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        /// <summary>
        /// Builds the text for an extra row from its type. For example, type 1 "Cheese" gives
        /// "---Cheese", type 2 "Onions" gives "---NO Onions", and type 3 shows "--- " plus the
        /// linked item's name. Other types show the description unchanged.
        /// </summary>
        string GetTextPrefix(SnackExtraItem extra)
        {
            try
            {
                if (extra.extraItemType == 1)
                {
                    return "---" + extra.extraItemDescription;
                }
                else if (extra.extraItemType == 2)
                {
                    return "---NO " + extra.extraItemDescription;
                }
                else if (extra.extraItemType == 3)
                {
                    // Type 3 shows the linked item's name rather than extraItemDescription,
                    // although DrawItemPreview checks the description when deciding whether to
                    // draw the row.
                    return "--- " + extra.extraItem.name;
                }

                return extra.extraItemDescription;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Shows a price only for type 3 extras, matching the rule DrawItemPreview uses to add
        /// extras to the line total; other types leave the price column blank.
        /// </summary>
        TextBlock DrawExtraTotalTextBlock(double totalWidth, SnackExtraItem extra)
        {
            try
            {
                TextBlock extraTotalTB = new TextBlock()
                {
                    Width = (2.5) * totalWidth / 10 - 5,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.Normal,
                    FontSize = 20,
                    Text = extra.extraItemType == 3 ? Math.Round(Convert.ToDouble(extra.extraItem.sellingPriceSc), 2).ToString("N2") : string.Empty,
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Right,
                    HorizontalAlignment = HorizontalAlignment.Right
                };

                return extraTotalTB;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        /// <summary>
        /// Creates the horizontal row that holds the buttons area and the line total.
        /// </summary>
        StackPanel DrawSummaryStackPanel(SnackSalesLine sl)
        {
            try
            {
                StackPanel sumSP = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(5, 0, 5, 0),
                    Name = "summary_sp_" + sl.lineNbr.ToString()
                };

                return sumSP;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Thin light-gray rule, spaced 5 below the line, between the item content and its summary
        /// row.
        /// </summary>
        Border DrawSummarySeparator(double totalWidth)
        {
            try
            {
                Border summarySeparator = new Border()
                {
                    Margin = new Thickness(0, 5, 0, 0),
                    Height = 1,
                    Width = totalWidth,
                    Background = Brushes.LightGray
                };

                return summarySeparator;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Border();
            }
        }

        /// <summary>
        /// The buttons area takes 75% of the width, so with the 25%-minus-5 total block the summary
        /// row fills totalWidth less 5.
        /// </summary>
        StackPanel DrawButtonsStackPanel(SnackSalesLine sl, double totalWidth)
        {
            try
            {
                StackPanel buttonsSP = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Width = (7.5) * totalWidth / 10,
                    Name = "buttons_sp_" + sl.lineNbr.ToString()
                };

                return buttonsSP;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Shows the computed line total in dark red. At 2.5/10 of totalWidth minus 5, it lines up
        /// with the unit-price column above.
        /// </summary>
        TextBlock DrawSummaryTotalTextBlock(SnackSalesLine sl, double totalWidth, double itemTotal)
        {
            try
            {
                TextBlock summaryTotalTB = new TextBlock()
                {
                    Width = (2.5) * totalWidth / 10 - 5,
                    Foreground = Brushes.DarkRed,
                    FontWeight = FontWeights.UltraBold,
                    FontSize = 20,
                    Text = itemTotal.ToString("N2"),
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Right,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    Name = "summary_total_txt_" + sl.lineNbr.ToString()
                };

                return summaryTotalTB;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        /// <summary>
        /// Thicker dark-gray rule that marks the end of one sale line's panel.
        /// </summary>
        Border DrawSeparator(double totalWidth)
        {
            try
            {
                Border separate = new Border()
                {
                    Height = 3,
                    Width = totalWidth,
                    Background = Brushes.DarkGray
                };

                return separate;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Border();
            }
        }

        /// <summary>
        /// Forwards a click on the cash total to the owning sales window's cash handler, passing
        /// this window's sender and event arguments. An owner of any other type makes the cast
        /// throw, which is caught.
        /// </summary>
        void General_total_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Owner != null)
                    ((SalesSnackRestaurant.SalesSnackRestaurant)Owner).cash_btn_Click(sender, e);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Same forwarding for the card total, into the owner's credit card handler.
        /// </summary>
        void Credit_card_general_total_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Owner != null)
                    ((SalesSnackRestaurant.SalesSnackRestaurant)Owner).credit_card_btn_Click(sender, e);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Any state change other than minimizing snaps back to maximized, so the display can be
        /// minimized but never left at a normal, restored size.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState != WindowState.Minimized)
                WindowState = WindowState.Maximized;
        }
    }
}
