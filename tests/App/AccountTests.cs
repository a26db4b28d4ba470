/*
 * End-to-end tests of the account screens. Each test starts the app through AppScreen on a fresh
 * app-data folder, gives it a unique user name, drives it by typed lines, and then checks both the
 * rendered screen text and the backend's own answers. Users that must already exist are signed up
 * directly on the backend before the app starts.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using Com.BribeRa.VideoChat;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Helpers;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.App
{
    public class AccountTests
    {
        [Fact]
        public void SigningUpCreatesTheAccountAndFillsInTheUsernameAndAMismatchedConfirmationIsShown()
        {
            // The random suffix keeps runs against the same backend from colliding on a username.
            var name = AppScreen.NewName("dan");
            AppScreen.Start(AppScreen.NewAppData());

            AppScreen.Do("tap New user? Sign up");
            AppScreen.Do("type Username " + name);
            AppScreen.Do("type Email " + name + "@mail.example");
            AppScreen.Do("type Password secret12");
            AppScreen.Do("type ConfirmPassword secret13");
            // WaitFor returns the screen text, so the mismatch message and the disabled Sign up
            // button are checked on the same rendering.
            Assert.Contains("[Sign up] (disabled)", Screen.WaitFor("The passwords do not match"));
            AppScreen.Do("type ConfirmPassword secret12");
            AppScreen.Do("tap Sign up");
            Screen.WaitFor($"The user {name} was created");
            AppScreen.Do("tap OK");

            // The login form comes back with the new name filled in, and a backend log-in with the
            // same password proves the account exists on the server.
            Assert.Contains($"<Username: {name}>", Screen.WaitFor("[Log in]"));
            Assert.Equal(name, (string)Backend.Call(HttpMethod.Post, "/session", null, ("username", name), ("password", "secret12"))["User"]["username"]);
        }

        [Fact]
        public void ResetPasswordAsksForTheTypedAccountAndSaysThePasswordWasSent()
        {
            var name = AppScreen.NewName("eve");
            Backend.SignUp(name);
            AppScreen.Start(AppScreen.NewAppData());

            AppScreen.Do("tap Forgot password?");
            // The "nobody-" prefix gives an address no account has, so the not-found dialog must
            // come first; the real address is tried after it is dismissed.
            AppScreen.Do("type Email nobody-" + name);
            AppScreen.Do("tap Send");
            Screen.WaitFor("No account was found");
            AppScreen.Do("tap OK");
            AppScreen.Do("type Email " + name + "@mail.example");
            AppScreen.Do("tap Send");

            Assert.Contains("[Log in]", Screen.WaitFor("A new password was sent to your email address"));
        }

        [Fact]
        public void LoggingOutDropsTheDeviceTokenEmptiesTheTablesAndShowsLogin()
        {
            var name = AppScreen.NewName("fox");
            var (id, token) = Backend.SignUp(name);
            var friend = AppScreen.NewName("gus");
            var (_, friendToken) = Backend.SignUp(friend);
            // The friend sends the request and this user accepts it with its own token, so the app
            // has a friend row that log-out must clear.
            var request = Backend.Call(HttpMethod.Post, "/user/friends/requests", friendToken, ("requesteeId", id.ToString()));
            Backend.Call(HttpMethod.Put, "/user/friends/requests/" + request["id"], token);
            AppScreen.Start(AppScreen.NewAppData());
            // The queue takes the tracker's lines from whatever thread logs them. The finally
            // block unhooks the logger so later tests don't write into it.
            var log = new ConcurrentQueue<string>();
            AnalyticsHelper.Tracker.Logger = log.Enqueue;
            try
            {
                Settings.FmDeviceToken = "device-" + name;
                AppScreen.LogIn(name);
                // Waiting for the friend's name makes sure the friend table was filled, so
                // HasFriends being false afterwards shows that log-out emptied it.
                Screen.WaitFor(friend);

                AppScreen.Do("tap Settings");
                AppScreen.Do("tap Log out");
                AppScreen.Do("tap OK");

                Assert.Contains("<Password: >", Screen.WaitFor("[Log in]"));
                Assert.False(VideoChatApp.Database.HasFriends());
                // Until polls because the DELETE for the device token set above can be logged
                // after the login screen is already showing.
                Assert.True(Backend.Until(() => log.Any(line => line.Contains("DELETE") && line.Contains("/user/devices/device-" + name))));
            }
            finally
            {
                AnalyticsHelper.Tracker.Logger = null;
            }
        }

        [Fact]
        public void AKeptSessionTheServerNoLongerKnowsLogsOutOnceWithTheTimeoutMessage()
        {
            var name = AppScreen.NewName("hal");
            Backend.SignUp(name);
            // The same app-data folder is reused, so the second start finds the session kept by
            // the first log-in.
            var appData = AppScreen.NewAppData();
            AppScreen.Start(appData);
            AppScreen.LogIn(name);
            Screen.WaitFor("tabs: *Contacts*");

            // After the restart the server no longer knows the kept session, so the second start
            // must show the expiry dialog instead of the tabs.
            Backend.Restart();
            AppScreen.Start(appData);

            Screen.WaitFor("Your session has expired, please log in again");
            AppScreen.Do("tap OK");
            Assert.Contains("[Log in]", Screen.WaitGone("Your session has expired"));
        }
    }
}
