/*
 * Base for the video chat socket events. Every constructor fills in the session token and device
 * details, and subclasses set the channel and event name. ToJObject writes the common keys and
 * then calls the AppendToJObject hook for a payload, while ToModel turns received JSON back into a
 * chosen type through Json.NET attributes.
 */
using System;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.SocketServer.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.SocketServer.Events
{
    public abstract class VideoChatSocketMessage
    {
        public VideoChatSocketMessage()
        {
            // init runs in each constructor, so the token and device details are taken when the
            // event is created.
            init();
        }

        public VideoChatSocketMessage(string channel)
        {
            init();
            Channel = channel;
        }

        public VideoChatSocketMessage(string channel, string eventType)
        {
            init();
            Channel = channel;
            EventType = eventType;
        }

        private void init()
        {
            Token = VideoChatApp.Session;
            // Type and Os are lowercased, so a Phone idiom gives "phone" and the iOS platform
            // gives "ios".
            DeviceDetails = new DeviceDetails
            {
                Application = VideoChatApp.ApplicationName,
                Version = VideoChatApp.Version,
                Type = Device.Idiom.ToString().ToLower(),
                Os = Device.RuntimePlatform.ToLower(),
                Id = Settings.FmDeviceToken
            };
        }

        [JsonProperty("error")]
        public VcError Error { get; set; }
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("channel")]
        public string Channel { get; set; }

        [JsonProperty("eventName")]
        public string EventType { get; set; }

        [JsonProperty("details")]
        public DeviceDetails DeviceDetails { get; set; }

        public bool IsError
        {
            get { return Error != null; }
        }

        public virtual void AppendToJObject(JObject obj)
        {

        }

        public static T ToModel<T>(string content)
        {
            return JsonConvert.DeserializeObject<T>(content);
        }

        public JObject ToJObject()
        {
            JObject obj = new JObject();

            obj.Add("token", Token);
            obj.Add("channel", Channel);

            // The event name is left out when it is null or blank, while token and channel are
            // added even when null.
            if (!String.IsNullOrWhiteSpace(EventType))
            {
                obj.Add("eventName", EventType);
            }

            if (DeviceDetails != null)
            {
                obj.Add("device", DeviceDetails.ToJObject());
            }

            // Called last, so a subclass payload follows the common keys; the default hook adds
            // nothing.
            AppendToJObject(obj);

            return obj;
        }
    }
}
