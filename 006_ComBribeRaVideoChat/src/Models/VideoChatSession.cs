/*
 * Holds a sign-in result: a token, its expiry read through JsonLocalDateTimeConverter, and the
 * signed-in user. The service error fields are inherited.
 */
using System;
using Com.BribeRa.VideoChat.Json;
using Newtonsoft.Json;

namespace Com.BribeRa.VideoChat.Models
{
    public class VideoChatSession : Core.WebServiceError
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("expiresAt")]
        [JsonConverter(typeof(JsonLocalDateTimeConverter))]
        public DateTime ExpireDate { get; set; }

        [JsonProperty("User")]
        public VideoChatUser User { get; set; }
    }
}
