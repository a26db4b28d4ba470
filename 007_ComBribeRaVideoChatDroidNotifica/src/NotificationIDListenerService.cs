/*
 * Handles a refreshed Firebase instance-ID token by sending it to analytics as a "Token" property,
 * saving it in Settings.FmDeviceToken and passing it to VideoChatApp.UpdateFcmToken, in that
 * order.
 */
using System.Collections.Generic;
using Android.App;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Helpers;
using Firebase.Iid;

namespace Com.BribeRa.VideoChat.Droid.Notifications
{
    [Service, IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    class NotificationIDListenerService : FirebaseInstanceIdService
    {
        public override void OnTokenRefresh()
        {
            // The token read here is the new value this callback reports.
            string refreshedToken = FirebaseInstanceId.Instance.Token;

            string eventName = "FirebaseToken";
            Dictionary<string, string> Properties = new Dictionary<string, string>();
            Properties.Add("Token", refreshedToken);
            AnalyticsHelper.Track(eventName, Properties);

            Settings.FmDeviceToken = refreshedToken;

            VideoChatApp.UpdateFcmToken(refreshedToken);

        }
    }
}
