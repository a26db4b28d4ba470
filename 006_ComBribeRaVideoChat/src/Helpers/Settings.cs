// Helpers/Settings.cs
using System.Runtime.CompilerServices;
using Com.BribeRa.VideoChat.Models;
using Xamarin.Essentials;

namespace Com.BribeRa.VideoChat.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
    

        /// <summary>
        /// Keys name entries in the Xamarin.Essentials Preferences store, and their exact spelling
        /// is what is saved on the device; renaming one makes existing values unreachable, and its
        /// getter then falls back to the default.
        /// </summary>
        private const string IsLoggedInKey = "isloggedinkey_key";
        private const string KeepLoggedInKey = "keeplogedIn_key";
        private const string JoinMeetingNameKey = "joinMeetingName_key";
        private const string DatabaseVersionKey = "DatabaseVersionIn_key";
        private const string FmDeviceTokenKey = "FmDeviceToken_key";
        private const string ApnsDeviceTokenKey = "ApnsDeviceToken_key";
        private const string SavePicturesToCameraRollKey = "SavePictures_key";
        private const string UserIdKey = "UserId_key";
        /// <summary>
        /// Public, unlike most keys, so code outside this class can read or write the same
        /// Preferences entry by name.
        /// </summary>
        public const string UsernameKey = "Username_key";
        private const string EmailKey = "Email_key";
        private const string NameKey = "Name_key";
        private const string ProfileImageKey = "ProfileImage_key";
        private const string PhoneKey = "Phone_key";
        private const string WebsiteKey = "Website_key";
        private const string CompanyKey = "Company_key";
        private const string RoleKey = "Role_key";
        private const string FacebookKey = "Facebook_key";
        private const string TwitterKey = "Twitter_key";
        private const string LinkedInKey = "LinkedIn_key";
        private const string AssociateKey = "Associate_key";
        private const string VideoQualityKey = "VideoQuality_key";

        /// <summary>
        /// Also public, so these entries can be addressed by the same strings outside this class.
        /// </summary>
        public const string PasswordKey = "password_key";
        public const string AuthTokenKey = "authtoken_key";

        /// <summary>
        /// Defaults are what Preferences.Get returns while a key has never been written: most
        /// strings start as null, JoinMeetingName as an empty string, VideoQuality as "medium", and
        /// KeepLoggedIn and SavePicturesToCameraRoll as true.
        /// </summary>
        private static readonly bool IsLoggedInDefault = false;
        private static readonly bool KeepLoggedInDefault = true;
        private static readonly string JoinMeetingNameDefault = "";
        /// <summary>
        /// Written by the DatabaseVersion setter when it is given null; the getter returns null,
        /// not this value, for a missing key.
        /// </summary>
        private static readonly int DatabaseVersionDefault = 1;
        private static readonly string FmDeviceTokenDefault = null;
        private static readonly string ApnsDeviceTokenDefault = null;
        private static readonly bool SavePicturesToCameraRollDefault = true;
        private static readonly int UserIdDefault = 0;
        private static readonly string UsernameDefault = null;
        private static readonly string EmailDefault = null;
        private static readonly string NameDefault = null;
        private static readonly string ProfileImageDefault = null;
        private static readonly string PhoneDefault = null;
        private static readonly string WebsiteDefault = null;
        private static readonly string CompanyDefault = null;
        private static readonly string RoleDefault = null;
        private static readonly string FacebookDefault = null;
        private static readonly string TwitterDefault = null;
        private static readonly string LinkedInDefault = null;
        private static readonly bool AssociateDefualt = false;
        private static readonly string VideoQualityDefault = "medium";

        /// <summary>
        /// Each property goes straight to Preferences on every get and set with no cached copy, so
        /// values survive app restarts and each read sees the latest write.
        /// </summary>
        public static bool IsLoggedIn
        {
            get => Preferences.Get(IsLoggedInKey, IsLoggedInDefault);

            set => Preferences.Set(IsLoggedInKey, value);
        }

        public static bool KeepLoggedIn
        {
            get => Preferences.Get(KeepLoggedInKey, KeepLoggedInDefault);

            set => Preferences.Set(KeepLoggedInKey, value);
        }

        public static string JoinMeetingName
        {
            get => Preferences.Get(JoinMeetingNameKey, JoinMeetingNameDefault);

            set => Preferences.Set(JoinMeetingNameKey, value);
        }

        public static int? DatabaseVersion
        {
            // ContainsKey lets a never-written version read as null instead of 1, so callers can
            // tell an unset version from a stored 1; once the key exists, the default passed to
            // Get is not used.
            get => Preferences.ContainsKey(DatabaseVersionKey) ? Preferences.Get(DatabaseVersionKey, DatabaseVersionDefault) : (int?)null;

            // Preferences has no nullable int, so assigning null stores 1; afterwards the getter
            // returns 1, not null, and the unset state cannot be restored through this property.
            set => Preferences.Set(DatabaseVersionKey, value ?? DatabaseVersionDefault);
        }

        /// <summary>
        /// Reads null until a token has been saved, so callers must handle a missing token.
        /// </summary>
        public static string FmDeviceToken
        {
            get => Preferences.Get(FmDeviceTokenKey, FmDeviceTokenDefault);

            set => Preferences.Set(FmDeviceTokenKey, value);
        }

        public static string ApnsDeviceToken
        {
            get => Preferences.Get(ApnsDeviceTokenKey, ApnsDeviceTokenDefault);

            set => Preferences.Set(ApnsDeviceTokenKey, value);
        }

        public static bool SavePicturesToCameraRoll
        {
            get => Preferences.Get(SavePicturesToCameraRollKey, SavePicturesToCameraRollDefault);

            set => Preferences.Set(SavePicturesToCameraRollKey, value);
        }

        /// <summary>
        /// Stored as a free-form string with no check here; until it is set it reads "medium".
        /// </summary>
        public static string VideoQuality
        {
            get => Preferences.Get(VideoQualityKey, VideoQualityDefault);

            set => Preferences.Set(VideoQualityKey, value);
        }

        /// <summary>
        /// 0 is both the default for an unset id and the value that clearing User writes.
        /// </summary>
        public static int UserId
        {
            get => Preferences.Get(UserIdKey, UserIdDefault);

            set => Preferences.Set(UserIdKey, value);
        }

        public static string Username
        {
            get => Preferences.Get(UsernameKey, UsernameDefault);

            set => Preferences.Set(UsernameKey, value);
        }

        public static string Email
        {
            get => Preferences.Get(EmailKey, EmailDefault);

            set => Preferences.Set(EmailKey, value);
        }

        public static string Name
        {
            get => Preferences.Get(NameKey, NameDefault);

            set => Preferences.Set(NameKey, value);
        }

        public static string ProfileImage
        {
            get => Preferences.Get(ProfileImageKey, ProfileImageDefault);

            set => Preferences.Set(ProfileImageKey, value);
        }

        public static string Phone
        {
            get => Preferences.Get(PhoneKey, PhoneDefault);

            set => Preferences.Set(PhoneKey, value);
        }

        public static string Website
        {
            get => Preferences.Get(WebsiteKey, WebsiteDefault);

            set => Preferences.Set(WebsiteKey, value);
        }

        public static string Company
        {
            get => Preferences.Get(CompanyKey, CompanyDefault);

            set => Preferences.Set(CompanyKey, value);
        }

        public static string Role
        {
            get => Preferences.Get(RoleKey, RoleDefault);

            set => Preferences.Set(RoleKey, value);
        }

        public static string Facebook
        {
            get => Preferences.Get(FacebookKey, FacebookDefault);

            set => Preferences.Set(FacebookKey, value);
        }

        public static string Twitter
        {
            get => Preferences.Get(TwitterKey, TwitterDefault);

            set => Preferences.Set(TwitterKey, value);
        }

        public static string LinkedIn
        {
            get => Preferences.Get(LinkedInKey, LinkedInDefault);

            set => Preferences.Set(LinkedInKey, value);
        }

        public static bool Associate
        {
            // Falls back to AssociateDefualt, false, which is also what the null branch of the
            // User setter writes.
            get => Preferences.Get(AssociateKey, AssociateDefualt);

            set => Preferences.Set(AssociateKey, value);
        }

        /// <summary>
        /// Each read builds a new VideoChatUser from thirteen stored fields, so editing the
        /// returned object changes nothing until it is assigned back; with nothing stored, it is a
        /// user with Id 0 and null strings, never null.
        /// </summary>
        public static VideoChatUser User
        {
            get => new VideoChatUser()
            {
                Id = UserId,
                Username = Username, 
                Name =Name,
                Email = Email,
                ProfileImageUrl = ProfileImage,
                Phone = Phone,
                Website = Website,
                Company = Company,
                Role = Role,
                Facebook = Facebook,
                Twitter = Twitter,
                LinkedIn = LinkedIn,
                Associate= Associate
            };


            // Fields are written one Preferences entry at a time; a new VideoChatUser property
            // needs its own key, default and property, plus a line in the getter and in both
            // branches here, to round-trip.
            set
            {
                if(value != null)
                {
                    UserId = value.Id;
                    Username = value.Username;
                    Name = value.Name;
                    Email = value.Email;
                    ProfileImage = value.ProfileImageUrl;
                    Phone = value.Phone;
                    Website = value.Website;
                    Company = value.Company;
                    Role = value.Role;
                    Facebook = value.Facebook;
                    Twitter = value.Twitter;
                    LinkedIn = value.LinkedIn;
                    Associate = value.Associate;
                }
                else
                {
                    // Null resets every field to its default instead of deleting keys, so the next
                    // User read still returns an object, with Id 0 and Associate false.
                    UserId = 0;
                    Username = null;
                    Name = null;
                    Email = null;
                    ProfileImage = null;
                    Phone = null;
                    Website = null;
                    Company = null;
                    Role = null;
                    Facebook = null;
                    Twitter = null;
                    LinkedIn = null;
                    Associate = false;
                }
            }
        }
    }
}
