/*
 * Defines a base socket message carrying error, token, application, event type and device details.
 * Json.NET reads it through ToModel, and ToJObject writes the fields one by one before the
 * subclass's AppendToJObject adds its own keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    public abstract class AbstractSocketMessage
    {
        [JsonProperty("error")]
        public Error Error { get; set; }
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("application")]
        public string Application { get; set; }

        [JsonProperty("event")]
        public string EventType { get; set; }

        [JsonProperty("device")]
        public DeviceDetails DeviceDetails { get; set; }

        /// <summary>
        /// True whenever Error is set, for example after ToModel reads an "error" key.
        /// </summary>
        public bool IsError
        {
            get { return Error != null; }
        }

        public static T ToModel<T>(string content)
        {
            return JsonConvert.DeserializeObject<T>(content);
        }

        public JObject ToJObject()
        {
            JObject obj = new JObject();

            obj.Add("token", Token);
            obj.Add("application", Application);
            obj.Add("event", EventType);

            if (DeviceDetails != null)
            {
                obj.Add("device", DeviceDetails.ToJObject());
            }

            // Runs last, so subclass keys follow the base keys; Error is never written.
            AppendToJObject(obj);

            return obj;
        }

        public abstract void AppendToJObject(JObject obj);
    }
}
