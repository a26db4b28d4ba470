
namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    /// <summary>
    /// Generic EventResponse Interface class.
    /// </summary>
	public interface IEventResponse
	{
		/// <summary>
		/// Get the event type found in the Response.
		/// </summary>
		string GetEventType();

        /// <summary>
        /// Get the response object.
        /// </summary>
		object GetResponse();
	}
}
