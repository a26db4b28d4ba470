/*
 * Represents the signed-in member with its account and package, read from JSON. Computed members
 * turn the owner flag, the associate flag, the plan code, the package id and the signup date into
 * feature permissions. Most of these read Account, and some read Account.Package, without null
 * checks, so both must be loaded first. AuthorizationToken is never serialized and is filled in by
 * app code. ToJObject sends MySqlV3Id, not Id, under "id".
 */
using System;
using Com.BribeRa.VideoChat.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.Models.Core
{
    public class Member : WebServiceError
    {
        #region Properties
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("accountId")]
        public int AccountId { get; set; }

        [JsonProperty("mysqlV3Id")]
        public int MySqlV3Id { get; set; }

        [JsonProperty("profileImageUrl")]
        public string ProfileImageUrl { get; set; }

        [JsonProperty("encodedAccountAndMssqlUserId")]
        public string UserEncodedAccountMssqlV3 { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("isOwner")]
        public bool AccountOwner { get; set; }


        [JsonProperty("isOnline")]
        public bool Online { get; set; }


        [JsonProperty("signedUpAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime SignedUpTimestamp { get; set; }


        [JsonProperty("createdAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime CreatedTimestamp { get; set; }


        [JsonProperty("updatedAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime UpdatedTimestamp { get; set; }

        [JsonProperty("account")]
        public MemberAccount Account { get; set; }

        [JsonProperty("newAuthToken", NullValueHandling = NullValueHandling.Ignore)]
        public AuthToken NewAuthToken { get; set; }

        [JsonIgnore]
        public string AuthorizationToken { get; set; }
        #endregion Properties

        /// <summary>
        /// This is a public field without JsonIgnore, so Json.NET with default settings writes it
        /// out and would set it from a matching key. It is compared with the signup time converted
        /// to local time.
        /// </summary>
        public DateTime GrandfatheredPackageCutoffDate = new DateTime(2016, 4, 12);

        /// <summary>
        /// Quickly determines if the member is an affiliate or not
        /// </summary>
        public bool IsAffiliate()
        {
            // Reads Account.Associate directly, so Account must not be null. IsCustomer and
            // CanUseDownlineMessages rely on this method.
            return Account.Associate;
        }

        public bool IsCustomer()
        {
            return !IsAffiliate();
        }

        /// <summary>
        /// Null-safe: this returns null when Account is missing.
        /// </summary>
        public string AccountNumber => Account?.AccountNumber;

        /// <summary>
        /// True when the local signup time is not DateTime.MinValue and is strictly earlier than
        /// the cutoff. A signup at the cutoff's own midnight is not grandfathered.
        /// </summary>
        public bool IsGrandfathered => !DateTime.MinValue.Equals(SignedUpTimestamp.ToLocalTime()) && SignedUpTimestamp.ToLocalTime() < GrandfatheredPackageCutoffDate;

        /// <summary>
        /// Non-owners always get false. A grandfathered owner needs a package Id above 2, so 3 or 4
        /// passes, and a missing package gives false. Any other owner needs exactly 4 and reads
        /// Account.Package directly. For example, an owner on package 3 passes only when
        /// grandfathered.
        /// </summary>
        public bool CanUsePrivateLabel => IsGrandfathered ? (AccountOwner && Account?.Package?.Id > 2) : (AccountOwner && (Account.Package.Id == 4));

        public bool CanUseDownlineMessages => AccountOwner && IsAffiliate();

        /// <summary>
        /// The literal comes first, so a null PlanCode allows all three features. "Q" blocks
        /// newsletters, sign-up forms and live meetings. "R" blocks the last two. Live meetings
        /// also require AccountOwner.
        /// </summary>
        public bool CanUseVideoNewsletters => !"Q".Equals(Account.PlanCode);

        public bool CanUseSignUpForms => !"Q".Equals(Account.PlanCode) && !"R".Equals(Account.PlanCode);

        public bool CanUseLiveMeetings => AccountOwner && !"Q".Equals(Account.PlanCode) && !"R".Equals(Account.PlanCode);

        public JObject ToJObject() => new JObject
        {
            {"id", MySqlV3Id},
            {"accountNumber", AccountNumber},
            {"profileImageUrl", ProfileImageUrl},
            {"name", Name}
        };
    }
}
