using System;

namespace Com.BribeRa.VideoChat.Services
{
	/// <summary>
	/// Handles the video layouting on the <see cref="VideoChatPage"/>
	/// </summary>
	public interface IVideoLayoutService
	{
		/// <summary>
		/// Sets up the layout service and creates the layout of the given container
		/// </summary>
		/// <param name="container">The container to operate on</param>
		void SetupLayoutManager(Xamarin.Forms.AbsoluteLayout container);

		/// <summary>
		/// Sets the given streamer as local streamer
		/// </summary>
		void SetLocalVideo(Com.BribeRa.VideoChat.Controls.OpenTokStreamer streamer);

		/// <summary>
		/// Adds the given video with the given name as remote video
		/// </summary>
		void AddRemoteVideo(String name, Com.BribeRa.VideoChat.Controls.OpenTokPlayer player);

		/// <summary>
		/// Removes the video with the given name
		/// </summary>
		void RemoveRemoteVideo(String name);
	}
}
