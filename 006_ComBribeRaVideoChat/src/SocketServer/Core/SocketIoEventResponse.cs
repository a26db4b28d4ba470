/*
 * Wraps a JSON container received from the socket and exposes both the raw container and its event
 * field as a string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    public class SocketIoEventResponse : IEventResponse
    {
        private JContainer container;

        public SocketIoEventResponse(JContainer jcontainer)
        {
            this.container = jcontainer;
        }

        public string GetEventType()
        {
            string eventType = null;
            // SelectToken returns null for a missing "event" path, so the method returns null
            // instead of throwing.
            JToken jtoken = container.SelectToken("event");
            if (jtoken != null)
            {
                eventType = jtoken.Value<string>();
            }
            return eventType;
        }

        public object GetResponse()
        {
            return this.container;
        }
    }
}
