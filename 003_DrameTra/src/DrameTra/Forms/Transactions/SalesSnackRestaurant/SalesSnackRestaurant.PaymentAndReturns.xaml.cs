/*
 * Handles the sales window's checkout handoff, return reset, navigation buttons, barcode entry and
 * close guard. The static fields salesMetaData, salesLines and the dual pricing values are the
 * state these handlers share. OpenPaymentForm first checks that there are lines and a sales type.
 * It then copies the dual pricing settings into salesMetaData, creates a payment log, and stores
 * the metadata and converted lines as session flash objects before opening the payment form.
 * Return reset rebuilds the lines from JSON kept in the session.
 */
using Newtonsoft.Json;
using DrameTra.Forms.Transactions.SnackSalesCustomerDisplay;
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using Brushes = System.Windows.Media.Brushes;
using FontFamily = System.Windows.Media.FontFamily;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Point = System.Windows.Point;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace DrameTra.Forms.Transactions.SalesSnackRestaurant
{
    /// <summary>
    /// Interaction logic for SalesSnackRestaurant.xaml
    /// </summary>
    public partial class SalesSnackRestaurant : Window
    {
        /// <summary>
        /// Shared sale state keyed by name. This part reads "selectedSalesType" and "salesRestored"
        /// and writes the dual pricing keys and "logFileName". A missing key makes the indexer
        /// throw KeyNotFoundException, which the surrounding catch blocks log and show.
        /// </summary>
        static Dictionary<string, object> salesMetaData = new Dictionary<string, object>();

        /// <summary>
        /// Sale lines ordered by their long key. It must be assigned before OpenPaymentForm runs,
        /// because Count is read there without a null check.
        /// </summary>
        public static SortedDictionary<long, SnackSalesLine> salesLines = null;

        private static SnackSalesCustomerDisplay.SnackSalesCustomerDisplay customerDisplay = null;

        /// <summary>
        /// These dual pricing values are copied into salesMetaData each time payment opens, so the
        /// payment form sees their values at that moment.
        /// </summary>
        public static bool dualPricingEnabled = false;
        public static double dualPricingPercentage = 0;
        public static double dualPricingAmount = 0;
        public static long dualPricingProcessingFeesAccountId = 0;
        public static long dualPricingExtraHeight = 0;

        /// <summary>
        /// Each validation failure returns the focus to upc_txt, so the cashier can keep scanning.
        /// </summary>
        private void OpenPaymentForm()
        {
            try
            {
                if (salesLines.Count <= 0)
                {
                    POSSPRO_Notifications.Message.Notify("Cannot Continue with Empty Sales", "Error", ToastNotificationType.Warning);
                    upc_txt.Focus();
                    return;
                }

                // ToString is called on the stored value, so a null value throws instead of
                // counting as empty. The catch below handles that.
                if (string.IsNullOrEmpty(salesMetaData["selectedSalesType"].ToString()))
                {
                    POSSPRO_Notifications.Message.Notify("Please Select Sales Type", "Error", ToastNotificationType.Warning);
                    upc_txt.Focus();
                    return;
                }

                // The flag is stored as the string "yes" or "no", not as a bool.
                salesMetaData["dualPricingEnabled"] = dualPricingEnabled ? "yes" : "no";
                salesMetaData["dualPricingPercentage"] = dualPricingPercentage;
                salesMetaData["dualPricingAmount"] = dualPricingAmount;
                salesMetaData["dualPricingProcessingFeesAccountId"] = dualPricingProcessingFeesAccountId;

                Forms.Loaders.Loader mainLoader = EVBEVEL.UILoader.OpenLoader(this, "Processing Payment...");

                //create log before payment
                mainLoader.SetDescription("Creating Payment Logs...");
                // The log is written before the payment form opens. Its file name goes into
                // salesMetaData so it travels with the flash object set next.
                salesMetaData["logFileName"] = SalesSnackResaurant.CreateLogPayment(salesMetaData);

                mainLoader.SetDescription("Opening Payment Form...");

                Session.SetFlashObject("snackSalesMetaData", salesMetaData);

                // The conversion result is indexed by 1 for the regular lines and by 2 for the
                // extra items. If either key is absent, the indexer throws.
                Dictionary<int, dynamic> SnackSalesLinesDictionary = SalesSnackResaurant.ConvertSnackSalesLinesToSalesLines(salesLines);

                Session.SetFlashObject("snackSalesLines", SnackSalesLinesDictionary[1]);
                Session.SetFlashObject("snackSalesLinesExtraItems", SnackSalesLinesDictionary[2]);

                // The loader is closed after OpenForm returns, so its "Opening Payment Form..."
                // text stays up while the form opens.
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.SalesPayment.SalesPayment", this, false, true);

                EVBEVEL.UILoader.CloseLoader(this, mainLoader);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void online_sales_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.OnlineSales.OnlineSales", this, false, true);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        private void misc_sales_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.MiscSales.MiscSales", this, false, true);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ResetReturnSales()
        {
            try
            {
                // The order is: start a new sale, switch to return mode, then load the saved
                // return lines. The JSON under "returnSnackSalesSalesLines" is read into the same
                // SortedDictionary<long, SnackSalesLine> shape as salesLines.
                NewSales(false, "");
                SetIsReturnMode(true);
                SetAndDisplaySalesLines(JsonConvert.DeserializeObject<SortedDictionary<long, SnackSalesLine>>(Session.GetSessionObject("returnSnackSalesSalesLines")));
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // On failure, the misc sales button is enabled again.
                misc_sales_btn.IsEnabled = true;
            }
        }

        private void return_back_btn_Click(object sender, RoutedEventArgs e)
        {
            // Passes true, where the return reset path passes false.
            NewSales(true, "");
        }

        private void return_reset_btn_Click(object sender, RoutedEventArgs e)
        {
            ResetReturnSales();
        }

        private void manager_login_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UIFormsHelper.OpenForm("DrameTra.Forms.ManagerLogin.ManagerLogin", this, false, true);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Focus goes back to the barcode box each time the window is activated, so scanner
            // input lands there.
            upc_txt.Focus();
        }

        private void upc_txt_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The check needs Enter plus text that is not all whitespace. IsNullOrWhiteSpace
                // alone already covers the empty case.
                if (e.Key == Key.Enter && (!string.IsNullOrEmpty(upc_txt.Text) && !string.IsNullOrWhiteSpace(upc_txt.Text)))
                {
                    // The text is copied into a local before the box is cleared, so the background
                    // task gets the scanned value and not "".
                    string upc = upc_txt.Text;
                    // The task is not awaited. Exceptions thrown inside AddUPCToSalesLines do not
                    // reach this try block.
                    Task.Run(() => AddUPCToSalesLines(upc));
                    upc_txt.Text = "";
                    upc_txt.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);

                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // A sale restored from hold cannot be closed. The close is cancelled because, by
                // the notice text, its items have already gone to the kitchen. The cast throws if
                // the key is missing or not a bool.
                if ((bool)salesMetaData["salesRestored"] == true)
                {
                    e.Cancel = true;
                    Message.Notify("Sales On Hold Cannot be discarded because they are already sent to Kitchen", "Already Printed", ToastNotificationType.Information);
                }
            }
            catch (Exception e1)
            {
                LorroNia.Log.LogError(e1);

                Message.Show(this, e1.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
