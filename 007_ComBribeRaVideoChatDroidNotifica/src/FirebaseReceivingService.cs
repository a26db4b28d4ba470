/*
 * Turns incoming Firebase Cloud Messaging pushes into Android notifications for three kinds of
 * event: incoming video calls, chat messages and friend requests. OnMessageReceived reads the
 * "event" value from the data payload and passes the message's fields to the matching Send method.
 * Any other event value produces no notification. Each Send method picks a random notification id,
 * builds PendingIntents that open an activity with the message's ids as extras, and creates its
 * notification channel on Android 8.0 and later. It then posts the notification, using the same
 * random id. All three methods download the sender's profile picture through GetImageBitmapFromUrl
 * for the large icon.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using Java.Util;
using System.Net;
using Android.Util;
using Com.BribeRa.VideoChat.Activities;

namespace Com.BribeRa.VideoChat.Droid.Notifications
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseReceivingService : FirebaseMessagingService
    {
        // Log tag used for the debug output of every received message.
        const string Tag = "FirebaseReceivingService";

        // Data-payload key whose value chooses the branch in OnMessageReceived; the three
        // constants below are the values it is compared against.
        public const string EventType = "event";
        const string VideoChatInviteEvent = "user:call:incoming";
        const string MessageEvent = "chatRoom:message:add";
        const string FriendRequestEvent = "user:friendRequest";


        public const string TitleData = "notification_title";
        public const string MessageData = "notification_body";
        // These keys are read from the push data payload and are reused as Intent extra names, so
        // the activities read the same keys.
        public const string CallId = "callId";
        public const string ChatRoomId = "chatRoomId";
        public const string SenderUsername = "senderUsername";
        public const string ProfileImage = "senderProfileImage";
        public const string CallerUserName = "callerUsername";

        // Boolean extra that marks a MainActivity launch as coming from a friend-request
        // notification.
        public const string FriendRequest = "friend_request";

        // Passed to SetTimeoutAfter, so an unanswered call notification is removed after 30
        // seconds.
        int CallTimeoutInMillis = 30000;

        public override void OnMessageReceived(RemoteMessage message)
        {
            // Only the friend-request and chat branches read the title and body from this
            // notification payload; the call branch reads them from data keys.
            RemoteMessage.Notification notification = message.GetNotification();

            // string.Equals below is an ordinal, case-sensitive match, so "User:call:incoming"
            // would fall through all branches.
            string eventType = message.Data[EventType];
            Log.Debug(Tag, "Notification:" + eventType);


            // Each branch returns after posting, so a message yields at most one notification.
            if (string.Equals(eventType, VideoChatInviteEvent))
            {
                string title = message.Data["title"];
                string body = message.Data["body"];
                string callId = message.Data[CallId];
                string name = message.Data[CallerUserName];
                string profileUrl = message.Data[ProfileImage];

                Log.Debug(Tag, "Title:" + title);
                Log.Debug(Tag, "Body:" + body);
                Log.Debug(Tag, "Video Call Id:" + callId);
                Log.Debug(Tag, "ProfileUrl:" + profileUrl);

                // The callId value is passed as the hash parameter and becomes the CallId extra on
                // both call intents.
                SendVideoNotification(title, body, name, callId, profileUrl);

                return;
            }

            if (string.Equals(eventType, FriendRequestEvent))
            {
                string title = notification.Title;
                string body = notification.Body;
                string profileUrl = message.Data[ProfileImage];

                Log.Debug(Tag, "Title:" + title);
                Log.Debug(Tag, "Body:" + body);
                Log.Debug(Tag, "ProfileUrl:" + profileUrl);

                SendFriendRequestNotification(title, body, profileUrl);
                return;
            }


            if (string.Equals(eventType, MessageEvent))
            {
                string title = notification.Title;
                string body = notification.Body;
                string chatRoomId = message.Data[ChatRoomId];
                string profileUrl = message.Data[ProfileImage];

                Log.Debug(Tag, "Title:" + title);
                Log.Debug(Tag, "Body:" + body);
                Log.Debug(Tag, "ChatRoomId:" + chatRoomId);
                Log.Debug(Tag, "ProfileUrl:" + profileUrl);

                SendChatNotification(title, body, chatRoomId, profileUrl);
                return;
            }   
        }

        public void SendVideoNotification(string title, string body, string name, string hash, string profileImage)
        {
            // This random id serves as both the notification id and the PendingIntent request
            // code. The notification_id extras carry it to the launched activities.
            int notificationId = new Random().NextInt();
            // Points the notification sound at a raw resource in this app's package rather than
            // the system default tone.
            Uri defaultSoundUri = Uri.Parse("android.resource://" + PackageName + "/" + Resource.Raw.sharp);

            Intent intent = new Intent(this, typeof(IncomingCallActivity));
            intent.PutExtra(CallId, hash);
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra(CallerUserName, name);
            intent.PutExtra(ProfileImage, profileImage);
            intent.PutExtra("notification_id", notificationId);


            // This intent is used as the full-screen intent. CancelCurrent replaces any pending
            // intent that matches it, so fresh extras are always delivered.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, notificationId, 
                intent, PendingIntentFlags.CancelCurrent);

            // Answer target: MainActivity with the call id. Its PendingIntent is OneShot, so it
            // can fire only once.
            Intent answerIntent = new Intent(this, typeof(MainActivity));
            answerIntent.AddFlags(ActivityFlags.ClearTop);
            answerIntent.PutExtra(CallId, hash);
            answerIntent.PutExtra("notification_id", notificationId);

            PendingIntent answerPendingIntent = PendingIntent.GetActivity(this, notificationId, 
                answerIntent, PendingIntentFlags.OneShot);

            // The decline action gets its PendingIntent from NotificationActivity, keyed by the
            // same notification id.
            PendingIntent dismissIntent = NotificationActivity.GetDismissIntent(notificationId, this);

            var answerAction = new NotificationCompat.Action.Builder(
                Resource.Drawable.ic_call_notification_build_android,
                Resources.GetString(Resource.String.call_notification_open_button),
                answerPendingIntent)
                .Build();

            // Both actions use the same icon. Decline is added before answer below, which sets
            // their order on the notification.
            var rejectAction = new NotificationCompat.Action.Builder(
                Resource.Drawable.ic_call_notification_build_android,
                Resources.GetString(Resource.String.call_notification_decline_button),
                dismissIntent)
                .Build();


            string id = GetString(Resource.String.default_video_channel_id);

            // The "call" category, the maximum priority and the full-screen intent make the call
            // show as an alert. The empty vibration pattern is set after the vibrate default.
            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this, id)
                .SetPriority(NotificationCompat.PriorityMax)
                .SetCategory("call")
                .SetLargeIcon(GetImageBitmapFromUrl(profileImage))
                .SetSmallIcon(Resource.Drawable.ic_notification_small)
                .SetColor(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.colorPrimary))
                .SetDefaults((int)(NotificationDefaults.Vibrate | NotificationDefaults.Lights))
                .SetTimeoutAfter(CallTimeoutInMillis)
                .SetSound(defaultSoundUri)
                .SetVibrate(new long[0])
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetTicker(title)
                .SetFullScreenIntent(pendingIntent, true)
                .AddAction(rejectAction)
                .AddAction(answerAction);

            // On API 26 and later a notification is not shown unless its channel exists. Creating
            // a channel whose id already exists does not change its importance, so repeating this
            // call on every message is harmless.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var notificationManager = (NotificationManager)GetSystemService(NotificationService);

                string channelName = GetString(Resource.String.default_video_channel_name);
                var notificationChannel = new NotificationChannel(id, channelName, NotificationImportance.High);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }

            // Posting with the random id means each call gets its own notification and none
            // replaces an earlier one.
            NotificationManagerCompat.From(this).Notify(notificationId, notificationBuilder.Build());
        }

        public void SendChatNotification(string title, string body, string chatRoomId, string profileImage)
        {
            // Chat notifications take the same steps as calls, but with a content intent instead
            // of a full-screen intent and with no action buttons.
            int notificationId = new Random().NextInt();

            // MainActivity receives the chat room id so it can open that room. OneShot lets the
            // tap be used only once.
            Intent intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra(ChatRoomId, chatRoomId);

            PendingIntent pendingIntent = PendingIntent.GetActivity(this, notificationId,
                intent, PendingIntentFlags.OneShot);

            string channelId = GetString(Resource.String.default_chat_channel_id);

            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this, channelId)
                .SetPriority(NotificationCompat.PriorityMax)
                .SetCategory("msg")
                .SetLargeIcon(GetImageBitmapFromUrl(profileImage))
                .SetSmallIcon(Resource.Drawable.ic_notification_small)
                .SetColor(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.colorPrimary))
                .SetDefaults((int)NotificationDefaults.All)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var notificationManager = (NotificationManager)GetSystemService(NotificationService);

                string channelName = GetString(Resource.String.default_chat_channel_name);
                var notificationChannel = new NotificationChannel(channelId, channelName, NotificationImportance.High);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }

            NotificationManagerCompat.From(this).Notify(notificationId, notificationBuilder.Build());
        }




        // Like SendChatNotification, but MainActivity receives only the FriendRequest flag, and no
        // category is set.
        public void SendFriendRequestNotification(string title, string body, string profileImage)
        {
            int notificationId = new Random().NextInt();

            Intent intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra(FriendRequest, true);

            PendingIntent pendingIntent = PendingIntent.GetActivity(this, notificationId,
                intent, PendingIntentFlags.OneShot);

            // Friend requests use a separate channel, so users can control them apart from calls
            // and chats.
            string channelId = GetString(Resource.String.default_friend_request_channel_id);

            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this, channelId)
                .SetPriority(NotificationCompat.PriorityMax)
                .SetLargeIcon(GetImageBitmapFromUrl(profileImage))
                .SetSmallIcon(Resource.Drawable.ic_notification_small)
                .SetColor(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.colorPrimary))
                .SetDefaults((int)NotificationDefaults.All)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var notificationManager = (NotificationManager)GetSystemService(NotificationService);

                string channelName = GetString(Resource.String.default_friend_request_channel_name);
                var notificationChannel = new NotificationChannel(channelId, channelName, NotificationImportance.High);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }

            NotificationManagerCompat.From(this).Notify(notificationId, notificationBuilder.Build());
        }




        // Returns null when the URL is null, empty or whitespace, when the download throws
        // WebException, when no bytes come back, or when the bytes cannot be decoded. SetLargeIcon
        // then receives null. The download blocks the calling thread until it finishes.
        Bitmap GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;

            using (WebClient webClient = new WebClient())
            {
                if (!string.IsNullOrWhiteSpace(url))
                {
                    try
                    {
                        byte[] imageBytes = webClient.DownloadData(url);
                        if (imageBytes != null && imageBytes.Length > 0)
                        {
                            // DecodeByteArray itself returns null when the bytes are not a format
                            // Android can decode.
                            imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                        }
                    }
                    catch (WebException)
                    {
                        // the notification goes out without the profile picture
                    }
                }
            }

            return imageBitmap;
        }
    }
}
