// Stand-in for Xamarin.Essentials.AppInfo: the version of the program that runs (its entry assembly).
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static Version Version => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

        public static string VersionString => Version.ToString(3);

        public static string BuildString => Version.Build.ToString();
    }
}
