/*
 * Carries one friend request from the JSON service: its id, both user ids, optional nested
 * requestor and requestee profiles, and inherited WebServiceError fields.
 */
using Newtonsoft.Json;
using Com.BribeRa.VideoChat.Models.Core;

namespace Com.BribeRa.VideoChat.Models
{
    public class FriendRequest : WebServiceError
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("requestorId")]
        public int RequestorId { get; set; }

        [JsonProperty("requesteeId")]
        public int RequesteeId { get; set; }

        [JsonProperty("requestor")]
        public VideoChatUser Requestor { get; set; }

        [JsonProperty("requestee")]
        public VideoChatUser Requestee { get; set; }

        public FriendRequest()
        { }
    }
}
