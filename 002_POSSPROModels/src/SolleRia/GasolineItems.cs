/*
 * Validates a gasoline item form and returns field-key and message pairs. An empty list means
 * every check passed. All checks run, so messages accumulate. An exception, such as a missing key,
 * is logged and replaced by a single cannot_validate pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroNia;
using POSSPRO_Notifications;

namespace SolleRia
{
    public class GasolineItems
    {

        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validation_list)
        {
            try
            {
                List<KeyValuePair<string, string>> errors_list = new List<KeyValuePair<string, string>>();

                // item_id must pass the larger-than-zero check, but its error is filed under
                // "item", not "item_id", so callers look up that key.
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["item_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("item", "Item is Required"));
                }

                // The four price fields use the larger-than-or-equal-zero check, so "0" is
                // accepted for a price while item_id must be above zero.
                if (!Validation.StringIsNumericAndLargerThanOrEqualsZero(validation_list["cash_price"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("cash_price", "Cash Price should be a number"));
                }

                if (!Validation.StringIsNumericAndLargerThanOrEqualsZero(validation_list["credit_price"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("credit_price", "Credit Price should be a number"));
                }

                if (!Validation.StringIsNumericAndLargerThanOrEqualsZero(validation_list["served_cash_price"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("served_cash_price", "Served Cash Price should be a number"));
                }

                if (!Validation.StringIsNumericAndLargerThanOrEqualsZero(validation_list["served_credit_price"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("served_credit_price", "Served Credit Price should be a number"));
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
                // This pair replaces any messages already gathered, because errors_list is out of
                // scope in the catch.
                return errors;
            }

        }

            



    }
}
