/*
 * Wraps the Fattmerchant calls made through FattmerchantRequests and reshapes their replies for
 * callers. The terminal list is copied into the local fattmerchant_terminals table. Replies to
 * charge, lookup and recent-search calls are flattened into string dictionaries with known keys,
 * so callers can read them directly.
 */
using Newtonsoft.Json;
using ZALTEVIK;
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;

namespace ZALTEVIK
{
    public class FattmerchantAPI
    {
        public static void GetTerminals()
        {
            // The remote list is fetched before the table is cleared, so local rows are replaced
            // only once a list has come back.
            List<FattmerchantTerminal> terminals = FattmerchantRequests.GetTerminalsDataDictionary(true);
            //batch updates terminals data
            DBConnect.TruncateTable("fattmerchant_terminals");
            FattmerchantTerminals.InsertBatch(terminals);
        }

        public static Dictionary<string,string> TerminalChargeQueue(double total,double tax,string invoiceId, bool PrintFattmerchantReceipt)
        {
            //invoiceId - is receipt id pos_payments_receipt_id
            Dictionary<string, string> messages = new Dictionary<string, string>();
            // The result always holds exactly the keys id, success and message, and absent keys
            // become empty strings. A validation entry is appended to message after a newline; for
            // example, Declined with validation amount gives Declined, a newline, then Validation
            // Error: amount.
            Dictionary<string, string> stringsDic = FattmerchantRequests.TerminalChargeQueue(total, tax, invoiceId, true, PrintFattmerchantReceipt);
            //handle those errors before passing to view layer
            messages.Add("id", stringsDic.ContainsKey("id") ? stringsDic["id"] : string.Empty);
            messages.Add("success", stringsDic.ContainsKey("success") ? stringsDic["success"] : string.Empty);
            messages.Add("message", (stringsDic.ContainsKey("message") ? stringsDic["message"] : string.Empty) +
                (stringsDic.ContainsKey("validation") ? Environment.NewLine + "Validation Error: " + stringsDic["validation"] : string.Empty));
            return messages;
        }

        public static Dictionary<string, string> GetTransactionById(string id)
        {
            Dictionary<string, string> messages = new Dictionary<string, string>();
            Dictionary<string, string> returnedMessages = FattmerchantRequests.GetTransactionById(id, true);
            // Unlike the charge reply, missing keys fall back to the requested id, the string
            // false and a placeholder message, so success can always be parsed as a boolean.
            messages.Add("id", returnedMessages.ContainsKey("id") ? returnedMessages["id"] : id);
            messages.Add("success", returnedMessages.ContainsKey("success") ? returnedMessages["success"] : "false");
            messages.Add("message", returnedMessages.ContainsKey("message") ? returnedMessages["message"] : "wait, response has no message");
            return messages;
        }

        public static Dictionary<string, string> SearchLastTransaction(double total)
        {
            //search time will be last 10minutes
            DateTime fromTime = DateTime.Now.AddMinutes(-10);
            //messages returned
            Dictionary<string, string> messages = new Dictionary<string, string>();
            //get the last transaction
            FM_Transactions transactions = FattmerchantRequests.SearchLastTransaction(total, fromTime, false);
            // Only the first returned transaction is used, because the loop breaks after one item.
            // If total is zero, the dictionary comes back empty. Convert.ToBoolean treats a null
            // success as false and throws FormatException for any text other than true or false.
            if(transactions.total > 0)
            {
                foreach (FM_Transaction item in transactions.data)
                {
                    if (Convert.ToBoolean(item.success)) {
                        messages.Add("id", item.id);
                        messages.Add("success", item.success);
                        messages.Add("message", item.message);
                        // authcode and pnref are added together, and only for a successful
                        // transaction whose response carries a non-empty AuthCode.
                        if(!string.IsNullOrEmpty(item.response.AuthCode))
                        {
                            messages.Add("authcode", item.response.AuthCode);
                            messages.Add("pnref", item.response.PNRef);
                        }
                    }
                    else
                    {
                        messages.Add("id", item.id);
                        messages.Add("success", item.success);
                        messages.Add("message", item.message);
                    }
                    break;
                }//get first transaction after all
                // Set whenever the search reports a transaction, whether or not it succeeded, and
                // even when data turns out to be empty.
                messages.Add("skipFattmerchantPaymentStatusFetch", "1");
            }
            return messages;
        }
    }
}
