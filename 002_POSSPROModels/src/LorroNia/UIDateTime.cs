using System;
using System.Globalization;

namespace LorroNia
{
    /* Formats dates and times for the screen, receipts and reports: dates as MM/dd/yyyy and times
     * as hh:mm:ss AM/PM, the forms ToDBDateTime reads back (its FormatStringDateAsDateString and
     * FormatStringAsTimeString). Database values (yyyy-MM-dd, HH:mm:ss) are turned into these.
     */
    public static class UIDateTime
    {
        public const string DateFormat = "MM/dd/yyyy";
        public const string TimeFormat = "hh:mm:ss tt";

        /// <summary>
        /// All methods in this class return empty text instead of throwing.
        /// </summary>
        public static string FormatDateAsString(DateTime date_time)
        {
            try
            {
                return date_time.ToString(DateFormat, CultureInfo.CurrentCulture);
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string FormatTimeAsString(DateTime date_time)
        {
            try
            {
                return date_time.ToString(TimeFormat, CultureInfo.CurrentCulture);
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string FormatDateAndTimeAsString(DateTime date_time)
        {
            try
            {
                return date_time.ToString(DateFormat + " " + TimeFormat, CultureInfo.CurrentCulture);
            }
            catch
            {
                return string.Empty;
            }
        }

        private static bool TryParse(string value, string format, out DateTime result)
        {
            return DateTime.TryParseExact(value.Trim(), format, CultureInfo.CurrentCulture, DateTimeStyles.None, out result)
                || DateTime.TryParseExact(value.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        }

        /// <summary>
        /// A stored date (yyyy-MM-dd unless another layout is given) as MM/dd/yyyy. A stored
        /// date-time such as "2024-03-05 14:10:00" gives its date part.
        /// </summary>
        public static string FormatStringDashSeperatedAsDateString(string date_time, string date_format_found_in_string = "yyyy-MM-dd")
        {
            try
            {
                if (string.IsNullOrWhiteSpace(date_time))
                {
                    return string.Empty;
                }
                if (TryParse(date_time, date_format_found_in_string, out DateTime result)
                    || (date_time.Trim().Length > 10 && TryParse(date_time.Trim().Substring(0, 10), "yyyy-MM-dd", out result)))
                {
                    return FormatDateAsString(result);
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A stored time (24-hour HH:mm:ss, or already 12-hour with AM/PM) as hh:mm:ss AM/PM.
        /// </summary>
        public static string FormatStringAsTimeString(string date_time)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(date_time))
                {
                    return string.Empty;
                }
                if (TryParse(date_time, "HH:mm:ss", out DateTime result) || TryParse(date_time, "H:mm:ss", out result)
                    || TryParse(date_time, TimeFormat, out result) || TryParse(date_time, "HH:mm", out result))
                {
                    return FormatTimeAsString(result);
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A date-time held as text in the given layout, as MM/dd/yyyy hh:mm:ss AM/PM.
        /// </summary>
        public static string FormatStringDateTimeAsDateTimeString(string date_time, string date_format_found_in_string = "yyyy-MM-dd HH:mm:ss")
        {
            try
            {
                if (string.IsNullOrWhiteSpace(date_time))
                {
                    return string.Empty;
                }
                return TryParse(date_time, date_format_found_in_string, out DateTime result) ? FormatDateAndTimeAsString(result) : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
