/*
 * Builds the chatRoom:members:invite message for a chat room channel, wrapping the given users so
 * that ToJObject emits them as a "members" array of each user's own JSON.
 */
using System.Collections.Generic;
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class AddUserToChatRoomEvent : VideoChatSocketMessage
    {
        public AddUserToChatRoomEvent(string chatRoomId, List<VideoChatUser> users)
        {
            // The channel is the room id with a prefix, so "17" gives "chatRoom:17".
            Channel = "chatRoom:" + chatRoomId;
            EventType = "chatRoom:members:invite";

            Payload = new AddUserWrapper { Users = users };
        }

        [JsonProperty("payload")]
        public AddUserWrapper Payload;

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Payload.ToJObject());
        }
    }

    public class AddUserWrapper
    {
        [JsonProperty("members")]
        public List<VideoChatUser> Users { get; set; }

        public JObject ToJObject()
        {
            JObject obj = new JObject();

            JArray usersArray = new JArray();

            // List order is kept; a null Users list throws here, and an empty one sends an empty
            // array.
            foreach (VideoChatUser user in Users)
            {
                usersArray.Add(user.ToJObject());
            }

            obj.Add("members", usersArray);

            return obj;
        }
    }
}
