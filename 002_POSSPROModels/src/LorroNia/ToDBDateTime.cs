/*
 * Turns DateTime values into fixed year-month-day and 24-hour text, and re-parses date or time
 * strings from other layouts into those same layouts. Each method is static and shares no state.
 * Each catches every exception and returns an empty string, so callers see "" both for null or
 * empty input and for text that fails to parse.
 */
namespace LorroNia
{
    /* Converts a DateTime (in a C# program) and formats it appropriately
     * as yyyy-MM-dd (formatted) strings.
     */
    public class ToDBDateTime
    {
        public static string FormatDateAsString(System.DateTime date_time)
        {
            try
            {
                // With the invariant culture, the output uses the Gregorian year and '-'
                // separators whatever the thread's culture is.
                return date_time.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            }

            catch
            {
                return string.Empty;
            }
        }

        public static string FormatDateTimeAsString(System.DateTime date_time, bool use_underscores_as_separators = false)
        {
            try
            {
                if (use_underscores_as_separators)
                {
                    // Quoted words and underscores are copied as written. No culture is passed, so
                    // the current culture is used, for example "DATE_2024_01_05_TIME_14_03_09".
                    return date_time.ToString("'DATE'_yyyy_MM_dd_'TIME'_HH_mm_ss");
                }

                else
                {
                    // An unquoted ':' in a format string is written as the given culture's time
                    // separator.
                    return date_time.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            catch
            {
                return string.Empty;
            }
        }

        public static string FormatTimeAsString(System.DateTime date_time, string outputFormat = "HH:mm:ss")
        {
            try
            {
                // A caller-supplied outputFormat that .NET rejects throws FormatException, which
                // the catch turns into an empty string.
                return date_time.ToString(outputFormat, System.Globalization.CultureInfo.InvariantCulture);
            }

            catch
            {
                return string.Empty;
            }
        }

        public static string FormatStringDashSeperatedAsDateString(string date_time)
        {
            try
            {
                // This check runs before ParseExact, so an empty string never reaches the parse,
                // and neither does null, which would throw.
                if (string.IsNullOrEmpty(date_time))
                {
                    return string.Empty;
                }

                System.Globalization.CultureInfo culture_info = System.Threading.Thread.CurrentThread.CurrentCulture;
                // The text must match exactly, with no extra spaces or time part; any mismatch
                // throws and falls into the catch.
                System.DateTime result = System.DateTime.ParseExact(date_time, "yyyy-MM-dd", culture_info);

                return result.ToString("yyyy-MM-dd");
            }

            catch
            {
                return string.Empty;
            }
        }

        public static string FormatStringAsTimeString(string date_time)
        {
            try
            {
                if (string.IsNullOrEmpty(date_time))
                {
                    return string.Empty;
                }

                System.Globalization.CultureInfo culture_info = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.DateTime result = new System.DateTime();

                // The earlier empty check keeps Length - 1 at zero or more. The test is
                // case-sensitive, so "pm" takes the 24-hour branch, fails to parse and yields "".
                if (date_time.Substring(date_time.Length - 1) == "M")
                {
                    result = System.DateTime.ParseExact(date_time, UIDateTime.TimeFormat, culture_info); // 12 hr time
                }

                else
                {
                    // With the current culture, ':' must match that culture's time separator, for
                    // example "14:30:00".
                    result = System.DateTime.ParseExact(date_time, "HH:mm:ss", culture_info); // 24 hr time
                }

                // Both branches produce the same 24-hour form, so "02:30:00 PM" and "14:30:00"
                // give the same result.
                return result.ToString("HH:mm:ss");
            }

            catch
            {
                return string.Empty;
            }
        }

        public static string FormatStringDateTimeAsDateTimeString(string date_time, string date_format_found_in_string = "MM/dd/yyyy hh:mm:ss tt")
        {
            try
            {
                if (string.IsNullOrEmpty(date_time))
                {
                    return string.Empty;
                }

                System.Globalization.CultureInfo culture_info = System.Threading.Thread.CurrentThread.CurrentCulture;
                // Under the default format, "tt" needs an AM/PM designator of the current culture,
                // and "hh" with "PM" maps hour 02 to 14 in the output.
                System.DateTime date_result = System.DateTime.ParseExact(date_time, date_format_found_in_string, culture_info);

                // yyyy-MM-dd HH:mm:ss
                return date_result.ToString("yyyy'-'MM'-'dd HH:mm:ss");
            }

            catch
            {
                return string.Empty;
            }
        }

        public static string FormatStringDateAsDateString(string date_time, string date_format_found_in_string = UIDateTime.DateFormat)
        {
            try
            {
                if (string.IsNullOrEmpty(date_time))
                {
                    return string.Empty;
                }

                System.Globalization.CultureInfo culture_info = System.Threading.Thread.CurrentThread.CurrentCulture;
                // The default layout is whatever UIDateTime.DateFormat holds. A caller passing
                // another format must match the input exactly.
                System.DateTime date_result = System.DateTime.ParseExact(date_time, date_format_found_in_string, culture_info);

                // yyyy-MM-dd
                return date_result.ToString("yyyy'-'MM'-'dd");
            }

            catch
            {
                return string.Empty;
            }
        }
    }
}
