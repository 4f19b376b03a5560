using System;
using System.Globalization;
using System.Text;

namespace LorroNia
{
    public static class StringManipulation
    {
        /// <summary>
        /// Doubles each single quote, for text placed inside a quoted SQL literal.
        /// </summary>
        public static string EscapeSingleQuote(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Doubles each underscore, so a WPF label shows it instead of reading it as an access key
        /// (URLs such as "http://my_server/").
        /// </summary>
        public static string EscapeUnderscore(string value)
        {
            return (value ?? string.Empty).Replace("_", "__");
        }

        /// <summary>
        /// "LotteryPayout" gives "Lottery Payout". A capital that follows another capital starts
        /// no new word, so "EBTItem" stays "EBTItem".
        /// </summary>
        public static string AddSpacesBeforeCapitals(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                {
                    return string.Empty;
                }
                StringBuilder sb = new StringBuilder(value.Length * 2);
                sb.Append(value[0]);
                for (int i = 1; i < value.Length; i++)
                {
                    if (char.IsUpper(value[i]) && value[i - 1] != ' ' && !char.IsUpper(value[i - 1]))
                    {
                        sb.Append(' ');
                    }
                    sb.Append(value[i]);
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return value ?? string.Empty;
            }
        }

        /// <summary>
        /// "yes" gives "Yes"; the rest of the text is left as it is.
        /// </summary>
        public static string FirstCharToUpper(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value ?? string.Empty;
            }
            return char.ToUpper(value[0], CultureInfo.CurrentCulture) + value.Substring(1);
        }

        /// <summary>
        /// The text without its last character (the touch keyboard's backspace); empty stays empty.
        /// </summary>
        public static string TrimLastCharacter(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value.Substring(0, value.Length - 1);
        }

        /// <summary>
        /// The text between the first start marker and the next end marker after it, trimmed.
        /// Either marker missing gives empty text.
        /// </summary>
        public static string ExtractStringBetweenStrings(string source, string start, string end)
        {
            try
            {
                if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(start) || string.IsNullOrEmpty(end))
                {
                    return string.Empty;
                }
                int from = source.IndexOf(start, StringComparison.Ordinal);
                if (from < 0)
                {
                    return string.Empty;
                }
                from += start.Length;
                int to = source.IndexOf(end, from, StringComparison.Ordinal);
                if (to < 0)
                {
                    return string.Empty;
                }
                return source.Substring(from, to - from).Trim();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Lenient number reading for scale weights: empty or unreadable text gives 0.
        /// </summary>
        public static double ConvertStringToDouble(string value)
        {
            return Numbers.SafeConvertToDouble(value);
        }

        /// <summary>
        /// "1.256" gives "1.26": two decimals, no thousands separator, so the text converts back
        /// with Convert.ToDouble. Unreadable text gives "0.00".
        /// </summary>
        public static string FormatNumericStringTwoDecimalPlaces(string value)
        {
            try
            {
                return Numbers.SafeConvertToDouble(value).ToString("0.00", CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return "0.00";
            }
        }
    }
}
