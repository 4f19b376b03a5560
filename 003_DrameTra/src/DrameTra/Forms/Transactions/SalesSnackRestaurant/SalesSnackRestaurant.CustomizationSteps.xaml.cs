/*
 * Runs the item-customization panel of the snack restaurant sales window. It pages through four
 * groups of extra items and toggles major selections and add-ons on the sales line being
 * customized. Each group has an extraItemType number (1 major selections, 2 default ingredients, 3
 * add-ons, 4 quick notes), and that number also indexes extraItemsPageNumber and
 * extraItemsTotalPages. Paging handlers move a group's page counter, slice the group's source
 * collection to that page, clear and redraw its panel, and refresh its "(page/total)" title.
 * Selection handlers edit customizationSortedDictionary, write it to
 * salesLines[customizationLineNbr].extraItems and redraw the preview, so customizationLineNbr must
 * name an existing line.
 */
using EVBEVEL;
using System;
using System.Windows.Input;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using POSSPRO_Notifications;

namespace DrameTra.Forms.Transactions.SalesSnackRestaurant
{
    /// <summary>
    /// Interaction logic for SalesSnackRestaurant.xaml
    /// </summary>
    public partial class SalesSnackRestaurant : Window
    {
        //-------------------------
        // ADD-ONS
        //-------------------------

        // Next
        private void addOns_next_btn_Click(object sender, RoutedEventArgs e)
        {
            // Moves the add-on group forward one page. Any failure, such as a non-numeric Tag or a
            // panel not found by name, goes to the catch below, where it is logged and shown
            // instead of reaching the caller.
            try
            {
                // Getting tag (if the tab is hidden)
                int fittingAddOnItemButtons = Convert.ToInt32((sender as Button).Tag);

                // Incrementing page number
                extraItemsPageNumber[3]++;

                // Getting all customization add-ons 
                var selectedExtraItems = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 3).ToDictionary(to => to.Key, to => to.Value);

                // The page slice is Skip((page - 1) * n).Take(n), with n taken from the button's
                // Tag. For example, with n = 6 and the counter just raised to 2, it skips 6 and
                // takes the 7th to 12th add-ons; on the last page Take returns only what is left.
                var add_on_items = customization.categoryAddOns.Skip((extraItemsPageNumber[3] - 1) * fittingAddOnItemButtons).Take(fittingAddOnItemButtons).ToDictionary(to => to.Key, to => to.Value);

                // The panel is looked up by name under the customization panel each time rather
                // than kept in a field; if it isn't found, the Clear call below throws and the
                // catch handles it.
                var addOns_sp = UIHelper.FindChild<WrapPanel>(GetCustomizationSP(), "addOns_sp");

                // Cleaning stack panel
                addOns_sp.Children.Clear();

                // Clearing first and then drawing only the current slice keeps buttons from
                // earlier pages out of the panel. The type-3 entries already chosen are passed
                // along with the slice.
                DrawAddOnButtons(add_on_items, 150, addOns_sp, selectedExtraItems, fittingAddOnItemButtons);

                // Updating stack panel title
                var extra_addOns_title_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "extra_addOns_title_sp");
                var extra_addOns_lbl = UIHelper.FindChild<TextBlock>(extra_addOns_title_sp, "extra_addOns_lbl");
                // The title shows the counter after it has changed, e.g. "EXTRA AddOns (2/3)". The
                // total comes from extraItemsTotalPages[3], which this handler reads but never
                // sets.
                extra_addOns_lbl.Text = "EXTRA AddOns (" + extraItemsPageNumber[3] + "/" + extraItemsTotalPages[3] + ")";

                // Hands keyboard focus back to upc_txt so that further typed input goes there
                // rather than to the clicked paging button.
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                // The error is logged first, so it is recorded even while the modal message box
                // below is still open.
                LorroNia.Log.LogError(ex);
                // The dialog shows the full exception text, and its title carries the name of the
                // handler that failed, taken at run time through reflection.
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        //-------------------------
        // DEFAULT INGREDIENTS
        //-------------------------

