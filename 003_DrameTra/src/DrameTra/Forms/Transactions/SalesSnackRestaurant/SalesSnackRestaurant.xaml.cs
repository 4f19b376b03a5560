/*
 * Runs the point-of-sale window for a snack restaurant. On construction it loads a few system
 * preferences, starts a fresh sale through NewSales and lays out the category and item menu, then
 * reads the dual cash/credit-card pricing settings. Sale state is held in class-level static
 * members (salesMetaData, salesLines and the dualPricing values), which NewSales replaces and the
 * other methods read or write. Category and item page positions are kept on the instance.
 * PopulateCategories builds one column per category through AddCategory, which sizes the column,
 * resets its item page to 1 and fills it through PopulateItems. Most methods catch their own
 * exceptions, log them and show them in a message box instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Newtonsoft.Json;
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using DrameTra.Forms.Transactions.SnackSalesCustomerDisplay;

namespace DrameTra.Forms.Transactions.SalesSnackRestaurant
{
    public partial class SalesSnackRestaurant : Window
    {
        /// <summary>
        /// One-based page of the category list; NewSales resets it to 1 and PopulateCategories
        /// passes it to GetCategoriesByPage.
        /// </summary>
        private int categoriesPageNumber = 1;
        /// <summary>
        /// When true, AddCategory adds 70 to each category column's height; see the height formula
        /// there.
        /// </summary>
        private bool categoryPaginateExisted = false;
        private bool categoryZoomedIn = false;
        /// <summary>
        /// Width for item buttons. Every AddCategory call overwrites it with that column's width
        /// minus 10, so it holds the value for the column most recently built.
        /// </summary>
        private double buttonWidth = 0;
        /// <summary>
        /// Current item page for each category id in the normal multi-column view. AddCategory sets
        /// a category's entry to 1 before PopulateItems reads it, and that lookup needs the entry
        /// to exist.
        /// </summary>
        private Dictionary<int, int> itemsPageNumber = new Dictionary<int, int>();
        /// <summary>
        /// Same role as itemsPageNumber, but for the zoomed-in single category, whose page size
        /// also depends on the panel width.
        /// </summary>
        private Dictionary<int, int> itemsPageNumberZoomedIn = new Dictionary<int, int>();
        private Dictionary<int, int> extraItemsPageNumber = new Dictionary<int, int>();
        private Dictionary<int, int> extraItemsTotalPages = new Dictionary<int, int>();
        /// <summary>
        /// Category data keyed by category id. AddCategory reads the "seqOrder" entry, parsed as an
        /// int for the color, and the "description" entry; a missing id or key throws inside its
        /// try block.
        /// </summary>
        private Dictionary<long, Dictionary<string, string>> allCategories = new Dictionary<long, Dictionary<string, string>>();
        private SortedDictionary<long, SnackExtraItem> customizationSortedDictionary = new SortedDictionary<long, SnackExtraItem>();
        private long customizationLineNbr = 0;
        private SnackItemCustomization customization = new SnackItemCustomization();
        private Dictionary<long, Item> customizationAddOnItems = new Dictionary<long, Item>();
        private int customizationFittingButtons = 0;
        /// <summary>
        /// Holds only the preferences requested in the constructor, keyed by their description.
        /// </summary>
        private Dictionary<string, SystemPreference> preferences = new Dictionary<string, SystemPreference>();
        DispatcherTimer idleTimer = new DispatcherTimer();
        private DateTime lastActivityTime = DateTime.Now;
        /// <summary>
        /// Minutes. The 30-minute default stays unless the SyncIdleTimeout preference exists and
        /// parses as an integer.
        /// </summary>
        private int syncIdleTimeoutMinutes = 30;
        /// <summary>
        /// Copied from the SyncPaused preference; when true, Window_Closed leaves the idle timer as
        /// it is.
        /// </summary>
        private bool syncPaused = false;
        /// <summary>
        /// Mirrors salesMetaData["isReturnMode"]; while true, CalculateCreditCardTotal adds no
        /// dual-pricing surcharge.
        /// </summary>
        private bool isReturnMode = false;
        private List<UserPermission> permissions = new List<UserPermission>();
        /// <summary>
        /// Reloaded on every NewSales, then drawn as buttons by PopulateSalesTypes.
        /// </summary>
        private List<SalesType> salesTypes = new List<SalesType>();

        public SalesSnackRestaurant()
        {
            try
            {
                // Automatic closing of database connections is off for the lifetime of the window;
                // Window_Closed turns it back on.
                DBConnect.SetAutoCloseConnection(false);

                InitializeComponent();

                // The SyncPaused entry is then read with a plain indexer, while SyncIdleTimeout is
                // checked with ContainsKey first.
                this.preferences = SystemPreferences.LoadRecordsByDescription(new List<string> {
                "SyncPaused",
                "CorrectionItemSku",
                "SnackRestaurantOnlineSalesItemSku",
                "TaxableMiscellaneousItemSku",
                "SnackRestaurantTaxablePriceChangeItemSku",
                "SyncIdleTimeout"
            });

                // Any value other than the exact lowercase "yes" leaves syncing unpaused.
                syncPaused = (this.preferences["SyncPaused"].preferenceValue == "yes");

                if (this.preferences.ContainsKey("SyncIdleTimeout"))
                {
                    int tempTimeout;
                    // A non-numeric value is ignored and the 30-minute default is kept. A numeric
                    // value, including 0 or a negative, is taken as is.
                    if (int.TryParse(this.preferences["SyncIdleTimeout"].preferenceValue, out tempTimeout))
                    {
                        syncIdleTimeoutMinutes = tempTimeout;
                    }
                }

                // Permissions are set before NewSales, which applies them through
                // ApplyPermissions.
                this.SetPermissions();
                this.notice_panel.Visibility = Visibility.Collapsed;

                // Passing true lets NewSales clear a pending "userChanged" session flag and reload
                // permissions.
                this.NewSales(true);
                this.ShowWarnings();
                this.FillCategoriesArray();
                // The static dualPricing values are refreshed from Session.stock_parameters only
                // here, after the first sale screen has been drawn.
                this.InitializeDualPricing();

                // The idle timer is enabled and the activity clock reset only when every step
                // above succeeded; an exception skips both.
                idleTimer.IsEnabled = true;
                lastActivityTime = DateTime.Now;
            }
            catch (Exception e)
            {
                // The constructor logs and reports the exception, then returns normally with
                // whatever state was set before the failure.
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private bool IsDualPricingActive()
        {
            // A "per" or "amt" mode whose number is zero or missing still counts as inactive.
            return SalesSnackRestaurant.dualPricingEnabled && (SalesSnackRestaurant.dualPricingPercentage > 0 || SalesSnackRestaurant.dualPricingAmount > 0);
        }

        private void InitializeDualPricing()
        {
            try
            {
                // Only the modes "per" (percentage) and "amt" (fixed amount) enable dual pricing;
                // any other value disables it.
                SalesSnackRestaurant.dualPricingEnabled = Session.stock_parameters.dualPricingMode == "per" || Session.stock_parameters.dualPricingMode == "amt";
                // At most one of percentage and amount is non-zero, because each takes
                // dualPricingNmbr only for its own mode. A null number becomes 0.
                SalesSnackRestaurant.dualPricingPercentage = (Session.stock_parameters.dualPricingMode == "per" ? Session.stock_parameters.dualPricingNmbr ?? 0.0 : 0.0);
                SalesSnackRestaurant.dualPricingAmount = (Session.stock_parameters.dualPricingMode == "amt" ? Session.stock_parameters.dualPricingNmbr ?? 0.0 : 0.0);
                // The processing-fees account id comes from the basic methods of payment under the
                // key "Processing Fees"; 0 means it is not defined.
                Dictionary<string, long> bmop = POSPaySettings.LoadBasicMethodsOfPayment();
                SalesSnackRestaurant.dualPricingProcessingFeesAccountId = bmop.ContainsKey("Processing Fees") ? bmop["Processing Fees"] : 0;
                // 35 extra pixels for the credit-card total row, used by ToggleDualPricingTotals.
                SalesSnackRestaurant.dualPricingExtraHeight = this.IsDualPricingActive() ? 35 : 0;

                // Dual pricing stays active even when the account is missing; the user only gets a
                // toast error.
                if (this.IsDualPricingActive() && SalesSnackRestaurant.dualPricingProcessingFeesAccountId <= 0)
                    POSSPRO_Notifications.Message.Notify("Processing Fees Account Not Defined. Payment Cannot Process Fees.", "Dual Pricing Error", ToastNotificationType.Error);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ToggleDualPricingTotals()
        {
            try
            {
                // The credit-card total row is shown, and the cash total relabelled, only while
                // dual pricing is active.
                this.credit_card_net_total_grid.Visibility = this.IsDualPricingActive() ? Visibility.Visible : Visibility.Collapsed;
                this.net_total_lbl.Content = this.IsDualPricingActive() ? "Cash Total" : "General Total";
                // When pricing is inactive the extra height is 0, so the grid height and the
                // scroll viewer margin are both 325. When active they are both 360.
                this.totals_grid.Height = this.IsDualPricingActive() ? (325 + SalesSnackRestaurant.dualPricingExtraHeight) : 325;
                this.items_preview_scrollviewer.Margin = new Thickness(0, 0, 0, 325 + SalesSnackRestaurant.dualPricingExtraHeight);

                // The customer display, when one is attached, mirrors the same layout switch.
                customerDisplay?.ToggleDualPricingTotals(this.IsDualPricingActive());
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private double CalculateCreditCardTotal(double cashTotal)
        {
            // Starts as the cash total. It is also the result in return mode, when dual pricing is
            // inactive, or after a caught exception.
            double creditCardTotal = cashTotal;

            try
            {
                if (this.IsDualPricingActive() && !this.isReturnMode)
                {
                    // Fixed surcharge: a cash total of 20.00 with an amount of 0.50 gives 20.50.
                    if (SalesSnackRestaurant.dualPricingAmount > 0) creditCardTotal = cashTotal + Math.Round(SalesSnackRestaurant.dualPricingAmount, 2);
                    // Computed from cashTotal rather than from the line above. Example: 20.00 at
                    // 3.5 percent adds Math.Round(0.70, 2), giving 20.70.
                    if (SalesSnackRestaurant.dualPricingPercentage > 0) creditCardTotal = cashTotal + Math.Round(cashTotal * (SalesSnackRestaurant.dualPricingPercentage / 100), 2);
                    // Math.Round defaults to rounding half to even, so 10.125 would become 10.12.
                    // Adding 0.00001 first gives 10.12501, which rounds to 10.13.
                    creditCardTotal = Math.Round(0.00001 + creditCardTotal, 2);
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

            return creditCardTotal;
        }

        public void SetIsReturnMode(bool enabled)
        {
            try
            {
                // Stored as the string "True" or "False" from bool.ToString, while salesRestored
                // and salesModified hold booleans. It must be written after FillSalesMetaData,
                // which replaces the whole metadata.
                salesMetaData["isReturnMode"] = enabled.ToString();
                this.isReturnMode = enabled;
                this.return_sp.Visibility = (enabled ? Visibility.Visible : Visibility.Collapsed);

                if (enabled)
                {
                    // Return mode disables the other, misc, online, gift card, hold, payment
                    // correction, restore, manager login and price edit buttons.
                    this.other_btn.IsEnabled = this.misc_sales_btn.IsEnabled = this.online_sales_btn.IsEnabled = this.gift_card_sales_btn.IsEnabled = this.place_on_hold_btn.IsEnabled = this.payment_correction_btn.IsEnabled = this.restore_btn.IsEnabled = this.manager_login_btn.IsEnabled = this.edit_price_btn.IsEnabled = false;
                }
                else
                {
                    // Leaving return mode re-enables only the manager login button; the other
                    // buttons keep the state ApplyPermissions gave them.
                    this.manager_login_btn.IsEnabled = true;
                }

                // The sales type choice is locked for the duration of a return.
                this.sales_type_sp.IsEnabled = !enabled;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void SetCategoriesPageNumber(int pageNumber)
        {
            try
            {
                this.categoriesPageNumber = pageNumber;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // The timer is detached only when sync was not paused at startup.
                if (!syncPaused)
                {
                    idleTimer.Tick -= idleTimer_Tick;
                    idleTimer.Stop();
                }

                // Brings the owner window back whichever way this window was closed; automatic
                // connection closing is restored after that.
                this.Owner.Show();
                DBConnect.SetAutoCloseConnection(true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void CloseForm()
        {
            try
            {
                // A sale restored from hold has already been sent to the kitchen, so the window
                // refuses to close; NewSales sets this flag back to false.
                if (!(bool)SalesSnackRestaurant.salesMetaData["salesRestored"])
                {
                    // Close raises Window_Closed first; afterwards the owner is re-enabled, made
                    // focusable and focused.
                    this.Close();
                    if (Owner != null)
                    {
                        Owner.IsEnabled = true;
                        Owner.Focusable = true;
                        Owner.Show();
                        Owner.Focus();
                    }
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify("Sales On Hold Cannot be discarded because they are already sent to Kitchen", "Already Printed", ToastNotificationType.Warning);
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ShowWarnings()
        {
            try
            {
                // An empty or null warning string hides the whole notice panel.
                string warnings = SalesSnackResaurant.GetWarningsString();

                if (!string.IsNullOrEmpty(warnings))
                {
                    // Appends rather than replaces, so text already in the label stays in front of
                    // the warnings.
                    this.notice_lbl.Text += warnings;
                    this.notice_lbl.Visibility = this.notice_icon.Visibility = this.notice_panel.Visibility = Visibility.Visible;
                }
                else
                {
                    this.notice_lbl.Visibility = this.notice_icon.Visibility = this.notice_panel.Visibility = Visibility.Collapsed;
                    this.notice_lbl.Text = "";
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void NewSales(bool removeUserChangedFromSession, string salesType = "")
        {
            try
            {
                // Permissions are reloaded only when the caller asks and the session flag is the
                // string "true". The flag is removed, so the reload happens once.
                if (removeUserChangedFromSession && Session.GetSessionVariable("userChanged") == "true")
                {
                    Session.RemoveSessionVariable("userChanged");
                    this.SetPermissions();
                }

                // A fresh metadata set replaces the old one first, so every key written below
                // lands in the new sale's data.
                this.FillSalesMetaData();
                this.ApplyPermissions();
                // Replacing the collection discards the previous sale's lines.
                SalesSnackRestaurant.salesLines = new SortedDictionary<long, SnackSalesLine>();
                SalesSnackRestaurant.salesMetaData["notes"] = string.Empty;
                this.salesTypes = POSSPRO_Models.SalesTypes.LoadAllRecordsToList();
                this.sub_total_amount.Content = this.tax_total_amount.Content = "0.00";
                this.net_total_amount.Content = Session.primary_currency.nativeDescription + " 0.00";
                this.credit_card_net_total_amount.Content = Session.primary_currency.nativeDescription + " 0.00";
                this.CloseCustomizationStackPanel();
                // Category paging restarts at the first page before PopulateCategories redraws the
                // menu.
                this.categoriesPageNumber = 1;
                // Runs after ApplyPermissions; of the buttons return mode disables, it re-enables
                // only manager login.
                this.SetIsReturnMode(false);
                // An empty salesType highlights the default sales type; a named one highlights
                // that type instead.
                this.PopulateSalesTypes(salesType);
                this.PopulateCategories();
                this.items_preview_grid.Children.Clear();
                this.DrawItemsPreviewLabel();
                customerDisplay?.NewSales(SalesSnackRestaurant.salesMetaData);
                this.upc_txt.Focus();
                // The hold-restore and modification flags are cleared last, after the screen has
                // been redrawn.
                SalesSnackRestaurant.salesMetaData["salesRestored"] = false;
                SalesSnackRestaurant.salesMetaData["salesModified"] = false;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void PopulateSalesTypes(string selectedSalesType = "")
        {
            // Has no try block of its own; exceptions reach the caller's handler, such as the one
            // in NewSales.
            this.sales_type_sp.Children.Clear();

            if (salesTypes.Count > 0)
            {
                int seqOrder = 0;

                foreach (SalesType salesType in salesTypes)
                {
                    // Every button starts with the unselected color (index 4) and switches to the
                    // selected color (index 1) only when it matches.
                    SolidColorBrush backgroundColor = this.GetCategoryBackgroundColor(4);

                    seqOrder++;

                    // With no requested type, each entry whose defaultSelection is "1" is
                    // highlighted and recorded. If several match, all are highlighted but the
                    // metadata keeps the last one.
                    if (selectedSalesType == "")
                    {
                        if (salesType.defaultSelection == "1")
                        {
                            SalesSnackRestaurant.salesMetaData["selectedSalesType"] = salesType.description;
                            backgroundColor = this.GetCategoryBackgroundColor(1);
                        }
                    }
                    else
                    {
                        // A requested type is matched on its exact description. If nothing
                        // matches, no button is highlighted and selectedSalesType keeps any value
                        // it already had.
                        if (salesType.description == selectedSalesType)
                        {
                            SalesSnackRestaurant.salesMetaData["selectedSalesType"] = selectedSalesType;
                            backgroundColor = this.GetCategoryBackgroundColor(1);
                        }
                    }

                    // The click handler later takes the sales type from the button's Tag.
                    Button button = this.CreateButton(salesType.description, salesType.description, backgroundColor, 100, 45, 12, FontWeights.Bold, this.sales_type_btn_Click);

                    this.sales_type_sp.Children.Add(button);
                }
            }
        }

        private void sales_type_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing every highlight first leaves only the clicked button selected.
                this.UnselectAllSalesTypeButtons();

                // The metadata stores the sales type text from Tag, not an id.
                string salesType = (sender as Button).Tag.ToString();

                SalesSnackRestaurant.salesMetaData["selectedSalesType"] = salesType;

                (sender as Button).Background = this.GetCategoryBackgroundColor(1);
                // Focus goes back to the UPC box so scanning can continue without another click.
                this.upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void UnselectAllSalesTypeButtons()
        {
            try
            {
                // Non-button children are skipped; buttons get the unselected color, index 4.
                foreach (var item in this.sales_type_sp.Children)
                {
                    if (item is Button)
                        ((Button)item).Background = this.GetCategoryBackgroundColor(4);
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void FillSalesMetaData()
        {
            try
            {
                // Every existing key in salesMetaData is dropped and replaced with the set from
                // GetSalesMetaData.
                SalesSnackRestaurant.salesMetaData = SalesSnackResaurant.GetSalesMetaData();
                this.UpdateScreenLabels();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void UpdateScreenLabels()
        {
            try
            {
                this.register_lbl.Content = "Register " + SalesSnackRestaurant.salesMetaData["register"];
                // Combines the current shift from the session with the order number from the fresh
                // metadata.
                this.order_no_lbl.Content = "Shift # " + Session.current_shift.shiftNumber + "          Order # " + SalesSnackRestaurant.salesMetaData["orderNumber"];
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ClearCategories()
        {
            try
            {
                this.categories_main_sp.Children.Clear();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ClearItems(ref WrapPanel itemsSP)
        {
            try
            {
                itemsSP.Children.Clear();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void PopulateCategories(long categoryId = 0)
        {
            try
            {
                // Stays 1 for a zoomed-in category, so ShowCategoriesPagination receives a single
                // page.
                int totalPages = 1;

                this.ClearCategories();

                if (categoryId == 0)
                {
                    // Page size depends on the grid's current width, so the same page number can
                    // hold different categories after a resize.
                    List<SnackItemCategory> categories = SalesSnackResaurant.GetCategoriesByPage(this.categories_main_grid.ActualWidth, this.categoriesPageNumber);
                    totalPages = SalesSnackResaurant.GetTotalCategoriesPages(this.categories_main_grid.ActualWidth);

                    foreach (var category in categories)
                    {
                        // Each column is told how many categories share the page, so AddCategory
                        // can split the width evenly.
                        this.AddCategory(category.id, totalPages, categories.Count, false);
                    }
                }
                else
                {
                    // Zoomed view: one category fills the grid and gets a back button.
                    this.AddCategory(categoryId, totalPages, 1, true);
                }

                this.ShowCategoriesPagination(totalPages);
                upc_txt.Focus();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void PopulateItems(ref WrapPanel itemsSP, ref StackPanel itemsPaginationSP, int categoryId, bool categoryZoomIn)
        {
            try
            {
                List<SnackItemCategoriesItem> items = new List<SnackItemCategoriesItem>();
                int totalPages = 0;

                // Zoomed items use their own page dictionary and page by both the panel width and
                // its height; normal items page by height only.
                if (categoryZoomIn)
                {
                    // Items are fetched before the panel is cleared. The page entry for categoryId
                    // must already exist, which AddCategory ensures.
                    items = SalesSnackResaurant.GetItemsByPageZoomedIn(itemsSP.Height, this.categories_main_sp.ActualWidth, this.itemsPageNumberZoomedIn[categoryId], categoryId);
                    this.ClearItems(ref itemsSP);
                    totalPages = SalesSnackResaurant.GetTotalItemsPagesZoomedIn(itemsSP.Height, this.categories_main_sp.ActualWidth, categoryId);
                }
                else
                {
                    items = SalesSnackResaurant.GetItemsByPage(itemsSP.Height, this.itemsPageNumber[categoryId], categoryId);
                    this.ClearItems(ref itemsSP);
                    totalPages = SalesSnackResaurant.GetTotalItemsPages(itemsSP.Height, categoryId);
                }

                foreach (var item in items)
                {
                    this.AddItem(item, totalPages, ref itemsSP, categoryZoomIn, categoryId, items.Count());
                }

                // The pagination controls are redrawn after the items, using the same page count.
                this.ShowItemsPagination(categoryId, itemsPaginationSP, totalPages, categoryZoomIn);
                upc_txt.Focus();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void AddCategory(long categoryId, int totalPages, int categoriesInPage, bool categoryZoomIn)
        {
            try
            {
                double tempHeight = 0;

                #region Category Container

                StackPanel categorySP = new StackPanel();
                categorySP.Orientation = Orientation.Vertical;
                categorySP.Margin = new Thickness(5, 5, 0, 5);
                // The column color comes from the category's seqOrder, so allCategories must hold
                // this id with a numeric "seqOrder".
                categorySP.Background = this.GetCategoryBackgroundColor(Convert.ToInt32(this.allCategories[categoryId]["seqOrder"]));

                // Example: with a panel height of 700, not zoomed, 3 category pages and the flag
                // false, the result is 700 - 10 - 70 = 620. Zoomed or with one page it is 690. A
                // negative result is clamped to 0 below.
                tempHeight = this.categories_main_sp.ActualHeight - 10 - (categoryZoomIn || totalPages == 1 ? 0 : 70) + (this.categoryPaginateExisted ? 70 : 0);
                categorySP.Height = (tempHeight > 0 ? tempHeight : 0);

                // Splits the grid into equal columns, allowing 5 pixels per gap. A width of 1000
                // with 4 categories gives (1000 - 20 - 5) / 4 = 243.75; zoomed, the single column
                // gets 1000 - 5 - 5 = 990.
                double width = (this.categories_main_grid.ActualWidth - (categoriesInPage * 5) - 5) / (double)categoriesInPage;

                if (!categoryZoomIn)
                {
                    // Only the normal view caps the width at GetMaxCategoryWidth, so a page with
                    // few categories does not stretch them; a zoomed column keeps its full width.
                    width = width > SalesSnackResaurant.GetMaxCategoryWidth() ? SalesSnackResaurant.GetMaxCategoryWidth() : width;
                }

                categorySP.Width = width;
                categorySP.Opacity = 0.8;
                categorySP.Name = "category_sp_" + categoryId;

                #endregion


                #region Category button

                StackPanel categoryHeaderSP = new StackPanel();
                categoryHeaderSP.Orientation = Orientation.Horizontal;

                Button button = new Button() { Tag = categoryId };
                button.Content = (categoryZoomIn ? "  ◄  " : "") + this.allCategories[categoryId]["description"];
                button.Foreground = Brushes.White;
                button.Background = this.GetCategoryBackgroundColor(Convert.ToInt32(this.allCategories[categoryId]["seqOrder"]));
                button.Height = 50;
                button.Width = categorySP.Width;
                button.FontSize = 17;
                button.FontWeight = FontWeights.UltraBold;
                button.HorizontalAlignment = HorizontalAlignment.Stretch;
                button.VerticalAlignment = VerticalAlignment.Top;
                button.Margin = new Thickness(0, 0, 0, 5);
                button.BorderThickness = categoryZoomIn ? new Thickness(0, 1, 1, 1) : new Thickness(1);
                button.Style = (Style)FindResource("MenuButton");
                // Zoomed columns get the back handler and a ◄ prefix; normal columns use
                // category_button_Click.
                button.Click += categoryZoomIn ? new RoutedEventHandler(this.category_back_button_Click) : new RoutedEventHandler(this.category_button_Click);

                #endregion


                #region Items pagination

                StackPanel itemsPaginationSP = new StackPanel();
                itemsPaginationSP.Orientation = Orientation.Horizontal;
                itemsPaginationSP.Background = Brushes.AliceBlue;
                itemsPaginationSP.Opacity = 0.8;
                itemsPaginationSP.Height = 70;
                itemsPaginationSP.Width = categorySP.Width;
                itemsPaginationSP.Name = "items_pagination_sp_" + categoryId;

                // Drawing a category always resets its item page to 1 in the dictionary for the
                // current view, so redrawing the menu returns every column to its first item page.
                Dictionary<int, int> pageNumber = categoryZoomIn ? this.itemsPageNumberZoomedIn : this.itemsPageNumber;

                if (pageNumber.ContainsKey((int)categoryId))
                {
                    pageNumber[(int)categoryId] = 1;
                }
                else
                {
                    pageNumber.Add((int)categoryId, 1);
                }

                // The page entry is already in place when the pagination controls and the items
                // are built.
                this.AddPaginationElements(ref itemsPaginationSP, (int)categoryId);

                #endregion


                #region Items container

                WrapPanel itemsSP = new WrapPanel();
                itemsSP.Orientation = Orientation.Vertical;

                itemsPaginationSP.Width = categorySP.Width;

                // Overwritten on each call, so while this column's items are added it matches this
                // column.
                this.buttonWidth = categorySP.Width - 10;

                // Takes what remains below the 50-pixel header and the 70-pixel pagination strip,
                // less 5: a 620-pixel column leaves 495 for items.
                tempHeight = (categorySP.Height - button.Height - itemsPaginationSP.Height) - 5;
                itemsSP.Height = (tempHeight > 0 ? tempHeight : 0);
                itemsSP.Name = "items_sp_" + categoryId;

                #endregion

                categoryHeaderSP.Children.Add(button);
                categorySP.Children.Add(categoryHeaderSP);
                // Items are filled before the panel joins the column; the pagination strip is
                // added last, so it sits at the bottom.
                this.PopulateItems(ref itemsSP, ref itemsPaginationSP, (int)categoryId, categoryZoomIn);
                categorySP.Children.Add(itemsSP);
                categorySP.Children.Add(itemsPaginationSP);
                this.categories_main_sp.Children.Add(categorySP);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                POSSPRO_Notifications.Message.Show(this, e.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
