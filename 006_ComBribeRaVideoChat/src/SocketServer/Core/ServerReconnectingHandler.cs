#region

using System;

#endregion

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    /// <summary>
    ///     Generic Delegate for any reconnect related events within the SocketIoServer implementation.
    /// </summary>
	public delegate void ServerReconnectingHandler(Object sender, ReconnectEventArgs args);
}
