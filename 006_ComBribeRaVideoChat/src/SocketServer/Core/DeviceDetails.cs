/*
 * Describes a client device, with JSON property names for Newtonsoft serialization, and can also
 * build the same fields into a JObject by hand.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    public class DeviceDetails
    {        
        [JsonProperty("application")]
        public string Application { get; set; }
        [JsonProperty("version")]
        public int Version { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("os")]
        public string Os { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }

        public JObject ToJObject()
        {
            JObject result = new JObject();
            result.Add("application", Application);
            result.Add("version", Version);
            result.Add("type", Type);
            result.Add("os", Os);
            // The id key is written only when Id is set, while the other four keys are always
            // present, even when their values are null.
            if(Id != null)
            {
                result.Add("id", Id);
            }
            return result;
        }        
    }
}
