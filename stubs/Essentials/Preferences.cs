// Stand-in for Xamarin.Essentials.Preferences: values kept in preferences.json of the app-data folder, so a restart keeps them.
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly JsonFileStore store = new JsonFileStore("preferences.json");

        public static bool ContainsKey(string key) => store.TryGet(key, out _);

        public static string Get(string key, string defaultValue) => store.TryGet(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) => store.TryGet(key, out var value) ? bool.Parse(value) : defaultValue;

        public static int Get(string key, int defaultValue) => store.TryGet(key, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static void Set(string key, string value) => store.Set(key, value);

        public static void Set(string key, bool value) => store.Set(key, value.ToString());

        public static void Set(string key, int value) => store.Set(key, value.ToString(CultureInfo.InvariantCulture));
    }
}
