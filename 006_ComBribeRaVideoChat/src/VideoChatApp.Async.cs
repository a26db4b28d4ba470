/*
 * Runs the login lifecycle. buildStartPage checks the stored auth token: it either restores the
 * saved user and goes straight into Login, or shows a LoginPage that is given Login as its
 * callback. Login connects the socket server, installs the main page and, if the app was launched
 * to answer a call, starts that call once video permission is granted. Logout undoes a session and
 * rebuilds the start page. StartVideoChatNew is the shared entry into a call.
 */
namespace Com.BribeRa.VideoChat
{
	using System;
	using Com.BribeRa.Mobile.Toasts;
	using Com.BribeRa.VideoChat.Theme;
	using Com.BribeRa.VideoChat.SocketServer.Events;
	using Com.BribeRa.VideoChat.Services;
	using Com.BribeRa.VideoChat.Pages;
	using Com.BribeRa.VideoChat.Models;
	using Com.BribeRa.VideoChat.Resources;
	using Com.BribeRa.VideoChat.Permissions;
	using Com.BribeRa.VideoChat.Helpers;
	using Com.BribeRa.VideoChat.Analytics;
	using Xamarin.Forms;

	public partial class VideoChatApp : Application
	{
		private async void Login(object sender, LoginEventArgs args)
		{
			// Nothing happens unless VcUser is already set, as buildStartPage does when restoring
			// a session.
			if(VcUser != null)
			{
				SocketServer.Connect(Constants.WebServices.SocketServer, Constants.WebServices.SocketServerPort, 5);
				this.MainPage = new LargeTitleNavigationPage(new MainPage(args.VideoChatHash, args.ConversationHash));
				// The hash is cleared only inside the permission callback. If the room is not
				// found or permission is refused, it stays set and is retried on the next login.
				if (!string.IsNullOrWhiteSpace(this.AnswerVideoChatHash))
				{
					AnalyticsHelper.JustLog("StartVideoCallOnLogin");
					VideoChatRoom room = await SocketServerViewModel.FindRoomFromId(this.AnswerVideoChatHash);
					if (room != null)
					{
						await PermissionUtil.CheckVideoPermission(() =>
						{
							this.StartVideoChatNew(room);
							this.AnswerVideoChatHash = null;
						});
					}
				} 
			}
		}

		public void Logout(bool timeout = false)
		{
			SocketServerViewModel.DeleteFmToken();
			VcUser = null;
			Settings.User = null;
			SocketServer.Disconnect();
			Database.TruncateTables();
			// With KeepLoggedIn, only the auth token entry is removed and other secure entries
			// survive. Otherwise all secure storage is wiped.
			if (!Settings.KeepLoggedIn)
			{
				Xamarin.Essentials.SecureStorage.RemoveAll();
			}
			else
			{
				Xamarin.Essentials.SecureStorage.Remove("authtoken_key");
			}
			AnalyticsHelper.JustLog("LogoutComplete");
			this.buildStartPage(timeout);
		}

		private async void buildStartPage(bool timeout = false, string callIdFromUrl = null, string conversationHash = null)
		{
			var token = await Xamarin.Essentials.SecureStorage.GetAsync("authtoken_key");
			// Restoring needs both a non-blank token and a nonzero saved user id. If either is
			// missing, the login page is shown instead.
			if(!string.IsNullOrWhiteSpace(token) && Settings.UserId != 0)
			{
				VcUser = Settings.User;
				Session = token;
				SocketServerViewModel.RefreshCurrentUser();
				AnalyticsHelper.SetUserId($"{VcUser.Id}");
				// An empty page keeps MainPage set until Login replaces it.
				this.MainPage = new ContentPage();
				this.Login(this, new LoginEventArgs(callIdFromUrl, conversationHash));
			}
			else
			{
				var nav = new NavigationPage(new LoginPage(this.Login, timeout, callIdFromUrl, conversationHash))
				{
					BarTextColor = ThemeHelper.Theme.AccentColor
				};
				if ("iOS".Equals(Device.RuntimePlatform))
				{
					nav.BarBackgroundColor = Color.FromHex(BribeRaVideoChatTheme.IosToolbarColor);
					nav.BarTextColor = ThemeHelper.Theme.AccentColor;
				}
				else
				{
					nav.BarTextColor = Color.White;
				}
				this.MainPage = nav;
			}
		}

		public void StartVideoChatNew(VideoChatRoom room, bool directCall = false, string directCallName = null)
		{
			AnalyticsHelper.Track("StartingVideoChat", new System.Collections.Generic.Dictionary<string, string>() { { "RoomId", room.Id } });
			// While ChatActive is true, the link and notification handlers in the app class do
			// nothing.
			ChatActive = true;
			if (directCall && "iOS".Equals(Device.RuntimePlatform))
			{
				DependencyService.Get<IOpenTokService>().MixAudio();
			}
			// The push is not awaited, so this returns before the page appears.
			this.MainPage.Navigation.PushAsync(new VideoChatPage(room, directCall, directCallName));
		}

	}
}
