/*
 * Builds the call:members:mute message on a call channel, carrying the current app user as
 * payload.user.
 */
using Com.BribeRa.VideoChat.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class MuteAllEvent : VideoChatSocketMessage
    {
        public MuteAllEvent(string callId)
        {
            Channel = "call:" + callId;
            EventType = "call:members:mute";

            // The user is read when the event is created, so if VideoChatApp.VcUser is replaced
            // later, this event keeps the earlier user.
            Data = new MuteAllWrapper { User = VideoChatApp.VcUser };
        }

        [JsonProperty("payload")]
        public MuteAllWrapper Data;

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Data.ToJObject());
        }
    }

    public class MuteAllWrapper
    {
        [JsonProperty("user")]
        public VideoChatUser User { get; set; }

        /// <summary>
        /// User must be non-null for this call.
        /// </summary>
        public JObject ToJObject()
        {
            return new JObject
            {
                { "user", User.ToJObject() }
            };
        }
    }
}
