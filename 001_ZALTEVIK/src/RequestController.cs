/*
 * Gates most server-facing operations behind Internet.IsConnectionToServerAvailable and forwards
 * to SyncAPI only when that check passes. When the check fails, each method falls back in its own
 * way: an error toast through Notify, flash variables in Session, a default-constructed result, or
 * a dictionary whose status flags are false. The two sync dispatchers pick a SyncAPI call from a
 * part string. The calls that take company, POS or register identifiers read them from Session, so
 * Session.company and Session.settings must already be loaded.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System.Collections.Generic;
using static POSSPRO_Notifications.Message;

namespace ZALTEVIK {
    public class RequestController {

        /// <summary>
        /// Returns SyncAPI's result when online; offline it shows an API Error 1 toast and returns
        /// false without calling SyncAPI. apiEndPoint defaults to index when omitted.
        /// </summary>
        public static bool Activate(string url, string userName, string password, string remarks, string passKey, Setting settings, string apiEndPoint = "index") {

            bool connToServerAvailable = Internet.IsConnectionToServerAvailable();
            if (connToServerAvailable) {
                return SyncAPI.Activate(url, userName, password, remarks, passKey, settings, apiEndPoint);
            }else {
                Notify("No Connection to Server, Try Again Later", "API Error 1", ToastNotificationType.Error);
                return false;
            }
        }

        /// <summary>
        /// part must match one of six exact, case-sensitive names; any other string does nothing
        /// and sets no flash variable.
        /// </summary>
        public static void SyncNow(string part) {
            bool connToServerAvailable = Internet.IsConnectionToServerAvailable();
            if (connToServerAvailable) {
                if (part == "SendDataToServer") {
                    // Skipped entirely when isDemoInstallation holds yes, in which case no flash
                    // variable is set either. This branch also has no second connection check.
                    if (Session.isDemoInstallation != "yes") {
                        SyncAPI.SendDataToServer(0, true, true);
                    }
                }else if (part == "GetBasicInformation") {
                    // The connection is tested again right before each fetch. If the link has been
                    // lost since the first check, that part's info flag and syncErrorM are set
                    // instead of calling SyncAPI.
                    if (Internet.IsConnectionToServerAvailable()) {
                        SyncAPI.GetBasicInformation(Session.company.id, false);
                    } else {
                        Session.SetFlashVariable("basicInformationSyncInfo", "No Connection to Server");
                        Session.SetFlashVariable("syncErrorM", "Error Receiving Basic Information - No Connection to Server");
                    }
                }else if (part == "GetClients") {
                    if (Internet.IsConnectionToServerAvailable()) {
                        SyncAPI.GetClients(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    } else {
                        Session.SetFlashVariable("clientsSyncInfo", "No Connection to Server");
                        Session.SetFlashVariable("syncErrorM", "Error Receiving Clients - No Connection to Server");
                    }
                }else if (part == "GetItems") {
                    if (Internet.IsConnectionToServerAvailable()) {
                        SyncAPI.GetItems(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    } else {
                        Session.SetFlashVariable("itemsSyncInfo", "No Connection to Server");
                        Session.SetFlashVariable("syncErrorM", "Error Receiving Items - No Connection to Server");
                    }
                }else if (part == "GetItemsImages") {
                    if (Internet.IsConnectionToServerAvailable()) {
                        SyncAPI.GetItemsImages(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    }else {
                        Session.SetFlashVariable("itemImagesSyncInfo", "No Connection to Server");
                        Session.SetFlashVariable("syncErrorM", "Error Receiving Items Images - No Connection to Server");
                    }
                } else if (part == "GetCompanyLogo") {
                    if (Internet.IsConnectionToServerAvailable()) {
                        SyncAPI.GetCompanyLogo(false);
                    } else {
                        Session.SetFlashVariable("companyLogoSyncInfo", "No Connection to Server");
                        Session.SetFlashVariable("syncErrorM", "Error Receiving Company Logo - No Connection to Server");
                    }
                }
            }else {
                // When there is no connection at the start, every info flag and syncErrorM are
                // set, whichever part was requested.
                Session.SetFlashVariable("basicInformationSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("clientsSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("itemsSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("itemImagesSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("sendDataToServerInfo", "No Connection to Server");
                Session.SetFlashVariable("companyLogoSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("syncErrorM", "Error - No Connection to Server");
            }
        }

        /// <summary>
        /// A narrower counterpart of SyncNow that accepts only four parts and forwards salesNumber
        /// and showNotifications to SendDataToServer. When its second connection check fails, it
        /// sets only that part's info flag, not syncErrorM.
        /// </summary>
        public static void SyncAfterTransactions(string part,long salesNumber = 0, bool showNotifications = true) {
            bool connToServerAvailable = Internet.IsConnectionToServerAvailable();
            if (connToServerAvailable) {
                if (part == "SendDataToServer") {
                    if (Session.isDemoInstallation != "yes") {
                        // salesNumber defaults to 0, the same value SyncNow passes, but the second
                        // argument here is false where SyncNow passes true.
                        SyncAPI.SendDataToServer(salesNumber, false, showNotifications);
                    }
                }else if (part == "GetClients") {
                    if (Internet.IsConnectionToServerAvailable()) {
                        SyncAPI.GetClients(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    } else {
                        Session.SetFlashVariable("clientsSyncInfo", "No Connection to Server");
                    }
                }else if (part == "GetItems") {
                    if (Internet.IsConnectionToServerAvailable()) {
                        SyncAPI.GetItems(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    } else {
                        Session.SetFlashVariable("itemsSyncInfo", "No Connection to Server");
                    }
                }else if (part == "itemImagesSyncInfo") {
                    if (Internet.IsConnectionToServerAvailable()) {
                        SyncAPI.GetItemsImages(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    } else {
                        Session.SetFlashVariable("itemImagesSyncInfo", "No Connection to Server");
                    }
                }
            }else {
                // Offline, five info flags are set; unlike SyncNow, neither companyLogoSyncInfo
                // nor syncErrorM is touched.
                Session.SetFlashVariable("basicInformationSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("clientsSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("itemsSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("itemImagesSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("sendDataToServerInfo", "No Connection to Server");
            }
        }

        /// <summary>
        /// Offline it returns a default-constructed GiftCard without any notification, so callers
        /// can tell it apart from a real reply only by its default field values.
        /// </summary>
        public static GiftCard FetchGiftCardBalance(string cardNumber, string currencyCode) {
            bool connToServerAvailable = Internet.IsConnectionToServerAvailable();
            if (connToServerAvailable) {
                return SyncAPI.GetGiftCardBalance(cardNumber, currencyCode);
            }else {
                return new GiftCard();
            }
        }

        /// <summary>
        /// Offline it shows an information toast and returns an empty response object instead of
        /// null.
        /// </summary>
        public static RewardPointsBalanceResponse FetchRewardPointsBalance(long clientCode) {
            bool connToServerAvailable = Internet.IsConnectionToServerAvailable();
            if (connToServerAvailable) {
                return SyncAPI.GetRewardPointsBalance(clientCode);
            } else {
                Notify("No internet connection. Previous reward points balance not fetched.", "Reward Points Info", ToastNotificationType.Information);
                return new RewardPointsBalanceResponse();
            }
        }

        /// <summary>
        /// Nothing is returned; the offline case is reported only through the giftCardError flash
        /// variable.
        /// </summary>
        public static void SaveGiftCardPayment(string cardNumber, long client_id, double cardAmount, long currency_id) {
            bool connToServerAvailable = Internet.IsConnectionToServerAvailable();
            if (connToServerAvailable) {
                SyncAPI.SaveGiftCardPayment(cardNumber, client_id, cardAmount, currency_id);
            }else {
                Session.SetFlashVariable("giftCardError", "No Connection to Server");
            }
        }

        /// <summary>
        /// Online, SyncAPI's dictionary replaces the empty one created here, so the keys depend on
        /// that call. Offline, after an error toast, it holds clientSaved and cardSaved, both
        /// false.
        /// </summary>
        public static Dictionary<string, object> SaveCashClient(Client client,string loyaltyCardNumber,string loyaltyCardNumberIsActive) {
            Dictionary<string, object> data = new Dictionary<string, object>();

            bool connToServerAvailable = Internet.IsConnectionToServerAvailable();
            if (connToServerAvailable) {
                data = SyncAPI.SaveCashClientWithLoyaltyCard(client, loyaltyCardNumber, loyaltyCardNumberIsActive);
            } else {
                Notify("No Connection to Server, Try Again Later", "API Error 2", ToastNotificationType.Error);
                data.Add("clientSaved", false);
                data.Add("cardSaved", false);
            }

            return data;
        }

        /// <summary>
        /// Follows the same pattern as SaveCashClient, with discountSaved set to false as the only
        /// offline key.
        /// </summary>
        public static Dictionary<string, object> SaveClientDiscount(string searchItemKey, DiscSellpriceMatrix discount) {
            Dictionary<string, object> data = new Dictionary<string, object>();

            bool connToServerAvailable = Internet.IsConnectionToServerAvailable();
            if (connToServerAvailable) {
                data = SyncAPI.SaveClientDiscount(searchItemKey, discount);
            } else {
                Notify("No Connection to Server, Try Again Later", "API Error 3", ToastNotificationType.Error);
                data.Add("discountSaved", false);
            }

            return data;
        }

        /// <summary>
        /// Offline it reports discountDeleted as false; its toast title carries no number, unlike
        /// the other API Error toasts here.
        /// </summary>
        public static Dictionary<string, object> DeleteClientDiscount(long discount_id) {
            Dictionary<string, object> data = new Dictionary<string, object>();

            bool connToServerAvailable = Internet.IsConnectionToServerAvailable();
            if (connToServerAvailable) {
                data = SyncAPI.DeleteClientDiscount(discount_id);
            } else {
                Notify("No Connection to Server, Try Again Later", "API Error", ToastNotificationType.Error);
                data.Add("discountDeleted", false);
            }

            return data;
        }

        /// <summary>
        /// Offline it returns shiftInventorySaved as false after an API Error 4 toast; online it
        /// returns whatever SyncAPI.SaveLocalPosShiftInventory gives back.
        /// </summary>
        public static Dictionary<string, object> SaveLocalPosShiftInventory(long warehouse_id, long item_id, double qty, string shift) {
            Dictionary<string, object> data = new Dictionary<string, object>();

            bool connToServerAvailable = Internet.IsConnectionToServerAvailable();
            if (connToServerAvailable) {
                data = SyncAPI.SaveLocalPosShiftInventory(warehouse_id, item_id, qty, shift);
            } else {
                Notify("No Connection to Server, Try Again Later", "API Error 4", ToastNotificationType.Error);
                data.Add("shiftInventorySaved", false);
            }

            return data;
        }

        /// <summary>
        /// Unlike the other entry points, this one makes no connection check before refreshing the
        /// local terminal table through FattmerchantAPI.GetTerminals.
        /// </summary>
        public static void FattmerchantGetTerminals()
        {
            FattmerchantAPI.GetTerminals();
        }
    }
}
