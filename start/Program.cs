using Com.BribeRa.VideoChat;
using Xamarin.Forms.TextScreen;

namespace Start
{
    /// <summary>
    /// Starts the app on the text screen: dotnet run --project start [-- room-hash-from-a-link]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Platform.Init();
            Screen.Start(() => new VideoChatApp(args.Length > 0 ? args[0] : null));
            Screen.RunConsole();
        }
    }
}
