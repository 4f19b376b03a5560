/*
 * Collapses the order window's two side sliders with timed animations, reacts to focus,
 * activation, close and menu-button events, and builds the pinned-item category buttons. Several
 * handlers (discount and tips focus, and both menu buttons) route to AnimateCloseSliders, so they
 * collapse both sliders at once. pinned_items_btn_Click clears the pinned item grid, collapses the
 * sliders, marks the pinned panel as expanded and calls DrawPinnedItemCategories, which builds one
 * button per distinct category and colours it through GetButtonBackgroundColor. The expanded flag
 * is later saved as a system preference in Window_Closed. Every method catches its own exceptions,
 * logs them and shows a modal error box naming the method, instead of letting them escape to WPF.
 */
using FontAwesome.WPF;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using ZALTEVIK;
using SolleRia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using POSSPRO_Verifone;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DrameTra.Forms.Transactions.Order
{
    public partial class Order : Window
    {
        /// <summary>
        /// Runs two independent storyboards: the first shrinks the main slider and fades its
        /// labels, the second shrinks the items slider. Each animation sets only To, with no From,
        /// so it starts from the element's current value; calling this when the sliders are already
        /// collapsed just animates to the same values.
        /// </summary>
        private void AnimateCloseSliders()
        {
            try
            {
                // Main slider width goes to 60 in 100 ms; the target is named by string and must
                // match an x:Name in the window's XAML, or Begin throws and the catch below
                // reports it.
                DoubleAnimation widthAnimation = new DoubleAnimation();

                Storyboard.SetTargetName(widthAnimation, "SliderGrid");
                Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(Grid.WidthProperty));
                widthAnimation.To = 60;
                widthAnimation.BeginTime = TimeSpan.FromMilliseconds(0);
                widthAnimation.Duration = TimeSpan.FromMilliseconds(100);

                DoubleAnimation close_icon_left_Animation = new DoubleAnimation();

                // The close icon is moved to Canvas.Left 0 and its opacity to 1, both within the
                // same 100 ms as the width change.
                Storyboard.SetTargetName(close_icon_left_Animation, "CloseSliderIcon");
                Storyboard.SetTargetProperty(close_icon_left_Animation, new PropertyPath(Canvas.LeftProperty));
                close_icon_left_Animation.To = 0;
                close_icon_left_Animation.BeginTime = TimeSpan.FromMilliseconds(0);
                close_icon_left_Animation.Duration = TimeSpan.FromMilliseconds(100);

                DoubleAnimation close_icon_opacity_Animation = new DoubleAnimation();

                Storyboard.SetTargetName(close_icon_opacity_Animation, "CloseSliderIcon");
                Storyboard.SetTargetProperty(close_icon_opacity_Animation, new PropertyPath(OpacityProperty));
                close_icon_opacity_Animation.To = 1;
                close_icon_opacity_Animation.BeginTime = TimeSpan.FromMilliseconds(0);
                close_icon_opacity_Animation.Duration = TimeSpan.FromMilliseconds(100);

                // The label fades are staggered and slower than the width change: begin times run
                // from 0 to 450 ms and each lasts 400 ms, so this one, the last, ends at 850 ms,
                // long after the slider reached 60 px at 100 ms.
                DoubleAnimation search_customers_lbl_opacity_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(search_customers_lbl_opacity_Animation, "search_customers_lbl");
                Storyboard.SetTargetProperty(search_customers_lbl_opacity_Animation, new PropertyPath(OpacityProperty));
                search_customers_lbl_opacity_Animation.To = 0;
                search_customers_lbl_opacity_Animation.BeginTime = TimeSpan.FromMilliseconds(450);
                search_customers_lbl_opacity_Animation.Duration = TimeSpan.FromMilliseconds(400);

                DoubleAnimation save_lbl_opacity_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(save_lbl_opacity_Animation, "save_lbl");
                Storyboard.SetTargetProperty(save_lbl_opacity_Animation, new PropertyPath(OpacityProperty));
                save_lbl_opacity_Animation.To = 0;
                // save_lbl starts fading at 400 ms, between discard_lbl at 250 ms and
                // search_customers_lbl at 450 ms.
                save_lbl_opacity_Animation.BeginTime = TimeSpan.FromMilliseconds(400);
                save_lbl_opacity_Animation.Duration = TimeSpan.FromMilliseconds(400);

                DoubleAnimation discard_lbl_opacity_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(discard_lbl_opacity_Animation, "discard_lbl");
                Storyboard.SetTargetProperty(discard_lbl_opacity_Animation, new PropertyPath(OpacityProperty));
                discard_lbl_opacity_Animation.To = 0;
                // discard_lbl starts at 250 ms and finishes at 650 ms.
                discard_lbl_opacity_Animation.BeginTime = TimeSpan.FromMilliseconds(250);
                discard_lbl_opacity_Animation.Duration = TimeSpan.FromMilliseconds(400);

                DoubleAnimation load_order_lbl_opacity_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(load_order_lbl_opacity_Animation, "load_order_lbl");
                Storyboard.SetTargetProperty(load_order_lbl_opacity_Animation, new PropertyPath(OpacityProperty));
                load_order_lbl_opacity_Animation.To = 0;
                // load_order_lbl, sales_lbl and print_lbl share a 300 ms start, so these three
                // fade together, finishing at 700 ms.
                load_order_lbl_opacity_Animation.BeginTime = TimeSpan.FromMilliseconds(300);
                load_order_lbl_opacity_Animation.Duration = TimeSpan.FromMilliseconds(400);

                DoubleAnimation sales_lbl_opacity_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(sales_lbl_opacity_Animation, "sales_lbl");
                Storyboard.SetTargetProperty(sales_lbl_opacity_Animation, new PropertyPath(OpacityProperty));
                sales_lbl_opacity_Animation.To = 0;
                sales_lbl_opacity_Animation.BeginTime = TimeSpan.FromMilliseconds(300);
                sales_lbl_opacity_Animation.Duration = TimeSpan.FromMilliseconds(400);

                DoubleAnimation print_lbl_opacity_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(print_lbl_opacity_Animation, "print_lbl");
                Storyboard.SetTargetProperty(print_lbl_opacity_Animation, new PropertyPath(OpacityProperty));
                print_lbl_opacity_Animation.To = 0;
                print_lbl_opacity_Animation.BeginTime = TimeSpan.FromMilliseconds(300);
                print_lbl_opacity_Animation.Duration = TimeSpan.FromMilliseconds(400);

                DoubleAnimation back_lbl_opacity_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(back_lbl_opacity_Animation, "back_lbl");
                Storyboard.SetTargetProperty(back_lbl_opacity_Animation, new PropertyPath(OpacityProperty));
                back_lbl_opacity_Animation.To = 0;
                // back_lbl starts fading at once, ending at 400 ms.
                back_lbl_opacity_Animation.BeginTime = TimeSpan.FromMilliseconds(0);
                back_lbl_opacity_Animation.Duration = TimeSpan.FromMilliseconds(400);

                // The open and close buttons are swapped through their heights: open_menu_btn
                // grows to 40 while close_menu_btn shrinks to 0, so only the open button stays
                // visible once the slider is collapsed.
                DoubleAnimation open_menu_btn_height_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(open_menu_btn_height_Animation, "open_menu_btn");
                Storyboard.SetTargetProperty(open_menu_btn_height_Animation, new PropertyPath(HeightProperty));
                open_menu_btn_height_Animation.To = 40;
                open_menu_btn_height_Animation.BeginTime = TimeSpan.FromMilliseconds(0);
                open_menu_btn_height_Animation.Duration = TimeSpan.FromMilliseconds(100);

                DoubleAnimation open_icon_opacity_Animation = new DoubleAnimation();
                // The open icon is brought to full opacity and Canvas.Left 0 alongside the button
                // swap.
                Storyboard.SetTargetName(open_icon_opacity_Animation, "OpenSliderIcon");
                Storyboard.SetTargetProperty(open_icon_opacity_Animation, new PropertyPath(OpacityProperty));
                open_icon_opacity_Animation.To = 1;
                open_icon_opacity_Animation.BeginTime = TimeSpan.FromMilliseconds(0);
                open_icon_opacity_Animation.Duration = TimeSpan.FromMilliseconds(100);

                DoubleAnimation open_icon_left_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(open_icon_left_Animation, "OpenSliderIcon");
                Storyboard.SetTargetProperty(open_icon_left_Animation, new PropertyPath(Canvas.LeftProperty));
                open_icon_left_Animation.To = 0;
                open_icon_left_Animation.BeginTime = TimeSpan.FromMilliseconds(0);
                open_icon_left_Animation.Duration = TimeSpan.FromMilliseconds(100);

                DoubleAnimation close_menu_btn_height_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(close_menu_btn_height_Animation, "close_menu_btn");
                Storyboard.SetTargetProperty(close_menu_btn_height_Animation, new PropertyPath(HeightProperty));
                close_menu_btn_height_Animation.To = 0;
                close_menu_btn_height_Animation.BeginTime = TimeSpan.FromMilliseconds(0);
                close_menu_btn_height_Animation.Duration = TimeSpan.FromMilliseconds(100);

                // Create a storyboard to contain the animation.
                Storyboard storyboard = new Storyboard();
                // Insertion order into Children has no effect on timing; each child's BeginTime is
                // measured from the moment the storyboard begins.
                storyboard.Children.Add(widthAnimation);
                storyboard.Children.Add(close_icon_left_Animation);
                storyboard.Children.Add(close_icon_opacity_Animation);
                storyboard.Children.Add(save_lbl_opacity_Animation);
                storyboard.Children.Add(discard_lbl_opacity_Animation);
                storyboard.Children.Add(load_order_lbl_opacity_Animation);
                storyboard.Children.Add(sales_lbl_opacity_Animation);
                storyboard.Children.Add(print_lbl_opacity_Animation);
                storyboard.Children.Add(back_lbl_opacity_Animation);
                storyboard.Children.Add(open_menu_btn_height_Animation);
                storyboard.Children.Add(open_icon_opacity_Animation);
                storyboard.Children.Add(open_icon_left_Animation);
                storyboard.Children.Add(close_menu_btn_height_Animation);
                // The storyboard is then begun with close_menu_btn as the containing object, so
                // the string target names above are looked up in that element's name scope; in a
                // WPF window, the named XAML elements share the window's scope.
                storyboard.Children.Add(search_customers_lbl_opacity_Animation);

                // Begin the storyboard
                storyboard.Begin(close_menu_btn);

                // The second storyboard repeats the pattern for the items slider: width to 60,
                // open button to height 40, close button to height 0. It has no label fades, so it
                // completes in 100 ms.
                DoubleAnimation widthAnimation_items = new DoubleAnimation();

                Storyboard.SetTargetName(widthAnimation_items, "SliderItemsGrid");
                Storyboard.SetTargetProperty(widthAnimation_items, new PropertyPath(Grid.WidthProperty));
                widthAnimation_items.To = 60;
                widthAnimation_items.BeginTime = TimeSpan.FromMilliseconds(0);
                widthAnimation_items.Duration = TimeSpan.FromMilliseconds(100);

                DoubleAnimation open_menu_items_btn_height_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(open_menu_items_btn_height_Animation, "open_menu_items_btn");
                Storyboard.SetTargetProperty(open_menu_items_btn_height_Animation, new PropertyPath(HeightProperty));
                open_menu_items_btn_height_Animation.To = 40;
                open_menu_items_btn_height_Animation.BeginTime = TimeSpan.FromMilliseconds(0);
                open_menu_items_btn_height_Animation.Duration = TimeSpan.FromMilliseconds(100);

                DoubleAnimation open_icon_opacity_Animation_items = new DoubleAnimation();
                Storyboard.SetTargetName(open_icon_opacity_Animation_items, "OpenSliderItemsIcon");
                Storyboard.SetTargetProperty(open_icon_opacity_Animation_items, new PropertyPath(OpacityProperty));
                open_icon_opacity_Animation_items.To = 1;
                open_icon_opacity_Animation_items.BeginTime = TimeSpan.FromMilliseconds(0);
                open_icon_opacity_Animation_items.Duration = TimeSpan.FromMilliseconds(100);

                DoubleAnimation close_menu_items_btn_height_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(close_menu_items_btn_height_Animation, "close_menu_items_btn");
                Storyboard.SetTargetProperty(close_menu_items_btn_height_Animation, new PropertyPath(HeightProperty));
                close_menu_items_btn_height_Animation.To = 0;
                close_menu_items_btn_height_Animation.BeginTime = TimeSpan.FromMilliseconds(0);
                close_menu_items_btn_height_Animation.Duration = TimeSpan.FromMilliseconds(100);

                // The items close icon fades to 0, unlike the main slider's close icon, which is
                // animated to 1.
                DoubleAnimation close_icon_items_opacity_Animation = new DoubleAnimation();
                Storyboard.SetTargetName(close_icon_items_opacity_Animation, "CloseSliderItemIcon");
                Storyboard.SetTargetProperty(close_icon_items_opacity_Animation, new PropertyPath(OpacityProperty));
                close_icon_items_opacity_Animation.To = 0;
                close_icon_items_opacity_Animation.BeginTime = TimeSpan.FromMilliseconds(0);
                close_icon_items_opacity_Animation.Duration = TimeSpan.FromMilliseconds(100);

                Storyboard storyboard_items = new Storyboard();
                storyboard_items.Children.Add(widthAnimation_items);
                storyboard_items.Children.Add(close_icon_items_opacity_Animation);
                storyboard_items.Children.Add(open_menu_items_btn_height_Animation);
                storyboard_items.Children.Add(open_icon_opacity_Animation_items);
                storyboard_items.Children.Add(close_menu_items_btn_height_Animation);
                // Begun with close_menu_items_btn as the name-lookup root; if the first storyboard
                // already started and this part throws, the main slider still collapses while the
                // items slider does not.
                storyboard_items.Begin(close_menu_items_btn);
            }
            catch (Exception ex)
            {
                // Errors are logged, then shown with the current method's name in the title;
                // nothing is rethrown, so callers continue normally.
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Focusing the discount box collapses both sliders through the shared animation.
        /// </summary>
        private void discount_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                AnimateCloseSliders();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Focusing the first tips box collapses both sliders in the same way.
        /// </summary>
        private void tips1_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                AnimateCloseSliders();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Runs on every activation of the window, including each return from a dialog or another
        /// window, so empty order lines are cleared each time focus comes back.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                //Remove Order Lines that are empty
                RemoveEmptyDatagridOrderLine();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// On close, the pinned-panel state is saved first and only then is the owner window shown
        /// again; an exception while saving skips the Show call, because both steps share one try
        /// block.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // The preference row is found by its description text, and its value is
                // overwritten and written back in place.
                var preference = SystemPreferences.LoadRecordByDescription("PinnedItemsExpanded");
                // Only a value equal to true is stored as "yes"; any other value is stored as
                // "no".
                preference.preferenceValue = PinnedItemsExpanded == true ? "yes" : "no";
                SystemPreferences.UpdateRecordByDescription(preference);

                // Show hidden windows
                ((MainMenu)Owner).Show();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Despite the button's name, the click collapses both sliders through AnimateCloseSliders.
        /// Focus then goes back to the UPC box so scanning or typing can continue.
        /// </summary>
        private void open_menu_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AnimateCloseSliders();
                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Collapses both sliders, like the other menu button, but leaves keyboard focus where it
        /// is.
        /// </summary>
        private void open_menu_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AnimateCloseSliders();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        /// <summary>
        /// The button is disabled for the whole rebuild and re-enabled both at the end and in the
        /// catch, so a failure part-way never leaves it stuck disabled.
        /// </summary>
        private void pinned_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (pinned_items_btn.IsEnabled == true)
                {
                    pinned_items_btn.IsEnabled = false;

                    // The pinned item buttons are cleared before the categories are drawn, so
                    // items from a previously opened category do not stay on screen.
                    pinned_items_grid.Children.Clear();

                    AnimatePinnedItems(true);
                    AnimateCloseSliders();

                    // This flag is what Window_Closed saves to the PinnedItemsExpanded preference.
                    PinnedItemsExpanded = true;

                    upc_txt.Focus();

                    // Called with the default remove = false, so the category buttons open a
                    // category rather than delete it.
                    DrawPinnedItemCategories();

                    pinned_items_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                pinned_items_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Rebuilds categories_grid from scratch: one button per distinct pinned-item category and,
        /// with permission, an add and a remove button. With remove = true, every category button
        /// is red, shows "Click to Remove" above its name and is wired to
        /// remove_category_button_Click instead of category_button_Click.
        /// </summary>
        public void DrawPinnedItemCategories(bool remove = false)
        {
            try
            {
                // The marked-for-removal flag is reset on every redraw, in both normal and remove
                // mode.
                PinnedItemsCategoriesMarkedToBeRemoved = false;

                // The header text is set to the fixed title "Pinned Items Categories".
                category_name_lbl.Text = "Pinned Items Categories";

                // The scroll area fills the window height minus 213 px (40 + 133 + 40); for a 768
                // px window that is 555 px. A window shorter than 213 px gives a negative height,
                // which WPF rejects with an exception that the catch reports.
                categories_grid_brd.Height = this.ActualHeight - 40 - 133 - 40;
                categories_scroll_view.Height = this.ActualHeight - 40 - 133 - 40;

                // Clearing first makes repeated calls, such as switching between normal and remove
                // mode, replace the buttons instead of appending to them.
                categories_grid.Children.Clear();



                // An empty list draws no category buttons, but the add and remove buttons below
                // still appear for users with the permission.
                List<string> categories = POSSPRO_Models.PinnedItems.GetListofDistinctCategories();

                // index is 1 for the first category and is passed to GetButtonBackgroundColor, so
                // colours follow the order of the returned list.
                long index = 0;

                foreach (var category in categories)
                {
                    index = index + 1;

                    #region Category Buttons

                    // Tag carries the category text, which is how the click handlers know which
                    // category was pressed.
                    Button category_btn = new Button()
                    {
                        Tag = category
                    };
                    

                    if (!remove)
                    {
                        category_btn.Click += new RoutedEventHandler(category_button_Click);
                    }
                    else
                    {
                        category_btn.Click += new RoutedEventHandler(remove_category_button_Click);
                    }

                    if (!remove)
                    {
                        // In normal mode, colours cycle by position; in remove mode every button
                        // is IndianRed.
                        category_btn.Background = GetButtonBackgroundColor(index);
                    }
                    else
                    {
                        category_btn.Background = (System.Windows.Media.Brush)System.Windows.Media.Brushes.IndianRed;
                    }

                    category_btn.Margin = new Thickness(0, 0, 5, 5);
                    category_btn.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));

                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Vertical;                    

                    TextBlock category_txt = new TextBlock();
                    // Each space becomes a line break, so "Hot Drinks" is shown as "Hot" over
                    // "Drinks"; wrapping is also on, for long single words.
                    category_txt.Text = category.Replace(" ", "\n");

                    if (!remove)
                    {
                        category_txt.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
                    }
                    else
                    {
                        category_txt.Foreground = (System.Windows.Media.Brush)System.Windows.Media.Brushes.White;
                    }

                    category_txt.FontSize = 12;
                    category_txt.FontWeight = FontWeights.DemiBold;
                    category_txt.HorizontalAlignment = HorizontalAlignment.Center;
                    category_txt.TextAlignment = TextAlignment.Center;
                    category_txt.TextWrapping = TextWrapping.Wrap;
                    category_txt.Margin = new Thickness(0, 0, 0, 0);

                    // The removal hint is added before the category name, so it sits above it in
                    // the vertical stack.
                    if (remove)
                    {
                        TextBlock remove_txt = new TextBlock();
                        remove_txt.Text = "Click to Remove";
                        remove_txt.Foreground = (System.Windows.Media.Brush)System.Windows.Media.Brushes.White;
                        remove_txt.FontSize = 15;
                        remove_txt.FontWeight = FontWeights.UltraBold;
                        remove_txt.HorizontalAlignment = HorizontalAlignment.Center;
                        remove_txt.TextAlignment = TextAlignment.Center;
                        remove_txt.TextWrapping = TextWrapping.Wrap;
                        remove_txt.Margin = new Thickness(0, 0, 0, 0);
                        sp.Children.Add(remove_txt);
                    }

                    sp.Children.Add(category_txt);

                    category_btn.Content = sp;
                    #endregion

                    categories_grid.Children.Add(category_btn);
                }

                // The add and remove buttons are added only when the user's permissions include
                // "manage_pinned_items" for "order". The row calculation at the end still uses
                // categories.Count, which does not include these two extra buttons.
                bool has_manage_pinned_items_permission = SolleRia.permissions.SearchForPermission(permissions, "order", "manage_pinned_items");

                if (has_manage_pinned_items_permission)
                {
                    #region Add and Remove Categories Buttons

                    // Transparent button with a 40 × 40 white plus icon; clicking it calls
                    // addPinnedItemCategory.
                    Button add_category_btn = new Button();
                    add_category_btn.Click += new RoutedEventHandler(addPinnedItemCategory);
                    add_category_btn.Background = (System.Windows.Media.Brush)System.Windows.Media.Brushes.Transparent;
                    add_category_btn.Margin = new Thickness(0, 0, 5, 5);

                    StackPanel add_category_sp = new StackPanel();
                    add_category_sp.Orientation = Orientation.Vertical;

                    ImageAwesome add_category_image = new ImageAwesome();
                    add_category_image.Icon = FontAwesomeIcon.PlusCircle;
                    add_category_image.Foreground = (System.Windows.Media.Brush)System.Windows.Media.Brushes.White;
                    add_category_image.HorizontalAlignment = HorizontalAlignment.Center;
                    add_category_image.Width = 40;
                    add_category_image.Height = 40;
                    add_category_sp.Children.Add(add_category_image);

                    add_category_btn.Content = add_category_sp;

                    categories_grid.Children.Add(add_category_btn);


                    // The matching minus button calls RemovePinnedItemCategory and is placed after
                    // the add button in the grid.
                    Button remove_category_btn = new Button();
                    remove_category_btn.Click += new RoutedEventHandler(RemovePinnedItemCategory);
                    remove_category_btn.Background = (System.Windows.Media.Brush)System.Windows.Media.Brushes.Transparent;
                    remove_category_btn.Margin = new Thickness(0, 0, 5, 5);

                    StackPanel remove_category_sp = new StackPanel();
                    remove_category_sp.Orientation = Orientation.Vertical;

                    ImageAwesome remove_category_image = new ImageAwesome();
                    remove_category_image.Icon = FontAwesomeIcon.MinusCircle;
                    remove_category_image.Foreground = (System.Windows.Media.Brush)System.Windows.Media.Brushes.White;
                    remove_category_image.HorizontalAlignment = HorizontalAlignment.Center;
                    remove_category_image.Width = 40;
                    remove_category_image.Height = 40;
                    remove_category_sp.Children.Add(remove_category_image);

                    remove_category_btn.Content = remove_category_sp;

                    categories_grid.Children.Add(remove_category_btn);

                    #endregion
                }


                //Draw Buttons
                UIUniformGridHelper.DynamicallySetSalesNumberOfRows(categories.Count, 3, false, categories_grid);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Maps a 1-based position to one of 15 colours, so buttons cycle through the palette every
        /// 15 positions. Positions that are multiples of 15, and 0, get the default blue (64, 136,
        /// 185).
        /// </summary>
        private SolidColorBrush GetButtonBackgroundColor(double i)
        {
            try
            {
                SolidColorBrush b = new SolidColorBrush();

                // True only when i / 15 is a whole number; for i = 30, 30 / 15 = 2.0, which equals
                // 2, so the blue brush is used.
                if (i / 15 == Convert.ToInt64(i / 15))
                {
                    b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 136, 185));
                }
                else
                {
                    // diff_value is 15 times the fractional part of i / 15, which is the remainder
                    // of i divided by 15. For i = 17: 17 / 15 = 1.1333, floor is 1, fraction is
                    // 0.1333, and 15 × 0.1333 ≈ 2, so case 2 is chosen.
                    double diff_value = 15 * ((i/15) - Math.Floor(i/15));

                    // Convert.ToInt64 rounds to the nearest whole number, so a floating-point
                    // result such as 1.9999999 still selects case 2. Integer positions not
                    // divisible by 15 land in cases 1 to 14.
                    switch (Convert.ToInt64(diff_value))
                    {
                        // The palette steps around the hue circle from red through yellow, green,
                        // cyan, blue and purple back to pink, keeping a common 64/186 channel
                        // pattern.
                        case 1: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 186, 64, 64));
                            break;
                        case 2: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 186, 100, 64));
                            break;
                        case 3: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 186, 137, 64));
                            break;
                        case 4: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 186, 174, 64));
                            break;
                        case 5: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 162, 186, 64));
                            break;
                        case 6: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 113, 186, 64));
                            break;
                        case 7: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 186, 100));
                            break;
                        case 8: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 186, 162));
                            break;
                        case 9: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 162, 186));
                            break; 
                        case 10: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 100, 186));
                            break;
                        case 11: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 100, 64, 186));
                            break;
                        case 12: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 149, 64, 186));
                            break;
                        case 13: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 186, 64, 149));
                            break;
                        case 14: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 186, 64, 100));
                            break;
                        case 15: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 186, 64, 76));
                            break;
                        default: b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 136, 185));
                        break;
                    }
                }
                return b;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // On failure, the same blue brush as the multiple-of-15 case is returned, so the
                // caller always gets a usable brush.
                return new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 136, 185));
            }
        }
    }
}
