/*
 * Contract for a socket client that connects to a URL and port, sends named events with
 * parameters, and reports incoming events, connection changes, reconnection progress and errors
 * through its events.
 */
namespace Com.BribeRa.Mobile.SocketServer
{
    using System;

    public interface IServer
    {
        event EventReceivedHandler EventReceived;

        event ServerHandler Connected;

        event ServerHandler Disconnected;

        event ServerReconnectingHandler Reconnecting;

        event ServerReconnectedHandler Reconnected;

        event ServerHandler ReconnectAttempt;

        event ServerErrorHandler ConnectionError;

        event ServerErrorHandler ReconnectionError;

        event ServerErrorHandler EventError;

        event ServerHandler ConnectionTimeout;

        event ServerHandler ReconnectionFailed;

        Boolean IsConnected();

        void Connect(String url, int port);

        void Disconnect();

        void Emit(String eventType, Object parms);
    }
}
