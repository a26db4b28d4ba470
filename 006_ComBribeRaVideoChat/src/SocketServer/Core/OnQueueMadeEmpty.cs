namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    /// <summary>
    /// Generic event handler for when the queue is made empty.
    /// </summary>
	public delegate void OnQueueMadeEmptyDelegate();
}
