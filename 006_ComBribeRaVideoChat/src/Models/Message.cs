/*
 * Maps one row of the ChatRoomMessages table through the SQLite attributes and adds display values
 * derived from its columns. Only ShowProfileName and ShowTimestamp raise PropertyChanged through
 * ObservableObject, so a bound view updates when they change. The other columns are plain
 * properties that raise nothing. The Ignore-marked properties are computed on each read and are
 * not stored.
 */
using System;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using SQLite;

namespace Com.BribeRa.VideoChat.Models
{
    /// <summary>
    /// A chat message stored as a row of ChatRoomMessages, with its sender's name and picture. A row
    /// holds a text or one file.
    /// </summary>
    [Table("ChatRoomMessages")]
    public class Message : ObservableObject
    {
        private bool showProfileName;
        private bool showTimestamp;

        [Column("ChatRoomId")]
        public string ChatRoomId { get; set; }

        [Column("Id")]
        public int Id { get; set; }

        [Column("UserId")]
        public int UserId { get; set; }

        [Column("CreateDate")]
        public DateTime CreateDate { get; set; }

        [Column("Message")]
        public string Text { get; set; }

        [Column("FileUrl")]
        public string FileUrl { get; set; }

        [Column("FileMimeType")]
        public string FileMimeType { get; set; }

        [Column("SenderName")]
        public string SenderName { get; set; }

        [Column("ProfileUrl")]
        public string ProfileUrl { get; set; }

        [Column("IsMe")]
        public bool IsMe { get; set; }

        [Column("ShowProfileName")]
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
        public bool ShowTimestamp
        {
            get => showTimestamp;
            set
            {
                showTimestamp = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A row counts as text whenever FileUrl is null or empty, whatever Text holds. Changing
        /// FileUrl raises no notice for this value.
        /// </summary>
        [Ignore]
        public bool IsText => string.IsNullOrEmpty(FileUrl);

        /// <summary>
        /// This is a case-sensitive substring test on the MIME type, so image/png matches and a
        /// null type gives false.
        /// </summary>
        [Ignore]
        public bool IsImage => FileMimeType != null && FileMimeType.Contains("image");

        /// <summary>
        /// Messages from today show only the time ("t"), and older ones show date and time ("g").
        /// Both use AppResources.Culture, and a null Culture makes ToString fall back to the
        /// current culture.
        /// </summary>
        [Ignore]
        public string Timestamp => CreateDate.ToString(CreateDate.Date == DateTime.Today ? "t" : "g", AppResources.Culture);
    }
}
