/*
 * Header names and value templates for requests to the chat service. AuthorizationHeaderValue is a
 * format string that takes the token as {0}. TimeoutUnauthorizedKey and TimeoutUnauthorizedValue
 * pair a header name with one value to compare against.
 */
namespace Com.BribeRa.VideoChat.Constants
{
  public static class HttpHeaders
  {
    public const string AuthorizationHeaderKey = "authorization";
    public const string AuthorizationHeaderValue = "Bearer {0}";

    public const string PlatformHeaderKey = "x-platform";

    public const string AppHeaderKey = "x-application";

    public const string AppVersionHeaderKey = "x-application-version";

		public const string AuthorizationTypeKey = "TF-Authorization-Type";
		public const string TimeoutUnauthorizedKey = "TF-Unauthorized-Reason";
		public const string TimeoutUnauthorizedValue = "auth-token-expired";
	}
}
