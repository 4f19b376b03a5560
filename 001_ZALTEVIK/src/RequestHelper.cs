/*
 * Sends HTTP requests to two back ends: the application's own API at Session.ApiUrl and the
 * card-processor API at Session.FattmerchantApiBaseUrl. Public Get/Post wrappers feed a private
 * synchronous executor per back end that builds a fresh RestClient, attaches headers and stored
 * cookies, applies a one-shot timeout, shows a dialog on failure, copies returned cookies back
 * into Session and returns the deserialized body, which can be null. ExecuteAsync is an awaitable
 * variant for the own API that parses with Json.NET and returns a new T instead of null on
 * failure. One lock guards both the singleton instance and the timeout value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using POSSPRO_Notifications;
using LorroNia;
using RestSharp;
using SimpleLogger;
using POSSPRO_ENCRYPT;
using System.Text;
using RestSharp.Serialization.Json;

namespace ZALTEVIK
{
    /// <summary>
    /// This is the only point of communication with our TELBEVIO Server and our POS
    /// It is a Singleton class.
    /// Include in your model using ZALTEVIK;
    /// </summary>
    public sealed class RequestHelper
    {
        private const int DEFAULT_TIMEOUT = 100000;  // 100 seconds
        private const int EXTENDED_TIMEOUT = 500000; // 500 seconds

        /// <summary>
        /// Applies to the next request only; GetTimeoutAndReset puts it back to DEFAULT_TIMEOUT
        /// each time it is read.
        /// </summary>
        private int currentTimeout = DEFAULT_TIMEOUT;

        private static RequestHelper _instance = null;
        /// <summary>
        /// Shared by lazy instance creation and by every read or write of currentTimeout.
        /// </summary>
        private static readonly object _lock = new object();

        private RequestHelper()
        { }
        public static RequestHelper Instance
        {
            get
            {
                // Locking on every access, not just the first, keeps creation to exactly one
                // instance across threads, at the cost of a lock per call.
                lock (_lock)
                {
                    if (_instance == null)
                        _instance = new RequestHelper();

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Affects only the next request made through any executor, whichever thread issues it, so
        /// call it immediately before the slow request.
        /// </summary>
        public void SetExtendedTimeout()
        {
            lock (_lock)
            {
                currentTimeout = EXTENDED_TIMEOUT;
            }
        }

        /// <summary>
        /// Read-and-reset under the lock makes the extended value single-use: after
        /// SetExtendedTimeout the next executor gets 500000 ms and the one after gets 100000 ms
        /// again.
        /// </summary>
        private int GetTimeoutAndReset()
        {
            lock (_lock)
            {
                int ms = currentTimeout;
                currentTimeout = DEFAULT_TIMEOUT; // reset safely
                return ms;
            }
        }

        /// <summary>
        /// Test our API connectivity
        /// </summary>
        /// <returns>The data echoed back by the server</returns>
        public string TestApiEcho(Dictionary<string, List<Dictionary<string, string>>> rBody, bool showErrorMessage)
        {
            string data = string.Empty;

            RestRequest request = new RestRequest();


            // Flattens each list of dictionaries into bracketed form keys; shifts
            // [{id:"5",name:"A"}] adds shifts[0][id]=5 and shifts[0][name]=A, the index counting
            // list entries. Only the shifts and smvtheaders keys are sent; other keys in rBody are
            // ignored.
            if (rBody.ContainsKey("shifts"))
            {
                var index = 0;
                var prefix = "";
                foreach (var item in rBody["shifts"])
                {
                    prefix = "shifts[" + index + "][";
                    foreach (KeyValuePair<string, string> entry in item)
                    {
                        request.AddParameter(prefix + entry.Key + "]", entry.Value);
                    }
                    index++;
                }
            }

            if (rBody.ContainsKey("smvtheaders"))
            {
                var index = 0;
                var prefix = "";
                foreach (var item in rBody["smvtheaders"])
                {
                    prefix = "smvtheaders[" + index + "][";
                    foreach (KeyValuePair<string, string> entry in item)
                    {
                        request.AddParameter(prefix + entry.Key + "]", entry.Value);
                    }
                    index++;
                }
            }

            // Uses the synchronous GET path, so a non-JSON reply brings up the error dialog
            // regardless of showErrorMessage.
            Dictionary<string, string> responseArr = ExecuteGet<Dictionary<string, string>>(request, "testing_only/echo/", showErrorMessage);
            if (responseArr != null && responseArr.ContainsKey("getData"))
            {
                // Literal backslash-n sequences in getData become real line breaks; with no
                // getData key the method returns an empty string.
                data += Environment.NewLine + "Get Data: " + Environment.NewLine + responseArr["getData"].Replace("\\n", Environment.NewLine);
            }
            return data;
        }

        public T ExecuteGet<T>(RestRequest request, string endPoint, bool showErrorMessage) where T : class, new()
        {
            return Execute<T>(request, endPoint, RestSharp.Method.GET, showErrorMessage);
        }

        public T ExecutePost<T>(RestRequest request, string endPoint, bool showErrorMessage) where T : class, new()
        {
            return Execute<T>(request, endPoint, RestSharp.Method.POST, showErrorMessage);
        }


        /// <summary>
        /// The returned Data is null when the call fails or the body can't be deserialized into T,
        /// so callers have to handle null.
        /// </summary>
        private T Execute<T>(RestRequest request, string endPoint, Method MethodType, bool showErrorMessage) where T : class, new()
        {
            RestClient client;
            // A new client and empty CookieContainer per call mean session continuity comes only
            // from the cookies AddRequestHeadersAndCookies copies from Session.
            client = new RestClient
            {
                BaseUrl = new Uri(Session.ApiUrl),
                CookieContainer = new CookieContainer()
            };

            System.Net.ServicePointManager.Expect100Continue = true;
            // ServicePointManager is static, so this sets process-wide defaults for later HTTP
            // connections, not just this client, allowing TLS 1.0 through 1.2.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls |
                System.Net.SecurityProtocolType.Tls11 |
                System.Net.SecurityProtocolType.Tls12;


            AddRequestHeadersAndCookies(request);

            request.Method = MethodType;
            request.Resource = endPoint;
            // Request and client get the same value, and this read also consumes any pending
            // extended timeout.
            int timeout = this.GetTimeoutAndReset();
            request.Timeout = timeout;
            client.Timeout = timeout;

            IRestResponse<T> response = client.Execute<T>(request);

            

            // Any non-empty body not starting with { or [, including one with leading whitespace
            // or an HTML error page, counts as an error: the dialog is forced on and an exception
            // is supplied if RestSharp reported none. An empty body skips this check.
            if (!string.IsNullOrEmpty(response.Content) && response.Content.IndexOf("{") != 0 && response.Content.IndexOf("[") != 0)
            {
                showErrorMessage = true;
                if (response.ErrorException == null)
                {
                    response.ErrorException = new Exception("Invalid Response Format!");
                }
            }

            if (showErrorMessage && response.ErrorException != null)
            {
                // Casting StatusCode gives 0 when no HTTP response arrived, e.g. after a timeout.
                int numericStatusCode = (int)response.StatusCode;
                string mess = "Something went wrong while communicating with the Online Server: [" + Session.ApiBaseUrl + "] - " + response.ErrorException.Message 
                    + Environment.NewLine + Environment.NewLine 
                    + "[End Point] - " + request.Resource.ToString()
                    + Environment.NewLine 
                    + "[Status Error Number] - " + numericStatusCode.ToString()      
                    + Environment.NewLine 
                    + "[Status Error Code] - " + response.StatusCode.ToString()
                    + Environment.NewLine 
                    + "[Status Error Message] - " + response.ResponseStatus.ToString() 
                    + Environment.NewLine 
                    + "[Error Message] - " + response.ErrorException.ToString()
                    + Environment.NewLine 
                    + "[Response]: " + Environment.NewLine + response.Content
                    + Environment.NewLine + Environment.NewLine +  "Please try again later ...";
                // The dialog is the only failure report on this path; unlike ExecuteAsync and
                // ExecuteFattmerchant, no flash variable is set.
                Message.Show(
                    null,
                    mess,
                    "Online Server Communication Error ",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Cookies are saved even after a failure, so an error response can still replace
            // stored session values.
            SetSessionCookiesFromResponse(response.Cookies);
            
            return response.Data;
        }

        /// <summary>
        /// Unlike Execute, this leaves ServicePointManager and client.Timeout untouched, has no
        /// non-JSON check, and on a non-successful response logs the body and returns new T()
        /// rather than null.
        /// </summary>
        public async Task<T> ExecuteAsync<T>(RestRequest request, string endPoint, Method MethodType, bool showErrorMessage) where T : class, new()
        {
            RestClient client;
            client = new RestClient
            {
                BaseUrl = new Uri(Session.ApiUrl),
                CookieContainer = new CookieContainer()
            };

            AddRequestHeadersAndCookies(request);
            request.Method = MethodType;
            request.Resource = endPoint;
            int timeout = this.GetTimeoutAndReset();
            // Only the request timeout is set, but the read still consumes any pending extended
            // timeout.
            request.Timeout = timeout;

            IRestResponse response = await client.ExecuteAsync(request);
            if (response.ErrorException != null)
            {
                if (showErrorMessage == true)
                {
                    int numericStatusCode = (int)response.StatusCode;
                    string mess = "Something went wrong while communicating with the Online Server: [" + Session.ApiBaseUrl + "]"
                        + Environment.NewLine + Environment.NewLine
                        + "[End Point] - " + request.Resource.ToString()
                        + Environment.NewLine
                        + "[Status Error Number] - " + numericStatusCode.ToString()
                        + Environment.NewLine
                        + "[Status Error Code] - " + response.StatusCode.ToString()
                        + Environment.NewLine
                        + "[Status Error Message] - " + response.ResponseStatus.ToString()
                        + Environment.NewLine + Environment.NewLine
                        + "[Error Message] - " + response.ErrorException.ToString()
                        + Environment.NewLine + "Please try again later ...";
                    Message.Show(
                        null,
                        mess,
                        "Online Server Communication Error ",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Any transport error marks the three sync-status flash variables as disconnected,
                // whether or not a dialog was shown.
                Session.SetFlashVariable("usersSyncInfo", "No Connection To Server");
                Session.SetFlashVariable("usersProfilesSyncInfo", "No Connection To Server");
                Session.SetFlashVariable("usersPermissionsSyncInfo", "No Connection To Server");
            }

            // Get the response and save cookies in Session object
            SetSessionCookiesFromResponse(response.Cookies);

            // IsSuccessful requires a completed response with a 2xx status; parsing uses Json.NET
            // on the raw content rather than RestSharp's Data.
            if (response.IsSuccessful)
            {
                // now parse to desired object type
                return JsonConvert.DeserializeObject<T>(response.Content);
            }

            // return default or empty
            SimpleLog.Info("ExecuteAsync Response Error");
            SimpleLog.Info(response.Content);
            return new T();
        }

        /// <summary>
        /// Upserts each response cookie by name into Session.sessionCookies so later requests
        /// resend the latest value; cookies absent from a response stay stored.
        /// </summary>
        private void SetSessionCookiesFromResponse(IList<RestResponseCookie> Cookies)
        {
            foreach (RestResponseCookie rc in Cookies)
            {
                if (!Session.sessionCookies.ContainsKey(rc.Name.ToString()))
                {
                    Session.sessionCookies.Add(rc.Name.ToString(), rc.Value.ToString());
                }
                else
                {
                    Session.sessionCookies[rc.Name.ToString()] = rc.Value.ToString();
                }
            }
        }

        /// <summary>
        /// Called before every own-API request to supply the auth header, the identity headers and
        /// all stored cookies.
        /// </summary>
        private void AddRequestHeadersAndCookies(RestRequest request)
        {
            // Use our API Authentication token based on this POS information
            if (String.Empty == Session.ApiAuthHash)
            {
                // The hash is built only while Session.ApiAuthHash equals String.Empty, from
                // installation and settings values, and then cached for all later calls; changing
                // company, POS or register settings afterwards does not rebuild it.
                string authString = Session.InstallationE1 + "-";
                authString += Session.settings.company_id.ToString();
                authString += Session.settings.pos_id.ToString();
                authString += Session.settings.register_number.ToString();
                authString += "-" + Session.InstallationId;
                                // Both byte arrays get a trailing null character appended before
                                // being wrapped for CryptImpl.CryptMd5.
                                var key = new ArrayPointer<byte>(Encoding.UTF8.GetBytes(EncodeMD5.Encode(authString) + '\0'));
                var iv = new ArrayPointer<byte>(Encoding.UTF8.GetBytes(Session.InstallationId + '\0'));
                Session.ApiAuthHash = CryptImpl.CryptMd5(key, iv);
            }
            request.AddHeader("Authorizetion", "bearer " + Session.ApiAuthHash);
            // Session.user_profile and Session.settings must be loaded before any own-API request,
            // or these lines throw a NullReferenceException.
            request.AddHeader("uid", Session.user_profile.user_id.ToString());
            request.AddHeader("cid", Session.settings.company_id.ToString());
            request.AddHeader("wid", Session.settings.pos_id.ToString());
            request.AddHeader("rid", Session.settings.register_number.ToString());

            // Add cookie from session
            foreach (KeyValuePair<string, string> sc in Session.sessionCookies)
            {
                // Stored cookies travel as Cookie parameters on the request, not through the
                // per-call CookieContainer.
                request.AddParameter(sc.Key, sc.Value, ParameterType.Cookie);
            }
        }




        /// <summary>
        /// Fattmerchant Get Requests
        /// </summary>
        public T ExecuteFattmerchantGet<T>(RestRequest request, string endPoint, bool showErrorMessage) where T : class, new()
        {
            return ExecuteFattmerchant<T>(request, endPoint, RestSharp.Method.GET, showErrorMessage);
        }

        public T ExecuteFattmerchantPost<T>(RestRequest request, string endPoint, bool showErrorMessage) where T : class, new()
        {
            return ExecuteFattmerchant<T>(request, endPoint, RestSharp.Method.POST, showErrorMessage);
        }


        /// <summary>
        /// Same flow as Execute, but with its own base URL, headers and cookie store, and without
        /// the non-JSON check, so only RestSharp's own ErrorException triggers the dialog.
        /// </summary>
        private T ExecuteFattmerchant<T>(RestRequest request, string endPoint, Method MethodType, bool showErrorMessage) where T : class, new()
        {
            RestClient client;
            client = new RestClient
            {
                BaseUrl = new Uri(Session.FattmerchantApiBaseUrl),
                CookieContainer = new CookieContainer()
            };

            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;


            AddFattmerchantRequestHeadersAndCookies(request);

            request.Method = MethodType;
            request.Resource = endPoint;
            int timeout = this.GetTimeoutAndReset();
            request.Timeout = timeout;
            client.Timeout = timeout;

            IRestResponse<T> response = client.Execute<T>(request);
            if (response.ErrorException != null)
            {
                int numericStatusCode = (int)response.StatusCode;
                if (showErrorMessage == true)
                {
                    string mess = "Something went wrong while communicating with the Online Server: [" + Session.FattmerchantApiBaseUrl + "]"
                        + Environment.NewLine + Environment.NewLine
                        + "[End Point] - " + request.Resource.ToString()
                        + Environment.NewLine
                        + "[Status Error Number] - " + numericStatusCode.ToString()
                        + Environment.NewLine
                        + "[Status Error Code] - " + response.StatusCode.ToString()
                        + Environment.NewLine
                        + "[Status Error Message] - " + response.ResponseStatus.ToString()
                        + Environment.NewLine
                        + "[Error Message] - " + response.ErrorException.ToString()
                        + Environment.NewLine + "[Response]: " + Environment.NewLine + response.Content
                        + Environment.NewLine + Environment.NewLine + "Please try again later ...";
                    Message.Show(
                        null,
                        mess,
                        "Online Server Communication Error ",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // Whether or not the dialog is shown, the RestSharp ResponseStatus name, such as
                // Error or TimedOut, is stored in this flash variable.
                Session.SetFlashVariable("fmRequestErrorExceptionMessage", response.ResponseStatus.ToString());
            }

            SetFattmerchantSessionCookiesFromResponse(response.Cookies);

            // Null when the call failed or the body couldn't be deserialized into T; the
            // FattmerchantRequests helpers replace that with an empty object.
            return response.Data;
        }

        /// <summary>
        /// Same upsert as SetSessionCookiesFromResponse, but into fattmerchantSessionCookies,
        /// keeping the two back ends' cookies apart.
        /// </summary>
        private void SetFattmerchantSessionCookiesFromResponse(IList<RestResponseCookie> Cookies)
        {
            foreach (RestResponseCookie rc in Cookies)
            {
                if (!Session.fattmerchantSessionCookies.ContainsKey(rc.Name.ToString()))
                {
                    Session.fattmerchantSessionCookies.Add(rc.Name.ToString(), rc.Value.ToString());
                }
                else
                {
                    Session.fattmerchantSessionCookies[rc.Name.ToString()] = rc.Value.ToString();
                }
            }
        }

        private void AddFattmerchantRequestHeadersAndCookies(RestRequest request)
        {
            request.AddHeader("Accept", "application/json");
            // The Session API key goes out as a Bearer token; no hash or identity headers are sent
            // to this back end.
            request.AddHeader("Authorization", "Bearer " + Session.FattmerchantAPIKey);
            // Add cookie from session
            foreach (KeyValuePair<string, string> sc in Session.fattmerchantSessionCookies)
            {
                request.AddParameter(sc.Key, sc.Value, ParameterType.Cookie);
            }
        }
    }
}
