/*
 * Wraps each call this point-of-sale client makes to its server in a method that builds a
 * RestSharp request, hands it to RequestHelper.Instance.ExecuteGet or ExecutePost with a relative
 * route, and turns a null result into an empty or marker object so callers never get null back.
 * The class is a lazily created singleton whose one piece of mutable state is a one-shot request
 * timeout. SetExtendedTimeout raises that timeout, and GetTimeoutAndReset reads it and puts it
 * back to the default. Only the sales upload and the card payment push read it, so a raised
 * timeout lasts for exactly one of those two calls. The sales upload writes local tables to text
 * files, zips them, posts the zip and feeds the returned row lists back into the local tables.
 */
using Newtonsoft.Json;
using LorroNia;
using POSSPRO_Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZALTEVIK
{
    /// <summary>
    /// Sealed, with a private constructor, so Instance is the only way to get an object. That one
    /// object holds the shared timeout state.
    /// </summary>
    public sealed class SyncRequests
    {
        /// <summary>
        /// RestSharp request timeouts are in milliseconds, so this is 100 seconds and the extended
        /// value below is 500 seconds.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 100000;
        private const int EXTENDED_TIMEOUT = 500000;
        /// <summary>
        /// Shared by every caller of Instance. Reads and writes of this field happen under _lock.
        /// </summary>
        private int currentTimeout = DEFAULT_TIMEOUT;

        /// <summary>
        /// Private, so no code outside the class can create a second copy with its own timeout
        /// state.
        /// </summary>
        private SyncRequests() { }
        private static SyncRequests _instance = null;
        private static readonly object _lock = new object();

        public static SyncRequests Instance
        {
            get
            {
                // Every access takes the lock, even after creation. This keeps two threads from
                // each building an instance on first use, at the cost of a lock per call.
                lock (_lock)
                {
                    if (_instance == null)
                        _instance = new SyncRequests();
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Applies only to the next call that reads the timeout. Each such call puts the default
        /// back, so this must be called again before every upload that needs the longer limit.
        /// </summary>
        public void SetExtendedTimeout()
        {
            lock (_lock)
            {
                currentTimeout = EXTENDED_TIMEOUT;
            }
        }

        /// <summary>
        /// The read and the reset happen under one lock, so two concurrent uploads cannot both take
        /// the extended value. The first gets 500000 and the second gets 100000.
        /// </summary>
        private int GetTimeoutAndReset()
        {
            lock (_lock)
            {
                int timeout = currentTimeout;
                currentTimeout = DEFAULT_TIMEOUT;
                return timeout;
            }
        }

        /// <summary>
        /// Posts the login, pass code and remarks together with the register's current settings to
        /// "activation/" plus apiEndPoint, so by default the route is "activation/index". Errors
        /// are always shown. The server's reply comes back as a string dictionary, or an empty
        /// dictionary when the helper returns null.
        /// </summary>
        public Dictionary<string, string> Activate(string url, string userName, string password, string remarks, string passKey, Setting settings, string apiEndPoint = "index")
        {
            var request = new RestRequest();
            request.AddParameter("cashRegister[username]", userName);
            request.AddParameter("cashRegister[password]", password);
            request.AddParameter("cashRegister[passCode]", passKey);
            request.AddParameter("cashRegister[userRemarks]", remarks);
            // The two machine fingerprint values come from Session, not from the arguments, and
            // pass through the same Validation helper as the settings fields below.
            request.AddParameter("cashRegister[fpE1]", Validation.IfStringIsZeroReturnEmptyString(Session.InstallationE1));
            request.AddParameter("cashRegister[machineFp]", Validation.IfStringIsZeroReturnEmptyString(Session.InstallationId));
            // Every settings field is turned into a string and passed through
            // Validation.IfStringIsZeroReturnEmptyString before it is sent, so the server gets
            // that helper's output, not the raw ToString value.
            request.AddParameter("existingPosSettings[company_id]", Validation.IfStringIsZeroReturnEmptyString(settings.company_id.ToString()));
            request.AddParameter("existingPosSettings[pos_id]", Validation.IfStringIsZeroReturnEmptyString(settings.pos_id.ToString()));
            request.AddParameter("existingPosSettings[register_number]", Validation.IfStringIsZeroReturnEmptyString(settings.register_number.ToString()));
            request.AddParameter("existingPosSettings[warehouse_id]", Validation.IfStringIsZeroReturnEmptyString(settings.warehouse_id.ToString()));
            request.AddParameter("existingPosSettings[zone_id]", Validation.IfStringIsZeroReturnEmptyString(settings.zone_id.ToString()));
            request.AddParameter("existingPosSettings[default_cash_group_id]", Validation.IfStringIsZeroReturnEmptyString(settings.default_cash_group_id.ToString()));
            request.AddParameter("existingPosSettings[default_cash_client_id]", Validation.IfStringIsZeroReturnEmptyString(settings.default_cash_client_id.ToString()));
            request.AddParameter("existingPosSettings[default_client_account_type_id]", Validation.IfStringIsZeroReturnEmptyString(settings.default_client_account_type_id.ToString()));
            request.AddParameter("existingPosSettings[default_client_limit]", Validation.IfStringIsZeroReturnEmptyString(settings.default_client_limit.ToString()));
            request.AddParameter("existingPosSettings[footer_message]", Validation.IfStringIsZeroReturnEmptyString(settings.footer_message));
            request.AddParameter("existingPosSettings[address_on_receipt]", Validation.IfStringIsZeroReturnEmptyString(settings.address_on_receipt));
            request.AddParameter("existingPosSettings[phone_number_on_receipt]", Validation.IfStringIsZeroReturnEmptyString(settings.phone_number_on_receipt));
            request.AddParameter("existingPosSettings[sales_number_starting]", Validation.IfStringIsZeroReturnEmptyString(settings.sales_number_starting.ToString()));
            request.AddParameter("existingPosSettings[receipt_logo_left_padding]", Validation.IfStringIsZeroReturnEmptyString(settings.receipt_logo_left_padding.ToString()));
            // The boolean is sent as "1" or "0" before the Validation helper sees it. A false flag
            // therefore reaches the helper as the string "0".
            request.AddParameter("existingPosSettings[show_barcode_on_receipt]", Validation.IfStringIsZeroReturnEmptyString(settings.show_barcode_on_receipt == true ? "1" : "0"));
            request.AddParameter("existingPosSettings[gasoline_warehouse_id]", Validation.IfStringIsZeroReturnEmptyString(settings.gasoline_warehouse_id.ToString()));
            var responseData = RequestHelper.Instance.ExecutePost<Dictionary<string, string>>(request, "activation/" + apiEndPoint, true);
            // A null result is turned into an empty dictionary, so callers test for missing keys,
            // not for null. Most methods below follow the same pattern.
            if (responseData != null)
            {
                return responseData;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// The company id is sent as a path segment, not as a query parameter. For company 12 the
        /// route is "data_sync/fetch_basic_information/12".
        /// </summary>
        public Dictionary<string, string> GetBasicInformationDataDictionary(long company_id, bool showErrorMessage)
        {
            var request = new RestRequest();
            var responseData = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>(request, "data_sync/fetch_basic_information/" + company_id, showErrorMessage);
            if (responseData != null)
            {
                return responseData;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Warehouse and register go as request parameters and the company goes in the path. The
        /// reply is read as a list of Client objects, and null becomes an empty list.
        /// </summary>
        public List<Client> GetBasicInformationClients(long company_id, long warehouse_id, long registerNumber, bool showErrorMessage)
        {
            var request = new RestRequest();
            request.AddParameter("warehouse_id", warehouse_id);
            request.AddParameter("registerNumber", registerNumber);
            var responseData = RequestHelper.Instance.ExecuteGet<List<Client>>(request, "data_sync/fetch_clients/" + company_id, showErrorMessage);
            if (responseData != null)
            {
                return responseData;
            }
            else
            {
                return new List<Client>();
            }
        }

        /// <summary>
        /// Same parameters as the client fetch, but the reply is read as a flat string dictionary,
        /// not as typed item objects.
        /// </summary>
        public Dictionary<string, string> GetBasicInformationItems(long company_id, long warehouse_id, long registerNumber, bool showErrorMessage)
        {
            var request = new RestRequest();
            request.AddParameter("warehouse_id", warehouse_id);
            request.AddParameter("registerNumber", registerNumber);
            var responseData = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>(request, "data_sync/fetch_items/" + company_id, showErrorMessage);
            if (responseData != null)
            {
                return responseData;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        public Dictionary<string, string> GetBasicInformationItemsImages(long company_id, long warehouse_id, long registerNumber, bool showErrorMessage)
        {
            string rest = "data_sync/fetch_items_images/" + company_id;
            // "/all" is added only when the warehouse id, the register number and the session
            // company id are all zero. For example, company_id 7 with all three at zero gives
            // "data_sync/fetch_items_images/7/all". If any of them is nonzero, the route stays
            // "data_sync/fetch_items_images/7".
            if(warehouse_id == 0 && registerNumber == 0 && Session.company.id == 0)
            {
                rest += "/all";
            }
            var request = new RestRequest();
            request.AddParameter("warehouse_id", warehouse_id);
            request.AddParameter("registerNumber", registerNumber);
            var responseData = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>(request, rest, showErrorMessage);
            if (responseData != null)
            {
                return responseData;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Sends no parameters and no company id. The route ends with a slash and nothing after it.
        /// </summary>
        public Dictionary<string, string> GetCompanyLogo(bool showErrorMessage)
        {
            string rest = "data_sync/fetch_company_logo_url/";
            var request = new RestRequest();
            var responseData = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>(request, rest, showErrorMessage);
            if (responseData != null)
            {
                return responseData;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        public Dictionary<string, string> RemoveItemsImagesFile(long company_id, string fileName, bool showErrorMessage)
        {
            var request = new RestRequest();
            // Both the company id and fileName are joined into the route as given. fileName is not
            // escaped here before it becomes part of the path.
            var responseData = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>(request, "data_sync/remove_items_images_file/" + company_id + "/" + fileName, showErrorMessage);
            if (responseData != null)
            {
                return responseData;
            }
            else
                return new Dictionary<string, string>();
        }

        /// <summary>
        /// Gathers unsynced local rows into text files, zips them, posts the zip, and marks as
        /// synced the rows the server reports back. It returns a readable summary of the server's
        /// errors and processed files. The summary is empty when the reply is null or has neither
        /// key.
        /// </summary>
        public string SendUnsyncedDataToServer(bool showErrorMessage, long salesNumber = 0)
        {
            string response_message = string.Empty;
            Dictionary<string, string> FilesToBeZipped = new Dictionary<string, string>();
            // Using the timeout here resets it to the default, even if the upload later fails.
            int timeout = GetTimeoutAndReset();
            // The timeout is set on the request itself, so it applies only to this upload.
            RestRequest request = new RestRequest(Method.POST) { Timeout = timeout };

                    // Snack restaurant tables are added only when both session flags are true.
                    // Dictionary.Add would throw on a repeated key, and every key added in this
                    // method is a different literal.
                    if(Session.isSnackRestaurantInstallation && Session._POSMaster)
                    {
                        FilesToBeZipped.Add("printer_setup", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(PrinterSetups.LoadAllToSync("5000")), "printer_setup.txt"));
                        FilesToBeZipped.Add("snack_item_categories", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(SnackItemCategories.LoadAllToSync("5000")), "snack_item_categories.txt"));
                        FilesToBeZipped.Add("snack_item_categories_addons", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(SnackItemCategoriesAddOns.LoadAllToSync("5000")), "snack_item_categories_addons.txt"));
                        FilesToBeZipped.Add("snack_item_categories_items", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(SnackItemCategoriesItems.LoadAllToSync("5000")), "snack_item_categories_items.txt"));
                        FilesToBeZipped.Add("snack_item_categories_items_default_ingredients", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(SnackItemCategoriesItemsDefaultIngredients.LoadAllToSync("5000")), "snack_item_categories_items_default_ingredients.txt"));
                        FilesToBeZipped.Add("snack_item_categories_items_major_selections", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(SnackItemCategoriesItemsMajorSelections.LoadAllToSync("5000")), "snack_item_categories_items_major_selections.txt"));
                        FilesToBeZipped.Add("snack_item_categories_items_quick_notes", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(SnackItemCategoriesItemsQuickNotes.LoadAllToSync("5000")), "snack_item_categories_items_quick_notes.txt"));
                    }

                    // Fuel sales is a string flag, and only the exact value "1" turns on the three
                    // gasoline tables.
                    if(Session.isFuelSalesEnabled == "1")
                    {
                        FilesToBeZipped.Add("gasoline_items", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(GasolineItems.LoadAllToSyncGasolineItems("5000")), "gasoline_items.txt"));
                        FilesToBeZipped.Add("pump_nozzle_items", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(GasolinePumps.LoadAllToSyncPumpsItems("5000")), "pump_nozzle_items.txt"));
                        FilesToBeZipped.Add("pump_nozzle_mixed_items", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(GasolinePumpMixedItems.LoadAllToSyncPumpsMixedItems("5000")), "pump_nozzle_mixed_items.txt"));
                    }
                    // These tables are added on every upload, whatever the flags say. Each value
                    // is the path returned by CreateDataSyncFileFromString for the serialized
                    // rows.
                    FilesToBeZipped.Add("nonscannableitems", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(NonScannableItems.LoadAllToSyncSCM_nonscannableitems("5000")), "nonscannableitems.txt"));
                    FilesToBeZipped.Add("shifts", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(PosShifts.LoadAllToSyncShifts("5000")), "shifts.txt"));
                    // Only the sales headers, details, reward points and payments loaders take
                    // salesNumber. The other loaders get only the "5000" argument.
                    FilesToBeZipped.Add("smvtheaders", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(SalesHeaders.LoadAllToSyncSCMHeaders(salesNumber, "5000")), "smvtheaders.txt"));
                    FilesToBeZipped.Add("smvtdetails", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(SalesDetails.LoadAllToSyncSCMDetails(salesNumber, "5000")), "smvtdetails.txt"));
                    FilesToBeZipped.Add("smvtrewardpts", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(RewardPointsTransactions.LoadAllToSyncRewardPointsTransactions(salesNumber, "5000")), "smvtrewardpts.txt"));
                    FilesToBeZipped.Add("smvtdetail_items", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(SalesDetailNonScannableItems.LoadAllToSyncSCMDetailsItems("5000")), "smvtdetail_items.txt"));
                    FilesToBeZipped.Add("smvtpayments", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(SalesPayments.LoadAllToSyncSCMPayments(salesNumber, "5000")), "smvtpayments.txt"));
                    FilesToBeZipped.Add("cashouts", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(CashOutHeaders.LoadAllToSyncSCMCashouts("5000")), "cashouts.txt"));
                    FilesToBeZipped.Add("cashoutdetails", FilesAndFolders.CreateDataSyncFileFromString(Newtonsoft.Json.JsonConvert.SerializeObject(CashOutDetails.LoadAllToSyncSCMCashoutDetails("5000")), "cashoutdetails.txt"));

                    // The zip name includes the company id from the session settings. The same
                    // name is used below as the name of the uploaded file parameter.
                    var fileToUPname = "DataSync_" + Session.settings.company_id;
                    // The zip must be built before the loop below deletes the text files it is
                    // built from. If the loop ran first, there would be nothing to zip.
                    var zipFile = FilesAndFolders.CreateDataSyncZipFile(FilesToBeZipped, fileToUPname + ".zip", ".txt");
                    
                    foreach (KeyValuePair<string, string> kvp in FilesToBeZipped)
                    {
                        // Tells the server which tables were included. An empty path is sent as
                        // "0" and any other path as "1". For example, a table whose file step
                        // returned "" is sent as zipFiles[shifts]=0.
                        request.AddParameter("zipFiles[" + kvp.Key + "]", string.Empty == kvp.Value ? "0" : "1");
                        // Each text file is deleted once it has been zipped and flagged. Only the
                        // zip is left on disk for the upload.
                        FilesAndFolders.DeleteFileIfExists(kvp.Value);
                    }

                    // The zip is attached only when a path was returned. The zipFiles flags are
                    // sent either way.
                    if (string.Empty != zipFile)
                    {
                        request.AddFile(fileToUPname, zipFile);
                    }

                    // Posted to the register sales route. Whether a failure shows a message
                    // depends on showErrorMessage.
                    var responseData = RequestHelper.Instance.ExecutePost<Dictionary<string, string>>(request, "data_sync/save_register_sales/", showErrorMessage);
                    if (responseData != null)
                    {
                        // Errors and processed files are added to the returned text, each on its
                        // own line, in that order.
                        if (responseData.ContainsKey("errors"))
                        {
                            response_message += "ERROR: " + responseData["errors"] + Environment.NewLine;
                        }

                        if (responseData.ContainsKey("processedFiles"))
                        {
                            response_message += "Processed Files: " + responseData["processedFiles"] + Environment.NewLine;
                        }

                        // The headers, cashouts and non-scannable items come back as JSON text
                        // holding a list of row dictionaries, and each list is passed to its
                        // table's UpdateBatchToSync. Only these four keys are read. Rows from any
                        // other uploaded table get no update from this reply.
                        if (responseData.ContainsKey("smvtheaders"))
                        {
                            var headers = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(responseData["smvtheaders"]);
                            SalesHeaders.UpdateBatchToSync(headers);
                        }

                        if (responseData.ContainsKey("cashouts"))
                        {
                            var headers = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(responseData["cashouts"]);
                            CashOutHeaders.UpdateBatchToSync(headers);
                        }

                        // Shifts come back as an id array, not as row dictionaries.
                        // DeserializeHelper.LongIntArray parses it into the ids that PosShifts
                        // marks.
                        if (responseData.ContainsKey("shifts"))
                        {
                            var ids = DeserializeHelper.LongIntArray(responseData["shifts"]);
                            PosShifts.UpdateBatchToSync(ids);
                        }

                        if (responseData.ContainsKey("nonscannableitems"))
                        {
                            var headers = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(responseData["nonscannableitems"]);
                            NonScannableItems.UpdateBatchToSync(headers);
                        }
                    }
           
                    // The zip is deleted only after the post has returned, so the file is still on
                    // disk while the request is being sent.
                    FilesAndFolders.DeleteFileIfExists(zipFile);
            
            return response_message;
        }

        /// <summary>
        /// Posts a card payment to the payment route. The reply is returned only when it has an
        /// "id" key. Any other outcome, including a null reply or a reply without "id", gives a
        /// dictionary whose "id" is "0".
        /// </summary>
        public Dictionary<string, string> SendSquarePayment(string provider, double amount, long currency_id, long account_id, double tips, long mvtNumber, bool showErrorMessage)
        {
            // Reads the one-shot timeout, so an extended timeout set for a sync can be used up
            // here if this call comes first.
            int timeout = GetTimeoutAndReset();
            RestRequest request = new RestRequest(Method.POST) { Timeout = timeout };
            request.AddParameter("provider", provider);
            // Amounts are formatted with the invariant culture, so the decimal separator does not
            // depend on the machine's regional settings.
            request.AddParameter("amount", amount.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("currency_id", currency_id.ToString());
            request.AddParameter("account_id", account_id.ToString());
            request.AddParameter("tipsAmount", tips.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("mvtNumber", mvtNumber.ToString());
            var responseData = RequestHelper.Instance.ExecutePost<Dictionary<string, string>>(request, "cc_payments/push_payment/", showErrorMessage);
            if (responseData != null)
            {
                if (responseData.ContainsKey("id"))
                {
                    return responseData;
                }
            }
            // Callers can treat "id" equal to "0" as a failed push whatever went wrong.
            Dictionary<string, string> failedResult = new Dictionary<string, string>();
            failedResult.Add("id", "0");
            return failedResult;
        }

        /// <summary>
        /// Unlike the push, any non-null reply is returned as it is, even without an "id" key. Only
        /// a null reply becomes the "id"="0" marker.
        /// </summary>
        public Dictionary<string, string> GetSquarePayment(string id, string pUID, bool showErrorMessage)
        {
            var request = new RestRequest();
            request.AddParameter("id", id);
            request.AddParameter("pUID", pUID);
            var responseData = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>(request, "cc_payments/fetch_payment/", showErrorMessage);
            if (responseData != null)
            {
                return responseData;
            }
            else
            {
                Dictionary<string, string> failedResult = new Dictionary<string, string>();
                failedResult.Add("id", "0");
                return failedResult;
            }
        }

        /// <summary>
        /// Error display is always on here. A null reply becomes a new GiftCard built with its
        /// default constructor.
        /// </summary>
        public GiftCard GetGiftCardBalance(string cardNumber, string currencyCode)
        {
            var request = new RestRequest();
            request.AddParameter("cardNumber", cardNumber);
            request.AddParameter("currency", currencyCode);
            var responseData = RequestHelper.Instance.ExecuteGet<GiftCard>(request, "data_sync/fetch_giftcard_balance", true);
            if (responseData != null)
            {
                return responseData;
            }
            else
                return new GiftCard();
        }

        /// <summary>
        /// The client code is sent as a string parameter. A null reply becomes a default
        /// RewardPointsBalanceResponse object.
        /// </summary>
        public RewardPointsBalanceResponse GetRewardPointsBalance(long clientCode)
        {
            var request = new RestRequest();
            request.AddParameter("clientCode", clientCode.ToString());
            var responseData = RequestHelper.Instance.ExecuteGet<RewardPointsBalanceResponse>(request, "data_sync/fetch_reward_points_balance", true);
            if (responseData != null)
            {
                return responseData;
            }
            else
                return new RewardPointsBalanceResponse();
        }

        /// <summary>
        /// Errors are not shown for this check, so a failed call just returns an empty dictionary
        /// to the caller.
        /// </summary>
        public Dictionary<string, string> IsGiftCardSold(string cardNumber)
        {
            var request = new RestRequest();
            request.AddParameter("cardNumber", cardNumber);
            var responseData = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>(request, "data_sync/is_giftcard_sold", false);
            if (responseData != null)
            {
                return responseData;
            }
            else
                return new Dictionary<string, string>();
        }

        /// <summary>
        /// A report request that also keeps errors hidden. The shift is sent as the string it was
        /// given.
        /// </summary>
        public Dictionary<string, string> PosShiftNegativeInventorybyWarehouse(string shift)
        {
            var request = new RestRequest();
            request.AddParameter("shift", shift);
            var responseData = RequestHelper.Instance.ExecuteGet<Dictionary<string, string>>(request, "reports/pos_shift_negative_inventory_by_warehouse", false);
            if (responseData != null)
            {
                return responseData;
            }
            else
                return new Dictionary<string, string>();
        }

        /// <summary>
        /// Posted with error display on. Client and currency ids are sent as numbers, while the
        /// amount is turned into a string with the invariant culture.
        /// </summary>
        public Dictionary<string, string> SaveGiftCardPayment(string cardNumber, long client_id, double cardAmount, long currency_id)
        {
            var request = new RestRequest();
            request.AddParameter("cardNumber", cardNumber);
            request.AddParameter("client_id", client_id);
            request.AddParameter("currency_id", currency_id);
            // The invariant culture keeps the amount's decimal separator a period on any machine.
            request.AddParameter("cardAmount", cardAmount.ToString(CultureInfo.InvariantCulture));
            var responseData = RequestHelper.Instance.ExecutePost<Dictionary<string, string>>(request, "data_sync/add_giftcard_payment", true);
            if (responseData != null)
            {
                return responseData;
            }
            else
                return new Dictionary<string, string>();
        }

        /// <summary>
        /// Sends the client's fields and the loyalty card number and active flag in one post, so
        /// the server receives both together. The active flag is sent as the string it was given.
        /// </summary>
        public Dictionary<string, string> SaveCashClientWithLoyaltyCard(Client client, string loyaltyCardNumber, string loyaltyCardNumberIsActive)
        {
            var request = new RestRequest();
            //client details...
            request.AddParameter("client[id]", client.id);
            request.AddParameter("client[client_id]", client.client_id);
            request.AddParameter("client[name]", client.name);
            request.AddParameter("client[add1]", client.add1);
            request.AddParameter("client[phone1]", client.phone1);
            request.AddParameter("client[phone2]", client.phone2);
            request.AddParameter("client[email]", client.email);
            request.AddParameter("client[salesman_id]", client.salesman_id);
            request.AddParameter("client[reference_id]", client.reference_id);
            request.AddParameter("client[limit]", client.limit);
            request.AddParameter("client[priority]", client.priority);
            request.AddParameter("client[comm]", client.comm);
            request.AddParameter("client[financialRegistrationNumber]", client.financialRegistrationNumber);
            //loyalty card ...
            request.AddParameter("loyaltyCard[cardNbr]", loyaltyCardNumber);
            request.AddParameter("loyaltyCard[isActive]", loyaltyCardNumberIsActive);
            var responseData = RequestHelper.Instance.ExecutePost<Dictionary<string, string>>(request, "clients/save_cash_client", true);
            if (responseData != null)
            {
                return responseData;
            }
            else
                return new Dictionary<string, string>();
        }

        /// <summary>
        /// The search key goes beside the discount fields as searchItemCode. The matrix row's own
        /// fields are sent under discount[...].
        /// </summary>
        public Dictionary<string, string> SaveClientDiscount(string searchItemKey, DiscSellpriceMatrix discount)
        {
            var request = new RestRequest();
            request.AddParameter("searchItemCode", searchItemKey);
            request.AddParameter("discount[id]", discount.id);
            request.AddParameter("discount[company_id]", discount.company_id);
            request.AddParameter("discount[fromDate]", discount.fromDate);
            request.AddParameter("discount[toDate]", discount.toDate);
            request.AddParameter("discount[client_id]", discount.client_id);
            request.AddParameter("discount[cash_client_id]", discount.cash_client_id);
            request.AddParameter("discount[group_id]", discount.group_id);
            request.AddParameter("discount[sub_group_id]", discount.sub_group_id);
            request.AddParameter("discount[brand_id]", discount.brand_id);
            request.AddParameter("discount[item_id]", discount.item_id);
            request.AddParameter("discount[itemCode]", discount.itemCode);
            // Discount and selling price are nullable. When one is null, the ?. operator passes
            // null as the parameter value instead of a formatted number.
            request.AddParameter("discount[discount]", discount.discount?.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("discount[sellingPrice]", discount.sellingPrice?.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("discount[priority]", discount.priority);
            var responseData = RequestHelper.Instance.ExecutePost<Dictionary<string, string>>(request, "clients/save_discount_matrix", true);
            if (responseData != null)
            {
                return responseData;
            }
            else
                return new Dictionary<string, string>();
        }

        /// <summary>
        /// Deletion is a POST carrying only the discount id, and errors are always shown.
        /// </summary>
        public Dictionary<string, string> DeleteClientDiscount(long discount_id)
        {
            var request = new RestRequest();
            request.AddParameter("id", discount_id);
            var responseData = RequestHelper.Instance.ExecutePost<Dictionary<string, string>>(request, "clients/delete_discount_matrix", true);
            if (responseData != null)
            {
                return responseData;
            }
            else
                return new Dictionary<string, string>();
        }

        /// <summary>
        /// Quantity is formatted with the invariant culture, the same as the payment amounts.
        /// </summary>
        public Dictionary<string, string> SaveLocalPosShiftInventory(long warehouse_id, long item_id, double qty, string shift)
        {
            var request = new RestRequest();
            request.AddParameter("warehouse_id", warehouse_id);
            request.AddParameter("item_id", item_id);
            request.AddParameter("qty", qty.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("shift", shift);
            // The reply from the shift inventory route is returned as it is. A null reply becomes
            // an empty dictionary, as in the other calls.
            var responseData = RequestHelper.Instance.ExecutePost<Dictionary<string, string>>(request, "data_sync/pos_shift_inventory", true);
            if (responseData != null)
            {
                return responseData;
            }
            else
                return new Dictionary<string, string>();
        }
    }
}
