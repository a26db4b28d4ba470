using System;
using System.Globalization;

namespace Com.BribeRa.VideoChat.Util
{
    /// <summary>
    /// Short timestamps for lists: the time for today, else the day.
    /// </summary>
    public static class DateUtil
    {
        /// <summary>
        /// The time for a call of today, else its date and time.
        /// </summary>
        public static string FormatRecentCallTimestamp(DateTime timestamp, CultureInfo culture)
        {
            return timestamp.Date == DateTime.Today ? timestamp.ToString("t", culture) : timestamp.ToString("g", culture);
        }

        /// <summary>
        /// The time for a conversation of today, the weekday within the last week, else the date.
        /// </summary>
        public static string FormatConversationTimestamp(DateTime timestamp, CultureInfo culture)
        {
            if (timestamp.Date == DateTime.Today)
                return timestamp.ToString("t", culture);
            if (timestamp.Date > DateTime.Today.AddDays(-7))
                return timestamp.ToString("dddd", culture);
            return timestamp.ToString("d", culture);
        }
    }
}
