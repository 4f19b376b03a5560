using System;
using System.Collections.Generic;
using System.Text;

namespace LorroNia
{
    /// <summary>
    /// Safe reads of the string dictionaries that come back from the payment terminals and the
    /// online server.
    /// </summary>
    public static class Dictionary
    {
        /// <summary>
        /// The value under key, or empty text when the dictionary is null, the key is missing or
        /// the value is null.
        /// </summary>
        public static string GetDictionaryEntry(Dictionary<string, string> dictionary, string key)
        {
            try
            {
                if (dictionary == null || key == null)
                {
                    return string.Empty;
                }
                return dictionary.TryGetValue(key, out string value) && value != null ? value : string.Empty;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// One "key: value" line per entry, for the payment logs.
        /// </summary>
        public static string ConvertDictionaryStringStringToString(Dictionary<string, string> dictionary)
        {
            try
            {
                if (dictionary == null)
                {
                    return string.Empty;
                }
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> entry in dictionary)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(Environment.NewLine);
                    }
                    sb.Append(entry.Key).Append(": ").Append(entry.Value);
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return string.Empty;
            }
        }
    }
}
