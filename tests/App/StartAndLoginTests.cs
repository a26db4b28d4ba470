/*
 * Checks whether start-up shows the login form or the tabs, and how the login form behaves, using
 * users made on the stub server. The first test starts the app twice on one app-data folder. The
 * second test makes a friend pair through the friend request and accept calls, so the friend's
 * list can show the effect of logging in.
 */
using System.Net.Http;
using System.Linq;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.App
{
    public class StartAndLoginTests
    {
        [Fact]
        public void WithoutASessionLoginShowsAndAKeptSessionOpensTheTabsAtTheNextStart()
        {
            var name = AppScreen.NewName("ann");
            Backend.SignUp(name);
            var appData = AppScreen.NewAppData();

            AppScreen.Start(appData);
            AppScreen.LogIn(name);
            Screen.WaitFor("tabs: *Contacts*");
            // Second start on the same data, without LogIn.
            AppScreen.Start(appData);

            Assert.DoesNotContain("Log in", Screen.WaitFor("tabs: *Contacts*"));
        }

        [Fact]
        public void LoggingInSubscribesTheUserAndAWrongPasswordShowsTheServersMessage()
        {
            var name = AppScreen.NewName("bea");
            var (id, token) = Backend.SignUp(name);
            var (friendId, friendToken) = Backend.SignUp(AppScreen.NewName("cal"));
            var request = Backend.Call(HttpMethod.Post, "/user/friends/requests", friendToken, ("requesteeId", id.ToString()));
            Backend.Call(HttpMethod.Put, "/user/friends/requests/" + request["id"], token);
            AppScreen.Start(AppScreen.NewAppData());

            AppScreen.Do("type Username " + name);
            // With a username but no password the button is disabled, and Screen.Do then reports
            // that it has nothing to tap.
            Screen.WaitFor("[Log in] (disabled)");
            Assert.Equal("nothing to tap called 'Log in'", Screen.Do("tap Log in"));
            AppScreen.Do("type Password wrong");
            AppScreen.Do("tap Log in");
            Screen.WaitFor("The username or password is incorrect");
            AppScreen.Do("type Password secret1");
            AppScreen.Do("tap Log in");
            Screen.WaitFor("tabs: *Contacts*");

            // The friend's list must hold exactly this user. Its status must turn online after
            // login, polled for up to 60 seconds.
            Assert.True(Backend.Until(() => (string)Backend.Call(HttpMethod.Get, "/user/friends", friendToken).Single()["friend"]["status"] == "online", 60));
        }
    }
}
