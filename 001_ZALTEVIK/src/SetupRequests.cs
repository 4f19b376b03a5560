/*
 * Maps each setup call to one endpoint path on the shared RequestHelper instance, appending a
 * company or cash-group id where the endpoint needs one. It also defines plain response classes
 * whose constructors fill every string with an empty value.
 */
using POSSPRO_Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZALTEVIK
{
    /// <summary>
    /// Builds the setup requests to the head-office server. The dictionary requests turn a null
    /// response into an empty dictionary; the client and item lists stay null when the request
    /// fails, so a failed download is told apart from an empty one.
    /// </summary>
    public class SetupRequests
    {
        public static async Task<Dictionary<string, string>> GetUsersDataDictionaryAsync(long company_id, bool showErrorMessage)
        {
            string resource = "setup/fetch_users/";

            // A company_id of zero or less leaves the path as "setup/fetch_users/" with no id; 42
            // gives "setup/fetch_users/42".
            if (company_id > 0) { resource += company_id.ToString(); }

            RestRequest request = new RestRequest();

            // Uses the async executor with an explicit GET, while the synchronous twin below calls
            // ExecuteGet; both pass showErrorMessage through and follow the same path rule.
            var response = await RequestHelper.Instance.ExecuteAsync<Dictionary<string, string>>(request, resource, Method.GET, showErrorMessage);
            if (response != null) { return response; }

            return new Dictionary<string, string>();
        }

        public static Dictionary<string, string> GetUsersDataDictionary(long company_id, bool showErrorMessage)
        {
            string resource = "setup/fetch_users/";

            if (company_id > 0) { resource += company_id.ToString(); }

            RestRequest request = new RestRequest();

            // UsersAPI calls this version inside RetryHelper, and because the null case becomes an
            // empty dictionary here, a null there can only come from the retry default.
            Dictionary<string, string> response = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>(request, resource, showErrorMessage);
            if (response != null) { return response; }

            return new Dictionary<string, string>();
        }

        public static Dictionary<string, string> GetSettingsBasicInformationDataDictionary()
        {
            RestRequest request = new RestRequest();

            // Always asks RequestHelper to show errors, and no id is appended.
            Dictionary<string, string> response = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>(request, "setup/settings_basic_info", true);
            if (response != null) { return response; }

            return new Dictionary<string, string>();
        }

        public static List<Client> GetSettingsCashClientsByCashGroup(long cash_group_id)
        {
            RestRequest request = new RestRequest();

            // The id is appended whatever its value, so 0 yields "setup/fetch_cash_clients/0".
            List<Client> response = RequestHelper.Instance.ExecuteGet<List<Client>>(request, "setup/fetch_cash_clients/" + cash_group_id.ToString(), true);
            return response;
        }

        public static Dictionary<string, string> GetBasicInformationDataDictionary(long company_id)
        {
            RestRequest request = new RestRequest();

            // Unlike the users call, no check is made on company_id before it is appended.
            Dictionary<string, string> response = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>
                (request, "setup/basic_information/" + company_id.ToString(), true);
            if (response != null) { return response; }

            return new Dictionary<string, string>();
        }

        public static List<Client> GetClients(long company_id)
        {
            RestRequest request = new RestRequest();

            List<Client> response = RequestHelper.Instance.ExecuteGet<List<Client>>
                (request, "setup/fetch_clients/" + company_id.ToString(), true);
            return response;
        }

        public static List<Item> GetItems(long company_id)
        {
            RestRequest request = new RestRequest();

            List<Item> response = RequestHelper.Instance.ExecuteGet<List<Item>>
                (request, "setup/fetch_items/" + company_id.ToString(), true);
            return response;
        }
    }

    /// <summary>
    /// Strings start empty, so a freshly built object holds empty text rather than null.
    /// </summary>
    public class FM_TransactionResponse
    {
        public string AuthCode { get; set; }
        public string PNRef { get; set; }
        public string Message { get; set; }

        public FM_TransactionResponse()
        {
            AuthCode = "";
            PNRef = "";
            Message = "";
        }
    }

    /// <summary>
    /// success is a string, not a bool, and response is not set by the constructor, so it stays
    /// null until assigned.
    /// </summary>
    public class FM_Transaction
    {
        public string id { get; set; }
        public string success { get; set; }
        public string message { get; set; }
        public FM_TransactionResponse response { get; set; }

        public FM_Transaction()
        {
            id = "";
            success = "";
            message = "";
        }
    }

    /// <summary>
    /// Counters start at zero and data at an empty list, so a new object can be enumerated without
    /// a null check.
    /// </summary>
    public class FM_Transactions
    {
        public long from { get; set; }
        public long to { get; set; }
        public long total { get; set; }
        public List<FM_Transaction> data { get; set; }

        public FM_Transactions()
        {
            from = 0;
            to = 0;
            total = 0;
            data = new List<FM_Transaction>();
        }
    }
}
