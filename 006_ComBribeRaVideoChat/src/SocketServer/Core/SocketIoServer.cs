/*
 * A Socket.IO client connection that republishes socket lifecycle callbacks as .NET events and
 * delivers "receive" messages through an EventQueue. Each message is queued on the socket's
 * callback. The first item in an empty queue starts StartQueueProcessing, which raises
 * EventReceived for each item in arrival order. A flag set by the callbacks holds the connection
 * state, and IsConnected and Emit read it. Disconnect removes all EventReceived subscribers along
 * with any pending items.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Immutable;
using Quobject.SocketIoClientDotNet.Client;
using SIO = Quobject.SocketIoClientDotNet.Client;

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    public class SocketIoServer : IServer
    {                       
        public SocketIoServer()
        {
            this.Queue = new EventQueue();
            // Draining starts only on the empty-to-non-empty transition, so a burst of messages is
            // handled by the loop that is already running.
            this.Queue.OnQueueMadeNotEmpty += this.StartQueueProcessing;
        }

        public bool IsConnected()
        {
            return this.connected;
        }

        public void Connect(string url, int port, int reconnectionAttemps = 5)
        {
            // A call while connected does nothing. A previous socket that is not connected is
            // disconnected before a new one replaces it.
            if (!this.IsConnected())
            {
                this.Server?.Disconnect();
                IO.Options options = new IO.Options()
                {
                    Port = port,
                    ReconnectionAttempts = reconnectionAttemps,
                    ForceNew = true,
                    IgnoreServerCertificateValidation = false,
                    Secure = false,                                        
                };
                // Only the WebSocket transport is offered. ForceNew makes a fresh connection
                // manager instead of sharing one for the same url.
                options.Transports = ImmutableList<string>.Empty.Add(Quobject.EngineIoClientDotNet.Client.Transports.WebSocket.NAME);

                this.Server = IO.Socket(url, options);
                // Data is only queued here. Handlers run later from StartQueueProcessing, not
                // inside the socket callback.
                this.Server.On("receive", (data) => Queue.Enqueue(data));
                this.Server.On(Socket.EVENT_CONNECT, () => { this.connected = true; this.Connected?.Invoke(); });
                this.Server.On(Socket.EVENT_CONNECT_ERROR, (error) => { this.connected = false; this.ConnectionError?.Invoke(this, new ServerErrorEventArgs(error)); });
                this.Server.On(Socket.EVENT_CONNECT_TIMEOUT, () => { this.connected = false; this.ConnectionTimeout?.Invoke(); });
                this.Server.On(Socket.EVENT_DISCONNECT, () => { this.connected = false; this.Disconnected?.Invoke(); });
                this.Server.On(Socket.EVENT_ERROR, (error) => { this.connected = false; this.EventError?.Invoke(this, new ServerErrorEventArgs(error)); });
                this.Server.On(Socket.EVENT_RECONNECT, (attempt) => { this.connected = true; this.Reconnected?.Invoke(this, new ReconnectEventArgs((int)attempt)); });
                this.Server.On(Socket.EVENT_RECONNECTING, (attempt) => { this.connected = false; this.Reconnecting?.Invoke(this, new ReconnectEventArgs((int)attempt)); });
                this.Server.On(Socket.EVENT_RECONNECT_ATTEMPT, () => { this.connected = false; this.ReconnectAttempt?.Invoke(); });
                this.Server.On(Socket.EVENT_RECONNECT_ERROR, (error) => { this.connected = false; this.ReconnectionError?.Invoke(this, new ServerErrorEventArgs(error)); });
                this.Server.On(Socket.EVENT_RECONNECT_FAILED, () => { this.connected = false; this.ReconnectionFailed?.Invoke(); });
            }
        }

        public void Disconnect()
        {
            if (this.Server != null)
            {
                this.Server.Disconnect();
            }
            // Callers must subscribe again after a later Connect. Clearing the queue discards
            // messages that were not yet delivered.
            this.EventReceived = null;
            this.Queue.Clear();
        }

        public void Emit(string eventType, object parms)
        {
            // When not connected, the event is dropped silently, with no error and no buffering.
            if (this.connected)
            {
                this.Server.Emit(eventType, parms);
            }
        }

        private async void StartQueueProcessing()
        {
            // Runs until the queue is empty. While nobody subscribes to EventReceived, items stay
            // queued and the loop checks again once a second.
            while (this.Queue != null && !this.Queue.Empty)
            {
                if (this.EventReceived != null)
                {
                    var item = this.Queue.Dequeue();
                    if (item != null)
                    {
                        // Non-null items are cast to JContainer, and any other type throws
                        // InvalidCastException. Null items are dequeued and skipped.
                        this.EventReceived(this, new EventReceivedEventArgs(new SocketIoEventResponse((Newtonsoft.Json.Linq.JContainer)item)));
                    }
                }
                else
                {                    
                    await Task.Delay(1000);
                }
            }
        }

        public event EventReceivedHandler EventReceived;
        public event ServerHandler Connected;
        public event ServerHandler Disconnected;
        public event ServerReconnectingHandler Reconnecting;
        public event ServerReconnectedHandler Reconnected;
        public event ServerHandler ReconnectAttempt;
        public event ServerErrorHandler ConnectionError;
        public event ServerErrorHandler ReconnectionError;
        public event ServerErrorHandler EventError;
        public event ServerHandler ConnectionTimeout;
        public event ServerHandler ReconnectionFailed;

        private EventQueue Queue;
        private bool connected;
        private Socket Server;
    }
}
