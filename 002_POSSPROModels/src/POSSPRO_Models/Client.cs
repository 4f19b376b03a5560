/*
 * Two plain data classes describe a client: Client holds the full record (ids, contact details,
 * credit and sales limits, and flags stored as text), and ClientCombo holds a small subset of
 * those fields. Client's constructor gives every string property a non-null starting value and
 * every numeric property zero, so a new instance holds no nulls. If that setup throws, the
 * exception goes to Log.LogError and is shown through Message.Show with an error title naming the
 * method.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    /// <summary>
    /// Full client record; property names match snake_case and camelCase keys as they stand, so
    /// renaming one changes any name-based mapping that relies on them.
    /// </summary>
    public class Client
    {
        public Int64 id { get; set; }
        public string tmpId { get; set; }
        public Int64 company_id { get; set; }
        public Int64 currency_id { get; set; }
        public Int64 reference_id { get; set; }
        /// <summary>
        /// These nullable ids are set to 0 by the constructor, not left null, so code testing
        /// HasValue on a new Client sees true.
        /// </summary>
        public Int64? client_category_id { get; set; }
        public Int64? account_id { get; set; }
        public Int64? client_id { get; set; }
        public Int64? salesman_id { get; set; }
        public Int64 code { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string cashGrp { get; set; }
        public string add1 { get; set; }
        public string add2 { get; set; }
        public string postCode { get; set; }
        public string regCode { get; set; }
        public string phone1 { get; set; }
        public string phone2 { get; set; }
        public string fax { get; set; }
        public string email { get; set; }
        public Int64? maturDay { get; set; }
        public Int64? limit { get; set; }
        public Int64? minMonthSale { get; set; }
        public Int64? monthSaleCeil { get; set; }
        public Int64? dsoLimit { get; set; }
        public Int64? managementLimit { get; set; }
        public Int64? third_party_reference_id { get; set; }
        public Int64? advanced_account_id { get; set; }
        public string comm { get; set; }
        public string priority { get; set; }
        public string unblockReason { get; set; }
        public string financialRegistrationNumber { get; set; }
        public string showBalanceOnInvoice { get; set; }

        /// <summary>
        /// Yes/no style settings are kept as strings; the constructor uses "no" for this one and
        /// "1" for call, sms, sendEmail and showBalanceOnInvoice, so the two styles differ.
        /// </summary>
        public string overLimitEnable { get; set; }
        public string overLimitValidInvoice { get; set; }
        public string call { get; set; }
        public string sms { get; set; }
        public string sendEmail { get; set; }
        /// <summary>
        /// Dates are held as strings and start as empty strings, not null.
        /// </summary>
        public string dateBlocked { get; set; }
        public string administrativeOverLimitModifiedOn { get; set; }
        public double? administrativeOverLimit { get; set; }
        public double? overLimitAmount { get; set; }

        /// <summary>
        /// Gives every property a starting value so consumers need no null checks on a fresh
        /// instance.
        /// </summary>
        public Client()
        {
            try
            {
                tmpId = "";
                type = "";
                name = "";
                cashGrp = "";
                add1 = "";
                add2 = "";
                postCode = "";
                regCode = "";
                phone1 = "";
                phone2 = "";
                fax = "";
                email = "";
                comm = "";
                priority = "";
                dateBlocked = "";
                unblockReason = "";
                financialRegistrationNumber = "";
                overLimitEnable = "no";
                administrativeOverLimitModifiedOn = "";
                overLimitValidInvoice = "";

                // These four flags start switched on as "1".
                call = "1";
                sms = "1";
                sendEmail = "1";
                showBalanceOnInvoice = "1";

                id = 0;
                company_id = 0;
                currency_id = 0;
                reference_id = 0;
                code = 0;
                // Limits and ids start at 0 rather than null, so a zero cannot be told apart from
                // an unset value.
                maturDay = 0;
                limit = 0;
                minMonthSale = 0;
                monthSaleCeil = 0;
                dsoLimit = 0;
                administrativeOverLimit = 0;
                overLimitAmount = 0;
                client_category_id = 0;
                account_id = 0;
                client_id = 0;
                salesman_id = 0;
                managementLimit = 0;
                third_party_reference_id = 0;
                advanced_account_id = 0;
            }
            catch (Exception ex)
            {
                // Errors are logged first, then shown in a modal dialog with a single OK button.
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }

    /// <summary>
    /// Slim client shape with only id, code, name and contact fields; it has no defaults, so its
    /// strings start null.
    /// </summary>
    public class ClientCombo
    {
        public Int64 id { get; set; }
        public Int64 code { get; set; }
        public string name { get; set; }
        public string phone1 { get; set; }
        public string phone2 { get; set; }
        public string email { get; set; }


        public ClientCombo()
        {
        }

    }
}
