/*
 * Builds and pages the button rows of an item customization panel (quick notes, add-ons, default
 * ingredients) and keeps a free-text note. Paging state lives in the shared arrays
 * extraItemsPageNumber and extraItemsTotalPages: index 2 serves default ingredients, 3 add-ons and
 * 4 quick notes. The next-page handlers raise an index, slice the source collection with
 * Skip/Take, clear the target panel and redraw it. A drawn button shows as selected when
 * customizationSortedDictionary already holds a matching extra, and edits to that dictionary are
 * written back to salesLines at customizationLineNbr. Most methods catch any exception, log it and
 * show an error dialog instead of rethrowing.
 */
using POSSPRO_Models;
using POSSPRO_Notifications;
using POSSPRO_Verifone;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UITouchBox;

using DrameTra.Forms;
using EVBEVEL;
using Forms = System.Windows.Forms;
using LorroNia;

namespace DrameTra.Forms.Transactions.SalesSnackRestaurant
{
    /// <summary>
    /// Interaction logic for SalesSnackRestaurant.xaml
    /// </summary>
    public partial class SalesSnackRestaurant : Window
    {
        #region Methods

        #region Core
        /// <summary>
        /// Lays out one horizontal row: a "&lt;" arrow, one button per quick note on the current
        /// page, then a "&gt;" arrow pushed to the right edge by a computed left margin. myType is
        /// the set of quick-note extras already chosen for the line, used only to decide each
        /// button's highlight.
        /// </summary>
        private void DrawQuickNotesButtons(IList<SnackItemCategoriesItemsQuickNote> paginated, int buttonWidth, StackPanel quick_notes_sp, Dictionary<long, SnackExtraItem> myType)
        {
            try
            {
                // Add Left Angle Button
                Button new_left_btn = CreateButton(" < ", customizationFittingButtons.ToString(), GetCategoryBackgroundColor(2), width: 80, length: 40, fontSize: 18, FontWeights.UltraBold, quick_notes_previous_btn_Click, "quick_notes_previous_btn", menuButtonStyle: true);
                // The previous arrow is disabled on the first page, so the page index for quick
                // notes cannot be stepped below 1 from this row.
                new_left_btn.IsEnabled = extraItemsPageNumber[4] != 1;
                quick_notes_sp.Children.Add(new_left_btn);

                foreach (SnackItemCategoriesItemsQuickNote quickNote in paginated)
                {
                    // The note text is used both as the label and as the Tag, so a note is
                    // identified by its description rather than by an id.
                    Button new_btn = CreateButton(quickNote.description, quickNote.description, GetCategoryBackgroundColor(2), width: buttonWidth, length: 40, fontSize: 12, FontWeights.Normal, customize_quick_notes_btn_Click);
                    quick_notes_sp.Children.Add(new_btn);

                    // A note is highlighted if any chosen extra has the same description text.
                    // Several matches still give a single selected state.
                    if (myType.Where(extra => extra.Value.extraItemDescription == quickNote.description).Count() == 0)
                        UnselectButton(new_btn, 2);
                    else
                        SelectButton(new_btn, 2);
                }

                // Add Right Angle Button
                Button new_right_btn = CreateButton(" > ", customizationFittingButtons.ToString(), GetCategoryBackgroundColor(2), width: 80, length: 40, fontSize: 18, FontWeights.UltraBold, quick_notes_next_btn_Click, "quick_notes_next_btn", menuButtonStyle: true);
                // The next arrow is disabled only when the current page equals the total page
                // count.
                new_right_btn.IsEnabled = extraItemsTotalPages[4] != extraItemsPageNumber[4];

                // The margin fills the width left after the note buttons: each takes its width
                // plus 10 (5 margin per side), 90 is the left arrow (80 + 10) and 85 the right
                // arrow with its right margin. Example: grid width 1000 with 3 buttons of width
                // 150 gives 990 - (480 + 90 + 85) = 335.
                int fillAvailableSpace = System.Convert.ToInt32(this.categories_main_grid.ActualWidth - 10) - (paginated.Count() * (buttonWidth + 10) + 90 + 85);
                new_right_btn.Margin = new Thickness(fillAvailableSpace, 5, 5, 5);

                quick_notes_sp.Children.Add(new_right_btn);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Like the quick-note row, but the add-on buttons go into an inner WrapPanel set between
        /// the two arrows, so a page can span several rows. fittingButtons, the page size, is
        /// stored as the Tag of both arrows.
        /// </summary>
        private void DrawAddOnButtons(IDictionary<long, Item> paginated, int buttonWidth, WrapPanel addOns_sp, Dictionary<long, SnackExtraItem> myType, int fittingButtons)
        {

            try
            {
                // Add Left Angle Button
                Button new_left_btn = CreateButton(" < ", fittingButtons.ToString(), GetCategoryBackgroundColor(1), width: 80, length: 60, fontSize: 18, FontWeights.UltraBold, addOns_previous_btn_Click, "addOns_previous_btn", menuButtonStyle: true);
                // The previous arrow is disabled on page 1 of the add-ons paging slot (index 3).
                new_left_btn.IsEnabled = extraItemsPageNumber[3] != 1;
                // Top alignment keeps the arrows level with the first row when the inner panel
                // wraps onto more rows.
                new_left_btn.VerticalAlignment = VerticalAlignment.Top;
                addOns_sp.Children.Add(new_left_btn);

                // Create AddOns items WrapPanel
                WrapPanel addOns_items_sp = CreateWrapPanel("addOns_items_sp", 1, zeroMargin: true, skipBackground: true);
                // The inner panel is narrowed by 10 plus 180 for the two 80-wide arrows with their
                // 10 of margin each. Its width therefore sets how many buttons fit per row.
                addOns_items_sp.Width = this.categories_main_grid.ActualWidth - 10 - 180;

                foreach (KeyValuePair<long, Item> addOn in paginated)
                {
                    // The label is the item name, a line break, then the primary currency's native
                    // description and the price to two decimals (3.5 shows as "3.50"). The Tag is
                    // the item id as text.
                    Button new_btn = CreateButton(addOn.Value.name + Environment.NewLine + Session.primary_currency.nativeDescription + " " + addOn.Value.sellingPriceSc.ToString("N2"), addOn.Value.id.ToString(), GetCategoryBackgroundColor(1), width: buttonWidth, length: 60, fontSize: 12, FontWeights.Normal, customize_addOn_btn_Click);
                    addOns_items_sp.Children.Add(new_btn);

                    // Add-ons are matched on the item id string stored in extraItemDescription,
                    // not on the name as quick notes are.
                    if (myType.Where(extra => extra.Value.extraItemDescription == addOn.Value.id.ToString()).Count() == 0)
                        UnselectButton(new_btn, 1);
                    else
                        SelectButton(new_btn, 1);
                }
                // The inner panel is added after the left arrow and before the right one, which
                // fixes the left-to-right order.
                addOns_sp.Children.Add(addOns_items_sp);

                // Add Right Angle Button
                Button new_right_btn = CreateButton(" > ", fittingButtons.ToString(), GetCategoryBackgroundColor(1), width: 80, length: 60, fontSize: 18, FontWeights.UltraBold, addOns_next_btn_Click, "addOns_next_btn", menuButtonStyle: true);
                new_right_btn.IsEnabled = extraItemsTotalPages[3] != extraItemsPageNumber[3];
                new_right_btn.VerticalAlignment = VerticalAlignment.Top;
                addOns_sp.Children.Add(new_right_btn);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Keeps the free-text note under the fixed key 5001 of customizationSortedDictionary. The
        /// first keystroke creates an entry of type Other for the current line, and later ones
        /// overwrite its description with the whole box text.
        /// </summary>
        private void notes_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {

                // The filter copies at most one entry and only serves to test whether key 5001
                // already exists.
                Dictionary<long, SnackExtraItem> myType = customizationSortedDictionary.Where(extra => extra.Key == 5001).ToDictionary(to => to.Key, to => to.Value);
                if (myType.Count() > 0)
                    customizationSortedDictionary[5001].extraItemDescription = (sender as TextBox).Text;
                else
                    customizationSortedDictionary.Add(5001, new SnackExtraItem() { extraItemType = (long)ExtraItemType.Other, extraItemLineNbr = customizationLineNbr, extraItemDescription = (sender as TextBox).Text });

                // The line gets the same dictionary instance back, and the preview is redrawn on
                // every text change.
                salesLines[customizationLineNbr].extraItems = customizationSortedDictionary;
                UpdateItemPreview(salesLines[customizationLineNbr]);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        /// <summary>
        /// Shows a button as not chosen: text in the category colour on a fixed background. The
        /// content must be the TextBlock that CreateButton puts there, or the cast throws. This
        /// method does not catch that.
        /// </summary>
        private void UnselectButton(Button btn, int colorShade)
        {
            TextBlock btn_tb = (TextBlock)btn.Content;
            btn_tb.Foreground = (Brush)GetCategoryBackgroundColor(colorShade);
            btn.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#FFE4DDDD");
        }

        /// <summary>
        /// Shows a button as chosen, the reverse of UnselectButton: white text on the category
        /// colour. It needs the same TextBlock content.
        /// </summary>
        private void SelectButton(Button btn, int colorShade)
        {
            TextBlock btn_tb = (TextBlock)btn.Content;
            btn_tb.Foreground = (Brush)Brushes.White;
            btn.Background = (Brush)GetCategoryBackgroundColor(colorShade);
        }

        /// <summary>
        /// length is the button height. The text goes in a wrapping, centred TextBlock named
        /// "btn_lbl", which SelectButton and UnselectButton later recolour. On failure it returns
        /// an empty Button, so callers can still add it to a panel.
        /// </summary>
        private Button CreateButton(string content, string tag, SolidColorBrush backgroundBrush, int width, int length, int fontSize, FontWeight fontWeight, RoutedEventHandler onClickEvent = null, string name = null, bool menuButtonStyle = false)
        {
            try
            {
                Button btn = new Button
                {
                    Tag = tag,
                    Margin = new Thickness(5),
                    Width = width,
                    Height = length,
                    Foreground = Brushes.White,
                    Background = backgroundBrush,
                    BorderBrush = backgroundBrush

                };

                if (name != null) btn.Name = name;
                // FindResource throws if no "MenuButton" style can be resolved. The catch below
                // then yields a blank button.
                if (menuButtonStyle) btn.Style = (Style)FindResource("MenuButton");
                // The handler is attached only when given, so a button built without one does
                // nothing on click.
                if (onClickEvent != null) btn.Click += new RoutedEventHandler(onClickEvent);

                TextBlock tb = new TextBlock();
                tb.Text = content;
                tb.Foreground = Brushes.White;
                tb.FontSize = fontSize;
                tb.FontWeight = fontWeight;
                tb.TextWrapping = TextWrapping.Wrap;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.Name = "btn_lbl";

                btn.Content = tb;

                return btn;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Button();
            }
        }

        /// <summary>
        /// Returns a horizontal WrapPanel. skipBackground leaves its background unset instead of
        /// using the light variant of the category colour. zeroMargin removes the 5-unit bottom
        /// gap.
        /// </summary>
        private WrapPanel CreateWrapPanel(string name, int colorShade, bool zeroMargin = false, bool skipBackground = false)
        {
            try
            {
                WrapPanel sp = new WrapPanel();
                sp.Orientation = Orientation.Horizontal;
                if (!skipBackground)
                    sp.Background = (Brush)GetCategoryBackgroundColor(colorShade, true);

                sp.Margin = zeroMargin ? new Thickness(0) : new Thickness(0, 0, 0, 5);
                sp.Name = name;
                return sp;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new WrapPanel();
            }
        }

        /// <summary>
        /// Same as CreateWrapPanel but returns a StackPanel, and a colorShade of 0, not a flag,
        /// means no background.
        /// </summary>
        private StackPanel CreateStackPanel(string name, int colorShade, bool zeroMargin = false)
        {
            try
            {
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                if (colorShade != 0)
                    sp.Background = (Brush)GetCategoryBackgroundColor(colorShade, true);
                sp.Margin = zeroMargin ? new Thickness(0) : new Thickness(0, 0, 0, 5);
                sp.Name = name;
                return sp;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new StackPanel();
            }
        }

        /// <summary>
        /// Builds a bold, left-aligned, wrapping label with 5 of margin. On failure it returns an
        /// empty TextBlock.
        /// </summary>
        private TextBlock CreateTextBlock(string text, string name, SolidColorBrush brushColor, int fontSize)
        {
            try
            {
                TextBlock tb = new TextBlock();
                tb.Margin = new Thickness(5);
                tb.Foreground = brushColor;
                tb.FontWeight = FontWeights.Bold;
                tb.FontSize = fontSize;
                tb.Text = text;
                tb.TextWrapping = TextWrapping.Wrap;
                tb.TextAlignment = TextAlignment.Left;
                tb.HorizontalAlignment = HorizontalAlignment.Left;
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.Name = name;

                return tb;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new TextBlock();
            }
        }

        /// <summary>
        /// Expands the add-on section to fill the panel: it hides the other sections, resets
        /// add-ons to page 1, sizes pages to the rows that fit, redraws and updates the title. It
        /// then swaps its own click handler for the minimize one, so the same button toggles.
        /// </summary>
        private void maximize_AddOns_btn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                WrapPanel addOns_sp = GetCustomizationSP().FindChild<WrapPanel>("addOns_sp");

                // The other sections are collapsed first so the enlarged add-on panel has the
                // space its height below assumes.
                CollapseAllExceptAddOnsAndNotes();

                addOns_sp.Children.Clear();
                // The height is the grid height minus three fixed amounts (41, 41.6 and 80). It
                // must be set before the row count below is taken from it.
                addOns_sp.Height = categories_main_grid.ActualHeight - 41 - 41.6 - 80;
                extraItemsPageNumber[3] = 1;
                // Each add-on row takes 70: a button height of 60 plus 5 of margin above and
                // below. Example: a height of 500 gives floor(500 / 70) = 7 rows.
                int rowCount = Convert.ToInt32(Math.Floor(addOns_sp.Height / 70));
                // Page size is buttons per row times rows. Example: 5 per row and 7 rows gives 35.
                int fittingAddonButtons = customizationFittingButtons * rowCount;
                // The double cast avoids integer division. Example: 80 add-ons at 35 per page
                // gives ceiling(2.29) = 3 pages. With a height under 70 the page size is 0,
                // Convert.ToInt32 throws on the non-finite result, and the catch reports it.
                extraItemsTotalPages[3] = Convert.ToInt32(Math.Ceiling((double)customization.categoryAddOns.Count() / fittingAddonButtons));
                Dictionary<long, SnackExtraItem> addonType = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == (long)ExtraItemType.AddOn).ToDictionary(to => to.Key, to => to.Value);
                // Skip(0) takes the first page, matching the page number just reset to 1.
                IDictionary<long, POSSPRO_Models.Item> customizationPreview = customization.categoryAddOns.Skip(0).Take(fittingAddonButtons).ToDictionary(to => to.Key, to => to.Value);
                DrawAddOnButtons(customizationPreview, 150, addOns_sp, addonType, fittingAddonButtons);

                StackPanel extra_addOns_title_sp = GetCustomizationSP().FindChild<StackPanel>("extra_addOns_title_sp");
                TextBlock extra_addOns_lbl = extra_addOns_title_sp.FindChild<TextBlock>("extra_addOns_lbl");
                // The title shows the current and total add-on pages, for example "(1/3)".
                extra_addOns_lbl.Text = "  ◄  EXTRA AddOns (" + extraItemsPageNumber[3].ToString() + "/" + extraItemsTotalPages[3].ToString() + ")";

                (sender as Button).Click -= maximize_AddOns_btn_OnClick;
                (sender as Button).Click += minimize_AddOns_btn_OnClick;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        /// <summary>
        /// Restores the normal layout by calling ShowItemCustomizationDialog again for the current
        /// line, with that line's item and category ids.
        /// </summary>
        private void minimize_AddOns_btn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowItemCustomizationDialog(customizationLineNbr, salesLines[customizationLineNbr].item_id, salesLines[customizationLineNbr].category_id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        /// <summary>
        /// Hides the major selection, default ingredient and quick note sections with their titles,
        /// leaving add-ons and anything else unchanged. Each lookup is null-checked, so a section
        /// absent for the current item is skipped.
        /// </summary>
        private void CollapseAllExceptAddOnsAndNotes()
        {
            try
            {

                StackPanel major_sp = GetCustomizationSP().FindChild<StackPanel>("major_selection_sp");
                StackPanel title_major_sp = GetCustomizationSP().FindChild<StackPanel>("major_selection_title_sp");

                StackPanel default_ingredients_sp = GetCustomizationSP().FindChild<StackPanel>("default_ingredients_sp");
                StackPanel title_default_ingredients_sp = GetCustomizationSP().FindChild<StackPanel>("default_ingredients_title_sp");

                StackPanel quick_notes_sp = GetCustomizationSP().FindChild<StackPanel>("quick_notes_sp");
                StackPanel title_notes_sp = GetCustomizationSP().FindChild<StackPanel>("notes_title_sp");

                if (major_sp != null) major_sp.Visibility = Visibility.Collapsed;
                if (title_major_sp != null) title_major_sp.Visibility = Visibility.Collapsed;

                if (default_ingredients_sp != null) default_ingredients_sp.Visibility = Visibility.Collapsed;
                if (title_default_ingredients_sp != null) title_default_ingredients_sp.Visibility = Visibility.Collapsed;

                if (quick_notes_sp != null) quick_notes_sp.Visibility = Visibility.Collapsed;
                if (title_notes_sp != null) title_notes_sp.Visibility = Visibility.Collapsed;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Moves default ingredients (slot 2) forward one page and redraws it. The increment itself
        /// has no bound; the page range depends on how the next arrow is enabled.
        /// </summary>
        private void default_ingredients_next_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                extraItemsPageNumber[2]++;
                Dictionary<long, SnackExtraItem> myType = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == (long)ExtraItemType.DefaultItemIngredient).ToDictionary(to => to.Key, to => to.Value);
                // Page n starts at (n - 1) times the page size. Example: page 2 with 5 buttons per
                // page skips 5 and takes the next 5.
                IList<SnackItemCategoriesItemsDefaultIngredient> paginated = customization.itemDefaultIngredients.Skip((extraItemsPageNumber[2] - 1) * (int)customizationFittingButtons).Take((int)customizationFittingButtons).ToList();

                StackPanel default_ingredients_sp = GetCustomizationSP().FindChild<StackPanel>("default_ingredients_sp");
                // The old buttons are cleared first, or the redraw would append a second row of
                // arrows and buttons.
                default_ingredients_sp.Children.Clear();

                DrawDefaultIngredientsButtons(paginated, 150, default_ingredients_sp, myType);

                StackPanel default_ingredients_title_sp = GetCustomizationSP().FindChild<StackPanel>("default_ingredients_title_sp");
                TextBlock default_ingredients_lbl = default_ingredients_title_sp.FindChild<TextBlock>("default_ingredients_lbl");
                // The title counter is rebuilt from the same paging slot just advanced.
                default_ingredients_lbl.Text = "Default Ingredients (" + extraItemsPageNumber[2] + "/" + extraItemsTotalPages[2] + ")";

                // Focus goes back to upc_txt after the click.
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Moves quick notes (slot 4) forward one page and redraws it. Page size is
        /// customizationFittingButtons, the same count DrawQuickNotesButtons uses when computing
        /// the right arrow's margin.
        /// </summary>
        private void quick_notes_next_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                extraItemsPageNumber[4]++;
                Dictionary<long, SnackExtraItem> myType = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == (long)ExtraItemType.QuickNote).ToDictionary(to => to.Key, to => to.Value);
                // Page n starts at (n - 1) times the page size. Example: page 3 with 4 per page
                // skips 8 and takes 4.
                IList<SnackItemCategoriesItemsQuickNote> paginated = customization.itemQuickNotes.Skip((extraItemsPageNumber[4] - 1) * (int)customizationFittingButtons).Take((int)customizationFittingButtons).ToList();

                StackPanel quick_notes_sp = GetCustomizationSP().FindChild<StackPanel>("quick_notes_sp");
                // The row is cleared before the redraw, because DrawQuickNotesButtons only
                // appends.
                quick_notes_sp.Children.Clear();

                DrawQuickNotesButtons(paginated, 150, quick_notes_sp, myType);

                StackPanel notes_title_sp = GetCustomizationSP().FindChild<StackPanel>("notes_title_sp");
                TextBlock notes_lbl = notes_title_sp.FindChild<TextBlock>("notes_lbl");
                // The title counter uses slot 4, the same slot whose value enables or disables the
                // arrows drawn just above.
                notes_lbl.Text = "Quick Notes (" + extraItemsPageNumber[4] + "/" + extraItemsTotalPages[4] + ")";

                // Focus goes back to upc_txt after the click.
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
        #endregion
        #endregion
    }
}
