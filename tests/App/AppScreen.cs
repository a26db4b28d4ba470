using System;
using System.IO;
using System.Threading;
using Com.BribeRa.VideoChat;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// Starts the app as start/ does, against the backend replacement, with its own app-data folder, and types as a person would.
    /// </summary>
    public static class AppScreen
    {
        public static string NewAppData() => Path.Combine(Path.GetTempPath(), "videochat-" + Guid.NewGuid().ToString("N"));

        public static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 6);

        private static string appData;

        public static void Start(string appData, string linkHash = null)
        {
            AppScreen.appData = appData;
            Environment.SetEnvironmentVariable("VC_SERVICES", Backend.Url);
            Environment.SetEnvironmentVariable("VC_APPDATA", appData);
            if (Screen.App is VideoChatApp)
            {
                TextPlatform.MainThread.Invoke(() =>
                {
                    VideoChatApp.SocketServer.Disconnect();
                    return true;
                });
                // Events in flight on the old app's socket end before the next app takes its place.
                Thread.Sleep(500);
            }
            global::Start.Platform.Init();
            Screen.Start(() => new VideoChatApp(linkHash));
        }

        public static void LogIn(string username, string password = "secret1")
        {
            Screen.WaitFor("Log in");
            Do("type Username " + username);
            Do("type Password " + password);
            Do("tap Log in");
            // Now and then the socket client's connect stalls (see Backend.SocketConnectSeconds): the app then starts again
            // on its kept session, as a person would restart it.
            if (!Backend.Until(() => VideoChatApp.SocketServer.IsConnected(), Backend.SocketConnectSeconds))
            {
                Start(appData);
                Assert.True(Backend.Until(() => VideoChatApp.SocketServer.IsConnected(), Backend.SocketConnectSeconds));
            }
        }

        /// <summary>Runs a typed line and fails when the screen has nothing that answers to it.</summary>
        public static void Do(string line)
        {
            var reply = Screen.Do(line);
            if (!string.IsNullOrEmpty(reply))
            {
                throw new InvalidOperationException(reply + "\n" + Screen.Render());
            }
        }
    }
}
