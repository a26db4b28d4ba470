/*
 * Drives BaseWebServiceViewModel's typed Post and Get against the service with a small subclass
 * that supplies app name, version and token. It signs up, then shows an error result from a wrong
 * password. It logs in with a timeout of "0" and stores that token on the view model. A Get with
 * that token is then expected to report a timeout, and a SessionTimeout handler prints when the
 * base class raises the event.
 */
using System;
using System.Collections.Generic;
using BribeRa.Mobile.WebServices.Models;
using BribeRa.Mobile.WebServices.ViewModels;
using Xamarin.Forms.TextScreen;

namespace Examples
{
    /// <summary>
    /// 005: the REST base against the service that VC_SERVICES names: a result, an error, and an expired session.
    /// </summary>
    public static class WebServicesExample
    {
        private class SessionViewModel : BaseWebServiceViewModel
        {
            public override string ApplicationName => "video-chat";

            public override int ApplicationVersion => 1;

            /// <summary>
            /// A new AuthToken is built on every read, so the token set into SessionToken later is
            /// what the next read returns.
            /// </summary>
            public override AuthToken Token => new AuthToken { Token = SessionToken };

            public string SessionToken { get; set; }
        }

        private static KeyValuePair<string, string> Pair(string key, string value) => new KeyValuePair<string, string>(key, value);

        public static void Run()
        {
            TextPlatform.Init();
            var services = Environment.GetEnvironmentVariable("VC_SERVICES") ?? "http://localhost:5080";
            var name = "example" + DateTime.Now.Ticks % 100000;
            var viewModel = new SessionViewModel();
            // Prints when the base class raises SessionTimeout, so the output shows whether the
            // expired Get triggered it.
            viewModel.SessionTimeout += (sender, args) => Console.WriteLine("SessionTimeout raised");

            // Each call blocks on Result; the typed result reports failures through IsError, Code
            // and Message, not by throwing.
            var user = viewModel.Post<Member>(services + "/users", new[] { Pair("username", name), Pair("password", "secret1"), Pair("email", name + "@mail.example"), Pair("name", name) }).Result;
            Console.WriteLine($"signed up: id {user.Id}, name {user.Name}, error {user.IsError}");
            var refused = viewModel.Post<AuthToken>(services + "/session", new[] { Pair("username", name), Pair("password", "wrong") }).Result;
            Console.WriteLine($"wrong password: error {refused.IsError}, code {refused.Code}, message {refused.Message}");
            // A timeout of "0" asks for a session that is already expired, which the Get below
            // relies on.
            var session = viewModel.Post<AuthToken>(services + "/session", new[] { Pair("username", name), Pair("password", "secret1"), Pair("timeout", "0") }).Result;
            Console.WriteLine($"logged in for no time: token {session.Token}, expires {session.ExpirationDate:u}");
            viewModel.SessionToken = session.Token;
            // This Get carries the zero-length session's token, so its Timeout flag shows how the
            // base handles an expired session.
            var expired = viewModel.Get<Member>(services + "/user").Result;
            Console.WriteLine($"with that token: timeout {expired.Timeout}");
        }
    }
}
