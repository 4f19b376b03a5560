using System;
using System.Globalization;

namespace LorroNia
{
    /// <summary>
    /// Formats the amount typed in a money text box. Text that is not a number gives
    /// "Cannot Format" (UITextBoxHelper then keeps the text as typed); an empty box gives zero.
    /// </summary>
    public static class Formatting
    {
        public const string CannotFormat = "Cannot Format";

        private static string Format(string value, string format)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return 0d.ToString(format, CultureInfo.CurrentCulture);
                }
                if (double.TryParse(value.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double number)
                    && !double.IsNaN(number) && !double.IsInfinity(number))
                {
                    return number.ToString(format, CultureInfo.CurrentCulture);
                }
                return CannotFormat;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return CannotFormat;
            }
        }

        /// <summary>
        /// "1234.5" gives "1,234.50" (en-US).
        /// </summary>
        public static string FormatNumber(string value)
        {
            return Format(value, "N2");
        }

        public static string FormatNumber4Decimals(string value)
        {
            return Format(value, "N4");
        }
    }
}
