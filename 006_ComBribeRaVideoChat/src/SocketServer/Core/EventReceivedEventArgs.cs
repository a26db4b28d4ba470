/*
 * Carries one received server event, wrapped as an IEventResponse, to EventReceived subscribers.
 */
using System;
namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    public class EventReceivedEventArgs : EventArgs
    {
        public IEventResponse Response { get; set; }
        public EventReceivedEventArgs(IEventResponse response)
        {
            this.Response = response;
        }
    }
}
