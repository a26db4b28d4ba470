using Newtonsoft.Json;

namespace BribeRa.Mobile.WebServices.Models
{
	/// <summary>
	/// Web service error.
	/// </summary>
    public class WebServiceError
    {
		/// <summary>
		/// Gets or sets a value indicating whether the web service request timed out.
		/// </summary>
		/// <value><c>true</c> if timeout; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool Timeout { get; set; }

        /// <summary>
		/// A value indicating whether the web service request returned with an error.
		/// </summary>
		/// <value><c>true</c> if this instance is error; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool IsError => IsConnectionError || Code != 0 || !string.IsNullOrWhiteSpace(Message);

		/// <summary>
		/// A value indicating whether the web service request met with a connection error.
		/// </summary>
		/// <value><c>true</c> if this instance is connection error; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool IsConnectionError { get; set; }

		/// <summary>
        /// Gets or sets the code returned from the error.
		/// </summary>
		/// <value>The code.</value>
    	[JsonProperty("code")]
        public int Code { get; set; }

		/// <summary>
		/// Gets or sets the message returned with the error.
		/// </summary>
		/// <value>The message.</value>
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
