/*
 * Represents a chat room as exchanged with the service. It inherits the code and message error
 * fields, so a failed call can return this same type. RoomType holds a short code, and only the
 * audio-only code turns AudioOnly on. IsOwner compares the room owner with the current app user.
 * ToJObject builds an outgoing body by hand, leaving out Password and Members.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.Models
{
    public class VideoChatRoom : Core.WebServiceError
    {
        //--------------------------------------------------
        // Variables
        //--------------------------------------------------
        #region Variables

        // Room Type for Video and Audio Only
        public const string AudioOnlyType = "AO";
        /// <summary>
        /// AudioOnly tests only AudioOnlyType, so any other RoomType, including this one or null,
        /// counts as video.
        /// </summary>
        public const string VideoType = "N";

        #endregion Variables

        //--------------------------------------------------
        // Properties
        //--------------------------------------------------
        #region Properties

        [JsonProperty("ownerId", NullValueHandling = NullValueHandling.Ignore)]
        public int OwnerId { get; set; }

        /// <summary>
        /// Id here is a string, while OwnerId and the member and user ids are ints.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("type")]
        public string RoomType { get; set; }

        [JsonProperty("isStatic")]
        public bool StaticRoom { get; set; }

        [JsonProperty("opentokSessionId")]
        public string OpentokSessionId { get; set; }

        [JsonProperty("members")]
        public List<VideoChatMember> Members { get; set; }

        /// <summary>
        /// Equals is called on the constant, so a null RoomType gives false instead of throwing.
        /// </summary>
        [JsonIgnore]
        public bool AudioOnly => AudioOnlyType.Equals(RoomType);
        
        /// <summary>
        /// A null ownerId in the JSON is skipped and leaves OwnerId at 0. In that case IsOwner is
        /// true only if the current user's Id is also 0.
        /// </summary>
        [JsonIgnore]
        public bool IsOwner => OwnerId.Equals(VideoChatApp.VcUser.Id);

        #endregion Properties

        //--------------------------------------------------
        // Methods
        //--------------------------------------------------
        #region Methods

        public JObject ToJObject() => new JObject
        {
            {"ownerId", OwnerId},
            {"id", Id},
            {"name", Name},
            {"type", RoomType},
            {"isStatic", StaticRoom},
            {"opentokSessionId", OpentokSessionId}
        };

        #endregion Methods
    }
}
