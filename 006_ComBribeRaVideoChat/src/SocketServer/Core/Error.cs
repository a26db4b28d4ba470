/*
 * Holds an error's code and message, which Json.NET maps from "code" and "message".
 */
using Newtonsoft.Json;

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    public class Error
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
