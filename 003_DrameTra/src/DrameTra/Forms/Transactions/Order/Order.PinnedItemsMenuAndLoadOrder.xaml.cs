/*
 * Switches the order window between an expanded and a collapsed pinned-items layout, and opens the
 * load-order form. AnimatePinnedItems builds one 220 ms storyboard that resizes the pinned-items
 * slider, the order grid, the totals panel and the customer, UPC, loyalty and legal-age fields.
 * The expanded targets are derived from the window's ActualWidth, so Window_SizeChanged re-runs it
 * after load to keep the sizes in step with the window. The state it re-applies needs both
 * PinnedItemsAllowed and PinnedItemsExpanded, and the close button clears PinnedItemsExpanded
 * before collapsing. Each handler logs any exception and shows it in a message box titled with the
 * method name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WindowsInput;
using LorroNia;
using EVBEVEL;
using Microsoft.Reporting.WinForms;
using s = System.Drawing;
using WF = System.Windows.Forms;
using System.Windows.Interop;
using POSSPRO_Verifone;
using System.Net.Sockets;
using System.Reflection;
using POSSPRO_Notifications;
using Newtonsoft.Json;

namespace DrameTra.Forms.Transactions.Order
{
    public partial class Order : Window
    {
        /// <summary>
        /// Applies the expanded layout when expand is true and the collapsed one otherwise. Some
        /// properties are set at once, such as panel heights, the totals margin and the inner menu
        /// widths. The others are animated together, so the set values are already in place while
        /// the slider is still moving.
        /// </summary>
        private void AnimatePinnedItems(bool expand)
        {
            try
            {
                // Left alignment anchors the grid's left edge, so its width changes take effect on
                // the right side.
                OrderDataGrid.HorizontalAlignment = HorizontalAlignment.Left;

                if (expand)
                {
                    // MinWidth is set only on expand and nothing here resets it, so after the
                    // first expansion the grid keeps a 500 floor in the collapsed state too.
                    OrderDataGrid.MinWidth = 500;
                    category_name_lbl.Text = "Pinned Items Categories";
                }
                else
                {
                    // Collapsing hides the category and pinned-item areas at once by zeroing their
                    // heights. The expand branch does not restore these heights here.
                    categories_grid_brd.Height = 0;
                    categories_scroll_view.Height = 0;
                    pinned_items_grid_brd.Height = 0;
                    pinned_items_scroll_view.Height = 0;
                }

                // The pinned close button and its icon are made visible in both states.
                CloseSliderItemIconPinned.Opacity = 1;
                close_menu_items_btn_pinned.Height = 40;

                DoubleAnimation daSliderWidthPinnedItems = new DoubleAnimation();
                Storyboard.SetTargetName(daSliderWidthPinnedItems, "SliderItemsGridPinnedItems");
                Storyboard.SetTargetProperty(daSliderWidthPinnedItems, new PropertyPath(Grid.WidthProperty));
                if (expand)
                {
                    // The slider fills all but 700 of the window width; in a 1920-wide window it
                    // grows to 1220, and collapsed it shrinks to a 60-wide strip.
                    daSliderWidthPinnedItems.To = (this.ActualWidth - 700);
                }
                else
                {
                    daSliderWidthPinnedItems.To = 60;
                }
                // Every animation in this method starts at 0 with a 220 ms duration, so all the
                // elements move in step.
                daSliderWidthPinnedItems.BeginTime = TimeSpan.FromMilliseconds(0);
                daSliderWidthPinnedItems.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                if (expand)
                {
                    // The stack panel is 60 narrower than its grid, so a 1920-wide window gives a
                    // grid of 1220 and a stack of 1160. Collapsed, both are fixed at 300.
                    right_menu_stackpnl_pinned_items.Width = (this.ActualWidth - 700) - 60;
                    right_menu_grid_pinned_items.Width = (this.ActualWidth - 700);
                }
                else
                {
                    right_menu_stackpnl_pinned_items.Width = 300;
                    right_menu_grid_pinned_items.Width = 300;
                }

                DoubleAnimation daTotalsPanelRight = new DoubleAnimation();
                Storyboard.SetTargetName(daTotalsPanelRight, "totals_panel_right");
                Storyboard.SetTargetProperty(daTotalsPanelRight, new PropertyPath(Grid.WidthProperty));
                // From is the current rendered width, so a new run starts where the previous
                // animation left the panel.
                daTotalsPanelRight.From = totals_panel_right.ActualWidth;
                if (expand)
                {
                    daTotalsPanelRight.To = (this.ActualWidth - 700);
                    totals_panel_right.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    daTotalsPanelRight.To = 350;
                    // The 60-pixel right margin in the collapsed state equals the collapsed slider
                    // width.
                    totals_panel_right.Margin = new Thickness(0, 0, 60, 0);
                }
                daTotalsPanelRight.BeginTime = TimeSpan.FromMilliseconds(0);
                daTotalsPanelRight.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                DoubleAnimation daOrderDataGrid = new DoubleAnimation();
                Storyboard.SetTargetName(daOrderDataGrid, "OrderDataGrid");
                Storyboard.SetTargetProperty(daOrderDataGrid, new PropertyPath(DataGrid.WidthProperty));
                daOrderDataGrid.From = OrderDataGrid.ActualWidth;
                if (expand)
                {
                    // Expanded, the grid gets a fixed 615. Collapsed, it spans the window less
                    // 146, which is 1774 in a 1920-wide window.
                    daOrderDataGrid.To = 615;
                }
                else
                {
                    daOrderDataGrid.To = this.ActualWidth - 146;
                }
                daOrderDataGrid.BeginTime = TimeSpan.FromMilliseconds(0);
                daOrderDataGrid.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                // The four container heights are copied from datagrid_container's rendered height.
                // The grid is made 75 shorter than that (10 + 60 + 5), so an 800-high container
                // gives a 725-high grid.
                datagrid_container_3.Height = datagrid_container_2.Height = datagrid_container_5.Height = datagrid_container_4.Height = datagrid_container.ActualHeight;
                OrderDataGrid.Height = datagrid_container.ActualHeight - 10 - 60 - 5;

                DoubleAnimation customer_txt_width = new DoubleAnimation();
                Storyboard.SetTargetName(customer_txt_width, "customer_txt");
                Storyboard.SetTargetProperty(customer_txt_width, new PropertyPath(Grid.WidthProperty));
                customer_txt_width.From = customer_txt.ActualWidth;
                if (expand)
                {
                    // Customer and UPC fields narrow from 305 to 190 when expanded.
                    customer_txt_width.To = 190;
                }
                else
                {
                    customer_txt_width.To = 305;
                }
                customer_txt_width.BeginTime = TimeSpan.FromMilliseconds(0);
                customer_txt_width.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                if (expand)
                {
                    // Both branches give the autocomplete border the same 500 width.
                    client_autocomplete_brd.Width = 500;
                }
                else
                {
                    client_autocomplete_brd.Width = 500;
                }

                DoubleAnimation upc_txt_width = new DoubleAnimation();
                Storyboard.SetTargetName(upc_txt_width, "upc_txt");
                Storyboard.SetTargetProperty(upc_txt_width, new PropertyPath(Grid.WidthProperty));
                upc_txt_width.From = upc_txt.ActualWidth;
                if (expand)
                {
                    upc_txt_width.To = 190;
                }
                else
                {
                    upc_txt_width.To = 305;
                }
                upc_txt_width.BeginTime = TimeSpan.FromMilliseconds(0);
                upc_txt_width.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                DoubleAnimation loyalty_card_number_txt_width = new DoubleAnimation();
                Storyboard.SetTargetName(loyalty_card_number_txt_width, "loyalty_card_number_txt");
                Storyboard.SetTargetProperty(loyalty_card_number_txt_width, new PropertyPath(Grid.WidthProperty));
                loyalty_card_number_txt_width.From = loyalty_card_number_txt.ActualWidth;
                if (expand)
                {
                    // Loyalty and legal-age fields go from 217 collapsed to 190 expanded.
                    loyalty_card_number_txt_width.To = 190;
                }
                else
                {
                    loyalty_card_number_txt_width.To = 217;
                }
                loyalty_card_number_txt_width.BeginTime = TimeSpan.FromMilliseconds(0);
                loyalty_card_number_txt_width.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                DoubleAnimation legal_age_txt_width = new DoubleAnimation();
                Storyboard.SetTargetName(legal_age_txt_width, "legal_age_txt");
                Storyboard.SetTargetProperty(legal_age_txt_width, new PropertyPath(Grid.WidthProperty));
                legal_age_txt_width.From = legal_age_txt.ActualWidth;
                if (expand)
                {
                    legal_age_txt_width.To = 190;
                }
                else
                {
                    legal_age_txt_width.To = 217;
                }
                legal_age_txt_width.BeginTime = TimeSpan.FromMilliseconds(0);
                legal_age_txt_width.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                // These margin animations have no From, so they start from the current margin.
                // Expanding moves each label from 400 to 305 and each text box from 520 to 425, a
                // 95-pixel shift left.
                ThicknessAnimation loyalty_card_number_lbl_margin = new ThicknessAnimation();
                Storyboard.SetTargetName(loyalty_card_number_lbl_margin, "loyalty_card_number_lbl");
                Storyboard.SetTargetProperty(loyalty_card_number_lbl_margin, new PropertyPath(Grid.MarginProperty));
                if (expand)
                {
                    loyalty_card_number_lbl_margin.To = new Thickness(305, 0, 0, 0);
                }
                else
                {
                    loyalty_card_number_lbl_margin.To = new Thickness(400, 0, 0, 0);
                }
                loyalty_card_number_lbl_margin.BeginTime = TimeSpan.FromMilliseconds(0);
                loyalty_card_number_lbl_margin.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                ThicknessAnimation loyalty_card_number_txt_margin = new ThicknessAnimation();
                Storyboard.SetTargetName(loyalty_card_number_txt_margin, "loyalty_card_number_txt");
                Storyboard.SetTargetProperty(loyalty_card_number_txt_margin, new PropertyPath(Grid.MarginProperty));
                if (expand)
                {
                    loyalty_card_number_txt_margin.To = new Thickness(425, 0, 0, 0);
                }
                else
                {
                    loyalty_card_number_txt_margin.To = new Thickness(520, 0, 0, 0);
                }
                loyalty_card_number_txt_margin.BeginTime = TimeSpan.FromMilliseconds(0);
                loyalty_card_number_txt_margin.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                ThicknessAnimation legal_age_lbl_animation = new ThicknessAnimation();
                Storyboard.SetTargetName(legal_age_lbl_animation, "legal_age_lbl");
                Storyboard.SetTargetProperty(legal_age_lbl_animation, new PropertyPath(Grid.MarginProperty));
                if (expand)
                {
                    // The legal-age row keeps its 31 top offset in both states and moves left by
                    // the same 95 as the loyalty row.
                    legal_age_lbl_animation.To = new Thickness(305, 31, 0, 0);
                }
                else
                {
                    legal_age_lbl_animation.To = new Thickness(400, 31, 0, 0);
                }
                legal_age_lbl_animation.BeginTime = TimeSpan.FromMilliseconds(0);
                legal_age_lbl_animation.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                ThicknessAnimation legal_age_txt_animation = new ThicknessAnimation();
                Storyboard.SetTargetName(legal_age_txt_animation, "legal_age_txt");
                Storyboard.SetTargetProperty(legal_age_txt_animation, new PropertyPath(Grid.MarginProperty));
                if (expand)
                {
                    legal_age_txt_animation.To = new Thickness(425, 31, 0, 0);
                }
                else
                {
                    legal_age_txt_animation.To = new Thickness(520, 31, 0, 0);
                }
                legal_age_txt_animation.BeginTime = TimeSpan.FromMilliseconds(0);
                legal_age_txt_animation.Duration = new Duration(TimeSpan.FromMilliseconds(220));

                // The order-type labels are fully shown again whichever state is applied.
                search_items_lbl.Opacity = 1;
                gift_card_order_lbl.Opacity = 1;
                gasoline_order_lbl.Opacity = 1;
                lottery_order_lbl.Opacity = 1;
                lottery_payout_lbl.Opacity = 1;
                scratch_ticket_payout_lbl.Opacity = 1;
                nonscannable_item_lbl.Opacity = 1;

                // The storyboard holds 11 animations. With the default HoldEnd fill, every
                // animated width and margin stays at its To value after 220 ms, and that overrides
                // later local assignments to the same property until another animation replaces
                // it.
                Storyboard PanelAnimation = new Storyboard();
                PanelAnimation.Children.Add(daSliderWidthPinnedItems);
                PanelAnimation.Children.Add(daOrderDataGrid);
                PanelAnimation.Children.Add(daTotalsPanelRight);
                PanelAnimation.Children.Add(customer_txt_width);
                PanelAnimation.Children.Add(upc_txt_width);
                PanelAnimation.Children.Add(loyalty_card_number_txt_width);
                PanelAnimation.Children.Add(loyalty_card_number_lbl_margin);
                PanelAnimation.Children.Add(loyalty_card_number_txt_margin);
                PanelAnimation.Children.Add(legal_age_lbl_animation);
                PanelAnimation.Children.Add(legal_age_txt_animation);
                PanelAnimation.Children.Add(legal_age_txt_width);

                // The target names set above are resolved in the name scope of pinned_items_btn,
                // the element passed to Begin, so every named element must be reachable from it.
                PanelAnimation.Begin(pinned_items_btn);
            }
            catch (Exception ex)
            {
                // Sizes and heights set before an exception stay applied, so a failure can leave
                // the layout part-way between the two states.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Re-applies the current pinned state on every resize, because the expanded widths and the
        /// collapsed grid width are computed from ActualWidth. The windowLoaded guard skips the
        /// size changes that come before loading has finished.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (windowLoaded)
                {
                    upc_txt.Focus();
                    // The expanded layout is used only when both flags are true. Any other
                    // combination falls back to the collapsed layout, and AnimateCloseSliders runs
                    // after the pinned animation in either branch.
                    if (PinnedItemsAllowed && PinnedItemsExpanded)
                    {
                        AnimatePinnedItems(true);
                        AnimateCloseSliders();
                    }
                    else
                    {
                        AnimatePinnedItems(false);
                        AnimateCloseSliders();
                        // Zeroes the category scroll view height again after the collapsed layout
                        // has been applied.
                        categories_scroll_view.Height = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Collapses the pinned-items panel and swaps the visible slider button from close to open.
        /// </summary>
        private void close_menu_items_btn_pinned_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                upc_txt.Focus();
                // The flag is cleared first, so later resizes in Window_SizeChanged keep the
                // collapsed layout.
                PinnedItemsExpanded = false;
                AnimatePinnedItems(false);
                AnimateCloseSliders();
                // The open button and icon get height 40 and opacity 1, while the close button and
                // icon get height 0 and opacity 0.
                open_menu_items_btn.Height = 40;
                OpenSliderItemsIcon.Opacity = 1;
                close_menu_items_btn.Height = 0;
                CloseSliderItemIcon.Opacity = 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Opens the load-order form after closing the sliders, using the IsEnabled flag to ignore
        /// clicks while a previous click is still being handled.
        /// </summary>
        private void load_order_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (load_order_btn.IsEnabled)
                {
                    load_order_btn.IsEnabled = false;
                    AnimateCloseSliders();
                    // The button is enabled again only once OpenForm returns.
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.LoadOrder.LoadOrder", this, false, true);
                    load_order_btn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                // Re-enabling in the catch keeps an exception from leaving the button disabled for
                // good.
                load_order_btn.IsEnabled = true;
            }
        }
    }
}
