/*
 * Connects the app's socket.io client to the stub server, subscribes to the user's own channel,
 * and checks that an event sent to that channel comes back. Events raised by EventReceived reach
 * the test thread through a blocking collection. The Connected event sets a reset event, which the
 * test waits on before emitting.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Com.BribeRa.Mobile.SocketServer;
using Com.BribeRa.Mobile.SocketServer.SocketIo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.SocketServer
{
    public class SocketIoServerTests
    {
        [Fact]
        public void SubscribedChannelReceivesWhatIsSentToIt()
        {
            // A random eight-character suffix gives each run its own username.
            var (id, token) = Backend.SignUp("socket" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var server = new SocketIoServer();
            var connected = new ManualResetEventSlim();
            var received = new BlockingCollection<IEventResponse>();
            server.Connected += () => connected.Set();
            server.EventReceived += (sender, args) => received.Add(args.Response);
            var uri = new Uri(Backend.Url);

            server.Connect("ws://" + uri.Host + ":" + uri.Port, uri.Port);
            // A connect that stalls (see Backend.SocketConnectSeconds) ends at the client's own timeout, and its next try connects.
            Assert.True(connected.Wait(TimeSpan.FromSeconds(60)));
            server.Emit("subscribe", new JObject { { "token", token }, { "channel", $"user:{id}" } });
            // Gives the subscribe time to take effect before the send.
            Thread.Sleep(500);
            server.Emit(EmitType.Send, new JObject
            {
                { "token", token }, { "channel", $"user:{id}" }, { "eventName", "user:friendRequest" },
                { "payload", new JObject { { "user", new JObject { { "id", 99 }, { "username", "pat" } } } } }
            });

            // Waits up to 10 seconds for the event.
            Assert.True(received.TryTake(out var response, TimeSpan.FromSeconds(10)));
            Assert.Equal("user:friendRequest", response.GetEventType());
            Assert.Equal("pat", (string)((JObject)response.GetResponse())["payload"]["user"]["username"]);
            server.Disconnect();
        }
    }
}
