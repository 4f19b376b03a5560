using System;
using System.Collections.Generic;
using LorroNia;

namespace SolleRia
{
    public static class CashOut
    {
        /// <summary>
        /// A paid out needs an account (an id above zero), an amount above zero and notes saying
        /// what it was for. The keys cash_out_account_id, amount and notes must all be present.
        /// </summary>
        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validation_list)
        {
            try
            {
                List<KeyValuePair<string, string>> errors_list = new List<KeyValuePair<string, string>>();

                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["cash_out_account_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("cash_out_account_id", "Account is Required"));
                }

                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["amount"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("amount", "Amount should be a number Larger than Zero"));
                }

                if (Validation.StringIsEmptyOrNull(validation_list["notes"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("notes", "Notes are Required"));
                }

                return errors_list;
            }
            catch (Exception w)
            {
                // A missing key returns cannot_validate, not a field error.
                Log.LogError(w);
                List<KeyValuePair<string, string>> errors = new List<KeyValuePair<string, string>>();
                errors.Add(new KeyValuePair<string, string>("cannot_validate", "Cannot Validate"));
                return errors;
            }
        }
    }
}
