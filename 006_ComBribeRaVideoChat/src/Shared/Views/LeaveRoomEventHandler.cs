/*
 * Handler signature taking the sender and a LeaveRoomEventArgs.
 */
using System;

namespace Com.BribeRa.VideoChat.Shared.Views
{
	public delegate void LeaveRoomEventHandler(Object sender, LeaveRoomEventArgs args);
}
