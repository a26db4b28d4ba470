/*
 * Creates a user and logs in over HTTP, connects a SocketIoServer to the same host and port,
 * subscribes to the user's channel and sends a friend-request event to that channel. An event
 * handler prints whatever arrives and sets a reset event. The main thread waits on that event for
 * up to ten seconds, then disconnects.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Com.BribeRa.Mobile.SocketServer;
using Com.BribeRa.Mobile.SocketServer.SocketIo;
using Newtonsoft.Json.Linq;

namespace Examples
{
    /// <summary>
    /// 002: connects to the socket server that VC_SERVICES names, subscribes a new user's channel, sends to it and prints what comes back.
    /// </summary>
    public static class SocketExample
    {
        public static void Run()
        {
            var services = new Uri(Environment.GetEnvironmentVariable("VC_SERVICES") ?? "http://localhost:5080");
            var name = "example" + DateTime.Now.Ticks % 100000;
            var http = new HttpClient { BaseAddress = services };
            // The sign-up reply is not read; only the session reply below supplies the token and
            // user id.
            http.PostAsync("/users", new FormUrlEncodedContent(new Dictionary<string, string> { { "username", name }, { "password", "secret1" }, { "email", name + "@mail.example" } })).Wait();
            var session = JObject.Parse(http.PostAsync("/session", new FormUrlEncodedContent(new Dictionary<string, string> { { "username", name }, { "password", "secret1" } })).Result.Content.ReadAsStringAsync().Result)["result"];
            // The channel name is "user:" followed by the session user's id.
            var channel = "user:" + session["User"]["id"];

            var server = new SocketIoServer();
            // Set by the event handler on whatever thread delivers the event, so the main thread
            // can block until something arrives.
            var received = new ManualResetEventSlim();
            server.Connected += () => Console.WriteLine("connected to " + services.Host + ":" + services.Port);
            server.EventReceived += (sender, args) =>
            {
                Console.WriteLine($"received {args.Response.GetEventType()}: {args.Response.GetResponse()}");
                received.Set();
            };
            server.Connect("ws://" + services.Host + ":" + services.Port, services.Port);
            // Polls every 100 ms with no time limit, so the example waits here as long as the
            // connection does not come up.
            while (!server.IsConnected())
            {
                Thread.Sleep(100);
            }
            server.Emit("subscribe", new JObject { { "token", session["token"] }, { "channel", channel } });
            Console.WriteLine("subscribed to " + channel);
            // Gives the server 300 ms to take the subscription before anything is sent to that
            // channel.
            Thread.Sleep(300);
            server.Emit(EmitType.Send, new JObject { { "token", session["token"] }, { "channel", channel }, { "eventName", "user:friendRequest" }, { "payload", new JObject { { "user", session["User"] } } } });
            Console.WriteLine("sent user:friendRequest to " + channel);
            // Returns after 10 seconds even when nothing arrived, and the disconnect follows
            // either way.
            received.Wait(TimeSpan.FromSeconds(10));
            server.Disconnect();
        }
    }
}
