/*
 * Builds the SQL text that reads one cash-out header joined to its detail rows for printing a
 * receipt. Failures are logged and shown to the user instead of thrown.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Windows;

namespace POSSPRO_Models
{
    public class CashOutPrint
    {
        public static string GetReceiptSQL(long header_id)
        {
            try
            {
                // Because header_id is a long, only digits are appended; 42 yields "where
                // scm_cashouts.id = 42", one row per detail line of that header.
                return "select scm_cashouts.mvtNumber, scm_cashouts.mvtDate, scm_cashouts.cashoutType, scm_cashout_details.description, scm_cashout_details.userComments, scm_cashout_details.amountFC, scm_cashout_details.amountSC, scm_cashout_details.amountLC from scm_cashouts Inner Join scm_cashout_details on scm_cashouts.id = scm_cashout_details.cashout_id where scm_cashouts.id = " + header_id.ToString();
            }
            catch (Exception xcp)
            {
                // On error the caller gets an empty string, not SQL, after the error is logged and
                // shown in a dialog titled with this method's name.
                Log.LogError(xcp);
                Message.Show(null, xcp.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
        }
    }
}
