/*
 * Wraps a service reply as an error object plus a typed result, with IsError true on a connection
 * failure or whenever Error is present. Code and Message read through to Error, giving 0 and an
 * empty string while it is null.
 */
using Newtonsoft.Json;

namespace BribeRa.Mobile.WebServices.Models
{
	/// <summary>
	/// Web service response.
    /// 
    /// <T>The type of data contained in the response.</T>
	/// </summary>
	public class WebServiceResponse<T>
    {
        /// <summary>
        /// Gets or sets the error object containing the response's error code and message.
        /// </summary>
        /// <value>The error.</value>
        [JsonProperty("error")]
        public WebServiceError Error { get; set; }
        
        /// <summary>
        /// Gets or sets the response's result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty("result")]
        public T Result { get; set; }

        /// <summary>
        /// A value indicating whether this web service's request failed with an exception.
        /// </summary>
        /// <value><c>true</c> if connection is error; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool IsConnectionError { get; set; }

        /// <summary>
        /// A value indicating whether the response is error.
        /// </summary>
        /// <value><c>true</c> if this instance is error; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool IsError => IsConnectionError || Error != null;
			            
        /// <summary>
        /// Gets or sets the response's error code.
        /// </summary>
        /// <value>The code.</value>
        [JsonIgnore]
        public int Code
        {
            get
            {
                // 0 stands for no error when the error object is missing.
                return Error == null ? 0 : Error.Code;
            }
            set
            {
                // Setting the code creates the error object on demand, so any write, even of 0,
                // makes Error non-null and IsError true.
                if (Error == null)
                {
                    Error = new WebServiceError();
                }
                Error.Code = value;
            }
        }

		/// <summary>
		/// Gets or sets the response's message.
		/// </summary>
		/// <value>The message.</value>
        [JsonIgnore]
        public string Message
        {
            get
            {
                // Empty string only when Error is absent; an Error without a message still returns
                // null.
                return Error == null ? "" : Error.Message;
            }
            set
            {
                if (Error == null)
                {
                    // Same lazy creation as Code: assigning any message, including null, marks the
                    // response as an error.
                    Error = new WebServiceError();
                }
                Error.Message = value;
            }
        }
    }
}
