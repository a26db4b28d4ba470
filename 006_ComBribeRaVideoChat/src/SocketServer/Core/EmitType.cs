using System;

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
	/// <summary>
	/// Contains the supported event types that are raised from this implementation of the IServer
	/// </summary>
	public static class EmitType
	{
		/// <summary>
		/// Sending string events.
		/// </summary>
		public const String Send = "send";

		/// <summary>
		/// Receiving string events.
		/// </summary>
		public const String Receive = "receive";
	}
}
