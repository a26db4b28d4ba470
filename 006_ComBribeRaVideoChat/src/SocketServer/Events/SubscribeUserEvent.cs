/*
 * Builds a message with only a channel, with no event name or payload.
 */
namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class SubscribeUserEvent : VideoChatSocketMessage
    {
        public SubscribeUserEvent(string channel) : base(channel) { }
    }
}
