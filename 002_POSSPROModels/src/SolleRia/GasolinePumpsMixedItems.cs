/*
 * Checks a submitted form's item_id, zone_id and ratio values, each of which must be numeric and
 * above zero, and returns field-keyed error messages, with an empty list when all three pass.
 */
using LorroNia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolleRia
{
	public class GasolinePumpsMixedItems
	{
		public static List<KeyValuePair<string,string>> ValidateForm(Dictionary<string,string> validation_list)
		{
			try
			{
				List<KeyValuePair<string,string>> error_list = new List<KeyValuePair<string, string>>();
				// Each key is read with the dictionary indexer, so a missing item_id, zone_id or
				// ratio throws and ends in the single cannot_validate entry below rather than in a
				// field error.
				if (!Validation.StringIsNumericAndLargerThanZero(validation_list["item_id"]))
				{
					error_list.Add(new KeyValuePair<string, string>("item", "Item is Required"));
				}
				if (!Validation.StringIsNumericAndLargerThanZero(validation_list["zone_id"]))
				{
					// The error is keyed zone even though its message speaks of a tank.
					error_list.Add(new KeyValuePair<string, string>("zone", "Tank is Required"));
				}
				if (!Validation.StringIsNumericAndLargerThanZero(validation_list["ratio"]))
				{
					error_list.Add(new KeyValuePair<string, string>("ratio", "Ratio is required and should be numeric"));
				}
				if (error_list.Count()==0)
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
