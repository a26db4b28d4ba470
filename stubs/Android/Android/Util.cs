// Stand-in for android.util.Log: each line written is kept in Lines as logcat shows it, priority letter and tag first.
using System.Collections.Generic;

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Lines stay only in this list and are never written to logcat or the console.
        /// </summary>
        private static readonly List<string> lines = new List<string>();

        public static string[] Lines
        {
            get
            {
                lock (lines)
                {
                    return lines.ToArray();
                }
            }
        }

        public static void Verbose(string tag, string format, params object[] args)
        {
            Write("V", tag, format, args);
        }

        public static void Debug(string tag, string format, params object[] args)
        {
            Write("D", tag, format, args);
        }

        public static void Debug(string tag, string msg)
        {
            Write("D", tag, "{0}", new object[] { msg });
        }

        public static void Info(string tag, string format, params object[] args)
        {
            Write("I", tag, format, args);
        }

        public static void Warn(string tag, string format, params object[] args)
        {
            Write("W", tag, format, args);
        }

        public static void Error(string tag, string format, params object[] args)
        {
            Write("E", tag, format, args);
        }

        private static void Write(string priority, string tag, string format, object[] args)
        {
            var line = priority + "/" + tag + ": " + string.Format(format, args);
            lock (lines)
            {
                lines.Add(line);
            }
        }
    }
}
