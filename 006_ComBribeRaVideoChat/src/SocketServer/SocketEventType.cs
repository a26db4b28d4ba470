using System;

namespace Com.BribeRa.VideoChat.SocketServer
{
	/// <summary>
	/// Contains the supported event types supported by the SocketIoServer implementation
	/// </summary>
	public static class SocketEventType
	{
		/// <summary>
		/// Type used to subscribe to specific events. Example: Subscribing to chatRoom or user or socialCall with the given id
		/// </summary>
		public const String Subscribe = "subscribe";

		/// <summary>
		/// Type used to unsubscribe to specific events. Example: Unsubscribing from chatRoom or user or socialCall with the given id
		/// </summary>
		public const String Unsubscribe = "unsubscribe";

		/// <summary>
		/// Type used to subscribe to firebase events and subscribe to the provided channel topic.
		/// </summary>
		public const String FcmSubscribe = "fcm:chatRoom:subscribe";

		/// <summary>
		/// Type used to subscribe to firebase events and unsubscribe from the provided channel topic.
		/// </summary>
		public const String FcmUnsubscribe = "fcm:chatRoom:unsubscribe";

		/// <summary>
		/// Type containing ConnectionArgs to start listening for user specific events.
		/// </summary>
		public const String SubscribeUser = "user:{0}";

		/// <summary>
		/// Type containing ConnectionArgs to start listening for chatRoom specific events.
		/// </summary>
		public const String SubscribeGroupChat = "chatRoom:{0}";

		/// <summary>
		/// Type containing ConnectionArgs to start listening for socialCall specific events.
		/// </summary>
		public const String SubscribeCall = "call:{0}";

		/// <summary>
		/// Type used to send a message to a room. 
		/// </summary>
		public const String MessageSend = "chatRoom:message:add";

		/// <summary>
		/// Type used to retrieve who is online on this app.
		/// </summary>
		public const String OnlineStatusChange = "user:online-status";

		/// <summary>
		/// Type used to indicate that a room is deleted.
		/// </summary>
		public const String DeleteRoom = "chatRoom:delete";

		/// <summary>
		/// Type used to indicate that a room is edited.
		/// </summary>
		public const String EditRoom = "chatRoom:update";

		/// <summary>
		/// Type used to indicate that a new user received an invitation to a room.
		/// </summary>
		public const String InviteUserToChatRoom = "chatRoom:invite";

		/// <summary>
		/// Type used to indicate that a new user is added to a room.
		/// </summary>
		public const String AddUsersToChatRoom = "chatRoom:members:invite";

		/// <summary>
		/// Type used to indicate that a user is kicked out of the chatRoom.
		/// </summary>
		public const String KickChatRoom = "chatRoom:member:kick";

		/// <summary>
		/// Type used to leave the event stream.
		/// </summary>
		public const String LeaveChatRoom = "chatRoom:member:leave";

		/// <summary>
		/// Type used to indicate that a new friend request is added.
		/// </summary>
		public const String FriendRequest = "user:friendRequest";

		/// <summary>
		/// Type used to indicate that a call is emitted to a socket.
		/// </summary>
		public const String DirectCallEvent = "user:call:incoming";

		/// <summary>
		/// Type used to indicate that no one can speak anymore within the call room.
		/// </summary>
		public const String MuteAll = "call:members:mute";

		/// <summary>
		/// Type used to indicate that everybody can speak again within the call room.
		/// </summary>
		public const String UnMuteAll = "call:members:unmute";

		/// <summary>
		/// Type used to change something for everyone within the room, such as mic or camera.
		/// </summary>
		public const String OwnerMediaEvent = "call:members:toggle-media";

		/// <summary>
		/// Type used to kick someone from the call.
		/// </summary>
		public const String KickCall = "call:members:kick";

		/// <summary>
		/// Type used to ban someone from entering a room.
		/// </summary>
		public const String BanCall = "call:members:ban";

		/// <summary>
		/// Type used to answer a call or accept/decline.
		/// </summary>
		public const String AnswerCall = "call:answer";
	}
}
