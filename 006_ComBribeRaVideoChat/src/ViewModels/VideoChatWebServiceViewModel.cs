using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Com.BribeRa.VideoChat.Database;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.SocketServer.Core;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ViewModels
{
    /// <summary>
    /// Base of the app's view models: the service calls carry the app's name, version and session
    /// token, and an expired session logs the user out.
    /// </summary>
    public abstract class VideoChatWebServiceViewModel : BaseWebServiceViewModel
    {
        private static readonly Dictionary<string, object> onlyOnceRequests = new Dictionary<string, object>();

        public override string ApplicationName => VideoChatApp.ApplicationName;

        public override int ApplicationVersion => VideoChatApp.Version;

        public override AuthToken Token => VideoChatApp.Session == null ? null : new AuthToken { Token = VideoChatApp.Session };

        public VideoChatUser VcUser => VideoChatApp.VcUser;

        public VideoChatDatabase Database => VideoChatApp.Database;

        public VideoChatWebServiceViewModel()
        {
            SessionTimeout += (sender, e) => Device.BeginInvokeOnMainThread(() =>
            {
                // Only the first expired call logs out: Logout clears VcUser.
                if (VideoChatApp.VcUser != null)
                {
                    ((VideoChatApp)Application.Current).Logout(timeout: true);
                }
            });
        }

        /// <summary>
        /// The socket messages carry their type as eventName, as the app sends them.
        /// </summary>
        public string GetEventName(IEventResponse response)
        {
            var eventName = (response.GetResponse() as JObject)?["eventName"]?.Value<string>();
            return eventName ?? response.GetEventType();
        }

        /// <summary>
        /// With an onlyOnceId, a post made while another with the same id is still running is not
        /// sent again: it waits for the running one and gets its result.
        /// </summary>
        public async Task<T> Post<T>(string url, KeyValuePair<string, string>[] args, [CallerMemberName] string caller = null, string onlyOnceId = null)
            where T : WebServiceError, new()
        {
            if (onlyOnceId == null)
            {
                return await base.Post<T>(url, args, caller);
            }

            Task<T> request;
            lock (onlyOnceRequests)
            {
                if (onlyOnceRequests.TryGetValue(onlyOnceId, out var running))
                {
                    request = (Task<T>)running;
                }
                else
                {
                    request = base.Post<T>(url, args, caller);
                    onlyOnceRequests[onlyOnceId] = request;
                }
            }

            try
            {
                return await request;
            }
            finally
            {
                lock (onlyOnceRequests)
                {
                    if (onlyOnceRequests.TryGetValue(onlyOnceId, out var running) && running == request)
                    {
                        onlyOnceRequests.Remove(onlyOnceId);
                    }
                }
            }
        }

        public Task<T> PostFile<T>(string url, string fileName, Stream fileStream, string fileContentType, [CallerMemberName] string caller = null)
            where T : WebServiceError, new()
        {
            return PostFile<T>(url, fileName, fileStream, fileContentType, null, caller);
        }
    }
}
