/*
 * Builds the user:call:incoming message for another user's channel, carrying the current app user
 * as caller and the given room as call. The parameterless constructor leaves Payload null, so
 * Payload must be filled before ToJObject.
 */
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class DirectCallEvent : VideoChatSocketMessage
    {
        [JsonProperty("payload")]
        public DirectCallEventPayload Payload;

        public DirectCallEvent() { }

        public DirectCallEvent(int id, VideoChatRoom room)
        {
            // The target user's id picks the channel, so 9 gives "user:9".
            Channel = "user:" + id;
            EventType = "user:call:incoming";

            Payload = new DirectCallEventPayload
            {
                User = VideoChatApp.VcUser,
                Room = room
            };
        }

        public override void AppendToJObject(JObject obj)
        {
            // The base hook adds nothing; the payload key is added after it.
            base.AppendToJObject(obj);

            obj.Add("payload", Payload.ToJObject());
        }
    }

    public class DirectCallEventPayload
    {
        [JsonProperty("caller")]
        public VideoChatUser User;
        [JsonProperty("call")]
        public VideoChatRoom Room;

        public JObject ToJObject()
        {
            return new JObject
            {
                { "caller", User.ToJObject() },
                { "call", Room.ToJObject() }
            };
        }
    }
}
