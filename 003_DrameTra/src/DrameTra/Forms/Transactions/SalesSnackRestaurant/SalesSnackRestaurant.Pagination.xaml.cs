/*
 * Builds and updates parts of the sales screen: the rows of the items preview, the add, subtract
 * and delete quantity handlers, and the category and item paging controls. The quantity handlers
 * edit salesLines first and then redraw through UpdateItemPreview or DeleteItemPreview. Category
 * and item panels are found by name with UIHelper.FindChild, so the names built here (such as
 * "category_sp_", "items_sp_" or "items_pagination_sp_" plus the category id) must match the names
 * given when the panels are created. Item page numbers are kept per category in two dictionaries,
 * one for the zoomed-in view and one for the full list, chosen by categoryZoomedIn. Each method
 * catches its own exceptions, logs them, shows them in a message box and returns a fallback value
 * where it must return one.
 */
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using POSSPRO_Verifone;
using ZALTEVIK;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
namespace DrameTra.Forms.Transactions.SalesSnackRestaurant
{
    /// <summary>
    /// Interaction logic for SalesSnackRestaurant.xaml
    /// </summary>
    public partial class SalesSnackRestaurant : System.Windows.Window
    {
        /// <summary>
        /// Appends the quantity column to a preview line's row. Its width is fixed at 1.5/10 of
        /// totalWidth, so a totalWidth of 400 gives a width of 60.
        /// </summary>
        private void DrawQtyTextBlock(POSSPRO_Models.SnackSalesLine sl, double totalWidth, StackPanel line_SP)
        {
            try
            {
                TextBlock qty_txt = new TextBlock();
                qty_txt.Width = 1.5 * totalWidth / 10;
                qty_txt.Foreground = Brushes.Black;
                qty_txt.FontWeight = FontWeights.UltraBold;
                qty_txt.FontSize = 15;
                // Shows the quantity followed by " X ", so a quantity of 2 reads "2 X ".
                qty_txt.Text = sl.qty.ToString() + " X ";
                qty_txt.TextWrapping = TextWrapping.Wrap;
                qty_txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                // The line number in the name gives each line's quantity block its own name.
                qty_txt.Name = "qty_txt_" + sl.lineNbr.ToString();
                line_SP.Children.Add(qty_txt);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Creates the horizontal container for one preview line but does not attach it; the caller
        /// adds it and fills it. On an exception an empty, unnamed panel is returned, so the caller
        /// still gets a panel and not null.
        /// </summary>
        private StackPanel DrawLineStackPanel(POSSPRO_Models.SnackSalesLine sl)
        {
            try
            {
                StackPanel line_SP = new StackPanel();
                line_SP.Orientation = Orientation.Horizontal;
                line_SP.Margin = new Thickness(5, 0, 5, 0);
                line_SP.Name = "line_sp_" + sl.lineNbr.ToString();
                return line_SP;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new StackPanel();
            }
        }

        /// <summary>
        /// Adds the heading text block to items_preview_grid; every call adds a further copy, so
        /// the grid should be cleared before it is called again.
        /// </summary>
        private void DrawItemsPreviewLabel()
        {
            try 
            {
                TextBlock txt = new TextBlock();
                txt.Margin = new Thickness(5, 0, 0, 5);
                txt.Text = "Items Preview";
                txt.Foreground = System.Windows.Media.Brushes.Black;
                txt.FontSize = 20;
                txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                txt.FontWeight = FontWeights.ExtraBold;
                txt.TextDecorations = TextDecorations.Underline;
                items_preview_grid.Children.Add(txt);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Raises by one the quantity of the line whose number is in the button's Tag. If
        /// delete_qty_btn_Click had marked the line removed with its type 4 marker extra, that
        /// marker is dropped so the line is active again. The preview row is then redrawn.
        /// </summary>
        private void add_qty_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Tag holds the salesLines key as text; a Tag that is missing or not numeric
                // throws, and the catch block handles it.
                string line_nbr = (sender as Button).Tag.ToString();
                long l_nbr = Convert.ToInt64(line_nbr);
                salesLines[l_nbr].qty++;
                // Only type 4 extras are copied into a separate dictionary, so the marker search
                // below looks at no other kind of extra.
                Dictionary<long, SnackExtraItem> toppingHolder = salesLines[l_nbr].extraItems
                    .Where(extra => extra.Value.extraItemType== 4)
                    .ToDictionary(to => to.Key, to => to.Value);
                // Only a line that carries the removal marker is changed. Single throws if there
                // is more than one marker, and delete_qty_btn_Click avoids this by adding a marker
                // only when none exists.
                if(toppingHolder.Where(extra=>extra.Value.extraItemDescription== "xxx Item Removed xxx").Count() > 0)
                {
                    long nextIndex = toppingHolder.Count() > 0 ? toppingHolder.Keys.Max() + 1 : 4001;
                    salesLines[l_nbr].extraItems.Remove(
                        toppingHolder.Single(extra => extra.Value.extraItemDescription == "xxx Item Removed xxx")
                        .Key);
                }
                UpdateItemPreview(salesLines[l_nbr], true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Lowers the quantity by one but never below 1. At quantity 1 nothing changes and no
        /// redraw happens, so a line can only be removed with the delete button.
        /// </summary>
        private void subtract_qty_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string line_nbr = (sender as Button).Tag.ToString();
                long l_nbr = Convert.ToInt64(line_nbr);
                double qty = salesLines[l_nbr].qty;
                if (qty > 1)
                {
                    salesLines[l_nbr].qty--;
                    UpdateItemPreview(salesLines[l_nbr], true);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Removes a line in one of two ways, chosen by salesMetaData["salesRestored"]. For a sale
        /// that was not restored, the line is dropped from salesLines and its preview row is
        /// deleted. For a restored sale, the line is kept with quantity 0 and a type 4 marker
        /// extra, so the removal stays on the line and can be undone by add_qty_btn_Click.
        /// </summary>
        private void delete_qty_btn_Click(object sender, RoutedEventArgs e)
        {
            try 
            {
                string line_nbr = (sender as Button).Tag.ToString();
                long l_nbr = Convert.ToInt64(line_nbr);
                // salesMetaData must hold a bool under "salesRestored"; if the key is missing or
                // the value is another type, the code throws.
                if (!(bool)salesMetaData["salesRestored"])
                {
                    salesLines.Remove(l_nbr);
                    DeleteItemPreview(l_nbr);
                }
                else
                {
                    salesLines[l_nbr].qty = 0;
                    Dictionary<long, SnackExtraItem> toppingHolder = salesLines[l_nbr].extraItems
                    .Where(extra => extra.Value.extraItemType == 4)
                    .ToDictionary(to => to.Key, to => to.Value);
                    // A marker is added only if none exists yet, so pressing delete twice still
                    // leaves one marker. add_qty_btn_Click relies on this when it calls Single.
                    if (toppingHolder.Where(extra => extra.Value.extraItemDescription == "xxx Item Removed xxx").Count() == 0)
                    {
                        // The new marker key is one above the largest type 4 key, or 4001 if there
                        // is none; existing keys 4001 and 4002 give 4003.
                        long nextIndex = toppingHolder.Count() > 0 ? toppingHolder.Keys.Max() + 1 : 4001;
                        salesLines[l_nbr].extraItems.Add(nextIndex, new SnackExtraItem
                        {
                            extraItemType = 4,
                            extraItemLineNbr = l_nbr,
                            extraItemDescription = "xxx Item Removed xxx"
                        });
                    }
                    UpdateItemPreview(salesLines[l_nbr], true);
                }
                // If the deleted line is the one being customized, the customization panel is
                // closed too.
                if (l_nbr == this.customizationLineNbr)
                    CloseCustomizationStackPanel();
                // salesModified ends up true only for a restored sale; for a sale that was not
                // restored it is reset to false.
                salesMetaData["salesModified"] = (bool)salesMetaData["salesRestored"] ? true : false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Builds the display text of an extra from its type. Type 1 puts "---" before the
        /// description, type 2 puts "---NO " before it, and type 3 puts "--- " before the linked
        /// item's name instead of the description. Any other type, including the type 4 removal
        /// marker, shows the description as it is. For example, type 2 with the description Onions
        /// gives "---NO Onions".
        /// </summary>
        private string GetTextPrefix(POSSPRO_Models.SnackExtraItem extra)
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
                    // A type 3 extra with no extraItem throws here, and the catch returns an empty
                    // string.
                    return "--- " + extra.extraItem.name;
                }
                return extra.extraItemDescription;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return String.Empty;
            }
        }
        /// <summary>
        /// Moves the category's item page forward by one and redraws that category's items. The
        /// counter is changed before PopulateItems is called. ShowItemsPagination disables this
        /// button on the last page, which keeps the counter within range.
        /// </summary>
        private void items_pagination_next_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {   
                string tag = (sender as Button).Tag.ToString();
                int categoryId = Convert.ToInt32(tag);
                // Picks the counter dictionary for the current view; the category id must already
                // be a key in it, or the lookup throws.
                Dictionary<int, int> catPageNumber = categoryZoomedIn ? itemsPageNumberZoomedIn : itemsPageNumber;
                catPageNumber[categoryId] = catPageNumber[categoryId] + 1;
                WrapPanel items_sp = this.GetItemsSP(categoryId);
                StackPanel items_pagination_sp = this.GetItemsPaginationSP(categoryId);
                // If either panel is not found, the counter still changes but nothing is redrawn.
                if(items_sp != null && items_pagination_sp != null)
                {
                    this.PopulateItems(ref items_sp, ref items_pagination_sp, categoryId, categoryZoomedIn);
                }
                // Focus goes back to upc_txt after each page change, so keyboard input keeps going
                // to that box.
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Mirrors the next handler but steps the page back by one; ShowItemsPagination disables
        /// this button on page 1.
        /// </summary>
        private void items_pagination_previous_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string tag = (sender as Button).Tag.ToString();
                int categoryId = Convert.ToInt32(tag);
                Dictionary<int, int> catPageNumber = categoryZoomedIn ? itemsPageNumberZoomedIn : itemsPageNumber;
                catPageNumber[categoryId] = catPageNumber[categoryId] - 1;
                WrapPanel items_sp = this.GetItemsSP(categoryId);
                StackPanel items_pagination_sp = this.GetItemsPaginationSP(categoryId);
                if (items_sp != null && items_pagination_sp != null)
                {
                    this.PopulateItems(ref items_sp, ref items_pagination_sp, categoryId, categoryZoomedIn);
                }
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Leaves the zoomed-in view. The flag is cleared before PopulateCategories runs, and 0 is
        /// passed as the category id, as the category paging handlers below also pass it.
        /// </summary>
        private void category_back_button_Click(object sender, RoutedEventArgs e)
        {
            try 
            {
                this.categoryZoomedIn = false;
                int totalPages = SalesSnackResaurant.GetTotalCategoriesPages(this.categories_main_grid.ActualWidth);
                this.PopulateCategories(0);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name); 
            }
        }

        /// <summary>
        /// Zooms into the category whose id is in the button's Tag. The flag is set first, the
        /// categories are redrawn for that id, and then that category's items are drawn with true,
        /// so the page counter in itemsPageNumberZoomedIn is used.
        /// </summary>
        private void category_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.categoryZoomedIn = true;
                string tag = (sender as Button).Tag.ToString();
                int categoryId = Convert.ToInt32(tag);
                this.PopulateCategories(categoryId);
                // The panels are looked up after PopulateCategories, so the search runs on the
                // tree as that call left it.
                WrapPanel items_sp = this.GetItemsSP(categoryId);
                StackPanel items_pagination_sp = this.GetItemsPaginationSP(categoryId);
                if (items_sp != null && items_pagination_sp != null)
                {
                    this.PopulateItems(ref items_sp, ref items_pagination_sp, categoryId, true);
                }
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Searches categories_main_grid by name; on an exception it returns null.
        /// </summary>
        private StackPanel GetCustomizationSP()
        {
            try 
            {
                return EVBEVEL.UIHelper.FindChild<StackPanel>(this.categories_main_grid, "customization_sp");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Looks up the category paging strip by the name that ShowCategoriesPagination gives it.
        /// </summary>
        private StackPanel GetCategoryPaginationSP()
        {
            try
            {
                return EVBEVEL.UIHelper.FindChild<StackPanel>(this.categories_main_grid, "category_pagination_sp");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Does the lookup in two steps: first the category's StackPanel "category_sp_&lt;id&gt;"
        /// inside categories_main_sp, then the WrapPanel "items_sp_&lt;id&gt;" inside that panel.
        /// Id 7, for example, looks for category_sp_7 and then items_sp_7. Returns null if the
        /// first lookup gives null.
        /// </summary>
        private WrapPanel GetItemsSP(int categoryId)
        {
            try
            {
                WrapPanel items_main_sp = null;
                StackPanel categorySP = EVBEVEL.UIHelper.FindChild<StackPanel>(this.categories_main_sp, "category_sp_" + categoryId.ToString());
                if (categorySP != null)
                {
                    items_main_sp = EVBEVEL.UIHelper.FindChild<WrapPanel>(categorySP, "items_sp_" + categoryId.ToString());
                }
                return items_main_sp;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Uses the same two-step lookup as GetItemsSP, but the second step looks for the
        /// StackPanel "items_pagination_sp_&lt;id&gt;".
        /// </summary>
        private StackPanel GetItemsPaginationSP(int categoryId)
        {
            try
            {
                StackPanel items_pagination_sp = null;
                StackPanel categorySP = EVBEVEL.UIHelper.FindChild<StackPanel>(this.categories_main_sp, "category_sp_" + categoryId.ToString());
                if (categorySP != null)
                {
                    items_pagination_sp = EVBEVEL.UIHelper.FindChild<StackPanel>(categorySP, "items_pagination_sp_" + categoryId.ToString());
                }
                return items_pagination_sp;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the category paging strip. The current strip is removed first, so repeated
        /// calls do not leave an old strip behind. A new strip is added only when there is more
        /// than one page, and categoryPaginateExisted records whether one is showing.
        /// </summary>
        private void ShowCategoriesPagination(int totalPages)
        {
            try
            {
                this.categories_main_grid.Children.Remove(this.GetCategoryPaginationSP());
                if (totalPages > 1)
                {
                    this.categoryPaginateExisted = true;
                    StackPanel pagination_sp = new StackPanel();
                    pagination_sp.Orientation = Orientation.Horizontal;
                    pagination_sp.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#FF79b4a5");
                    pagination_sp.Opacity = 0.8;
                    pagination_sp.Height = 70;
                    pagination_sp.Width = this.categories_main_sp.Width;
                    // GetCategoryPaginationSP searches for this name, so the two must stay the
                    // same.
                    pagination_sp.Name = "category_pagination_sp";
                    this.AddCategoryPaginationElements(ref pagination_sp, totalPages);
                    // Dock only takes effect if categories_main_grid is a DockPanel. A DockPanel
                    // docks its children in order, so inserting at index 0 lets the strip take the
                    // bottom edge before the other children are laid out.
                    DockPanel.SetDock(pagination_sp, Dock.Bottom);
                    this.categories_main_grid.Children.Insert(0, pagination_sp);
                }
                else
                {
                    this.categoryPaginateExisted = false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Updates a category's item paging strip. The label shows "page / total", such as "2 / 5".
        /// With one page or fewer, the whole strip is disabled and faded to 0.2 opacity. Otherwise
        /// next is enabled only below the last page and previous only above page 1, so page 5 of 5
        /// leaves only previous enabled. zoomedId chooses which counter dictionary is read.
        /// </summary>
        private void ShowItemsPagination(int categoryId, StackPanel itemsPaginationSP, int totalPages, bool zoomedId)
        {
            try 
            {
                Dictionary<int, int> catPageNumber = zoomedId ? itemsPageNumberZoomedIn : itemsPageNumber;
                // The label and both buttons must be named with the category id at the end. If a
                // lookup returns null, setting its property throws and the catch block runs.
                EVBEVEL.UIHelper.FindChild<TextBlock>(itemsPaginationSP, "item_pagination_lbl_" + categoryId.ToString()).Text = catPageNumber[categoryId].ToString() + " / " + totalPages.ToString();
                if (totalPages <= 1)
                {
                    itemsPaginationSP.IsEnabled = false;
                    itemsPaginationSP.Opacity = 0.2;
                }
                else
                {
                    itemsPaginationSP.IsEnabled = true;
                    itemsPaginationSP.Opacity = 0.8;
                    EVBEVEL.UIHelper.FindChild<Button>(itemsPaginationSP, "item_pagination_next_btn_" + categoryId.ToString()).IsEnabled = catPageNumber[categoryId] < totalPages ? true : false;
                    EVBEVEL.UIHelper.FindChild<Button>(itemsPaginationSP, "item_pagination_previous_btn_" + categoryId.ToString()).IsEnabled = catPageNumber[categoryId] > 1 ? true : false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Picks one of a fixed set of colors from i, in a cycle of 15. Multiples of 15, including
        /// 0, take the first branch, and other values choose a case from the remainder of i divided
        /// by 15. With lightColor, the same RGB is used with alpha 187 instead of 255, so the brush
        /// is partly transparent.
        /// </summary>
        private System.Windows.Media.SolidColorBrush GetCategoryBackgroundColor(int i, bool lightColor = false)
        {
            try
            {
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush();
                // modulo equals its rounded value only when i is a multiple of 15; for example, 30
                // gives 2.0.
                double modulo = i / 15.0;
                if (modulo == Convert.ToInt64(modulo))
                {
                    brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 217, 189, 52)) : new SolidColorBrush(Color.FromArgb(255, 217, 189, 52));
                }
                else
                {
                    // r gets the remainder back from the fractional part. With i = 17, 17/15 ≈
                    // 1.133, the fraction is ≈ 0.133, and times 15 that gives ≈ 2, so case 2.
                    // Floor rounds down for negative i, so i = -1 gives a fraction of ≈ 0.933 and
                    // case 14.
                    double r = 15.0 * (modulo - Math.Floor(modulo));
                    // Convert.ToInt64 rounds to the nearest whole number, which absorbs small
                    // floating-point error in r, such as 1.9999999 becoming 2.
                    switch (Convert.ToInt64(r))
                    {
                        case 1:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 186, 64, 64)) : new SolidColorBrush(Color.FromArgb(255, 186, 64, 64));
                            break;
                        case 2:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 186, 137, 64)) : new SolidColorBrush(Color.FromArgb(255, 186, 137, 64));
                            break;
                        case 3:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 162, 186, 64)) : new SolidColorBrush(Color.FromArgb(255, 162, 186, 64));
                            break;
                        case 4:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 64, 186, 100)) : new SolidColorBrush(Color.FromArgb(255, 64, 186, 100));
                            break;
                        case 5:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 64, 162, 186)) : new SolidColorBrush(Color.FromArgb(255, 64, 162, 186));
                            break;
                        case 6:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 44, 50, 133)) : new SolidColorBrush(Color.FromArgb(255, 44, 50, 133));
                            break;
                        case 7:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 133, 105, 200)) : new SolidColorBrush(Color.FromArgb(255, 133, 105, 200));
                            break;
                        case 8:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 186, 64, 149)) : new SolidColorBrush(Color.FromArgb(255, 186, 64, 149));
                            break;
                        case 9:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 148, 74, 79)) : new SolidColorBrush(Color.FromArgb(255, 148, 74, 79));
                            break;
                        case 10:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 72, 148, 168)) : new SolidColorBrush(Color.FromArgb(255, 72, 148, 168));
                            break;
                        case 11:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 156, 121, 121)) : new SolidColorBrush(Color.FromArgb(255, 156, 121, 121));
                            break;
                        case 12:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 72, 168, 133)) : new SolidColorBrush(Color.FromArgb(255, 72, 168, 133));
                            break;
                        case 13:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 133, 44, 97)) : new SolidColorBrush(Color.FromArgb(255, 133, 44, 97));
                            break;
                        case 14:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 217, 129, 52)) : new SolidColorBrush(Color.FromArgb(255, 217, 129, 52));
                            break;
                        case 15:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 217, 189, 52)) : new SolidColorBrush(Color.FromArgb(255, 217, 189, 52));
                            break;
                        default:
                            brush = lightColor ? new SolidColorBrush(Color.FromArgb(187, 164, 164, 164)) : new SolidColorBrush(Color.FromArgb(255, 164, 164, 164));
                            break;
                    }
                }
                return brush;
            } catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                // On an exception a fixed fallback color is returned, so the caller still gets a
                // brush.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 136, 185));
            }
        }

        /// <summary>
        /// Closes the window through CloseForm.
        /// </summary>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CloseForm();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Steps the category page back by one, stores the new value through
        /// SetCategoriesPageNumber, and then redraws the full category list with id 0.
        /// </summary>
        private void previous_category_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.categoriesPageNumber = this.categoriesPageNumber - 1;
                this.SetCategoriesPageNumber(this.categoriesPageNumber);
                this.PopulateCategories(0);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Does the same as the previous handler, but one page forward.
        /// </summary>
        private void next_category_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.categoriesPageNumber = this.categoriesPageNumber + 1;
                this.SetCategoriesPageNumber(this.categoriesPageNumber);
                this.PopulateCategories(0);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
