// Stand-in for the media SDK core's logging: events at levels, handed to each registered provider whose level they reach.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace VALMEBEX.LiveSwitch
{
    /// <summary>
    /// Each call builds one event with the fixed tag and the current UTC time. It hands the event
    /// to a copy of the registered providers, and each provider drops events below its own Level,
    /// which is Debug unless set.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public class LogEvent
    {
        public LogEvent(string tag, LogLevel level, string message, Exception exception)
        {
            Tag = tag;
            Level = level;
            Message = message;
            Exception = exception;
            Timestamp = DateTime.UtcNow;
        }

        public string Tag { get; private set; }
        public LogLevel Level { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }
        public DateTime Timestamp { get; private set; }
    }

    public abstract class LogProvider
    {
        public LogLevel Level { get; set; }

        public void Write(LogEvent logEvent)
        {
            if (logEvent.Level >= Level)
            {
                DoLog(logEvent);
            }
        }

        protected abstract void DoLog(LogEvent logEvent);

        public static string GetPrefixTimestamp(DateTime timestamp)
        {
            return "[" + timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "]";
        }
    }

    public static class Log
    {
        public const string Tag = "VALMEBEX.LiveSwitch";

        private static readonly List<LogProvider> providers = new List<LogProvider>();

        public static void RegisterProvider(LogProvider provider)
        {
            lock (providers)
            {
                providers.Add(provider);
            }
        }

        public static void Debug(string message)
        {
            Write(LogLevel.Debug, message, null);
        }

        public static void Info(string message)
        {
            Write(LogLevel.Info, message, null);
        }

        public static void Warn(string message)
        {
            Write(LogLevel.Warn, message, null);
        }

        public static void Error(string message)
        {
            Write(LogLevel.Error, message, null);
        }

        public static void Error(string message, Exception exception)
        {
            Write(LogLevel.Error, message, exception);
        }

        private static void Write(LogLevel level, string message, Exception exception)
        {
            var logEvent = new LogEvent(Tag, level, message, exception);
            LogProvider[] registered;
            lock (providers)
            {
                registered = providers.ToArray();
            }
            foreach (var provider in registered)
            {
                provider.Write(logEvent);
            }
        }
    }
}
