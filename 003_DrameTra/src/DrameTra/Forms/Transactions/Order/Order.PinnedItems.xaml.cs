/*
 * Drives the pinned-items panel of the order window. A category button stores its name in the
 * session under "pinnedItemsCategory" and rebuilds the item grid, and a pinned-item button puts
 * that item's barcode in upc_txt and runs the normal add path. DrawPinnedItems rebuilds every
 * button from the database on each call, and its flags choose whether an item click adds the item,
 * removes it, picks an item to move or picks the new position. The remove and reorder toolbar
 * buttons switch modes through PinnedItemsMarkedToBeRemoved and PinnedItemsMarkedToBeReordered,
 * which DrawPinnedItems clears on every call, so each handler sets its flag only after drawing.
 * Reordering takes two clicks: the first stores pinnedItemToOrder and redraws in position mode,
 * and the second rewrites itemOrder across the category and redraws in normal mode.
 */
using FontAwesome.WPF;
using SolleRia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using LorroNia;

namespace DrameTra.Forms.Transactions.Order
{
    public partial class Order : Window
    {
        /// <summary>
        /// The clicked button's Tag holds the category name, and that name is used both as the
        /// stored session value and as the key for loading the category's pinned items.
        /// </summary>
        private void category_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The category strip shrinks to 200 here, and DrawPinnedItems takes the same 200
                // off the window height when sizing the items area, so the two areas share the
                // window.
                categories_grid_brd.Height = 200;
                categories_scroll_view.Height = 200;

                // The name is stored before drawing because the remove, reorder and commit
                // handlers later redraw by reading this variable back, not by looking at any
                // category button.
                LorroNia.Session.SetSessionVariable("pinnedItemsCategory", (sender as System.Windows.Controls.Button).Tag.ToString());

                DrawPinnedItems((sender as System.Windows.Controls.Button).Tag.ToString());

