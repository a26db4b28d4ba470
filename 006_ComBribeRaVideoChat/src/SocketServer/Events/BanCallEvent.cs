/*
 * Builds the call:members:ban message, sending only the banned member's numeric id as
 * payload.userId on the call channel.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class BanCallEvent : VideoChatSocketMessage
    {
        public BanCallEvent(string callId, int userId)
        {
            // For call "abc" and user 5, the result is channel "call:abc" and payload
            // {"userId":5}.
            Channel = "call:" + callId;
            EventType = "call:members:ban";

            Data = new BanCallWrapper { UserId = userId };
        }

        [JsonProperty("payload")]
        public BanCallWrapper Data;

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Data.ToJObject());
        }
    }

    public class BanCallWrapper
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
