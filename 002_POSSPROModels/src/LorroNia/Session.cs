using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using POSSPRO_Models;

namespace LorroNia
{
    /// <summary>
    /// State of the running program, shared by all windows: filled at start-up
    /// (FillSessionServerInfoData, InitializeSettings), at login (FillSessionData) and after the
    /// POS settings change (UpdateSessionData).
    ///
    /// Three kinds of values are passed between windows:
    /// - session variables and objects stay until they are changed or removed;
    /// - flash variables and objects are read once: a Get returns the value and forgets it, so a
    ///   dialog's answer ("scaleCancel", "paymentModeSelectedSplitTenderOnly", ...) never leaks into
    ///   the next use of the dialog. A missing flash variable reads as empty text, a missing flash
    ///   object as null. Pollers (the sync loaders) keep the first non-empty value they read.
    ///
    /// FillSessionServerInfoData and InitializeSettings also run before the database migration,
    /// on a version-29 database, so they read preferences with a plain query on the two columns
    /// every version has, and fill only models whose columns all exist at version 29 (settings,
    /// company, currency). Stock parameters, the gift card item, the user and the shift are read
    /// at login.
    /// </summary>
    public static class Session
    {
        // ---- Models -------------------------------------------------------------------------
        public static Company company = new Company();
        public static Setting settings = new Setting();
        public static Currency primary_currency = new Currency();
        public static StockParameter stock_parameters = new StockParameter();
        public static Item gift_card_item = new Item();
        public static UserProfile user_profile = new UserProfile();
        public static Salesman user_salesman = new Salesman();
        public static PosShift current_shift = new PosShift();

        // ---- Installation flags -------------------------------------------------------------
        public static bool isSnackRestaurantInstallation = false;
        public static bool isTouchScreenKeyboardEnabled = false;
        public static string isDemoInstallation = "no";
        public static string isFuelSalesEnabled = "0";
        public static long lotteryPrizeSubGroup = 0;
        public static long scratchPrizeTicketSubGroup = 0;
        private static bool logSalesPayments = false;

        // Set by the user and sync downloads from the server's answer.
        public static bool _POSActive = false;
        public static bool _POSMaster = false;

        // ---- Online server -----------------------------------------------------------------
        public static string ApiBaseUrl = string.Empty;
        public static string ApiUrl = string.Empty;
        // Built by the request helper from the installation ids and the POS settings when empty;
        // emptied whenever those may have changed.
        public static string ApiAuthHash = string.Empty;
        public static string InstallationE1 = string.Empty;
        public static string InstallationId = string.Empty;
        public static Dictionary<string, string> sessionCookies = new Dictionary<string, string>();

        // ---- Payment terminals -------------------------------------------------------------
        public static string FattmerchantApiBaseUrl = string.Empty;
        public static string FattmerchantAPIKey = string.Empty;
        public static string FattmerchantTerminalId = string.Empty;
        public static Dictionary<string, string> fattmerchantSessionCookies = new Dictionary<string, string>();

        public static string VerifoneIP = string.Empty;
        public static string VerifoneMacKey = string.Empty;
        public static string VerifoneMacLabel = string.Empty;
        public static string VerifoneCounter = string.Empty;

        // ---- Variables passed between windows ----------------------------------------------
        private static readonly object bagLock = new object();
        private static readonly Dictionary<string, string> sessionVariables = new Dictionary<string, string>();
        private static readonly Dictionary<string, object> sessionObjects = new Dictionary<string, object>();
        private static readonly Dictionary<string, string> flashVariables = new Dictionary<string, string>();
        private static readonly Dictionary<string, object> flashObjects = new Dictionary<string, object>();
        private static readonly object paymentLogLock = new object();

        public static void SetSessionVariable(string name, string value)
        {
            lock (bagLock)
            {
                sessionVariables[name] = value ?? string.Empty;
            }
        }

        /// <summary>
        /// The value, or empty text when it was never set or was removed.
        /// </summary>
        public static string GetSessionVariable(string name)
        {
            lock (bagLock)
            {
                return sessionVariables.TryGetValue(name, out string value) ? value : string.Empty;
            }
        }

