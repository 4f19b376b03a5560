/*
 * Validates an item form and returns field-key and message pairs, empty when valid. Group, sub
 * group and brand ids must be positive numbers. SKU, UPC, description and UOM are each required
 * and length-limited. Packing and the two prices must be non-negative numbers, and notes is
 * checked only when filled. Every rule runs, so one field can gather several messages. Any
 * exception, including a missing key, is logged and replaced by one cannot_validate pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace SolleRia
{
    public class Items
    {
        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validation_list)
        {
            try
            {
                List<KeyValuePair<string, string>> errors_list = new List<KeyValuePair<string, string>>();

                // Error keys drop the _id suffix: group_id reports as "group", sub_group_id as
                // "sub_group" and brand_id as "brand".
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["group_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("group", "Group is Required"));
                }
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["sub_group_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("sub_group", "Sub Group is Required"));
                }
                if (!Validation.StringIsNumericAndLargerThanZero(validation_list["brand_id"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("brand", "Brand is Required"));
                }
                if (Validation.StringIsEmptyOrNull(validation_list["sku"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("sku", "SKU is Required"));
                }
                // The required and length checks on sku are independent, so both run on every
                // value.
                if (Validation.StringExceedsLength(validation_list["sku"],30))
                {
                    errors_list.Add(new KeyValuePair<string, string>("sku", "SKU should have maximum 30 characters"));
                }
                if (Validation.StringIsEmptyOrNull(validation_list["upc"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("upc", "UPC is Required"));
                }

                // UPC allows up to 17 characters, so an 18-character value gets this message.
                if (Validation.StringExceedsLength(validation_list["upc"], 17))
                {
                    errors_list.Add(new KeyValuePair<string, string>("upc", "UPC should have maximum 17 characters"));
                }
                if (Validation.StringIsEmptyOrNull(validation_list["description"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("description", "Description is Required"));
                }
                // Description allows up to 100 characters.
                if (Validation.StringExceedsLength(validation_list["description"], 100))
                {
                    errors_list.Add(new KeyValuePair<string, string>("description", "Description should have maximum 100 characters"));
                }
                if (Validation.StringIsEmptyOrNull(validation_list["uom"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("uom", "UOM is Required"));
                }
                // UOM allows up to 10 characters.
                if (Validation.StringExceedsLength(validation_list["uom"], 10))
                {
                    errors_list.Add(new KeyValuePair<string, string>("uom", "UOM should have maximum 10 characters"));
                }
				// Packing accepts "0", as do retail_price and factory_price below, because they
				// use the or-equals-zero check.
				if (!Validation.StringIsNumericAndLargerThanOrEqualsZero(validation_list["packing"]))
				{
					errors_list.Add(new KeyValuePair<string, string>("packing", "Packing should be a number"));
				}
				
                if (!Validation.StringIsNumericAndLargerThanOrEqualsZero(validation_list["retail_price"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("retail_price", "Retail Price should be a number"));
                }
                if (!Validation.StringIsNumericAndLargerThanOrEqualsZero(validation_list["factory_price"]))
                {
                    errors_list.Add(new KeyValuePair<string, string>("factory_price", "Factory Price should be a number"));
                }
                // notes is the only optional field here. Its 255-character limit applies only when
                // it is filled.
                if (!Validation.StringIsEmptyOrNull(validation_list["notes"]) && Validation.StringExceedsLength(validation_list["notes"], 255))
                {
                    errors_list.Add(new KeyValuePair<string, string>("notes", "Notes cannot exceed 255 characters"));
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
                // Callers see only cannot_validate after an exception. The cause is recorded
                // through Log.LogError.
                return errors;
            }

        }

           

    }
}
