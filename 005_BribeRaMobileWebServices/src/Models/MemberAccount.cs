using System;
using Newtonsoft.Json;
using BribeRa.Mobile.WebServices.Json;

namespace BribeRa.Mobile.WebServices.Models
{
	/// <summary>
	/// Member account.
	/// </summary>
	public class MemberAccount : WebServiceError
	{
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		[JsonProperty("id")]
		public int Id { get; set; }

		/// <summary>
		/// Gets or sets the package identifier.
		/// </summary>
		/// <value>The package identifier.</value>
		[JsonProperty("packageId")]
		public int PackageId { get; set; }

		/// <summary>
		/// Gets or sets the plan code.
		/// </summary>
		/// <value>The plan code.</value>
        [JsonProperty("planCode")]
        public string PlanCode { get; set; }

        /// <summary>
        /// Gets or sets the account image URL.
        /// </summary>
        /// <value>The account image URL.</value>
        [JsonProperty("profileImageUrl")]
        public string AccountImageUrl { get; set; }

        /// <summary>
        /// Gets or sets the account number.
        /// </summary>
        /// <value>The account number.</value>
        [JsonProperty("accountNumber")]
        public string AccountNumber { get; set; }

		/// <summary>
		/// Gets or sets the country code.
		/// </summary>
		/// <value>The country code.</value>
        [JsonProperty("countryCode")]
        public string CountryCode { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
        [JsonProperty("name")]
        public string Name { get; set; }

		/// <summary>
		/// Gets or sets the facebook username.
		/// </summary>
		/// <value>The facebook username.</value>
        [JsonProperty("facebookUsername")]
        public string FacebookUsername { get; set; }

		/// <summary>
		/// Gets or sets the twitter username.
		/// </summary>
		/// <value>The twitter username.</value>
        [JsonProperty("twitterUsername")]
        public string TwitterUsername { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="BribeRa.Mobile.WebServices.Models.MemberAccount"/> is administrator.
		/// </summary>
		/// <value><c>true</c> if administrator; otherwise, <c>false</c>.</value>
        [JsonProperty("isAdmin")]
        public bool Admin { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="BribeRa.Mobile.WebServices.Models.MemberAccount"/> is developer.
		/// </summary>
		/// <value><c>true</c> if developer; otherwise, <c>false</c>.</value>
        [JsonProperty("isDeveloper")]
        public bool Developer { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="BribeRa.Mobile.WebServices.Models.MemberAccount"/> is associate.
		/// </summary>
		/// <value><c>true</c> if associate; otherwise, <c>false</c>.</value>
        [JsonProperty("isAssociate")]
        public bool Associate { get; set; }

		/// <summary>
		/// Gets or sets the signup timestamp.
		/// </summary>
		/// <value>The signup timestamp.</value>
        [JsonProperty("signedUpAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime SignupTimestamp { get; set; }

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

		/// <summary>
		/// Gets or sets the package.
		/// </summary>
		/// <value>The package.</value>
        [JsonProperty("package")]
        public AccountPackage Package { get; set; }
	}
}
