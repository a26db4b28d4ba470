/*
 * Runs the one example named by the first argument and returns its exit code to the shell.
 */
using System;

namespace Examples
{
    /// <summary>
    /// One short example a library part: dotnet run --project examples -- &lt;part&gt;
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no argument the switch sees an empty string and falls to the default case; each
            // named part returns 0 after its Run, and an unknown or missing name prints usage and
            // returns 1.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "socket":
                    SocketExample.Run();
                    return 0;
                case "pages":
                    PagesExample.Run();
                    return 0;
                case "theme":
                    ThemeExample.Run();
                    return 0;
                case "webservices":
                    WebServicesExample.Run();
                    return 0;
                case "liveswitch":
                    LiveSwitchExample.Run();
                    return 0;
                case "notifications":
                    NotificationsExample.Run();
                    return 0;
                default:
                    Console.WriteLine("usage: dotnet run --project examples -- <part>");
                    return 1;
            }
        }
    }
}
