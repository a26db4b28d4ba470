/*
 * Links the app-wide socket connection to the web service for room lookup, push-token registration
 * and user refresh. Pages attach and detach their own EventReceived handlers through the add and
 * remove pair, and the two calls must be matched, because the socket is shared through
 * VideoChatApp. Both token update methods store the token in Settings first and send it to the
 * server only when a user is signed in. The APNs registration puts the stored FCM token into its
 * URL, so it depends on that token having been stored earlier.
 */
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.SocketServer.Core;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Constants;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class SocketServerViewModel : VideoChatWebServiceViewModel
    {
        public SocketServerViewModel()
        {
        }

        public void AddSocketEventHandler(EventReceivedHandler handler)
        {
            VideoChatApp.SocketServer.EventReceived += handler;
        }

        public void RemoveSocketEventHandler(EventReceivedHandler handler)
        {
            VideoChatApp.SocketServer.EventReceived -= handler;
        }

        /// <summary>
        /// Returns null after showing a message on failure. A 403 code means the room needs a
        /// password, while a null response or any other error is reported as room not found.
        /// IsLoading is cleared on both paths.
        /// </summary>
        public async Task<VideoChatRoom> FindRoomFromId(string roomId)
        {
            IsLoading = true;
            var room = await Get<VideoChatRoom>(string.Format(WebServices.GetRoom, roomId), "FindRoomFromId");
            if (room == null || room.IsError)
            {
                if (room != null && room.Code == (int)HttpStatusCode.Forbidden)
                {
                    VideoChatApp.Error(AppResources.RoomRequiresPassword);
                } else
                {
                    VideoChatApp.Message(AppResources.UrlLaunchRoomNotFound);
                }
                IsLoading = false;
                return null;
            } else
            {
                IsLoading = false;
                return room;
            }
        }

        public void UpdateFmToken(string token)
        {
            Settings.FmDeviceToken = token;
            if (VcUser != null)
            {
                AnalyticsHelper.JustLog("RegisterFcm", null);
                // The form body is empty; the token travels only in the URL.
                Post<WebServiceError>(string.Format(WebServices.PostRegisterDevice, token), new System.Collections.Generic.KeyValuePair<string, string>[] { }, "UpdateFmToken");
            }
        }

        public void UpdateApnsToken(string apns)
        {
            Settings.ApnsDeviceToken = apns;
            if (VcUser != null)
            {
                AnalyticsHelper.JustLog("RegisterApns", null);
                var keyValues = new System.Collections.Generic.KeyValuePair<string, string>[] { new System.Collections.Generic.KeyValuePair<string, string>("apsId", apns)};
                Post<WebServiceError>(string.Format(WebServices.PostRegisterDevice, Settings.FmDeviceToken), keyValues, "UpdateApnsToken");
            }
        }

        public void DeleteFmToken()
        {
            // Runs only when an FCM token was stored. Unlike the update methods, it doesn't check
            // for a signed-in user.
            if (Settings.FmDeviceToken != null)
            {
                Delete<WebServiceError>(string.Format(WebServices.DeleteRegisterDevice, Settings.FmDeviceToken), "DeleteFmToken");
            }
        }
        
        public async Task RefreshCurrentUser()
        {
            var response = await Get<VideoChatUser>(WebServices.GetUser, "RefreshCurrentUser");
            // A failed or timed-out request leaves the current user in place. On success the fresh
            // user replaces both the in-memory app user and the copy kept in Settings.
            if (!response.IsError && !response.Timeout)
            {
                VideoChatApp.VcUser = response;
                Settings.User = response;
            }
        }
    }
}
