/*
 * Reads the JSON "message" field into LinkMessage, alongside whatever WebServiceError carries.
 */
using Newtonsoft.Json;
using Com.BribeRa.VideoChat.Models.Core;

namespace Com.BribeRa.VideoChat.Models
{
    public class AccountLink : WebServiceError
    {
        [JsonProperty("message")]
        public string LinkMessage { get; set; }
    }
}
