/*
 * Wraps a JSON container received from the socket. The event type comes from its "event" property,
 * and the whole container is returned as the response.
 */
namespace Com.BribeRa.Mobile.SocketServer.SocketIo
{
    using System;
    using Com.BribeRa.Mobile.SocketServer;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class SocketIoEventResponse : IEventResponse
    {
        private JContainer container;

        public SocketIoEventResponse(JContainer jcontainer)
        {
            this.container = jcontainer;
        }

        public string GetEventType()
        {
            String result = null;
            // SelectToken finds no "event" property and returns null in that case, so GetEventType
            // also returns null.
            var eventToken = container.SelectToken("event");
            if (eventToken != null)
            {
                result = eventToken.Value<string>();
            }

            return result;
        }

        public Object GetResponse()
        {
            // Returns the stored container reference itself, so callers see the same object that
            // arrived on the socket.
            return container;
        }
    }
}
