/*
 * Builds and drives the pinned-items panel of the sales window. DrawPinnedItems clears
 * pinned_items_grid and refills it with a back button, one button per pinned record whose item is
 * found, and, when the user holds the manage_pinned_items permission and Sales.userChanged is
 * false, add, edit, remove and reorder buttons. Its boolean flags pick a mode that sets each item
 * button's color, caption and click handler, so handlers switch modes by redrawing with other
 * flags. Reordering takes two clicks: the first stores pinnedItemToOrder and redraws in
 * select-position mode; the second renumbers itemOrder values, saves them and redraws. The current
 * category comes from the "pinnedItemsCategory" session variable, and the PinnedItemsMarkedToBe*
 * fields record which management mode is showing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Reflection;
using DrameTra.Forms.Loaders;
using POSSPRO_Notifications;
using EVBEVEL;
using LorroNia;
using FontAwesome.WPF;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using POSSPRO_Models;
using System.Linq;
using SolleRia;
using System.Threading.Tasks;
using System.ComponentModel;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for Sales.xaml
    /// </summary>
    public partial class Sales : Window
    {
        /// <summary>
        /// Rebuilds the whole grid on each call. When several flags are true, the first in the
        /// order remove, reorderSelectItem1, edit, reorderSelectItem2 decides the mode. With all
        /// flags false, the item buttons add an item to the sale. In normal mode a button's Tag
        /// holds the dictionary key; in every other mode it holds the pinned record id, which the
        /// mode handlers convert with Convert.ToInt64.
        /// </summary>
        public void DrawPinnedItems(string category, bool remove = false, bool reorderSelectItem1 = false, bool reorderSelectItem2 = false, bool edit = false) 
        {
            // Declared outside the try so the finally block can close the loader even when an
            // exception is thrown. It stays null if opening the form fails, which the
            // null-conditional Close allows.
            Loader loader = null;
            try
            {
                EVBEVEL.UILoader.loader_description = "Generating Pinned Items ...";
                loader = (Loader)UIFormsHelper.OpenForm("DrameTra.Forms.Loaders.Loader", this);

                EVBEVEL.UILoader.DoEvents();

                // Both flags are cleared on every draw, so callers that enter remove or reorder
                // mode must set their flag after this method returns, as the handlers below do.
                // The edit flag is not touched here.
                PinnedItemsMarkedToBeRemoved = false;
                PinnedItemsMarkedToBeReordered = false;
                category_name_lbl.Text = category;
                // Both panels get half of the window height left after a fixed 210 and twice
                // dualPricingExtraHeight. For example, ActualHeight 810 with
                // dualPricingExtraHeight 20 gives (810 - 210 - 40) / 2 = 280.
                pinned_items_grid_brd.Height = ((ActualHeight - 210 - (dualPricingExtraHeight * 2)) / 2);
                pinned_items_scroll_view.Height = ((ActualHeight - 210 - (dualPricingExtraHeight * 2)) / 2);
                // Removing the old children before adding the back button keeps the back button as
                // the first child on every redraw.
                pinned_items_grid.Children.Clear();
                Button back_btn = new Button();
                back_btn.Click += showCategories;
                back_btn.Background = System.Windows.Media.Brushes.Transparent;
                back_btn.Margin = new Thickness(0, 0, 5, 5);
                back_btn.Foreground = System.Windows.Media.Brushes.Purple;
                StackPanel back_sp = new StackPanel();
                back_sp.Orientation = Orientation.Vertical;
                ImageAwesome back_img = new ImageAwesome
                {
                    Icon = FontAwesomeIcon.ArrowCircleLeft,
                    Foreground = System.Windows.Media.Brushes.White,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Width = 40,
                    Height = 40
                };
                back_sp.Children.Add(back_img);
                back_btn.Content = back_sp;

                pinned_items_grid.Children.Add(back_btn);

                // The item ids are gathered first so that all item details for the category come
                // from one GetRecordsByListOfIds call, not one lookup per pinned record.
                Dictionary<string, PinnedItem> pinnedItems = POSSPRO_Models.PinnedItems.LoadRecordsByCategory(category);
                List<long> PinnedItemIds = new List<long>();
                foreach (KeyValuePair<string, PinnedItem> kvp in pinnedItems)
                {
                    PinnedItemIds.Add(kvp.Value.item_id);
                }
                Dictionary<long, Item> itemsInfo = POSSPRO_Models.Items.GetRecordsByListOfIds(PinnedItemIds);
                foreach (KeyValuePair<string, PinnedItem> kvp in pinnedItems)
                {
                    // A pinned record whose item_id has no entry in itemsInfo gets no button and
                    // is skipped without notice.
                    if (itemsInfo.ContainsKey(kvp.Value.item_id) == true)
                    {
                        Item item = itemsInfo[kvp.Value.item_id];
                        Button pinned_item_btn = new Button
                        {
                            Tag = kvp.Value.id
                        };

                        if (remove == true)
                        {
                            pinned_item_btn.Background = System.Windows.Media.Brushes.IndianRed;
                            pinned_item_btn.Click += remove_pinned_item_button_Click;
                        }
                        else if (reorderSelectItem1 == true)
                        {
                            pinned_item_btn.Background = System.Windows.Media.Brushes.LightGreen;
                            pinned_item_btn.Click += reorder_pinned_item_button_Click;
                        }
                        else if (edit == true) 
                        {
                            pinned_item_btn.Background = System.Windows.Media.Brushes.YellowGreen;
                            pinned_item_btn.Click += edit_pinned_item_button_Click;
                        }
                        else if (reorderSelectItem2 == true)
                        {
                            // Select-position mode needs pinnedItemToOrder to be set, which
                            // reorder_pinned_item_button_Click does before it redraws. The item
                            // picked in the first step shows LightGreen and every other item shows
                            // LightGray.
                            pinned_item_btn.Background = kvp.Value.id != pinnedItemToOrder.id ? System.Windows.Media.Brushes.LightGray : System.Windows.Media.Brushes.LightGreen;
                            pinned_item_btn.Click += commit_reorder_pinned_item_button_Click;
                        }
                        else
                        {
                            // Normal mode replaces the button made above so that its Tag is the
                            // dictionary key rather than the record id. pinned_item_button_Click
                            // passes that key to AddItemToGridIfValid.
                            pinned_item_btn = new Button
                            {
                                Tag = kvp.Key
                            };
                            pinned_item_btn.Background = System.Windows.Media.Brushes.White;
                            pinned_item_btn.Click += pinned_item_button_Click;
                        }

                        pinned_item_btn.Margin = new Thickness(0, 0, 5, 5);
                        StackPanel sp = new StackPanel();
                        sp.Orientation = Orientation.Vertical;

                        BitmapImage itemImg = null;
                        Image img = null;
                        TextBlock displayNumberTextBlock = null;

                        // A record with an empty or null displayNumber shows the item photo at
                        // height 80, using the path from GetDefaultImageOrImage. Otherwise the
                        // display number is drawn as large dark red text instead of a picture.
                        if (String.IsNullOrEmpty(kvp.Value.displayNumber))
                        {
                            itemImg = new BitmapImage(new Uri(FilesAndFolders.GetDefaultImageOrImage(item.itemPhoto)));
                            img = new Image();
                            img.Source = itemImg;
                            img.Stretch = System.Windows.Media.Stretch.Uniform;
                            img.Height = 80;
                            img.Margin = new Thickness(0, 0, 0, 0);
                        } 
                        else
                        {
                            displayNumberTextBlock = new TextBlock();
                            displayNumberTextBlock.Text = kvp.Value.displayNumber;
                            displayNumberTextBlock.FontSize = 50;
                            displayNumberTextBlock.FontWeight = FontWeights.UltraBold;
                            displayNumberTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                            displayNumberTextBlock.TextAlignment = TextAlignment.Center;
                            displayNumberTextBlock.Foreground = System.Windows.Media.Brushes.DarkRed;
                            displayNumberTextBlock.Margin = new Thickness(0, 0, 0, 25);
                        }

                        TextBlock priceTxt = new TextBlock();
                        // The price is the item's sellingPriceSc formatted by
                        // Formatting.FormatNumber, followed by the session's primary currency
                        // description.
                        priceTxt.Text = Formatting.FormatNumber(item.sellingPriceSc.ToString()) + " " + Session.primary_currency.nativeDescription;
                        // White text is used on the IndianRed and LightGreen backgrounds of remove
                        // and first-step reorder modes. Edit, select-position and normal modes
                        // keep purple.
                        priceTxt.Foreground = (remove == true || reorderSelectItem1 == true) ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.Purple;
                        priceTxt.FontSize = 13;
                        priceTxt.FontWeight = FontWeights.UltraBold;
                        priceTxt.HorizontalAlignment = HorizontalAlignment.Center;
                        priceTxt.TextAlignment = TextAlignment.Center;
                        priceTxt.TextWrapping = TextWrapping.Wrap;
                        priceTxt.Margin = new Thickness(0, 0, 0, 0);

                        TextBlock itemTxt = new TextBlock();
                        // The caption puts the barcode on the first line and the item name on the
                        // second.
                        string itemBarCodeText = item.barCode + Environment.NewLine + item.name;
                        itemTxt.Text = itemBarCodeText;
                        itemTxt.Foreground = (remove == true || reorderSelectItem1 == true) ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.Black;
                        itemTxt.FontSize = 11;
                        itemTxt.HorizontalAlignment = HorizontalAlignment.Center;
                        itemTxt.TextAlignment = TextAlignment.Center;
                        itemTxt.TextWrapping = TextWrapping.Wrap;
                        itemTxt.Margin = new Thickness(0, 0, 0, 0);

                        // The mode caption is chosen with the same priority as the background and
                        // handler above, so each button's caption always matches its click
                        // handler.
                        if (remove == true)
                        {
                            TextBlock removePinnedItemTxt = new TextBlock();
                            removePinnedItemTxt.Text = "Click to Remove" + Environment.NewLine;
                            removePinnedItemTxt.Foreground = System.Windows.Media.Brushes.White;
                            removePinnedItemTxt.FontSize = 15;
                            removePinnedItemTxt.FontWeight = FontWeights.UltraBold;
                            removePinnedItemTxt.HorizontalAlignment = HorizontalAlignment.Center;
                            removePinnedItemTxt.TextAlignment = TextAlignment.Center;
                            removePinnedItemTxt.TextWrapping = TextWrapping.Wrap;
                            removePinnedItemTxt.Margin = new Thickness(0, 0, 0, 0);

                            sp.Children.Add(removePinnedItemTxt);
                        } 
                        else if (reorderSelectItem1 == true)
                        {
                            TextBlock reorderPinnedItemTxt = new TextBlock();
                            reorderPinnedItemTxt.Text = "Click to Reorder" + Environment.NewLine;
                            reorderPinnedItemTxt.Foreground = System.Windows.Media.Brushes.White;
                            reorderPinnedItemTxt.FontSize = 15;
                            reorderPinnedItemTxt.FontWeight = FontWeights.UltraBold;
                            reorderPinnedItemTxt.HorizontalAlignment = HorizontalAlignment.Center;
                            reorderPinnedItemTxt.TextAlignment = TextAlignment.Center;
                            reorderPinnedItemTxt.TextWrapping = TextWrapping.Wrap;
                            reorderPinnedItemTxt.Margin = new Thickness(0, 0, 0, 0);

                            sp.Children.Add(reorderPinnedItemTxt);
                        } 
                        else if (edit == true)
                        {
                            TextBlock editPinnedItemTxt = new TextBlock();
                            editPinnedItemTxt.Text = "Click to Edit" + Environment.NewLine;
                            editPinnedItemTxt.Foreground = System.Windows.Media.Brushes.White;
                            editPinnedItemTxt.FontSize = 15;
                            editPinnedItemTxt.FontWeight = FontWeights.UltraBold;
                            editPinnedItemTxt.HorizontalAlignment = HorizontalAlignment.Center;
                            editPinnedItemTxt.TextAlignment = TextAlignment.Center;
                            editPinnedItemTxt.TextWrapping = TextWrapping.Wrap;
                            editPinnedItemTxt.Margin = new Thickness(0, 0, 0, 0);

                            sp.Children.Add(editPinnedItemTxt);
                        }
                        else if (reorderSelectItem2 == true)
                        {
                            TextBlock emptyTxt = new TextBlock();
                            emptyTxt.Text = "Select Position" + Environment.NewLine;
                            emptyTxt.Foreground = System.Windows.Media.Brushes.White;
                            emptyTxt.FontSize = 15;
                            emptyTxt.FontWeight = FontWeights.UltraBold;
                            emptyTxt.HorizontalAlignment = HorizontalAlignment.Center;
                            emptyTxt.TextAlignment = TextAlignment.Center;
                            emptyTxt.TextWrapping = TextWrapping.Wrap;
                            emptyTxt.Margin = new Thickness(0, 0, 0, 0);

                            sp.Children.Add(emptyTxt);
                        }
                        else
                        {
                            // In normal mode a blank line at the same font size takes the
                            // caption's place, and nothing is written in it.
                            TextBlock emptyTxt = new TextBlock();
                            emptyTxt.Text = Environment.NewLine;
                            emptyTxt.Foreground = System.Windows.Media.Brushes.Black;
                            emptyTxt.FontSize = 15;
                            emptyTxt.FontWeight = FontWeights.UltraBold;
                            emptyTxt.HorizontalAlignment = HorizontalAlignment.Center;
                            emptyTxt.TextAlignment = TextAlignment.Center;
                            emptyTxt.TextWrapping = TextWrapping.Wrap;
                            emptyTxt.Margin = new Thickness(0, 0, 0, 0);

                            sp.Children.Add(emptyTxt);
                        }
                        // Each button stacks its children in this order: caption, then the photo
                        // or display number, then the price, then the barcode and name.
                        if (String.IsNullOrEmpty(kvp.Value.displayNumber))
                        {
                            sp.Children.Add(img);
                        }
                        else
                        {
                            sp.Children.Add(displayNumberTextBlock);
                        }

                        sp.Children.Add(priceTxt);
                        sp.Children.Add(itemTxt);
                        pinned_item_btn.Content = sp;

                        pinned_items_grid.Children.Add(pinned_item_btn);
                    }
                }

                // The management buttons go after all item buttons. They appear only when the
                // permission check passes and Sales.userChanged is false, so without them the grid
                // holds only the back button and the items.
                if (SolleRia.permissions.SearchForPermission(permissions, "sales", "manage_pinned_items") == true && Sales.userChanged == false)
                {
                    Button add_btn = new Button();
                    add_btn.Click += addPinnedItem;
                    add_btn.Background = System.Windows.Media.Brushes.Transparent;
                    add_btn.Margin = new Thickness(0, 0, 5, 5);
                    StackPanel add_sp = new StackPanel();
                    add_sp.Orientation = Orientation.Vertical;
                    ImageAwesome add_img = new ImageAwesome
                    {
                        Icon = FontAwesomeIcon.PlusCircle,
                        Foreground = System.Windows.Media.Brushes.White,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Width = 40,
                        Height = 40
                    };
                    add_sp.Children.Add(add_img);
                    add_btn.Content = add_sp;

                    pinned_items_grid.Children.Add(add_btn);

                    Button edit_btn = new Button();
                    edit_btn.Click += EditPinnedItem;
                    edit_btn.Background = System.Windows.Media.Brushes.Transparent;
                    edit_btn.Margin = new Thickness(0, 0, 5, 5);
                    StackPanel edit_sp = new StackPanel();
                    edit_sp.Orientation = Orientation.Vertical;
                    ImageAwesome edit_img = new ImageAwesome
                    {
                        Icon = FontAwesomeIcon.PencilSquareOutline,
                        Foreground = System.Windows.Media.Brushes.White,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Width = 40,
                        Height = 40
                    };
                    edit_sp.Children.Add(edit_img);
                    edit_btn.Content = edit_sp;

                    pinned_items_grid.Children.Add(edit_btn);

                    Button remove_btn = new Button();
                    remove_btn.Click += RemovePinnedItem;
                    remove_btn.Background = System.Windows.Media.Brushes.Transparent;
                    remove_btn.Margin = new Thickness(0, 0, 5, 5);
                    StackPanel remove_sp = new StackPanel();
                    remove_sp.Orientation = Orientation.Vertical;
                    ImageAwesome remove_img = new ImageAwesome
                    {
                        Icon = FontAwesomeIcon.MinusCircle,
                        Foreground = System.Windows.Media.Brushes.White,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Width = 40,
                        Height = 40
                    };
                    remove_sp.Children.Add(remove_img);
                    remove_btn.Content = remove_sp;

                    pinned_items_grid.Children.Add(remove_btn);

                    Button reorder_btn = new Button();
                    reorder_btn.Click += ReorderPinnedItem;
                    reorder_btn.Background = System.Windows.Media.Brushes.Transparent;
                    reorder_btn.Margin = new Thickness(0, 0, 5, 5);
                    StackPanel reorder_sp = new StackPanel();
                    reorder_sp.Orientation = Orientation.Vertical;
                    ImageAwesome reorder_img = new ImageAwesome
                    {
                        Icon = FontAwesomeIcon.Retweet,
                        Foreground = System.Windows.Media.Brushes.White,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Width = 40,
                        Height = 40
                    };
                    reorder_sp.Children.Add(reorder_img);
                    reorder_btn.Content = reorder_sp;

                    pinned_items_grid.Children.Add(reorder_btn);
                }

                // The row count is based on pinnedItems.Count. That total includes records skipped
                // above for a missing item, and it does not include the back or management
                // buttons.
                UIUniformGridHelper.DynamicallySetSalesNumberOfRows(pinnedItems.Count, 3, true, pinned_items_grid);
            }
            catch (Exception e)
            {
                // Any failure while building is logged and shown in a message box. The grid is
                // left with whatever children were added before the exception, and the finally
                // block still closes the loader.
                Log.LogError(e);
                Message.Show(this, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                loader?.Close();
            }
        }

        private void pinned_item_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In normal mode the Tag is the pinned dictionary key. After the item is added,
                // the UPC box is cleared and focused again for the next scan.
                AddItemToGridIfValid((sender as Button).Tag.ToString());
                upc_txt.Text = "";
                upc_txt.Focus();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void remove_pinned_item_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Message.Show returns the caption of the button pressed, and only "Yes"
                // continues. Any other answer leaves the grid and the data unchanged.
                String removePinnedItem = Message.Show(this, "Are you sure you want to remove pinned item?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                if (removePinnedItem == "Yes")
                {
                    PinnedItem record = POSSPRO_Models.PinnedItems.LoadRecordByid(Convert.ToInt64((sender as Button).Tag));
                    // The count uses the session category, not record.category. A record is
                    // deleted only when its category holds more than one pinned item, so the last
                    // item in a category can never be removed here.
                    if (POSSPRO_Models.PinnedItems.CountPinnedItemsInCategory(Session.GetSessionVariable("pinnedItemsCategory")) > 1)
                    {
                        POSSPRO_Models.PinnedItems.DeleteRecord(record.id);
                    }
                    else
                    {
                        Message.Notify("Cannot Delete Only Item in Category. Each category should include at least 1 Item!", "Error", ToastNotificationType.Error);
                    }
                    // The grid is redrawn in remove mode whether or not the delete happened. The
                    // flag is set after the redraw because DrawPinnedItems clears it.
                    DrawPinnedItems(Session.GetSessionVariable("pinnedItemsCategory"), true);
                    this.PinnedItemsMarkedToBeRemoved = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void edit_pinned_item_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The record is loaded by the id stored in the button's Tag. The PinnedItems form
                // is then opened with true as the third argument and filled from that record.
                PinnedItem pinnedItemToEdit = POSSPRO_Models.PinnedItems.LoadRecordByid(Convert.ToInt64((sender as Button).Tag));

                DrameTra.Forms.Transactions.PinnedItems.PinnedItems form = (DrameTra.Forms.Transactions.PinnedItems.PinnedItems)UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.PinnedItems.PinnedItems", this, true);

                form.FillFormRecord(pinnedItemToEdit);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void reorder_pinned_item_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the first step of a reorder. The chosen record is kept in a field so
                // that the select-position draw can highlight it and
                // commit_reorder_pinned_item_button_Click can read its current itemOrder.
                this.pinnedItemToOrder = POSSPRO_Models.PinnedItems.LoadRecordByid(Convert.ToInt64((sender as Button).Tag));
                // These positional arguments set only reorderSelectItem2, so every item button now
                // commits a move to its own position. The draw clears
                // PinnedItemsMarkedToBeReordered, and it is not set again in this step.
                DrawPinnedItems(Session.GetSessionVariable("pinnedItemsCategory"), false, false, true);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void commit_reorder_pinned_item_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked button is the target position. The whole category is loaded by the
                // target's category so that every record whose order shifts can be updated.
                this.pinnedItemOrderToPosition = POSSPRO_Models.PinnedItems.LoadRecordByid(Convert.ToInt64((sender as Button).Tag));
                Dictionary<string, PinnedItem> pinnedItemsCategory = POSSPRO_Models.PinnedItems.LoadRecordsByCategory(pinnedItemOrderToPosition.category);
                List<PinnedItem> pinnedItemsToUpdate = new List<PinnedItem>();
                // This branch handles a move toward a higher itemOrder; the else branch handles a
                // move toward a lower one.
                if (pinnedItemToOrder.itemOrder < pinnedItemOrderToPosition.itemOrder)
                {
                    if (pinnedItemToOrder.itemOrder == pinnedItemOrderToPosition.itemOrder)
                    {
                        //No need to swap positions
                    }
                    else if (pinnedItemToOrder.itemOrder == pinnedItemOrderToPosition.itemOrder - 1)
                    {
                        // Adjacent positions just swap, and only those two records are saved. For
                        // example, moving the item at 3 onto the item at 4 gives the moved item 4
                        // and the target 3.
                        long tempOrder = pinnedItemToOrder.itemOrder;
                        pinnedItemToOrder.itemOrder = pinnedItemOrderToPosition.itemOrder;
                        pinnedItemOrderToPosition.itemOrder = tempOrder;
                        pinnedItemsToUpdate.Add(pinnedItemToOrder);
                        pinnedItemsToUpdate.Add(pinnedItemOrderToPosition);
                    }
                    else
                    {
                        // For a longer move down, the moved item takes the target's slot, and the
                        // target and the items between shift up by one. Moving 2 to the item at 5
                        // in 1..5 gives 3→2, 4→3, 5→4 and the moved item 5.
                        foreach (KeyValuePair<string, PinnedItem> kvp in pinnedItemsCategory)
                        {
                            // The moved record is found by id and takes the target's order. The
                            // range checks below compare against the two orders loaded before this
                            // loop.
                            if (kvp.Value.id == pinnedItemToOrder.id)
                            {
                                kvp.Value.itemOrder = pinnedItemOrderToPosition.itemOrder;
                                pinnedItemsToUpdate.Add(kvp.Value);
                            }
                            else if (kvp.Value.itemOrder > pinnedItemToOrder.itemOrder && kvp.Value.itemOrder <= pinnedItemOrderToPosition.itemOrder)
                            {
                                kvp.Value.itemOrder -= 1;
                                pinnedItemsToUpdate.Add(kvp.Value);
                            }
                        }
                    }
                }
                else
                {
                    // A click on the item's own position, where both orders are equal, changes
                    // nothing. The update list stays empty, but the grid is still redrawn below.
                    if (pinnedItemToOrder.itemOrder == pinnedItemOrderToPosition.itemOrder )
                    {
                        //No need to swap positions
                    } 
                    else
                    {
                        // For a move toward a lower order, the moved item takes the target's slot,
                        // and the target and the items between shift down by one place. Moving 5
                        // to the item at 2 in 1..5 gives 2→3, 3→4, 4→5 and the moved item 2.
                        foreach (KeyValuePair<string, PinnedItem> kvp in pinnedItemsCategory)
                        {
                            if (kvp.Value.id == pinnedItemToOrder.id)
                            {
                                kvp.Value.itemOrder = pinnedItemOrderToPosition.itemOrder;
                                pinnedItemsToUpdate.Add(kvp.Value);
                            }
                            else if (kvp.Value.itemOrder >= pinnedItemOrderToPosition.itemOrder && kvp.Value.itemOrder < pinnedItemToOrder.itemOrder)
                            {
                                kvp.Value.itemOrder += 1;
                                pinnedItemsToUpdate.Add(kvp.Value);
                            }
                        }
                    }
                }
                // Only records whose itemOrder changed are in the list, and each is saved with its
                // own UpdateRecord call. If one of these calls throws, the records saved before it
                // keep their new orders.
                foreach (PinnedItem i in pinnedItemsToUpdate)
                {
                    POSSPRO_Models.PinnedItems.UpdateRecord(i);
                }
                // After a move the grid returns to first-step reorder mode, so the user can pick
                // another item to move. The flag is set after the redraw because DrawPinnedItems
                // clears it.
                DrawPinnedItems(Session.GetSessionVariable("pinnedItemsCategory"), false, true, false);
                this.PinnedItemsMarkedToBeReordered = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Hides the pinned-items panel by setting its heights to 0 and gives the categories panel
        /// half of ActualHeight minus 213. For example, 813 gives (813 - 40 - 133 - 40) / 2 = 300.
        /// </summary>
        private async void showCategories(object sender, RoutedEventArgs e)
        {
            try
            {
                pinned_items_grid_brd.Height = 0;
                pinned_items_scroll_view.Height = 0;
                categories_grid_brd.Height = ((ActualHeight - 40 - 133 - 40) / 2);
                categories_scroll_view.Height = ((ActualHeight - 40 - 133 - 40) / 2);

                // The worker thread from Task.Run only hands AnimateCloseSliders back to the UI
                // thread through Dispatcher.Invoke and waits for it to finish. The label is
                // changed only after that await completes.
                await Task.Run(() => Application.Current.Dispatcher.Invoke(new Action(() => AnimateCloseSliders())));
                category_name_lbl.Text = "Pinned Items Categories";
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void addPinnedItem(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opening the add form leaves any management mode by clearing all three flags. The
                // grid itself is not redrawn here.
                PinnedItemsMarkedToBeEdited = false;
                PinnedItemsMarkedToBeRemoved = false;
                PinnedItemsMarkedToBeReordered = false;

                // Only one instance of the PinnedItems form is kept. If one is already open, it is
                // activated and maximized, and no new form is opened.
                Window windowIsAlreadyOpen = UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Transactions.PinnedItems.PinnedItems");
                if (windowIsAlreadyOpen != null)
                {
                    windowIsAlreadyOpen.Activate();
                    windowIsAlreadyOpen.WindowState = WindowState.Maximized;
                    return;
                }
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.PinnedItems.PinnedItems", this, true);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void addPinnedItemCategory(object sender, RoutedEventArgs e)
        {
            try
            {
                // The session category is emptied before the form is opened or activated. Handlers
                // here that read "pinnedItemsCategory" no longer see the previous category until
                // it is set again.
                Session.SetSessionVariable("pinnedItemsCategory", string.Empty);
                Window windowIsAlreadyOpen = UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Transactions.PinnedItems.PinnedItems");
                if (windowIsAlreadyOpen != null)
                {
                    windowIsAlreadyOpen.Activate();
                    windowIsAlreadyOpen.WindowState = WindowState.Maximized;
                    return;
                }
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.PinnedItems.PinnedItems", this, true);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// This works as a toggle. When remove mode is showing, the grid is redrawn in normal mode;
        /// otherwise it is redrawn in remove mode and the flag is set after the draw, which has
        /// just cleared it. The edit and reorder flags are cleared first in both cases.
        /// </summary>
        private void RemovePinnedItem(object sender, RoutedEventArgs e)
        {
            try
            {
                this.PinnedItemsMarkedToBeEdited = false;
                this.PinnedItemsMarkedToBeReordered = false;
                if (PinnedItemsMarkedToBeRemoved == true)
                {
                    DrawPinnedItems(Session.GetSessionVariable("pinnedItemsCategory"));
                    // DrawPinnedItems has already cleared this flag, so this line only restates
                    // that normal mode is now showing.
                    PinnedItemsMarkedToBeRemoved = false;
                    return;
                }
                DrawPinnedItems(Session.GetSessionVariable("pinnedItemsCategory"), true);
                PinnedItemsMarkedToBeRemoved = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Lets callers set the edit-mode flag. DrawPinnedItems never resets this flag, unlike the
        /// remove and reorder flags, so it keeps its value across redraws.
        /// </summary>
        public void SetPinnedItemsMarkedToBeEdited(bool markedToBeEdited)
        {
            this.PinnedItemsMarkedToBeEdited = markedToBeEdited;
        }

        /// <summary>
        /// Returns the edit-mode flag as last set here, by SetPinnedItemsMarkedToBeEdited, by
        /// addPinnedItem or by RemovePinnedItem.
        /// </summary>
        public bool GetPinnedItemsMarkedToBeEdited()
        {
            return this.PinnedItemsMarkedToBeEdited;
        }
    }
}
