/*
 * Plays another user for the app tests, holding a name, id, token and a socket connection that
 * queues every incoming event. Both constructors end in Listen, which connects, subscribes to the
 * user's own channel and waits for a round trip, so Send and Receive work once construction
 * returns. Receive consumes the queue, so any event it passes over while looking for another name
 * is gone for later calls.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Com.BribeRa.Mobile.SocketServer;
using Com.BribeRa.Mobile.SocketServer.SocketIo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// Another user, acting through the backend's REST calls and a socket of their own (002's client), as their app would.
    /// </summary>
    public sealed class Peer : IDisposable
    {
        /// <summary>
        /// Null until a connection succeeds, and Listen asserts it is set.
        /// </summary>
        private SocketIoServer socket;
        /// <summary>
        /// Filled on the socket's event callback and drained by Receive, with the blocking
        /// collection bridging the two threads.
        /// </summary>
        private readonly BlockingCollection<JObject> received = new BlockingCollection<JObject>();

        /// <summary>A new user, signed up.</summary>
        public Peer(string prefix)
        {
            Name = AppScreen.NewName(prefix);
            (Id, Token) = Backend.SignUp(Name);
            Listen();
        }

        public Peer(string name, (int Id, string Token) user)
        {
            (Name, Id, Token) = (name, user.Id, user.Token);
            Listen();
        }

        public string Name { get; }

        public int Id { get; }

        public string Token { get; }

        private void Listen()
        {
            var uri = new Uri(Backend.Url);
            // Up to five attempts, each waiting Backend.SocketConnectSeconds for the Connected
            // callback. A client that does not connect in time is disconnected and a new one is
            // tried.
            for (var tries = 0; socket == null && tries < 5; tries++)
            {
                var client = new SocketIoServer();
                var connected = new ManualResetEventSlim();
                client.Connected += () => connected.Set();
                // Handlers are attached before Connect, so events arriving right after connecting
                // are queued too.
                client.EventReceived += (sender, args) => received.Add((JObject)args.Response.GetResponse());
                client.Connect("ws://" + uri.Host + ":" + uri.Port, uri.Port);
                if (connected.Wait(TimeSpan.FromSeconds(Backend.SocketConnectSeconds)))
                {
                    socket = client;
                }
                else
                {
                    client.Disconnect();
                }
            }
            Assert.NotNull(socket);
            Subscribe("user:" + Id);
            // The server takes a socket's messages in order: this comes back once the subscription stands.
            Send("user:" + Id, "user:friendRequest", null);
            Receive("user:friendRequest");
        }

        /// <summary>
        /// The token goes with every emit, both subscribe and send.
        /// </summary>
        public void Subscribe(string channel) => socket.Emit("subscribe", new JObject { { "token", Token }, { "channel", channel } });

        public void Send(string channel, string eventName, JObject payload) =>
            socket.Emit(EmitType.Send, new JObject { { "token", Token }, { "channel", channel }, { "eventName", eventName }, { "payload", payload } });

        /// <summary>The next event of that name (and match) that comes to this user.</summary>
        public JObject Receive(string eventName, Func<JObject, bool> matches = null)
        {
            // Each wait lasts up to 20 seconds for the next event of any name, so a steady stream
            // of other events keeps it waiting; non-matching events are discarded.
            while (received.TryTake(out var message, TimeSpan.FromSeconds(20)))
            {
                if ((string)message["eventName"] == eventName && (matches == null || matches(message)))
                {
                    return message;
                }
            }
            throw new TimeoutException(eventName + " did not come");
        }

        /// <summary>
        /// Only disconnects; events already queued stay in received.
        /// </summary>
        public void Dispose() => socket.Disconnect();
    }
}
