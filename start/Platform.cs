using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Com.BribeRa.Mobile.Toasts;
using Com.BribeRa.VideoChat.Services;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.TextScreen;

namespace Start
{
    /// <summary>
    /// The host's part for the app on this machine: the platform services the app asks DependencyService for.
    /// </summary>
    public static class Platform
    {
        public static void Init()
        {
            TextPlatform.Init();
            DependencyService.Register<IDatabase, Database>();
            DependencyService.Register<ILocalizeService, LocalizeService>();
            DependencyService.Register<IToastNotificator, ToastNotificator>();
            DependencyService.Register<IVideoChatNotifier, VideoChatNotifier>();
            DependencyService.Register<IWindowFlagsService, WindowFlagsService>();
        }

        /// <summary>The app's tables in one SQLite file of the app-data folder.</summary>
        private class Database : IDatabase
        {
            public SQLiteConnection GetConnection() => new SQLiteConnection(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "videochat.db3"));
        }

        private class LocalizeService : ILocalizeService
        {
            public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;
        }

        private class ToastNotificator : IToastNotificator
        {
            public Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration) => Screen.Toast(title, description, duration);
        }

        private class VideoChatNotifier : IVideoChatNotifier
        {
            public void PlayRingtone() => Screen.Print("(ringtone plays)");

            public void StopRingtone() => Screen.Print("(ringtone stops)");
        }

        private class WindowFlagsService : IWindowFlagsService
        {
            public void FullScreen() => Screen.Print("(full screen)");

            public void RestoreNavigation() => Screen.Print("(navigation bar back)");
        }
    }
}
