/*
 * Builds the touch-screen panel for customizing one sales line and pages its option buttons.
 * DrawCustomizationMainStackPanel puts the line's extra items, its line number and the loaded
 * customization into shared fields. It then builds one section for each non-empty option list,
 * sizing the pages from the width and height of categories_main_grid. Each section keeps its
 * current page and page total in extraItemsPageNumber and extraItemsTotalPages, under keys 1 to 4.
 * The draw helpers and the next-page handler for major selections read those values back. That
 * handler finds the drawn panels again by the names set here, clears them and redraws them through
 * the same helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Windows.Input;
using POSSPRO_Notifications;
using LorroNia;
using EVBEVEL;
using UITouchBox;

using POSSPRO_Models;

namespace DrameTra.Forms.Transactions.SalesSnackRestaurant
{
    /// <summary>
    /// Interaction logic for SalesSnackRestaurant.xaml
    /// </summary>
    public partial class SalesSnackRestaurant : Window
    {
        /// <summary>
        /// Returns the whole customization panel for the sales line lineNbr, or an empty StackPanel
        /// if any step throws. The fields it sets are read later by the button handlers, so this
        /// must run before any of them fires.
        /// </summary>
        private StackPanel DrawCustomizationMainStackPanel(long lineNbr, long itemId, long categoryId)
        {
            try
            {
                // The line's own extraItems dictionary is kept, not a copy, so later edits to the
                // customization change the sales line directly.
                customizationSortedDictionary = salesLines[lineNbr].extraItems;
                customizationLineNbr = lineNbr;
                customization = SolleRia.SalesSnackResaurant.LoadSnackItemCustomizationByMainItemId(itemId, categoryId);
                int majorSelectionHeight = 80;
                int addOnButtonWidth = 150;
                int addOnButtonHeight = 60;
                StackPanel mainStackPanel = new StackPanel();
                mainStackPanel.Orientation = Orientation.Vertical;
                mainStackPanel.Margin = new Thickness(5);
                mainStackPanel.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#FFD6D6D6");
                mainStackPanel.Name = "customization_sp";

                TextBlock customizationTitle = CreateTextBlock(customization.mainItem.name.ToString() + " - (" + allCategories[categoryId]["description"] + ")", "item_lbl", Brushes.DarkGreen, 20);

                mainStackPanel.Children.Add(customizationTitle);

                //Dynamically fit buttons in row
                int buttonSpacing = 5;
                // For a grid 1000 wide: viewable width is 990, the two 80-wide arrow buttons with
                // their spacing take (80+10)*2 = 180, and 810 is left. That gives floor(810 / 160)
                // = 5 option buttons per row.
                double viewableWidth = categories_main_grid.ActualWidth - 10;
                double actionButtonTotalWidth = (80 + buttonSpacing * 2) * 2;
                double availableWidthForButtons = viewableWidth - actionButtonTotalWidth;

                customizationFittingButtons = Convert.ToInt32(Math.Floor((availableWidthForButtons) / (addOnButtonWidth + buttonSpacing * 2)));

                bool addMajorSelection = false;
                StackPanel major_selection_sp = new StackPanel();
                if (customization.itemMajorSelections.Count > 0)
                {
                    addMajorSelection = true;

                    major_selection_sp = CreateStackPanel("major_selection_sp", 5, false);
                    extraItemsPageNumber[1] = 1;
                    // Page count is the item count divided by buttons per row, rounded up, so 12
                    // selections at 5 per row give 3 pages. If no button fits, the division gives
                    // infinity, Convert.ToInt32 throws and the catch below returns an empty panel.
                    extraItemsTotalPages[1] = Convert.ToInt32(Math.Ceiling((double)customization.itemMajorSelections.Count() / (double)customizationFittingButtons));

                    // Only extras of type 1 belong to this section. The draw helper uses them to
                    // decide which buttons appear selected.
                    Dictionary<long, SnackExtraItem> myType = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 1).ToDictionary(to => to.Key, to => to.Value);

                    // The first draw always shows page 1, so it skips nothing and takes one row's
                    // worth of items.
                    IList<SnackItemCategoriesItemsMajorSelection> paginated = customization.itemMajorSelections.Skip(0).Take(customizationFittingButtons).ToList();
                    DrawMajorSelectionButtons(paginated, addOnButtonWidth, major_selection_sp, myType);
                }

                bool addDefaultIngredients = false;
                StackPanel default_ingredients_sp = new StackPanel();
                if (customization.itemDefaultIngredients.Count > 0)
                {
                    addDefaultIngredients = true;

                    default_ingredients_sp = CreateStackPanel("default_ingredients_sp", 4, false);
                    extraItemsPageNumber[2] = 1;
                    extraItemsTotalPages[2] = Convert.ToInt32(Math.Ceiling((double)customization.itemDefaultIngredients.Count() / (double)customizationFittingButtons));

                    Dictionary<long, SnackExtraItem> myType = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 2).ToDictionary(to => to.Key, to => to.Value);

                    IList<SnackItemCategoriesItemsDefaultIngredient> paginated = customization.itemDefaultIngredients.Skip(0).Take(customizationFittingButtons).ToList();
                    DrawDefaultIngredientsButtons(paginated, addOnButtonWidth, default_ingredients_sp, myType);
                }

                // Quick notes are built before add-ons, even though they appear after them, so
                // that addQuickNotes is already known when the add-on height is worked out below.
                bool addQuickNotes = false;
                StackPanel quick_notes_sp = new StackPanel();
                if (customization.itemQuickNotes.Count > 0)
                {
                    addQuickNotes = true;

                    quick_notes_sp = CreateStackPanel("quick_notes_sp", 2, false);
                    extraItemsPageNumber[4] = 1;
                    extraItemsTotalPages[4] = Convert.ToInt32(Math.Ceiling((double)customization.itemQuickNotes.Count() / (double)customizationFittingButtons));

                    Dictionary<long, SnackExtraItem> myType = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 4).ToDictionary(to => to.Key, to => to.Value);

                    IList<SnackItemCategoriesItemsQuickNote> paginated = customization.itemQuickNotes.Skip(0).Take(customizationFittingButtons).ToList();
                    DrawQuickNotesButtons(paginated, addOnButtonWidth, quick_notes_sp, myType);
                }

                bool addAddOnItems = false;
                WrapPanel addOns_sp = new WrapPanel();
                customizationAddOnItems = customization.categoryAddOns;

                if (customization.categoryAddOns.Count > 0)
                {
                    addAddOnItems = true;

                    addOns_sp = CreateWrapPanel("addOns_sp", 1, false, false);
                    // The add-on area gets whatever height the other sections leave. For a grid
                    // 700 high with major selections and default ingredients but no quick notes:
                    // 700 - 41.6 - 131.6 - 91.6 - 41.6 - 80 = 313.6.
                    addOns_sp.Height = categories_main_grid.ActualHeight - 41.6 - (addMajorSelection ? majorSelectionHeight + 51.6 : 0) - (addDefaultIngredients ? 60 + 31.6 : 0) - (addQuickNotes ? 60 + 31.6 : 0) - 41.6 - 80;

                    extraItemsPageNumber[3] = 1;

                    // Using the height above, floor(313.6 / 70) = 4 rows, so with 5 buttons per
                    // row a page holds 20 add-ons, and 45 add-ons make 3 pages. A zero pagedTotal
                    // is replaced by 1 only in the page count, so that count stays finite.
                    int rows = Convert.ToInt32(Math.Floor((addOns_sp.Height) / (addOnButtonHeight + (buttonSpacing * 2))));
                    int pagedTotal = (customizationFittingButtons * rows);
                    extraItemsTotalPages[3] = Convert.ToInt32(Math.Ceiling((double)customization.categoryAddOns.Count() / (double)(pagedTotal == 0 ? 1 : pagedTotal)));

                    Dictionary<long, SnackExtraItem> myType = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 3).ToDictionary(to => to.Key, to => to.Value);

                    IDictionary<long, Item> paginated = customization.categoryAddOns.Skip(0).Take(pagedTotal).ToDictionary(to => to.Key, to => to.Value);
                    DrawAddOnButtons(paginated, addOnButtonWidth, addOns_sp, myType, pagedTotal);
                }

                // Sections are added to the panel in the order major selections, default
                // ingredients, add-ons, quick notes, then the actions row, whatever order they
                // were built in.
                if (addMajorSelection)
                {
                    StackPanel major_selection_title_sp = CreateStackPanel("major_selection_title_sp", 5, true);
                    major_selection_title_sp.Children.Add((CreateTextBlock("Major Selections (" + extraItemsPageNumber[1] + "/" + extraItemsTotalPages[1] + ")", "major_selections_lbl", Brushes.White, 20)));

                    mainStackPanel.Children.Add(major_selection_title_sp);
                    mainStackPanel.Children.Add(major_selection_sp);
                }

                if (addDefaultIngredients)
                {
                    StackPanel default_ingredients_title_sp = CreateStackPanel("default_ingredients_title_sp", 4, true);
                    default_ingredients_title_sp.Children.Add((CreateTextBlock("Default Ingredients (" + extraItemsPageNumber[2] + "/" + extraItemsTotalPages[2] + ")", "default_ingredients_lbl", Brushes.White, 20)));

                    mainStackPanel.Children.Add(default_ingredients_title_sp);
                    mainStackPanel.Children.Add(default_ingredients_sp);
                }

                if (addAddOnItems)
                {
                    // Unlike the other sections, the add-on title sits inside a clickable button
                    // wired to maximize_AddOns_btn_OnClick, rather than inside a plain title
                    // panel.
                    Button maximize_AddOns_btn = new Button()
                    {
                        Name = "maximize_AddOns_btn",
                        Margin = new Thickness(0),
                        Background = GetCategoryBackgroundColor(1, true)
                    };
                    maximize_AddOns_btn.Style = (Style)this.FindResource("MenuButtonLeft");
                    maximize_AddOns_btn.Height = 36.6;
                    maximize_AddOns_btn.Click += maximize_AddOns_btn_OnClick;

                    StackPanel extra_addOns_title_sp = CreateStackPanel("extra_addOns_title_sp", 0, true);
                    extra_addOns_title_sp.HorizontalAlignment = HorizontalAlignment.Left;
                    extra_addOns_title_sp.Width = categories_main_grid.ActualWidth - 10;
                    extra_addOns_title_sp.Children.Add((CreateTextBlock("EXTRA AddOns (" + extraItemsPageNumber[3] + "/" + extraItemsTotalPages[3] + ")", "extra_addOns_lbl", Brushes.White, 20)));

                    maximize_AddOns_btn.Content = extra_addOns_title_sp;

                    mainStackPanel.Children.Add(maximize_AddOns_btn);
                    mainStackPanel.Children.Add(addOns_sp);
                }

                if (addQuickNotes)
                {
                    StackPanel notes_title_sp = CreateStackPanel("notes_title_sp", 2, true);
                    notes_title_sp.Children.Add((CreateTextBlock("Quick Notes (" + extraItemsPageNumber[4] + "/" + extraItemsTotalPages[4] + ")", "notes_lbl", Brushes.White, 20)));

                    mainStackPanel.Children.Add(notes_title_sp);
                    mainStackPanel.Children.Add(quick_notes_sp);
                }

                WrapPanel actions_sp = new WrapPanel();
                actions_sp.Orientation = Orientation.Horizontal;
                actions_sp.Margin = new Thickness(5);
                actions_sp.Name = "actions_sp";

                TextBlock notes_lbl = CreateTextBlock("Notes", "notes_lbl", Brushes.DarkGreen, 15);
                notes_lbl.VerticalAlignment = VerticalAlignment.Top;
                actions_sp.Children.Add((notes_lbl));

                TouchAlphaNumericBox notes_txtbox = new TouchAlphaNumericBox()
                {
                    Height = 70,
                    Width = categories_main_grid.ActualWidth - 465,
                    Margin = new Thickness(5, 0, 5, 0),
                    AcceptsReturn = true,
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = 12
                };
                // Free-text notes are stored in the extras dictionary under the fixed key 5001.
                // When that key is absent, the box starts empty.
                notes_txtbox.Text = customizationSortedDictionary.Where(extra => extra.Key == 5001).Count() > 0 ? customizationSortedDictionary[5001].extraItemDescription : string.Empty;
                notes_txtbox.TextChanged += notes_TextChanged;
                notes_txtbox.Name = "notes_txtbox";

                actions_sp.Children.Add(notes_txtbox);

                Button customize_reset_btn = CreateButton("RESET TO DEFAULT", string.Empty, GetCategoryBackgroundColor(1), 200, 60, 16, FontWeights.UltraBold, new RoutedEventHandler(customize_reset_btn_Click));
                actions_sp.Children.Add(customize_reset_btn);

                Button customize_back_btn = CreateButton("BACK", string.Empty, GetCategoryBackgroundColor(4), 160, 60, 16, FontWeights.UltraBold, new RoutedEventHandler(customize_back_btn_Click));
                actions_sp.Children.Add(customize_back_btn);

                mainStackPanel.Children.Add(actions_sp);

                return mainStackPanel;
            }
            catch (Exception ex)
            {
                // Errors are logged and shown to the user. The empty StackPanel lets the caller
                // add the result without a null check.
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Fills major_selection_sp with a previous arrow, one button per selection on the current
        /// page and a next arrow. A button shows as selected when the line already carries a type-1
        /// extra with the same description.
        /// </summary>
        private void DrawMajorSelectionButtons(IList<SnackItemCategoriesItemsMajorSelection> paginated, int buttonWidth, StackPanel major_selection_sp, Dictionary<long, SnackExtraItem> myType)
        {
            try
            {
                // The page size is passed as the button's second argument. The next-page handler
                // reads it back from Tag, so paging uses the row width from the most recent full
                // draw.
                Button major_selection_previous_btn = CreateButton(" < ", customizationFittingButtons.ToString(), GetCategoryBackgroundColor(5), 80, 80, 18, FontWeights.UltraBold, new RoutedEventHandler(major_selection_previous_btn_Click), "major_selection_previous_btn", true);
                // The previous arrow is disabled on page 1, and the next arrow is disabled on the
                // last page, which keeps the page number within 1 to the page total.
                major_selection_previous_btn.IsEnabled = extraItemsPageNumber[1] != 1 ? true : false;
                major_selection_sp.Children.Add(major_selection_previous_btn);

                foreach (SnackItemCategoriesItemsMajorSelection ii in paginated)
                {
                    Button customize_major_selection_btn = CreateButton(ii.description, ii.description, GetCategoryBackgroundColor(5), buttonWidth, 80, 18, FontWeights.UltraBold, new RoutedEventHandler(customize_major_selection_btn_Click));
                    major_selection_sp.Children.Add(customize_major_selection_btn);
                    // Matching is done on description text, not on an id, so two selections with
                    // the same description light up together.
                    if (myType.Where(extra => extra.Value.extraItemDescription == ii.description).Count() == 0)
                    {
                        UnselectButton(customize_major_selection_btn, 5);
                    }
                    else
                    {
                        SelectButton(customize_major_selection_btn, 5);
                    }
                }

                Button major_selection_next_btn = CreateButton(" > ", customizationFittingButtons.ToString(), GetCategoryBackgroundColor(5), 80, 80, 18, FontWeights.UltraBold, new RoutedEventHandler(major_selection_next_btn_Click), "major_selection_next_btn", true);
                major_selection_next_btn.IsEnabled = extraItemsTotalPages[1] != extraItemsPageNumber[1] ? true : false;
                // The left margin pushes the next arrow to the right edge. For a grid 1000 wide
                // with 5 buttons it is 990 - 5*160 - 175 = 15. On a last page holding only 2
                // buttons it is 990 - 320 - 175 = 495.
                int margin = (Convert.ToInt32(categories_main_grid.ActualWidth - 10) - paginated.Count() * (buttonWidth + 10) - 90 - 85);
                major_selection_next_btn.Margin = new Thickness(margin, 5, 5, 5);
                major_selection_sp.Children.Add(major_selection_next_btn);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }



        /// <summary>
        /// Moves the major selections to the following page by clearing the existing section panel,
        /// redrawing it in place and updating the page counter in the title.
        /// </summary>
        private void major_selection_next_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tag holds the page size set when the arrow was drawn, for example 5.
                int number = Convert.ToInt32(((Button)sender).Tag);
                // The button is disabled on the last page, so this increment cannot pass
                // extraItemsTotalPages[1] through the UI.
                extraItemsPageNumber[1]++;

                // The type-1 extras are filtered again on each click, so selections changed since
                // the last draw are shown correctly on the new page.
                Dictionary<long, SnackExtraItem> myType = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 1).ToDictionary(to => to.Key, to => to.Value);
                // For page 2 with a page size of 5, this skips 5 selections and takes the next 5.
                // A short last page simply yields fewer buttons.
                IList<SnackItemCategoriesItemsMajorSelection> paginated = customization.itemMajorSelections.Skip((extraItemsPageNumber[1] - 1) * number).Take(number).ToList(); ;

                // The panel is found by the name given in DrawCustomizationMainStackPanel, so
                // renaming either side breaks paging.
                StackPanel major_selection_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "major_selection_sp");
                major_selection_sp.Children.Clear();
                // The width 150 here must match addOnButtonWidth in
                // DrawCustomizationMainStackPanel, or the redrawn buttons and the arrow margin
                // will not line up with the first draw.
                DrawMajorSelectionButtons(paginated, 150, major_selection_sp, myType);

                StackPanel major_selection_title_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "major_selection_title_sp");
                TextBlock major_selections_lbl = UIHelper.FindChild<TextBlock>(major_selection_title_sp, "major_selections_lbl");
                major_selections_lbl.Text = "Major Selections (" + extraItemsPageNumber[1] + "/" + extraItemsTotalPages[1] + ")";

                // Focus goes back to upc_txt after the redraw.
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Same layout as the major selection row, but with 40-high buttons and smaller text, using
        /// page slot 2 and colour index 4.
        /// </summary>
        private void DrawDefaultIngredientsButtons(IList<SnackItemCategoriesItemsDefaultIngredient> paginated, int buttonWidth, StackPanel default_ingredients_sp, Dictionary<long, SnackExtraItem> myType)
        {
            try
            {
                Button default_ingredients_previous_btn = CreateButton(" < ", customizationFittingButtons.ToString(), GetCategoryBackgroundColor(4), 80, 40, 18, FontWeights.UltraBold, new RoutedEventHandler(default_ingredients_previous_btn_Click), "default_ingredients_previous_btn", true);
                default_ingredients_previous_btn.IsEnabled = extraItemsPageNumber[2] != 1 ? true : false;
                default_ingredients_sp.Children.Add(default_ingredients_previous_btn);

                foreach (SnackItemCategoriesItemsDefaultIngredient ii in paginated)
                {
                    Button customize_default_ingredients_btn = CreateButton(ii.description, ii.description, GetCategoryBackgroundColor(4), buttonWidth, 40, 12, FontWeights.Bold, new RoutedEventHandler(customize_default_ingredients_btn_Click));
                    default_ingredients_sp.Children.Add(customize_default_ingredients_btn);
                    // This is the reverse of major selections. An ingredient shows as selected
                    // unless the line carries a type-2 extra with its description, in which case
                    // it shows as unselected.
                    if (myType.Where(extra => extra.Value.extraItemDescription == ii.description).Count() == 0)
                    {
                        SelectButton(customize_default_ingredients_btn, 4);
                    }
                    else
                    {
                        UnselectButton(customize_default_ingredients_btn, 4);
                    }
                }

                Button default_ingredients_next_btn = CreateButton(" > ", customizationFittingButtons.ToString(), GetCategoryBackgroundColor(4), 80, 40, 18, FontWeights.UltraBold, new RoutedEventHandler(default_ingredients_next_btn_Click), "default_ingredients_next_btn", true);
                default_ingredients_next_btn.IsEnabled = extraItemsTotalPages[2] != extraItemsPageNumber[2] ? true : false;
                // The margin is worked out with the same formula as for major selections, so both
                // next arrows end up in the same right-hand column.
                int margin = (Convert.ToInt32(categories_main_grid.ActualWidth - 10) - paginated.Count() * (buttonWidth + 10) - 90 - 85);
                default_ingredients_next_btn.Margin = new Thickness(margin, 5, 5, 5);
                default_ingredients_sp.Children.Add(default_ingredients_next_btn);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
