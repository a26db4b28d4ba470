/*
 * Builds the chatRoom:invite message for a room channel, with the invited user as payload.user.
 */
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class InviteUserToChatRoomEvent : VideoChatSocketMessage
    {
        public InviteUserToChatRoomEvent(string chatRoomId, VideoChatUser user)
        {
            Channel = "chatRoom:" + chatRoomId;
            EventType = "chatRoom:invite";

            Payload = new InviteUserWrapper
            {
                User = user
            };
        }

        [JsonProperty("payload")]
        public InviteUserWrapper Payload;

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Payload.ToJObject());
        }
    }

    public class InviteUserWrapper
    {
        [JsonProperty("user")]
        public VideoChatUser User { get; set; }

        /// <summary>
        /// Only Json.NET maps this; the constructor never sets it and ToJObject leaves it out.
        /// </summary>
        [JsonProperty("room")]
        public ChatRoom ChatRoom { get; set; }

        /// <summary>
        /// Writes the user alone, so the sent payload is {"user":{...}} whatever ChatRoom holds.
        /// </summary>
        public JObject ToJObject()
        {
            return new JObject
            {
                { "user", User.ToJObject() }
            };
        }
    }
}
