using System;
using System.Net;

namespace LorroNia
{
    /// <summary>
    /// Quick reachability probes run before the calls to the online servers. A probe sends one
    /// HEAD request with a short timeout; any HTTP answer, an error status included, means the
    /// server is reachable. No address is fixed here: the URLs come from the session.
    /// </summary>
    public static class Internet
    {
        private const int TimeoutMilliseconds = 3000;

        /// <summary>
        /// True when the online ERP server (Session.ApiBaseUrl) answers.
        /// </summary>
        public static bool IsConnectionToServerAvailable()
        {
            return ServerAnswers(Session.ApiBaseUrl);
        }

        /// <summary>
        /// True when the Fattmerchant server answers, or the online ERP server when no Fattmerchant
        /// URL is set.
        /// </summary>
        public static bool IsInternetAvailable()
        {
            string url = string.IsNullOrWhiteSpace(Session.FattmerchantApiBaseUrl) ? Session.ApiBaseUrl : Session.FattmerchantApiBaseUrl;
            return ServerAnswers(url);
        }

        private static bool ServerAnswers(string url)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(url.Trim(), UriKind.Absolute, out Uri uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return false;
                }

                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "HEAD";
                request.Timeout = TimeoutMilliseconds;
                request.ReadWriteTimeout = TimeoutMilliseconds;
                request.AllowAutoRedirect = false;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                // A status such as 404 or 405 still comes from the server.
                if (ex.Response != null)
                {
                    ex.Response.Dispose();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }
    }
}