        // Previous
        private void default_ingredients_previous_btn_Click(object sender, RoutedEventArgs e)
        {
            // Moves the default-ingredient group back one page. Unlike the add-on handlers, the
            // page size here is the shared customizationFittingButtons field, not a button Tag.
            try
            {
                // Decrementing page number
                extraItemsPageNumber[2]--;

                // Getting all customization quick_notes (default_ingredients)
                var selectedExtraItems = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 2).ToDictionary(to => to.Key, to => to.Value);

                // With customizationFittingButtons = 5 and the counter lowered to 1, the slice
                // skips 0 and takes the first five default ingredients.
                var default_ingredients_items = customization.itemDefaultIngredients.Skip((extraItemsPageNumber[2] - 1) * customizationFittingButtons).Take(customizationFittingButtons).ToList();

                var default_ingredients_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "default_ingredients_sp");

                // Cleaning stack panel
                default_ingredients_sp.Children.Clear();

                // The entries of type 2 already in the customization are handed to the draw method
                // together with the page slice.
                DrawDefaultIngredientsButtons(default_ingredients_items, 150, default_ingredients_sp, selectedExtraItems);

                // Updating stack panel title
                var default_ingredients_title_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "default_ingredients_title_sp");
                var default_ingredients_lbl = UIHelper.FindChild<TextBlock>(default_ingredients_title_sp, "default_ingredients_lbl");
                // The index 2 used for the page and total counters matches the extraItemType used
                // to filter the selection above.
                default_ingredients_lbl.Text = "Default Ingredients (" + extraItemsPageNumber[2] + "/" + extraItemsTotalPages[2] + ")";

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        //-------------------------
        // QUICK NOTES
        //-------------------------

        // Previous
        private void quick_notes_previous_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Getting tag (if the tab is hidden)
                int fittingExtraItemOptionButtons = Convert.ToInt32((sender as Button).Tag);

                // Decrementing page number
                extraItemsPageNumber[4]--;

