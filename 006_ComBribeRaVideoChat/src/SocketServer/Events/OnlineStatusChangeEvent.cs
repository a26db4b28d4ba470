/*
 * Holds an online status change as a user id and a status string under payload. The event has no
 * AppendToJObject override, so its data moves only through Json.NET mapping and not through
 * ToJObject.
 */
using Newtonsoft.Json;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class OnlineStatusChangeEvent : VideoChatSocketMessage
    {
        [JsonProperty("payload")]
        public OnlineStatusData Data { get; set; }
    }

    public class OnlineStatusData
    {
        [JsonProperty("id")]
        public int UserId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        public Newtonsoft.Json.Linq.JObject ToJObject()
        {
            return new Newtonsoft.Json.Linq.JObject
            {
                { "id", UserId },
                { "status", Status }
            };
        }
    }
}
