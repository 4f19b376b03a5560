using POSSPRO_ClassLibrary;
using DrameTra.Forms.Customers;
using DrameTra.Functions;
using DrameTra.Forms.City;
using DrameTra.Forms.Items.ItemDepartments;
using DrameTra.Forms.Loaders;
using DrameTra.Forms.Printer;
using DrameTra.Forms.SalesHoldOn;
using DrameTra.Forms.State;
using DrameTra.Forms.Tax;
using DrameTra.Forms.Transactions.NotesMenu;
using POSSPRO_Models;
using POSSPRO_Notification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WindowsInput;
using WindowsInput.Native;
using System.Net.NetworkInformation;
using DateTimeConverter = POSSPRO_ClassLibrary.DateTimeConverter;
using App = System.Windows.Application;
using POSSPRO_Models.Client_Models;
using System.Windows.Interop;
using System.Data.SqlClient;
using POSSPRO_Models.Clover_Models;
using ZALTEVIK.API.ItemAPI;
using DrameTra.Forms.Transactions.NoSaleModal;
using DrameTra.Forms.Transactions.OpenAmountPinnedItem;
using Newtonsoft.Json;
using DrameTra.Forms.Gateways.MercuryEMV;
using DrameTra.Forms.Transactions.PaymentAmountModal;
using DrameTra.Forms.Transactions.VoidModal;
using DrameTra.Forms.Transactions.AdjustHoursModal;
using DrameTra.Forms.Transactions.MiscModal;
using DrameTra.Forms.Transactions.PinnedItems;
using POSSPRO_Models.Internet_Verification_Models;
using POSSPRO_ClassLibrary.Helpers;
using DrameTra.Forms.Transactions.QtyModal;
using DrameTra.Forms.Items.ItemMemo;
using DrameTra.Forms.Transactions.LottoPayoutModal;
using DrameTra.Forms.Delivery.DeliveryClients;
using DrameTra.Forms.Delivery.DeliveryDataCard;
using DrameTra.Forms.Delivery.DeliveryClientPhone;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for Sales.xaml
    /// </summary>
    public partial class Sales : Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Every field in this block is static. It is shared by all Sales windows in the process
        /// and keeps its value after a window closes. A new sale therefore sees the last sale's
        /// values until something overwrites them.
        /// </summary>
        public static string sales_date = "";
        public static string sales_time = "";
        public static string logFileName = "";
        /// <summary>
        /// These four collections start as null, not empty. Reading Count or iterating one before
        /// it is assigned throws NullReferenceException. listSalesDetailExtra and
        /// nonScannableItemLines, by contrast, start as empty lists.
        /// </summary>
        public static ObservableCollection<SalesLine> saleslines = null;
        public static ObservableCollection<SalesLine> saleslines_ebt = null;
        public static ObservableCollection<SalesLine> saleslines_non_ebt = null;
        public static ObservableCollection<SalesLine> salesLinesBeforeMixAndMatch = null;
        public static List<SalesDetailExtra> listSalesDetailExtra = new List<SalesDetailExtra>();
        public static List<NonScannableItemLine> nonScannableItemLines = new List<NonScannableItemLine>();
        public static long sales_client_id = 0;
        public static string sales_client_name = "";
        /// <summary>
        /// Money and quantities are held as double, so sums carry binary rounding. For example,
        /// 0.10 + 0.20 gives 0.30000000000000004, and an exact equality test against 0.30 is false.
        /// </summary>
        public static double sales_total = 0;
        public static double sales_ebt_items_total = 0;
        public static double sales_total_tax = 0;
        public static double sales_total_tax_ebt = 0;
        public static double sales_total_qty = 0;
        public static double sales_discount = 0;
        public static double sales_tips1 = 0;
        public static double sales_total_after_discount = 0;
        public static double sales_tax = 0;
        public static double sales_tax_ebt = 0;
        public static double sales_ebt_items_tax = 0;
        public static double sales_general_total = 0;
        public static double sales_general_total_ebt = 0;
        public static long sales_number = 0;
        public static double sales_percentage_applied = 0;
        public static string sales_notes = String.Empty;

        private static SalesCustomerDisplay.SalesCustomerDisplay customerDisplay = null;
        private static Action EmptyDelegate = delegate () { };

        private static long giftCardSalesAccNum = 0;

        public static double amountAllowedNegativeToReachPayment = 0;
        public static LoyaltyCardAllocation salesLoyaltyCard = new LoyaltyCardAllocation();
        /// <summary>
        /// Both start at DateTime.MinValue, so their difference is zero until they are set. A span
        /// taken between a set value and an unset one is huge rather than small.
        /// </summary>
        private static DateTime loyaltyCardStartInputTime = new DateTime();
        private static DateTime loyaltyCardEndInputTime = new DateTime();
        private static bool LoyaltyCardInputScannedOrAllowed = false;

        public static List<UserPermission> permissions = new List<UserPermission>();
        public static long posted_order_id = 0;
        public static bool syncPaused = false;
        public static bool logSalesPayments = false;
        public static bool userChanged = false;

        public static bool dualPricingEnabled = false;
        public static double dualPricingPercentage = 0;
        public static double dualPricingAmount = 0;
        public static long dualPricingProcessingFeesAccountId = 0;
        public static long dualPricingExtraHeight = 0;

        public static bool isReturnMode = false;

        /// <summary>
        /// Explicit implementation, so only the WPF loader reaches it, through IComponentConnector
        /// while Sales.xaml loads. It is called once for each element that has a name or an event
        /// in the markup, and gets that element's connection id. The case numbers must stay in step
        /// with the ids in Sales.xaml. Changing one side alone binds fields and handlers to the
        /// wrong elements, or throws on a cast. DebuggerNonUserCode makes the debugger step over
        /// it, and EditorBrowsable Never keeps it out of IntelliSense.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Each cast throws InvalidCastException if the element at that id is of another type.
            // A control type changed in markup needs the field type changed here too;
            // customer_txt, for example, expects UITouchBox.TouchAlphaNumericBoxEnter.
            switch (connectionId)
            {
                // Id 1 is the window itself, so these six handlers attach to this Sales instance,
                // not to a child control.
                case 1:
                    ((DrameTra.Forms.Transactions.Sales.Sales)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
                    ((DrameTra.Forms.Transactions.Sales.Sales)(target)).KeyUp += new System.Windows.Input.KeyEventHandler(this.Window_KeyUp);
                    ((DrameTra.Forms.Transactions.Sales.Sales)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.Window_MouseLeftButtonDown);
                    ((DrameTra.Forms.Transactions.Sales.Sales)(target)).Activated += new System.EventHandler(this.Window_Activated);
                    ((DrameTra.Forms.Transactions.Sales.Sales)(target)).Closed += new System.EventHandler(this.Window_Closed);
                    ((DrameTra.Forms.Transactions.Sales.Sales)(target)).SizeChanged += new System.Windows.SizeChangedEventHandler(this.Window_SizeChanged);
                    break;
                case 2:
                    this.SliderGrid = ((System.Windows.Controls.Grid)(target));
                    break;
                case 3:
                    this.open_menu_btn = ((System.Windows.Controls.Button)(target));
                    // Nothing follows the switch, so this return ends Connect exactly as break
                    // would. open_menu_btn gets only its field assigned here and no Click handler.
                    return;
                case 4:
                    this.OpenSliderIcon = ((System.Windows.Controls.Image)(target));
                    break;
                case 5:
                    this.close_menu_btn = ((System.Windows.Controls.Button)(target));
                    this.close_menu_btn.Click += new System.Windows.RoutedEventHandler(this.close_menu_btn_Click);
                    break;
                case 6:
                    this.CloseSliderIcon = ((System.Windows.Controls.Image)(target));
                    break;
                case 7:
                    this.search_customers_btn = ((System.Windows.Controls.Button)(target));
                    this.search_customers_btn.Click += new System.Windows.RoutedEventHandler(this.search_customers_btn_Click);
                    break;
                case 8:
                    this.search_customers_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 9:
                    this.payment_btn = ((System.Windows.Controls.Button)(target));
                    this.payment_btn.Click += new System.Windows.RoutedEventHandler(this.payment_btn_Click);
                    break;
                case 10:
                    this.payment_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 11:
                    this.open_drawer_btn = ((System.Windows.Controls.Button)(target));
                    this.open_drawer_btn.Click += new System.Windows.RoutedEventHandler(this.open_drawer_btn_Click);
                    break;
                case 12:
                    this.open_drawer_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 13:
                    this.discount_btn = ((System.Windows.Controls.Button)(target));
                    this.discount_btn.Click += new System.Windows.RoutedEventHandler(this.discount_btn_Click);
                    break;
                case 14:
                    this.discount_btn_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 15:
                    this.sales_place_on_hold_btn = ((System.Windows.Controls.Button)(target));
                    this.sales_place_on_hold_btn.Click += new System.Windows.RoutedEventHandler(this.sales_place_on_hold_btn_Click);
                    break;
                case 16:
                    this.sales_place_on_hold_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 17:
                    this.restore_sales_btn = ((System.Windows.Controls.Button)(target));
                    this.restore_sales_btn.Click += new System.Windows.RoutedEventHandler(this.restore_sales_btn_Click);
                    break;
                case 18:
                    this.restore_sales_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 19:
                    this.discard_btn = ((System.Windows.Controls.Button)(target));
                    this.discard_btn.Click += new System.Windows.RoutedEventHandler(this.discard_btn_Click);
                    break;
                case 20:
                    this.discard_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 21:
                    this.scan_item_btn = ((System.Windows.Controls.Button)(target));
                    this.scan_item_btn.Click += new System.Windows.RoutedEventHandler(this.scan_item_btn_Click);
                    break;
                case 22:
                    this.scan_item_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 23:
                    this.reprint_sales_btn = ((System.Windows.Controls.Button)(target));
                    this.reprint_sales_btn.Click += new System.Windows.RoutedEventHandler(this.reprint_sales_btn_Click);
                    break;
                case 24:
                    this.reprint_sales_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 25:
                    this.payment_correction_btn = ((System.Windows.Controls.Button)(target));
                    this.payment_correction_btn.Click += new System.Windows.RoutedEventHandler(this.payment_correction_btn_Click);
                    break;
                case 26:
                    this.payment_correction_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 27:
                    this.store_credit_receipt_btn = ((System.Windows.Controls.Button)(target));
                    this.store_credit_receipt_btn.Click += new System.Windows.RoutedEventHandler(this.store_credit_receipt_btn_Click);
                    break;
                case 28:
                    this.store_credit_receipt_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 29:
                    this.order_btn = ((System.Windows.Controls.Button)(target));
                    this.order_btn.Click += new System.Windows.RoutedEventHandler(this.order_btn_Click);
                    break;
                case 30:
                    this.order_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 31:
                    this.back_btn = ((System.Windows.Controls.Button)(target));
                    this.back_btn.Click += new System.Windows.RoutedEventHandler(this.back_btn_Click);
                    break;
                case 32:
                    this.back_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 33:
                    this.header_lbl_sp = ((System.Windows.Controls.StackPanel)(target));
                    break;
                case 34:
                    this.return_reset_btn = ((System.Windows.Controls.Button)(target));
                    this.return_reset_btn.Click += new System.Windows.RoutedEventHandler(this.Return_reset_btn_Click);
                    break;
                case 35:
                    this.header_lbl = ((System.Windows.Controls.Label)(target));
                    break;
                case 36:
                    this.pos_txt = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 37:
                    this.register_txt = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 38:
                    this.sales_number_txt = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 39:
                    this.date_txt = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 40:
                    this.time_txt = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 41:
                    this.datagrid_container = ((System.Windows.Controls.Grid)(target));
                    break;
                case 42:
                    this.datagrid_container_2 = ((System.Windows.Controls.StackPanel)(target));
                    break;
                case 43:
                    this.notice_panel = ((System.Windows.Controls.StackPanel)(target));
                    break;
                case 44:
                    this.notice_icon = ((System.Windows.Controls.Image)(target));
                    break;
                case 45:
                    this.notice_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 46:
                    this.datagrid_container_3 = ((System.Windows.Controls.Grid)(target));
                    break;
                case 47:
                    this.client_autocomplete_grid = ((System.Windows.Controls.Grid)(target));
                    break;
                case 48:
                    this.customer_txt = ((UITouchBox.TouchAlphaNumericBoxEnter)(target));
                    break;
                case 49:
                    this.client_autocomplete_brd = ((System.Windows.Controls.Border)(target));
                    break;
                case 50:
                    this.client_autocomplete_scrlvwr = ((System.Windows.Controls.ScrollViewer)(target));
                    break;
                case 51:
                    this.result_stack_pnl = ((System.Windows.Controls.StackPanel)(target));
                    break;
                case 52:
                    this.loyalty_card_number_lbl = ((System.Windows.Controls.Label)(target));
                    break;
                case 53:
                    this.loyalty_card_number_txt = ((UITouchBox.TouchNumericBoxEnter)(target));
                    // PreviewExecuted is a routed event owned by CommandManager, not a CLR event
                    // of the box, so it can only be attached with AddHandler. It fires before a
                    // command such as Paste runs on the box. Setting e.Handled there stops that
                    // command from executing.
                    this.loyalty_card_number_txt.AddHandler(System.Windows.Input.CommandManager.PreviewExecutedEvent, new System.Windows.Input.ExecutedRoutedEventHandler(loyalty_card_number_txt_PreviewExecuted));
                    break;
                case 54:
                    this.legal_age_lbl = ((System.Windows.Controls.Label)(target));
                    break;
                case 55:
                    this.legal_age_txt = ((System.Windows.Controls.Label)(target));
                    break;
                case 56:
                    this.datagrid_container_4 = ((System.Windows.Controls.StackPanel)(target));
                    break;
                case 57:
                    this.datagrid_container_5 = ((System.Windows.Controls.StackPanel)(target));
                    break;
                case 58:
                    this.upc_txt = ((UITouchBox.TouchAlphaNumericBoxEnter)(target));
                    break;
                case 59:
                    this.SalesDataGrid = ((System.Windows.Controls.DataGrid)(target));
                    this.SalesDataGrid.CellEditEnding += new System.EventHandler<System.Windows.Controls.DataGridCellEditEndingEventArgs>(this.SalesDataGrid_CellEditEnding);
                    this.SalesDataGrid.BeginningEdit += new System.EventHandler<System.Windows.Controls.DataGridBeginningEditEventArgs>(this.SalesDataGrid_BeginningEdit);
                    this.SalesDataGrid.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.SalesDataGrid_PreviewKeyDown);
                    this.SalesDataGrid.Loaded += new System.Windows.RoutedEventHandler(this.SalesDataGrid_Loaded);
                    this.SalesDataGrid.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.SalesDataGrid_SelectionChanged);
                    this.SalesDataGrid.LostFocus += new System.Windows.RoutedEventHandler(this.SalesDataGrid_LostFocus);
                    this.SalesDataGrid.RowEditEnding += new System.EventHandler<System.Windows.Controls.DataGridRowEditEndingEventArgs>(this.SalesDataGrid_RowEditEnding);
                    this.SalesDataGrid.PreparingCellForEdit += new System.EventHandler<System.Windows.Controls.DataGridPreparingCellForEditEventArgs>(this.SalesDataGrid_PreparingCellForEdit);
                    break;
                case 60:
                    // A DataGridTemplateColumn is not part of the visual tree. It still gets a
                    // connection id because it is named, and that is how this field is set.
                    this.item_information = ((System.Windows.Controls.DataGridTemplateColumn)(target));
                    break;
                // Ids 61 to 63 have no case here. They sit inside a template in the grid and are
                // wired through IStyleConnector.Connect below instead.
                case 64:
                    this.totals_grid = ((System.Windows.Controls.Grid)(target));
                    break;
                case 65:
                    this.total_lbl = ((System.Windows.Controls.Label)(target));
                    break;
                case 66:
                    this.total_txt = ((System.Windows.Controls.TextBox)(target));
                    break;
                case 67:
                    this.total_items_lbl = ((System.Windows.Controls.Label)(target));
                    break;
                case 68:
                    this.total_items_txt = ((System.Windows.Controls.TextBox)(target));
                    break;
                case 69:
                    this.discount_lbl = ((System.Windows.Controls.Label)(target));
                    break;
                case 70:
                    this.discount_txt = ((UITouchBox.TouchNumericBox)(target));
                    break;
                case 71:
                    this.total_qty_lbl = ((System.Windows.Controls.Label)(target));
                    break;
                case 72:
                    this.total_qty_txt = ((System.Windows.Controls.TextBox)(target));
                    break;
                case 73:
                    this.total_after_discount_lbl = ((System.Windows.Controls.Label)(target));
                    break;
                case 74:
                    this.total_after_discount_txt = ((System.Windows.Controls.TextBox)(target));
                    break;
                case 75:
                    this.tax_lbl = ((System.Windows.Controls.Label)(target));
                    break;
                case 76:
                    this.tax_txt = ((System.Windows.Controls.TextBox)(target));
                    break;
                case 77:
                    this.tips1_lbl = ((System.Windows.Controls.Label)(target));
                    break;
                case 78:
                    this.tips1_txt = ((UITouchBox.TouchNumericBox)(target));
                    break;
                case 79:
                    this.totals_panel_right = ((System.Windows.Controls.StackPanel)(target));
                    break;
                case 80:
                    this.general_total_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 81:
                    this.general_total_txt = ((System.Windows.Controls.TextBox)(target));
                    break;
                case 82:
                    this.credit_card_total_grid = ((System.Windows.Controls.Grid)(target));
                    break;
                case 83:
                    this.credit_card_general_total_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 84:
                    this.credit_card_general_total_txt = ((System.Windows.Controls.TextBox)(target));
                    break;
                case 85:
                    this.payment_buttons_sp = ((System.Windows.Controls.Primitives.UniformGrid)(target));
                    break;
                case 86:
                    this.cash_btn = ((System.Windows.Controls.Button)(target));
                    this.cash_btn.Click += new System.Windows.RoutedEventHandler(this.cash_btn_Click);
                    break;
                case 87:
                    this.credit_card_btn = ((System.Windows.Controls.Button)(target));
                    this.credit_card_btn.Click += new System.Windows.RoutedEventHandler(this.credit_card_btn_Click);
                    break;
                case 88:
                    this.other_btn = ((System.Windows.Controls.Button)(target));
                    this.other_btn.Click += new System.Windows.RoutedEventHandler(this.other_btn_Click);
                    break;
                case 89:
                    this.ebt_snap_btn = ((System.Windows.Controls.Button)(target));
                    this.ebt_snap_btn.Click += new System.Windows.RoutedEventHandler(this.ebt_snap_btn_Click);
                    break;
                case 90:
                    this.ebt_cash_btn = ((System.Windows.Controls.Button)(target));
                    this.ebt_cash_btn.Click += new System.Windows.RoutedEventHandler(this.ebt_cash_btn_Click);
                    break;
                case 91:
                    this.SliderItemsGrid = ((System.Windows.Controls.Grid)(target));
                    break;
                case 92:
                    this.right_menu_grid = ((System.Windows.Controls.Grid)(target));
                    break;
                case 93:
                    this.right_menu_stackpnl = ((System.Windows.Controls.StackPanel)(target));
                    break;
                case 94:
                    this.open_menu_items_btn = ((System.Windows.Controls.Button)(target));
                    // Same as id 3: return here acts as break, and open_menu_items_btn gets its
                    // field but no handler here.
                    return;
                case 95:
                    this.OpenSliderItemsIcon = ((System.Windows.Controls.Image)(target));
                    break;
                case 96:
                    this.close_menu_items_btn = ((System.Windows.Controls.Button)(target));
                    this.close_menu_items_btn.Click += new System.Windows.RoutedEventHandler(this.close_menu_items_btn_Click);
                    break;
                case 97:
                    this.CloseSliderItemIcon = ((System.Windows.Controls.Image)(target));
                    break;
                case 98:
                    this.search_items_btn = ((System.Windows.Controls.Button)(target));
                    this.search_items_btn.Click += new System.Windows.RoutedEventHandler(this.search_items_btn_Click);
                    break;
                case 99:
                    this.search_items_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 100:
                    this.gift_card_sales_btn = ((System.Windows.Controls.Button)(target));
                    this.gift_card_sales_btn.Click += new System.Windows.RoutedEventHandler(this.gift_card_sales_btn_Click);
                    break;
                case 101:
                    this.gift_card_sales_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 102:
                    this.gasoline_sales_btn = ((System.Windows.Controls.Button)(target));
                    this.gasoline_sales_btn.Click += new System.Windows.RoutedEventHandler(this.gasoline_sales_btn_Click);
                    break;
                case 103:
                    this.gasoline_sales_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 104:
                    this.lottery_sales_btn = ((System.Windows.Controls.Button)(target));
                    this.lottery_sales_btn.Click += new System.Windows.RoutedEventHandler(this.lottery_sales_btn_Click);
                    break;
                case 105:
                    this.lottery_sales_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 106:
                    this.lottery_payout_btn = ((System.Windows.Controls.Button)(target));
                    this.lottery_payout_btn.Click += new System.Windows.RoutedEventHandler(this.lottery_payout_btn_Click);
                    break;
                case 107:
                    this.lottery_payout_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 108:
                    this.scratch_ticket_payout_btn = ((System.Windows.Controls.Button)(target));
                    this.scratch_ticket_payout_btn.Click += new System.Windows.RoutedEventHandler(this.scratch_ticket_payout_btn_Click);
                    break;
                case 109:
                    this.scratch_ticket_payout_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 110:
                    this.nonscannable_item_btn = ((System.Windows.Controls.Button)(target));
                    this.nonscannable_item_btn.Click += new System.Windows.RoutedEventHandler(this.nonscannable_items_btn_Click);
                    break;
                case 111:
                    this.nonscannable_item_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 112:
                    this.change_user_btn = ((System.Windows.Controls.Button)(target));
                    this.change_user_btn.Click += new System.Windows.RoutedEventHandler(this.change_user_btn_Click);
                    break;
                case 113:
                    this.change_user_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 114:
                    this.ebt_balance_btn = ((System.Windows.Controls.Button)(target));
                    this.ebt_balance_btn.Click += new System.Windows.RoutedEventHandler(this.ebt_balance_btn_Click);
                    break;
                case 115:
                    this.ebt_balance_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 116:
                    this.misc_sales_btn = ((System.Windows.Controls.Button)(target));
                    this.misc_sales_btn.Click += new System.Windows.RoutedEventHandler(this.misc_sales_btn_Click);
                    break;
                case 117:
                    this.misc_sales_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 118:
                    this.pinned_items_btn = ((System.Windows.Controls.Button)(target));
                    this.pinned_items_btn.Click += new System.Windows.RoutedEventHandler(this.pinned_items_btn_Click);
                    break;
                case 119:
                    this.pinned_items_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 120:
                    this.sync_indicator_border = ((System.Windows.Controls.Border)(target));
                    break;
                case 121:
                    this.sync_spinning_icon = ((FontAwesome.WPF.ImageAwesome)(target));
                    break;
                case 122:
                    this.sync_success_icon = ((FontAwesome.WPF.ImageAwesome)(target));
                    break;
                case 123:
                    this.sync_error_icon = ((FontAwesome.WPF.ImageAwesome)(target));
                    break;
                case 124:
                    this.sync_indicator_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 125:
                    this.SliderItemsGridPinnedItems = ((System.Windows.Controls.Grid)(target));
                    break;
                case 126:
                    this.right_menu_grid_pinned_items = ((System.Windows.Controls.Grid)(target));
                    break;
                case 127:
                    this.right_menu_stackpnl_pinned_items = ((System.Windows.Controls.StackPanel)(target));
                    break;
                case 128:
                    this.close_menu_items_btn_pinned = ((System.Windows.Controls.Button)(target));
                    this.close_menu_items_btn_pinned.Click += new System.Windows.RoutedEventHandler(this.close_menu_items_btn_pinned_Click);
                    break;
                case 129:
                    this.CloseSliderItemIconPinned = ((System.Windows.Controls.Image)(target));
                    break;
                case 130:
                    this.category_name_lbl = ((System.Windows.Controls.TextBlock)(target));
                    break;
                case 131:
                    this.categories_grid_brd = ((System.Windows.Controls.Border)(target));
                    break;
                case 132:
                    this.categories_scroll_view = ((System.Windows.Controls.ScrollViewer)(target));
                    break;
                case 133:
                    this.categories_grid = ((System.Windows.Controls.Primitives.UniformGrid)(target));
                    break;
                case 134:
                    this.pinned_items_grid_brd = ((System.Windows.Controls.Border)(target));
                    break;
                case 135:
                    this.pinned_items_scroll_view = ((System.Windows.Controls.ScrollViewer)(target));
                    break;
                case 136:
                    this.pinned_items_grid = ((System.Windows.Controls.Primitives.UniformGrid)(target));
                    break;
                // Any id without a case lands here and sets _contentLoaded to true. That includes
                // 61 to 63 if they were ever passed to this method.
                default:
                    this._contentLoaded = true;
                    break;
            }
        }

        /// <summary>
        /// Handles elements inside styles and templates. It runs each time the template is built,
        /// so for 61 to 63 it runs once for every row's button. One handler method then serves
        /// every row, and the row that was clicked is known only from the sender passed to it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            // No default case: any id other than 61 to 63 is ignored without error.
            switch (connectionId)
            {
                case 61:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.remove_qty_Click);
                    break;
                case 62:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.add_qty_Click);
                    break;
                case 63:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.delete_line_Click);
                    break;
            }
        }
    }
}
