/*
 * Holds a service token with its member and expiry. A null expiresAt is skipped and leaves
 * DateTime.MinValue. Member.NewAuthToken nests this type, so a member response can carry a
 * replacement token.
 */
using System;
using Com.BribeRa.VideoChat.Json;
using Newtonsoft.Json;

namespace Com.BribeRa.VideoChat.Models.Core
{
    public class AuthToken : WebServiceError
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("User")]
        public Member User { get; set; }

        [JsonProperty("expiresAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime ExpirationDate { get; set; }
    }
}