        public static void RemoveSessionVariable(string name)
        {
            lock (bagLock)
            {
                sessionVariables.Remove(name);
            }
        }

        public static void SetSessionObject(string name, object value)
        {
            lock (bagLock)
            {
                sessionObjects[name] = value;
            }
        }

        /// <summary>
        /// The object (typed as dynamic, as callers cast or pass it on), or null when not set.
        /// </summary>
        public static dynamic GetSessionObject(string name)
        {
            lock (bagLock)
            {
                return sessionObjects.TryGetValue(name, out object value) ? value : null;
            }
        }

        public static void SetFlashVariable(string name, string value)
        {
            lock (bagLock)
            {
                flashVariables[name] = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Returns the value and forgets it; empty text when not set.
        /// </summary>
        public static string GetFlashVariable(string name)
        {
            lock (bagLock)
            {
                if (flashVariables.TryGetValue(name, out string value))
                {
                    flashVariables.Remove(name);
                    return value;
                }
                return string.Empty;
            }
        }

        public static void SetFlashObject(string name, object value)
        {
            lock (bagLock)
            {
                flashObjects[name] = value;
            }
        }

        /// <summary>
        /// Returns the object (typed as dynamic, as callers assign it to its own type) and forgets
        /// it; null when not set.
        /// </summary>
        public static dynamic GetFlashObject(string name)
        {
            lock (bagLock)
            {
                if (flashObjects.TryGetValue(name, out object value))
                {
                    flashObjects.Remove(name);
                    return value;
                }
                return null;
            }
        }

        /// <summary>
        /// Appends a time-stamped line to the day's payment log (Logs\Payments\Payments_date.log)
        /// when the LogSalesPayments preference is "yes". A failure to write is logged and never
        /// interrupts the payment.
        /// </summary>
        public static void LogPayment(string text)
        {
            try
            {
                if (!logSalesPayments)
                {
                    return;
                }
                string path = FilesAndFolders.GetPaymentLogFilePath("Payments_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
                lock (paymentLogLock)
                {
                    File.AppendAllText(path, ToDBDateTime.FormatDateTimeAsString(DateTime.Now, false) + " " + text + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// The Verifone settings for POSSPRO_Verifone.VerifoneRequests: keys VerifoneIp,
        /// VerifoneMacKey, VerifoneMacLabel and VerifoneCounter. With reloadFromDatabase the
        /// session values are first read again from the preferences, so a counter written since
        /// is used.
        /// </summary>
        public static Dictionary<string, string> GetVerifoneVariables(bool reloadFromDatabase = false)
        {
            try
            {
                if (reloadFromDatabase)
                {
                    Dictionary<string, string> preferences = ReadPreferences("VerifoneIp", "VerifoneMacKey", "VerifoneMacLabel", "VerifoneCounter");
                    VerifoneIP = Preference(preferences, "VerifoneIp");
                    VerifoneMacKey = Preference(preferences, "VerifoneMacKey");
                    VerifoneMacLabel = Preference(preferences, "VerifoneMacLabel");
                    VerifoneCounter = Preference(preferences, "VerifoneCounter");
                }
            }
            catch (Exception ex)
            {
                // The values already in the session are used.
                Log.LogError(ex);
            }
            return new Dictionary<string, string>
            {
                { "VerifoneIp", VerifoneIP ?? string.Empty },
                { "VerifoneMacKey", VerifoneMacKey ?? string.Empty },
                { "VerifoneMacLabel", VerifoneMacLabel ?? string.Empty },
                { "VerifoneCounter", VerifoneCounter ?? string.Empty }
            };
        }

        /// <summary>
        /// Server addresses and keys: the online server's base URL, the Fattmerchant and Verifone
        /// values (under the names before and after migration v_36) and the installation ids of
        /// the system-id file. Runs before the migration. Errors are logged and thrown.
        /// </summary>
        public static void FillSessionServerInfoData()
        {
            try
            {
                Dictionary<string, string> preferences = ReadPreferences(
                    "ApiBaseUrl",
                    "FattmerchantApi", "FattMerchantAPI",
                    "FattmerchantApiBaseUrl", "FattMerchantApiBaseUrl",
                    "FattmerchantTerminal", "FattMerchantTerminal",
                    "VerifoneIp", "VerifoneMacKey", "VerifoneMacLabel", "VerifoneCounter");

                string apiBaseUrl = Preference(preferences, "ApiBaseUrl").Trim();
                if (apiBaseUrl != ApiBaseUrl)
                {
                    // Cookies of one server are not sent to another.
                    sessionCookies.Clear();
                }
                ApiBaseUrl = apiBaseUrl;
                // The request routes ("data_sync/...") sit under the server's api/ folder; files
                // (item image zips) are served from the base URL itself.
                ApiUrl = apiBaseUrl + "api/";
                ApiAuthHash = string.Empty;

                FattmerchantAPIKey = Preference(preferences, "FattmerchantApi", "FattMerchantAPI");
                FattmerchantApiBaseUrl = Preference(preferences, "FattmerchantApiBaseUrl", "FattMerchantApiBaseUrl").Trim();
                FattmerchantTerminalId = Preference(preferences, "FattmerchantTerminal", "FattMerchantTerminal");

                VerifoneIP = Preference(preferences, "VerifoneIp");
                VerifoneMacKey = Preference(preferences, "VerifoneMacKey");
                VerifoneMacLabel = Preference(preferences, "VerifoneMacLabel");
                VerifoneCounter = Preference(preferences, "VerifoneCounter");

                Activation.LoadSysIdValuesIntoSession();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// The installation flags from the preferences, and the POS settings with their company
        /// and its local currency. Runs before the migration: a preference that a later migration
        /// adds reads as empty text until then. Errors are logged and thrown.
        /// </summary>
        public static void InitializeSettings()
        {
            try
            {
                Dictionary<string, string> preferences = ReadPreferences(
                    "SnackRestaurantInstallation", "TouchScreenKeyboardsVisible",
                    "IsDemoVersion", "IsDemoVersionShouldDenySyncUploadAndDenyCreditCardPayments",
                    "LotteryPrizeSubGroup", "ScratchTicketPrizeSubGroup", "LogSalesPayments");

                isSnackRestaurantInstallation = IsYes(Preference(preferences, "SnackRestaurantInstallation"));
                isTouchScreenKeyboardEnabled = IsYes(Preference(preferences, "TouchScreenKeyboardsVisible"));
                isDemoInstallation = IsYes(Preference(preferences, "IsDemoVersionShouldDenySyncUploadAndDenyCreditCardPayments")) || IsYes(Preference(preferences, "IsDemoVersion")) ? "yes" : "no";
                lotteryPrizeSubGroup = ToLong(Preference(preferences, "LotteryPrizeSubGroup"));
                scratchPrizeTicketSubGroup = ToLong(Preference(preferences, "ScratchTicketPrizeSubGroup"));
                logSalesPayments = IsYes(Preference(preferences, "LogSalesPayments"));

                settings = Settings.LoadFirstRecord() ?? new Setting();
                company = Companies.LoadRecordByID(settings.company_id) ?? new Company();
                primary_currency = Currencies.LoadRecordByID(company.localCurrency) ?? new Currency();
                ApiAuthHash = string.Empty;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Fills the session for the user who has just logged in: everything above, the company's
        /// stock parameters and gift card item, the user's profile and salesman, and the shift
        /// left open on this POS and register. Runs after the migration. Errors are logged and
        /// thrown, so the login does not go on with a half-filled session.
        /// </summary>
        public static void FillSessionData(string username)
        {
            try
            {
                FillSessionServerInfoData();
                InitializeSettings();
                LoadCompanyParameters();

                user_profile = UserProfiles.GetUserProfile(username) ?? new UserProfile();
                user_salesman = Salesmen.LoadRecordByUserID(user_profile.user_id) ?? new Salesman();
                current_shift = PosShifts.LoadUnclosedShiftForCurrentPOSandRegister(company.id, settings.pos_id, settings.register_number) ?? new PosShift();
                SetSessionVariable("username", username);
                Log.LogInfo("Session filled for user " + username + ".");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads again what the POS settings window can change (server values, flags, settings,
        /// company, currency, stock parameters, gift card item, the user's salesman). The user and
        /// the current shift stay. Errors are logged and thrown.
        /// </summary>
        public static void UpdateSessionData()
        {
            try
            {
                FillSessionServerInfoData();
                InitializeSettings();
                LoadCompanyParameters();
                if (user_profile != null && user_profile.user_id != 0)
                {
                    user_salesman = Salesmen.LoadRecordByUserID(user_profile.user_id) ?? new Salesman();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }

        private static void LoadCompanyParameters()
        {
            stock_parameters = StockParameters.LoadRecordByCompanyId(company.id) ?? new StockParameter();
            isFuelSalesEnabled = string.IsNullOrEmpty(stock_parameters.enableFuelSales) ? "0" : stock_parameters.enableFuelSales;
            long giftCardItemId = stock_parameters.giftCardItem_id ?? 0;
            gift_card_item = giftCardItemId > 0 ? (Items.LoadRecordByID(giftCardItemId) ?? new Item()) : new Item();

            // The receipts and the restaurant's orders read these as session variables.
            SetSessionVariable("posName", Warehouses.GetFieldbyID("name", settings.pos_id));
            Dictionary<string, string> preferences = ReadPreferences("PrintCardPaymentApprovalReceipt", "SnackRestaurantPrintAllItemsToAllPrinters", "SnackSalesStartingOrderNumber", "SnackRestaurantTaxablePriceChangeItemSku");
            SetSessionVariable("printCardPaymentApprovalReceipt", Preference(preferences, "PrintCardPaymentApprovalReceipt"));
            SetSessionVariable("snackRestaurantPrintAllItemsToAllPrinters", Preference(preferences, "SnackRestaurantPrintAllItemsToAllPrinters"));
            SetSessionVariable("snackSalesStartingOrderNumber", Preference(preferences, "SnackSalesStartingOrderNumber"));
            string priceChangeItemSku = Preference(preferences, "SnackRestaurantTaxablePriceChangeItemSku");
            SetSessionVariable("snackSalesEditPriceItemId", (priceChangeItemSku == "" ? 0 : (Items.LoadRecordBySKU(priceChangeItemSku) ?? new Item()).id).ToString());
        }

        /// <summary>
        /// preferenceValue by preferenceDescription for the given names that exist (null values as
        /// empty text).
        /// </summary>
        private static Dictionary<string, string> ReadPreferences(params string[] descriptions)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            List<string> placeholders = new List<string>();
            for (int i = 0; i < descriptions.Length; i++)
            {
                placeholders.Add("@d" + i);
                parameters.Add("@d" + i, descriptions[i]);
            }
            string sql = "SELECT preferenceDescription, preferenceValue FROM pos_system_preferences WHERE preferenceDescription IN (" + string.Join(", ", placeholders) + ");";
            try
            {
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    while (reader.Read())
                    {
                        values[Convert.ToString(reader.GetValue(0))] = reader.IsDBNull(1) ? string.Empty : Convert.ToString(reader.GetValue(1));
                    }
                }
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
            return values;
        }

        /// <summary>
        /// The value of the first of the names that exists, or empty text.
        /// </summary>
        private static string Preference(Dictionary<string, string> preferences, params string[] names)
        {
            foreach (string name in names)
            {
                if (preferences.TryGetValue(name, out string value))
                {
                    return value ?? string.Empty;
                }
            }
            return string.Empty;
        }

        private static bool IsYes(string value)
        {
            return string.Equals((value ?? string.Empty).Trim(), "yes", StringComparison.OrdinalIgnoreCase);
        }

        private static long ToLong(string value)
        {
            return long.TryParse((value ?? string.Empty).Trim(), out long number) ? number : 0;
        }
    }
}
