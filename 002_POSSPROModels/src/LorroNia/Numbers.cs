using System;
using System.Globalization;

namespace LorroNia
{
    public static class Numbers
    {
        /// <summary>
        /// Reads a number as Convert.ToDouble does (current culture, thousands separators
        /// allowed); empty, null or unreadable text gives 0 instead of an exception.
        /// </summary>
        public static double SafeConvertToDouble(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }
            if (double.TryParse(value.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double number)
                && !double.IsNaN(number) && !double.IsInfinity(number))
            {
                return number;
            }
            return 0;
        }
    }
}
