/*
 * Registers the host-side implementations of the app's platform services with DependencyService,
 * after TextPlatform.Init has set up the text screen. Most services print to the text screen
 * instead of using a device. The video pair share state: OpenTokService keeps the current session
 * in a static property, and VideoLayoutService wires each local streamer to publish and unpublish
 * on that session. Init has to run before the app resolves any of these services.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using Com.BribeRa.Mobile.Toasts;
using Com.BribeRa.VideoChat.Controls;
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
            // Register only records the implementation type, so nothing is constructed until the
            // app asks for the interface.
            DependencyService.Register<IDatabase, Database>();
            DependencyService.Register<ILocalizeService, LocalizeService>();
            DependencyService.Register<IToastNotificator, ToastNotificator>();
            DependencyService.Register<IVideoChatNotifier, VideoChatNotifier>();
            DependencyService.Register<IWindowFlagsService, WindowFlagsService>();
            DependencyService.Register<IOpenTokService, OpenTokService>();
            DependencyService.Register<IVideoLayoutService, VideoLayoutService>();
        }

        /// <summary>The app's tables in one SQLite file of the app-data folder.</summary>
        private class Database : IDatabase
        {
            /// <summary>
            /// Each call opens a new connection to the same videochat.db3 file in the app-data
            /// folder.
            /// </summary>
            public SQLiteConnection GetConnection() => new SQLiteConnection(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "videochat.db3"));
        }

        private class LocalizeService : ILocalizeService
        {
            public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;
        }

        private class ToastNotificator : IToastNotificator
        {
            /// <summary>
            /// Hands the toast to the text screen and returns its task; the type argument is not
            /// passed on.
            /// </summary>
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

        /// <summary>The call's session over the video SDK stand-in: the others' streams come and go as "add.stream" and "remove.stream".</summary>
        private class OpenTokService : IOpenTokService
        {
            /// <summary>
            /// Static so that VideoLayoutService's streamer actions reach the session created here.
            /// </summary>
            public static OpenTok.Session Session { get; private set; }

            public Task<bool> CreateSession(string sessionId, string token)
            {
                // Disconnects any earlier session before replacing it, so only one session is
                // connected at a time.
                Session?.Disconnect();
                Session = new OpenTok.Session(sessionId);
                // Stream events are moved onto the main thread and broadcast through
                // MessagingCenter as "add.stream" and "remove.stream" with the stream name, sent
                // from this service.
                Session.StreamReceived += (sender, streamName) => Device.BeginInvokeOnMainThread(() => MessagingCenter.Send<IOpenTokService, string>(this, "add.stream", streamName));
                Session.StreamDropped += (sender, streamName) => Device.BeginInvokeOnMainThread(() => MessagingCenter.Send<IOpenTokService, string>(this, "remove.stream", streamName));
                // The connect runs synchronously and its result is wrapped in an already completed
                // task.
                return Task.FromResult(Session.Connect(token));
            }

            public void MixAudio() => Screen.Print("(audio mixed with other apps)");

            public void Disconnect(string roomId)
            {
                // Clearing Session turns the null-conditional calls here and in StopAction into
                // no-ops until a new session is created.
                Session?.Disconnect();
                Session = null;
            }
        }

        /// <summary>The local streamer in a corner, the remote players side by side over the call page; what each does is printed.</summary>
        private class VideoLayoutService : IVideoLayoutService
        {
            /// <summary>
            /// Set by SetupLayoutManager; the other methods add to and arrange its children, so
            /// that call has to come first.
            /// </summary>
            private AbsoluteLayout container;

            public void SetupLayoutManager(AbsoluteLayout container) => this.container = container;

            public void SetLocalVideo(OpenTokStreamer streamer)
            {
                streamer.StartAction = () =>
                {
                    // Publishing uses the session from CreateSession, so StartAction needs that
                    // session to exist when it runs.
                    OpenTokService.Session.Publish(streamer.RoomId);
                    Screen.Print($"(publishing {streamer.RoomId}{(streamer.AudioOnly ? ", audio only" : "")})");
                };
                streamer.StopAction = () => OpenTokService.Session?.Unpublish(streamer.RoomId);
                streamer.ToggleAudioAction = muted => Screen.Print(muted ? "(microphone off)" : "(microphone on)");
                streamer.ToggleVideoAction = paused => Screen.Print(paused ? "(camera off)" : "(camera on)");
                streamer.SpeakerPhoneAction = speaker => Screen.Print(speaker ? "(speaker on)" : "(speaker off)");
                // With all flags proportional, x and y of 0.95 place the 30% by 30% streamer
                // almost fully into the bottom-right corner.
                container.Children.Add(streamer, new Rectangle(0.95, 0.95, 0.3, 0.3), AbsoluteLayoutFlags.All);
            }

            public void AddRemoteVideo(string name, OpenTokPlayer player)
            {
                player.InitAction = () => Screen.Print($"(receiving {name})");
                player.ReleaseAction = () => Screen.Print($"({name} gone)");
                // Inserting at index 0 puts the player before the streamer in child order, so the
                // streamer is drawn over the players.
                container.Children.Insert(0, player);
                Arrange();
            }

            public void RemoveRemoteVideo(string name)
            {
                // ToList takes the matches first, so removing children does not change the
                // collection being enumerated.
                foreach (var player in container.Children.OfType<OpenTokPlayer>().Where(p => p.RoomId == name).ToList())
                {
                    player.Release();
                    container.Children.Remove(player);
                }
                Arrange();
            }

            private void Arrange()
            {
                var players = container.Children.OfType<OpenTokPlayer>().ToList();
                for (var i = 0; i < players.Count; i++)
                {
                    AbsoluteLayout.SetLayoutFlags(players[i], AbsoluteLayoutFlags.All);
                    // Proportional x of i/(n-1) with width 1/n tiles the players edge to edge: for
                    // three players x is 0, 0.5 and 1, and x 0.5 with width 1/3 puts the left edge
                    // at (1 - 1/3) × 0.5 = 1/3. A single player gets x 0 and full width, which
                    // avoids dividing by zero.
                    AbsoluteLayout.SetLayoutBounds(players[i], new Rectangle(players.Count == 1 ? 0 : (double)i / (players.Count - 1), 0, 1.0 / players.Count, 1));
                }
            }
        }
    }
}
