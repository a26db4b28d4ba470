using System;

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
	/// <summary>
	/// Event received event handler
	/// </summary>
	public delegate void EventReceivedHandler(Object sender, EventReceivedEventArgs args);
}
