// Stand-in for Xamarin.Essentials' platform part: the one app-data folder (environment variable VC_APPDATA, else VideoChat under the user's local app data) and its JSON files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    static class AppDataFolder
    {
        public static string Path
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("VC_APPDATA");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "VideoChat");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string File(string name) => System.IO.Path.Combine(Path, name);
    }

    /// <summary>
    /// String values by key, kept in one JSON file of the app-data folder and written on every change.
    /// </summary>
    class JsonFileStore
    {
        readonly string fileName;
        readonly object locker = new object();

        public JsonFileStore(string fileName)
        {
            this.fileName = fileName;
        }

        Dictionary<string, string> Read()
        {
            var file = AppDataFolder.File(fileName);
            if (!System.IO.File.Exists(file))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(file)) ?? new Dictionary<string, string>();
        }

        void Write(Dictionary<string, string> values)
        {
            System.IO.File.WriteAllText(AppDataFolder.File(fileName), JsonSerializer.Serialize(values));
        }

        public bool TryGet(string key, out string value)
        {
            lock (locker)
                return Read().TryGetValue(key, out value);
        }

        public void Set(string key, string value)
        {
            lock (locker)
            {
                var values = Read();
                // A null value removes the key, also for SecureStorage.SetAsync, which
                // Xamarin.Essentials makes throw ArgumentNullException on a null value.
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Write(values);
            }
        }

        public bool Remove(string key)
        {
            lock (locker)
            {
                var values = Read();
                var removed = values.Remove(key);
                Write(values);
                return removed;
            }
        }

        public void Clear()
        {
            lock (locker)
                Write(new Dictionary<string, string>());
        }
    }
}
