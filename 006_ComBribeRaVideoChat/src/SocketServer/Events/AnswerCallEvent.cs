/*
 * Builds the call:answer message for a call channel, carrying the current app user under
 * payload.user.
 */
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class AnswerCallEvent : VideoChatSocketMessage
    {
        public AnswerCallEvent(string callId)
        {
            Channel = "call:" + callId;
            EventType = "call:answer";

            // The answering user is always VideoChatApp.VcUser, read once when the event is
            // constructed.
            Data = new AnswerCallWrapper { User = VideoChatApp.VcUser };
        }

        [JsonProperty("payload")]
        public AnswerCallWrapper Data;

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Data.ToJObject());
        }
    }

    public class AnswerCallWrapper
    {
        [JsonProperty("user")]
        public VideoChatUser User { get; set; }

        public JObject ToJObject()
        {
            // User must be non-null, because its ToJObject is called directly.
            return new JObject
            {
                { "user", User.ToJObject() }
            };
        }
    }
}
