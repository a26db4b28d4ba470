/*
 * Feeds push messages straight to the Firebase receiving service and checks the notifications it
 * posts, and checks that a token refresh reaches the server. Push compares the notification
 * manager's posted set before and after one OnMessageReceived call, so each push must post exactly
 * one new notification. Both tests first log a fresh user into the app. The call test also creates
 * a call on the stub server so the Answer action has a real call id to open.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Com.BribeRa.VideoChat;
using Com.BribeRa.VideoChat.Activities;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Droid.Notifications;
using Com.BribeRa.VideoChat.Helpers;
using Firebase.Iid;
using Firebase.Messaging;
using Tests.App;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.Notifications
{
    public class NotificationsTests
    {
        /// <summary>
        /// One service per test instance. Its notification manager gives the posted notifications
        /// keyed by id.
        /// </summary>
        private readonly FirebaseReceivingService service = new FirebaseReceivingService();

        private NotificationManager Manager => (NotificationManager)service.GetSystemService(Context.NotificationService);

        /// <summary>Hands the push message to the service; gives the notification it posted, with its id.</summary>
        private KeyValuePair<int, Notification> Push(RemoteMessage message)
        {
            var before = Manager.Posted;
            service.OnMessageReceived(message);
            // Single throws if the push posted no new notification or more than one.
            return Manager.Posted.Single(posted => !before.ContainsKey(posted.Key));
        }

        private static void LogIn()
        {
            var name = AppScreen.NewName("dee");
            Backend.SignUp(name);
            AppScreen.Start(AppScreen.NewAppData());
            AppScreen.LogIn(name);
            Screen.WaitFor("tabs: *Contacts*");
        }

        [Fact]
        public void PushMessagesPostTheirNotificationsAndTheCallIsAnsweredFromItsNotificationOrDismissed()
        {
            var (callerId, callerToken) = Backend.SignUp(AppScreen.NewName("eli"));
            var callId = (string)Backend.Call(HttpMethod.Post, "/calls", callerToken, ("ownerId", callerId.ToString()), ("name", AppScreen.NewName("room")), ("type", "N"))["id"];
            LogIn();
            // Kept so the same incoming-call message can be pushed twice, once to decline and once
            // to answer.
            var callMessage = new Dictionary<string, string> { { "event", "user:call:incoming" }, { "title", "Incoming call" }, { "body", "eli is calling" }, { "callId", callId }, { "callerUsername", "eli" }, { "senderProfileImage", "" } };

            var (id, call) = Push(new RemoteMessage(callMessage));
            // The sender picture URL names a file the server does not have, yet the chat
            // notification must still be posted.
            var chat = Push(new RemoteMessage(new Dictionary<string, string> { { "event", "chatRoom:message:add" }, { "chatRoomId", "r7" }, { "senderProfileImage", Backend.Url + "/no-such-picture.png" } }, new RemoteMessage.Notification("eli", "hello"))).Value;
            var friendRequest = Push(new RemoteMessage(new Dictionary<string, string> { { "event", "user:friendRequest" }, { "senderProfileImage", "" } }, new RemoteMessage.Notification("Friend request", "eli wants to be friends"))).Value;

            Assert.Equal(("video_calls", NotificationImportance.High, "Incoming call", "eli is calling"), (call.ChannelId, Manager.GetNotificationChannel(call.ChannelId).Importance, call.Title, call.Text));
            Assert.Equal(new[] { "Decline", "Answer" }, call.Actions.Select(action => action.Title));
            // Answer must open MainActivity carrying the call id and the notification id that Push
            // returned.
            Assert.Equal((typeof(MainActivity), callId, id), (call.Actions[1].ActionIntent.Intent.Component, call.Actions[1].ActionIntent.Intent.GetStringExtra("callId"), call.Actions[1].ActionIntent.Intent.GetIntExtra("notification_id", 0)));
            // The full-screen intent must open the incoming call activity with the call id and the
            // caller's username.
            Assert.Equal((typeof(IncomingCallActivity), callId, "eli"), (call.FullScreenIntent.Intent.Component, call.FullScreenIntent.Intent.GetStringExtra("callId"), call.FullScreenIntent.Intent.GetStringExtra("callerUsername")));
            Assert.Equal(("chat_messages", "eli", "hello", "r7"), (chat.ChannelId, chat.Title, chat.Text, chat.ContentIntent.Intent.GetStringExtra("chatRoomId")));
            Assert.Equal(("friend_requests", "Friend request", true), (friendRequest.ChannelId, friendRequest.Title, friendRequest.ContentIntent.Intent.GetBooleanExtra("friend_request", false)));

            // Sending Decline must remove the call notification.
            call.Actions[0].ActionIntent.Send();
            Assert.DoesNotContain(id, Manager.Posted.Keys);

            var (againId, again) = Push(new RemoteMessage(callMessage));
            again.Actions[1].ActionIntent.Send();
            // Answering must make the chat active in the app. On failure, the rendered screen is
            // given as the message.
            Assert.True(Backend.Until(() => VideoChatApp.ChatActive), Screen.Render());
            Assert.DoesNotContain(againId, Manager.Posted.Keys);
        }

        [Fact]
        public void ARefreshedTokenIsKeptAndTheLoggedInUsersDeviceIsRegisteredWithTheServer()
        {
            LogIn();
            var log = new ConcurrentQueue<string>();
            // Tracker lines are collected so the test can read what the refresh sent. The logger
            // is unset afterwards so it stops writing into this queue.
            AnalyticsHelper.Tracker.Logger = log.Enqueue;

            new NotificationIDListenerService().OnTokenRefresh();

            // Waits until the line right after UpdateFmTokenCompleted is StatusCode:OK.
            var answered = Backend.Until(() => log.SkipWhile(line => line != "UpdateFmTokenCompleted").Skip(1).FirstOrDefault() == "StatusCode:OK");
            AnalyticsHelper.Tracker.Logger = null;

            Assert.Equal(FirebaseInstanceId.Instance.Token, Settings.FmDeviceToken);
            Assert.True(answered, string.Join("\n", log));
            // The request must be a POST to /user/devices/ followed by the saved token.
            Assert.Contains(log, line => line.StartsWith("RequestMessage:Method: POST") && line.Contains("/user/devices/" + Settings.FmDeviceToken));
        }
    }
}
