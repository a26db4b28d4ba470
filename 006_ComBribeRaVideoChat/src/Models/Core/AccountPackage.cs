/*
 * Describes an account plan as returned by the service: a name and description, two numeric
 * limits, a private-label flag and timestamps, with the error fields inherited. Member reads this
 * package's Id to decide private-label access.
 */
using System;
using Com.BribeRa.VideoChat.Json;
using Newtonsoft.Json;

namespace Com.BribeRa.VideoChat.Models.Core
{
    public class AccountPackage : WebServiceError
    {
        #region Properties
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null is skipped, so 0 can mean either a real zero
        /// limit or no value.
        /// </summary>
        [JsonProperty("mediaDataLimit", NullValueHandling = NullValueHandling.Ignore)]
        public int MediaDataLimit { get; set; }

        [JsonProperty("customVideoEmailTemplateLimit", NullValueHandling = NullValueHandling.Ignore)]
        public int CustomVideoEmailTemplateLimit { get; set; }

        [JsonProperty("canRequestPrivateLabeling")]
        public bool CanRequestPrivateLabeling { get; set; }

        /// <summary>
        /// A null date is skipped and leaves DateTime.MinValue. Non-null values are read through
        /// DateTimeConverter.
        /// </summary>
        [JsonProperty("createdAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime CreatedTimestamp { get; set; }

        [JsonProperty("updatedAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime UpdatedTimestamp { get; set; }
        #endregion Properties
    }
}
