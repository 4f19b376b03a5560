/*
 * Runs a dialog that pins one or several items to a named category and then redraws the owning
 * sales or order screen. The session variable "pinnedItemsCategory" decides where the category
 * comes from: a fixed, disabled combo box when it is set, or free text when it is empty, and after
 * the first save it is set from that text. Single-item mode is entered through SetSelectedItem or
 * FillFormRecord and uses item_id, pinnedItem and a display number. Multiple-item mode is entered
 * through SetMultipleItemsMode and a flash flag, and items_save_Click then reads the item id list
 * from a flash object. Closing the window re-enables and focuses the owner when one is set.
 */
using DrameTra.Forms.Transactions.Sales;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace DrameTra.Forms.Transactions.PinnedItems
{
    public partial class PinnedItems : Window
    {
        /// <summary>
        /// Id of the item to pin; 0 means none is chosen, which items_save_Click rejects in
        /// single-item mode. SetSelectedItem or FillFormRecord sets it, and after an insert it
        /// takes the returned "inserted_id".
        /// </summary>
        public long item_id = 0;
        /// <summary>
        /// Record being edited. An id of 0 means a new pin, so a save inserts rather than updates;
        /// FillFormRecord replaces it with the loaded record.
        /// </summary>
        public POSSPRO_Models.PinnedItem pinnedItem = new POSSPRO_Models.PinnedItem();
        /// <summary>
        /// Row chosen in the item selection form, kept by SetSelectedItem to build the item text.
        /// </summary>
        DataRowView item_data_row = null;
        /// <summary>
        /// True only after SetMultipleItemsMode reads the flash flag as "true". It hides the
        /// display number and makes the save do one insert per listed item; SetSingleItemMode
        /// resets it.
        /// </summary>
        bool SaveMultiplePinnedItems = false;

        public PinnedItems()
        {
            try
            {
                this.InitializeComponent();
                this.FillCategoryCombo();
                // The combo only shows the current session category and is disabled, so pins go
                // into that category and cannot be moved to another one from here.
                this.category_cmb.IsEnabled = false;
                // A non-empty "pinnedItemsCategory" means a category already exists, so the combo
                // is shown; otherwise the user types the first category name in the text box.
                if (!string.IsNullOrEmpty(Session.GetSessionVariable("pinnedItemsCategory")))
                {
                    this.category_txt_stckpnl.Visibility = Visibility.Hidden;
                    this.category_cmb_stckpnl.Visibility = Visibility.Visible;
                }
                else
                {
                    this.category_txt_stckpnl.Visibility = Visibility.Visible;
                    this.category_cmb_stckpnl.Visibility = Visibility.Hidden;
                }
                // The display number controls stay hidden until a single item is chosen or loaded,
                // because multiple-item saves carry no display number.
                this.display_number_lbl.Visibility = Visibility.Hidden;
                this.display_number_lbl2.Visibility = Visibility.Hidden;
                this.display_number_txt.Visibility = Visibility.Hidden;
                this.SaveMultiplePinnedItems = false;
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }


        private void FillCategoryCombo()
        {
            // The finally block closes the DB connection whether or not the fill succeeded.
            try
            {
                // The SQL is scoped to the session company, so only that company's categories are
                // listed.
                string sql = POSSPRO_Models.PinnedItems.GetCategoriesComboSQL(Session.company.id);
                // The combo binds to the table's default view, which is built on the "name" column
                // with the "--- Select Category ---" text, before the using block disposes the
                // dataset.
                using (var dataset = DBConnect.GenerateComboDataset(sql, "name", "--- Select Category ---", true, "name"))
                {
                    this.category_cmb.ItemsSource = dataset.Tables[0].DefaultView;
                    this.category_cmb.DisplayMemberPath = dataset.Tables[0].Columns["name"].ToString();
                    if (!string.IsNullOrEmpty(Session.GetSessionVariable("pinnedItemsCategory")))
                    {
                        // Preselects the active session category; GetFormRecord and
                        // items_save_Click read this value back through SelectedItem.
                        this.category_cmb.SelectedValue = Session.GetSessionVariable("pinnedItemsCategory");
                    }
                }
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
            finally { DBConnect.CloseDBConnection(); }
        }

        /// <summary>
        /// Back button: closes without saving. Window_Closing also restores the owner during Close,
        /// before the block below runs.
        /// </summary>
        private void items_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }


        /// <summary>
        /// Builds the record for a single-item save. When editing (pinnedItem.id non-zero) it
        /// starts from the loaded pinnedItem, so its id and other fields carry into UpdateRecord;
        /// otherwise it starts from a blank record. The category follows the same session rule as
        /// the constructor. On error it logs, shows the exception and returns an empty record.
        /// </summary>
        public POSSPRO_Models.PinnedItem GetFormRecord()
        {
            try
            {
                POSSPRO_Models.PinnedItem Rcd = new POSSPRO_Models.PinnedItem();

                if (this.pinnedItem.id != 0)
                {
                    Rcd = pinnedItem;
                }

                if (string.IsNullOrEmpty(Session.GetSessionVariable("pinnedItemsCategory")))
                {
                    Rcd.category = this.category_txt.Text;
                }
                else
                {
                    // Requires a selected combo row; without one the cast fails and the catch
                    // returns an empty record.
                    DataRow dr = ((DataRowView)this.category_cmb.SelectedItem).Row;
                    Rcd.category = dr["name"].ToString();
                }
                Rcd.item_id = this.item_id;
                // The display number is left untouched in multiple-item mode, where its box is
                // hidden.
                if (this.SaveMultiplePinnedItems == false)
                    Rcd.displayNumber = this.display_number_txt.Text;

                return Rcd;
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); return new POSSPRO_Models.PinnedItem(); }
        }

        /// <summary>
        /// Loads an existing pin for editing. It switches to single-item mode and stores the record
        /// in pinnedItem so the next save updates it. It then shows the item's SKU, UPC and
        /// description and reveals the display number so it can be changed.
        /// </summary>
        public void FillFormRecord(POSSPRO_Models.PinnedItem recordPinnedItem)
        {
            try
            {
                this.SetSingleItemMode();
                var item = POSSPRO_Models.Items.LoadRecordByID(recordPinnedItem.item_id);
                this.item_id = recordPinnedItem.item_id;
                this.pinnedItem = recordPinnedItem;
                this.item_txt.Text = "SKU: " + item.code + System.Environment.NewLine +
                        "UPC: " + item.barCode + System.Environment.NewLine +
                        "Description:" + item.name;

                this.display_number_txt.Text = recordPinnedItem.displayNumber;

                this.display_number_lbl.Visibility = Visibility.Visible;
                this.display_number_lbl2.Visibility = Visibility.Visible;
                this.display_number_txt.Visibility = Visibility.Visible;

                // Switching to several items is blocked while one existing pin is being edited.
                this.select_multiple_items_btn.IsEnabled = false;
                this.display_number_txt.Focus();

            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Prepares the dialog to pin several items. The ids are used only to list item codes. The
        /// multiple flag comes from the "SaveMultiplePinnedItems" flash variable, not from itemIds,
        /// and the ids actually saved are read later from the "ListOfSelectedPinnedItems" flash
        /// object.
        /// </summary>
        public void SetMultipleItemsMode(List<long> itemIds)
        {
            try
            {
                // The loader covers the per-item lookups, one database load per id.
                var loader = UILoader.OpenLoader(this, "Adding Pinned Item ...");


                string SKUs = string.Empty;

                foreach (var itemId in itemIds)
                {
                    var item = POSSPRO_Models.Items.LoadRecordByID(itemId);

                    // Each code is followed by a comma; codes A1 and B2 give "A1,B2,", which the
                    // trim below turns into "A1,B2".
                    SKUs += item.code + ",";
                }

                this.item_txt.Text = SKUs.TrimEnd(',');

                this.SaveMultiplePinnedItems = Session.GetFlashVariable("SaveMultiplePinnedItems") == "true";


                // The display number is hidden because the multiple-item inserts set no
                // displayNumber.
                this.display_number_lbl.Visibility = Visibility.Hidden;
                this.display_number_lbl2.Visibility = Visibility.Hidden;
                this.display_number_txt.Visibility = Visibility.Hidden;
                UILoader.CloseLoader(this, loader);
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Returns the dialog to single-item saving. It is called before an item is loaded or
        /// selected, so an earlier multiple selection no longer applies.
        /// </summary>
        public void SetSingleItemMode()
        {
            try
            {
                this.SaveMultiplePinnedItems = false;
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Saves in three steps. First it validates, stopping at the first failure with the button
        /// re-enabled. Then it does one insert per flashed item, an update of the loaded pin, or a
        /// single insert. Finally it closes and redraws the owner.
        /// </summary>
        private void items_save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is disabled for the whole save and re-enabled on each exit, including
                // the catch, so a second click during a save is ignored.
                if (this.items_save.IsEnabled == true)
                {
                    this.items_save.IsEnabled = false;

                    var loader = UILoader.OpenLoader(this, "Saving Pinned Items ...");

                    string category = string.Empty;
                    // The category comes from the combo when a session category exists, otherwise
                    // from the typed text; an empty result stops the save below.
                    if (!string.IsNullOrEmpty(Session.GetSessionVariable("pinnedItemsCategory")))
                    {
                        DataRow dr = ((DataRowView)this.category_cmb.SelectedItem).Row;
                        category = dr["name"].ToString();
                    }
                    else
                    {
                        category = this.category_txt.Text;
                    }

                    if (string.IsNullOrEmpty(category))
                    {
                        UILoader.CloseLoader(this, loader);
                        Message.Notify("Fill Category", "Warning", ToastNotificationType.Warning);
                        this.items_save.IsEnabled = true;
                        return;
                    }

                    // Single-item saves need a chosen item; multiple-item saves take their ids
                    // from the flash list instead.
                    if (item_id == 0 && this.SaveMultiplePinnedItems == false)
                    {
                        UILoader.CloseLoader(this, loader);
                        Message.Notify("Select Item(s)", "Warning", ToastNotificationType.Warning);
                        this.items_save.IsEnabled = true;
                        return;
                    }

                    // Also applies in multiple-item mode, where the hidden box's text is still
                    // checked. A value such as "1234", longer than the 3 characters the message
                    // allows, is refused.
                    if (LorroNia.Validation.StringExceedsLength(this.display_number_txt.Text, 3))
                    {
                        UILoader.CloseLoader(this, loader);
                        Message.Notify("Display Number cannot have Length More Than 3 Characters", "Warning", ToastNotificationType.Warning);
                        this.items_save.IsEnabled = true;
                        return;
                    }

                    if (this.SaveMultiplePinnedItems)
                    {
                        // The flash object must hold a List<long>. itemsRecords is looked up by
                        // id, so each listed id needs a loaded record.
                        var items = (List<long>)Session.GetFlashObject("ListOfSelectedPinnedItems");
                        var itemsRecords = POSSPRO_Models.Items.GetRecordsByListOfIds(items);
                        foreach (var itemId in items)
                        {
                            var item = itemsRecords[itemId];
                            loader.SetDescription("Adding Item [" + item.name + "]");

                            // An item already in the category is skipped with a warning, and the
                            // remaining items are still added.
                            if (POSSPRO_Models.PinnedItems.ItemExistsInCategory(category, itemId, 0))
                            {
                                Message.Notify("Selected Item [" + item.name + "] Already Exists in Selected Category", "Warning", ToastNotificationType.Warning);
                                continue;
                            }

                            // Each record gets only a category and an item id, with no display
                            // number, and no success toast is shown in this mode.
                            var Rcd = new POSSPRO_Models.PinnedItem();

                            if (string.IsNullOrEmpty(Session.GetSessionVariable("pinnedItemsCategory")))
                            {
                                Rcd.category = this.category_txt.Text;
                            }
                            else
                            {
                                DataRow dr = ((DataRowView)this.category_cmb.SelectedItem).Row;
                                Rcd.category = dr["name"].ToString();
                            }
                            Rcd.item_id = item.id;
                            var data = POSSPRO_Models.PinnedItems.InsertRecord(Rcd);
                        }
                    }
                    else
                    {
                        // A non-zero pinnedItem.id means an existing pin is being edited.
                        if (this.pinnedItem.id != 0)
                        {
                            // The loaded pin's item_id is passed as the third argument, where the
                            // check for a new pin passes 0.
                            if (POSSPRO_Models.PinnedItems.ItemExistsInCategory(category, item_id, this.pinnedItem.item_id))
                            {
                                UILoader.CloseLoader(this, loader);
                                Message.Notify("Selected Item Already Exists in Selected Category", "Error", ToastNotificationType.Error);
                                this.items_save.IsEnabled = true;
                                return;
                            }

                            // UpdateRecord reports "number_of_affected_rows". A value of zero or
                            // less is shown as a failed update, but the dialog still closes.
                            var result = POSSPRO_Models.PinnedItems.UpdateRecord(this.GetFormRecord());
                            if (result["number_of_affected_rows"] <= 0)
                            {
                                Message.Notify("Update Operation Failed", "Error", ToastNotificationType.Error);
                            }
                            else
                            {
                                Message.Notify("Pinned Item(s) Saved!", "Success", ToastNotificationType.Success);
                            }
                        }
                        else
                        {
                            if (POSSPRO_Models.PinnedItems.ItemExistsInCategory(category, item_id, 0))
                            {
                                UILoader.CloseLoader(this, loader);
                                Message.Notify("Selected Item Already Exists in Selected Category", "Error", ToastNotificationType.Error);
                                this.items_save.IsEnabled = true;
                                return;
                            }

                            var result = POSSPRO_Models.PinnedItems.InsertRecord(this.GetFormRecord());
                            if (result["number_of_affected_rows"] <= 0)
                            {
                                Message.Notify("Insert Operation Failed", "Error", ToastNotificationType.Error);
                            }
                            else
                            {
                                Message.Notify("Pinned Item(s) Saved!", "Success", ToastNotificationType.Success);
                            }
                            // item_id takes the "inserted_id" returned by InsertRecord.
                            this.item_id = result["inserted_id"];
                        }
                    }


                    // The dialog closes before the redraw; Window_Closing runs during Close and
                    // has already restored the owner.
                    this.Close();
                    // The refresh below redraws the owner, the sales screen or an Order, which
                    // have the same draw methods.
                    if (this.Owner != null)
                    {
                        this.Owner.IsEnabled = true;
                        this.Owner.Focusable = true;
                        this.Owner.Show();
                        this.Owner.Focus();
                    }

                    // An empty session category means this save created the first category. It is
                    // stored as the session category so later openings use the combo, and the
                    // owner redraws its category strip and that category's items and sets both
                    // category areas to a height of 200. When a session category is already set,
                    // an Order owner only redraws that category's items.
                    if (string.IsNullOrEmpty(Session.GetSessionVariable("pinnedItemsCategory")))
                    {
                        Session.SetSessionVariable("pinnedItemsCategory", this.category_txt.Text);
                        ((dynamic)this.Owner).DrawPinnedItemCategories(false);
                        ((dynamic)this.Owner).DrawPinnedItems(Session.GetSessionVariable("pinnedItemsCategory"));
                        ((dynamic)this.Owner).categories_grid_brd.Height = 200;
                        ((dynamic)this.Owner).categories_scroll_view.Height = 200;
                    }
                    else if (this.Owner is Order.Order)
                    {
                        ((Order.Order)this.Owner).DrawPinnedItems(Session.GetSessionVariable("pinnedItemsCategory"));
                    }
                    else
                    {
                        // Any other owner is cast to Sales. A single-item save keeps the owner's
                        // current marked-for-edit state, while a multiple-item save resets it to
                        // false; the value is written back and passed to DrawPinnedItems.
                        var preservePreviousMarkedArticleList = this.SaveMultiplePinnedItems == false ? ((Sales.Sales)this.Owner).GetPinnedItemsMarkedToBeEdited() : false;
                        ((Sales.Sales)this.Owner).SetPinnedItemsMarkedToBeEdited(preservePreviousMarkedArticleList);
                        ((Sales.Sales)this.Owner).DrawPinnedItems(Session.GetSessionVariable("pinnedItemsCategory"), false, false, false, preservePreviousMarkedArticleList);
                    }

                    // The loader is closed and the button re-enabled only after the owner has
                    // redrawn.
                    UILoader.CloseLoader(this, loader);
                    this.items_save.IsEnabled = true;
                }
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); this.items_save.IsEnabled = true; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When the window loads, focus starts on the single-item selection button.
                this.select_item_btn.Focus();
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Runs on every close, including the Close calls in the back and save handlers, so the
        /// owner is re-enabled, shown and focused however the dialog ends.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        private void select_item_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // "PinnedItems" asks for a single selection; the multiple button passes
                // "PinnedItemsMultiple".
                this.SelectItem("PinnedItems");
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// The mode goes into the "ItemSelectionMode" session variable because the selection form
        /// is opened by type name, with this window as owner and no other argument.
        /// </summary>
        private void SelectItem(string mode)
        {
            try
            {
                Session.SetSessionVariable("ItemSelectionMode", mode);
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Items.ItemSelection", this);
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Receives a single chosen row and resolves item_id by loading the item through the row's
        /// "SKU" column. The item text shows the row's SKU, UPC and Description. Focus then moves
        /// to whichever category input is in use, the dialog returns to single-item mode and the
        /// display number box appears.
        /// </summary>
        public void SetSelectedItem(DataRowView row)
        {
            try
            {
                var item = POSSPRO_Models.Items.LoadRecordBySKU(row["SKU"].ToString());

                this.item_id = item.id;
                if (row != null)
                {
                    this.item_data_row = row;
                    this.item_txt.Text = "SKU: " + item_data_row["SKU"].ToString() + System.Environment.NewLine +
                        "UPC: " + item_data_row["UPC"].ToString() + System.Environment.NewLine +
                        "Description:" + item_data_row["Description"].ToString();
                }
                else
                {
                    // Builds the same three-line text from the loaded item record instead of the
                    // row.
                    this.item_txt.Text = "SKU: " + item.code + System.Environment.NewLine +
                        "UPC: " + item.barCode + System.Environment.NewLine +
                        "Description:" + item.name;
                }
                if (!string.IsNullOrEmpty(Session.GetSessionVariable("pinnedItemsCategory")))
                {
                    this.category_cmb.Focus();
                }
                else
                {
                    this.category_txt.Focus();
                }
                this.SetSingleItemMode();


                this.display_number_lbl.Visibility = Visibility.Visible;
                this.display_number_lbl2.Visibility = Visibility.Visible;
                this.display_number_txt.Visibility = Visibility.Visible;
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        private void select_multiple_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SelectItem("PinnedItemsMultiple");
            }
            catch (Exception ex) { Log.LogError(ex); Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error); }
        }
    }
}
