/*
 * Represents one received event as a type name plus its raw payload.
 */
namespace Com.BribeRa.Mobile.SocketServer
{
    using System;

    public interface IEventResponse
    {
        string GetEventType();

        Object GetResponse();
    }
}
