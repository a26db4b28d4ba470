/*
 * Holds one call-log entry that is read from JSON and stored in a SQLite table named CallHistory.
 * The nested Caller and Callee users arrive from JSON but are ignored by SQLite. FlattenJson must
 * therefore run before saving: it copies their id, name, initials and image URL into flat columns
 * and drops the nested objects. The many computed properties are excluded from both JSON and the
 * table. They compare the stored ids with VideoChatApp.VcUser.Id to decide which side of the call
 * the current user was on, and from that pick the other party's details, the direction icon and
 * the text color for display.
 */
using System;
using Newtonsoft.Json;
using Com.BribeRa.VideoChat.Json;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Util;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Theme;
using Xamarin.Forms;
using SQLite;

namespace Com.BribeRa.VideoChat.Models
{
    [Table("CallHistory")]
    [JsonConverter(typeof(CallHistoryConverter))]
    public class CallHistory
    {
        [PrimaryKey]
        [Column("Id")]
        [JsonProperty("id")]
        public int Id { get; set; }

        [Ignore]
        [JsonProperty("caller")]
        public VideoChatUser Caller { get; set; }

        [Ignore]
        [JsonProperty("callee")]
        public VideoChatUser Callee { get; set; }

        [Column("Type")]
        [JsonProperty("type")]
        public string CallType { get; set; }

        /// <summary>
        /// Left at DateTime.MinValue when the call was never answered; IsAnswered depends on that
        /// default.
        /// </summary>
        [Column("AnswerTime")]
        [JsonProperty("answeredAt")]
        [JsonConverter(typeof(JsonLocalDateTimeConverter))]
        public DateTime AnsweredTimestamp { get; set; }

        [Column("CreateTime")]
        [JsonProperty("createdAt")]
        [JsonConverter(typeof(JsonLocalDateTimeConverter))]
        public DateTime CreateTimestamp { get; set; }

        [Column("CallerId")]
        [JsonIgnore]
        public int CallerId { get; set; }

        [Column("CallerName")]
        [JsonIgnore]
        public string CallerName { get; set; }

        [Column("CallerInitials")]
        [JsonIgnore]
        public string CallerInitials { get; set; }

        [Column("CallerProfileUrl")]
        [JsonIgnore]
        public string CallerProfileUrl { get; set; }

        [Column("CalleeId")]
        [JsonIgnore]
        public int CalleeId { get; set; }

        [Column("CalleeName")]
        [JsonIgnore]
        public string CalleeName { get; set; }

        [Column("CalleeInitials")]
        [JsonIgnore]
        public string CalleeInitials { get; set; }

        [Column("CalleeProfileUrl")]
        [JsonIgnore]
        public string CalleeProfileUrl { get; set; }

        /// <summary>
        /// Compared against the signed-in user's id, so the result follows whatever
        /// VideoChatApp.VcUser currently is. The flat CalleeId it reads is set by FlattenJson or
        /// loaded from the table.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool IsCallee { get { return object.Equals(CalleeId, VideoChatApp.VcUser.Id); } }

        [Ignore]
        [JsonIgnore]
        public bool IsCaller { get { return object.Equals(CallerId, VideoChatApp.VcUser.Id); } }

        [Ignore]
        [JsonIgnore]
        public bool IsAudioCall { get { return object.Equals(CallType, "AO"); } }

        /// <summary>
        /// Any type other than "AO", including null, counts as video.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool IsVideoCall { get { return !IsAudioCall; } }

        [Ignore]
        [JsonIgnore]
        public bool IsAnswered { get { return !object.Equals(AnsweredTimestamp, DateTime.MinValue); } }

        [Ignore]
        [JsonIgnore]
        public bool IsCallMade { get { return IsCaller && IsAnswered; } }

        [Ignore]
        [JsonIgnore]
        public bool IsCallReceived { get { return IsCallee && IsAnswered; } }

        [Ignore]
        [JsonIgnore]
        public bool IsCallMissed { get { return IsCallee && !IsAnswered; } }

        [Ignore]
        [JsonIgnore]
        public bool IsCallMissedOutgoing { get { return IsCaller && !IsAnswered; } }

        /// <summary>
        /// Shows the other party. When the current user placed the call, this is the callee's
        /// image; otherwise it is the caller's, which also covers entries where the user is neither
        /// side.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string DisplayProfileImage { get { return IsCaller ? CalleeProfileUrl : CallerProfileUrl; } }

        [Ignore]
        [JsonIgnore]
        public string DisplayName { get { return IsCaller ? CalleeName : CallerName; } }

        [Ignore]
        [JsonIgnore]
        public string DisplayInitials { get { return IsCaller ? CalleeInitials : CallerInitials; } }

        [Ignore]
        [JsonIgnore]
        public string DisplayCallType { get { return IsAudioCall ? AppResources.AudioCall : AppResources.VideoCall; } }

        [Ignore]
        [JsonIgnore]
        public string DisplayTimestamp { get { return DateUtil.FormatRecentCallTimestamp(CreateTimestamp, AppResources.Culture); } }

        /// <summary>
        /// Only missed incoming calls turn red; missed outgoing calls keep the theme text color.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public Color TextColor { get { return IsCallMissed ? Color.Red : ThemeHelper.Theme.PageTextColor; } }

        [Ignore]
        [JsonIgnore]
        public string CallIcon
        {
            get
            {
                // An entry where the current user is neither caller nor callee matches none of
                // these cases and gets an empty icon name.
                if (IsCallMade)
                    return "ic_call_made_black_24dp";
                else if (IsCallMissed)
                    return "ic_call_missed_black_24dp";
                else if (IsCallReceived)
                    return "ic_call_received_black_24dp";
                else if (IsCallMissedOutgoing)
                    return "ic_call_missed_outgoing_black_24dp";
                else
                    return "";
            }
        }

        public CallHistory()
        {
        }

        /// <summary>
        /// A side that is already null keeps its existing flat columns. Because the nested objects
        /// are cleared, a second call leaves the copied values unchanged.
        /// </summary>
        public void FlattenJson()
        {
            if (Caller != null)
            {
                CallerId = Caller.Id;
                CallerName = Caller.DisplayName;
                CallerProfileUrl = Caller.ProfileImageUrl;
                CallerInitials = Caller.Initials;
                Caller = null;
            }
            if (Callee != null)
            {
                CalleeId = Callee.Id;
                CalleeName = Callee.DisplayName;
                CalleeProfileUrl = Callee.ProfileImageUrl;
                CalleeInitials = Callee.Initials;
                Callee = null;
            }
        }
    }
}
