/*
 * Exposes the app-wide logged-in user to bindings. VcUser is read live from VideoChatApp on each
 * access and raises no change notification of its own.
 */
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;

namespace Com.BribeRa.VideoChat
{
	public class VideoChatViewModel : ObservableObject
	{
		public VideoChatUser VcUser
		{
			get
			{
				return VideoChatApp.VcUser;
			}
		}

		public VideoChatViewModel()
		{
		}
	}
}
