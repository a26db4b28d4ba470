/*
 * Edits the signed-in user's profile on a private copy of the user, so the form can be compared
 * against the stored user. IsDirty reports unsaved edits by comparing nine editable fields of the
 * copy with VcUser. UpdateProfile sends those fields as JSON and, on success, replaces the app
 * user and settings. UploadFile sends an image and copies the returned image fields into both the
 * copy and VcUser.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Util;
using Com.BribeRa.VideoChat.Constants;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class ProfilePageViewModel : VideoChatWebServiceViewModel
    {
        /// <summary>
        /// Working copy that the bound properties read and write; VcUser stays unchanged until a
        /// save succeeds.
        /// </summary>
        private VideoChatUser User;

        public string Name
        {
            get => User.Name;
            set => User.Name = value;
        }

        public string Username
        {
            get => User.Username;
            set => User.Username = value;
        }

        public string Phone
        {
            get => User.Phone;
            set => User.Phone = value;
        }

        public string Company
        {
            get => User.Company;
            set => User.Company = value;
        }

        public string Role
        {
            get => User.Role;
            set => User.Role = value;
        }

        public string Website
        {
            get => User.Website;
            set => User.Website = value;
        }

        public string Facebook
        {
            get => User.Facebook;
            set => User.Facebook = value;
        }

        public string Twitter
        {
            get => User.Twitter;
            set => User.Twitter = value;
        }

        public string LinkedIn
        {
            get => User.LinkedIn;
            set => User.LinkedIn = value;
        }

        public string Email => User.Email;

        public string ProfileImage => User.ProfileImageUrl;

        public string Initials => User.Initials;

        private bool imageUploading;
        public bool ImageUploading
        {
            get => imageUploading;
            set
            {
                // Raises change for both flags because ImageNotUploading is derived from this
                // value.
                imageUploading = value;
                OnPropertyChanged(nameof(ImageUploading));
                OnPropertyChanged(nameof(ImageNotUploading));
            }
        }

        public bool ImageNotUploading => !ImageUploading;

        /// <summary>
        /// Each field is compared null-aware against VcUser. Email and the image fields are not
        /// compared, so changing only those leaves the profile clean.
        /// </summary>
        public bool IsDirty =>
            !ValidationUtil.EqualsWithNullCheck(Name, VcUser.Name) ||
            !ValidationUtil.EqualsWithNullCheck(Username, VcUser.Username) ||
            !ValidationUtil.EqualsWithNullCheck(Phone, VcUser.Phone) ||
            !ValidationUtil.EqualsWithNullCheck(Company, VcUser.Company) ||
            !ValidationUtil.EqualsWithNullCheck(Website, VcUser.Website) ||
            !ValidationUtil.EqualsWithNullCheck(Role, VcUser.Role) ||
            !ValidationUtil.EqualsWithNullCheck(Facebook, VcUser.Facebook) ||
            !ValidationUtil.EqualsWithNullCheck(Twitter, VcUser.Twitter) ||
            !ValidationUtil.EqualsWithNullCheck(LinkedIn, VcUser.LinkedIn);

        public ProfilePageViewModel()
        {
            // Copies field by field, so edits on User do not touch VcUser before UpdateProfile
            // succeeds.
            User = new VideoChatUser()
            {
                Id              = VcUser.Id,
                Name            = VcUser.Name,
                Username        = VcUser.Username,
                Email           = VcUser.Email,
                Company         = VcUser.Company,
                Role            = VcUser.Role,
                Phone           = VcUser.Phone,
                Website         = VcUser.Website,
                Facebook        = VcUser.Facebook,
                Twitter         = VcUser.Twitter,
                LinkedIn        = VcUser.LinkedIn,
                ProfileImage    = VcUser.ProfileImage,
                ProfileImageUrl = VcUser.ProfileImageUrl
            };
        }

        public async Task<bool> UpdateProfile()
        {
            IsLoading = true;

            var request = new ProfileRequest
            {
                Username = Username,
                Name     = Name,
                Phone    = Phone,
                Company  = Company,
                Website  = Website,
                Role     = Role,

                Facebook = Facebook,
                Twitter  = Twitter,
                LinkedIn = LinkedIn
            };

            var user = await PutJson<VideoChatUser>(WebServices.PutUser, request, nameof(UpdateProfile));
            if (user.IsError)
            {
                VideoChatApp.Error(user.Message);
            }
            else
            {
                // After success VcUser holds the server's user, so IsDirty now compares the copy
                // against the saved values.
                VideoChatApp.VcUser = user;
                Settings.User = user;
            }

            IsLoading = false;

            return !user.IsError;
        }

        public async Task UploadFile(string path)
        {
            ImageUploading = true;

            var filename = Path.GetFileName(path);

            // The stream stays open for the whole upload and is disposed after either outcome is
            // handled.
            using (var fileStream = File.Open(path, FileMode.Open))
            {
                var user = await PutFile<VideoChatUser>(WebServices.PutUserProfileImage, filename, fileStream, "image/jpeg", null, nameof(UploadFile));

                if (!user.IsError)
                {
                    AnalyticsHelper.Track("ProfileUploadSuccess");
                    // Image fields are written to both objects, so IsDirty is unaffected and the
                    // picture shows without a profile save.
                    User.ProfileImage = VcUser.ProfileImage = user.ProfileImage;
                    User.ProfileImageUrl = VcUser.ProfileImageUrl = user.ProfileImageUrl;

                    Settings.ProfileImage = user.ProfileImageUrl;
                    OnPropertyChanged(nameof(ProfileImage));

                    // The local file is removed only after a successful upload; on error it is
                    // kept.
                    File.Delete(path);
                }
                else
                {
                    AnalyticsHelper.Track("ProfileUploadError", new Dictionary<string, string> { { "Message", user.Message } });
                    VideoChatApp.Error(user.Message);
                }
            }

            ImageUploading = false;
        }
    }
}
