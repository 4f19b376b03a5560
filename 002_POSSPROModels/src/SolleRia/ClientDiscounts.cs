/*
 * Validates a client discount form given as a string dictionary and returns field-key and message
 * pairs. An empty list means the form passed. Every rule runs in order and may add a message, so
 * one key can collect several. A DiscSellpriceMatrices lookup rejects a client and item pair that
 * already has a discount. Any exception, such as a missing key or an unparsable number, discards
 * the collected messages and returns a single cannot_validate entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorroNia;
using Validation = LorroNia.Validation;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace SolleRia
{
    public class ClientDiscounts
    {
        /// <summary>
        /// Reads the keys discount, retailPrice, item, itemCode, cashClientId, subgroup, group and
        /// fromDate. disc_sellprice_matrix_id defaults to 0 and only goes to the duplicate lookup.
        /// </summary>
        public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validation_list, long disc_sellprice_matrix_id = 0)
        {
            try
            {
                List<KeyValuePair<string, string>> errors_list = new List<KeyValuePair<string, string>>();

                /**********
                 * RULES  *
                 **********/

                //If not empty Discount should be number less or equal 100
                if (validation_list["discount"] != string.Empty  && (!Validation.StringIsNumericAndLargerThanOrEqualsZero(validation_list["discount"]) || (Convert.ToDouble(validation_list["discount"]) > 100)))
                {
                    errors_list.Add(new KeyValuePair<string, string>("discount", "Discount should be a number less than or equal 100"));
                }

                //If not empty Retail should be number greater or equal zero 
                if (validation_list["retailPrice"] != string.Empty && (!Validation.StringIsNumericAndLargerThanOrEqualsZero(validation_list["retailPrice"])))
                {
                    errors_list.Add(new KeyValuePair<string, string>("retailPrice", "Retail Price should be a numeric greater than or equal zero"));
                }

                //If not empty Retail, Item should be Not Empty
                if (validation_list["retailPrice"] != string.Empty && (validation_list["item"] == string.Empty || validation_list["item"] == "0"))
                {
                    // An item counts as unselected when it is empty or "0". The subgroup and group
                    // checks below use the same convention.
                    errors_list.Add(new KeyValuePair<string, string>("retailPrice", "Retail Price should not be filled without a selected item"));
                }

                //Cannot Fill Both Discount and Retail Price
                if (validation_list["retailPrice"] != string.Empty && validation_list["discount"] != string.Empty)
                {
                    errors_list.Add(new KeyValuePair<string, string>("retailPriceAndDiscount", "Cannot Fill both Discount and Retail Price"));
                }

                //Discount or Retail Price Should be Filled
                if (validation_list["retailPrice"] == string.Empty && validation_list["discount"] == string.Empty)
                {
                    // With the rule above, exactly one of discount and retail price must be
                    // filled. Discount "10" with an empty retailPrice passes, while both filled or
                    // both empty fails.
                    errors_list.Add(new KeyValuePair<string, string>("retailPriceAndDiscount", "Discount or Retail Price should be filled"));
                }

                //Discounte and Retail Price Cannot be zero
                if (validation_list["retailPrice"] != string.Empty && Convert.ToDouble(validation_list["retailPrice"]) == 0 && (validation_list["discount"] != string.Empty && Convert.ToDouble(validation_list["discount"]) == 0))
                {
                    errors_list.Add(new KeyValuePair<string, string>("retailPriceAndDiscount", "Discount and Retail Price cannot both be Zero"));
                }
                
                //A Client-Item Combination cannot be inserted twice
                if (string.Empty != validation_list["item"] && "0" != validation_list["item"] && DiscSellpriceMatrices.IsDiscountExistingForClientAndItem(Convert.ToInt64(validation_list["cashClientId"]), validation_list["itemCode"],disc_sellprice_matrix_id))
                {
                    // Runs only when an item is chosen. The lookup gets cashClientId parsed with
                    // Convert.ToInt64, the itemCode text and disc_sellprice_matrix_id.
                    errors_list.Add(new KeyValuePair<string, string>("clientItem", "Item Discount Already Exists for the Selected Client"));
                }
                

                //Subgroup Cannot be filled without the group
                if (string.Empty != validation_list["subgroup"] && "0" != validation_list["subgroup"] && (string.Empty == validation_list["group"] || "0" == validation_list["group"]))
                {
                    // The subgroup message is filed under clientItem, the same key as the
                    // duplicate message.
                    errors_list.Add(new KeyValuePair<string, string>("clientItem", "Cannot Fill Subgroup without the Group"));
                }

                //From Date is Required
                if (String.IsNullOrEmpty(validation_list["fromDate"]))
                {
                    // This rule uses String.IsNullOrEmpty, so a null fromDate fails as well as an
                    // empty one.
                    errors_list.Add(new KeyValuePair<string, string>("fromDate", "From Date is Required"));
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
                // The caller cannot tell which field raised the exception. The details go only to
                // Log.LogError.
                errors.Add(new KeyValuePair<string, string>("cannot_validate", "Cannot Validate"));
                return errors;
            }

        }



    }
}
