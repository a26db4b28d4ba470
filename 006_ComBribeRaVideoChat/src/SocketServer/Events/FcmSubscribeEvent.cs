/*
 * Builds a fcm:chatRoom:subscribe message with no payload, addressed to a chat room channel.
 */
namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class FcmSubscribeEvent : VideoChatSocketMessage
    {
        public FcmSubscribeEvent(string chatRoomId)
        {
            Channel = "chatRoom:" + chatRoomId;
            EventType = "fcm:chatRoom:subscribe";
        }
    }
}
