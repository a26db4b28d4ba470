/*
 * Builds the call:members:kick message, sending the removed member's numeric id as payload.userId
 * on the call channel.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class KickCallEvent : VideoChatSocketMessage
    {
        public KickCallEvent(string callId, int userId)
        {
            // For call "x1" and user 12, this yields channel "call:x1" and payload {"userId":12}.
            Channel = "call:" + callId;
            // The message has the same shape as the ban message; only the event name differs.
            EventType = "call:members:kick";

            Data = new KickCallWrapper { UserId = userId };
        }

        [JsonProperty("payload")]
        public KickCallWrapper Data;

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Data.ToJObject());
        }
    }

    public class KickCallWrapper
    {
        [JsonProperty("userId")]
        public int UserId { get; set; }

        public JObject ToJObject()
        {
            return new JObject
            {
                { "userId", UserId }
            };
        }
    }
}
