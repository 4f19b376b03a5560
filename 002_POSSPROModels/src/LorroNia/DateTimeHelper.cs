using System;
using System.Globalization;

namespace LorroNia
{
    /// <summary>
    /// Conversions between date text and DateTime, and a person's age. Text in the given layout
    /// is read with the current culture first and then with the invariant culture; text in
    /// neither, such as a DatePicker's "3/5/2024" for "MM/dd/yyyy", is read as the current
    /// culture reads dates. Text that fits none throws a FormatException to the caller.
    /// </summary>
    public static class DateTimeHelper
    {
        public static DateTime ConvertStringDateToDateTime(string value, string format)
        {
            if (value == null)
            {
                throw new FormatException("No date text to read with layout " + format + ".");
            }
            if (DateTime.TryParseExact(value.Trim(), format, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime result)
                || DateTime.TryParseExact(value.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
                || DateTime.TryParse(value.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            throw new FormatException("\"" + value + "\" is not a date in the layout " + format + ".");
        }

        /// <summary>
        /// Reads value in fromFormat and writes it in toFormat, e.g. "2024-03-05 14:10:00" from
        /// "yyyy-MM-dd HH:mm:ss" to "hh:mm:ss tt" gives "02:10:00 PM". Unreadable text gives
        /// empty text.
        /// </summary>
        public static string ConvertStringDateTimeToString(string value, string fromFormat, string toFormat)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return string.Empty;
                }
                return ConvertStringDateToDateTime(value, fromFormat).ToString(toFormat, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return string.Empty;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Full years from the date of birth to today; a birthday later this year is not yet
        /// counted. A date in the future gives a negative age.
        /// </summary>
        public static int CalculateAge(DateTime dob)
        {
            DateTime today = DateTime.Today;
            int age = today.Year - dob.Year;
            if (dob.Date > today.AddYears(-age))
            {
                age--;
            }
            return age;
        }
    }
}
