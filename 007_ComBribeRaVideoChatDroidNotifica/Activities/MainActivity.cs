using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Com.BribeRa.VideoChat.Constants;
using Com.BribeRa.VideoChat.Droid.Notifications;
using Xamarin.Forms.TextScreen;

namespace Com.BribeRa.VideoChat.Activities
{
    /// <summary>
    /// The app's activity. Started by a notification or a call's link, it loads the app with what the intent carries
    /// (the linked room, the call answered, the chat room), or hands it to the app already running: the linked room,
    /// the call, the chat room or the friends page.
    /// </summary>
    [Activity(MainLauncher = true)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "video-chat.example")]
    public class MainActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            string callId = Intent.GetStringExtra(FirebaseReceivingService.CallId);
            string chatRoomId = Intent.GetStringExtra(FirebaseReceivingService.ChatRoomId);
            bool friendRequest = Intent.GetBooleanExtra(FirebaseReceivingService.FriendRequest, false);
            int notificationId = Intent.GetIntExtra(NotificationActivity.NotificationId, -1);
            string linkPrefix = string.Format(WebServices.LaunchFromUrl, "");
            string chatHashFromUrl = Intent.DataString != null && Intent.DataString.StartsWith(linkPrefix) ? Intent.DataString.Substring(linkPrefix.Length) : null;

            // An action does not close its notification: the call's answer action names it.
            if (notificationId != -1)
            {
                NotificationManagerCompat.From(this).Cancel(notificationId);
            }

            VideoChatApp app = Xamarin.Forms.Application.Current as VideoChatApp;
            if (app == null)
            {
                // The text screen is the Forms platform here: it loads the app.
                Screen.Start(() => new VideoChatApp(chatHashFromUrl, callId, chatRoomId));
                return;
            }
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (!string.IsNullOrWhiteSpace(chatHashFromUrl))
                {
                    VideoChatApp.LoadVideoChat(chatHashFromUrl);
                }
                else if (!string.IsNullOrWhiteSpace(callId))
                {
                    app.VideoCallAnswered(callId);
                }
                else if (!string.IsNullOrWhiteSpace(chatRoomId))
                {
                    VideoChatApp.LoadChatRoom(chatRoomId);
                }
                else if (friendRequest)
                {
                    VideoChatApp.LoadFriendsPage();
                }
            });
        }
    }
}
