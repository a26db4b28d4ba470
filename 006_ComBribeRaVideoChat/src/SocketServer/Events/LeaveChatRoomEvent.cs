/*
 * Builds a chatRoom:member:leave message for a room channel. Its Payload field is mapped for
 * Json.NET, but the class has no AppendToJObject override, so ToJObject sends no payload.
 */
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class LeaveChatRoomEvent : VideoChatSocketMessage
    {
        public LeaveChatRoomEvent(string chatRoomId)
        {
            Channel = "chatRoom:" + chatRoomId;
            EventType = "chatRoom:member:leave";
        }

        [JsonProperty("payload")]
        public LeaveChatRoomWrapper Payload;
    }

    public class LeaveChatRoomWrapper
    {
        [JsonProperty("user")]
        public VideoChatUser User { get; set; }
    }
}
