using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.App
{
    public class CallTests : IDisposable
    {
        /// <summary>
        /// Without the Disconnect in Dispose, this test's stream files would stay in the shared
        /// session folder and show up as streams to later tests.
        /// </summary>
        private readonly List<OpenTok.Session> sessions = new List<OpenTok.Session>();

        [Fact]
        public void ADirectCallRingsTheCalleeWhoAnswersAndBothAreOnTheCall()
        {
            using var caller = new Peer("cal");
            var callee = LogIn("cee");
            // Ring returns the call's JSON, and its id is used below to find the line the app
            // prints for the caller's stream.
            var call = Ring(caller, callee);

            Screen.WaitFor(caller.Name + " is calling you");
            AppScreen.Do("tap Answer");
            Screen.WaitFor("ic_call_end_white_24dp");

            // The caller waits for the call:answer event on the call channel. The app's
            // "(receiving ...)" line then names the stream Enter published for the caller.
            caller.Receive("call:answer");
            Assert.True(Backend.Until(() => Screen.Transcript.Contains($"(receiving {call["id"]}-{caller.Id})")));
            Assert.NotNull(Backend.Call(HttpMethod.Get, "/user/call-history", caller.Token).Single()["answeredAt"]);
        }

        [Fact]
        public void ADeclinedCallStaysUnanswered()
        {
            using var caller = new Peer("cal");
            Ring(caller, LogIn("cee"));

            Screen.WaitFor("is calling you");
            AppScreen.Do("tap Decline");

            Assert.Contains("tabs: *Contacts*", Screen.WaitGone("is calling you"));
            // The declined call is the caller's only history entry, and its answeredAt stays null.
            Assert.Null(Backend.Call(HttpMethod.Get, "/user/call-history", caller.Token).Single()["answeredAt"]);
        }

        [Fact]
        public void AnAnsweredCallTheRoomRefusesEndsWithTheScreenAndLinksRestored()
        {
            using var caller = new Peer("cal");
            var callee = LogIn("cee");
            var call = Ring(caller, callee);
            // The ban is sent, and comes back on the call channel, before the app answers, so the
            // room refuses the app at the moment it joins.
            caller.Send("call:" + call["id"], "call:members:ban", new JObject { { "userId", callee } });
            caller.Receive("call:members:ban");

            Screen.WaitFor(caller.Name + " is calling you");
            AppScreen.Do("tap Answer");

            // Only the transcript after the last "> tap Answer" is searched, so an earlier back
            // navigation cannot satisfy the check.
            Assert.True(Backend.Until(() => Screen.Transcript.Substring(Screen.Transcript.LastIndexOf("> tap Answer")).Contains("(navigation bar back)")), Screen.Render());
            Assert.False(Com.BribeRa.VideoChat.VideoChatApp.ChatActive);
        }

        [Fact]
        public void CallingAFriendFromTheFriendsTabRingsThemAndTheirStreamEndsTheCalling()
        {
            using var friend = new Peer("fri");
            LogIn("cal", friend);

            // The friends list is loaded again in the background after the first showing: tap (once) when the row stands.
            var tapped = false;
            // Screen.Do returns an empty string once something answered the tap; a non-empty reply
            // means the row isn't there yet, and Until keeps polling.
            Assert.True(Backend.Until(() => tapped = tapped || Screen.Do("tap ic_videocam_white_24dp") == ""));
            Screen.WaitFor("Calling");
            // The friend takes the call from its incoming-call event and publishes into it. The
            // app leaves its Calling screen when that stream arrives.
            Enter(friend, friend.Receive("user:call:incoming")["payload"]["call"]);

            Screen.WaitGone("Calling");
        }

        [Fact]
        public void AGuestRoomIsJoinedByNameWithItsPasswordAndAWrongOneShowsTheServersMessage()
        {
            using var owner = new Peer("own");
            var room = AppScreen.NewName("room");
            // The room gets the password "pw1", so the first try with "wrong" must bring up the
            // server's message before the right one is typed.
            Backend.Call(HttpMethod.Post, "/calls", owner.Token, ("ownerId", owner.Id.ToString()), ("name", room), ("password", "pw1"), ("type", "N"));
            LogIn("gst");

            AppScreen.Do("tap New video chat");
            AppScreen.Do("type Room " + room);
            AppScreen.Do("type Password wrong");
            AppScreen.Do("tap Join");
            Screen.WaitFor("The room password is incorrect.");
            AppScreen.Do("tap OK");
            AppScreen.Do("type Password pw1");
            AppScreen.Do("tap Join");

            Screen.WaitFor("ic_call_end_white_24dp");
        }

        [Fact]
        public void StartingWithARoomHashOpensThatRoomAfterLogIn()
        {
            using var owner = new Peer("own");
            var call = Backend.Call(HttpMethod.Post, "/calls", owner.Token, ("ownerId", owner.Id.ToString()), ("name", AppScreen.NewName("room")), ("type", "N"));
            // The owner is already publishing when the app arrives, so the receiving line below
            // proves the app joined the room named by the hash.
            Enter(owner, call);
            var name = AppScreen.NewName("gst");
            Backend.SignUp(name);

            // The call id is passed as the link hash. After log-in the app opens that room with no
            // tap.
            AppScreen.Start(AppScreen.NewAppData(), (string)call["id"]);
            AppScreen.LogIn(name);

            Screen.WaitFor("ic_call_end_white_24dp");
            Assert.True(Backend.Until(() => Screen.Transcript.Contains($"(receiving {call["id"]}-{owner.Id})")));
        }

        [Fact]
        public void TheOwnerMutesAllAndBlocksAParticipantWhoseOwnMuteReachesNoOneElse()
        {
            using var guest = new Peer("gst");
            var room = AppScreen.NewName("room");
            // Here the app's user creates the room and so owns it; the guest joins through the
            // backend by the room's name.
            LogIn("own");
            AppScreen.Do("tap New video chat");
            AppScreen.Do("type Room " + room);
            AppScreen.Do("tap Create");
            Screen.WaitFor("ic_call_end_white_24dp");
            var call = Backend.Call(HttpMethod.Post, $"/calls/{room}/join", guest.Token, ("name", room));
            Enter(guest, call);
            // The guest acts only after the app is publishing, because until then its controls
            // don't act.
            OnTheCall(call);
            // The guest mutes itself as its own requester. Until waits for the members endpoint to
            // show the guest as muted.
            guest.Send("call:" + call["id"], "call:members:toggle-media", new JObject { { "type", "audio" }, { "userId", guest.Id }, { "requesterId", guest.Id } });
            Assert.True(Backend.Until(() => (bool)Backend.Call(HttpMethod.Get, $"/calls/{call["id"]}/members", guest.Token).Single(m => (int)m["user"]["id"] == guest.Id)["muted"]));

            AppScreen.Do("tap ic_people_white_24dp");
            // The guest's row shows the mic-off button, so the app has picked up the guest's own
            // mute.
            Screen.WaitFor("- " + Initials(guest.Name) + " | " + guest.Name + " | [ic_mic_off_white_24dp]");
            AppScreen.Do("tap Mute all");
            // Mute all reaches the guest as a toggle-media event whose userId is 0, not the
            // guest's own id.
            Assert.Equal(0, (int)guest.Receive("call:members:toggle-media")["payload"]["userId"]);
            AppScreen.Do("tap ic_block_black_24dp");
            AppScreen.Do("tap Yes");
            guest.Receive("call:members:ban");

            // After the block, a new join by the guest is refused with code 403.
            Assert.Equal(403, (int)Backend.Call(HttpMethod.Post, $"/calls/{room}/join", guest.Token, ("name", room))["code"]);
            // The check covers only the transcript since Create, so the guest's self-mute never
            // turned the app's microphone off.
            Assert.DoesNotContain("(microphone off)", Screen.Transcript.Substring(Screen.Transcript.LastIndexOf("> tap Create")));
        }

        [Fact]
        public void AParticipantSeesTheAudioCallsMembersMutesCopiesTheLinkAndIsRemovedByTheOwner()
        {
            using var owner = new Peer("own");
            var call = Backend.Call(HttpMethod.Post, "/calls", owner.Token, ("ownerId", owner.Id.ToString()), ("name", AppScreen.NewName("room")), ("type", "AO"));
            Enter(owner, call);
            // LogIn returns the guest's user id, which is used to pick the guest's row out of the
            // members list.
            var guest = LogIn("gst");
            AppScreen.Do("tap New video chat");
            AppScreen.Do("type Room " + call["name"]);
            AppScreen.Do("tap Join");
            OnTheCall(call);

            AppScreen.Do("tap ic_people_white_24dp");
            Assert.Contains("Owner\n" + Initials(owner.Name) + "\n" + owner.Name, Screen.WaitFor("== Call members =="));
            AppScreen.Do("tap Done");
            // Tapping the mic mutes the app's user, which the members endpoint must show as muted
            // below.
            AppScreen.Do("tap ic_mic_white_24dp");
            AppScreen.Do("tap ic_more_vert_white_24dp");
            AppScreen.Do("tap Copy invite link");
            // The app writes copied text to clipboard.txt in its app-data folder, which
            // AppScreen.Start set as VC_APPDATA. The link must end with "/call/<id>".
            var clipboard = Path.Combine(Environment.GetEnvironmentVariable("VC_APPDATA"), "clipboard.txt");
            Assert.True(Backend.Until(() => File.Exists(clipboard) && File.ReadAllText(clipboard).EndsWith("/call/" + call["id"])));
            Assert.True((bool)Backend.Call(HttpMethod.Get, $"/calls/{call["id"]}/members", owner.Token).Single(m => (int)m["user"]["id"] == guest)["muted"]);
            // The owner removes the guest over the call's socket channel, and the app must show
            // the removal message.
            owner.Send("call:" + call["id"], "call:members:kick", new JObject { { "userId", guest } });

            Screen.WaitFor("You were removed from the call");
        }

        [Fact]
        public void TheOwnersMuteReachesAParticipantWhoHasLeftAnEarlierCall()
        {
            using var owner = new Peer("own");
            var first = Backend.Call(HttpMethod.Post, "/calls", owner.Token, ("ownerId", owner.Id.ToString()), ("name", AppScreen.NewName("room")), ("type", "N"));
            var second = Backend.Call(HttpMethod.Post, "/calls", owner.Token, ("ownerId", owner.Id.ToString()), ("name", AppScreen.NewName("room")), ("type", "N"));
            // The owner is only in the second call. The app joins and leaves the first one, then
            // joins the second.
            Enter(owner, second);
            var guest = LogIn("gst");
            foreach (var call in new[] { first, second })
            {
                AppScreen.Do("tap New video chat");
                AppScreen.Do("type Room " + call["name"]);
                AppScreen.Do("tap Join");
                OnTheCall(call);
                // The check compares references, which works because the loop walks the same
                // JToken objects as first and second.
                if (call == first)
                {
                    AppScreen.Do("tap ic_call_end_white_24dp");
                    Screen.WaitFor("tabs: *Contacts*");
                }
            }

            // The mute is sent on the second call's channel after the app has left the first. The
            // mic-off icon shows it still reached the app.
            owner.Send("call:" + second["id"], "call:members:toggle-media", new JObject { { "type", "audio" }, { "userId", guest }, { "requesterId", owner.Id } });

            Screen.WaitFor("ic_mic_off_white_24dp");
        }

        [Fact]
        public void TheCallHistoryListsTheCallsCallsBackAndDeletesOneAndAll()
        {
            using var friend = new Peer("fri");
            var me = LogIn("me");
            // Declining the friend's ring leaves a missed incoming call, which is the first
            // history row the test waits for.
            Ring(friend, me);
            Screen.WaitFor("is calling you");
            AppScreen.Do("tap Decline");

            AppScreen.Do("tap Calls");
            Screen.WaitFor("ic_call_missed_black_24dp | " + Initials(friend.Name) + " | " + friend.Name + " | Video call");
            // Tapping the row calls the friend back. The friend never answers, so ending the call
            // leaves a missed outgoing entry.
            AppScreen.Do("tap " + friend.Name);
            Screen.WaitFor("Calling");
            OnTheCall(friend.Receive("user:call:incoming")["payload"]["call"]);
            AppScreen.Do("tap ic_call_end_white_24dp");
            Screen.WaitFor("ic_call_missed_outgoing_black_24dp");
            // Holding the row opens its menu with Delete. Delete all then clears the rest, and the
            // server's history for the app's session must be empty.
            AppScreen.Do("hold ic_call_missed_outgoing_black_24dp");
            AppScreen.Do("tap Delete");
            Screen.WaitGone("ic_call_missed_outgoing_black_24dp");
            AppScreen.Do("tap Delete all");
            AppScreen.Do("tap Yes");

            Screen.WaitGone(friend.Name);
            Assert.Empty(Backend.Call(HttpMethod.Get, "/user/call-history", Com.BribeRa.VideoChat.VideoChatApp.Session));
        }

        /// <summary>Waits until the app is on the call with its own stream published, when its controls act.</summary>
        private static void OnTheCall(JToken call) => Assert.True(Backend.Until(() => Screen.Transcript.Contains($"(publishing {call["id"]}-")));

        /// <summary>
        /// NewName keeps the prefix in front, so a name like "fri" plus a suffix gives "F".
        /// </summary>
        private static string Initials(string name) => name.Substring(0, 1).ToUpperInvariant();

        /// <summary>Signs a user up with a linked member account (calls need one), befriends the given peers, and logs in on the app.</summary>
        private static int LogIn(string prefix, params Peer[] friends)
        {
            var name = AppScreen.NewName(prefix);
            var (id, token) = Backend.SignUp(name);
            Backend.Call(HttpMethod.Post, "/integrations/bribera", token, ("accountNumber", "1234"), ("password", "member1"));
            foreach (var friend in friends)
            {
                // Each friend sends the request and the new user accepts it with its own token.
                var request = Backend.Call(HttpMethod.Post, "/user/friends/requests", friend.Token, ("requesteeId", id.ToString()));
                Backend.Call(HttpMethod.Put, "/user/friends/requests/" + request["id"], token);
            }
            AppScreen.Start(AppScreen.NewAppData());
            AppScreen.LogIn(name);
            // Until waits for the backend to report the user as online, before any peer rings or
            // sends events.
            Assert.True(Backend.Until(() => (string)Backend.Call(HttpMethod.Get, "/user", token)["status"] == "online"));
            return id;
        }

        /// <summary>The peer becomes a member of the call, listens to it and publishes a stream named as the app names its own.</summary>
        private void Enter(Peer peer, JToken call)
        {
            // The token comes from the backend for this call. Subscribing to "call:<id>" lets the
            // peer's Receive see the call's events.
            var token = (string)Backend.Call(HttpMethod.Post, $"/calls/{call["id"]}/opentok/token", peer.Token)["token"];
            peer.Subscribe("call:" + call["id"]);
            var session = new OpenTok.Session((string)call["opentokSessionId"]);
            session.Connect(token);
            // The stream name matches what the app shows in its "(receiving <call id>-<user id>)"
            // line.
            session.Publish($"{call["id"]}-{peer.Id}");
            sessions.Add(session);
        }

        /// <summary>The peer starts a direct video call to the user as the app's caller does: the call, its stream, then the ring.</summary>
        private JToken Ring(Peer caller, int calleeId)
        {
            // The room gets a random GUID name so it cannot clash. The ring goes out on the
            // callee's "user:<id>" channel and carries only the call's id.
            var call = Backend.Call(HttpMethod.Post, "/calls", caller.Token, ("ownerId", caller.Id.ToString()), ("name", Guid.NewGuid().ToString()), ("type", "N"));
            Enter(caller, call);
            caller.Send("user:" + calleeId, "user:call:incoming", new JObject { { "call", new JObject { { "id", call["id"] } } } });
            return call;
        }

        public void Dispose() => sessions.ForEach(session => session.Disconnect());
    }
}
