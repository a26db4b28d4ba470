/*
 * Holds a session token read from the JSON "token" field, plus inherited error fields.
 */
using Newtonsoft.Json;
using Com.BribeRa.VideoChat.Models.Core;

namespace Com.BribeRa.VideoChat.Models
{
    public class OpenTokToken : WebServiceError
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        public OpenTokToken()
        { }
    }
}
