/*
 * Builds every chat-service endpoint by joining VcHost with a path, so changing
 * VcHost moves all of them at once. Paths containing {0}, {1} or {2} are string.Format templates.
 * The Parameter and Param constants are the field names for the endpoint declared just above them.
 * Existing summary comments give the HTTP verb where one is stated.
 */
namespace Com.BribeRa.VideoChat.Constants
{
  public static class WebServices
  {
    /// <summary>
    /// The host for the VideoChat web service.
    /// </summary>
    public const string VcProd = "https://vc-services.cloud.example";

    /// <summary>
    /// Alternate host; VcHost uses VcProd, so nothing below is built from this one.
    /// </summary>
    public const string VcCert = "https://vc-services.cert.example";

    /// <summary>
    /// The socket constants are private; outside code sees only SocketServer and SocketServerPort,
    /// which select the production socket host and port 443.
    /// </summary>
    private const string SocketServerCert = "wss://vc-services.cert.example";

    private const string SocketServerProd = "wss://vc-services.cloud.example";

    private const int SocketServerPortProd = 443;

    /// <summary>
    /// The setting VC_SERVICES (for example http://127.0.0.1:5080) points the service host and the
    /// socket server at another backend; without it the production values stand.
    /// </summary>
    private static readonly string Services = System.Environment.GetEnvironmentVariable("VC_SERVICES");

    public static readonly string VcHost = Services ?? VcProd;

    public static readonly string SocketServer = Services == null ? SocketServerProd : Services.Replace("http", "ws");

    public static readonly int SocketServerPort = Services == null ? SocketServerPortProd : new System.Uri(Services).Port;

    /// <summary>
    /// URL Used to open a video chat from an email
    /// </summary>
    public const string LaunchFromUrl = "https://video-chat.example/#/call/{0}";

    /// <summary>
    /// POST
    /// </summary>
    public static readonly string PostSignUp = VcHost + "/users";

    /// <summary>
    /// Body field names for PostSignUp.
    /// </summary>
    public const string PostSignUpUsernameParamater = "username";

    public const string PostSignUpNameParamater = "name";

    public const string PostSignUpEmailParamater = "email";

    public const string PostSignUpPasswordParamater = "password";

    /// <summary>
    /// POST
    /// </summary>
    public static readonly string PostSession = VcHost + "/session";

    /// <summary>
    /// Field names for PostSession.
    /// </summary>
    public const string PostSessionUsernameParameter = "username";

    public const string PostSessionPasswordParameter = "password";

		public const string PostSessionTimeoutParameter = "timeout";

		/// <summary>
		/// GET
		/// </summary>
		public static readonly string GetUser = VcHost + "/user";

    /// <summary>
    /// POST
    /// </summary>
    public static readonly string PostRoom = VcHost + "/calls";

    /// <summary>
    /// Field names for PostRoom. In PostOpenTokToken, GetRoom and PostJoinRoom, {0} fills the call
    /// segment of the path.
    /// </summary>
    public const string PostRoomOwnerIdParameter = "ownerId";

    public const string PostRoomTypeParameter = "type";

    public const string PostRoomNameParameter = "name";

    public const string PostRoomPasswordParameter = "password";

    /// <summary>
    /// POST
    /// </summary>
    public static readonly string PostOpenTokToken = VcHost + "/calls/{0}/opentok/token";

    /// <summary>
    /// GET
    /// </summary>
    public static readonly string GetRoom = VcHost + "/calls/{0}?include[]=callMembers";

    /// <summary>
    /// {0} is the same call path segment; GetRoom above already asks for callMembers through its
    /// include[] query.
    /// </summary>
    public static readonly string GetRoomMembers = VcHost + "/calls/{0}/members";

    /// <summary>
    /// POST
    /// </summary>
    public static readonly string PostJoinRoom = VcHost + "/calls/{0}/join";

    /// <summary>
    /// Body field names for PostJoinRoom.
    /// </summary>
    public const string PostJoinRoomNameParameter = "name";

    public const string PostJoinRoomPasswordParameter = "password";

    /// <summary>
    /// GET
    /// </summary>
    public static readonly string GetUsers = VcHost + "/users?limit={0}&offset={1}&query={2}";

    /// <summary>
    /// GetUsers takes limit, offset and search text as {0}, {1} and {2}; for example, formatting it
    /// with 20 and 40 requests the third page of 20 users.
    /// </summary>
    public const string GetUsersQueryParameter = "query";

    /// <summary>
    /// PUT
    /// </summary>
    public static readonly string PutUser = VcHost + "/user";

    /// <summary>
    /// Body field names for PutUser, one per editable profile field.
    /// </summary>
    public const string PutUserNameParameter = "name";

    public const string PutUserUsernameParameter = "username";

    public const string PutUserPhoneParameter = "phone";

    public const string PutUserCompanyParameter = "company";

    public const string PutUserRoleParameter = "role";

    public const string PutUserWebsiteParameter = "website";

    public const string PutUserFacebookParameter = "facebook";

    public const string PutUserTwitterParameter = "twitter";

    public const string PutUserLinkedInParameter = "linkedin";

    /// <summary>
    /// PUT
    /// </summary>
    public static readonly string PutUserPassword = VcHost + "/user/password";

    /// <summary>
    /// PutUserPassword sends oldPassword and newPassword; PutUserPasswordParameter is a separate
    /// "password" field name.
    /// </summary>
    public const string PutUserPasswordCurrentParam = "oldPassword";

