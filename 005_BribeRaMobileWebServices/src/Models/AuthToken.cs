/*
 * Carries a token string, the member it belongs to and its expiry, parsed with the fixed-pattern
 * date converter.
 */
using System;
using BribeRa.Mobile.WebServices.Json;
using Newtonsoft.Json;

namespace BribeRa.Mobile.WebServices.Models
{
	public class AuthToken : WebServiceError
	{
		[JsonProperty("token")]
		public string Token { get; set; }
		
		[JsonProperty("User")]
		public Member User { get; set; }

		[JsonProperty("expiresAt", NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(DateTimeConverter))]
		public DateTime ExpirationDate { get; set; }
	}
}
