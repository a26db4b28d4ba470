namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    /// <summary>
    /// Generic Delegate for any events within the SocketIoServer implementation.
    /// </summary>
	public delegate void ServerHandler();
}
