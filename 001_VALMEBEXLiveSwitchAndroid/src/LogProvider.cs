/*
 * Writes log events to Android's logcat with a timestamp prefix, mapping each level to the
 * matching Log method; long messages are split into lines first.
 */
using System;
using Android.Util;

namespace VALMEBEX.LiveSwitch.Android
{
    public class LogProvider : VALMEBEX.LiveSwitch.LogProvider
    {
        /// <summary>
        /// Warn is the level used when none is given.
        /// </summary>
        public LogProvider() : this(LogLevel.Warn){}

        public LogProvider(LogLevel level)
        {
            Level = level;
        }

        protected override void DoLog(LogEvent logEvent)
        {
            string[] messages;
            // Messages over 2000 characters are split on CRLF with empty lines dropped, and each
            // line is logged separately with its own timestamp; shorter messages go out whole,
            // line breaks included.
            if (logEvent.Message.Length > 2000)
            {
                messages = logEvent.Message.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                messages = new string[] { logEvent.Message };
            }

            foreach (var message in messages)
            {
                var logMessage = String.Format("{0} {1}", VALMEBEX.LiveSwitch.LogProvider.GetPrefixTimestamp(logEvent.Timestamp), message);
                // Braces are doubled so the text is read literally where the call treats it as a
                // format string.
                var logFormat = logMessage.Replace("{", "{{").Replace("}", "}}");
                if (logEvent.Level == LogLevel.Debug)
                {
                    global::Android.Util.Log.Debug(logEvent.Tag, logFormat, logEvent.Exception);
                }
                else if (logEvent.Level == LogLevel.Info)
                {
                    global::Android.Util.Log.Info(logEvent.Tag, logFormat, logEvent.Exception);
                }
                else if (logEvent.Level == LogLevel.Warn)
                {
                    global::Android.Util.Log.Warn(logEvent.Tag, logFormat, logEvent.Exception);
                }
                else if (logEvent.Level == LogLevel.Error || logEvent.Level == LogLevel.Fatal)
                {
                    global::Android.Util.Log.Error(logEvent.Tag, logFormat, logEvent.Exception);
                }
                else
                {
                    // Any level not matched above goes to verbose; Fatal shares the error branch.
                    global::Android.Util.Log.Verbose(logEvent.Tag, logFormat, logEvent.Exception);
                }
            }
        }
    }
}
