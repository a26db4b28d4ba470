/*
 * Creates two shared HttpClient instances on first request, one with a 60-second timeout for
 * ordinary calls and one with a 3600-second timeout for file transfers. Both carry the same
 * platform and application headers.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ViewModels
{
    class HttpClientProvider
    {
        private static HttpClient httpClient;
        private static HttpClient httpFileClient;

        /// <summary>
        /// The client is built only on the first call, so the appName and appVersion passed to
        /// later calls are ignored.
        /// </summary>
        public static HttpClient GetClient(string appName, int appVersion)
        {
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                setupHeaders(httpClient, TimeSpan.FromSeconds(60), appName, appVersion);
            }

            return httpClient;
        }

        public static HttpClient GetFileClient(string appName, int appVersion)
        {
            if (httpFileClient == null)
            {
                httpFileClient = new HttpClient();
                setupHeaders(httpFileClient, TimeSpan.FromSeconds(3600), appName, appVersion);
            }

            return httpFileClient;
        }

        private static void setupHeaders(HttpClient client, TimeSpan timeout, string appName, int appVersion)
        {
            // Headers are added once at creation and then sent with every request made through
            // that client, for example "x-platform: ios".
            client.DefaultRequestHeaders.Add("x-platform", Device.RuntimePlatform.ToLower());
            client.DefaultRequestHeaders.Add("x-application", appName);
            client.DefaultRequestHeaders.Add("x-application-version", $"{appVersion}");
            client.DefaultRequestHeaders.Add("TF-Authorization-Type", "V4");

            client.Timeout = timeout;
        }
    }
}
