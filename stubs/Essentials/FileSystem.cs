// Stand-in for Xamarin.Essentials' FileSystem: the app-data folder, where the host keeps the app's database.
namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => AppDataFolder.Path;
    }
}
