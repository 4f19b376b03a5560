/*
 * Part of the sales window that edits the extras of one sales line in a customization panel and
 * builds the controls used to preview the order. The click handlers for ingredients and quick
 * notes add or remove entries in the shared customizationSortedDictionary for the line at
 * customizationLineNbr. Each one then writes that dictionary into salesLines and redraws the
 * preview through UpdateItemPreview. Reset and close clear that shared state and put the category
 * view back. The Draw methods each build one styled control for a sales line, with widths taken as
 * fractions of a total width. On an exception they log it, show a message and return a blank
 * control.
 */
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WindowsInput;
using Models = POSSPRO_Models;
using Library = LorroNia;
using Notifications = POSSPRO_Notifications;

namespace DrameTra.Forms.Transactions.SalesSnackRestaurant
{
    /// <summary>
    /// Interaction logic for SalesSnackRestaurant.xaml
    /// </summary>
    public partial class SalesSnackRestaurant : Window
    {
        /// <summary>
        /// Toggles one default ingredient of the line being customized, using extras of type 2. The
        /// ingredient text comes from the button's Tag. No type-2 entry with that text means the
        /// ingredient is selected. Adding an entry unselects the button and removing it selects the
        /// button again, so the button's look always follows the dictionary.
        /// </summary>
        private void customize_default_ingredients_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string ingredient = (sender as Button).Tag.ToString();
                // A filtered copy holding only type-2 entries. Adding to it would not change the
                // shared dictionary, so the Add and Remove below act on
                // customizationSortedDictionary directly.
                Dictionary<long, Models.SnackExtraItem> dict = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 2).ToDictionary(to => to.Key, to => to.Value);
                if (dict.Where(extra => extra.Value.extraItemDescription == ingredient).Count() == 0)
                {
                    // Type-2 keys start at 2001, and each new one is the highest type-2 key plus
                    // one. With keys 2001 and 2002 present, the next is 2003. Each type has its
                    // own base (4001 for quick notes), so in the sorted dictionary a type's
                    // entries follow those of any lower-based type.
                    long maxKey = dict.Count() > 0 ? dict.Keys.Max() + 1 : 2001;
                    customizationSortedDictionary.Add(maxKey, new Models.SnackExtraItem() { extraItemType = 2, extraItemLineNbr = customizationLineNbr, extraItemDescription = ingredient });
                    UnselectButton(sender as Button, 4);
                }
                else
                {
                    // Single() expects exactly one type-2 entry with this text. The toggle keeps
                    // it that way, because a second entry is only added when none exists.
                    customizationSortedDictionary.Remove(dict.Where(extra => extra.Value.extraItemDescription == ingredient).Single().Key);
                    SelectButton(sender as Button, 4);
                }
                /* UPDATE SALES LINE */
                salesLines[customizationLineNbr].extraItems = customizationSortedDictionary;
                /* UPDATE ITEM PREVIEW */
                UpdateItemPreview(salesLines[customizationLineNbr], true);
            }
            catch (Exception ex)
            {
                // Every handler and builder here uses this pattern. It logs the exception and then
                // shows its full text, with the current method's name taken by reflection in the
                // title. The exception is not rethrown, so the UI stays up after a failed step.
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Toggles a quick note on the line being customized, stored as extras of type 4. Unlike
        /// ingredients, the button is selected while an entry exists and unselected once it is
        /// removed.
        /// </summary>
        private void customize_quick_notes_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string quickNotes = (sender as Button).Tag.ToString();
                // Only type-4 entries are looked at. The same text stored under another type does
                // not count as a match.
                Dictionary<long, Models.SnackExtraItem> dict = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 4).ToDictionary(to => to.Key, to => to.Value);
                if (dict.Where(extra => extra.Value.extraItemDescription == quickNotes).Count() == 0)
                {
                    // Quick-note keys start at 4001 and grow by one from the highest type-4 key.
                    // With keys 4001 and 4003 present, the next is 4004, so gaps left by removed
                    // notes are not refilled.
                    long maxKey = dict.Count() > 0 ? dict.Keys.Max() + 1 : 4001;
                    customizationSortedDictionary.Add(maxKey, new Models.SnackExtraItem() { extraItemType = 4, extraItemLineNbr = customizationLineNbr, extraItemDescription = quickNotes });
                    SelectButton(sender as Button, 2);
                }
                else
                {
                    // Removes the single matching note by its key in the shared dictionary, not in
                    // the filtered copy.
                    customizationSortedDictionary.Remove(dict.Where(extra => extra.Value.extraItemDescription == quickNotes).Single().Key);
                    UnselectButton(sender as Button, 2);
                }
                /* UPDATE SALES LINE */
                salesLines[customizationLineNbr].extraItems = customizationSortedDictionary;
                /* UPDATE ITEM PREVIEW */
                UpdateItemPreview(salesLines[customizationLineNbr], true);
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box titled with this method's name and logged, as
                // in the other handlers.
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Clears all customization of the current line and brings the buttons back to their
        /// default look. Default ingredients are shown selected because an empty type-2 set means
        /// nothing was removed.
        /// </summary>
        private void customize_reset_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The working dictionary and the line's extraItems get two separate new instances.
                // The toggle handlers assign the working dictionary back to the line each time, so
                // the two become the same object again after the next toggle.
                customizationSortedDictionary = new SortedDictionary<long, Models.SnackExtraItem>();
                salesLines[customizationLineNbr].extraItems = new SortedDictionary<long, Models.SnackExtraItem>();
                // The notes box is found by name inside the customization panel. If the panel
                // holds no control named notes_txtbox, setting Text throws and the catch below
                // reports it.
                UIHelper.FindChild<UITouchBox.TouchAlphaNumericBox>(GetCustomizationSP(), "notes_txtbox").Text = string.Empty;
                UpdateItemPreview(salesLines[customizationLineNbr], true);
                // Button states are reset after the data, so every button shows the state of the
                // now empty extras.
                UnselectAllMajorSelectionButtons();
                SelectAllDefaultIngredientButtons();
                UnselectAllQuickNotesButtons();
                UnselectAllAddOnItemsButtons();
                // Focus goes back to the UPC entry box so scanning can continue right after a
                // reset.
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Back button of the customization panel. It only hands off to
        /// CloseCustomizationStackPanel, which does the actual teardown.
        /// </summary>
        private void customize_back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseCustomizationStackPanel();
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Takes the customization panel out of the categories grid and shows the category list
        /// again. It also sets customizationLineNbr to 0, so that index no longer points at the
        /// line that was being edited.
        /// </summary>
        private void CloseCustomizationStackPanel()
        {
            try
            {
                categories_main_grid.Children.Remove(GetCustomizationSP());
                categories_main_sp.Visibility = Visibility.Visible;
                // The category pagination panel may not exist, so it is made visible only when the
                // lookup finds it. The lookup runs twice, once for the check and once for the
                // change.
                if (GetCategoryPaginationSP() != null) GetCategoryPaginationSP().Visibility = Visibility.Visible;
                customizationLineNbr = 0;

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Removes the order notes text block from the preview grid. It finds the block by the name
        /// sales_notes_txt that DrawSalesNotesTextBlock gives it.
        /// </summary>
        private void RemoveSalesNotesTextBlock()
        {
            try
            {
                TextBlock txt = UIHelper.FindChild<TextBlock>(items_preview_grid, "sales_notes_txt");
                items_preview_grid.Children.Remove(txt);
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Adds a wrapped, bold, dark green text block with the sale's notes to the preview grid.
        /// It does this only when salesMetaData holds non-empty notes. The block's name lets
        /// RemoveSalesNotesTextBlock find it later.
        /// </summary>
        private void DrawSalesNotesTextBlock(double totalWidth)
        {
            try
            {
                // Empty notes add nothing, so the grid gets no notes block when there is no text
                // to show.
                if (salesMetaData["notes"].ToString() != string.Empty)
                {
                    TextBlock txt = new TextBlock
                    {
                        Margin = new Thickness(5),
                        Foreground = Brushes.DarkGreen,
                        FontWeight = FontWeights.Bold,
                        FontSize = 14,
                        Text = salesMetaData["notes"].ToString(),
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Left,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                        Name = $"sales_notes_txt"
                    };
                    items_preview_grid.Children.Add(txt);
                }
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Builds a 3-pixel dark gray bar as wide as totalWidth. It is heavier than the 1-pixel
        /// line from DrawSummarySeparator.
        /// </summary>
        private Border DrawSeparator(double totalWidth)
        {
            try
            {
                Border bdr = new Border
                {
                    Height = 3,
                    Width = totalWidth,
                    Background = Brushes.DarkGray
                };
                return bdr;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // A plain Border is returned on failure, so callers can still add the result to a
                // panel without checking for null.
                return new Border();
            }
        }

        /// <summary>
        /// Right-aligned dark red amount for a line's summary. The amount is passed in as itemTotal
        /// and is not worked out here, then formatted with N2: two decimals plus group separators
        /// in the current culture. For example, 1234.5 shows as 1,234.50 under an en-US culture.
        /// </summary>
        private TextBlock DrawSummaryTotalTextBlock(Models.SnackSalesLine sl, double totalWidth, double itemTotal)
        {
            try
            {
                // The total column is a quarter of the width minus 5 for spacing. With totalWidth
                // 400 this gives 0.25 × 400 − 5 = 95.
                TextBlock txt = new TextBlock
                {
                    Width = ((2.5 / 10) * totalWidth) - 5,
                    Foreground = Brushes.DarkRed,
                    FontWeight = FontWeights.UltraBold,
                    FontSize = 13,
                    Text = $"{itemTotal.ToString("N2")}",
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Right,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    Name = $"summary_total_txt_{sl.lineNbr}"
                };
                return txt;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        /// <summary>
        /// Builds a blank white button that covers a line and opens its customization. Its Tag
        /// holds three values joined by '|' in the order line number, item id, category id, for
        /// example "3|120|7". Any code that reads this Tag must split on '|' in that order.
        /// </summary>
        private Button DrawCustomizeButton(Models.SnackSalesLine sl)
        {
            try
            {
                Button btn = new Button
                {
                    Tag = $"{sl.lineNbr}|{sl.item_id}|{sl.category_id}",
                    MinHeight = 40,
                    Margin = new Thickness(0),
                    BorderThickness = new Thickness(0),
                    BorderBrush = Brushes.White,
                    Background = Brushes.White,
                    Name = $"customize_btn_{sl.lineNbr}"
                };
                btn.Click += customizeBtn_Click;
                return btn;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Button();
            }
        }

        /// <summary>
        /// Red delete button for a line. Its Tag holds the line number, and it uses the MenuButton
        /// style from the window's resources. FindResource throws when that key is missing, and the
        /// catch then returns an unstyled, unwired button.
        /// </summary>
        private Button DrawDeleteButton(Models.SnackSalesLine sl)
        {
            try
            {
                Button btn = new Button
                {
                    Tag = sl.lineNbr,
                    Margin = new Thickness(0, 5, 5, 5),
                    Height = 50,
                    Width = 50,
                    Content = $"🛇",
                    FontSize = 26,
                    Foreground = Brushes.White,
                    Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#FFC34242"),
                    Style = (Style)this.FindResource("MenuButton"),
                    Name = $"delete_qty_btn_{sl.lineNbr}"
                };
                btn.Click += delete_qty_btn_Click;
                return btn;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Button();
            }
        }

        /// <summary>
        /// Blue minus button for a line. It is enabled only when qty is above 1, so qty 2 allows a
        /// decrease and qty 1 does not. The check does not look at return mode, so a negative
        /// quantity also leaves it disabled.
        /// </summary>
        private Button DrawSubtractQtyButton(Models.SnackSalesLine sl)
        {
            try
            {
                Button btn = new Button
                {
                    Tag = sl.lineNbr,
                    Margin = new Thickness(0, 5, 5, 5),
                    Height = 50,
                    Width = 50,
                    Content = $"-",
                    FontSize = 26,
                    Foreground = Brushes.White,
                    Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#FF428FC3"),
                    Style = (Style)this.FindResource("MenuButton"),
                    Name = $"subtract_qty_btn_{sl.lineNbr}",
                    IsEnabled = sl.qty > 1 ? true : false
                };
                btn.Click += subtract_qty_btn_Click;
                return btn;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Button();
            }
        }

        /// <summary>
        /// Blue plus button for a line. Outside return mode it is always enabled. In return mode it
        /// is enabled only when qty is below −1: −3 enables it, while −1 disables it, so a return
        /// line cannot be moved to zero this way.
        /// </summary>
        private Button DrawAddQtyButton(Models.SnackSalesLine sl)
        {
            try
            {
                Button btn = new Button
                {
                    Tag = sl.lineNbr,
                    Margin = new Thickness(0, 5, 5, 5),
                    Height = 50,
                    Width = 50,
                    Content = $"+",
                    FontSize = 26,
                    Foreground = Brushes.White,
                    Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#FF428FC3"),
                    Style = (Style)this.FindResource("MenuButton"),
                    Name = $"add_qty_btn_{sl.lineNbr}",
                    IsEnabled = this.isReturnMode ? sl.qty < -1 ? true : false : true
                };
                btn.Click += add_qty_btn_Click;
                return btn;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Button();
            }
        }

        /// <summary>
        /// Horizontal container for a line's buttons, three quarters of totalWidth wide. With
        /// totalWidth 400 it is 300 wide.
        /// </summary>
        private StackPanel DrawButtonsStackPanel(Models.SnackSalesLine sl, double totalWidth)
        {
            try
            {
                StackPanel buttonsSP = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Width = 7.5 / 10 * totalWidth,
                    Name = $"buttons_sp_{sl.lineNbr}"
                };
                return buttonsSP;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Thin light gray 1-pixel line with a 5-pixel top margin, used to mark off summary rows.
        /// It is lighter than the bar from DrawSeparator.
        /// </summary>
        private Border DrawSummarySeparator(double totalWidth)
        {
            try
            {
                Border bdr = new Border
                {
                    Margin = new Thickness(0, 5, 0, 0),
                    Height = 1,
                    Width = totalWidth,
                    Background = Brushes.LightGray
                };
                return bdr;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Border();
            }
        }

        /// <summary>
        /// Horizontal row with 5-pixel side margins, named with the line number so each line's
        /// summary row gets its own name.
        /// </summary>
        private StackPanel DrawSummaryStackPanel(Models.SnackSalesLine sl)
        {
            try
            {
                StackPanel sp = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(5, 0, 5, 0),
                    Name = $"summary_sp_{sl.lineNbr}"
                };
                return sp;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Right-aligned price for one extra of a line. Only extras of type 3 show a price:
        /// sellingPriceSc rounded to 2 places, then N2 formatted. Other types get empty text, which
        /// still fills the price column so descriptions stay lined up.
        /// </summary>
        private TextBlock DrawExtraTotalTextBlock(Models.SnackSalesLine sl, double totalWidth, Models.SnackExtraItem extra)
        {
            try
            {
                TextBlock txt = new TextBlock
                {
                    Width = ((2.5 / 10) * totalWidth) - 5,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.Normal,
                    FontSize = 13,
                    Text = extra.extraItemType == 3 ? $"{Math.Round(extra.extraItem.sellingPriceSc, 2).ToString("N2")}" : "",
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Right,
                    HorizontalAlignment = HorizontalAlignment.Right
                };
                return txt;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        /// <summary>
        /// Left column for one extra, six tenths of totalWidth wide (240 when totalWidth is 400).
        /// Its text comes from GetTextPrefix for the extra.
        /// </summary>
        private TextBlock DrawExtraDescriptionTextBlock(double totalWidth, KeyValuePair<long, Models.SnackExtraItem> extra)
        {
            try
            {
                TextBlock txt = new TextBlock
                {
                    Width = 6 * totalWidth / 10,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.Normal,
                    FontSize = 13,
                    Text = GetTextPrefix(extra.Value),
                    TextWrapping = TextWrapping.Wrap,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                return txt;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        /// <summary>
        /// Horizontal row for one extra's description and price, named with the owning line's
        /// number.
        /// </summary>
        private StackPanel DrawExtraItemsStackPanel(Models.SnackSalesLine sl)
        {
            try
            {
                StackPanel sp = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Name = $"extra_items_sp_{sl.lineNbr}"
                };
                return sp;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Bold unit price of a line, taken from sl.up, rounded to 2 places and N2 formatted in the
        /// quarter-width-minus-5 column. Its name carries the line number so each line's price
        /// block can be told apart.
        /// </summary>
        private TextBlock DrawTotalTextBlock(Models.SnackSalesLine sl, double totalWidth)
        {
            try
            {
                TextBlock txt = new TextBlock
                {
                    Width = ((2.5 / 10) * totalWidth) - 5,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.UltraBold,
                    FontSize = 13,
                    Text = $"{Math.Round(sl.up, 2).ToString("N2")}",
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Right,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Name = $"total_txt_{sl.lineNbr}"
                };
                return txt;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        /// <summary>
        /// Bold item description in the six-tenths column. It wraps instead of widening the row
        /// when the text is long.
        /// </summary>
        private TextBlock DrawDescriptionTextBlock(Models.SnackSalesLine sl, double totalWidth)
        {
            try
            {
                TextBlock txt = new TextBlock
                {
                    Width = 6 * totalWidth / 10,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.UltraBold,
                    FontSize = 13,
                    Text = sl.description,
                    TextWrapping = TextWrapping.Wrap,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Name = $"description_txt_{sl.lineNbr}"
                };
                return txt;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new TextBlock();
            }
        }

        /// <summary>
        /// Horizontal row that holds a line's description and price side by side.
        /// </summary>
        private StackPanel DrawItemsStackPanel(Models.SnackSalesLine sl)
        {
            try
            {
                StackPanel itemsSP = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Name = $"items_sp_{sl.lineNbr}"
                };
                return itemsSP;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Vertical container that stacks a line's item row above its extras rows. It gets the same
        /// name, items_sp_ plus the line number, as the row from DrawItemsStackPanel.
        /// </summary>
        private StackPanel DrawItemsAndExtraStackPanel(Models.SnackSalesLine sl)
        {
            try
            {
                StackPanel itemsAndExtraSP = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    Name = $"items_sp_{sl.lineNbr}"
                };
                return itemsAndExtraSP;
            }
            catch (Exception ex)
            {
                Library.Log.LogError(ex); Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new StackPanel();
            }
        }
    }
}
