/*
 * Cancels a notification from a pending intent and finishes at once without showing anything.
 * GetDismissIntent builds that pending intent with the id as an extra.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;

namespace Com.BribeRa.VideoChat.Activities
{
    /// <summary>
    /// Started by a notification's dismiss action: cancels the notification it names and closes.
    /// </summary>
    [Activity]
    public class NotificationActivity : Activity
    {
        public const string NotificationId = "notification_id";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A missing extra reads as -1, which is passed to Cancel as is.
            NotificationManagerCompat.From(this).Cancel(Intent.GetIntExtra(NotificationId, -1));
            Finish();
        }

        public static PendingIntent GetDismissIntent(int notificationId, Context context)
        {
            Intent intent = new Intent(context, typeof(NotificationActivity));
            intent.PutExtra(NotificationId, notificationId);
            // The notification id is also the request code, so each notification gets its own
            // pending intent, and CancelCurrent replaces an earlier one made for the same id.
            return PendingIntent.GetActivity(context, notificationId, intent, PendingIntentFlags.CancelCurrent);
        }
    }
}
