using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Com.BribeRa.VideoChat.Droid.Notifications;

namespace Com.BribeRa.VideoChat.Activities
{
    /// <summary>
    /// The incoming call's full-screen intent: the notification gives way to the app's incoming-call prompt,
    /// which answers (starts the call) or declines.
    /// </summary>
    [Activity]
    public class IncomingCallActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            string callId = Intent.GetStringExtra(FirebaseReceivingService.CallId);
            string callerName = Intent.GetStringExtra(FirebaseReceivingService.CallerUserName);
            NotificationManagerCompat.From(this).Cancel(Intent.GetIntExtra(NotificationActivity.NotificationId, -1));

            if (!(Xamarin.Forms.Application.Current is VideoChatApp))
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
            }
            VideoChatApp app = (VideoChatApp)Xamarin.Forms.Application.Current;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => app.VideoInviteReceived(callId, callerName));
            Finish();
        }
    }
}
