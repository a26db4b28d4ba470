/*
 * Builds the chatRoom:update message that renames a room, nesting the new name as
 * payload.room.name on the room's channel.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class EditRoomEvent : VideoChatSocketMessage
    {
        public EditRoomEvent(string chatRoomId, string newName)
        {
            Channel = "chatRoom:" + chatRoomId;
            EventType = "chatRoom:update";

            // Only the name is set here; Id and OwnerId stay null and 0.
            Payload = new EditRoomWrapper
            {
                Room = new EditRoomNameWrapper { NewName = newName }
            };
        }

        [JsonProperty("payload")]
        public EditRoomWrapper Payload;

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Payload.ToJObject());
        }
    }

    public class EditRoomWrapper
    {
        /// <summary>
        /// Room must be set before ToJObject, because Room.ToJObject is called on it.
        /// </summary>
        [JsonProperty("room")]
        public EditRoomNameWrapper Room { get; set; }

        public JObject ToJObject()
        {
            return new JObject
            {
                { "room", Room.ToJObject() }
            };
        }
    }

    public class EditRoomNameWrapper
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("ownerId")]
        public int OwnerId { get; set; }
        [JsonProperty("name")]
        public string NewName { get; set; }

        /// <summary>
        /// Writes only the name, so Id and OwnerId never reach the payload; for example, "Team"
        /// gives {"name":"Team"}.
        /// </summary>
        public JObject ToJObject()
        {
            return new JObject
            {
                { "name", NewName }
            };
        }
    }
}
