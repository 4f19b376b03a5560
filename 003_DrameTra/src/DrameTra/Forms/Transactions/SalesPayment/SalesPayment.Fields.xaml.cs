using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using POSSPRO_Models;
using System.Net.NetworkInformation;
using ZALTEVIK;
using System.Printing;
using System.Windows.Media.Animation;
using System.Drawing.Printing;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace DrameTra.Forms.Transactions.SalesPayment
{
    /// <summary>
    /// Interaction Logic For SalesPayment.xaml
    /// </summary>
    public partial class SalesPayment : Window
    {

        /// <summary>
        /// list a stack of sales detail extra that is readily available to add it to the selected sales item before calling the payment window
        /// </summary>
        public static List<SalesDetailExtra> listSalesDetailExtra = new List<SalesDetailExtra>();
        /// <summary>
        /// list a stack of sales detail extra item that is readily available to add it to the selected sales item before calling the payment window
        /// </summary>
        public static List<SalesDetailExtraItem> listSalesDetailExtraItem = new List<SalesDetailExtraItem>();

        /// <summary>
        /// this is to hold rest of the pending items that needs to go along side with scannable selected items
        /// </summary>
        public static List<NonScannableItemLine> nonScannableItemLines = new List<NonScannableItemLine>();

        /// <summary>
        /// This is the holder of the selected client of the current sales transaction; Contains data from tbClients
        /// </summary>
        public static Client client = new Client();

        /// <summary>
        /// This is the holder of the cash group client of the current sales transaction
        /// </summary>
        public static Client cash_group = new Client();

        /// <summary>
        /// Global flag of the clent id of the selected client of the current sales transaction
        /// </summary>
        public static long sales_payment_client_id = 0;

        /// <summary>
        /// Global flag of the sales number of the selected client of the current sales transaction
        /// </summary>
        public static long sales_number = 0;

        /// <summary>
        /// Global flag of the sales date of the selected client of the current sales transaction
        /// </summary>
        public static String sales_date = "";

        /// <summary>
        /// Global flag of the time of the selected client of the current sales transaction
        /// </summary>
        public static String sales_time = "";

        /// <summary>
        /// Global flag of the sales visual of the selected client of the current sales transaction
        /// </summary>
        public static String fill_visual = "";

        /// <summary>
        /// Global flag of the sales payment client name of the selected client of the current sales transaction
        /// </summary>
        public static String sales_payment_client_name = "";

        /// <summary>
        /// Global flag of the sales payment subtotal (without tax calculations) of the current sales transaction
        /// </summary>
        public static double sales_payment_total = 0;

        /// <summary>
        /// Global flag of the sales discount of the current sales transaction
        /// </summary>
        public static double sales_payment_discount = 0;

        /// <summary>
        /// Global flag of the sales payment tips of 1 of the current sales transaction
        /// </summary>
        public static double sales_payment_tips1 = 0;

        /// <summary>
        /// Global flag of the sales payment total after discount and tips 1 of the current sales transaction
        /// </summary>
        public static double sales_payment_total_after_discount = 0;

        /// <summary>
        /// Global flag of the sales payment tax (tax calculations) of the current sales transaction
        /// </summary>
        public static double sales_payment_tax = 0;

        /// <summary>
        /// Global flag of the sales payment general total (geenral total calculations which is total_aftr_discount+tips1+fees+tax) of the current sales transaction
        /// </summary>
        public static double sales_payment_general_total = 0;

        /// <summary>
        /// Global flag of the sales payment amount to return of the current sales transaction
        /// </summary>
        public static double sales_payment_toreturn = 0;

        /// <summary>
        /// Gloab flag of the sales payment notes of the current sales transaction
        /// </summary>
        public static String sales_payment_notes = string.Empty;

        /// <summary>
        /// Global flag for the sales payment percentage applied of the current sales transaction
        /// </summary>
        public static double sales_payment_percentage_applied = 0;

        /// <summary>
        /// Starts at 0. Because it is static, a value set during one sale stays in force for the
        /// next sale until it is reassigned.
        /// </summary>
        public static double amountAllowedNegativeToReachPayment = 0;

        /// <summary>
        /// Global flag to enable calculating totals
        /// </summary>
        public static bool CalculateTotalsAllowed = false;

        /// <summary>
        /// Global flags for ebt processing
        /// </summary>
        public static bool IsEbtPaymentMode = false;

        /// <summary>
        /// Add the ability to always skip the ask the creation of the new sales header 
        /// </summary>
        public static bool skipNewSalesAfterPayment = false;

        /// <summary>
        /// This is to tell which ebt payment mode is been paid
        /// </summary>
        public static string EbtPaymentMode = "";

        /// <summary>
        /// this is to control the override of the ebt items that are non taxable 
        /// </summary>
        public static bool OverrideEbtItemsNonTaxable = false;

        /// <summary>
        /// Global flag of the sales payment ebt tax of the current sales transaction
        /// </summary>
        public static double sales_payment_tax_ebt = 0;

        /// <summary>
        /// Global flag of the sales payment ebt general total of the current sales transaction
        /// </summary>
        public static double sales_payment_general_total_ebt = 0;

        /// <summary>
        /// Global holder of the header id
        /// </summary>
        public static long header_id = 0;

        /// <summary>
        /// This to sync crucial data as soon as possible
        /// </summary>
        private static Action EmptyDelegate = delegate () { };

        // for loyalty points payment option
        public static LoyaltyCardAllocation salesPaymentLoyaltyCard = new LoyaltyCardAllocation();

        /// <summary>
        /// Static DateTime fields default to DateTime.MinValue, so this holds that value until it
        /// is first assigned. A duration taken from it before then is measured from the earliest
        /// representable date.
        /// </summary>
        private static DateTime CardStartInputTime;

        /// <summary>
        /// Also DateTime.MinValue until assigned. It pairs with CardStartInputTime, and being
        /// static, both keep the last card input's times across sales until overwritten.
        /// </summary>
        private static DateTime CardEndInputTime;

        /// <summary>
        /// Private and static, so every SalesPayment window shares this one flag. It starts false
        /// and keeps its last value between sales unless code resets it.
        /// </summary>
        private static Boolean CardInputScannedOrAllowed = false;

        /// <summary>
        /// Private and static, so it is held across window instances and stays set between sales
        /// until code replaces it.
        /// </summary>
        private static string giftCardInfo = string.Empty;

        /// <summary>
        /// Turn off save button
        /// </summary>
        private static bool saveStarted = false;

        /// <summary>
        /// 0 until assigned. Being static, it keeps the last assigned id after the window closes
        /// and is shared by every window instance.
        /// </summary>
        public static long sales_payment_posted_order_id = 0;

        /// <summary>
        /// Starts false. Being static, it is not reset by opening a new SalesPayment window, so a
        /// true value from one sale carries into the next unless cleared.
        /// </summary>
        public static bool giftCardPaymentCharged = false;

        /// <summary>
        /// Starts false. As a static flag, it outlives any single window and applies to the next
        /// sale too unless code clears it.
        /// </summary>
        public static bool storeCreditItem = false;

        /// <summary>
        /// Starts false. It has the same lifetime as storeCreditItem, so any code that resets one
        /// per sale should reset this one as well.
        /// </summary>
        public static bool correctionItem = false;


        /// <summary>
        /// Log the sales payments
        /// </summary>
        public static bool logSalesPayments = false;

        /// <summary>
        /// Open the drawer after each sale if no receipt was printed
        /// </summary>
        public static bool openDrawerAfterEachSalesIfNoReceiptPrinted = false;

        /// <summary>
        /// Pause the syncing
        /// </summary>
        public static bool syncPaused = false;

        /// <summary>
        /// Static and shared by every window instance. It keeps whatever value was last assigned
        /// for the life of the application domain.
        /// </summary>
        public static String logFileName = "";

        /// <summary>
        /// Tracks whether a background sync is in progress
        /// </summary>
        private static bool backgroundSyncInProgress;

        //Create the object used when locking
        private static readonly object syncLock = new object();

        /// <summary>
        /// dual pricing enabled
        /// </summary>
        public static bool dualPricingEnabled = false;
        /// <summary>
        /// dual pricing percentage
        /// </summary>
        public static double dualPricingPercentage = 0;
        /// <summary>
        /// dual pricing amount of fees
        /// </summary>
        public static double dualPricingAmount = 0;
        /// <summary>
        /// store the processing fees account id
        /// </summary>
        public static long dualPricingProcessingFeesAccountId = 0;

        /// <summary>
        /// track the credit card charge 
        /// </summary>
        public static bool creditCardPaymentCharged = false;

        /// <summary>
        /// track the credit card charge start
        /// </summary>
        public static bool creditCardPaymentStarted = false;

        /// <summary>
        /// credit card line holder tbScmCreditCardAccounts
        /// </summary>
        public static ScmCreditCardAccount creditCardLine = null;

        /// <summary>
        /// Track printing the fattmerchant receipt on the terminal
        /// </summary>
        public static bool printFattmerchantReceiptOnTerminal = false;

        /// <summary>
        /// Track user permissions
        /// </summary>
        public static List<UserPermission> permissions = new List<UserPermission>();
    }
}
