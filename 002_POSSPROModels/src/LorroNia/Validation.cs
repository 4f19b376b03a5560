using System;
using System.Globalization;

namespace LorroNia
{
    /// <summary>
    /// Checks on the text of form fields. Numbers are read as Convert.ToDouble reads them (current
    /// culture, thousands separators allowed), so any text accepted here converts without error.
    /// </summary>
    public static class Validation
    {
        private static bool TryParseNumber(string value, out double number)
        {
            number = 0;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            if (!double.TryParse(value.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number))
            {
                return false;
            }
            return !double.IsNaN(number) && !double.IsInfinity(number);
        }

        public static bool StringIsEmptyOrNull(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool StringIsNumeric(string value)
        {
            try
            {
                return TryParseNumber(value, out _);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        public static bool StringIsNumericAndLargerThanZero(string value)
        {
            try
            {
                return TryParseNumber(value, out double number) && number > 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        public static bool StringIsNumericAndLargerThanOrEqualsZero(string value)
        {
            try
            {
                return TryParseNumber(value, out double number) && number >= 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// A discount is a percentage: a number from 0 to 100, both included.
        /// </summary>
        public static bool StringIsDiscount(string value)
        {
            try
            {
                return TryParseNumber(value, out double number) && number >= 0 && number <= 100;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        public static bool StringExceedsLength(string value, int maximumLength)
        {
            return (value ?? string.Empty).Length > maximumLength;
        }

        public static bool IsValidEmail(string value)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return false;
                }
                string email = value.Trim();
                System.Net.Mail.MailAddress address = new System.Net.Mail.MailAddress(email);
                // MailAddress also accepts display-name forms such as "Name <a@b.c>"; only a bare
                // address that has a dot in its domain counts here.
                return address.Address == email && address.Host.Contains(".");
            }
            catch (FormatException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Trims the text and drops control characters and the culture's thousands separator, so
        /// that a quantity shown as "1,250.00" or a scanned code with a trailing CR/LF reads back
        /// as a plain value. Null gives empty text.
        /// </summary>
        public static string SanitizeString(string value)
        {
            try
            {
                if (value == null)
                {
                    return string.Empty;
                }
                System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
                foreach (char c in value)
                {
                    if (!char.IsControl(c))
                    {
                        sb.Append(c);
                    }
                }
                string result = sb.ToString().Trim();
                NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
                if (!string.IsNullOrEmpty(numberFormat.NumberGroupSeparator) && numberFormat.NumberGroupSeparator != numberFormat.NumberDecimalSeparator)
                {
                    result = result.Replace(numberFormat.NumberGroupSeparator, string.Empty);
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return value ?? string.Empty;
            }
        }

        /// <summary>
        /// The server takes an empty value for "not set", so zero (or null) is sent as empty
        /// text; any other value is returned as it is.
        /// </summary>
        public static string IfStringIsZeroReturnEmptyString(string value)
        {
            try
            {
                if (value == null)
                {
                    return string.Empty;
                }
                if (TryParseNumber(value, out double number) && number == 0)
                {
                    return string.Empty;
                }
                return value;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return value ?? string.Empty;
            }
        }
    }
}
