/*
 * Represents a chat room loaded from JSON and stored in the ChatRooms SQLite table, with members
 * and messages kept only in memory. Display properties build a title, avatar image, initials and
 * date for room lists by looking past the signed-in user (VideoChatApp.VcUser) among the
 * participants. Equality and hashing use only Id. Two instances with the same Id are therefore
 * treated as one room in sets, dictionaries and list lookups, regardless of their other fields.
 */
using System;
using Com.BribeRa.VideoChat.Models.Core;
using Newtonsoft.Json;
using Com.BribeRa.VideoChat.Json;
using Com.BribeRa.VideoChat.Resources;
using System.Collections.Generic;
using System.Linq;
using Com.BribeRa.VideoChat.Util;
using SQLite;

namespace Com.BribeRa.VideoChat.Models
{
    [Table("ChatRooms")]
    public class ChatRoom : WebServiceError
    {
        /// <summary>
        /// RoomType values; only DirectMessageType is tested here, and any other value takes the
        /// group path in DisplayName.
        /// </summary>
        public const string DirectMessageType = "DM";
        public const string GroupMessageType = "G";

        [PrimaryKey]
        [Column("Id")]
        [JsonProperty("id")]
        public string Id { get; set; }

        [Column("OwnerId")]
        [JsonProperty("ownerId")]
        public int OwnerId { get; set; }

        [Column("Type")]
        [JsonProperty("type")]
        public string RoomType { get; set; }

        /// <summary>
        /// An empty or whitespace name makes DisplayName build a title from the participants
        /// instead.
        /// </summary>
        [Column("Name")]
        [JsonProperty("name")]
        public string Name { get; set; } = "";

        [Column("Archived")]
        [JsonProperty("isArchived")]
        public bool Archived { get; set; }

        [Ignore]
        [JsonProperty("owner")]
        public VideoChatUser Owner { get; set; }

        [Column("CreateDate")]
        [JsonProperty("createdAt")]
        [JsonConverter(typeof(JsonLocalDateTimeConverter))]
        public DateTime Created { get; set; }

        [Column("UpdateDate")]
        [JsonProperty("updatedAt")]
        [JsonConverter(typeof(JsonLocalDateTimeConverter))]
        public DateTime Updated { get; set; }

        [Ignore]
        [JsonProperty("members")]
        public List<ChatRoomParticipant> Participants { get; set; } = new List<ChatRoomParticipant>();

        [Ignore]
        [JsonProperty("messages")]
        public TrulyObservableCollection<Message> Messages { get; set; } = new TrulyObservableCollection<Message>();

        /// <summary>
        /// Not part of the JSON; MinValue means no message date was recorded, and DisplayDate and
        /// SortDate then fall back to Created.
        /// </summary>
        [Column("LastMessageDate")]
        [JsonIgnore]
        public DateTime LastMessageDate { get; set; }

        [Column("NewMessage")]
        [JsonIgnore]
        public bool NewMessage { get; set; }

        [Ignore]
        public bool DirectMessage { get { return object.Equals(RoomType, DirectMessageType); } }

        [Ignore]
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.Name))
                    return this.Name;
                else
                {
                    if (!this.DirectMessage)
                    {
                        string participants = "";

                        // Groups with fewer than five members list every other member, sorted by
                        // display name. For example, members Me, Cara and Ben give "Ben, Cara".
                        if (Participants.Count < 5)
                        {
                            foreach (VideoChatUser participant in Participants.OrderBy(x => x.DisplayName))
                            {
                                if (!object.Equals(VideoChatApp.VcUser.Id, participant.Id))
                                {
                                    if (participants.Length > 0)
                                        participants += ", ";
                                    participants += participant.DisplayName;
                                }
                            }
                        }
                        else
                        {
                            // Larger groups list the first two other members in list order,
                            // without sorting, and append MorePeople with Count - 3. Six members
                            // including the current user give two names plus 3.
                            int count = 0;
                            foreach (VideoChatUser participant in this.Participants)
                            {
                                // Checked before each member, so the loop stops once two names
                                // have been added.
                                if (count > 1)
                                    break;
                                if (!object.Equals(VideoChatApp.VcUser.Id, participant.Id))
                                {
                                    if (participants.Length > 0)
                                        participants += ", ";
                                    participants += participant.DisplayName;
                                    count++;
                                }
                            }
                            participants += string.Format(AppResources.MorePeople, Participants.Count - 3);
                        }

                        return participants;
                    }
                    else
                    {
                        // A direct message shows the first member who isn't the current user; with
                        // no such member the result is null.
                        return this.Participants.Where(x => !object.Equals(x.Id, VideoChatApp.VcUser.Id)).FirstOrDefault()?.DisplayName;
                    }
                }
            }
        }

        [Ignore]
        public string FirstNotMeProfileImage
        {
            get
            {
                // Uses the same sorted order as the small-group title, so the avatar matches the
                // first listed name. Returns an empty string when the list is empty or holds only
                // the current user.
                foreach (VideoChatUser participant in Participants.OrderBy(x => x.DisplayName))
                {
                    if (!object.Equals(VideoChatApp.VcUser.Id, participant.Id))
                        return participant.ProfileImageUrl;
                }
                return "";
            }
        }

        [Ignore]
        public string FirstNotMeInitials
        {
            get
            {
                // Same lookup as FirstNotMeProfileImage, returning initials instead.
                foreach (VideoChatUser participant in Participants.OrderBy(x => x.DisplayName))
                {
                    if (!object.Equals(VideoChatApp.VcUser.Id, participant.Id))
                        return participant.Initials;
                }
                return "";
            }
        }

        [Ignore]
        public string DisplayDate
        {
            get
            {
                var nullTime = DateTime.MinValue;
                if (nullTime.CompareTo(this.LastMessageDate) == 0)
                    return DateUtil.FormatConversationTimestamp(this.Created, AppResources.Culture);
                else
                    return DateUtil.FormatConversationTimestamp(this.LastMessageDate, AppResources.Culture);
            }
        }

        /// <summary>
        /// Orders rooms by latest activity; a room with no recorded message sorts by its creation
        /// time.
        /// </summary>
        [Ignore]
        public System.DateTime SortDate
        {
            get
            {
                var nullTime = DateTime.MinValue;
                if (nullTime.CompareTo(this.LastMessageDate) == 0)
                    return this.Created;
                else
                    return this.LastMessageDate;
            }
        }

        /// <summary>
        /// Only Id feeds the hash, matching Equals, so changing Id on a room held in a hashed
        /// collection would make it unfindable there.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 13 * 7;
                hash += this.Id.GetHashCode();
                return hash;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            var that = obj as ChatRoom;
            if (that == null)
                return false;
            return object.Equals(this.Id, that.Id);
        }

        /// <summary>
        /// Indexer assignment means a duplicate user id keeps the last participant seen rather than
        /// throwing.
        /// </summary>
        public Dictionary<int, VideoChatUser> GetParticipantsByUserId()
        {
            var participantsByUserId = new Dictionary<int, VideoChatUser>();
            foreach (var participant in this.Participants)
            {
                participantsByUserId[participant.Id] = participant;
            }
            return participantsByUserId;
        }
    }
}