    public const string PutUserPasswordNewParam = "newPassword";

    public const string PutUserPasswordParameter = "password";

    public static readonly string PutUserProfileImage = VcHost + "/user/profile-image";

    /// <summary>
    /// GET
    /// </summary>
    public static readonly string GetUserFriends = VcHost + "/user/friends";

    /// <summary>
    /// PUT
    /// </summary>
    public static readonly string PutUserFriends = VcHost + "/user/friends/{0}";

    /// <summary>
    /// DELETE
    /// </summary>
    public static readonly string DeleteUserFriends = VcHost + "/user/friends/{0}";

    /// <summary>
    /// PutUserFriends and DeleteUserFriends share one path template and differ only in HTTP method;
    /// isFavorite is the body field for the PUT.
    /// </summary>
    public const string PutUserFriendsFavoriteParameter = "isFavorite";

    /// <summary>
    /// Asks the server to embed the requestor and requestee in each friend request it returns.
    /// </summary>
    public static readonly string GetUserFriendRequests = VcHost + "/user/friends/requests?include[]=requestor&include[]=requestee";

    public static readonly string PostUserFriendRequests = VcHost + "/user/friends/requests";

    /// <summary>
    /// Body field for PostUserFriendRequests. PutUserFriendRequest and DeleteUserFriendRequest
    /// share one path, with {0} filling the request segment.
    /// </summary>
    public const string PostUserFriendRequesteeIdParameter = "requesteeId";

    public static readonly string PutUserFriendRequest = VcHost + "/user/friends/requests/{0}";

    public static readonly string DeleteUserFriendRequest = VcHost + "/user/friends/requests/{0}";

    /// <summary>
    /// GetChatRoom and DeleteChatRoom share one path, as do the two member endpoints, so only the
    /// HTTP method tells them apart; member lists go under "members".
    /// </summary>
    public static readonly string GetChatRoom = VcHost + "/chat-rooms/{0}";

    /// <summary>
    /// GET
    /// </summary>
    public static readonly string GetChatRooms = VcHost + "/user/chat-rooms";

    public static readonly string DeleteChatRoom = VcHost + "/chat-rooms/{0}";

    public static readonly string PostChatRoomMembers = VcHost + "/chat-rooms/{0}/members";

    public static readonly string DeleteChatRoomMembers = VcHost + "/chat-rooms/{0}/members";

    public const string ChatRoomMembersParam = "members";

    /// <summary>
    /// Archive and unarchive are separate paths on the same room segment {0}.
    /// </summary>
    public static readonly string PutChatRoomArchive = VcHost + "/chat-rooms/{0}/archive";

    public static readonly string PutChatRoomUnarchive = VcHost + "/chat-rooms/{0}/unarchive";

    /// <summary>
    /// PostChatRoom takes name, type and members as body fields.
    /// </summary>
    public static readonly string PostChatRoom = VcHost + "/chat-rooms";

    public const string PostChatRoomNameParameter = "name";

    public const string PostChatRoomTypeParameter = "type";

    public const string PostChatRoomMembersParameter = "members";

    /// <summary>
    /// The limit of 100 is fixed inside the template rather than passed as a format argument; {0}
    /// fills the room segment.
    /// </summary>
    public static readonly string GetChatRoomAttachments = VcHost + "/chat-rooms/{0}/attachments?limit=100";

    public static readonly string PostChatRoomAttachments = VcHost + "/chat-rooms/{0}/attachments";

    /// <summary>
    /// POST
    /// </summary>
    public static readonly string PostRegisterDevice = VcHost + "/user/devices/{0}";

    /// <summary>
    /// apsId is the body field for device registration; DeleteRegisterDevice uses the same path,
    /// with {0} filling the device segment.
    /// </summary>
    public const string PostRegisterDeviceApsId = "apsId";

    public static readonly string DeleteRegisterDevice = VcHost + "/user/devices/{0}";

    /// <summary>
    /// Account recovery takes the username field.
    /// </summary>
    public static readonly string PostResetPassword = VcHost + "/account/recover";

    public const string PostResetPasswordUsernameParam = "username";

    /// <summary>
    /// GetCallHistory and DeleteAllCallHistory share one path; DeleteCallHistory adds one entry's
    /// segment as {0}.
    /// </summary>
    public static readonly string GetCallHistory = VcHost + "/user/call-history";

    public static readonly string DeleteAllCallHistory = VcHost + "/user/call-history";

    public static readonly string DeleteCallHistory = VcHost + "/user/call-history/{0}";

    /// <summary>
    /// Linking and unlinking share one path; linking sends the accountNumber and password fields.
    /// </summary>
    public static readonly string PostLinkAccount = VcHost + "/integrations/bribera";

    /// <summary>
    /// DELETE
    /// </summary>
    public static readonly string DeleteLinkAccount = VcHost + "/integrations/bribera";

    public const string PostLinkAccountMemberId = "accountNumber";

    public const string PostLinkAccountPassword = "password";

    /// <summary>
    /// liveswitch
    /// POST Register the logged in user.
    /// </summary>
    public static readonly string PostLiveSwitchRegisterToken = VcHost + "/meetings/{0}/liveswitch/token/register";

    /// <summary>
    /// liveswitch
    /// POST requests a token by the system. 
    /// Join the logged in user and a meetingId.
    /// </summary>
    public static readonly string PostLiveSwitchJoinToken = VcHost + "/meetings/{0}/liveswitch/token/join";
  }
}
