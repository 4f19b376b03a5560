/*
 * Wraps the card-processor REST calls the POS makes: listing terminal registers, queueing a charge
 * on a terminal, fetching one transaction and searching recent charges. Each static method builds
 * a RestRequest and passes it to RequestHelper.Instance's Fattmerchant GET or POST path. A null
 * result is turned into an empty list, dictionary or FM_Transactions, so these methods never
 * return null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RestSharp;
using Newtonsoft.Json;
using POSSPRO_Notifications;
using System.Data.SqlClient;
using POSSPRO_Models;
using LorroNia;
using SimpleLogger;

namespace ZALTEVIK
{
    public class FattmerchantRequests
    {
        public static List<FattmerchantTerminal> GetTerminalsDataDictionary(bool showErrorMessage)
        {
            RestRequest request = new RestRequest();
            var response = RequestHelper.Instance.ExecuteFattmerchantGet<List<FattmerchantTerminal>>(request, "terminal/register", showErrorMessage);

            if (response != null)
            {
                return response;
            }

            // An empty list stands for both "no terminals" and a failed call; the failure itself
            // is reported only inside RequestHelper.
            return new List<FattmerchantTerminal>();
        }

        public static Dictionary<string, string> TerminalChargeQueue(double total, double tax, string invoiceId, bool showErrorMessage, bool PrintFattmerchantReceipt)
        {
            RestRequest request = new RestRequest();
            request.Method = RestSharp.Method.POST;
            // Rounding to two decimals with the invariant culture sends a dot even on
            // comma-decimal locales; total 12.5 and tax 1.0 send total "12.5", meta[tax] "1" and
            // meta[subtotal] "11.5".
            request.AddParameter("total", Math.Round(total, 2).ToString(CultureInfo.InvariantCulture));
            request.AddParameter("meta[tax]", Math.Round(tax, 2).ToString(CultureInfo.InvariantCulture));
            request.AddParameter("meta[subtotal]", Math.Round(total - tax, 2).ToString(CultureInfo.InvariantCulture));


            // A suffix formatted with the HHmmss pattern is appended, so queuing the same invoice
            // at different seconds gives different invoice ids.
            invoiceId += "-" + ToDBDateTime.FormatTimeAsString(DateTime.Now, "HHmmss");
            request.AddParameter("meta[invoiceId]", invoiceId); 

            if (PrintFattmerchantReceipt)
            {
                request.AddParameter("printReceipt", "Merchant");
            }
            else
            {
                request.AddParameter("printReceipt", "No");
            }
            request.AddParameter("promptCardType", "True");

            // The charge goes to whatever terminal id Session holds at call time.
            request.AddParameter("register", Session.FattmerchantTerminalId);

            var response = RequestHelper.Instance.ExecuteFattmerchantPost<Dictionary<string, string>>(request, "terminal/charge/queue", showErrorMessage);

            if (response != null)
            {
                return response;
            }

            return new Dictionary<string, string>();
        }

        public static Dictionary<string, string> GetTransactionById(string id, bool showErrorMessage)
        {
            RestRequest request = new RestRequest();

            // The id is concatenated into the path, e.g. id "abc" requests "transaction/abc".
            var response = RequestHelper.Instance.ExecuteFattmerchantGet<Dictionary<string, string>>(request, "transaction/" + id, showErrorMessage);

            if (response != null)
            {
                return response;
            }

            return new Dictionary<string, string>();
        }

        public static FM_Transactions SearchLastTransaction(double total, DateTime startDate, bool showErrorMessage)
        {
            RestRequest request = new RestRequest();
            // Newest charges come first, filtered by total and start date; unlike
            // TerminalChargeQueue the total is sent unrounded.
            request.AddParameter("sort", "created_at");
            request.AddParameter("order", "DESC");
            request.AddParameter("type", "charge");
            request.AddParameter("total", total.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("startDate", ToDBDateTime.FormatDateTimeAsString(startDate, false));

            var response = RequestHelper.Instance.ExecuteFattmerchantGet<FM_Transactions>(request, "transaction", showErrorMessage);

            if (response != null)
            {
                return response;
            }

            return new FM_Transactions();
        }
    }
}
