/*
 * Builds the user:friendRequest message; the given user both chooses the "user:" channel through
 * its id and is sent as payload.user.
 */
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class FriendRequestEvent : VideoChatSocketMessage
    {
        [JsonProperty("payload")]
        public FriendRequestWrapper Payload;

        /// <summary>
        /// Leaves Payload null; it must be set before ToJObject, which dereferences it.
        /// </summary>
        public FriendRequestEvent() { }

        public FriendRequestEvent(VideoChatUser user)
        {
            // For a user with Id 4, the channel becomes "user:4".
            Channel = "user:" + user.Id;
            EventType = "user:friendRequest";

            Payload = new FriendRequestWrapper
            {
                User = user
            };
        }

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Payload.ToJObject());
        }
    }

    public class FriendRequestWrapper
    {
        [JsonProperty("user")]
        public VideoChatUser User { get; set; }

        public JObject ToJObject()
        {
            return new JObject
            {
                { "user", User.ToJObject() }
            };
        }
    }
}
