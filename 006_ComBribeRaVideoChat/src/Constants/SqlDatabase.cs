/*
 * Version number of the local SQLite schema and the names of its tables. The strings are the
 * actual table names, so changing one points the code at a different table.
 */
namespace Com.BribeRa.VideoChat.Constants
{
  public static class SqlDatabase
  {
    public const int DatabaseVersion = 19;

    public const string TableFriends = "Friends";

    public const string TableChatRooms = "ChatRooms";

    public const string TableChatRoomMessages = "ChatRoomMessages";

    public const string TableChatRoomParticipants = "ChatRoomParticipant";

		public const string TableCallHistory = "CallHistory";
	}
}
