/*
 * Sends identifiers, key-value details and exceptions to Debug output, which the compiler drops
 * from builds without the DEBUG symbol.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BribeRa.Mobile.Analytics.Helper
{
    /// <summary>
    /// Writes the web service calls and their failures to the debug log.
    /// </summary>
    public static class AnalyticsHelper
    {
        public static void JustLog(string identifier, Dictionary<string, string> values = null)
        {
            Debug.WriteLine(identifier);
            if (values != null)
            {
                foreach (var item in values)
                {
                    // Writes one line per entry as key:value; a null values dictionary prints only
                    // the identifier.
                    Debug.WriteLine(item.Key + ":" + item.Value);
                }
            }
        }

        public static void Report(string identifier, Exception e)
        {
            Debug.WriteLine(identifier + ": " + e);
        }
    }
}