                // Getting all customization quick_notes
                var selectedExtraItems = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 4).ToDictionary(to => to.Key, to => to.Value);

                // The slice uses customizationFittingButtons. The value read from the Tag into
                // fittingExtraItemOptionButtons does not take part in this calculation.
                var quick_notes_items = customization.itemQuickNotes.Skip((extraItemsPageNumber[4] - 1) * customizationFittingButtons).Take(customizationFittingButtons).ToList();

                var quick_notes_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "quick_notes_sp");

                // Cleaning stack panel
                quick_notes_sp.Children.Clear();

                // The panel's children are cleared just before this call, so only the quick notes
                // of the current page are drawn, with the type-4 selections passed along.
                DrawQuickNotesButtons(quick_notes_items, 150, quick_notes_sp, selectedExtraItems);

                // Updating stack panel title
                var notes_title_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "notes_title_sp");
                var notes_lbl = UIHelper.FindChild<TextBlock>(notes_title_sp, "notes_lbl");
                notes_lbl.Text = "Quick Notes (" + extraItemsPageNumber[4] + "/" + extraItemsTotalPages[4] + ")";

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        // PREVIOUS
        private void addOns_previous_btn_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors addOns_next_btn_Click but lowers extraItemsPageNumber[3]. The page size
            // again comes from the button's Tag, so both add-on paging buttons must carry the same
            // count for the slices to line up.
            try
            {
                // Getting tag (if the tab is hidden)
                int fittingAddOnItemButtons = Convert.ToInt32((sender as Button).Tag);

                // Decrementing page number
                extraItemsPageNumber[3]--;

                // Getting all customization add-ons 
                var selectedExtraItems = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 3).ToDictionary(to => to.Key, to => to.Value);

                // With n = 6 and the counter lowered from 3 to 2, this skips 6 and takes the 7th
                // to 12th add-ons, which is the same page the next button shows at page 2.
                var add_on_items = customization.categoryAddOns.Skip((extraItemsPageNumber[3] - 1) * fittingAddOnItemButtons).Take(fittingAddOnItemButtons).ToDictionary(to => to.Key, to => to.Value);

                var addOns_sp = UIHelper.FindChild<WrapPanel>(GetCustomizationSP(), "addOns_sp");

                // Cleaning stack panel
                addOns_sp.Children.Clear();

                // The add-on draw method, unlike the other groups' draw methods, also receives the
                // per-page count.
                DrawAddOnButtons(add_on_items, 150, addOns_sp, selectedExtraItems, fittingAddOnItemButtons);

                var extra_addOns_title_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "extra_addOns_title_sp");
                var extra_addOns_lbl = UIHelper.FindChild<TextBlock>(extra_addOns_title_sp, "extra_addOns_lbl");
                extra_addOns_lbl.Text = "EXTRA AddOns (" + extraItemsPageNumber[3] + "/" + extraItemsTotalPages[3] + ")";

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        //-------------------------
        // MAJOR SELECTION
        //-------------------------

        // Previous
        private void major_selection_previous_btn_Click(object sender, RoutedEventArgs e)
        {
            // Moves the major-selection group back one page, with customizationFittingButtons as
            // the page size.
            try
            {

                // Decrementing page number
                extraItemsPageNumber[1]--;

                // Getting all customization major selections
                var selectedExtraItems = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 1).ToDictionary(to => to.Key, to => to.Value);

                // With the counter at 2 and customizationFittingButtons = 4, the slice holds major
                // selections 5 to 8 of itemMajorSelections.
                var major_selection_items = customization.itemMajorSelections.Skip((extraItemsPageNumber[1] - 1) * customizationFittingButtons).Take(customizationFittingButtons).ToList();

                var major_selection_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "major_selection_sp");

                // Cleaning stack panel
                major_selection_sp.Children.Clear();

                DrawMajorSelectionButtons(major_selection_items, 150, major_selection_sp, selectedExtraItems);

                // Updating stack panel title
                var major_selection_title_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "major_selection_title_sp");
                var major_selections_lbl = UIHelper.FindChild<TextBlock>(major_selection_title_sp, "major_selections_lbl");
                // The title text uses the same 1-based counter that fed the slice above.
                major_selections_lbl.Text = "Major Selections (" + extraItemsPageNumber[1] + "/" + extraItemsTotalPages[1] + ")";

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        //-------------------------
        // MAJOR SELECTION
        //-------------------------

        private void customize_major_selection_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's Tag carries the major selection's description, and that text is
                // what identifies the entry in the customization.
                string description = (sender as Button).Tag.ToString();

                var selectedExtraItems = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 1).ToDictionary(to => to.Key, to => to.Value);

                // The click is checked against the current selection before anything is removed,
                // so that a second click on the chosen option can clear it.
                bool isSelectedAlready = selectedExtraItems.Where(extra => extra.Value.extraItemDescription == description).Count() > 0;

                // Major selection is single-choice: every existing type-1 entry is removed whether
                // or not the click will add a new one. The keys come from the filtered copy, so
                // changing the dictionary in the loop is allowed.
                foreach (long extraItemLineNbr in selectedExtraItems.Keys)
                {
                    customizationSortedDictionary.Remove(extraItemLineNbr);
                }

                // Deselecting all previous buttons
                UnselectAllMajorSelectionButtons();

                // A new entry is added only when the click was not on the current choice; clicking
                // the chosen option leaves the group empty and its buttons unselected.
                if (!isSelectedAlready)
                {
                    // Adding in new major selection
                    long key = selectedExtraItems.Count() > 0 ? selectedExtraItems.Keys.Max() + 1 : 1001;

                    // The key continues from the entries just removed: if the old choice sat at
                    // 1001, the new one gets 1002. With no earlier type-1 entry it starts at 1001.
                    customizationSortedDictionary.Add(key, new POSSPRO_Models.SnackExtraItem
                    {
                        extraItemType = 1,
                        extraItemLineNbr = customizationLineNbr,
                        extraItemDescription = description,
                    });

                    // Only the clicked button is highlighted again; the loop above has already
                    // cleared every other major-selection button in the panel.
                    SelectButton(sender as System.Windows.Controls.Button, 5);
                }

                // Updating sales line
                salesLines[customizationLineNbr].extraItems = customizationSortedDictionary;

                // The sales line takes the updated dictionary before the preview is redrawn from
                // that line.
                UpdateItemPreview(salesLines[customizationLineNbr], true);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Clears the highlight on add-on buttons. They sit in addOns_items_sp nested inside
        /// addOns_sp, so both panels are looked up.
        /// </summary>
        private void UnselectAllAddOnItemsButtons()
        {
            // Deselecting all previous buttons
            WrapPanel addOns_sp = UIHelper.FindChild<WrapPanel>(GetCustomizationSP(), "addOns_sp");
            WrapPanel addOns_items_sp = UIHelper.FindChild<WrapPanel>(addOns_sp, "addOns_items_sp");

            // Either lookup can return nothing when that part of the panel is not drawn, and then
            // the method does nothing.
            if (addOns_sp != null && addOns_items_sp != null)
            {
                foreach (UIElement element in addOns_items_sp.Children)
                {
                    if (element is Button)
                        UnselectButton((Button)element, 1);
                }
            }
        }
        /// <summary>
        /// Clears the highlight on the quick-note buttons, using 2, the same style number the
        /// quick-note buttons are handled with.
        /// </summary>
        private void UnselectAllQuickNotesButtons()
        {
            // Deselecting all previous buttons
            StackPanel quick_notes_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "quick_notes_sp");

            if (quick_notes_sp != null)
            {
                foreach (UIElement element in quick_notes_sp.Children)
                {
                    // The paging buttons share this panel with the note buttons, so they are
                    // excluded by name.
                    if (element is Button && (element as Button).Name != "quick_notes_previous_btn" && (element as Button).Name != "quick_notes_next_btn")
                        UnselectButton((Button)element, 2);
                }
            }
        }
        /// <summary>
        /// Marks every default-ingredient button on the current page as selected, skipping the
        /// group's previous and next buttons.
        /// </summary>
        private void SelectAllDefaultIngredientButtons()
        {
            // Selecting all buttons
            StackPanel default_ingredients_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "default_ingredients_sp");

            if (default_ingredients_sp != null)
            {
                foreach (UIElement element in default_ingredients_sp.Children)
                {
                    if (element is Button && (element as Button).Name != "default_ingredients_previous_btn" && (element as Button).Name != "default_ingredients_next_btn")
                        SelectButton((Button)element, 4);
                }
            }
        }
        /// <summary>
        /// Clears every major-selection button except the paging buttons.
        /// customize_major_selection_btn_Click calls it before highlighting the new choice.
        /// </summary>
        private void UnselectAllMajorSelectionButtons()
        {
            // Deselecting all buttons
            StackPanel major_selection_sp = UIHelper.FindChild<StackPanel>(GetCustomizationSP(), "major_selection_sp");

            if (major_selection_sp != null)
            {
                foreach (UIElement element in major_selection_sp.Children)
                {
                    if (element is Button && (element as Button).Name != "major_selection_previous_btn" && (element as Button).Name != "major_selection_next_btn")
                        UnselectButton((Button)element, 5);
                }
            }
        }

        /// <summary>
        /// Toggles one add-on on the line: a first click adds it and highlights the button, and a
        /// second click removes it and clears the highlight.
        /// </summary>
        private void customize_addOn_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string description = (sender as Button).Tag.ToString();

                // The add-on's code is the numeric form of its Tag. A non-numeric Tag throws here
                // and is reported by the catch, and a code that is not a key in
                // customizationAddOnItems throws further down.
                long extraItemCode = Convert.ToInt64(description);

                var selectedExtraItems = customizationSortedDictionary.Where(extra => extra.Value.extraItemType == 3).ToDictionary(to => to.Key, to => to.Value);

                // An entry of type 3 with the same description means the add-on is already on the
                // line, so this click removes it instead of adding it.
                if (selectedExtraItems.Where(extra => extra.Value.extraItemDescription == description).Count() == 0)
                {
                    // Adding in new add-on
                    long key = selectedExtraItems.Count() > 0 ? selectedExtraItems.Keys.Max() + 1 : 3001;

                    // The key is one above the highest add-on key, e.g. 3001 and 3002 give 3003;
                    // the first add-on gets 3001.
                    customizationSortedDictionary.Add(key, new POSSPRO_Models.SnackExtraItem
                    {
                        extraItemType = 3,
                        extraItemLineNbr = customizationLineNbr,
                        extraItemDescription = description,
                        extraItem = customizationAddOnItems[extraItemCode]
                    });
                    SelectButton(sender as System.Windows.Controls.Button, 1);
                }
                else
                {
                    // Removing add-on
                    customizationSortedDictionary.Remove(selectedExtraItems.Single(extra => extra.Value.extraItemDescription == description).Key);
                    // Single matches the entry by description and needs exactly one match, which
                    // holds as long as this handler is the only place that adds add-ons.
                    UnselectButton(sender as System.Windows.Controls.Button, 1);
                }
                // Updating sales line
                salesLines[customizationLineNbr].extraItems = customizationSortedDictionary;

                // Add and remove both end here, so the preview is redrawn from the line after
                // every toggle.
                UpdateItemPreview(salesLines[customizationLineNbr], true);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

}
}
