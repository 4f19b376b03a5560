/*
 * Holds the Order window's shared order state as static fields: date and time, lines, client,
 * totals, tips, gift card and loyalty values, and permissions. Because the fields are static, one
 * set of values serves every Order instance and stays in place after a window closes, so values
 * from one order remain until code overwrites them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ZALTEVIK;
using DrameTra.Forms.Transactions.Sales;
using DrameTra.Forms.Transactions.OrderCustomerDisplay;
using POSSPRO_Models;
using Client = POSSPRO_Models.Client;

namespace DrameTra.Forms.Transactions.Order
{
    /// <summary>
    /// Interaction logic for Order.xaml
    /// </summary>
    public partial class Order : Window
    {



        #region Declarations

        public static string order_date = "";
        public static string order_time = "";
        /// <summary>
        /// Starts null, unlike the lists below that start empty, so it must be assigned before
        /// items are added or enumerated.
        /// </summary>
        public static ObservableCollection<OrderLine> orderlines = null;
        public static List<OrderDetailExtra> listOrderDetailExtra = new List<OrderDetailExtra>();
        public static List<NonScannableItemLine> nonScannableItemLines = new List<NonScannableItemLine>();
        public static long order_client_id = 0;
        public static string order_client_name = "";
        public static double order_total = 0;
        public static double order_total_tax = 0;
        public static double order_total_qty = 0;
        public static double order_discount = 0;
        public static double order_tips1 = 0;
        public static double order_total_after_discount = 0;
        public static double order_tax = 0;
        public static double order_general_total = 0;
        public static long order_number = 0;
        public static string order_notes = string.Empty;
        /// <summary>
        /// One customer display reference shared across all Order windows; it stays null until
        /// something assigns it.
        /// </summary>
        private static OrderCustomerDisplay.OrderCustomerDisplay customerDisplay = null;
        /// <summary>
        /// The delegate has an empty body, so invoking it has no effect.
        /// </summary>
        private static Action EmptyDelegate = delegate () { };
        private static long giftCardOrderAccNum = 0;
        public static double amountAllowedNegativeToReachPayment = 0;
        public static LoyaltyCardAllocation orderLoyaltyCard = new LoyaltyCardAllocation();
        /// <summary>
        /// Both loyalty input times start at DateTime.MinValue, the value a parameterless DateTime
        /// constructor gives.
        /// </summary>
        private static DateTime loyaltyCardStartInputTime = new DateTime();
        private static DateTime loyaltyCardEndInputTime = new DateTime();
        private static bool LoyaltyCardInputScannedOrAllowed = false;
        private static List<UserPermission> permissions = new List<UserPermission>();

        #endregion
    }
}
