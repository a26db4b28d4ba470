/*
 * Builds a fcm:chatRoom:unsubscribe message with no payload, addressed to a chat room channel.
 */
namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class FcmUnsubscribeEvent : VideoChatSocketMessage
    {
        public FcmUnsubscribeEvent(string chatRoomId)
        {
            Channel = "chatRoom:" + chatRoomId;
            EventType = "fcm:chatRoom:unsubscribe";
        }
    }
}
