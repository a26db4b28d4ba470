using System;
using Newtonsoft.Json;
using BribeRa.Mobile.WebServices.Json;

namespace BribeRa.Mobile.WebServices.Models
{
	/// <summary>
	/// Member setting.
	/// </summary>
    public class MemberSetting : WebServiceError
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
        [JsonProperty("Name")]
        public string Name { get; set; }
		
		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
        [JsonProperty("description")]
        public string Description { get; set; }

		/// <summary>
		/// Gets or sets the type of the setting.
		/// </summary>
		/// <value>The type of the setting.</value>
        [JsonProperty("settingType")]
        public string SettingType { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="BribeRa.Mobile.WebServices.Models.MemberSetting"/> is user editable.
		/// </summary>
		/// <value><c>true</c> if user editable; otherwise, <c>false</c>.</value>
        [JsonProperty("isUserEditable")]
        public bool UserEditable { get; set; }
		
		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
        [JsonProperty("value")]
        public object Value { get; set; }
    	
    	/// <summary>
		/// Gets or sets the type of the value.
		/// </summary>
		/// <value>The type of the value.</value>
        [JsonProperty("valueType")]
        public string ValueType { get; set; }
		
		/// <summary>
		/// Gets or sets the default value.
		/// </summary>
		/// <value>The default value.</value>
        [JsonProperty("defaultValue")]
        public object DefaultValue { get; set; }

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
