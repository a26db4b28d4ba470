/*
 * Drives a web-service view model against Backend and checks how JSON values are read and written.
 * A private subclass supplies the application name and version, and builds its token from a
 * settable session string. The first test signs up a fresh user and logs in three times: once
 * correctly, once with a wrong password, and once with a zero timeout. It then calls with that
 * short session to check result unwrapping, error codes and the session-timeout event. The second
 * test checks that dates keep their value through JSON while the current culture writes the day
 * first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using BribeRa.Mobile.WebServices.Models;
using BribeRa.Mobile.WebServices.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.WebServices
{
    public class BaseWebServiceViewModelTests
    {
        private class SessionViewModel : BaseWebServiceViewModel
        {
            public override string ApplicationName => "video-chat";

            public override int ApplicationVersion => 1;

            /// <summary>
            /// A new AuthToken is built on every read, so setting SessionToken changes the next
            /// request without a new view model.
            /// </summary>
            public override AuthToken Token => new AuthToken { Token = SessionToken };

            public string SessionToken { get; set; }
        }

        /// <summary>
        /// Pairs alternating key and value strings into form fields. With an odd count the last key
        /// is dropped: five strings give 5 / 2 = 2 pairs.
        /// </summary>
        private static KeyValuePair<string, string>[] Form(params string[] pairs)
        {
            var form = new KeyValuePair<string, string>[pairs.Length / 2];
            for (var i = 0; i < form.Length; i++)
            {
                form[i] = new KeyValuePair<string, string>(pairs[2 * i], pairs[2 * i + 1]);
            }
            return form;
        }

        [Fact]
        public async System.Threading.Tasks.Task ResultsAndErrorsAreUnwrappedAndAnExpiredSessionIsNoticed()
        {
            TextPlatform.Init();
            // Eight hex digits from a new Guid keep the user name unique across runs.
            var name = "rest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Backend.SignUp(name);
            var viewModel = new SessionViewModel();
            var timeouts = 0;
            // Counts SessionTimeout raises; exactly one is expected, from the expired call alone.
            viewModel.SessionTimeout += (sender, args) => timeouts++;

            var session = await viewModel.Post<AuthToken>(Backend.Url + "/session", Form("username", name, "password", "secret1"));
            var refused = await viewModel.Post<AuthToken>(Backend.Url + "/session", Form("username", name, "password", "wrong"));
            // A timeout of 0 gives a session that the test expects to have expired by the time the
            // next call uses it.
            var shortSession = await viewModel.Post<AuthToken>(Backend.Url + "/session", Form("username", name, "password", "secret1", "timeout", "0"));
            viewModel.SessionToken = shortSession.Token;
            var expired = await viewModel.Get<AuthToken>(Backend.Url + "/user");

            Assert.False(session.IsError);
            Assert.Equal(name, session.User.Name);
            Assert.True(refused.IsError);
            Assert.Equal(401, refused.Code);
            Assert.False(string.IsNullOrWhiteSpace(refused.Message));
            Assert.True(expired.Timeout);
            Assert.Equal(1, timeouts);
        }

        [Fact]
        public void DatesKeepTheirValueUnderADayFirstCultureAndTextThatIsNoDateIsRefused()
        {
            // The previous culture is restored in finally, so de-DE stays confined to this test
            // even if an assertion throws.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var written = JsonConvert.SerializeObject(new AuthToken { ExpirationDate = new DateTime(2026, 12, 18, 16, 10, 22) });

                // The text stays month first with a 12-hour clock even under de-DE, so the date
                // format does not follow the current culture.
                Assert.Contains("\"12/18/2026 4:10:22 PM\"", written);
                Assert.Equal(new DateTime(2026, 12, 18, 16, 10, 22), JsonConvert.DeserializeObject<AuthToken>(written).ExpirationDate);
                // "3/4/2026" must read as March 4, not April 3, under the same culture.
                Assert.Equal(new DateTime(2026, 3, 4, 16, 10, 22), JsonConvert.DeserializeObject<Com.BribeRa.VideoChat.Models.Core.Member>("{\"signedUpAt\":\"3/4/2026 4:10:22 PM\"}").SignedUpTimestamp);
                // ThrowsAny also passes for any exception type derived from FormatException.
                Assert.ThrowsAny<FormatException>(() => JsonConvert.DeserializeObject<AuthToken>("{\"expiresAt\":\"soon\"}"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
