using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Tests
{
    /// <summary>
    /// Runs stubs/server (the backend replacement) on a free port for the tests, and makes users on it through its REST calls.
    /// </summary>
    public static class Backend
    {
        private static readonly HttpClient client = new HttpClient();
        private static Process server;
        private static int port;

        public static string Root
        {
            get
            {
                var folder = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "VideoChat.sln")))
                {
                    folder = Path.GetDirectoryName(folder);
                }
                return folder;
            }
        }

        public static string Url
        {
            get
            {
                lock (client)
                {
                    if (server == null || server.HasExited)
                    {
                        Start();
                    }
                    return "http://localhost:" + port;
                }
            }
        }

        /// <summary>Starts the server again on its port with nothing in memory, as a server restart does.</summary>
        public static void Restart()
        {
            lock (client)
            {
                server?.Kill();
                server?.WaitForExit();
                Start();
            }
        }

        private static void Start()
        {
            var start = new ProcessStartInfo("node", $"server.js {port}")
            {
                WorkingDirectory = Path.Combine(Root, "stubs", "server"),
                RedirectStandardOutput = true,
            };
            server = Process.Start(start);
            var line = server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("stubs/server did not start: run npm ci --prefix stubs/server");
            port = int.Parse(Regex.Match(line, @":(\d+)").Groups[1].Value);
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => server?.Kill();
        }

        /// <summary>One REST call; gives the answer's result, or its error object.</summary>
        public static JToken Call(HttpMethod method, string path, string token = null, params (string Key, string Value)[] form)
        {
            var request = new HttpRequestMessage(method, Url + path);
            request.Headers.Add("authorization", "Bearer " + token);
            if (form.Length > 0)
            {
                var pairs = new List<KeyValuePair<string, string>>();
                foreach (var (key, value) in form)
                {
                    pairs.Add(new KeyValuePair<string, string>(key, value));
                }
                request.Content = new FormUrlEncodedContent(pairs);
            }
            var answer = JObject.Parse(client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
            return answer["result"] ?? answer["error"];
        }

        /// <summary>
        /// Now and then the socket client's connect stalls (until its own 20 seconds' timeout, or for good): a socket not
        /// connected by then is given up for a new one.
        /// </summary>
        public const int SocketConnectSeconds = 15;

        /// <summary>Asks again for up to ten seconds (or as many as given) until the condition holds.</summary>
        public static bool Until(Func<bool> condition, int seconds = 10)
        {
            for (var i = 0; i < seconds * 10 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            return condition();
        }

        /// <summary>Signs a new user up and logs in; gives the user's id and session token.</summary>
        public static (int Id, string Token) SignUp(string username, string password = "secret1")
        {
            Call(HttpMethod.Post, "/users", null, ("username", username), ("password", password), ("email", username + "@mail.example"), ("name", username));
            var session = Call(HttpMethod.Post, "/session", null, ("username", username), ("password", password));
            return ((int)session["User"]["id"], (string)session["token"]);
        }
    }
}
