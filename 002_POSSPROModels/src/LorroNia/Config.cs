/*
 * Holds process-wide static defaults and switches for items, clients, batches, sales payments and
 * the sales account, plus two getters for payment recheck intervals in milliseconds-style
 * integers. Each getter returns the larger of 5000 and its private field, so neither result is
 * ever below 5000. On an exception each getter logs it, shows the message and returns 0.
 */
using System;
using System.Windows;

#pragma warning disable CS1591

namespace LorroNia
{
    public class Config
    {
        public static bool disable_item_add_edit_delete = true;
        public static bool disable_delete_settings = true;

        public static string default_client_type = "Ca";
        public static string default_client_cash_group = "No";
        public static long default_client_maturity_days = 0;
        
        public static bool disable_vip_client_add_edit_delete = false;

        public static string default_item_taxable = "Yes";
        /// <summary>
        /// Copied from Session.company.vatRate once, when this class is first initialized; later
        /// changes to the company rate are not seen here.
        /// </summary>
        public static double default_item_tax_rate = Session.company.vatRate;

        public static double allowable_sales_payment_difference = 0;

        public static string default_batch = "";
        public static string default_batch_input = "";

        public static long salesAcc_id = 0;
        
        private static readonly int recheckSquarePaymentInterval = 5000;

        public static int GetSquareRecheckInterval()
        {
            try
            {
                int result = 5000;
                // With the field at 5000 the result stays 5000; a field of 8000 would give 8000,
                // and one of 3000 would still give 5000.
                if (recheckSquarePaymentInterval > result)
                {
                    result = recheckSquarePaymentInterval;
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return 0;
            }
        }

        private static readonly int recheckFattmerchantPaymentInterval = 5000;

        public static int GetFattmerchantRecheckInterval()
        {
            try
            {
                int result = 5000;
                // Same floor rule as the other interval, applied to its own field.
                if (recheckFattmerchantPaymentInterval > result)
                {
                    result = recheckFattmerchantPaymentInterval;
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return 0;
            }
        }
    }
}
