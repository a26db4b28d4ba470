/*
 * Serves as the base of every service result. Code and message come from JSON, while the
 * connection and timeout flags are set locally and never serialized. IsError is true for a
 * connection error, a nonzero code or a non-blank message. Timeout alone does not make it true.
 */
using Newtonsoft.Json;

namespace Com.BribeRa.VideoChat.Models.Core
{
    public class WebServiceError
    {
        [JsonIgnore]
        public bool Timeout { get; set; }

        [JsonIgnore]
        public bool IsError => IsConnectionError || Code != 0 || !string.IsNullOrWhiteSpace(Message);

        [JsonIgnore]
        public bool IsConnectionError { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
