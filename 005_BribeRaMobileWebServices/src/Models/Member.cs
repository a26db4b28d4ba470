/*
 * Holds a member record read from the service, including its account, a fresh auth token and
 * timestamps, and inherits the error fields so a failed call can come back in the same object. The
 * affiliate and customer checks both read the account's Associate flag, and ToJObject builds a
 * small four-key JSON summary. AuthorizationToken is ignored by JSON, so deserialization never
 * fills it.
 */
using System;
using BribeRa.Mobile.WebServices.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BribeRa.Mobile.WebServices.Models
{
	/// <summary>
	/// Member.
	/// </summary>
	public class Member : WebServiceError
	{
        /// <summary>
        /// Returns true if the member's account is an associate account.
        /// </summary>
        /// <returns></returns>
        public bool IsAffiliate()
        {
            // Requires Account to be set: a null Account throws NullReferenceException here,
            // unlike AccountNumber, which returns null.
            return Account.Associate;
        }

        /// <summary>
        /// Returns true if the member is not an affiliate.
        /// </summary>
        /// <returns></returns>
        public bool IsCustomer()
        {
            // Pure negation of IsAffiliate, so it has the same non-null Account requirement and
            // every member is exactly one of affiliate or customer.
            return !IsAffiliate();
        }

        /// <summary>
        /// Gets the member's account number.
        /// </summary>
        /// <value>The account number.</value>
        public string AccountNumber => Account?.AccountNumber;

        /// <summary>
        /// Converts the member to a JSON object.
        /// </summary>
        /// <returns></returns>
        public JObject ToJObject()
        {
            // Builds the summary by hand rather than serializing the member, so only these four
            // values appear and none of the inherited error fields.
            JObject obj = new JObject();
            // The "id" key carries MySqlV3Id, not Id, even though Id itself serializes under "id";
            // a member with Id 12 and MySqlV3Id 40 produces "id": 40 here.
            obj.Add("id", MySqlV3Id);
            // Comes from Account through the null-conditional getter, so a member without an
            // account still gets this key, with a null value.
            obj.Add("accountNumber", AccountNumber);
            obj.Add("profileImageUrl", ProfileImageUrl);
            obj.Add("name", Name);
            // JObject.Add throws on a repeated key, so any new entry must use a name not already
            // added above.
            return obj;
        }

		/// <summary>
		/// Gets or sets the account.
		/// </summary>
		/// <value>The account.</value>
		[JsonProperty("account")]
		public MemberAccount Account { get; set; }
		
		/// <summary>
		/// Gets or sets the new auth token.
		/// </summary>
		/// <value>The new auth token.</value>
		[JsonProperty("newAuthToken", NullValueHandling = NullValueHandling.Ignore)]
        public AuthToken NewAuthToken { get; set; }

        /// <summary>
        /// Gets or sets the authorization token.
        /// </summary>
        /// <value>The authorization token.</value>
        [JsonIgnore]
        public string AuthorizationToken { get; set; }

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		[JsonProperty("id")]
		public int Id { get; set; }
		
		/// <summary>
		/// Gets or sets the account identifier.
		/// </summary>
		/// <value>The account identifier.</value>
		[JsonProperty("accountId")]
		public int AccountId { get; set; }

		/// <summary>
		/// Gets or sets the MySQL V3 identifier.
		/// </summary>
		/// <value>The MySQL V3 identifier.</value>
		[JsonProperty("mysqlV3Id")]
		public int MySqlV3Id { get; set; }

		/// <summary>
		/// Gets or sets the profile image URL.
		/// </summary>
		/// <value>The profile image URL.</value>
		[JsonProperty("profileImageUrl")]
		public string ProfileImageUrl { get; set; }

        /// <summary>
        /// Gets or sets the encoded account number and MSSQL user identifier.
        /// </summary>
        /// <value>The user encoded account mssq lv3.</value>
        [JsonProperty("encodedAccountAndMssqlUserId")]
        public string UserEncodedAccountMssqlV3 { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[JsonProperty("name")]
		public string Name { get; set; }
		
		/// <summary>
		/// Gets or sets the email.
		/// </summary>
		/// <value>The email.</value>
		[JsonProperty("email")]
		public string Email { get; set; }

		/// <summary>
		/// Gets or sets the phone.
		/// </summary>
		/// <value>The phone.</value>
		[JsonProperty("phone")]
		public string Phone { get; set; }
		
        /// <summary>
        /// Returns true if the account is the  account owner.
        /// </summary>
        /// <value><c>true</c> if account owner; otherwise, <c>false</c>.</value>
        [JsonProperty("isOwner")]
        public bool AccountOwner { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="BribeRa.Mobile.WebServices.Models.Member"/> is online.
		/// </summary>
		/// <value><c>true</c> if online; otherwise, <c>false</c>.</value>
        [JsonProperty("isOnline")]
        public bool Online { get; set; }

		/// <summary>
		/// Gets or sets the created timestamp.
		/// </summary>
		/// <value>The created timestamp.</value>
        [JsonProperty("createdAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime CreatedTimestamp { get; set; }

		/// <summary>
		/// Gets or sets the updated timestamp.
		/// </summary>
		/// <value>The updated timestamp.</value>
        [JsonProperty("updatedAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime UpdatedTimestamp { get; set; }
	}
}
