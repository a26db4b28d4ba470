namespace BribeRa.Mobile.WebServices.Constants
{
	/// <summary>
	/// Constants for http web service request headers.
	/// </summary>
	public static class HttpHeaders
	{
		/// <summary>
		/// A constant value containing the web service header's authorization token key.
		/// </summary>
		public const string AuthorizationHeaderKey = "authorization";

		/// <summary>
		/// A constant value containing the web service header's authorization token value.
		/// </summary>
		public const string AuthorizationHeaderValue = "Bearer {0}";

        /// <summary>
        /// A constant value containing the web service header's platform key.
        /// </summary>
        public const string PlatformHeaderKey = "x-platform";

        /// <summary>
        /// A constant value containing the web service header's application name key.
        /// </summary>
        public const string AppHeaderKey = "x-application";
        
        /// <summary>
        /// A constant value containing the web service header's application version key.
        /// </summary>
        public const string AppVersionHeaderKey = "x-application-version";

        /// <summary>
        /// A constant value containing the web service header's user's authorization type key.
        /// </summary>
        public const string AuthorizationTypeKey = "TF-Authorization-Type";

		/// <summary>
		/// A constant value containing the web service header's unauthorized response key.
		/// </summary>
        public const string TimeoutUnauthorizedKey = "TF-Unauthorized-Reason";

		/// <summary>
		/// A constant value containing the web service header's unauthorized response value.
		/// </summary>
        public const string TimeoutUnauthorizedValue = "auth-token-expired";
	}
}
