/*
 * Builds the call:members:toggle-media message, naming a media type, the requesting app user and,
 * optionally, a target user; receivers test the type with IsMute and IsVideo. The parameterless
 * constructor leaves Data null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public class OwnerMediaEvent : VideoChatSocketMessage
    {
        public const string Audio = "audio";
        public const string Video = "video";

        public OwnerMediaEvent()
        {

        }

        public OwnerMediaEvent(string callId, string type)
        {
            Channel = "call:" + callId;
            EventType = "call:members:toggle-media";

            // Without a target, UserId stays 0 and is still written, for example
            // {"type":"audio","userId":0,"requesterId":3}.
            Data = new OwnerMediaWrapper { MediaType = type, RequesterId = VideoChatApp.VcUser.Id };
        }

        public OwnerMediaEvent(string callId, string type, int userId)
        {
            Channel = "call:" + callId;
            EventType = "call:members:toggle-media";

            Data = new OwnerMediaWrapper { MediaType = type, RequesterId = VideoChatApp.VcUser.Id, UserId = userId };
        }

        [JsonProperty("payload")]
        public OwnerMediaWrapper Data;

        public override void AppendToJObject(JObject obj)
        {
            obj.Add("payload", Data.ToJObject());
        }
    }

    public class OwnerMediaWrapper
    {
        /// <summary>
        /// Meant to hold Audio or Video; any other value makes both IsMute and IsVideo false.
        /// </summary>
        [JsonProperty("type")]
        public string MediaType { get; set; }

        [JsonProperty("requesterId")]
        public int RequesterId { get; set; }

        [JsonProperty("userId")]
        public int UserId { get; set; }

        public bool IsMute()
        {
            // Static object.Equals compares the strings by value and returns false for a null type
            // instead of throwing.
            return Equals(MediaType, OwnerMediaEvent.Audio);
        }

        public bool IsVideo()
        {
            return Equals(MediaType, OwnerMediaEvent.Video);
        }

        public JObject ToJObject()
        {
            return new JObject
            {
                {"type", MediaType },
                {"userId", UserId },
                {"requesterId", RequesterId }
            };
        }
    }
}
