/*
 * Validates two client forms, the client record and the loyalty card number, each returning
 * field-key and message pairs. An empty list means valid. Code and name are always checked.
 * Address, mobile, phone, email, tax_id and notes are checked only when filled. The loyalty card
 * check also asks LoyaltyCardAllocations whether the number is already taken. In both methods, any
 * exception, including a missing dictionary key, is logged and turned into one cannot_validate
 * pair, dropping the other messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace SolleRia
{
    public class Clients
    {
        /// <summary>
        /// Expects the keys code, name, address, mobile, phone, email, tax_id and notes.
        /// </summary>
        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validation_list)
        {
            try
            {
                List<KeyValuePair<string, string>> errors_list = new List<KeyValuePair<string, string>>();
                
                if (Validation.StringIsEmptyOrNull(validation_list["code"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("code", "Code is Required" ));
                }

                // This check is not gated on the required check above, so both can add a message
                // under "code" for the same value.
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["code"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("code", "Code should be a number Larger than Zero"));
                }

                if (Validation.StringIsEmptyOrNull(validation_list["name"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("name", "Name is Required"));
                }

                // The length limit on name runs whether or not name is empty, unlike the optional
                // fields below.
                if (Validation.StringExceedsLength(validation_list["name"],255))
                {
                    errors_list.Add(new KeyValuePair<string, string>("name", "Name should have maximum 255 characters"));
                }

                // Optional fields follow one pattern: an empty value skips the length limit, and a
                // filled value must stay within 255 characters.
                if (!Validation.StringIsEmptyOrNull(validation_list["address"]) && Validation.StringExceedsLength(validation_list["address"],255))
                {
                    errors_list.Add(new KeyValuePair<string, string>("address", "Address should have maximum 255 characters"));
                }

                if (!Validation.StringIsEmptyOrNull(validation_list["mobile"]) && Validation.StringExceedsLength(validation_list["mobile"], 255))
                {
                    errors_list.Add(new KeyValuePair<string, string>("mobile", "Mobile # should have maximum 255 characters"));
                }

                if (!Validation.StringIsEmptyOrNull(validation_list["phone"]) && Validation.StringExceedsLength(validation_list["phone"], 255))
                {
                    errors_list.Add(new KeyValuePair<string, string>("phone", "Phone # should have maximum 255 characters"));
                }

                if (!Validation.StringIsEmptyOrNull(validation_list["email"]) && Validation.StringExceedsLength(validation_list["email"], 255))
                {
                    errors_list.Add(new KeyValuePair<string, string>("email", "Email should have maximum 255 characters"));
                }

                // Length and format are separate checks, so a long, malformed email gets two
                // messages under "email".
                if (!Validation.StringIsEmptyOrNull(validation_list["email"]) && !Validation.IsValidEmail(validation_list["email"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("email", "Email is not Valid"));
                }

                // tax_id has a tighter limit of 20 characters.
                if (!Validation.StringIsEmptyOrNull(validation_list["tax_id"]) && Validation.StringExceedsLength(validation_list["tax_id"], 20))
                {
                    errors_list.Add(new KeyValuePair<string, string>("tax_id", "TAX ID should have maximum 20 characters"));
                }
                
                // notes is limited to 200 characters.
                if (!Validation.StringIsEmptyOrNull(validation_list["notes"]) && Validation.StringExceedsLength(validation_list["notes"], 200))
                {
                    errors_list.Add(new KeyValuePair<string, string>("notes", "Notes should have maximum 200 characters"));
                }

                if (errors_list.Count() == 0)
                {
                    return new List<KeyValuePair<string, string>>();
                }
                return errors_list;
            }
            catch(Exception w)
            {
                Log.LogError(w);
                List<KeyValuePair<string, string>> errors = new List<KeyValuePair<string, string>>();
                errors.Add(new KeyValuePair<string, string>("cannot_validate", "Cannot Validate"));
                return errors;
            }
            
        }

        /// <summary>
        /// current_loyalty_card_id is passed to the uniqueness lookup together with the card
        /// number.
        /// </summary>
        public static List<KeyValuePair<string, string>> ValidateLoyaltyCard(Dictionary<string, string> validation_list, long current_loyalty_card_id)
        {
            try
            {
                List<KeyValuePair<string, string>> errors_list = new List<KeyValuePair<string, string>>();

                // The numeric check applies only to a filled number, so an empty card number
                // passes it.
                if (!Validation.StringIsEmptyOrNull(validation_list["loyalty_card_number"]) && !Validation.StringIsNumericAndLargerThanZero(validation_list["loyalty_card_number"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("loyalty_card_number", "Loyalty Card Number should be numeric"));
                }

                //cardNbr
                if(LoyaltyCardAllocations.RecordHasFieldWithValue("cardNbr", validation_list["loyalty_card_number"], current_loyalty_card_id, true))
                    {
                    // Reached when LoyaltyCardAllocations reports cardNbr already holding this
                    // value. That lookup runs even when the number is empty and is also given
                    // current_loyalty_card_id and true.
                    errors_list.Add(new KeyValuePair<string, string>("loyalty_card_number", "Loyalty Card Number Already Exists" ));
                    }
                
                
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
