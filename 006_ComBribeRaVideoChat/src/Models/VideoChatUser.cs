/*
 * Represents a user that is both read from JSON and stored as an SQLite row keyed by UserId.
 * Computed members carry Ignore and JsonIgnore, so they are neither stored nor serialized. Status
 * is a free string, and only the exact online constant counts as online. Equality and hashing use
 * Id alone, so copies with different names but the same Id match in Contains, Distinct or
 * dictionary lookups. ToJObject writes an outgoing body with keys spelled by hand.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace Com.BribeRa.VideoChat.Models
{
    public class VideoChatUser : Core.WebServiceError
    {
        //--------------------------------------------------
        // Variables
        //--------------------------------------------------
        #region Variables

        public const string StatusOnline = "online";
        /// <summary>
        /// StatusOffline is not read in this class. Any Status other than exactly "online" makes
        /// Online false.
        /// </summary>
        public const string StatusOffline = "offline";

        #endregion Variables

        //--------------------------------------------------
        // Properties
        //--------------------------------------------------
        #region Properties

        [PrimaryKey]
        [Column("UserId")]
        [JsonProperty("id")]
        public int Id { get; set; }

        [Column("Username")]
        [JsonProperty("username")]
        public string Username { get; set; }

        [Column("Email")]
        [JsonProperty("email")]
        public string Email { get; set; }

        [Column("Name")]
        [JsonProperty("name")]
        public string Name { get; set; }

        [Column("ProfileImage")]
        [JsonProperty("profileImage")]
        public string ProfileImage { get; set; }

        [Column("ProfileImageUrl")]
        [JsonProperty("profileImageUrl")]
        public string ProfileImageUrl { get; set; }

        [Column("Status")]
        [JsonProperty("status")]
        public string Status { get; set; }

        // Public Profile Properties
        //--------------------------------------------------
        #region Public Profile Properties

        [Column("Phone")]
        [JsonProperty("phone")]
        public string Phone { get; set; }

        [Column("Company")]
        [JsonProperty("company")]
        public string Company { get; set; }

        [Column("Role")]
        [JsonProperty("role")]
        public string Role { get; set; }

        [Column("Website")]
        [JsonProperty("website")]
        public string Website { get; set; }

        [Column("Facebook")]
        [JsonProperty("facebook")]
        public string Facebook { get; set; }

        [Column("Twitter")]
        [JsonProperty("twitter")]
        public string Twitter { get; set; }

        [Column("LinkedIn")]
        [JsonProperty("linkedIn")]
        public string LinkedIn { get; set; }

        [Column("IsAssociate")]
        [JsonProperty("isAssociate")]
        public bool Associate { get; set; }

        #endregion Public Profile Properties

        //--------------------------------------------------
        // JsonIgnore Properties
        //--------------------------------------------------
        #region JsonIgnore

        [Ignore]
        [JsonIgnore]
        public string DisplayName => !string.IsNullOrWhiteSpace(Name) ? Name : Username;

        /// <summary>
        /// The comparison is exact and case-sensitive, so "Online", null or an empty string all
        /// give false.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool Online => StatusOnline.Equals(Status);

        /// <summary>
        /// Builds initials from DisplayName, which is Name or else Username. For example, "ann
        /// marie smith" splits to "ann", "", "marie", "smith", gives A, M, S after empty parts are
        /// dropped, and keeps first and last to return "AS". "cher" gives "C", and a blank display
        /// name gives "".
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string Initials
        {
            get
            {
                string response = "";

                if (string.IsNullOrEmpty(DisplayName))
                    return "";

                // Trimming first keeps outer spaces from making the first or last piece empty.
                // Repeated inner spaces still make empty pieces, which the Where below drops.
                var names = DisplayName?.Trim().Split(' ');

                if (names.Length > 0)
                {
                    // Use first and last names
                    var vals = names.Where(n => n.Length > 0).Select(n => n.Substring(0, 1).ToUpper()).ToArray();
                    // With two or more letters only the first and last are kept, so the result is
                    // at most two characters.
                    if (vals.Length > 1)
                    {
                        vals = new [] {vals[0], vals[vals.Length - 1]};
                    }

                    response = string.Join(string.Empty, vals);
                }

                return response;
            }
        }

        #endregion JsonIgnore

        #endregion Properties

        //--------------------------------------------------
        // Methods
        //--------------------------------------------------
        #region Methods

        public override int GetHashCode()
        {
            // The result is 91 plus the Id's hash, which for an int is the Id itself. For example,
            // Id 5 hashes to 96, so hashes stay consistent with Equals, which also compares only
            // Id.
            const int hashingBase = 13;
            const int hashingMultiplier = 7;

            // With unchecked, an Id near int.MaxValue wraps to a negative hash instead of throwing
            // when overflow checking is on.
            unchecked // Overflow is fine, just wrap
            {
                return hashingBase * hashingMultiplier + Id.GetHashCode();
            }
        }

        public override bool Equals(object obj) {
            if (obj == null)
                return false;

            // A null or non-user object returns false. Any VideoChatUser with the same Id is
            // equal, whatever its other fields hold.
            var objAsUser = obj as VideoChatUser;
            if (objAsUser == null)
                return false;

            return Id.Equals(objAsUser.Id);
        }

        /// <summary>
        /// These keys are spelled independently of the JsonProperty attributes, so renaming an
        /// attribute needs a matching edit here. The LinkedIn key is "linkedin" here but "linkedIn"
        /// on the attribute.
        /// </summary>
        public JObject ToJObject() => new JObject
        {
            {"id", Id},
            {"username", Username},
            {"email", Email},
            {"name", Name},
            {"status", Status},
            {"profileImageUrl", ProfileImageUrl},
            {"profileImage", ProfileImage},
            {"phone", Phone},
            {"company", Company},
            {"role", Role},
            {"website", Website},
            {"facebook", Facebook},
            {"twitter", Twitter},
            {"linkedin", LinkedIn},
            {"isAssociate", Associate}
        };

        #endregion Methods
    }
}
