/*
 * Signs up two users over the REST service, creates a call owned by the second, starts the app
 * through MainActivity and logs the first user in on the text screen. Three push messages then go
 * to FirebaseReceivingService, and each notification the manager keeps is printed. The call
 * notification's Decline action is sent, the same push is delivered again, and its Answer action
 * is sent while ChatActive is polled. A token refresh follows, with analytics logger lines
 * captured until a completion marker appears. Last, the call is hung up and a second call's link
 * is opened through an intent's data. The steps depend on their order: pushes need the logged-in
 * app, and the hang-up tap in step 3 needs the call screen that Answer opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Com.BribeRa.VideoChat;
using Com.BribeRa.VideoChat.Activities;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Constants;
using Com.BribeRa.VideoChat.Droid.Notifications;
using Com.BribeRa.VideoChat.Helpers;
using Firebase.Messaging;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.TextScreen;

namespace Examples
{
    /// <summary>
    /// 007: push messages (an incoming call, a chat message, a friend request) turned into notifications, the call
    /// declined and answered from its notification, a refreshed token handed to the app, and a call's link opened in the
    /// running app, against the service that VC_SERVICES names.
    /// </summary>
    public static class NotificationsExample
    {
        /// <summary>
        /// One client serves every Call, so all requests share its connections.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Base URL of the service that every request path is appended to, with a local default
        /// when VC_SERVICES is unset.
        /// </summary>
        private static readonly string services = Environment.GetEnvironmentVariable("VC_SERVICES") ?? "http://localhost:5080";

        /// <summary>
        /// Posts the pairs as a form body and blocks on both the send and the read, then returns
        /// the JSON reply's "result" member.
        /// </summary>
        private static JToken Call(string path, string token, params (string Key, string Value)[] form)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, services + path) { Content = new FormUrlEncodedContent(form.Select(pair => new KeyValuePair<string, string>(pair.Key, pair.Value))) };
            // With a null token the concatenation gives the bare "Bearer " value, which SignUp's
            // calls send.
            request.Headers.Add("authorization", "Bearer " + token);
            // The JObject indexer gives null when the reply has no "result" member, so callers
            // reading fields from it would fail there.
            return JObject.Parse(client.SendAsync(request).Result.Content.ReadAsStringAsync().Result)["result"];
        }

        /// <summary>
        /// Creates the account and then logs in with the same password, returning the session
        /// result; callers read "token" and User.id from it.
        /// </summary>
        private static JToken SignUp(string name)
        {
            Call("/users", null, ("username", name), ("password", "secret1"), ("email", name + "@mail.example"), ("name", name));
            return Call("/session", null, ("username", name), ("password", "secret1"));
        }

        private static void Print(int id, Notification notification, NotificationManager manager)
        {
            var channel = manager.GetNotificationChannel(notification.ChannelId);
            Console.WriteLine($"   notification {id} on channel {channel.Id} ({channel.Name}, {channel.Importance}): \"{notification.Title}\" \"{notification.Text}\", category {notification.Category ?? "none"}, sound {notification.Sound?.ToString() ?? "default"}");
            foreach (var action in notification.Actions)
            {
                Console.WriteLine($"     action {action.Title}: {action.ActionIntent.Intent}");
            }
            Console.WriteLine(notification.FullScreenIntent != null ? $"     full screen: {notification.FullScreenIntent.Intent}" : $"     on tap: {notification.ContentIntent.Intent}");
        }

        public static void Run()
        {
            // Points VC_APPDATA at a new, uniquely named folder under the temp path before the app
            // starts.
            Environment.SetEnvironmentVariable("VC_APPDATA", Path.Combine(Path.GetTempPath(), "videochat-example-" + Guid.NewGuid().ToString("N")));
            // The suffix is the tick count mod 100000, so it runs from 0 to 99999; ticks ending in
            // 12345 give "dee12345".
            var name = "dee" + DateTime.Now.Ticks % 100000;
            SignUp(name);
            var caller = SignUp("eli" + DateTime.Now.Ticks % 100000);
            // Creates a call of type "N" owned by the caller and keeps its id; the incoming-call
            // push below carries this id.
            var callId = (string)Call("/calls", (string)caller["token"], ("ownerId", (string)caller["User"]["id"]), ("name", "room" + DateTime.Now.Ticks % 100000), ("type", "N"))["id"];

            Console.WriteLine($"The launcher starts MainActivity, which loads the app; {name} logs in");
            Start.Platform.Init();
            var context = new Context();
            context.StartActivity(new Intent(context, typeof(MainActivity)));
            Screen.WaitFor("Log in");
            Screen.Do("type Username " + name);
            Screen.Do("type Password secret1");
            Screen.Do("tap Log in");
            // Waits until the tab bar with Contacts is shown, meaning login finished before any
            // push arrives.
            Screen.WaitFor("tabs: *Contacts*");

            Console.WriteLine("1. Push messages turned into notifications");
            var service = new FirebaseReceivingService();
            var manager = (NotificationManager)service.GetSystemService(Context.NotificationService);
            // Kept in a variable because the same incoming-call message is delivered a second time
            // after Decline.
            var callMessage = new RemoteMessage(new Dictionary<string, string> { { "event", "user:call:incoming" }, { "title", "Incoming call" }, { "body", "eli is calling" }, { "callId", callId }, { "callerUsername", "eli" }, { "senderProfileImage", "" } });
            service.OnMessageReceived(callMessage);
            service.OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { { "event", "chatRoom:message:add" }, { "chatRoomId", "r7" }, { "senderProfileImage", "" } }, new RemoteMessage.Notification("eli", "hello")));
            service.OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { { "event", "user:friendRequest" }, { "senderProfileImage", "" } }, new RemoteMessage.Notification("Friend request", "eli wants to be friends")));
            // Posted returns a copy sorted by notification id, so the loop reads a fixed snapshot
            // in id order.
            foreach (var posted in manager.Posted)
            {
                Print(posted.Key, posted.Value, manager);
            }

            // The call notification is found by its "call" category, not by a fixed id.
            var call = manager.Posted.First(posted => posted.Value.Category == "call");
            // Sending the action's pending intent starts the activity it names, as the user's tap
            // on Decline would.
            call.Value.Actions.First(action => action.Title == "Decline").ActionIntent.Send();
            // The check is made right after the send, so it shows whether Decline removed the
            // notification before Send returned.
            Console.WriteLine($"   Decline sent: notification {call.Key} posted still: {manager.Posted.ContainsKey(call.Key)}");
            // Pushing the same call again means a call notification exists for Answer whether or
            // not Decline removed the first one.
            service.OnMessageReceived(callMessage);
            call = manager.Posted.First(posted => posted.Value.Category == "call");
            call.Value.Actions.First(action => action.Title == "Answer").ActionIntent.Send();
            // Polls every 100 ms for at most 10 seconds; the printout below then reports
            // ChatActive as found, true or false.
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!VideoChatApp.ChatActive && DateTime.UtcNow < until)
            {
                System.Threading.Thread.Sleep(100);
            }
            Console.WriteLine($"   pushed again, Answer sent: the app is in call {callId}: {VideoChatApp.ChatActive}; notification {call.Key} posted still: {manager.Posted.ContainsKey(call.Key)}");

            Console.WriteLine("2. The token refreshed");
            var reply = new List<string>();
            // The logger may be called off the main thread, so each add takes a lock on the list.
            AnalyticsHelper.Tracker.Logger = line => { lock (reply) reply.Add(line); };
            new NotificationIDListenerService().OnTokenRefresh();
            until = DateTime.UtcNow.AddSeconds(10);
            // Waits up to 10 seconds for the line marking that the token update finished.
            while (!reply.Contains("UpdateFmTokenCompleted") && DateTime.UtcNow < until)
            {
                System.Threading.Thread.Sleep(100);
            }
            // Lines logged after the marker, which the query below reads, get 200 ms more to
            // arrive before capturing stops.
            System.Threading.Thread.Sleep(200);
            // A null logger stops capturing, so the list stays as it is while it is read.
            AnalyticsHelper.Tracker.Logger = null;
            Console.WriteLine($"   kept in the settings: {Settings.FmDeviceToken}");
            // Keeps only the StatusCode and Response lines from the completion marker onward,
            // skipping lines logged before it.
            var answer = reply.SkipWhile(line => line != "UpdateFmTokenCompleted").Where(line => line.StartsWith("StatusCode:") || line.StartsWith("Response:"));
            Console.WriteLine($"   handed to the app, which registered the device: POST /user/devices/{Settings.FmDeviceToken}, server's reply: {string.Join(", ", answer)}");

            Console.WriteLine("3. A call's link opened while the app runs");
            // Ends the call answered in step 1 and waits for the end-call icon to go, so the
            // linked call starts from a screen with no call.
            Screen.Do("tap ic_call_end_white_24dp");
            Screen.WaitGone("ic_call_end_white_24dp");
            var linkedId = (string)Call("/calls", (string)caller["token"], ("ownerId", (string)caller["User"]["id"]), ("name", "linked" + DateTime.Now.Ticks % 100000), ("type", "N"))["id"];
            // LaunchFromUrl is a format string with the call id as its argument, giving the link
            // set as the intent's data.
            var link = string.Format(WebServices.LaunchFromUrl, linkedId);
            context.StartActivity(new Intent(context, typeof(MainActivity)).SetData(Android.Net.Uri.Parse(link)));
            until = DateTime.UtcNow.AddSeconds(20);
            // The local streamer prints "(publishing " and its room id; the check expects that id
            // to begin with the linked call's id and a dash. It polls for up to 20 seconds.
            while (!Screen.Transcript.Contains($"(publishing {linkedId}-") && DateTime.UtcNow < until)
            {
                System.Threading.Thread.Sleep(100);
            }
            Console.WriteLine($"   {link} sent to MainActivity: the app is on that room's call: {Screen.Transcript.Contains($"(publishing {linkedId}-")}");
        }
    }
}
