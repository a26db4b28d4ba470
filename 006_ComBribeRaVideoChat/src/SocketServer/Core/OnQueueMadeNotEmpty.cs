namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    /// <summary>
    /// Generic event handler for when the queue is no longer empty.
    /// </summary>
	public delegate void OnQueueMadeNotEmptyDelegate();
}
