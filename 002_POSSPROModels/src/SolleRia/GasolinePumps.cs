/*
 * Validates a gasoline pump form and returns field-key and message pairs, empty when valid. It
 * needs a positive item_id, a positive zone_id and a non-empty description. Any exception becomes
 * a logged cannot_validate pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroNia;
using POSSPRO_Notifications;

namespace SolleRia
{
    public class GasolinePumps
    {

        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validation_list)
        {
            try
            {
                List<KeyValuePair<string, string>> errors_list = new List<KeyValuePair<string, string>>();

                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["item_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("item", "Item is Required"));
                }

                // zone_id is reported under "zone" with a "Tank is Required" message.
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["zone_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("zone", "Tank is Required"));
                }

                // Only emptiness is checked. The description has no length limit here.
                if (Validation.StringIsEmptyOrNull(validation_list["description"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("description", "Description is required"));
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
