using System;
using Newtonsoft.Json;
using BribeRa.Mobile.WebServices.Json;

namespace BribeRa.Mobile.WebServices.Models
{
	/// <summary>
	/// Account package.
	/// </summary>
	public class AccountPackage : WebServiceError
	{
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		[JsonProperty("id")]
		public int Id { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
        [JsonProperty("name")]
        public string Name { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
        [JsonProperty("description")]
        public string Description { get; set; }

		/// <summary>
		/// Gets or sets the media data limit.
		/// </summary>
		/// <value>The media data limit.</value>
        [JsonProperty("mediaDataLimit", NullValueHandling = NullValueHandling.Ignore)]
        public int MediaDataLimit { get; set; }

		/// <summary>
		/// Gets or sets the custom video email template limit.
		/// </summary>
		/// <value>The custom video email template limit.</value>
        [JsonProperty("customVideoEmailTemplateLimit", NullValueHandling = NullValueHandling.Ignore)]
        public int CustomVideoEmailTemplateLimit { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this package has the ability to allow for custom branding
        /// </summary>
        /// <value><c>true</c> if this instance can request private labeling; otherwise, <c>false</c>.</value>
	    [JsonProperty("canRequestPrivateLabeling")]
        public bool CanRequestPrivateLabeling { get; set; }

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
		[JsonConverter(typeof(DateTimeConverter))]
		[JsonProperty("updatedAt", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime UpdatedTimestamp { get; set; }
	}
}
