/*
 * Builds a chatRoom:delete message that carries only the channel and base fields, with no payload.
 */
namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class DeleteRoomEvent : VideoChatSocketMessage
    {
        public DeleteRoomEvent(string chatRoomId)
        {
            Channel = "chatRoom:" + chatRoomId;
            EventType = "chatRoom:delete";
        }
    }
}
