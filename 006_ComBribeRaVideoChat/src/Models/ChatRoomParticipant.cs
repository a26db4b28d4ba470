/*
 * Stores one member of one chat room: the user's profile fields, copied onto this VideoChatUser
 * subclass, plus the owning ChatRoomId. It is built either from a known user through the
 * two-argument constructor or from JSON. In the JSON case the member arrives nested under "user",
 * and FlattenJson copies it up and clears the nested object before the row is saved.
 */
using Newtonsoft.Json;
using Com.BribeRa.VideoChat.Util;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Json;
using SQLite;

namespace Com.BribeRa.VideoChat.Models
{
    [Table("ChatRoomParticipant")]
    [JsonConverter(typeof(ChatRoomParticipantConverter))]
    public class ChatRoomParticipant : VideoChatUser
    {
        /// <summary>
        /// Defines the table by hand with a composite primary key on (ChatRoomId, UserId), so the
        /// same user can have one row in each room but never two rows in the same room.
        /// </summary>
        public const string CreateSql = "CREATE TABLE IF NOT EXISTS " +
                    "ChatRoomParticipant(ChatRoomId TEXT, UserId INTEGER, Username TEXT, ProfileImage TEXT, ProfileImageUrl TEXT, Name TEXT, Email TEXT, Status TEXT, Phone TEXT, Website TEXT, Company TEXT, Role TEXT, Facebook TEXT, LinkedIn TEXT, Twitter TEXT, IsAssociate INTEGER, Code NUMBER, Message TEXT, IsConnectionError NUMBER, Timeout NUMBER, PRIMARY KEY (ChatRoomId, UserId))";

        [Column("ChatRoomId")]
        public string ChatRoomId { get; set; }
        /// <summary>
        /// Filled only while reading JSON and ignored by SQLite, so its data reaches storage only
        /// after FlattenJson copies it.
        /// </summary>
        [Ignore]
        [JsonProperty("user")]
        public VideoChatUser User { get; set; }

        public ChatRoomParticipant()
        { }

        /// <summary>
        /// Copies each profile field from user, so later edits to this participant's properties
        /// don't change the source object. A null user throws NullReferenceException.
        /// </summary>
        public ChatRoomParticipant(string chatRoomId, VideoChatUser user)
        {
            this.ChatRoomId = chatRoomId;
            this.Id = user.Id;
            this.ProfileImage = user.ProfileImage;
            this.ProfileImageUrl = user.ProfileImageUrl;
            this.Status = user.Status;
            this.Username = user.Username;
            this.Name = user.Name;
            this.Email = user.Email;
            this.Phone = user.Phone;
            this.Company = user.Company;
            this.Website = user.Website;
            this.Role = user.Role;
            this.Facebook = user.Facebook;
            this.Twitter = user.Twitter;
            this.LinkedIn = user.LinkedIn;
            this.Associate = user.Associate;
        }

        /// <summary>
        /// Does nothing when User is null, so a second call keeps the values copied by the first.
        /// </summary>
        public void FlattenJson()
        {
            if (this.User != null)
            {
                this.Id = this.User.Id;
                this.Username = this.User.Username;
                this.Email = this.User.Email;
                this.Name = this.User.Name;
                this.ProfileImage = this.User.ProfileImage;
                this.ProfileImageUrl = this.User.ProfileImageUrl;
                this.Status = this.User.Status;
                this.Phone = this.User.Phone;
                this.Website = this.User.Website;
                this.Company = this.User.Company;
                this.Role = this.User.Role;
                this.Facebook = this.User.Facebook;
                this.Twitter = this.User.Twitter;
                this.LinkedIn = this.User.LinkedIn;
                this.Associate = this.User.Associate;
                this.User = null;
            }
        }
    }
}
