// Stand-in for Xamarin.Essentials.Clipboard: the copied text is kept in clipboard.txt of the app-data folder.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        public static Task SetTextAsync(string text) => File.WriteAllTextAsync(AppDataFolder.File("clipboard.txt"), text ?? "");
    }
}
