/*
 * Holds the shared state of the Sales window: the current sale's date, time and line collections,
 * its totals and taxes (with separate EBT figures), customer, loyalty-card and permission data,
 * sync and logging flags, dual-pricing settings and a return-mode flag. Every field is static, so
 * all Sales instances share one copy, and a value stays set until code reassigns it.
 */
using DrameTra.Forms.Loaders;
using POSSPRO_Models;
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
using System.Net.NetworkInformation;
using App = System.Windows.Application;
using System.Windows.Interop;
using System.Data.SqlClient;
using Newtonsoft.Json;
using DrameTra.Forms.Transactions.PinnedItems;

namespace DrameTra.Forms.Transactions.Sales
{
    /// <summary>
    /// Interaction logic for Sales.xaml
    /// </summary>
    public partial class Sales : Window
    {
        public static string sales_date = "";
        public static string sales_time = "";
        public static string logFileName = "";
        /// <summary>
        /// These four line collections start as null, so they must be created before anything adds
        /// to them or binds to them; the two lists below start empty instead.
        /// </summary>
        public static ObservableCollection<SalesLine> saleslines = null;
        public static ObservableCollection<SalesLine> saleslines_ebt = null;
        public static ObservableCollection<SalesLine> saleslines_non_ebt = null;
        public static ObservableCollection<SalesLine> salesLinesBeforeMixAndMatch = null;
        public static List<SalesDetailExtra> listSalesDetailExtra = new List<SalesDetailExtra>();
        public static List<NonScannableItemLine> nonScannableItemLines = new List<NonScannableItemLine>();
        /// <summary>
        /// Updated by the customer autocomplete.
        /// </summary>
        public static long sales_client_id = 0;
        public static string sales_client_name = "";
        /// <summary>
        /// The totals, taxes, discount and tip fields are doubles that start at zero.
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

        /// <summary>
        /// This display reference is private and starts as null, so it must be checked or created
        /// before it is used.
        /// </summary>
        private static SalesCustomerDisplay.SalesCustomerDisplay customerDisplay = null;
        /// <summary>
        /// Invoking this delegate does nothing.
        /// </summary>
        private static Action EmptyDelegate = delegate () { };

        private static long giftCardSalesAccNum = 0;

        public static double amountAllowedNegativeToReachPayment = 0;
        public static LoyaltyCardAllocation salesLoyaltyCard = new LoyaltyCardAllocation();
        /// <summary>
        /// Both times start as DateTime.MinValue, since new DateTime() gives that value, and hold
        /// it until they are assigned.
        /// </summary>
        private static DateTime loyaltyCardStartInputTime = new DateTime();
        private static DateTime loyaltyCardEndInputTime = new DateTime();
        private static bool LoyaltyCardInputScannedOrAllowed = false;

        public static List<UserPermission> permissions = new List<UserPermission>();
        public static long posted_order_id = 0;
        public static bool syncPaused = false;
        public static bool logSalesPayments = false;
        public static bool userChanged = false;

        /// <summary>
        /// Dual pricing starts switched off, with its percentage, amount, account id and extra
        /// height all at zero.
        /// </summary>
        public static bool dualPricingEnabled = false;
        public static double dualPricingPercentage = 0;
        public static double dualPricingAmount = 0;
        public static long dualPricingProcessingFeesAccountId = 0;
        public static long dualPricingExtraHeight = 0;

        /// <summary>
        /// This flag starts false, so a sale is not in return mode until the flag is set.
        /// </summary>
        public static bool isReturnMode = false;
    }
}
