/*
 * Application object for the app. The constructor starts analytics, opens the local database,
 * applies the theme, wires the socket server events, creates the shared view model and then builds
 * the start page. That order matters because buildStartPage and Login use the view model and the
 * socket server. Instance state is exposed through static properties that cast
 * Application.Current, so they work only once this app is current. Static helpers route links and
 * notifications into a call, chat room or friends page, fall back to the start page when nobody is
 * logged in, and ignore requests while a call is active.
 */
using System;
using System.Threading.Tasks;
using Com.BribeRa.Mobile.Toasts;
using Com.BribeRa.VideoChat.Theme;
using Com.BribeRa.VideoChat.SocketServer.Events;
using Com.BribeRa.VideoChat.Services;
using Com.BribeRa.VideoChat.Pages;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.SocketServer.Core;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Permissions;
using Microsoft.AppCenter;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat
{
	public partial class VideoChatApp : Application
	{
		/// <summary>
		/// Room id given when the app was launched to answer a call. Login reads it and clears it
		/// once the call starts.
		/// </summary>
		private string AnswerVideoChatHash;

		/// <summary>
		/// Set true in OnResume and false in OnSleep. Nothing sets it at launch, so it stays false
		/// until the first resume.
		/// </summary>
		public bool InApp { get; set; }

		public static string ApplicationName
		{
			get
			{
				return "video-chat";
			}
		}

		public int version { get; set; }

		/// <summary>
		/// Static access to the build number read in the constructor. The cast requires Current to
		/// be a VideoChatApp.
		/// </summary>
		public static int Version
		{
			get
			{
				return ((VideoChatApp) Current).version;
			}
			set
			{
				((VideoChatApp) Current).version = value;
			}
		}
		private VideoChatUser vcUser { get; set; }

		/// <summary>
		/// The logged-in user, or null when logged out. The load helpers and the subscription
		/// methods test it to decide whether a session exists.
		/// </summary>
		public static VideoChatUser VcUser
		{
			get
			{
				return ((VideoChatApp) Current).vcUser;
			}
			set
			{
				((VideoChatApp) Current).vcUser = value;
			}
		}

		private string session { get; set; }

		/// <summary>
		/// Holds the auth token that buildStartPage reads back from secure storage.
		/// </summary>
		public static string Session
		{
			get
			{
				return ((VideoChatApp)VideoChatApp.Current).session;
			}
			set
			{
				((VideoChatApp)VideoChatApp.Current).session = value;
			}
		}

		private IServer server { get; set; }

		/// <summary>
		/// Has no setter. initSocketServer creates the server once in the constructor and it is
		/// kept across logins; Logout only disconnects it.
		/// </summary>
		public static IServer SocketServer
		{
			get
			{
				return ((VideoChatApp) VideoChatApp.Current).server;
			}
		}

		private Database.VideoChatDatabase database { get; set; }

		public static Database.VideoChatDatabase Database
		{
			get
			{
				return ((VideoChatApp) Current).database;
			}
		}

		private ViewModels.SocketServerViewModel viewModel { get; set; }

		public static ViewModels.SocketServerViewModel SocketServerViewModel
		{
			get
			{
				return ((VideoChatApp) VideoChatApp.Current).viewModel;
			}
		}

		private bool chatActive { get; set; }
		/// <summary>
		/// Set by StartVideoChatNew. While it is true, LoadVideoChat, LoadChatRoom, LoadFriendsPage
		/// and ShowLocalMessageNotification return without doing anything.
		/// </summary>
		public static bool ChatActive
		{
			get
			{
				return ((VideoChatApp) Current).chatActive;
			}
			set
			{
				((VideoChatApp) Current).chatActive = value;
			}
		}

		private Controls.OpenTokStreamer streamer;

		public static Controls.OpenTokStreamer Streamer
		{
			get
			{
				return ((VideoChatApp) Current).streamer;
			}
			set
			{
				((VideoChatApp) Current).streamer = value;
			}
		}

		public VideoChatApp(string chatHashFromUrl = null, string answerVideoChatHash = null, string conversationHash = null)
		{ 
			InitializeComponent();
			AnalyticsHelper.JustLog("VideoChatApp.Init");
			this.AnswerVideoChatHash = answerVideoChatHash;
			// The culture is set before any AppResources string is read, so later alerts and
			// toasts use the device language.
			AppResources.Culture = DependencyService.Get<ILocalizeService>().GetCurrentCultureInfo();
			this.version = Xamarin.Essentials.AppInfo.Version.Build;
			// App Center and analytics start only when no tracker exists yet, so constructing the
			// app again does not start them twice.
			if (AnalyticsHelper.Tracker == null)
			{
				AppCenter.Start("android=<APP_CENTER_ANDROID_SECRET>;ios=<APP_CENTER_IOS_SECRET>", typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
				AnalyticsProvider.InitializeAnalytics(null);
			}
			if (!string.IsNullOrWhiteSpace(chatHashFromUrl))
			{
				AnalyticsHelper.JustLog("LaunchingFromLinkUrl", new System.Collections.Generic.Dictionary<string, string>() { { "HashFromUrl", chatHashFromUrl } });
			}
			if (!string.IsNullOrWhiteSpace(answerVideoChatHash))
			{
				AnalyticsHelper.JustLog("LaunchingFromCall", new System.Collections.Generic.Dictionary<string, string>() { { "HashFromCall", answerVideoChatHash } });
			}
			if (!string.IsNullOrWhiteSpace(conversationHash))
			{
				AnalyticsHelper.JustLog("LaunchingFromChatNotification", new System.Collections.Generic.Dictionary<string, string>() { { "HashFromChat", conversationHash } });
			}
			this.database = new Database.VideoChatDatabase();

			// Theme resources are installed before buildStartPage creates any page.
			Current.Resources = ThemeHelper.InitializeTheme();
			// The server and its handlers must exist before buildStartPage, because the restore
			// path runs Login, which connects the server.
			this.initSocketServer();
			this.initVideoChat();

			// Created just before buildStartPage, whose restore path calls RefreshCurrentUser on
			// it.
			this.viewModel = new ViewModels.SocketServerViewModel();
			this.buildStartPage(false, chatHashFromUrl, conversationHash);
		}

		protected override void OnStart()
		{
		}

		protected override void OnSleep()
		{ 
			// Going to the background resubscribes the chat rooms view model, if there is one, to
			// FCM. On iOS, OnResume undoes this; on any platform, a socket reconnect undoes it.
			ViewModels.ChatRoomsPageViewModel.Current?.ResubscribeToFcm();
			InApp = false;
		}

		protected override void OnResume()
		{
			if("iOS".Equals(Device.RuntimePlatform))
			{
                ViewModels.ChatRoomsPageViewModel.Current?.UnsubscribeFromFcmOnResume();
			}
			InApp = true;
		}
		 
		/// <summary>
		/// Forwards straight to the shared view model, so it must not run before the constructor
		/// has created it.
		/// </summary>
		public static void UpdateFcmToken(string token)
		{
			VideoChatApp.SocketServerViewModel.UpdateFmToken(token);
		}

		public static void UpdateApnsToken(string token)
		{
			VideoChatApp.SocketServerViewModel.UpdateApnsToken(token);
		}

		/// <summary>
		/// Alert and Message await the dialog. Notification and Error start it without awaiting.
		/// </summary>
		public static async Task Alert(string message)
		{
			await (VideoChatApp.Current).MainPage.DisplayAlert(AppResources.Alert, message, AppResources.Ok);
		}

		public static void Notification(string message)
		{
			(VideoChatApp.Current).MainPage.DisplayAlert(AppResources.Notification, message, AppResources.Ok);
        }

		public static void Error(string message)
		{
			(VideoChatApp.Current).MainPage.DisplayAlert(AppResources.Error, message, AppResources.Ok);
        }

		/// <summary>
		/// Reports an exception that a view model caught and did not expect, and shows its message.
		/// </summary>
		public static void UnhandledException(Exception exception)
		{
			AnalyticsHelper.Report("UnhandledException", exception);
			Error(exception.Message);
		}

		public static async Task Message(string message)
		{
			await (VideoChatApp.Current).MainPage.DisplayAlert("", message, AppResources.Ok);
        }

		/// <summary>
		/// Each toast method is async void, so callers cannot await it. Every toast shows for three
		/// seconds.
		/// </summary>
		public static async void ToastInfo(string title, string message)
		{
			await DependencyService.Get<IToastNotificator>().Notify(ToastNotificationType.Info, title, message, System.TimeSpan.FromSeconds(3));
		}

		public static async void ToastWarning(string title, string message)
		{
			await DependencyService.Get<IToastNotificator>().Notify(ToastNotificationType.Warning, title, message, System.TimeSpan.FromSeconds(3));
		}

		public static async void ToastError(string title, string message)
		{
			await DependencyService.Get<IToastNotificator>().Notify(ToastNotificationType.Error, title, message, System.TimeSpan.FromSeconds(3));
		}

		public static async void ToastSuccess(string title, string message)
		{
			await DependencyService.Get<IToastNotificator>().Notify(ToastNotificationType.Success, title, message, System.TimeSpan.FromSeconds(3));
		}

		/// <summary>
		/// The Custom2, Custom3 and Custom4 types mark disconnect, reconnect success and reconnect
		/// failure. These toasts have no title.
		/// </summary>
		private async void ToastDisconnected(string message)
		{
			await DependencyService.Get<IToastNotificator>().Notify(ToastNotificationType.Custom2, "", message, System.TimeSpan.FromSeconds(3));
		}

		private async void ToastReconnectFailed(string message)
		{
			await DependencyService.Get<IToastNotificator>().Notify(ToastNotificationType.Custom4, "", message, System.TimeSpan.FromSeconds(3));
		}

		private async void ToastReconnectSuccess(string message)
		{
			await DependencyService.Get<IToastNotificator>().Notify(ToastNotificationType.Custom3, "", message, System.TimeSpan.FromSeconds(3));
		}

		/// <summary>
		/// Returns the notifier's result. ShowLocalMessageNotification opens the chat room only
		/// when the result is true.
		/// </summary>
		private async Task<bool> ToastLocalMessage(string title, string message)
		{
			return await DependencyService.Get<IToastNotificator>().Notify(ToastNotificationType.Custom, title, message, System.TimeSpan.FromSeconds(3));
		}

		/// <summary>
		/// With no user, the room id goes to buildStartPage as callIdFromUrl, so Login later hands
		/// it to MainPage. With a user, an unknown room or refused permission ends without a call.
		/// </summary>
		public static async void LoadVideoChat(string roomId)
		{
			if(!VideoChatApp.ChatActive)
			{
				if (VideoChatApp.VcUser == null)
				{
					(VideoChatApp.Current as VideoChatApp).buildStartPage(false, roomId);
				}
				else
				{
					VideoChatRoom room = await VideoChatApp.SocketServerViewModel.FindRoomFromId(roomId);
					if (room != null)
					{
						await PermissionUtil.CheckVideoPermission(() =>
						{
							(VideoChatApp.Current as VideoChatApp).StartVideoChatNew(room);
						});
					}
				}
			}
		}

		/// <summary>
		/// With no user, the id goes to buildStartPage as conversationHash. Otherwise
		/// ChatRoomsPageViewModel.Current must already exist to receive it.
		/// </summary>
		public static void LoadChatRoom(string chatRoomId)
		{
			if(!VideoChatApp.ChatActive)
			{
				if (VideoChatApp.VcUser == null)
				{
					(VideoChatApp.Current as VideoChatApp).buildStartPage(false, null, chatRoomId);
				}
				else
				{
					ViewModels.ChatRoomsPageViewModel.Current.ChatRoomId = chatRoomId;
					ViewModels.ChatRoomsPageViewModel.Current.CheckForChatRoomToLoad();
				}
			}
		}

		/// <summary>
		/// With no user, only the start page is rebuilt and no target is carried through login.
		/// </summary>
		public static void LoadFriendsPage()
		{
			if(!VideoChatApp.ChatActive)
			{
				if (VideoChatApp.VcUser == null)
				{
					(VideoChatApp.Current as VideoChatApp).buildStartPage();
				}
				else
				{
					ViewModels.MainPageViewModel.Current.ShowFriendsPage = true;
				}
			}
		}

		/// <summary>
		/// Nothing is shown while a call is active. When the toast returns false, the room is not
		/// opened.
		/// </summary>
		public static async Task ShowLocalMessageNotification(string title, string message, string chatRoomId)
		{
			if(!VideoChatApp.ChatActive)
			{
				bool result = await (Current as VideoChatApp).ToastLocalMessage(title, message);
				if (result)
				{
					ViewModels.ChatRoomsPageViewModel.Current.ChatRoomId = chatRoomId;
					ViewModels.ChatRoomsPageViewModel.Current.CheckForChatRoomToLoad();
				}
			}
		}

		/// <summary>
		/// Most handlers only log. Connect and reconnect resend the user and room subscriptions.
		/// Toast calls go through BeginInvokeOnMainThread because they touch the UI from socket
		/// callbacks.
		/// </summary>
		private void initSocketServer()
		{
			this.server = new SocketIoServer();
			// Subscriptions are sent on the first connect and sent again after each reconnect.
			this.server.Connected += () =>
			{
				AnalyticsHelper.JustLog("SktSvrConnected");
				this.SubscribeToGroupChat();
				VideoChatApp.SubscribeToAllRooms();
			};
			this.server.Disconnected += () =>
			{
				AnalyticsHelper.JustLog("SckSvrDisconnected");
			};
			this.server.Reconnected += (sender, args) =>
			{
				AnalyticsHelper.JustLog("SktSvrReconnected", new System.Collections.Generic.Dictionary<string, string>() { { "Attempt", args.Attempt.ToString() } });
				Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(() => { this.ToastReconnectSuccess(AppResources.ServerConnectedMessage);}));
				this.SubscribeToGroupChat();
                VideoChatApp.SubscribeToAllRooms();
                // Undoes the FCM resubscription made in OnSleep.
                ViewModels.ChatRoomsPageViewModel.Current?.UnsubscribeFromFcmOnResume();
			};
			this.server.Reconnecting += (sender, args) =>
			{
				AnalyticsHelper.JustLog("SktSvrReconnecting", new System.Collections.Generic.Dictionary<string, string>() { { "Attempt", args.Attempt.ToString() } });
				// Only attempt 1 shows the disconnect toast. For attempts 1, 2 and 3, one toast
				// appears, at attempt 1.
				if (args.Attempt == 1)
				{
					Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(() => { this.ToastDisconnected(AppResources.ChatDisconnectMessage); }));
				}
			};
			this.server.ReconnectAttempt += () =>
			{
				AnalyticsHelper.JustLog("SocketServerReconnectAtempt");
			};
			this.server.ConnectionError += (sender, args) =>
			{
				AnalyticsHelper.Track("SocketServerConnError", new System.Collections.Generic.Dictionary<string, string>() { { "Error", args.Error.ToString() } });
			};
			this.server.ReconnectionError += (sender, args) =>
			{
				AnalyticsHelper.Track("SocketServerReconErr", new System.Collections.Generic.Dictionary<string, string>() { { "Error", args.Error.ToString() } });
			};
			this.server.ConnectionTimeout += () =>
			{
				AnalyticsHelper.Track("SocketServerTimeout");
			};
			this.server.ReconnectionFailed += () =>
			{
				AnalyticsHelper.Track("SktSvrReconFailed");
				Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(() =>
				{
					this.ToastReconnectFailed(AppResources.ServerReconnectFailMessage);
				}));
			};
			this.server.EventError += (sender, args) =>
			{
				AnalyticsHelper.Track("SktSvrEventError", new System.Collections.Generic.Dictionary<string,string>(){ { "Error", args.Error.ToString() }});
			};
		}

		private void SubscribeToGroupChat()
		{
			// Guards against a missing server, a closed connection and no user. A user with Id 42
			// subscribes to the channel "user:42".
			if (VideoChatApp.SocketServer != null && VideoChatApp.SocketServer.IsConnected() && VideoChatApp.VcUser != null)
			{
				SubscribeUserEvent subscribeUserEvent = new SubscribeUserEvent($"user:{VideoChatApp.VcUser.Id}");
				AnalyticsHelper.JustLog("user: " + subscribeUserEvent.ToJObject().ToString());
				VideoChatApp.SocketServer?.Emit("subscribe", subscribeUserEvent.ToJObject());
			}
		}

		/// <summary>
		/// Does nothing while disconnected. SubscribeToAllRooms covers the rooms again after the
		/// next connect.
		/// </summary>
		public static void SubscribeToGroupChatRoom(string roomId)
		{
			//sends a subscibe message to the server
			if(VideoChatApp.SocketServer.IsConnected())
			{
				SubscribeUserEvent subscribeUserEvent = new SubscribeUserEvent($"chatRoom:{roomId}");
				AnalyticsHelper.JustLog("subscribe: " + subscribeUserEvent.ToJObject().ToString());
				VideoChatApp.SocketServer?.Emit("subscribe", subscribeUserEvent.ToJObject());
			}
		}

		/// <summary>
		/// Builds the same channel name as the subscribe method and sends it under the
		/// "unsubscribe" event.
		/// </summary>
		public static void UnsubscribeToGroupChatRoom(string roomId)
		{
			if(VideoChatApp.SocketServer.IsConnected())
			{
				SubscribeUserEvent unsubscribeUserEvent = new SubscribeUserEvent($"chatRoom:{roomId}");
				AnalyticsHelper.JustLog("unsubscribe: " + unsubscribeUserEvent.ToJObject().ToString());
				VideoChatApp.SocketServer?.Emit("unsubscribe", unsubscribeUserEvent.ToJObject());
			}
		}

		/// <summary>
		/// Channel name is "call:" plus the id; for example, id "abc" gives "call:abc".
		/// </summary>
		public static void SubscribeToCall(string callId)
		{
			//sends a subscibe message to the server
			if(VideoChatApp.SocketServer.IsConnected())
			{
				SubscribeUserEvent subscribeUserEvent = new SubscribeUserEvent($"call:{callId}");
				AnalyticsHelper.JustLog("subscribe: " + subscribeUserEvent.ToJObject().ToString());
				VideoChatApp.SocketServer?.Emit("subscribe", subscribeUserEvent.ToJObject());
			}
		}

		public static void UnsubscribeToCall(string callId)
		{
			if(VideoChatApp.SocketServer.IsConnected())
			{
				SubscribeUserEvent unsubscribeUserEvent = new SubscribeUserEvent($"call:{callId}");
				AnalyticsHelper.JustLog("unsubscribe: " + unsubscribeUserEvent.ToJObject().ToString());
				VideoChatApp.SocketServer?.Emit("unsubscribe", unsubscribeUserEvent.ToJObject());
			}
		}

		/// <summary>
		/// Room ids come from the local database. A room "7" is sent as "chatRoom:7", and an empty
		/// table sends nothing.
		/// </summary>
		public static void SubscribeToAllRooms()
		{
			if(VideoChatApp.SocketServer.IsConnected() && VideoChatApp.VcUser != null)
			{
				var chatRooms = VideoChatApp.Database.RetrieveAllChatRoomsWithoutParticipants();
				foreach(var item in chatRooms)
				{
					VideoChatApp.SubscribeToGroupChatRoom(item.Id);
				}
			}
		}

		/// <summary>
		/// The ringtone stops once the dialog closes, whichever button was pressed. On answer, an
		/// unknown room id ends without a call.
		/// </summary>
		public async Task VideoInviteReceived(string roomId, string name)
		{
			IVideoChatNotifier videoNotifier = DependencyService.Get<IVideoChatNotifier>();
			videoNotifier.PlayRingtone();
			bool result = await this.MainPage.DisplayAlert(AppResources.IncomingCallTitle, string.Format(AppResources.IncomingCallMessage, name), AppResources.CallAnswer, AppResources.CallDecline);
			videoNotifier.StopRingtone();
			if (result)
			{
				VideoChatRoom room = await SocketServerViewModel.FindRoomFromId(roomId);
				if (room != null)
				{
					await PermissionUtil.CheckVideoPermission(() =>
					{
						this.StartVideoChatNew(room);
					});
				}
			}
		}

		/// <summary>
		/// Starts the call without a prompt or ringtone, for a call already accepted.
		/// </summary>
		public async Task VideoCallAnswered(string roomId)
		{
			VideoChatRoom room = await SocketServerViewModel.FindRoomFromId(roomId);
			if (room != null)
			{
				await PermissionUtil.CheckVideoPermission(() =>
				{
					this.StartVideoChatNew(room);
				});
			}
		}

		/// <summary>
		/// Takes the room directly, so no lookup is done and a null check is not needed.
		/// </summary>
		public async Task VideoInviteReceived(VideoChatRoom room, VideoChatUser user)
		{
			IVideoChatNotifier videoNotifier = DependencyService.Get<IVideoChatNotifier>();
			videoNotifier.PlayRingtone();
			bool result = await this.MainPage.DisplayAlert(AppResources.IncomingCallTitle, string.Format(AppResources.IncomingCallMessage, user.DisplayName), AppResources.CallAnswer, AppResources.CallDecline);
			videoNotifier.StopRingtone();
			if (result)
			{
				await PermissionUtil.CheckVideoPermission(() =>
				{
					this.StartVideoChatNew(room);
				});
			}
		}

		/// <summary>
		/// Runs at startup on iOS only. StartVideoChatNew calls MixAudio again for direct calls.
		/// </summary>
		private void initVideoChat()
		{
			if ("iOS".Equals(Device.RuntimePlatform))
			{
				DependencyService.Get<IOpenTokService>().MixAudio();
			}
		}
	}
}
