using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace POSSPRO_Verifone
{
    /// <summary>
    /// Talks to the Verifone terminal over its semi-integrated XML protocol: one
    /// &lt;TRANSACTION&gt; message per TCP connection (the POS half-closes after sending), answered
    /// by one &lt;RESPONSE&gt; whose child elements come back as a Dictionary. Secured commands
    /// carry MAC_LABEL, COUNTER and MAC (base64 HMAC-SHA256 of COUNTER keyed with the MAC key).
    /// RESULT_CODE "-1" means the command succeeded; payments answer "4" when captured, "5" when
    /// approved without capture (balance) and "6" when declined. "-50" is set here when the
    /// terminal could not be reached or did not answer in time.
    /// </summary>
    public static class VerifoneHelper
    {
        public const int DefaultPort = 5015;
        public const string CommunicationErrorCode = "-50";

        private const int ConnectTimeoutMs = 5000;
        private const int CommandTimeoutMs = 30000;

        // The counter is incremented and read back as one step, so two commands sent from
        // different threads never carry the same counter.
        private static readonly object counterLock = new object();

        public static Dictionary<string, string> StatusCommand() => SendSecured("DEVICE", "STATUS");

        public static Dictionary<string, string> CancelCommand() => SendSecured("DEVICE", "CANCEL");

        public static Dictionary<string, string> RebootCommand() => SendSecured("DEVICE", "REBOOT");

        public static Dictionary<string, string> CloseSessionCommand() => SendSecured("SESSION", "FINISH");

        /// <summary>
        /// Opens a session under a generated invoice, to check that sessions can be opened.
        /// </summary>
        public static Dictionary<string, string> OpenSessionCommandSample() => SendSecured("SESSION", "START", "INVOICE", VerifoneRequests.GenerateRandomString());

        public static Dictionary<string, string> LastTransactionCommand() => SendSecured("REPORT", "LAST_TRAN");

        public static Dictionary<string, string> DailyReportCommand() => SendSecured("REPORT", "DAYSUMMARY");

        /// <summary>
        /// EBT balance inquiry inside the open session; mode "CASH" or "SNAP".
        /// </summary>
        public static Dictionary<string, string> EBTBalanceCommand(string ebtMode) => SendSecured("PAYMENT", "BALANCE", "PAYMENT_TYPE", "EBT", "EBT_TYPE", ebtMode);

        /// <summary>
        /// parameter is "NAME=VALUE", e.g. "PARTIALAUTH_1=0".
        /// </summary>
        public static Dictionary<string, string> SetParameterCommand(string parameter) => SendSecured("ADMIN", "SET_PARAM", "PARAM", parameter);

        public static Dictionary<string, string> GetParameterCommand(string parameter) => SendSecured("ADMIN", "GET_PARAM", "PARAM", parameter);

        public static Dictionary<string, string> SendSetDateTimeCommand() => SendSecured("ADMIN", "SET_TIME", "TIME", DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));

        public static Dictionary<string, string> SendTestMacCommand() => SendSecured("SECURITY", "TEST_MAC");

        public static Dictionary<string, string> SendUnRegisterCommand() => SendSecured("SECURITY", "UNREGISTER");

        /// <summary>
        /// Removes every POS pairing from the terminal; needs no MAC, so it works unregistered too.
        /// </summary>
        public static Dictionary<string, string> SendUnRegisterAllCommand()
        {
            try
            {
                return Send(Get(Session.GetVerifoneVariables(true), "VerifoneIp"), CommandTimeoutMs, "SECURITY", "UNREGISTERALL");
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// The counter is not sent, so the terminal tells its last counter even when the stored
        /// one has gone out of step.
        /// </summary>
        public static Dictionary<string, string> GetCounterCommand()
        {
            try
            {
                Dictionary<string, string> variables = Session.GetVerifoneVariables(true);
                return Send(Get(variables, "VerifoneIp"), CommandTimeoutMs, "ADMIN", "GET_COUNTER", "MAC_LABEL", Get(variables, "VerifoneMacLabel"));
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Pairs this POS with the terminal at ip ("host" or "host:port"). The operator enters code
        /// on the terminal. The terminal answers MAC_LABEL and MAC_KEY, the key encrypted with the
        /// one-off RSA public key sent as KEY; the returned MAC_KEY is the decrypted key (base64),
        /// ready to be stored in the VerifoneMacKey preference by the caller.
        /// </summary>
        public static Dictionary<string, string> SendRegisterCommand(string code, string ip)
        {
            try
            {
                using (RSA rsa = RSA.Create(2048))
                {
                    string publicKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(false)));
                    Dictionary<string, string> response = Send(ip, 120000, "SECURITY", "REGISTER", "ENTRY_CODE", code, "KEY", publicKey);
                    if (Get(response, "RESULT_CODE") == "-1" && !string.IsNullOrEmpty(Get(response, "MAC_KEY")))
                        response["MAC_KEY"] = Convert.ToBase64String(rsa.Decrypt(Convert.FromBase64String(response["MAC_KEY"]), RSAEncryptionPadding.OaepSHA1));
                    return response;
                }
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// Sent when a sales screen opens; does nothing (empty answer) unless the Verifone payment
        /// solution is active and this POS is registered.
        /// </summary>
        public static Dictionary<string, string> TimeSyncVerifoneTerminal()
        {
            return TerminalInUse() ? SendSetDateTimeCommand() : new Dictionary<string, string>();
        }

        public static Dictionary<string, string> SetPartialAuthorizationOffOnVerifoneTerminal()
        {
            return TerminalInUse() ? SetParameterCommand("PARTIALAUTH_1=0") : new Dictionary<string, string>();
        }

        /// <summary>
        /// True when the terminal accepts a connection. Nothing is sent, so the counter is not
        /// used and a payment waiting on the terminal is not disturbed.
        /// </summary>
        public static bool CanCommunicateWithTerminal()
        {
            try
            {
                using (TcpClient client = Connect(Get(Session.GetVerifoneVariables(true), "VerifoneIp")))
                    return client.Connected;
            }
            catch (Exception ex)
            {
                Log.LogWarning("Verifone terminal unreachable: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True when RESULT_CODE is "-1". The toasts show RESPONSE_TEXT on success, and the four
        /// result fields on failure.
        /// </summary>
        public static bool ResponseSuccessfull(Dictionary<string, string> response, bool showSuccessNotification = true, bool showErrorNotification = true)
        {
            bool success = Get(response, "RESULT_CODE") == "-1";
            if (success && showSuccessNotification)
                Message.Notify(Get(response, "RESPONSE_TEXT"), Get(response, "TERMINATION_STATUS"), ToastNotificationType.Success);
            if (!success && showErrorNotification)
                Message.Notify(Get(response, "RESULT_CODE") + " / " + Get(response, "RESULT") + " / " + Get(response, "RESPONSE_TEXT") + " / " + Get(response, "TERMINATION_STATUS"), "Verifone Error", ToastNotificationType.Error);
            return success;
        }

        /// <summary>
        /// True when the terminal gave a definite answer. Only a missing code or a communication
        /// error ("-50") leaves the outcome of a payment unknown, so the last transaction has to
        /// be checked.
        /// </summary>
        public static bool DecisiveResultCode(string resultCode)
        {
            return !string.IsNullOrEmpty(resultCode) && resultCode != CommunicationErrorCode;
        }

        public static string DecodeStatusDataCode(string code)
        {
            switch (code)
            {
                case "0": return "Terminal idle, no session open";
                case "1": return "Session open, waiting for a payment command";
                default: return "Unknown status code";
            }
        }

        public static string DecodeCancelDataCode(string code)
        {
            switch (code)
            {
                case "0": return "No payment command was in progress";
                case "1": return "The payment command in progress was cancelled";
                default: return "Unknown cancel code";
            }
        }

        public static string DecodeRebootDataCode(string code)
        {
            switch (code)
            {
                case "0": return "Terminal restarting";
                case "1": return "Terminal restarting, the open session was closed";
                default: return "Unknown reboot code";
            }
        }

        /// <summary>
        /// Returns the Verifone variables holding the counter to send: handedCounter while it is
        /// still the stored counter (its caller has just incremented it), otherwise the stored
        /// counter incremented, so no counter is ever sent twice.
        /// </summary>
        internal static Dictionary<string, string> CounterVariables(string handedCounter)
        {
            lock (counterLock)
            {
                Dictionary<string, string> variables = Session.GetVerifoneVariables(true);
                if (string.IsNullOrEmpty(handedCounter) || Get(variables, "VerifoneCounter") != handedCounter)
                {
                    SystemPreferences.IncrementVerifoneCounter();
                    variables = Session.GetVerifoneVariables(true);
                }
                return variables;
            }
        }

        /// <summary>
        /// Sends a command carrying MAC_LABEL, COUNTER and MAC, then the name/value pairs in fields.
        /// </summary>
        internal static Dictionary<string, string> SendSecured(Dictionary<string, string> variables, string counter, int timeoutMs, string functionType, string command, params string[] fields)
        {
            try
            {
                string mac;
                using (HMACSHA256 hmac = new HMACSHA256(Convert.FromBase64String(Get(variables, "VerifoneMacKey"))))
                    mac = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(counter)));
                string[] security = { "MAC_LABEL", Get(variables, "VerifoneMacLabel"), "COUNTER", counter, "MAC", mac };
                return Send(Get(variables, "VerifoneIp"), timeoutMs, functionType, command, fields.Concat(security).ToArray());
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        private static Dictionary<string, string> SendSecured(string functionType, string command, params string[] fields)
        {
            try
            {
                Dictionary<string, string> variables = CounterVariables(null);
                return SendSecured(variables, Get(variables, "VerifoneCounter"), CommandTimeoutMs, functionType, command, fields);
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        /// <summary>
        /// One request, one connection: the XML is written, the sending side is shut down, and the
        /// response is read until the terminal closes the connection.
        /// </summary>
        private static Dictionary<string, string> Send(string address, int timeoutMs, string functionType, string command, params string[] fields)
        {
            try
            {
                XElement request = new XElement("TRANSACTION", new XElement("FUNCTION_TYPE", functionType), new XElement("COMMAND", command));
                for (int i = 0; i + 1 < fields.Length; i += 2)
                    request.Add(new XElement(fields[i], fields[i + 1] ?? ""));
                string requestXml = request.ToString(SaveOptions.DisableFormatting);
                LogTraffic("VERIFONE REQUEST: " + requestXml);

                string responseXml;
                using (TcpClient client = Connect(address))
                {
                    client.ReceiveTimeout = client.SendTimeout = timeoutMs;
                    NetworkStream stream = client.GetStream();
                    byte[] bytes = Encoding.UTF8.GetBytes(requestXml);
                    stream.Write(bytes, 0, bytes.Length);
                    client.Client.Shutdown(SocketShutdown.Send);
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        responseXml = reader.ReadToEnd();
                }
                LogTraffic("VERIFONE RESPONSE: " + responseXml);

                Dictionary<string, string> response = new Dictionary<string, string>();
                foreach (XElement field in XElement.Parse(responseXml).Elements())
                    response[field.Name.LocalName] = field.Value;
                return response;
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }

        private static TcpClient Connect(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                throw new InvalidOperationException("Verifone terminal address is not set");
            string host = address.Trim();
            int port = DefaultPort;
            int colon = host.LastIndexOf(':');
            if (colon > 0 && int.TryParse(host.Substring(colon + 1), out int givenPort))
            {
                port = givenPort;
                host = host.Substring(0, colon);
            }
            TcpClient client = new TcpClient();
            if (!client.ConnectAsync(host, port).Wait(ConnectTimeoutMs))
            {
                client.Close();
                throw new TimeoutException("Verifone terminal " + host + ":" + port + " did not accept the connection");
            }
            return client;
        }

        private static bool TerminalInUse()
        {
            try
            {
                return ReadPreference("VerifonePaymentSolutionActive") == "yes" && !string.IsNullOrEmpty(Get(Session.GetVerifoneVariables(true), "VerifoneMacLabel"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        private static void LogTraffic(string message)
        {
            try
            {
                if (ReadPreference("LogVerifoneRequestsAndResponses") == "yes")
                    Log.LogInfo(message);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        private static string ReadPreference(string description)
        {
            return SystemPreferences.LoadRecordByDescription(description)?.preferenceValue;
        }

        /// <summary>
        /// The answer given when the terminal could not be asked or did not answer.
        /// </summary>
        internal static Dictionary<string, string> Failure(Exception ex)
        {
            Log.LogError(ex);
            return new Dictionary<string, string>
            {
                { "RESULT_CODE", CommunicationErrorCode },
                { "RESULT", "COMMUNICATION ERROR" },
                { "RESPONSE_TEXT", ex.InnerException?.Message ?? ex.Message },
                { "TERMINATION_STATUS", "FAILURE" }
            };
        }

        internal static string Get(Dictionary<string, string> values, string key)
        {
            return values != null && values.TryGetValue(key, out string value) ? value : "";
        }
    }
}
