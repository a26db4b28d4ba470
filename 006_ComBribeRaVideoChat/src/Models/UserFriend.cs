/*
 * Stores a friend entry in the Friends SQLite table as a VideoChatUser subclass, with the friend's
 * profile arriving nested under "friend" in JSON. FlattenJson copies that nested profile onto the
 * inherited fields and clears it, since SQLite ignores the nested object.
 */
using Newtonsoft.Json;
using Com.BribeRa.VideoChat.Util;
using Com.BribeRa.VideoChat.Json;
using SQLite;

namespace Com.BribeRa.VideoChat.Models
{
    [Table("Friends")]
    [JsonConverter(typeof(UserFriendConverter))]
    public class UserFriend : VideoChatUser
    {
        [Column("FriendId")]
        [JsonProperty("friendId")]
        public int FriendId { get; set; }

        [Column("Favorite")]
        [JsonProperty("isFavorite")]
        public bool Favorite { get; set; }

        [Ignore]
        [JsonProperty("friend")]
        public VideoChatUser Friend { get; set; }

        [Ignore]
        [JsonIgnore]
        public string GroupName
        {
            get
            {
                // Favorites are grouped under "*"; others go under the first character of
                // DisplayName, e.g. "Ben" gives "B".
                return Favorite ? "*" : DisplayName.Substring(0, 1);
            }
        }

        public UserFriend()
        { }

        /// <summary>
        /// Runs only when Friend is set; afterwards Friend is null, so later calls leave the copied
        /// fields alone.
        /// </summary>
        public void FlattenJson()
        {
            if (this.Friend != null)
            {
                this.Id = this.Friend.Id;
                this.Username = this.Friend.Username;
                this.Email = this.Friend.Email;
                this.Name = this.Friend.Name;
                this.ProfileImage = this.Friend.ProfileImage;
                this.ProfileImageUrl = this.Friend.ProfileImageUrl;
                this.Status = this.Friend.Status;
                this.Phone = this.Friend.Phone;
                this.Website = this.Friend.Website;
                this.Company = this.Friend.Company;
                this.Role = this.Friend.Role;
                this.Facebook = this.Friend.Facebook;
                this.Twitter = this.Friend.Twitter;
                this.LinkedIn = this.Friend.LinkedIn;
                this.Friend = null;
            }
        }
    }
}
