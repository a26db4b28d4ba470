using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Com.BribeRa.VideoChat.Json;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using Newtonsoft.Json;
using SQLite;

namespace Com.BribeRa.VideoChat.Models
{
    /// <summary>
    /// A chat message as the server sends it, stored as a row of ChatRoomMessages: its sender and
    /// its first attachment are flattened into columns. A row holds a text or one file.
    /// </summary>
    [Table("ChatRoomMessages")]
    public class Message : ObservableObject
    {
        private bool showProfileName;
        private bool showTimestamp;

        [Column("ChatRoomId")]
        [JsonProperty("chatRoomId")]
        public string ChatRoomId { get; set; }

        [Column("Id")]
        [JsonProperty("id")]
        public int Id { get; set; }

        [Column("UserId")]
        [JsonIgnore]
        public int UserId { get; set; }

        [Column("CreateDate")]
        [JsonProperty("createdAt")]
        [JsonConverter(typeof(JsonLocalDateTimeConverter))]
        public DateTime CreateDate { get; set; }

        [Column("Message")]
        [JsonProperty("message")]
        public string Text { get; set; }

        [Column("FileUrl")]
        [JsonIgnore]
        public string FileUrl { get; set; }

        [Column("FileMimeType")]
        [JsonIgnore]
        public string FileMimeType { get; set; }

        [Column("SenderName")]
        [JsonIgnore]
        public string SenderName { get; set; }

        [Column("ProfileUrl")]
        [JsonIgnore]
        public string ProfileUrl { get; set; }

        [Column("IsMe")]
        [JsonIgnore]
        public bool IsMe { get; set; }

        [Column("ShowProfileName")]
        [JsonIgnore]
        public bool ShowProfileName
        {
            get => showProfileName;
            set
            {
                showProfileName = value;
                OnPropertyChanged();
            }
        }

        [Column("ShowTimestamp")]
        [JsonIgnore]
        public bool ShowTimestamp
        {
            get => showTimestamp;
            set
            {
                showTimestamp = value;
                OnPropertyChanged();
            }
        }

        [Ignore]
        [JsonProperty("user")]
        public VideoChatUser User { get; set; }

        [Ignore]
        [JsonProperty("attachments")]
        public List<MessageAttachment> Attachments { get; set; } = new List<MessageAttachment>();

        [Ignore]
        [JsonIgnore]
        public bool IsText => string.IsNullOrEmpty(FileUrl);

        [Ignore]
        [JsonIgnore]
        public bool IsImage => FileMimeType != null && FileMimeType.Contains("image");

        [Ignore]
        [JsonIgnore]
        public string Timestamp => CreateDate.ToString(CreateDate.Date == DateTime.Today ? "t" : "g", AppResources.Culture);

        [OnDeserialized]
        private void flattenJson(StreamingContext context)
        {
            if (User != null)
            {
                UserId = User.Id;
                SenderName = User.DisplayName;
                ProfileUrl = User.ProfileImageUrl;
                IsMe = Equals(UserId, VideoChatApp.VcUser?.Id);
            }

            var attachment = Attachments?.FirstOrDefault();
            if (attachment != null)
            {
                FileUrl = attachment.Url;
                FileMimeType = attachment.MimeType;
            }
        }
    }
}
