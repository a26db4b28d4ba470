/*
 * Represents one participant of a chat room as read from JSON, holding the participant's own mute
 * and pause flags plus a nested user whose name, image and initials are passed through for
 * binding. Mute, Pause and the toggles change a flag and then raise a change notice for the
 * matching icon property. The flags are plain auto-properties, so these methods are the only path
 * that updates a bound icon.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.Models
{
    public class VideoChatMember : Core.ObservableObject
    {
        //--------------------------------------------------
        // Properties
        //--------------------------------------------------
        #region Properties

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("user")]
        public VideoChatUser User { get; set; }

        [JsonProperty("muted")]
        public bool Muted { get; set; }

        [JsonProperty("paused")]
        public bool Paused { get; set; }

        [JsonIgnore]
        public string DisplayName => User?.DisplayName;

        [JsonIgnore]
        public string DisplayProfileImage => User?.ProfileImageUrl;

        /// <summary>
        /// These pass-through properties return null when User is missing. OwnerId and
        /// IsCurrentUser below read User.Id directly, so they require User to be set.
        /// </summary>
        [JsonIgnore]
        public string DisplayProfileInitials => User?.Initials;

        [JsonIgnore]
        public int OwnerId => User.Id;

        /// <summary>
        /// Compares against the app's VcUser by Id. VcUser must also be set before this is read.
        /// </summary>
        [JsonIgnore]
        public bool IsCurrentUser => VideoChatApp.VcUser.Id.Equals(User.Id);

        [JsonIgnore]
        public bool IsNotCurrentUser => !IsCurrentUser;

        /// <summary>
        /// The icon names are chosen only by the flag. Nothing notifies for this property except
        /// the methods below, which raise it by name.
        /// </summary>
        [JsonIgnore]
        public string AudioIcon => Muted ? "ic_mic_off_white_24dp" : "ic_mic_white_24dp";

        [JsonIgnore]
        public string VideoIcon => Paused ? "ic_videocam_off_white_24dp" : "ic_videocam_white_24dp";

        #endregion Properties

        public void ToggleMute()
        {            
            // Setting Muted raises no notice by itself, so the icon refresh is raised here right
            // after the flip.
            Muted = !Muted;

            OnPropertyChanged("AudioIcon");
        }

        public void TogglePause()
        {
            Paused = !Paused;

            OnPropertyChanged("VideoIcon");
        }

        public void Mute()
        {
            Muted = true;

            OnPropertyChanged("AudioIcon");
        }

        public void Pause()
        {
            Paused = true;
            OnPropertyChanged("VideoIcon");
        }
    }
}
