#region

using System;

#endregion

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    /// <summary>
    ///     Generic Delegate for any reconnected events within the SocketIoServer implementation.
    /// </summary>
	public delegate void ServerReconnectedHandler(Object sender, ReconnectEventArgs args);
}
