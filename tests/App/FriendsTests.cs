/*
 * End-to-end tests of the contacts side cover the grouped friend list, search, presence, friend
 * requests and the friend card. Users and friendships are set up over REST before the app starts
 * on new app data. Each test then acts on the text screen and checks the backend, other users'
 * sockets, console output or the app's live view tree. Peer opens a socket as an existing user so
 * presence and request events can be raised or heard. SeesOnline and ShowsOnline poll the two
 * sides of presence.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Pages;
using Com.BribeRa.VideoChat.Views;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.App
{
    public class FriendsTests
    {
        [Fact]
        public void FriendsShowInLetterGroupsFavouritesFirstFollowTheSearchAndTheOtherUsersSocket()
        {
            var me = AppScreen.NewName("ann");
            var (_, token) = Backend.SignUp(me);
            // Bob is made a favourite over REST, so the expected order is the Favorites header
            // with bob, then the "a" header with abe before amy.
            var amy = Befriend("amy", token);
            var abe = Befriend("abe", token);
            var bob = Befriend("bob", token);
            Backend.Call(HttpMethod.Put, "/user/friends/" + bob.Id, token, ("isFavorite", "True"));
            AppScreen.Start(AppScreen.NewAppData());
            AppScreen.LogIn(me);

            var screen = Screen.WaitFor(amy.Name);
            // Each text's index in the rendered screen must rise along this list, so headers and
            // names appear in exactly this order.
            var order = new[] { "# Favorites", bob.Name, "# a", abe.Name, amy.Name }.Select(text => screen.IndexOf(text)).ToList();
            Assert.Equal(order.OrderBy(index => index), order);
            // Searching on amy's name after its first three characters filters the list: bob
            // disappears and abe is not rendered either.
            AppScreen.Do("type Search " + amy.Name.Substring(3));
            Assert.Contains(amy.Name, Screen.WaitGone(bob.Name));
            Assert.DoesNotContain(abe.Name, Screen.Render());

            // Amy seeing ann online shows that the app's socket is up. Amy's own socket then
            // lights her dot on ann's list, and closing it clears the dot.
            Assert.True(SeesOnline(amy.Token));
            var socket = new Peer(amy.Name, (amy.Id, amy.Token));
            Assert.True(Backend.Until(() => ShowsOnline(amy.Name)));
            socket.Dispose();
            Assert.True(Backend.Until(() => !ShowsOnline(amy.Name)));
        }

        [Fact]
        public void AddFriendsSearchesPageByPageWithoutOneselfSendsARequestTheOtherUserGetsAndCancelsIt()
        {
            var query = AppScreen.NewName("q");
            Backend.SignUp(query + "me");
            // Twenty-one users numbered 10 to 30 share the query prefix, and the last of them, 30,
            // must show up in the search while the searcher's own name must not.
            var others = Enumerable.Range(10, 21).Select(number => query + number).ToList();
            // Select is lazy, but Last enumerates it fully, so all 21 sign-ups run and only the
            // final id and token are kept.
            var (id, token) = others.Select(name => Backend.SignUp(name)).Last();
            using var invitee = new Peer(others.Last(), (id, token));
            AppScreen.Start(AppScreen.NewAppData());
            AppScreen.LogIn(query + "me");
            Screen.WaitFor("tabs: *Contacts*");

            AppScreen.Do("tap ic_add_white_24dp");
            AppScreen.Do("type Search " + query);
            Assert.DoesNotContain(query + "me", Screen.WaitFor(others.Last()));
            // Narrowing the search to the invitee's full name hides the first user. The add icon
            // then sends a request, counted as one sent request.
            AppScreen.Do("type Search " + others.Last());
            Screen.WaitGone(others.First());
            AppScreen.Do("tap ic_add_circle_outline_black_24dp");
            Screen.WaitFor("Sent friend requests (1)");

            // The invitee's socket gets the request event, and the backend shows the searcher as
            // requestor. Cancelling with confirmation removes the section and leaves the invitee
            // no requests.
            invitee.Receive("user:friendRequest");
            Assert.Equal(query + "me", (string)Backend.Call(HttpMethod.Get, "/user/friends/requests", token).Single()["requestor"]["username"]);
            AppScreen.Do("tap ic_remove_circle_outline_black_24dp");
            Screen.WaitFor("Cancel your friend request to " + others.Last());
            AppScreen.Do("tap OK");
            Screen.WaitGone("Sent friend requests");
            Assert.Empty(Backend.Call(HttpMethod.Get, "/user/friends/requests", token));
        }

        [Fact]
        public void ARequestArrivingOnTheFriendsTabIsAcceptedAndAnOlderOneDeclined()
        {
            var me = AppScreen.NewName("meg");
            var (myId, myToken) = Backend.SignUp(me);
            var (early, late) = (AppScreen.NewName("ed"), AppScreen.NewName("lu"));
            var (earlyId, earlyToken) = Backend.SignUp(early);
            var (lateId, lateToken) = Backend.SignUp(late);
            // The early request exists before login, so the app lists it at start. The late
            // request is posted after login and announced by the late user's socket on the app
            // user's channel, which raises the count to 2.
            Backend.Call(HttpMethod.Post, "/user/friends/requests", earlyToken, ("requesteeId", myId.ToString()));
            AppScreen.Start(AppScreen.NewAppData());
            AppScreen.LogIn(me);
            Screen.WaitFor(early);

            Backend.Call(HttpMethod.Post, "/user/friends/requests", lateToken, ("requesteeId", myId.ToString()));
            var socket = new Peer(late, (lateId, lateToken));
            socket.Send("user:" + myId, "user:friendRequest", new JObject { { "user", new JObject { { "id", myId } } } });
            Screen.WaitFor("Friend requests (2)");
            socket.Dispose();
            // Declining removes the early requester. Accepting makes the late user a friend on
            // both sides, drops the requests header, shows his letter group, and leaves the early
            // user no open requests.
            AppScreen.Do("tap ic_remove_circle_outline_black_24dp");
            Screen.WaitFor("Decline the friend request of " + early);
            AppScreen.Do("tap Decline");
            Screen.WaitGone(early);
            AppScreen.Do("tap ic_add_circle_outline_black_24dp");
            Screen.WaitFor("Accept the friend request of " + late);
            AppScreen.Do("tap Accept");

            Assert.DoesNotContain("Friend requests", Screen.WaitFor("# l"));
            Assert.Equal(me, (string)Backend.Call(HttpMethod.Get, "/user/friends", lateToken).Single()["friend"]["username"]);
            Assert.Equal(late, (string)Backend.Call(HttpMethod.Get, "/user/friends", myToken).Single()["friend"]["username"]);
            Assert.Empty(Backend.Call(HttpMethod.Get, "/user/friends/requests", earlyToken));
        }

        [Fact]
        public void TheFriendCardKeepsAFavouriteOpensLinksStartsAChatAndACallAndRemovesTheFriend()
        {
            var me = AppScreen.NewName("ida");
            var (_, token) = Backend.SignUp(me);
            // The app user links an integration account and gets two friends, and pia's profile
            // gets a phone and a website over REST.
            Backend.Call(HttpMethod.Post, "/integrations/bribera", token, ("accountNumber", "1001"), ("password", "member1"));
            var pia = Befriend("pia", token);
            var ola = Befriend("ola", token);
            Backend.Call(HttpMethod.Put, "/user", pia.Token, ("username", pia.Name), ("phone", "555 0101"), ("website", "pia.example"));
            AppScreen.Start(AppScreen.NewAppData());
            AppScreen.LogIn(me);
            Screen.WaitFor(ola.Name);
            // Call and e-mail actions write to the console, so output is captured here. The
            // finally block restores the original writer even when an assertion fails.
            var console = Console.Out;
            var said = new StringWriter();
            Console.SetOut(said);
            try
            {
                AppScreen.Do("tap " + pia.Name);
                AppScreen.Do("tap Add to favorites");
                Screen.WaitFor("Remove from favorites");
                // The favourite flag is checked on the backend after each toggle, and the contacts
                // list shows the Favorites header while pia is one.
                Assert.True((bool)Backend.Call(HttpMethod.Get, "/user/friends", token).Single(friend => (int)friend["friendId"] == pia.Id)["isFavorite"]);
                AppScreen.Do("back");
                Assert.Contains("# Favorites", Screen.WaitFor("tabs: *Contacts*"));
                AppScreen.Do("tap " + pia.Name);
                AppScreen.Do("tap Remove from favorites");
                Screen.WaitFor("Add to favorites");
                Assert.False((bool)Backend.Call(HttpMethod.Get, "/user/friends", token).Single(friend => (int)friend["friendId"] == pia.Id)["isFavorite"]);

                // The phone tap is confirmed with OK before the call line is written. The e-mail
                // and website taps need no confirmation, and the website opens with http in front
                // in the screen transcript.
                AppScreen.Do("tap 555 0101");
                AppScreen.Do("tap OK");
                AppScreen.Do("tap " + pia.Name + "@mail.example");
                AppScreen.Do("tap pia.example");
                Assert.Contains("Call 555 0101 (" + pia.Name + ")", said.ToString());
                Assert.Contains("E-mail to " + pia.Name + "@mail.example", said.ToString());
                Assert.Contains("open http://pia.example", Screen.Transcript);

                // Chat from the card creates a room that pia then sees in her list, and removing
                // the friend empties pia's friend list.
                AppScreen.Do("tap Chat");
                Screen.WaitFor("Type a message");
                Assert.True(Backend.Until(() => Backend.Call(HttpMethod.Get, "/user/chat-rooms", pia.Token).Any()));
                AppScreen.Do("back");
                AppScreen.Do("tap " + pia.Name);
                AppScreen.Do("tap Remove friend");
                AppScreen.Do("tap Remove");
                Screen.WaitGone(pia.Name);
                Assert.Empty(Backend.Call(HttpMethod.Get, "/user/friends", pia.Token));

                // Ola must see the app user online before the video call, and the call then
                // appears in ola's history with the app user as caller.
                Assert.True(SeesOnline(ola.Token));
                AppScreen.Do("tap " + ola.Name);
                AppScreen.Do("tap Video call");
                Assert.True(Backend.Until(() => (string)Backend.Call(HttpMethod.Get, "/user/call-history", ola.Token).SingleOrDefault()?["caller"]["username"] == me));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        /// <summary>Signs a user up who becomes a friend of the token's user.</summary>
        private static (string Name, int Id, string Token) Befriend(string prefix, string token)
        {
            // The app user's id comes from GET /user with its token, so only the token is needed.
            // The new user's token is returned for acting as them later.
            var name = AppScreen.NewName(prefix);
            var (id, friendToken) = Backend.SignUp(name);
            var request = Backend.Call(HttpMethod.Post, "/user/friends/requests", friendToken, ("requesteeId", Backend.Call(HttpMethod.Get, "/user", token)["id"].ToString()));
            Backend.Call(HttpMethod.Put, "/user/friends/requests/" + request["id"], token);
            return (name, id, friendToken);
        }

        /// <summary>Whether the friend sees the app's user online: the app's socket has subscribed.</summary>
        private static bool SeesOnline(string friendToken) => Backend.Until(() => (string)Backend.Call(HttpMethod.Get, "/user/friends", friendToken).Single()["friend"]["status"] == "online");

        /// <summary>Whether the friend's row on the Friends tab has its online dot.</summary>
        private static bool ShowsOnline(string name) => TextPlatform.MainThread.Invoke(() =>
        {
            // Runs on the UI thread: the Friends page is found among the tabs under the navigation
            // root, and its grouped list's templated cells are walked group by group.
            var tabs = (TabbedPage)((NavigationPage)Screen.App.MainPage).RootPage;
            var groups = ((ITemplatedItemsView<Cell>)tabs.Children.OfType<FriendsPage>().Single().FindByName<ListView>("ListContacts")).TemplatedItems;
            // Single throws unless exactly one cell has that display name. The result is that
            // row's profile image's online flag.
            return Enumerable.Range(0, groups.Count).SelectMany(group => groups.GetGroup(group)).OfType<ViewCell>()
                .Where(cell => ((UserFriend)cell.BindingContext).DisplayName == name)
                .Select(cell => ((StackLayout)cell.View).Children.OfType<ProfileImage>().Single().OnlineStatus).Single();
        });
    }
}
