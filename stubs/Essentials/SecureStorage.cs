// Stand-in for Xamarin.Essentials.SecureStorage: values kept in secure_storage.json of the app-data folder (not encrypted), so a restart keeps them.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly JsonFileStore store = new JsonFileStore("secure_storage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(store.TryGet(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => store.Remove(key);

        public static void RemoveAll() => store.Clear();
    }
}
