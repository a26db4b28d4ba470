/*
 * Represents the account a member belongs to: identifiers, plan code, package id and nested
 * package, role flags and timestamps, with the error fields inherited. Member reads Associate,
 * PlanCode, AccountNumber and Package from here to decide what the member may use. Member's checks
 * read Package.Id and never PackageId, so changing only PackageId alters no permission.
 */
using System;
using Com.BribeRa.VideoChat.Json;
using Newtonsoft.Json;

namespace Com.BribeRa.VideoChat.Models.Core
{
    public class MemberAccount : WebServiceError
    {
        #region Properties
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("packageId")]
        public int PackageId { get; set; }

        /// <summary>
        /// Member compares this with "Q" and "R" exactly and case-sensitively. Any other value, or
        /// null, passes those checks.
        /// </summary>
        [JsonProperty("planCode")]
        public string PlanCode { get; set; }

        /// <summary>
        /// The JSON key is profileImageUrl, but the value lands in AccountImageUrl.
        /// </summary>
        [JsonProperty("profileImageUrl")]
        public string AccountImageUrl { get; set; }

        [JsonProperty("accountNumber")]
        public string AccountNumber { get; set; }

        [JsonProperty("countryCode")]
        public string CountryCode { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("facebookUsername")]
        public string FacebookUsername { get; set; }

        [JsonProperty("twitterUsername")]
        public string TwitterUsername { get; set; }

        [JsonProperty("isAdmin")]
        public bool Admin { get; set; }

        [JsonProperty("isDeveloper")]
        public bool Developer { get; set; }

        /// <summary>
        /// Drives Member.IsAffiliate, and through it IsCustomer and CanUseDownlineMessages.
        /// </summary>
        [JsonProperty("isAssociate")]
        public bool Associate { get; set; }

        [JsonProperty("isBlockedFromSendingEmails")]
        public bool BlockedFromSendingEmails { get; set; }

        [JsonProperty("hasMonthlySubscription")]
        public bool HasMonthlySubscription { get; set; }

        /// <summary>
        /// A null date is skipped and leaves DateTime.MinValue. Member's grandfather test uses the
        /// member's own signup date, not this one.
        /// </summary>
        [JsonProperty("signedUpAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime SignupTimestamp { get; set; }

        [JsonProperty("createdAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime CreatedTimestamp { get; set; }

        [JsonProperty("updatedAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime UpdatedTimestamp { get; set; }

        [JsonProperty("package")]
        public AccountPackage Package { get; set; }
        #endregion Properties
    }
}
