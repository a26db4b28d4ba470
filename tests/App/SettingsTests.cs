/*
 * Checks the Settings tab's stored choices and the member-account linking required before a call.
 * The app is driven through the text screen, and the stub server is queried directly with
 * Backend.Call. Each test signs up a new user, starts the app and logs in before acting. The
 * restart test reuses one app-data folder so the second start finds what the first run saved. The
 * linking tests read isAssociate from GET /user with the user's own token.
 */
using System.Net.Http;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.App
{
    public class SettingsTests
    {
        [Fact]
        public void VideoQualityAndSaveToAlbumAreKeptAcrossARestartAndTheTermsAndPrivacyPagesOpen()
        {
            var name = AppScreen.NewName("jon");
            Backend.SignUp(name);
            // Kept so the start below runs on the same stored data.
            var appData = AppScreen.NewAppData();
            AppScreen.Start(appData);
            AppScreen.LogIn(name);
            Screen.WaitFor("tabs: *Contacts*");
            AppScreen.Do("tap Settings");
            AppScreen.Do("tap Video quality: Medium");
            AppScreen.Do("tap Low");
            AppScreen.Do("tap Save pictures to the camera roll");

            // The second start goes to the tabs without LogIn, on the session kept in appData.
            AppScreen.Start(appData);
            Screen.WaitFor("tabs: *Contacts*");
            AppScreen.Do("tap Settings");
            // The camera roll toggle and the Low quality label are checked in one rendered screen.
            Assert.Contains("Save pictures to the camera roll\n( )", Screen.WaitFor("Video quality: Low"));
            AppScreen.Do("tap Terms and conditions");
            Screen.WaitFor("== Terms and conditions ==");
            AppScreen.Do("back");
            AppScreen.Do("tap Privacy Policy");
            // The privacy page is matched by its PDF name rather than by a page title.
            Screen.WaitFor("Privacy-EN.pdf");
        }

        [Fact]
        public void AUserWhoIsNotAnAssociateLinksAMemberAccountBeforeACall()
        {
            var name = AppScreen.NewName("kim");
            var (_, token) = Backend.SignUp(name);
            AppScreen.Start(AppScreen.NewAppData());
            AppScreen.LogIn(name);
            Screen.WaitFor("tabs: *Contacts*");
            AppScreen.Do("tap New video chat");
            AppScreen.Do("type Room room-" + name);
            AppScreen.Do("tap Create");
            Screen.WaitFor("Link your member account");
            // The password 123456 is refused by the stub server. member-secret, typed later with
            // the same member id, is accepted.
            AppScreen.Do("type MemberId 123456");
            AppScreen.Do("type MemberPassword 123456");
            AppScreen.Do("tap Link");
            Screen.WaitFor("The account number or password is incorrect");
            AppScreen.Do("tap OK");
            // The failed link must leave the server's isAssociate flag false.
            Assert.False((bool)Backend.Call(HttpMethod.Get, "/user", token)["isAssociate"]);

            AppScreen.Do("type MemberPassword member-secret");
            AppScreen.Do("tap Link");

            Screen.WaitGone("Link your member account");
            Assert.True((bool)Backend.Call(HttpMethod.Get, "/user", token)["isAssociate"]);
        }

        [Fact]
        public void OfTheCallsTappedBeforeTheAccountIsLinkedOnlyTheLastIsMade()
        {
            var name = AppScreen.NewName("kim");
            var (id, token) = Backend.SignUp(name);
            // A second user, made a friend through the request and accept calls, gives a contact
            // row to call and receives the incoming call event.
            using var friend = new Peer("fri");
            var request = Backend.Call(HttpMethod.Post, "/user/friends/requests", friend.Token, ("requesteeId", id.ToString()));
            Backend.Call(HttpMethod.Put, "/user/friends/requests/" + request["id"], token);
            AppScreen.Start(AppScreen.NewAppData());
            AppScreen.LogIn(name);
            Screen.WaitFor(friend.Name);

            // The friends list is loaded again in the background after the first showing: tap (once) when the row stands.
            var tapped = false;
            // Screen.Do returns an empty string when the tap lands. tapped latches on the first
            // success, so Until retries until one tap lands and never taps again after that.
            Assert.True(Backend.Until(() => tapped = tapped || Screen.Do("tap ic_videocam_white_24dp") == ""));
            Screen.WaitFor("Link your member account");
            // A second call button is tapped while the link dialog is open. The friend must
            // receive only a call of type AO.
            AppScreen.Do("tap ic_call_black_24dp");
            AppScreen.Do("type MemberId 1234");
            AppScreen.Do("type MemberPassword member-secret");
            AppScreen.Do("tap Link");

            Assert.Equal("AO", (string)friend.Receive("user:call:incoming")["payload"]["call"]["type"]);
        }
    }
}