                AnimateCloseSliders();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                // Every handler in this file ends the same way on failure: the exception is
                // logged, and its full text is shown with the current method's name in the title.
                // Any steps after the failing one are skipped.
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void remove_category_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Message.Show returns the caption of the pressed button as a string. Any result
                // other than "Yes" leaves the data and the screen unchanged.
                var result = Message.Show(this, "Are you sure you want to remove category " + (sender as System.Windows.Controls.Button).Tag.ToString() + " and all its related items?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                if (result == "Yes")
                {
                    // The category is deleted by its name taken from the Tag, and the category
                    // buttons are then rebuilt so the removed one no longer appears.
                    POSSPRO_Models.PinnedItems.DeleteRecordsUnderCategory((sender as System.Windows.Controls.Button).Tag.ToString());

                    DrawPinnedItemCategories();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebuilds pinned_items_grid from scratch for the given category. The if/else chain checks
        /// remove first, then reorderSelectItem1, then reorderSelectItem2, so if several flags are
        /// true the earliest one wins. reorderSelectItem2 reads pinnedItemToOrder, which
        /// reorder_pinned_item_button_Click sets before calling with that flag.
        /// </summary>
        public void DrawPinnedItems(string category, bool remove = false, bool reorderSelectItem1 = false, bool reorderSelectItem2 = false)
        {
            try
            {
                // The description is set before the loader form is opened, so the loader shows
                // this text while the grid is built.
                EVBEVEL.UILoader.loader_description = "Generating Pinned Items ...";

                dynamic loader = EVBEVEL.UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", this, false, false);
                EVBEVEL.UILoader.DoEvents();

                // Both toggle flags are cleared on every draw. Callers that enter a mode set their
                // flag after this method returns, and any other redraw, such as after removing an
                // item or committing a reorder, therefore leaves the mode.
                PinnedItemsMarkedToBeRemoved = false;
                PinnedItemsMarkedToBeReordered = false;

                category_name_lbl.Text = category;

                // The height is the window's ActualHeight less fixed amounts, the last being the
                // 200-high category strip. For example, an ActualHeight of 1000 gives 1000 - 40 -
                // 133 - 40 - 200 = 587.
                pinned_items_grid_brd.Height = (this.ActualHeight - 40 - 133 - 40 - 200);
                pinned_items_scroll_view.Height = (this.ActualHeight - 40 - 133 - 40 - 200);

                // Every button is recreated on each call, so the click handlers below are attached
                // fresh for the current mode and none from the previous mode remain.
                pinned_items_grid.Children.Clear();

                // The back button is always the first child of the grid and returns to the
                // category view through showCategories.
                System.Windows.Controls.Button back_to_categories_button = new System.Windows.Controls.Button();
                back_to_categories_button.Click += new RoutedEventHandler(showCategories);
                back_to_categories_button.Background = System.Windows.Media.Brushes.Transparent;
                back_to_categories_button.Margin = new Thickness(0, 0, 5, 5);
                back_to_categories_button.Foreground = System.Windows.Media.Brushes.Purple;
                System.Windows.Controls.StackPanel back_to_categories_stack_panel = new System.Windows.Controls.StackPanel();
                back_to_categories_stack_panel.Orientation = System.Windows.Controls.Orientation.Vertical;
                ImageAwesome back_to_categories_image = new ImageAwesome
                {
                    Icon = FontAwesome.WPF.FontAwesomeIcon.ArrowCircleLeft,
                    Foreground = System.Windows.Media.Brushes.White,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    Width = 40,
                    Height = 40
                };
                back_to_categories_stack_panel.Children.Add(back_to_categories_image);
                back_to_categories_button.Content = back_to_categories_stack_panel;
                pinned_items_grid.Children.Add(back_to_categories_button);

                // Each entry's Value is a pinned-item record, and buttons are added in the order
                // this collection enumerates.
                var pinnedItems = POSSPRO_Models.PinnedItems.LoadRecordsByCategory(category);

                // All item ids are collected first so the item rows are fetched in a single call
                // rather than one call per pinned item.
                List<long> itemIds = new List<long>();

                foreach (var pinnedItem in pinnedItems)
                {
                    itemIds.Add(pinnedItem.Value.item_id);
                }

                Dictionary<long, Item> items = POSSPRO_Models.Items.GetRecordsByListOfIds(itemIds);

                foreach (var pinnedItem in pinnedItems)
                {
                    // If a pinned item's item_id is missing from the returned map, the indexer
                    // throws and drawing stops in the catch.
                    var item = items[pinnedItem.Value.item_id];

                    // The Tag holds the pinned-item record id, not the item id. Every item click
                    // handler reloads the record from this id with Convert.ToInt64.
                    System.Windows.Controls.Button pinned_items_catgory_button = new System.Windows.Controls.Button
                    {
                        Tag = pinnedItem.Value.id
                    };

                    // Mode colours and handlers: remove shows IndianRed and deletes on click, pick
                    // shows LightGreen and selects the item to move, and normal shows White and
                    // adds the item to the order.
                    if (remove)
                    {
                        pinned_items_catgory_button.Background = System.Windows.Media.Brushes.IndianRed;
                        pinned_items_catgory_button.Click += new RoutedEventHandler(remove_pinned_item_button_Click);
                    }
                    else if (reorderSelectItem1)
                    {
                        pinned_items_catgory_button.Background = System.Windows.Media.Brushes.LightGreen;
                        pinned_items_catgory_button.Click += new RoutedEventHandler(reorder_pinned_item_button_Click);
                    }
                    else if (reorderSelectItem2)
                    {
                        // In position mode the item picked first stays green and every other item
                        // turns gray. All of them commit on click, and clicking the picked item
                        // itself gives equal orders, so the commit changes nothing.
                        if (pinnedItem.Value.id == pinnedItemToOrder.id)
                        {
                            pinned_items_catgory_button.Background = System.Windows.Media.Brushes.LightGreen;
                        }
                        else
                        {
                            pinned_items_catgory_button.Background = System.Windows.Media.Brushes.LightGray;
                        }
                        pinned_items_catgory_button.Click += new RoutedEventHandler(commit_reorder_pinned_item_button_Click);
                    }
                    else
                    {
                        pinned_items_catgory_button.Background = System.Windows.Media.Brushes.White;
                        pinned_items_catgory_button.Click += new RoutedEventHandler(pinned_item_button_Click);
                    }

                    pinned_items_catgory_button.Margin = new Thickness(0, 0, 5, 5);
                    System.Windows.Controls.StackPanel stack_panel_pinned_items_category_button_stack_panel = new System.Windows.Controls.StackPanel();
                    stack_panel_pinned_items_category_button_stack_panel.Orientation = System.Windows.Controls.Orientation.Vertical;

                    System.Windows.Media.Imaging.BitmapImage image = null;
                    System.Windows.Controls.Image image_control = null;
                    // An item without a displayNumber shows its photo. image_control is built only
                    // in that case and tb1 only in the opposite case.
                    if (String.IsNullOrEmpty(pinnedItem.Value.displayNumber))
                    {
                        image = new System.Windows.Media.Imaging.BitmapImage(new Uri(LorroNia.FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto)));
                        image_control = new System.Windows.Controls.Image
                        {
                            Source = image,
                            Stretch = System.Windows.Media.Stretch.Uniform,
                            Height = 80,
                            Margin = new Thickness(0, 0, 0, 0)
                        };
                    }

                    System.Windows.Controls.TextBlock tb1 = null;
                    // A displayNumber, when present, replaces the photo with the number in large
                    // dark red text.
                    if (!String.IsNullOrEmpty(pinnedItem.Value.displayNumber))
                    {
                        tb1 = new System.Windows.Controls.TextBlock();
                        tb1.Text = pinnedItem.Value.displayNumber;
                        tb1.FontSize = 50;
                        tb1.FontWeight = System.Windows.FontWeights.UltraBold;
                        tb1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        tb1.TextAlignment = System.Windows.TextAlignment.Center;
                        tb1.Foreground = System.Windows.Media.Brushes.DarkRed;
                        tb1.Margin = new Thickness(0, 0, 0, 25);
                    }

                    // The price line is sellingPriceSc followed by the session's primary currency
                    // nativeDescription, separated by a space.
                    System.Windows.Controls.TextBlock tb2 = new System.Windows.Controls.TextBlock
                    {
                        Text = item.sellingPriceSc + " " + LorroNia.Session.primary_currency.nativeDescription
                    };

                    // White text is used in remove and pick modes so it reads on the IndianRed and
                    // LightGreen backgrounds. Position mode and normal mode use purple text, as on
                    // the gray, green and white backgrounds.
                    if (remove || reorderSelectItem1)
                        tb2.Foreground = System.Windows.Media.Brushes.White;
                    else
                        tb2.Foreground = System.Windows.Media.Brushes.Purple;
                    tb2.FontSize = 13;
                    tb2.FontWeight = System.Windows.FontWeights.UltraBold;
                    tb2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    tb2.TextAlignment = System.Windows.TextAlignment.Center;
                    tb2.TextWrapping = System.Windows.TextWrapping.Wrap;
                    tb2.Margin = new Thickness(0, 0, 0, 0);

                    System.Windows.Controls.TextBlock tb3 = new System.Windows.Controls.TextBlock
                    {
                        Text = item.barCode + System.Environment.NewLine + item.name
                    };
                    if (remove || reorderSelectItem1)
                        tb3.Foreground = System.Windows.Media.Brushes.White;
                    else
                        tb3.Foreground = System.Windows.Media.Brushes.Black;
                    tb3.FontSize = 11;
                    tb3.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    tb3.TextAlignment = System.Windows.TextAlignment.Center;
                    tb3.TextWrapping = System.Windows.TextWrapping.Wrap;
                    tb3.Margin = new Thickness(0, 0, 0, 0);
                    // tb4 is the banner line at the top of each button. In normal mode it is a
                    // bare newline at the same font size, so the photo or number sits at the same
                    // height as in the other modes.
                    if (remove)
                    {
                        System.Windows.Controls.TextBlock tb4 = new System.Windows.Controls.TextBlock
                        {
                            Text = "Click to Remove" + System.Environment.NewLine,
                            Foreground = System.Windows.Media.Brushes.White,
                            FontSize = 15,
                            FontWeight = System.Windows.FontWeights.UltraBold,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                            TextAlignment = System.Windows.TextAlignment.Center,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Margin = new Thickness(0, 0, 0, 0)
                        };

                        stack_panel_pinned_items_category_button_stack_panel.Children.Add(tb4);
                    }
                    else if (reorderSelectItem1)
                    {
                        System.Windows.Controls.TextBlock tb4 = new System.Windows.Controls.TextBlock
                        {
                            Text = "Click to Reorder" + System.Environment.NewLine,
                            Foreground = System.Windows.Media.Brushes.White,
                            FontSize = 15,
                            FontWeight = System.Windows.FontWeights.UltraBold,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                            TextAlignment = System.Windows.TextAlignment.Center,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Margin = new Thickness(0, 0, 0, 0)
                        };

                        stack_panel_pinned_items_category_button_stack_panel.Children.Add(tb4);
                    }
                    else if (reorderSelectItem2)
                    {
                        System.Windows.Controls.TextBlock tb4 = new System.Windows.Controls.TextBlock
                        {
                            Text = "Select Position" + System.Environment.NewLine,
                            Foreground = System.Windows.Media.Brushes.White,
                            FontSize = 15,
                            FontWeight = System.Windows.FontWeights.UltraBold,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                            TextAlignment = System.Windows.TextAlignment.Center,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Margin = new Thickness(0, 0, 0, 0)
                        };

                        stack_panel_pinned_items_category_button_stack_panel.Children.Add(tb4);
                    }
                    else
                    {
                        System.Windows.Controls.TextBlock tb4 = new System.Windows.Controls.TextBlock
                        {
                            Text = System.Environment.NewLine,
                            Foreground = System.Windows.Media.Brushes.Black,
                            FontSize = 15,
                            FontWeight = System.Windows.FontWeights.UltraBold,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                            TextAlignment = System.Windows.TextAlignment.Center,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Margin = new Thickness(0, 0, 0, 0)
                        };

                        stack_panel_pinned_items_category_button_stack_panel.Children.Add(tb4);
                    }

                    // The children are stacked as banner, then photo or number, then price, then
                    // barcode and name. Because the photo and number are built under opposite
                    // tests, the control added here is the one that was built.
                    if (String.IsNullOrEmpty(pinnedItem.Value.displayNumber))
                    {
                        stack_panel_pinned_items_category_button_stack_panel.Children.Add(image_control);
                    }
                    else
                    {
                        stack_panel_pinned_items_category_button_stack_panel.Children.Add(tb1);
                    }

                    stack_panel_pinned_items_category_button_stack_panel.Children.Add(tb2);
                    stack_panel_pinned_items_category_button_stack_panel.Children.Add(tb3);
                    pinned_items_catgory_button.Content = stack_panel_pinned_items_category_button_stack_panel;
                    pinned_items_grid.Children.Add(pinned_items_catgory_button);
                }

                // The add, remove and reorder buttons appear only when the window's permissions
                // include "manage_pinned_items" under "order". Without it the only extra button in
                // the grid is the back button.
                bool hasPermission = SolleRia.permissions.SearchForPermission(permissions, "order", "manage_pinned_items");
                if (hasPermission)
                {
                    //add button
                    System.Windows.Controls.Button add_pinned_items_button = new System.Windows.Controls.Button();
                    // Opens the pinned-items form, or brings it forward if it is already open.
                    add_pinned_items_button.Click += new RoutedEventHandler(addPinnedItem);
                    add_pinned_items_button.Background = System.Windows.Media.Brushes.Transparent;
                    add_pinned_items_button.Margin = new Thickness(0, 0, 5, 5);
                    System.Windows.Controls.StackPanel stack_panel_pinned_items_button_stack_panel_add = new System.Windows.Controls.StackPanel();
                    stack_panel_pinned_items_button_stack_panel_add.Orientation = System.Windows.Controls.Orientation.Vertical;
                    ImageAwesome image_control_add = new ImageAwesome
                    {
                        Icon = FontAwesome.WPF.FontAwesomeIcon.PlusCircle,
                        Foreground = System.Windows.Media.Brushes.White,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        Width = 40,
                        Height = 40
                    };
                    stack_panel_pinned_items_button_stack_panel_add.Children.Add(image_control_add);
                    add_pinned_items_button.Content = stack_panel_pinned_items_button_stack_panel_add;
                    pinned_items_grid.Children.Add(add_pinned_items_button);

                    //remove button
                    System.Windows.Controls.Button remove_pinned_items_button = new System.Windows.Controls.Button();
                    // Switches remove mode on or off through RemovePinnedItem.
                    remove_pinned_items_button.Click += new RoutedEventHandler(RemovePinnedItem);
                    remove_pinned_items_button.Background = System.Windows.Media.Brushes.Transparent;
                    remove_pinned_items_button.Margin = new Thickness(0, 0, 5, 5);
                    System.Windows.Controls.StackPanel stack_panel_pinned_items_button_stack_panel_remove = new System.Windows.Controls.StackPanel();
                    stack_panel_pinned_items_button_stack_panel_remove.Orientation = System.Windows.Controls.Orientation.Vertical;
                    ImageAwesome image_control_remove = new ImageAwesome
                    {
                        Icon = FontAwesome.WPF.FontAwesomeIcon.MinusCircle,
                        Foreground = System.Windows.Media.Brushes.White,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        Width = 40,
                        Height = 40
                    };
                    stack_panel_pinned_items_button_stack_panel_remove.Children.Add(image_control_remove);
                    remove_pinned_items_button.Content = stack_panel_pinned_items_button_stack_panel_remove;
                    pinned_items_grid.Children.Add(remove_pinned_items_button);


                    //reorder button
                    System.Windows.Controls.Button reorder_pinned_items_button = new System.Windows.Controls.Button();
                    // Switches pick mode on or off through ReorderPinnedItem.
                    reorder_pinned_items_button.Click += new RoutedEventHandler(ReorderPinnedItem);
                    reorder_pinned_items_button.Background = System.Windows.Media.Brushes.Transparent;
                    reorder_pinned_items_button.Margin = new Thickness(0, 0, 5, 5);
                    System.Windows.Controls.StackPanel stack_panel_pinned_items_button_stack_panel_reorder = new System.Windows.Controls.StackPanel();
                    stack_panel_pinned_items_button_stack_panel_reorder.Orientation = System.Windows.Controls.Orientation.Vertical;
                    ImageAwesome image_control_reorder = new ImageAwesome
                    {
                        Icon = FontAwesome.WPF.FontAwesomeIcon.Retweet,
                        Foreground = System.Windows.Media.Brushes.White,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        Width = 40,
                        Height = 40
                    };
                    stack_panel_pinned_items_button_stack_panel_reorder.Children.Add(image_control_reorder);
                    reorder_pinned_items_button.Content = stack_panel_pinned_items_button_stack_panel_reorder;
                    pinned_items_grid.Children.Add(reorder_pinned_items_button);
                }

                // Rows are sized from pinnedItems.Count alone. The back button and the management
                // buttons are not part of that count.
                EVBEVEL.UIUniformGridHelper.DynamicallySetSalesNumberOfRows(pinnedItems.Count, 3, true, pinned_items_grid);

                loader.Close();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Two lookups turn the button's record id into an item: first the pinned record, then the
        /// item it points to.
        /// </summary>
        private void pinned_item_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pinnedItem = POSSPRO_Models.PinnedItems.LoadRecordByid(Convert.ToInt64((sender as System.Windows.Controls.Button).Tag));
                var item = POSSPRO_Models.Items.LoadRecordByID(pinnedItem.item_id);

                // Writing the barcode into upc_txt and calling AddItemToGridIfValid sends the item
                // down the same path as a barcode typed into that box. Any text already in upc_txt
                // is replaced.
                upc_txt.Text = item.barCode;

                AddItemToGridIfValid();

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void remove_pinned_item_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pinnedItem = POSSPRO_Models.PinnedItems.LoadRecordByid(Convert.ToInt64((sender as System.Windows.Controls.Button).Tag));

                // The count is taken for the category stored in the session, not the record's own
                // category. Deletion goes ahead only while more than one item remains: with 2
                // items the count is 2 > 1 and the record is deleted, while with 1 item the user
                // is notified and nothing changes.
                if (POSSPRO_Models.PinnedItems.CountPinnedItemsInCategory(LorroNia.Session.GetSessionVariable("pinnedItemsCategory")) > 1)
                {
                    POSSPRO_Models.PinnedItems.DeleteRecord(pinnedItem.id);
                }
                else
                {
                    Message.Notify("Cannot Delete Only Item in Category. Each category should include at least 1 Item!", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                }

                // The grid is redrawn with default flags in both branches, which also ends remove
                // mode. Removing another item requires pressing the remove button again.
                DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"));

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void reorder_pinned_item_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first reorder click stores this record in a field for the commit handler.
                // The commit compares against its itemOrder as loaded at this moment.
                pinnedItemToOrder = POSSPRO_Models.PinnedItems.LoadRecordByid(Convert.ToInt64((sender as System.Windows.Controls.Button).Tag));

                // The grid is redrawn in position mode. Because the draw clears
                // PinnedItemsMarkedToBeReordered, pressing the reorder toolbar button next goes
                // back to pick mode rather than to normal mode.
                DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"), false, false, true);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void commit_reorder_pinned_item_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The second click loads the target record. Its category, not the session value,
                // decides which records are loaded for renumbering.
                pinnedItemOrderToPosition = POSSPRO_Models.PinnedItems.LoadRecordByid(Convert.ToInt64((sender as System.Windows.Controls.Button).Tag));

                // The whole category is loaded so that every record between the old and new
                // positions can be shifted.
                var pinnedItems = POSSPRO_Models.PinnedItems.LoadRecordsByCategory(pinnedItemOrderToPosition.category);

                // This branch handles moving an item to a higher order. The else branch handles
                // moving to a lower or equal order.
                if (pinnedItemToOrder.itemOrder < pinnedItemOrderToPosition.itemOrder)
                {
                    if (pinnedItemToOrder.itemOrder == pinnedItemOrderToPosition.itemOrder)
                    {
                        //do nothing save resources 
                    }
                    else if (pinnedItemToOrder.itemOrder == (pinnedItemOrderToPosition.itemOrder) - 1)
                    {
                        // Moving one step forward is a plain swap. With orders 3 and 4, the moved
                        // record gets 4 and the target gets 3, and only these two records are
                        // written.
                        long tempitemorder = 0;
                        tempitemorder = pinnedItemToOrder.itemOrder;
                        pinnedItemToOrder.itemOrder = pinnedItemOrderToPosition.itemOrder;
                        pinnedItemOrderToPosition.itemOrder = tempitemorder;

                        POSSPRO_Models.PinnedItems.UpdateRecord(pinnedItemToOrder);
                        POSSPRO_Models.PinnedItems.UpdateRecord(pinnedItemOrderToPosition);
                    }
                    else
                    {
                        foreach (var pinnedItem in pinnedItems)
                        {
                            if (pinnedItem.Value.id == pinnedItemToOrder.id)
                            {
                                // The moved record takes the target's slot, and the target and
                                // the records in between close the gap. Moving 2 onto 5 in orders
                                // 1 to 5 gives the moved record 5 and turns 3, 4 and 5 into 2, 3
                                // and 4.
                                pinnedItem.Value.itemOrder = pinnedItemOrderToPosition.itemOrder;
                            }
                            else if (pinnedItem.Value.itemOrder > pinnedItemToOrder.itemOrder && pinnedItem.Value.itemOrder <= pinnedItemOrderToPosition.itemOrder)
                            {
                                // Records after the moved one, up to and including the target,
                                // step down by one to fill the slot the moved record left. The
                                // moved record itself is handled by the first test.
                                pinnedItem.Value.itemOrder = pinnedItem.Value.itemOrder - 1;
                            }
                            else
                            {
                                // do nothing save cpu usage
                            }

                            // Every record in the category is written back, whether its order
                            // changed or not.
                            POSSPRO_Models.PinnedItems.UpdateRecord(pinnedItem.Value);
                        }
                    }
                }
                else
                {
                    // Equal orders mean the picked item was clicked again, so nothing is written.
                    if (pinnedItemToOrder.itemOrder == pinnedItemOrderToPosition.itemOrder)
                    {
                        //do nothing save resources 
                    }
                    else
                    {
                        // The moved record takes the target's slot, and records from the target up
                        // to, but not including, the moved record's old order step up by one.
                        // Moving 5 onto 2 in orders 1 to 5 gives the moved record 2 and turns 2, 3
                        // and 4 into 3, 4 and 5. Moving one step back, such as 4 onto 3, goes
                        // through this loop and has the same effect as a swap.
                        foreach (var pinnedItem in pinnedItems)
                        {
                            if (pinnedItem.Value.id == pinnedItemToOrder.id)
                            {
                                pinnedItem.Value.itemOrder = pinnedItemOrderToPosition.itemOrder;
                            }
                            else if (pinnedItem.Value.itemOrder >= pinnedItemOrderToPosition.itemOrder && pinnedItem.Value.itemOrder < pinnedItemToOrder.itemOrder)
                            {
                                pinnedItem.Value.itemOrder = pinnedItem.Value.itemOrder + 1;
                            }
                            else
                            {
                                // do nothing save cpu usage
                            }

                            // As in the forward case, each record is written back even when
                            // unchanged.
                            POSSPRO_Models.PinnedItems.UpdateRecord(pinnedItem.Value);
                        }
                    }
                }

                // The grid is redrawn in normal mode for the session's category, ending position
                // mode. Both record fields keep their values until the next reorder.
                DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"));
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Collapses the items area to 0 and gives the categories area the window height without
        /// the 200 subtraction. For example, an ActualHeight of 1000 gives 1000 - 40 - 133 - 40 =
        /// 787.
        /// </summary>
        private void showCategories(object sender, RoutedEventArgs e)
        {
            try
            {
                pinned_items_grid_brd.Height = 0;
                pinned_items_scroll_view.Height = 0;

                categories_grid_brd.Height = (this.ActualHeight - 40 - 133 - 40);
                categories_scroll_view.Height = (this.ActualHeight - 40 - 133 - 40);

                AnimateCloseSliders();

                category_name_lbl.Text = "Pinned Items Categories";
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void addPinnedItem(object sender, RoutedEventArgs e)
        {
            try
            {
                // The form is found by its type name. If an instance is already open it is
                // activated and maximized instead of a second one being opened.
                Window is_already_open = UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Transactions.PinnedItems.PinnedItems");

                if (is_already_open != null)
                {
                    is_already_open.Activate();
                    is_already_open.WindowState = WindowState.Maximized;
                }
                else
                {
                    // The grid is not redrawn here, so items added in that form appear only after
                    // the next DrawPinnedItems call.
                    dynamic pinnedItems = UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.PinnedItems.PinnedItems", this, false, false);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void addPinnedItemCategory(object sender, RoutedEventArgs e)
        {
            try
            {
                // The stored category is set to an empty string before the form is shown or
                // activated. The remove, reorder and commit handlers that read this variable then
                // get an empty category until a category button stores a name again.
                LorroNia.Session.SetSessionVariable("pinnedItemsCategory", String.Empty);

                Window is_already_open = UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Transactions.PinnedItems.PinnedItems");

                if (is_already_open != null)
                {
                    is_already_open.Activate();
                    is_already_open.WindowState = WindowState.Maximized;
                }
                else
                {
                    dynamic pinnedItem = UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.PinnedItems.PinnedItems", this, false, false);
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void RemovePinnedItem(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is set after drawing because DrawPinnedItems clears it. A second press
                // redraws in normal mode and leaves remove mode.
                if (PinnedItemsMarkedToBeRemoved)
                {
                    DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"));
                    PinnedItemsMarkedToBeRemoved = false;
                }
                else
                {
                    DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"), true);
                    PinnedItemsMarkedToBeRemoved = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void ReorderPinnedItem(object sender, RoutedEventArgs e)
        {
            try
            {
                // This works like RemovePinnedItem with pick mode. From position mode the flag is
                // already false, so a press redraws in pick mode.
                if (PinnedItemsMarkedToBeReordered)
                {
                    DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"));
                    PinnedItemsMarkedToBeReordered = false;
                }
                else
                {
                    DrawPinnedItems(LorroNia.Session.GetSessionVariable("pinnedItemsCategory"), false, true);
                    PinnedItemsMarkedToBeReordered = true;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void RemovePinnedItemCategory(object sender, RoutedEventArgs e)
        {
            try
            {
                // This toggles category removal through DrawPinnedItemCategories and keeps the
                // flag in this method's own hands, since that draw is not shown resetting it.
                if (PinnedItemsCategoriesMarkedToBeRemoved)
                {
                    DrawPinnedItemCategories();
                    PinnedItemsCategoriesMarkedToBeRemoved = false;
                }
                else
                {
                    DrawPinnedItemCategories(true);
                    PinnedItemsCategoriesMarkedToBeRemoved = true;
                }

                // The item buttons are removed in both branches, so no buttons from the previous
                // category stay on screen. The session category and the items area's height are
                // left unchanged.
                pinned_items_grid.Children.Clear();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
