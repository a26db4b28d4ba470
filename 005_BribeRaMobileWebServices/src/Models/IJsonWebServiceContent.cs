namespace BribeRa.Mobile.WebServices.Models
{
	/// <summary>
	/// Interface fetching a JSON-like string for use in a WebServiceRequest
	/// </summary>
	public interface IJsonWebServiceContent
	{
        /// <summary>
        /// Converts the object to a JSON-like string for use with a web service request.
        /// </summary>
        /// <returns>The JSON content.</returns>
		string ToJsonContent();
	}

}
