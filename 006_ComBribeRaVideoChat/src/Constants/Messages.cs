/*
 * String keys for in-app notifications about deleted rooms, removal from a room or video chat,
 * participant changes, added or removed streams, and an ended call. Each key has a distinct value,
 * so one key is never mistaken for another.
 */
namespace Com.BribeRa.VideoChat.Constants
{
  public static class Messages
  {
    public const string ChatRoomDeleted = "chatroom.deleted";

    public const string RemovedFromChatRoom = "remove.from.chatroom";

    public const string RemovedFromVideoChat = "remove.from.video.chat";

    public const string ChatRoomParticipantsUpdated = "chatroom.participants.update";

    public const string StreamAdded = "add.stream";

    public const string StreamRemoved = "remove.stream";

    public const string CallkitCallEnded = "callkit.call.ended";
  }
}
