/*
 * Exposes the signed-in user's profile fields, the app version and two switches to a settings
 * page. Profile properties read straight through VcUser with no cached copy, so a bound page only
 * sees a changed profile after ProfileUpdated raises change notices; that method covers Name and
 * ProfileImage but not Email or Initials. The album switch keeps its value in Settings, while the
 * personalized-room flag lives only in this instance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Resources;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class SettingsPageViewModel : VideoChatViewModel
    {
        public string Name
        {
            get { return VcUser.DisplayName; }
        }

        public string Email
        {
            get { return VcUser.Email; }
        }

        public string ProfileImage
        {
            get
            {
                return VcUser.ProfileImageUrl;
            }
        }

        public string Initials
        {
            get
            {
                return VcUser.Initials;
            }
        }

        /// <summary>
        /// Held only in memory and never written to Settings, so every new instance starts as
        /// false.
        /// </summary>
        private bool personalizedRoom;
        public bool EnablePersonalizedRoom
        {
            get
            {
                return personalizedRoom;
            }
            set
            {
                personalizedRoom = value;
                OnPropertyChanged(nameof(EnablePersonalizedRoom));
            }
        }

        public string Version
        {
            get
            {
                // Puts the version first and the build in parentheses, giving a string shaped like
                // "2.0 (15)".
                return string.Format("{0} ({1})",
                    Xamarin.Essentials.AppInfo.VersionString,
                    Xamarin.Essentials.AppInfo.BuildString);
            }
        }

        public bool SavePicturesToAlbum
        {
            get { return Settings.SavePicturesToCameraRoll; }
            set
            {
                // Skipping an unchanged value avoids a redundant store write, a change notice and
                // a duplicate analytics event when a binding sets the same value again.
                if (Settings.SavePicturesToCameraRoll != value)
                {
                    Settings.SavePicturesToCameraRoll = value;
                    OnPropertyChanged(nameof(SavePicturesToAlbum));
                    AnalyticsHelper.Track("SettingsSaveToAlbum", new Dictionary<string, string> {{"Value", value.ToString()}});
                }
            }
        }

        public SettingsPageViewModel()
        {
        }


        public void ProfileUpdated()
        {
            OnPropertyChanged("Name");
            OnPropertyChanged("ProfileImage");
        }
    }
}
