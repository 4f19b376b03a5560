/*
 * Validates the settings form and returns field-key and message pairs, empty when valid. Eight
 * fields must pass the larger-than-zero numeric check and three only the plain numeric check.
 * Error keys match the input keys. An exception, such as a missing key, is logged and turned into
 * one cannot_validate pair.
 */
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolleRia
{
    public class Settings
    {
        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validation_list)
        {
            try
            {
                List<KeyValuePair<string, string>> errors_list = new List<KeyValuePair<string, string>>();

                
                // The first eight checks cover company, POS, warehouse, zone, default cash group,
                // default cash client, default client account type and register number. All of
                // them must be numbers above zero.
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["company_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("company_id", "Company is Required"));
                }
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["pos_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("pos_id", "POS is Required"));
                }
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["warehouse_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("warehouse_id", "Warehouse is Required"));
                }
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["zone_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("zone_id", "Zone is Required"));
                }
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["default_cash_group_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("default_cash_group_id", "Default Cash Group is Required"));
                }
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["default_cash_client_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("default_cash_client_id", "Default Cash Client is Required"));
                }
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["default_client_account_type_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("default_client_account_type_id", "Default Client Account Type is Required"));
                }
                // register_txt is the only free-text field held to the larger-than-zero rule, so
                // "0" is rejected as a register number.
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["register_txt"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("register_txt", "Register Number is Required"));
                }
                // Client limit, sales number start and logo padding use StringIsNumeric, so "0"
                // passes. Each message says Required even when a non-numeric value was typed.
                if (!Validation.StringIsNumeric(validation_list["default_client_limit_txt"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("default_client_limit_txt", "Client Limit is Required"));
                }
                if (!Validation.StringIsNumeric(validation_list["sales_number_starting_txt"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("sales_number_starting_txt", "Sales Number Starting is Required"));
                }
                if (!Validation.StringIsNumeric(validation_list["receipt_logo_left_padding_txt"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("receipt_logo_left_padding_txt", "Receipt Logo Left Padding is Required"));
                }

                // Callers treat an empty list as permission to save the settings.
                if (errors_list.Count() == 0)
                {
                    return new List<KeyValuePair<string, string>>();
                }

                return errors_list;
            }
            catch (Exception w)
            {
                Log.LogError(w);
                List<KeyValuePair<string, string>> errors = new List<KeyValuePair<string, string>>();
                errors.Add(new KeyValuePair<string, string>("cannot_validate", "Cannot Validate"));
                return errors;
            }

        }

           


    }
}
