/*
 * End-to-end tests drive the chat side of the app through a text rendering of its screens, while
 * other users act directly against the backend over REST and through their own sockets. Each test
 * signs up a user and prepares rooms, friendships or messages with the helpers at the bottom. It
 * then starts the app on new app data, logs in and switches to the Chat tab before tapping and
 * typing. Assertions check the screen, the peers' sockets, the backend and the app's local
 * database, and they poll with Backend.Until wherever the app works asynchronously.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Com.BribeRa.VideoChat;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.App
{
    public class ChatTests
    {
        [Fact]
        public void ChatsTabListsRoomsNewestFirstAndTheOwnerRenamesArchivesRestoresAndDeletesThem()
        {
            // Ann is the app's user. Bob acts only through REST and his socket, and he is a member
            // of both rooms so he can post into them.
            var (name, id, token) = User("ann");
            using var bob = new Peer("bob");
            // Both rooms are created with ann's token, so the app user is their creator, and the
            // later rename, archive and delete steps act on them from her side.
            var older = Room(token, "G", "Older", bob.Id);
            var newer = Room(token, "G", "Newer", bob.Id);
            Say(bob, older, "first");
            // Without this pause, both messages could carry the same second, and newest-first
            // order between the two rooms would not be decided.
            System.Threading.Thread.Sleep(1100); // the app keeps message times to the second
            Say(bob, newer, "latest");

            LogInToChats(name);
            // A row renders as room name and last message joined by " | ". A smaller index in the
            // rendered text means a higher row, so Newer must come before Older.
            var screen = Screen.WaitFor("Older | first");
            Assert.True(screen.IndexOf("Newer | latest") < screen.IndexOf("Older | first"));
            // Holding a row opens its action menu. The rename is then checked on the server as
            // read by bob, not only on screen.
            AppScreen.Do("hold Newer");
            AppScreen.Do("tap Edit");
            AppScreen.Do("type New name Renamed");
            AppScreen.Do("tap OK");
            Screen.WaitFor("Renamed | latest");
            Assert.True(Backend.Until(() => (string)Backend.Call(HttpMethod.Get, "/chat-rooms/" + newer, bob.Token)["name"] == "Renamed"));
            AppScreen.Do("hold Renamed");
            AppScreen.Do("tap Archive");
            // Archiving takes the room out of the main list and into a counter link, and "(1)"
            // confirms exactly one archived room.
            Screen.WaitFor("View archived chats (1)");
            AppScreen.Do("tap View archived chats (1)");
            Screen.WaitFor("== Archive ==");
            AppScreen.Do("hold Renamed");
            AppScreen.Do("tap Restore");
            // Restoring removes the room from the archive view, and going back shows it in the
            // main list again with its last message.
            Screen.WaitGone("Renamed");
            AppScreen.Do("back");
            Screen.WaitFor("Renamed | latest");
            AppScreen.Do("hold Older");
            AppScreen.Do("tap Delete");
            Screen.WaitGone("Older");

            // After the delete, bob's lookup of the room answers with code 404, and ann's room
            // list holds only the renamed room, which must not be archived.
            Assert.True(Backend.Until(() => (int?)Backend.Call(HttpMethod.Get, "/chat-rooms/" + older, bob.Token)["code"] == 404));
            Assert.False((bool)Backend.Call(HttpMethod.Get, "/user/chat-rooms", token).Single()["isArchived"]);
        }

        [Fact]
        public void NewChatWithTheChosenPeopleIsCreatedOpensAndInvitesThem()
        {
            var (name, id, token) = User("ann");
            using var bob = new Peer("bob");
            using var cat = new Peer("cat");
            // Both friendships exist before the app starts, so the friend list the app loads
            // already holds both peers.
            Befriend(id, token, bob);
            Befriend(id, token, cat);

            // Waiting for cat's name instead of the default tab text makes sure the friend list
            // has loaded before moving to Chat.
            LogInToChats(name, cat.Name);
            // Picking two people and giving a name creates a group, whose header shows "+2" and
            // the name. The second round picks only bob and creates a direct chat headed with his
            // name.
            AppScreen.Do("tap ic_add_white_24dp");
            AppScreen.Do("tap " + bob.Name);
            AppScreen.Do("tap " + cat.Name);
            AppScreen.Do("type Chat name Pals");
            AppScreen.Do("tap Done");
            Screen.WaitFor("== +2 Pals ==");
            AppScreen.Do("back");
            AppScreen.Do("tap ic_add_white_24dp");
            AppScreen.Do("tap " + bob.Name);
            AppScreen.Do("type Search " + bob.Name);
            AppScreen.Do("tap Done");
            Screen.WaitFor("== B " + bob.Name + " ==");

            // Cat is invited once, to the group. Bob gets two invites in creation order: the group
            // ("G") first, then the direct chat ("DM").
            Assert.Equal("Pals", (string)cat.Receive("chatRoom:invite")["payload"]["room"]["name"]);
            var invites = new[] { bob.Receive("chatRoom:invite"), bob.Receive("chatRoom:invite") };
            Assert.Equal(new[] { "G", "DM" }, invites.Select(x => (string)x["payload"]["room"]["type"]));
        }

        [Fact]
        public void ChatSendsAndReceivesTextKeepsItAndSendsAPhotoTheGalleryShows()
        {
            var (name, id, token) = User("ann");
            using var bob = new Peer("bob");
            // Bob creates the direct room with ann as its member, so the room is already in ann's
            // list at login.
            var room = Room(bob.Token, "DM", null, id);
            // The photo folder lives under fresh app data and is named to the app through
            // VC_PHOTOS before login, with red.png as its only file.
            var photos = Directory.CreateDirectory(Path.Combine(AppScreen.NewAppData(), "photos")).FullName;
            File.WriteAllBytes(Path.Combine(photos, "red.png"), Convert.FromBase64String(RedDot));
            Environment.SetEnvironmentVariable("VC_PHOTOS", photos);

            LogInToChats(name);
            Tap(bob.Name);
            AppScreen.Do("type Type a message hello bob");
            AppScreen.Do("tap ic_send_black_24dp");
            // Ann's own message renders with a leading dash and no sender, while bob's reply shows
            // his name before the text.
            Screen.WaitFor("- hello bob");
            Say(bob, room, "hi ann");
            Screen.WaitFor(bob.Name + " | hi ann");
            // The app's local database must hold both texts in send order, and polling covers the
            // time the app takes to store the reply.
            Assert.True(Backend.Until(() => VideoChatApp.Database.RetrieveChatRoom(room).Messages.Count == 2));
            Assert.Equal(new[] { "hello bob", "hi ann" }, VideoChatApp.Database.RetrieveChatRoom(room).Messages.Select(m => m.Text));
            // No toast line may appear for bob's reply while his room is the one on screen.
            Assert.DoesNotContain(">> toast " + bob.Name + ": hi ann", Screen.Transcript);
            AppScreen.Do("tap ic_attach_file_black_24dp");
            AppScreen.Do("tap ic_photo_black_36dp");
            AppScreen.Do("tap ic_send_black_24dp");
            // Once uploaded, the sent photo shows as a "/files/" link, and the gallery lists it
            // under an IMG_ name. Bob's queue is searched for the first message event that carries
            // attachments.
            Screen.WaitFor("/files/");
            AppScreen.Do("tap View gallery");

            Screen.WaitFor("- IMG_");
            Assert.Equal("image/png", (string)bob.Receive("chatRoom:message:add", x => x["payload"]["attachments"].Any())["payload"]["attachments"][0]["mimetype"]);
        }

        [Fact]
        public void TheOwnerAddsPeopleSeesTheGroupRemovesAMemberAndLeaves()
        {
            var (name, id, token) = User("ann");
            using var bob = new Peer("bob");
            using var cat = new Peer("cat");
            // Cat has to be ann's friend to be added through the app, while bob is a member from
            // the start.
            Befriend(id, token, cat);
            var room = Room(token, "G", "Crew", bob.Id);

            LogInToChats(name, cat.Name);
            Tap("Crew");
            AppScreen.Do("tap Add people");
            AppScreen.Do("tap " + cat.Name);
            AppScreen.Do("tap Done");
            // Three participants are expected: ann, bob and the newly added cat.
            Assert.True(Backend.Until(() => VideoChatApp.Database.RetrieveChatRoom(room).Participants.Count == 3));
            AppScreen.Do("tap Group info");
            Assert.Contains(cat.Name, Screen.WaitFor(bob.Name));
            // Removing a member is confirmed on bob's side by a kick event whose member id is his
            // own.
            AppScreen.Do("tap ic_remove_circle_outline_black_24dp");
            AppScreen.Do("tap Yes");
            Assert.Equal(bob.Id, (int)bob.Receive("chatRoom:member:kick")["payload"]["member"]["id"]);
            AppScreen.Do("back");
            // After ann leaves, the app returns to the Chat tab, and cat, the remaining member,
            // sees a single member in the room.
            AppScreen.Do("tap Leave");
            AppScreen.Do("tap OK");
            Screen.WaitFor("tabs: Contacts | *Chat*");

            Assert.True(Backend.Until(() => Backend.Call(HttpMethod.Get, "/chat-rooms/" + room, cat.Token)["members"].Count() == 1));
        }

        [Fact]
        public void AMemberTheOwnerRemovesIsToldAndTheRoomLeaves()
        {
            var (name, id, token) = User("ann");
            using var bob = new Peer("bob");
            // This time bob creates the room and ann is only a member.
            var room = Room(bob.Token, "G", "Club", id);

            LogInToChats(name);
            Tap("Club");
            // Bob sends a kick event on the room's channel naming ann's id, and the app on screen
            // answers it with a notice.
            bob.Send("chatRoom:" + room, "chatRoom:member:kick", new JObject { { "member", new JObject { { "id", id } } } });
            Screen.WaitFor("You were removed from this conversation");
            AppScreen.Do("tap OK");

            // After OK, the room is gone from both the chat list and the app's local database.
            Assert.DoesNotContain("Club", Screen.WaitFor("tabs: Contacts | *Chat*"));
            Assert.Null(VideoChatApp.Database.RetrieveChatRoom(room));
        }

        [Fact]
        public void AMessageForARoomNotOnScreenRaisesANotificationThatOpensIt()
        {
            var (name, id, token) = User("ann");
            using var bob = new Peer("bob");
            var room = Room(bob.Token, "DM", null, id);

            // The app stays on the chat list, so bob's message is for a room not on screen. It
            // shows as a ">> sender: text" line, and tapping it opens the direct chat with that
            // message.
            LogInToChats(name);
            Screen.WaitFor(bob.Name);
            Say(bob, room, "ping");
            Screen.WaitFor(">> " + bob.Name + ": ping");
            AppScreen.Do("tap ping");

            Assert.Contains("- " + bob.Name + " | ping", Screen.WaitFor("== B " + bob.Name + " =="));
        }

        /// <summary>
        /// Bytes written as the only file in the photo folder of the photo-sending test.
        /// </summary>
        private const string RedDot = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC";

        /// <summary>
        /// Signs up a user under a name from AppScreen.NewName and returns that name with the id
        /// and token the backend gives.
        /// </summary>
        private static (string Name, int Id, string Token) User(string prefix)
        {
            var name = AppScreen.NewName(prefix);
            var (id, token) = Backend.SignUp(name);
            return (name, id, token);
        }

        /// <summary>
        /// The default wait text is the selected Contacts tab. A caller can pass a friend's name
        /// instead, to wait until the friend list has loaded.
        /// </summary>
        private static void LogInToChats(string name, string friend = "tabs: *Contacts*")
        {
            AppScreen.Start(AppScreen.NewAppData());
            AppScreen.LogIn(name);
            Screen.WaitFor(friend);
            AppScreen.Do("tap Chat");
        }

        private static void Tap(string text)
        {
            Screen.WaitFor(text);
            AppScreen.Do("tap " + text);
        }

        /// <summary>
        /// Creates a room as the token's user with one other member. The members field is JSON
        /// array text such as "[42]", and the name field is left out when null, as for direct
        /// rooms. Returns the new room's id as a string.
        /// </summary>
        private static string Room(string token, string type, string name, int member)
        {
            var form = new[] { ("type", type), ("members", $"[{member}]") };
            return (string)Backend.Call(HttpMethod.Post, "/chat-rooms", token, name == null ? form : form.Append(("name", name)).ToArray())["id"];
        }

        /// <summary>
        /// The peer sends the friend request and the user accepts it with a PUT on the request's
        /// id, so the friendship exists on both sides.
        /// </summary>
        private static void Befriend(int id, string token, Peer friend)
        {
            var request = Backend.Call(HttpMethod.Post, "/user/friends/requests", friend.Token, ("requesteeId", id.ToString()));
            Backend.Call(HttpMethod.Put, "/user/friends/requests/" + request["id"], token);
        }

        /// <summary>The peer sends a text to the room and waits until the server has kept it.</summary>
        private static void Say(Peer peer, string room, string text)
        {
            peer.Send("chatRoom:" + room, "chatRoom:message:add", new JObject { { "message", text } });
            // Matching on the exact text skips other message events already waiting in the peer's
            // queue.
            peer.Receive("chatRoom:message:add", x => (string)x["payload"]["message"] == text);
        }
    }
}
