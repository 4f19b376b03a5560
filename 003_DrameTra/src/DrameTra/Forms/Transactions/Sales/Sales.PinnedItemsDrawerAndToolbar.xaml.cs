/*
 * Runs the sales window's pinned-items drawer, several toolbar buttons and the opening of the cash
 * drawer. The pinned-item edit, reorder and category-removal toggles each flip a mode flag and
 * redraw the items or categories through DrawPinnedItems and DrawPinnedItemCategories; the edit
 * and reorder toggles each clear the other's flag. AnimatePinnedItems resizes and moves the data
 * grid, totals panel, input boxes and drawer in one 220 ms storyboard. It runs again on every
 * window resize and when the drawer is closed, as PinnedItemsAllowed and PinnedItemsExpanded
 * direct. The drawer button checks a permission or a stored password before it logs and fires the
 * drawer, and the payment buttons reset the pinned items before they open the payment form with a
 * mode kept in a flash variable. Every handler logs and shows any exception, and the handlers that
 * disable their own button enable it again in the catch block.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Windows.Documents;
using LorroNia;
using SolleRia;
using POSSPRO_Models;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media.Animation;
using System.Windows.Media;
using EVBEVEL;

namespace DrameTra.Forms.Transactions.Sales
{
    public partial class Sales : Window
    {
  
        /// <summary>
        /// Toggles edit mode for the pinned items of the category held in the "pinnedItemsCategory"
        /// session variable. The remove and reorder flags are cleared first, so only one mode is
        /// active. The last DrawPinnedItems argument is true only when edit mode is being switched
        /// on, and a second click redraws with every flag false and leaves edit mode.
        /// </summary>
        private void EditPinnedItem(object sender, RoutedEventArgs e)
        {
            try
            {
                PinnedItemsMarkedToBeRemoved = false;
                PinnedItemsMarkedToBeReordered = false;
                if (PinnedItemsMarkedToBeEdited)
                {
                    DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"), false, false, false, false);
                    PinnedItemsMarkedToBeEdited = false;
                }
                else
                {
                    DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"), false, false, false, true);
                    PinnedItemsMarkedToBeEdited = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                // Errors are logged, then shown in a dialog whose title carries the current
                // method's name.
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Works the same way as EditPinnedItem, for reorder mode: the edit and remove flags are
        /// cleared, and DrawPinnedItems gets its third argument true only when reorder mode is
        /// being entered. Example: two clicks in a row draw reorder mode and then the plain view,
        /// and leave PinnedItemsMarkedToBeReordered false.
        /// </summary>
        private void ReorderPinnedItem(object sender, RoutedEventArgs e)
        {
            try
            {
                PinnedItemsMarkedToBeEdited = false;
                PinnedItemsMarkedToBeRemoved = false;
                if (PinnedItemsMarkedToBeReordered)
                {
                    DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"), false, false, false, false);
                    PinnedItemsMarkedToBeReordered = false;
                }
                else
                {
                    DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"), false, true, false, false);
                    PinnedItemsMarkedToBeReordered = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Toggles removal mode for the pinned item categories. DrawPinnedItemCategories gets true
        /// when the mode is entered and false when it is left, and the flag is flipped only after
        /// that redraw has finished.
        /// </summary>
        private async void RemovePinnedItemCategory(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PinnedItemsCategoriesMarkedToBeRemoved)
                {
                    // Task.Run hands the call to a pool thread, which marshals it straight back to
                    // the UI thread with Dispatcher.Invoke, so the drawing itself still runs on
                    // the UI thread. Awaiting the task returns the handler to the dispatcher,
                    // which frees the UI thread to run that Invoke. The continuation resumes on
                    // the UI thread, so the flag change and the grid clear below also run there.
                    await Task.Run(() => Application.Current.Dispatcher.Invoke(() =>
                    {
                        DrawPinnedItemCategories(false);
                    }));
                    PinnedItemsCategoriesMarkedToBeRemoved = false;
                }
                else
                {
                    await Task.Run(() => Application.Current.Dispatcher.Invoke(() =>
                    {
                        DrawPinnedItemCategories(true);
                    }));
                    PinnedItemsCategoriesMarkedToBeRemoved = true;
                }

                // The item buttons are cleared in both directions, so after any category-mode
                // toggle no items are shown until a category is drawn again.
                pinned_items_grid.Children.Clear();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Lays out the pinned-items drawer and the controls beside it, either expanded (true) or
        /// collapsed (false). Some sizes are set at once, while widths and margins move through one
        /// storyboard of animations that all start together and last 220 ms. Example with
        /// ActualWidth 1920: expanding animates the drawer to 1220 and the data grid to 615, and
        /// collapsing animates the drawer to 60 and the grid to 1774.
        /// </summary>
        private void AnimatePinnedItems(bool expand)
        {     
            try
            {
                // Left alignment keeps the grid and the notice panel anchored on the left while
                // their widths animate.
                SalesDataGrid.HorizontalAlignment = HorizontalAlignment.Left;
                notice_panel.HorizontalAlignment = HorizontalAlignment.Left;

                // When expanding, the grid gets a minimum width of 500 and the header label
                // switches to the categories title.
                if (expand)
                {
                    SalesDataGrid.MinWidth = 500;
                    category_name_lbl.Text = "Pinned Items Categories";
                    
                } else
                {
                    // Collapsing zeroes the heights of both lists and of their borders, so the
                    // 60-wide strip shows none of their content.
                    categories_grid_brd.Height = 0;
                    categories_scroll_view.Height = 0;

                    pinned_items_grid_brd.Height = 0;
                    pinned_items_scroll_view.Height = 0;
                }

                // The drawer's close button and its icon are made visible in both states.
                CloseSliderItemIconPinned.Opacity = 1;
                close_menu_items_btn_pinned.Height = 40;

                DoubleAnimation animationCloseMenuItemsPinned = new DoubleAnimation();
                Storyboard.SetTargetName(animationCloseMenuItemsPinned, "SliderItemsGridPinnedItems");
                // Border.WidthProperty is the FrameworkElement.WidthProperty that Border inherits,
                // so the same path also works for the grid, panels and text boxes targeted below.
                Storyboard.SetTargetProperty(animationCloseMenuItemsPinned, new PropertyPath(Border.WidthProperty));
                // Expanded, the drawer takes all but 700 units of the window width; collapsed, it
                // shrinks to a 60-wide strip. No From is set, so the animation starts from the
                // property's current value and a resize continues from wherever the last run
                // ended.
                animationCloseMenuItemsPinned.To = expand ? ActualWidth - 700 : 60;
                animationCloseMenuItemsPinned.BeginTime = TimeSpan.FromMilliseconds(0);
                animationCloseMenuItemsPinned.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                // Expanded, the stack panel is 60 narrower than the grid that holds it; collapsed,
                // both are fixed at 300. Example: ActualWidth 1920 gives 1160 and 1220.
                right_menu_stackpnl_pinned_items.Width = expand ? ActualWidth - 700 - 60 : 300;
                right_menu_grid_pinned_items.Width = expand ? ActualWidth - 700 : 300;

                DoubleAnimation animationTotals = new DoubleAnimation();
                Storyboard.SetTargetName(animationTotals, "totals_panel_right");
                Storyboard.SetTargetProperty(animationTotals, new PropertyPath(Border.WidthProperty));
                animationTotals.From = totals_panel_right.ActualWidth;
                // The totals panel's target is ActualWidth minus 760 in both states, and its right
                // margin of 60 matches the width of the collapsed strip.
                animationTotals.To = ActualWidth - 700 - 60;
                totals_panel_right.Margin = new Thickness(0, 0, 60, 0);         
                animationTotals.BeginTime = TimeSpan.FromMilliseconds(0);
                animationTotals.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                DoubleAnimation animationDG = new DoubleAnimation();
                Storyboard.SetTargetName(animationDG, "SalesDataGrid");
                Storyboard.SetTargetProperty(animationDG, new PropertyPath(Border.WidthProperty));
                animationDG.From = SalesDataGrid.ActualWidth;
                // Expanded, the grid takes the 615-wide space to the left of the drawer;
                // collapsed, it spans the window minus 146, so 1920 gives 1774.
                animationDG.To = expand ? 615 : ActualWidth - 146;
                animationDG.BeginTime = TimeSpan.FromMilliseconds(0);
                animationDG.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                // The chained assignment gives all four secondary containers the main container's
                // current rendered height.
                datagrid_container_5.Height = datagrid_container_4.Height = datagrid_container_3.Height = datagrid_container_2.Height = datagrid_container.ActualHeight;
                // The grid height is the container height minus the notice panel, fixed gaps of
                // 10, 60 and 5, and any extra dual-pricing height. Example: a container of 800, a
                // notice panel of 100 and no extra height give 625.
                SalesDataGrid.Height = datagrid_container.ActualHeight - notice_panel.ActualHeight - 10 - 60 - 5 - dualPricingExtraHeight;

                DoubleAnimation animationDGPanel = new DoubleAnimation();
                Storyboard.SetTargetName(animationDGPanel, "notice_panel");
                Storyboard.SetTargetProperty(animationDGPanel, new PropertyPath(Border.WidthProperty));
                animationDGPanel.From = notice_panel.ActualWidth;
                // Collapsed, the notice panel spans the window minus 70, which is 76 wider than
                // the grid's collapsed width; expanded, it matches the grid's 615.
                animationDGPanel.To = expand ? 615 : ActualWidth - 70;
                animationDGPanel.BeginTime = TimeSpan.FromMilliseconds(0);
                animationDGPanel.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                DoubleAnimation animationCustomer = new DoubleAnimation();
                Storyboard.SetTargetName(animationCustomer, "customer_txt");
                Storyboard.SetTargetProperty(animationCustomer, new PropertyPath(Border.WidthProperty));
                animationCustomer.From = customer_txt.ActualWidth;
                // The customer and UPC boxes narrow from 305 to 190 when the drawer opens, and the
                // loyalty and legal age boxes narrow from 217 to 190.
                animationCustomer.To = expand ? 190 : 305;
                animationCustomer.BeginTime = TimeSpan.FromMilliseconds(0);
                animationCustomer.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                client_autocomplete_brd.Width = 500;

                DoubleAnimation animationUPC = new DoubleAnimation();
                Storyboard.SetTargetName(animationUPC, "upc_txt");
                Storyboard.SetTargetProperty(animationUPC, new PropertyPath(Border.WidthProperty));
                animationUPC.From = upc_txt.ActualWidth;
                animationUPC.To = expand ? 190 : 305;
                animationUPC.BeginTime = TimeSpan.FromMilliseconds(0);
                animationUPC.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                DoubleAnimation animationLoyalty = new DoubleAnimation();
                Storyboard.SetTargetName(animationLoyalty, "loyalty_card_number_txt");
                Storyboard.SetTargetProperty(animationLoyalty, new PropertyPath(Border.WidthProperty));
                animationLoyalty.From = loyalty_card_number_txt.ActualWidth;
                animationLoyalty.To = expand ? 190 : 217;
                animationLoyalty.BeginTime = TimeSpan.FromMilliseconds(0);
                animationLoyalty.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                DoubleAnimation animationLegalAge = new DoubleAnimation();
                Storyboard.SetTargetName(animationLegalAge, "legal_age_txt");
                Storyboard.SetTargetProperty(animationLegalAge, new PropertyPath(Border.WidthProperty));
                animationLegalAge.From = legal_age_txt.ActualWidth;
                animationLegalAge.To = expand ? 190 : 217;
                animationLegalAge.BeginTime = TimeSpan.FromMilliseconds(0);
                animationLegalAge.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                ThicknessAnimation animationLoyalty_lbl_margin = new ThicknessAnimation();
                Storyboard.SetTargetName(animationLoyalty_lbl_margin, "loyalty_card_number_lbl");
                Storyboard.SetTargetProperty(animationLoyalty_lbl_margin, new PropertyPath(Border.MarginProperty));
                // The four margin animations move the loyalty and legal age labels and boxes 95
                // units left when expanding (400 to 305, 520 to 425), and the legal age row stays
                // 31 below the loyalty row.
                animationLoyalty_lbl_margin.To = expand ? new Thickness(305, 0, 0, 0) : new Thickness(400, 0, 0, 0);
                animationLoyalty_lbl_margin.BeginTime = TimeSpan.FromMilliseconds(0);
                animationLoyalty_lbl_margin.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                ThicknessAnimation animationLoyalty_txt_margin = new ThicknessAnimation();
                Storyboard.SetTargetName(animationLoyalty_txt_margin, "loyalty_card_number_txt");
                Storyboard.SetTargetProperty(animationLoyalty_txt_margin, new PropertyPath(Border.MarginProperty));
                animationLoyalty_txt_margin.To = expand ? new Thickness(425, 0, 0, 0) : new Thickness(520, 0, 0, 0);
                animationLoyalty_txt_margin.BeginTime = TimeSpan.FromMilliseconds(0);
                animationLoyalty_txt_margin.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                ThicknessAnimation animationLegalAge_lbl_margin = new ThicknessAnimation();
                Storyboard.SetTargetName(animationLegalAge_lbl_margin, "legal_age_lbl");
                Storyboard.SetTargetProperty(animationLegalAge_lbl_margin, new PropertyPath(Border.MarginProperty));
                animationLegalAge_lbl_margin.To = expand ? new Thickness(305, 31, 0, 0) : new Thickness(400, 31, 0, 0);
                animationLegalAge_lbl_margin.BeginTime = TimeSpan.FromMilliseconds(0);
                animationLegalAge_lbl_margin.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                ThicknessAnimation animationLegalAge_txt_margin = new ThicknessAnimation();
                Storyboard.SetTargetName(animationLegalAge_txt_margin, "legal_age_txt");
                Storyboard.SetTargetProperty(animationLegalAge_txt_margin, new PropertyPath(Border.MarginProperty));
                animationLegalAge_txt_margin.To = expand ? new Thickness(425, 31, 0, 0) : new Thickness(520, 31, 0, 0);
                animationLegalAge_txt_margin.BeginTime = TimeSpan.FromMilliseconds(0);
                animationLegalAge_txt_margin.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                // The chained assignment makes every toolbar label fully opaque in both states.
                search_items_lbl.Opacity = gift_card_sales_lbl.Opacity = gasoline_sales_lbl.Opacity = lottery_sales_lbl.Opacity = lottery_payout_lbl.Opacity = scratch_ticket_payout_lbl.Opacity = nonscannable_item_lbl.Opacity = change_user_lbl.Opacity = 1;

                Storyboard animationStoryboard = new Storyboard();
                animationStoryboard.Children.Add(animationCloseMenuItemsPinned);
                animationStoryboard.Children.Add(animationDG);
                animationStoryboard.Children.Add(animationTotals);
                animationStoryboard.Children.Add(animationCustomer);
                animationStoryboard.Children.Add(animationUPC);
                animationStoryboard.Children.Add(animationLoyalty);
                animationStoryboard.Children.Add(animationDGPanel);
                animationStoryboard.Children.Add(animationLoyalty_lbl_margin);
                animationStoryboard.Children.Add(animationLoyalty_txt_margin);
                animationStoryboard.Children.Add(animationLegalAge_lbl_margin);
                animationStoryboard.Children.Add(animationLegalAge_txt_margin);
                animationStoryboard.Children.Add(animationLegalAge);
                // Begin with pinned_items_btn resolves the target names in that element's name
                // scope, so each name used above must exist there, or Begin throws. The default
                // FillBehavior holds the end values, so the animated widths and margins stay in
                // force after the 220 ms and override later local values on those same properties.
                animationStoryboard.Begin(pinned_items_btn);

                // The item information panel changes size at once, with no animation: 250 while
                // the drawer is open and 500 otherwise.
                item_information.Width = expand ? 250 : 500;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        /// <summary>
        /// Lays out the drawer again on each size change once the window has loaded, because most
        /// of the target widths are computed from ActualWidth. The drawer is laid out expanded only
        /// when pinned items are allowed and marked expanded; otherwise it is collapsed and the
        /// category scroll view height is zeroed again. The steps are awaited one after another, so
        /// AnimateCloseSliders runs after AnimatePinnedItems.
        /// </summary>
        private async void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (windowLoaded)
                {
                    // Focus goes back to the UPC box after every resize.
                    upc_txt.Focus();

                    if (PinnedItemsAllowed && PinnedItemsExpanded)
                    {
                        await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimatePinnedItems(true)));
                        await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                    }    
                    else
                    {                   
                        await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimatePinnedItems(false)));
                        await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                        categories_scroll_view.Height = 0;
                    }
                        
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Closes the drawer. PinnedItemsExpanded is cleared before the animation, so a later
        /// resize keeps the drawer collapsed. After the collapse and the slider close, the items
        /// menu's open button and icon are shown and its close button and icon are hidden.
        /// </summary>
        private async void close_menu_items_btn_pinned_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                upc_txt.Focus();

                PinnedItemsExpanded = false;
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimatePinnedItems(false)));
                await Task.Run(() => Application.Current.Dispatcher.Invoke(() => AnimateCloseSliders()));
                open_menu_items_btn.Height = 40;
                OpenSliderItemsIcon.Opacity = 1;
                close_menu_items_btn.Height = 0;
                CloseSliderItemIcon.Opacity = 0;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Opens the cash drawer. The button disables itself while the handler runs, and the
        /// IsEnabled check ignores calls made while it is disabled; each return path and the catch
        /// block enable it again. Users with the skip permission open the drawer at once; the
        /// others must enter the password stored in the OpenDrawerPassword preference and then a
        /// reason.
        /// </summary>
        private void open_drawer_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (open_drawer_btn.IsEnabled)
                {
                    open_drawer_btn.IsEnabled = false;
                    //Open Drawer
                    //Has Permission to open drawer ? 
                    bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "sales", "skip_password_and_reason_to_open_drawer");
                    if (hasPermission)
                    {
                        LogOpenCashDrawer();
                        OpenCashDrawer();
                    }
                    else
                    {
                        string passwordForOpenDrawer = preferences["OpenDrawerPassword"].preferenceValue;

                        // An empty stored password stops the drawer for everyone without the
                        // permission, rather than letting an empty input match.
                        if (string.IsNullOrEmpty(passwordForOpenDrawer))
                        {
                            POSSPRO_Notifications.Message.Notify("Open Drawer Password Not Set. Please contact your system administrator", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                            open_drawer_btn.IsEnabled = true;
                            return;
                        }

                        // The typed password is read from the InputPassword flash variable right
                        // after the form call, so the comparison sees whatever the password form
                        // stored by the time OpenForm returns. An empty input never matches.
                        UIFormsHelper.OpenForm("DrameTra.Forms.PasswordInputBox.PasswordInputBox", this, false, true);

                        string inputPassword = LorroNia.Session.GetFlashVariable("InputPassword");

                        if (!string.IsNullOrEmpty(inputPassword) && inputPassword == passwordForOpenDrawer)
                        {
                            // Both labels of the description form are set before it opens so that
                            // it asks for a reason; LogOpenCashDrawer then reads the entered text
                            // from the FilledDescription flash variable.
                            LorroNia.Session.SetFlashVariable("InputDescriptionLabel", "Fill Reason for Opening Drawer");
                            LorroNia.Session.SetFlashVariable("InputDescriptionMainLabel", "Fill Reason for Opening Drawer");

                            UIFormsHelper.OpenForm("DrameTra.Forms.DescriptionInputBox.DescriptionInputBox", this, false, true);

                            // The opening is logged before the drawer is fired, so the log row is
                            // written even if the drawer call then fails.
                            LogOpenCashDrawer();

                            OpenCashDrawer();
                        }
                        else
                        {
                            POSSPRO_Notifications.Message.Notify("The filled password is not correct", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                            open_drawer_btn.IsEnabled = true;
                            return;
                        }
                    }
                    open_drawer_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                open_drawer_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Writes one PosDrawer record with the current local time, the reason from the
        /// FilledDescription flash variable, and the ids of the current shift and the logged-in
        /// user, then inserts it through PosDrawers.
        /// </summary>
        private void LogOpenCashDrawer()
        {
            try
            {
                PosDrawer posDrawer = new PosDrawer();

                posDrawer.LogDateTime = ToDBDateTime.FormatDateTimeAsString(DateTime.Now, false);
                posDrawer.reason = LorroNia.Session.GetFlashVariable("FilledDescription");
                posDrawer.shift_id = LorroNia.Session.current_shift.id;
                posDrawer.user_id = LorroNia.Session.user_profile.id;

                PosDrawers.InsertRecord(posDrawer);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                open_drawer_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sets the loader text before creating the loader form, calls UILoader.DoEvents before the
        /// drawer call, and closes the loader once SolleRia.Drawer.OpenDrawer returns.
        /// </summary>
        private void OpenCashDrawer()
        {
            try
            {
                UILoader.loader_description = "Opening Drawer...";
                // loader is dynamic, so its Close call is bound at run time on whatever object
                // OpenForm returned.
                dynamic loader = EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", this, false, false);

                UILoader.DoEvents();

                SolleRia.Drawer.OpenDrawer(true);

                loader.Close();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                open_drawer_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Moves from the sales window to the order window. A flash variable marks that the order
        /// form was opened from sales, the form is opened with this window's owner, and this window
        /// then closes.
        /// </summary>
        private void order_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (order_btn.IsEnabled)
                {
                    order_btn.IsEnabled = false;
                    LorroNia.Session.SetFlashVariable("OrderOpenFromSales", "yes");
                    // The order form gets this window's owner rather than this window, which is
                    // closed on the next line.
                    EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.Order.Order", this.Owner, true, false);
                    this.Close();
                    order_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                order_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the manager login form, except in return mode, where the click does nothing.
        /// </summary>
        private void change_user_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(!isReturnMode)
                {
                    EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.ManagerLogin.ManagerLogin", this, false, true);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                order_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the discounts form with this window as its owner.
        /// </summary>
        private void discount_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.Discounts.Discounts", this, false, true);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                order_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Starts a cash payment. The button stays disabled until OpenPaymentForm returns; before
        /// that call, the pinned item buttons are cleared, the categories are redrawn outside
        /// removal mode, and paymentModeSelected is set to "cash".
        /// </summary>
        public async void cash_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cash_btn.IsEnabled)
                {
                    cash_btn.IsEnabled = false;
                    //Pinned Items
                    //Reset Pinned Items Drawing
                    pinned_items_grid.Children.Clear();

                    // The redraw runs on the UI thread through Dispatcher.Invoke, and the handler
                    // awaits it before it sets the flash variable.
                    await Task.Run(() => Application.Current.Dispatcher.Invoke(() => DrawPinnedItemCategories(false)));

                    LorroNia.Session.SetFlashVariable("paymentModeSelected", "cash");
                    OpenPaymentForm();
                    cash_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                cash_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Follows the same flow as the cash button, with "creditCard" as the mode value.
        /// </summary>
        public async void credit_card_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (credit_card_btn.IsEnabled)
                {
                    credit_card_btn.IsEnabled = false;
                    //Pinned Items
                    //Reset Pinned Items Drawing
                    pinned_items_grid.Children.Clear();

                    await Task.Run(() => Application.Current.Dispatcher.Invoke(() => DrawPinnedItemCategories(false)));

                    LorroNia.Session.SetFlashVariable("paymentModeSelected", "creditCard");
                    OpenPaymentForm();
                    credit_card_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                credit_card_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Follows the same flow as the cash button, with "more" as the mode value.
        /// </summary>
        private async void other_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (other_btn.IsEnabled)
                {
                    other_btn.IsEnabled = false;
                    //Pinned Items
                    //Reset Pinned Items Drawing
                    pinned_items_grid.Children.Clear();

                    await Task.Run(() => Application.Current.Dispatcher.Invoke(() => DrawPinnedItemCategories(false)));

                    LorroNia.Session.SetFlashVariable("paymentModeSelected", "more");
                    OpenPaymentForm();
                    other_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                other_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Records the last focused text-entry control: plain text boxes, password boxes and the
        /// four touch box types. When focus moves to any other element, lastFocusedInputElement is
        /// left unchanged, so it keeps pointing at the last of these inputs to get focus.
        /// </summary>
        private void Element_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (   sender is TextBox
                    || sender is PasswordBox
                    || sender is UITouchBox.TouchNumericBox
                    || sender is UITouchBox.TouchAlphaNumericBox
                    || sender is UITouchBox.TouchNumericBoxEnter
                    || sender is UITouchBox.TouchAlphaNumericBoxEnter

                )
                    lastFocusedInputElement = sender as UIElement;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Focuses the given input and moves its caret after the last character, using
        /// UINumpadHelper to read the text length and to set the caret; a null element is ignored.
        /// Example: a box holding "1234" gets caret index 4.
        /// </summary>
        private void Element_ScrollToEnd(UIElement element)
        {
            try
            {
                if (element == null)
                    return;

                element?.Focus();

                UINumpadHelper.setElementCaretIndex(element, UINumpadHelper.getElementTextLength(element));
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
