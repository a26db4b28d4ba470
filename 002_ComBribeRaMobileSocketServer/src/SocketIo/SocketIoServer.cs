/*
 * Wraps a Socket.IO client. Connect builds a WebSocket-only socket, maps each lifecycle callback
 * onto this class's events and a connected flag, and pushes every "receive" payload into an
 * EventQueue. When the queue signals it became non-empty, StartQueueProcessing drains it, raising
 * EventReceived with each payload wrapped as a SocketIoEventResponse. Emit sends only while the
 * flag is set. Disconnect closes the socket, removes all EventReceived subscribers and clears the
 * queue.
 */
namespace Com.BribeRa.Mobile.SocketServer.SocketIo
{
    using System;
    using System.Collections.Immutable;
    using Com.BribeRa.Mobile.SocketServer;
    using Quobject.EngineIoClientDotNet.Client.Transports;
    using Quobject.SocketIoClientDotNet.Client;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Threading.Tasks;

    public class SocketIoServer : IServer
    {
        /// <summary>
        /// Buffers incoming payloads, so events that arrive before anyone subscribes to
        /// EventReceived are held rather than lost.
        /// </summary>
        private EventQueue Queue;
        /// <summary>
        /// Written only by the socket callbacks: set on connect and reconnect, cleared on every
        /// disconnect, error, timeout or reconnection stage.
        /// </summary>
        private bool connected;
        private Socket Server;

        public SocketIoServer()
        {
            this.Queue = new EventQueue();
            // Hooks the queue's non-empty notification to the drain loop, so delivery starts
            // without any explicit call.
            this.Queue.OnQueueMadeNotEmpty += new OnQueueMadeNotEmptyDelegate(StartQueueProcessing);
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

        public Boolean IsConnected()
        {
            return this.connected;
        }

        public void Connect(String url, int port)
        {
            // Does nothing while connected; a second Connect call is only honoured after a
            // disconnect or failure has cleared the flag.
            if (!this.IsConnected())
            {
                // Closes any previous socket before a new one replaces it in Server.
                if (this.Server != null)
                {
                    this.Server.Disconnect();
                }
                var opt = new Quobject.SocketIoClientDotNet.Client.IO.Options();
                opt.Port = port;
                opt.ReconnectionAttempts = 5;
                // ForceNew asks the library for a fresh connection rather than reusing an existing
                // one for the same URL.
                opt.ForceNew = true;
                opt.IgnoreServerCertificateValidation = false;
                opt.Secure = false;
                // Limits the client to the WebSocket transport only.
                opt.Transports = ImmutableList<string>.Empty.Add(WebSocket.NAME);
                this.Server = Quobject.SocketIoClientDotNet.Client.IO.Socket(url, opt);

                // Payloads are enqueued rather than dispatched here, so delivery order follows
                // arrival order through the queue.
                this.Server.On("receive", (data) =>
                {
                    Queue.Enqueue(data);
                });

                this.Server.On(Socket.EVENT_CONNECT, () =>
                {
                    this.connected = true;
                    if (this.Connected != null)
                    {
                        this.Connected.Invoke();
                    }
                });

                this.Server.On(Socket.EVENT_CONNECT_ERROR, (error) =>
                {
                    this.connected = false;
                    if (this.ConnectionError != null)
                    {
                        this.ConnectionError.Invoke(this, new ServerErrorEventArgs(error));
                    }
                });

                this.Server.On(Socket.EVENT_CONNECT_TIMEOUT, () =>
                {
                    this.connected = false;
                    if (this.ConnectionTimeout != null)
                    {
                        this.ConnectionTimeout.Invoke();
                    }
                });

                this.Server.On(Socket.EVENT_DISCONNECT, () =>
                {
                    this.connected = false;
                    if (this.Disconnected != null)
                    {
                        this.Disconnected.Invoke();
                    }
                });

                this.Server.On(Socket.EVENT_ERROR, (error) =>
                {
                    this.connected = false;
                    if (this.EventError != null)
                    {
                        this.EventError.Invoke(this, new ServerErrorEventArgs(error));
                    }
                });

                // The attempt payload is unboxed to int for ReconnectEventArgs.
                this.Server.On(Socket.EVENT_RECONNECT, (attempt) =>
                {
                    this.connected = true;
                    if (this.Reconnected != null)
                    {
                        this.Reconnected.Invoke(this, new ReconnectEventArgs((int)attempt));
                    }
                });

                this.Server.On(Socket.EVENT_RECONNECTING, (attempt) =>
                {
                    this.connected = false;
                    if (this.Reconnecting != null)
                    {
                        this.Reconnecting.Invoke(this, new ReconnectEventArgs((int)attempt));
                    }
                });

                this.Server.On(Socket.EVENT_RECONNECT_ATTEMPT, () =>
                {
                    this.connected = false;
                    if (this.ReconnectAttempt != null)
                    {
                        this.ReconnectAttempt.Invoke();
                    }
                });

                this.Server.On(Socket.EVENT_RECONNECT_ERROR, (error) =>
                {
                    this.connected = false;
                    if (this.ReconnectionError != null)
                    {
                        this.ReconnectionError.Invoke(this, new ServerErrorEventArgs(error));
                    }
                });

                this.Server.On(Socket.EVENT_RECONNECT_FAILED, () =>
                {
                    this.connected = false;
                    if (this.ReconnectionFailed != null)
                    {
                        this.ReconnectionFailed.Invoke();
                    }
                });
            }
        }

        public void Disconnect()
        {
            if (this.Server != null)
            {
                this.Server.Disconnect();
            }

            // Drops every subscriber, so later payloads stay queued until a handler subscribes
            // again.
            if (this.EventReceived != null)
            {
                this.EventReceived = null;
            }

            // The connected flag is not reset here; it is cleared when the socket raises
            // EVENT_DISCONNECT.
            this.Queue.Clear();
        }

        public void Emit(String eventType, Object parms)
        {
            // When not connected, the event is dropped silently and nothing is queued or reported.
            if (this.connected)
            {
                this.Server.Emit(eventType, parms);
            }
        }

        /// <summary>
        /// Runs until the queue is empty. Without a subscriber it waits one second and checks again
        /// without dequeuing. Each payload is cast to JContainer before it is wrapped.
        /// </summary>
        private async void StartQueueProcessing()
        {
            while (!this.Queue.Empty)
            {
                if (this.EventReceived != null)
                {
                    var data = Queue.Dequeue();
                    this.EventReceived.Invoke(this, new EventReceivedEventArgs(new SocketIoEventResponse((JContainer)data)));
                }
                else
                {
                    await Task.Delay(1000);
                }
            }
        }

        /// <summary>
        /// Raises EventReceived for a single payload at once, without going through the queue.
        /// </summary>
        private void ProcessEvent(Object data)
        {
            if (this.EventReceived != null)
            {
                this.EventReceived.Invoke(this, new EventReceivedEventArgs(new SocketIoEventResponse((JContainer)data)));
            }
        }
    }
}
