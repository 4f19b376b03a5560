/*
 * Validates a sales discount form by testing its discount value with Validation.StringIsDiscount,
 * returning an error keyed discount or an empty list when the value passes.
 */
using LorroNia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolleRia
{
	public class SalesDiscounts
	{
		public static List<KeyValuePair<string, string>> ValidateForm(Dictionary<string, string> validation_list)
		{
			try
			{
				List<KeyValuePair<string, string>> error_list = new List<KeyValuePair<string, string>>();
				// A missing discount key throws and is reported as cannot_validate instead.
				if (!Validation.StringIsDiscount(validation_list["discount"]))
				{
					error_list.Add(new KeyValuePair<string, string>("discount", "Discount should be a number Between 0 and 100"));
				}
				if (error_list.Count() == 0)
				{
					return new List<KeyValuePair<string, string>>();
				}
				else
				{
					return error_list;
				}
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
				List<KeyValuePair<string, string>> error_list = new List<KeyValuePair<string, string>>();
				error_list.Add(new KeyValuePair<string, string>("cannot_validate", "Cannot Validate"));
				return error_list;
			}
		}
	}
}
