/*
 * Holds the code and message that Json.NET reads from a message's "error" object.
 */
using Newtonsoft.Json;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class VcError
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
