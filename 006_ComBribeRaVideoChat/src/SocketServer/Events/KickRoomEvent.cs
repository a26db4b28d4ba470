/*
 * Builds the chatRoom:member:kick message for a room channel, sending the removed user's full JSON
 * under payload.member.
 */
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class KickRoomEvent : VideoChatSocketMessage
    {
        [JsonProperty("payload")]
        public KickPayload Payload;

        public KickRoomEvent(string chatRoomId, VideoChatUser user)
        {
            Channel = "chatRoom:" + chatRoomId;
            // The event name uses the singular "member", while the call events use the plural
            // "members".
            EventType = "chatRoom:member:kick";

            Payload = new KickPayload
            {
                User = user
            };
        }

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Payload.ToJObject());
        }
    }

    public class KickPayload
    {
        [JsonProperty("member")]
        public VideoChatUser User { get; set; }

        /// <summary>
        /// User must be non-null; the result of its ToJObject becomes the "member" value.
        /// </summary>
        public JObject ToJObject()
        {
            return new JObject
            {
                { "member", User.ToJObject() }
            };
        }
    }
}
