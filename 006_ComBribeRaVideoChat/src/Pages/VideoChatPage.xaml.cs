/*
 * Runs a full-screen video call page, with the streamer kept in the shared static
 * VideoChatApp.Streamer. The constructor hides the navigation and status chrome, builds the view
 * model, and wires view-model events and ControlView events. It then subscribes to stream messages
 * and starts the call: at once on iOS, and on Android in the first OnAppearing. InitCall gets a
 * token, starts the local streamer and, for direct calls, arms a one-shot timer that abandons the
 * call if no remote stream has arrived. Leave, a CallKit end and the timeout each stop the
 * streamer, disconnect, restore the chrome and pop the page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.NavigationPage;

using BribeRa.Mobile.Pages;

using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Controls;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Services;
using Com.BribeRa.VideoChat.Shared.Views;
using Com.BribeRa.VideoChat.ViewModels;
using Plugin.Messaging;
using Com.BribeRa.VideoChat.Extensions;

namespace Com.BribeRa.VideoChat.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoChatPage : BaseContentPage
    {
        /// <summary>
        /// Owns room state and raises the mute, pause and member events handled below; it is also
        /// the page's BindingContext.
        /// </summary>
        VideoChatPageViewModel ViewModel;
        /// <summary>
        /// Set only for direct calls once the local stream starts. It is set back to null after it
        /// fires or is cancelled, so Leave and CallkitCallEnded can test it for null.
        /// </summary>
        Timer ConnectionTimer;
        /// <summary>
        /// Holds the last members page pushed, so MembersRefreshed can update its list; stays null
        /// until the members button is first used.
        /// </summary>
        VideoChatMembersPage membersPage;
        /// <summary>
        /// 30000 ms, so an unanswered direct call is dropped after 30 seconds.
        /// </summary>
        int CallTimeoutInMillis = 30000;
        /// <summary>
        /// Set by InitCall, so a later OnAppearing on Android, such as one after a modal page
        /// closes, does not subscribe and start the call again.
        /// </summary>
        bool initialized = false;
        /// <summary>
        /// Set by Leave so that CallkitCallEnded does nothing while or after the page tears itself
        /// down.
        /// </summary>
        bool bypassCallkit = false;

        public VideoChatPage(VideoChatRoom room, bool directCall, string directCallName) : base(LargeTitleDisplayMode.Never, StatusBarHiddenMode.True, UIStatusBarAnimation.Slide, false)
        {
            InitializeComponent();

            // Track Page View in App Center    
            AnalyticsHelper.SetScreenName(GetType().Name, $"{GetType()?.ToString()}.cs");

            // Hide Navigation Bar
            SetHasNavigationBar(this, false);

            // Set FullScreen mode
            DependencyService.Get<IWindowFlagsService>()?.FullScreen();

            // Set ViewModel
            ViewModel = new VideoChatPageViewModel(room, directCall, directCallName);

            // Set Control events
            ViewModel.MuteReceived += (sender, e) =>
            {
                // View-model events are marshalled to the main thread before they touch the
                // streamer and the control.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Flips the streamer's current flag: for example Muted false gives state true,
                    // and the same value goes to the streamer and the control so the two stay in
                    // step.
                    var state = !VideoChatApp.Streamer.Muted;
                    VideoChatApp.Streamer.ToggleAudio(state);
                    ControlView.Muted(state);
                });
            };

			ViewModel.PauseReceived += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					var state = !VideoChatApp.Streamer.Paused;
					VideoChatApp.Streamer.ToggleVideo(state);
					ControlView.Paused(state);
				});
			};

			ViewModel.MuteAllReceived += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
                    // Mute-all always forces the muted state (true) instead of flipping it.
                    VideoChatApp.Streamer.ToggleAudio(true);
					ControlView.Muted(true);
				});
			};

			ViewModel.PauseAllReceived += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					VideoChatApp.Streamer.ToggleVideo(true);

					ControlView.Paused(true);
				});
			};

			ViewModel.MembersRefreshed += (sender, e) =>
			{
				// Does nothing until the members page has been opened once.
				membersPage?.RefreshList(ViewModel.Room.Members);
			};

			BindingContext = ViewModel;

            // Binds the layout manager before any video is added, because setupLocalStream and
            // AddRemoteVideoControl both go through this same service.
            DependencyService.Get<IVideoLayoutService>().SetupLayoutManager(VideoContainer);

            setupControls();

            if (Device.RuntimePlatform == "iOS") 
            {
                DependencyService.Get<IOpenTokService>().MixAudio();

                // The subscriptions come before InitCall so that stream messages raised once the
                // call connects reach this page.
                MessagingCenter.Subscribe<IOpenTokService, string>(this, "add.stream", AddRemoteVideoControl);
                MessagingCenter.Subscribe<IOpenTokService, string>(this, "remove.stream", RemoveRemoteVideoControl);
                MessagingCenter.Subscribe<IOpenTokService>(this, "callkit.call.ended", CallkitCallEnded);
                InitCall();
            }
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Android starts the call here rather than in the constructor; the initialized flag
            // limits this to the first appearance.
            if (Device.RuntimePlatform.Equals("Android") && !initialized)
            {
                MessagingCenter.Subscribe<IOpenTokService, string>(this, "add.stream", AddRemoteVideoControl);
                MessagingCenter.Subscribe<IOpenTokService, string>(this, "remove.stream", RemoveRemoteVideoControl);
                MessagingCenter.Subscribe<IOpenTokService>(this, "callkit.call.ended", CallkitCallEnded);
                InitCall();
            }
        }

        private async void InitCall() 
        {
            initialized = true;
            // The timer is armed only when the token request succeeded and the call is direct.
            // RefreshRoomMembers is not awaited here.
            if(await setupLocalStream() && ViewModel.DirectCall)
            {
				// Due time 30000 and period Infinite make this a one-shot callback, and it runs
				// off the main thread.
				ConnectionTimer = new Timer(_ => TimerCallback(), null, CallTimeoutInMillis, Timeout.Infinite);
                ViewModel.RefreshRoomMembers();
            }
        }

		private void TimerCallback()
		{
			// Stops any further firing. ShowCalling is cleared by AddRemoteVideoControl, so the
			// call is only abandoned if no remote stream arrived within the timeout.
			ConnectionTimer?.Change(Timeout.Infinite, Timeout.Infinite);
			if (ViewModel.ShowCalling)
			{
				// Teardown and navigation touch UI and native views, so they are posted to the
				// main thread.
				Device.BeginInvokeOnMainThread(() => {
					VideoChatApp.Message(String.Format(AppResources.CalleeUnavailable, ViewModel.DirectCallName));

					VideoChatApp.ChatActive = false;
					unsubscribe();
                    VideoChatApp.Streamer.Stop();
                    DependencyService.Get<IOpenTokService>().Disconnect(ViewModel.Room.Id);

					SetHasNavigationBar(this, true);
					RestoreStatusBar();
					DependencyService.Get<IWindowFlagsService>()?.RestoreNavigation();
					Navigation.PopAsync();
				});
			}

			ConnectionTimer = null;
		}

		private void setupControls()
		{
			// Only the room owner gets the mute-all control.
			ControlView.AllowMuteAll = ViewModel.Room.IsOwner;
			ControlView.AudioOnlyCall = ViewModel.AudioOnlyCall;
			ControlView.RoomId = ViewModel.Room.Id;

            ControlView.ShowCallMembers += async (object sender, EventArgs e) =>
            {
                // No page is pushed when the member list is null or empty.
                if (ViewModel.Room.Members != null && ViewModel.Room.Members.Count > 0)
                {
                    membersPage = new VideoChatMembersPage(ViewModel.Room.OwnerId, ViewModel.Room.Members);
                    await Navigation.PushModalAsync(membersPage);
                }
            };

            ControlView.ToggleMute += (object sender, StateEventArgs e) =>
            {
                // A local toggle changes the streamer first, then tells the view model using the
                // current user's id.
                VideoChatApp.Streamer.ToggleAudio(e.State);
                ViewModel.MuteUser(VideoChatApp.VcUser.Id);
            };
   
			ControlView.TogglePause += (object sender, StateEventArgs e) =>
			{
				VideoChatApp.Streamer.ToggleVideo(e.State);
				ViewModel.PauseUser(VideoChatApp.VcUser.Id);
			};

			ControlView.ToggleSpeakerPhone += (object sender, StateEventArgs e) =>
			{
                VideoChatApp.Streamer.UseSpeakerPhone(e.State);
			};

            ControlView.ToggleMuteAll += async (object sender, EventArgs e) =>
            {
                ViewModel.MuteAll();

                // The MuteAll element serves as the banner for both mute-all and pause-all; each
                // shows it with its own label for 2 seconds.
                MuteAll.IsVisible = MuteAllLabel.IsVisible = true;
                await Task.Delay(2000);
                MuteAll.IsVisible = MuteAllLabel.IsVisible = false;
            };

            ControlView.TogglePauseAll += async (object sender, EventArgs e) =>
            {
				ViewModel.PauseAll();

				MuteAll.IsVisible = PauseAllLabel.IsVisible = true;
				await Task.Delay(2000);
				MuteAll.IsVisible = PauseAllLabel.IsVisible = false;
			};

			ControlView.ToggleParticipants += async (senderf, ef) =>
			{
				// Members are refreshed first so the participants page is built from the current
				// list.
				await ViewModel.RefreshRoomMembers();
				var participantsPage = new VideoChatParticipantsPage(ViewModel.Room);

				participantsPage.MuteParticipant += (object sender, VideoChatMember e) =>
				{
					ViewModel.MuteUser(e.User.Id);
				};

				participantsPage.PauseParticipant += (object sender, VideoChatMember e) =>
				{
					ViewModel.PauseUser(e.User.Id);
				};

				participantsPage.RemoveParticipant += (object sender, VideoChatMember e) =>
				{
					ViewModel.RemoveUser(e.User.Id);
				};

				participantsPage.BlockParticipant += (object sender, VideoChatMember e) =>
				{
					ViewModel.BanUser(e.User.Id);
				};

				participantsPage.PauseAll += (object sender, EventArgs e) =>
				{
					ViewModel.PauseAll();
				};

				participantsPage.MuteAll += (object sender, EventArgs e) =>
				{
					ViewModel.MuteAll();
				};

				participantsPage.UnpauseAll += (object sender, EventArgs e) =>
				{
					
				};

				participantsPage.UnmuteAll += (object sender, EventArgs e) =>
				{
					
				};

				await Navigation.PushModalAsync(participantsPage);
			};

			ControlView.Leave += async (object obj, LeaveRoomEventArgs e) =>
			{
                // Dropping the CallKit subscription and setting bypassCallkit before teardown stop
                // CallkitCallEnded from running a second teardown and pop.
                MessagingCenter.Unsubscribe<IOpenTokService>(this, "callkit.call.ended");
                bypassCallkit = true;

                // A pending direct-call timer is cancelled so it cannot fire after the page has
                // left.
                if (ConnectionTimer != null)
                {
                    ConnectionTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    ConnectionTimer = null;
                }

				VideoChatApp.ChatActive = false;
				unsubscribe();
                VideoChatApp.Streamer.Stop();
                DependencyService.Get<IOpenTokService>().Disconnect(ViewModel.Room.Id);

				SetHasNavigationBar(this, true);
				RestoreStatusBar();
				DependencyService.Get<IWindowFlagsService>()?.RestoreNavigation();
				await Navigation.PopAsync();

				// The removal message is shown only after the page has been popped.
				if (e.Removed)
				{
					VideoChatApp.Message(AppResources.RemovedFromVideoChat);
				}
			};
        }

        private async void CallkitCallEnded(object sender)
        {
            // Runs the same teardown as Leave unless Leave has already begun it.
            if(!bypassCallkit)
            {
                AnalyticsHelper.JustLog("CallkitCallEnded");

                if (ConnectionTimer != null)
                {
                    ConnectionTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    ConnectionTimer = null;
                }

                VideoChatApp.ChatActive = false;
                unsubscribe();
                VideoChatApp.Streamer.Stop();
                DependencyService.Get<IOpenTokService>().Disconnect(ViewModel.Room.Id);

                SetHasNavigationBar(this, true);
                RestoreStatusBar();
                DependencyService.Get<IWindowFlagsService>()?.RestoreNavigation();
                await Navigation.PopAsync();
            }
        }

        private async Task<bool> setupLocalStream()
        {
            // On success a new streamer replaces VideoChatApp.Streamer; the method returns the
            // token result so InitCall knows whether to arm the timer.
            var result = await ViewModel.GetOpenTokToken();

            if (result)
            {
                VideoChatApp.Streamer = new OpenTokStreamer();
                // The stream id joins room and user ids, for example room "42" and user "7" give
                // "42-7".
                VideoChatApp.Streamer.RoomId = ViewModel.Room.Id + "-" + ViewModel.VcUser.Id;
                VideoChatApp.Streamer.AudioOnly = ViewModel.Room.AudioOnly;
                // The speaker is on for video rooms and off for audio-only rooms.
                VideoChatApp.Streamer.Speaker = !ViewModel.Room.AudioOnly;

                DependencyService.Get<IVideoLayoutService>().SetLocalVideo(VideoChatApp.Streamer);

                // Start is posted to the main thread after the layout service has been handed the
                // streamer.
                Device.BeginInvokeOnMainThread(() =>
                {
                    VideoChatApp.Streamer.Start();
                });
            }
            else
            {
                // On failure no streamer was created, so this path skips Stop and Disconnect. It
                // only unsubscribes, restores the chrome and pops.
                VideoChatApp.ChatActive = false;
                unsubscribe();

                SetHasNavigationBar(this, true);
                RestoreStatusBar();
                DependencyService.Get<IWindowFlagsService>()?.RestoreNavigation();
                await Navigation.PopAsync();
            }
            return result;
        }

        void OnSwitchCameraDoubleTapped(object sender, EventArgs args)
        {
            // Double-tap camera switching is ignored on audio-only calls.
            if (!ViewModel.AudioOnlyCall)
            {
                VideoChatApp.Streamer.SwitchCamera();
            }  
        }

        void AddRemoteVideoControl(object sender, string streamName)
        {
            AnalyticsHelper.JustLog("AddRemoteVideoControl");

            try
            {
				var player = new OpenTokPlayer();
				// The stream name is both the player's id and the key the layout service uses, so
				// the same name must later reach RemoveRemoteVideoControl.
				player.RoomId = streamName;
				player.AudioOnly = ViewModel.Room.AudioOnly;
                
                // Clearing ShowCalling marks the call as answered, so TimerCallback will not end
                // it.
                ViewModel.ShowCalling = false;

				DependencyService.Get<IVideoLayoutService>().AddRemoteVideo(streamName, player);

				// Init runs on the main thread after the player is registered with the layout.
				Device.BeginInvokeOnMainThread(() => {
					player.Init();
				});

				ViewModel.RefreshRoomMembers();
            }
            catch(Exception ex)
            {
                // The error is logged rather than rethrown, because this runs as a MessagingCenter
                // callback.
                AnalyticsHelper.Report("Could not add remote video control.",ex);
            }
        }

        void RemoveRemoteVideoControl(object sender, string streamName)
        {
            AnalyticsHelper.JustLog("RemoveRemoteVideoControl");
            try
            {
                // Removes the view keyed by the same stream name used when it was added.
                DependencyService.Get<IVideoLayoutService>().RemoveRemoteVideo(streamName);
				ViewModel.RefreshRoomMembers();
            }
            catch(Exception ex)
            {
                AnalyticsHelper.Report("Could not remove remote video control.", ex);
            }
        }

        private void unsubscribe()
        {
            MessagingCenter.Unsubscribe<IOpenTokService, string>(this, "add.stream");
            MessagingCenter.Unsubscribe<IOpenTokService, string>(this, "remove.stream");
            // This subscription was made with ControlView as subscriber, so ControlView, not the
            // page, is passed to remove it.
            MessagingCenter.Unsubscribe<VideoChatPageViewModel>(ControlView, "remove.from.video.chat");
            MessagingCenter.Unsubscribe<IOpenTokService>(this, "callkit.call.ended");
            // Also releases the view model's own call subscriptions, so every teardown path that
            // calls this stops room messages as well.
            ViewModel.UnscubscribeToCall();
        }
    }
}
