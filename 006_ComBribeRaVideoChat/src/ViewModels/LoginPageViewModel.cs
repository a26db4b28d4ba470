/*
 * Signs a user in with a username and password. Login clears local tables, posts the credentials
 * together with a timeout, stores the returned token and user in app state and settings, and can
 * save the credentials to secure storage. It then registers the push device token. The constructor
 * starts a background read of the saved username, and the bound properties raise change
 * notifications only when their value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Util;
using Com.BribeRa.VideoChat.Constants;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class LoginPageViewModel : VideoChatWebServiceViewModel
    {
        /// <summary>
        /// Sent as the "timeout" form field of the session request.
        /// </summary>
        private const int TimeoutInMinutes = 44640;

        public string ChatHashFromUrl { get; set; }
        public string ConversationHash { get; set; }

        private string username;
        public string Username
        {
            get => username;
            set
            {
                if (username != value)
                {
                    username = value;
                    OnPropertyChanged(nameof(Username));
                }
            }
        }

        private string password;
        public string Password
        {
            get => password;
            set
            {
                if (password != value)
                {
                    password = value;
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        private string errorMsg;
        public string ErrorMsg
        {
            get => errorMsg;
            set
            {
                if (errorMsg != value)
                {
                    errorMsg = value;
                    OnPropertyChanged(nameof(ErrorMsg));
                    // ErrorMsgIsVisible is derived from the message, so it is notified as well; a
                    // null or whitespace message hides the error.
                    OnPropertyChanged(nameof(ErrorMsgIsVisible));
                }
            }
        }

        public bool ErrorMsgIsVisible => !string.IsNullOrWhiteSpace(errorMsg);

        /// <summary>
        /// Starts from the persisted setting, and the setter writes every change back to Settings.
        /// </summary>
        private bool keepLoggedIn = Settings.KeepLoggedIn;
        public bool KeepLoggedIn
        {
            get => keepLoggedIn;
            set
            {
                if (keepLoggedIn != value)
                {
                    Settings.KeepLoggedIn = keepLoggedIn = value;
                    OnPropertyChanged(nameof(KeepLoggedIn));
                }
            }
        }

        public LoginPageViewModel()
        {
            // SetUsername is async void and is not awaited, so the constructor returns before the
            // saved username arrives and Username updates whenever the read completes.
            SetUsername();
        }

        private async void SetUsername()
        {
            Username = await SecureStorage.GetAsync("Username_key");
        }

        public async Task Login(string username, string passwordArg)
        {
            var pairs = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", passwordArg),
                new KeyValuePair<string, string>("timeout", TimeoutInMinutes.ToString())
            };

            // Tables are truncated before the request is sent, so local data is cleared even when
            // the login then fails.
            Database.TruncateTables();

            var session = await Post<VideoChatSession>(WebServices.PostSession, pairs, nameof(Login));
            // On failure the error is tracked and shown through ErrorMsg, and no session state is
            // set.
            if (session.IsError)
            {
                AnalyticsHelper.Track("AuthTokenError", new Dictionary<string, string> { { "Message", session.Message } });
                ErrorMsg = session.Message;
                return;
            }

            VideoChatApp.Session = session.Token;
            VideoChatApp.VcUser = session.User;
            Settings.User = session.User;

            AnalyticsHelper.SetUserId($"{VideoChatApp.VcUser.Id}");

            // What gets saved are the bound Username and Password properties, not the method's
            // arguments. If secure storage throws, the error is reported and keep-logged-in is
            // switched off.
            if (Settings.KeepLoggedIn)
            {
                AnalyticsHelper.JustLog("SaveCredentials");
                try
                {
                    await SecureStorage.SetAsync("Username_key", Username);
                    await SecureStorage.SetAsync("password_key", Password);
                    await SecureStorage.SetAsync("authtoken_key", session.Token);
                }
                catch (Exception ex)
                {
                    AnalyticsHelper.Report("SecureStorageError", ex);
                    Settings.KeepLoggedIn = false;
                }
            }

            // Not awaited; device registration runs after the session state has been set.
            RegisterFmDevice();
        }

        public bool LaunchingFromUrl() => !string.IsNullOrWhiteSpace(ChatHashFromUrl);

        /// <summary>
        /// Does nothing unless a push token is stored. The APNs id is added to the body only when
        /// present, and the post is not awaited, so its result is discarded.
        /// </summary>
        private void RegisterFmDevice()
        {
            AnalyticsHelper.JustLog("RegisterDeviceOnLogin");

            var fmToken = Settings.FmDeviceToken;

            if (!string.IsNullOrWhiteSpace(fmToken))
            {
                var body = new List<KeyValuePair<string, string>>();

                var apnsToken = Settings.ApnsDeviceToken;
                if (!string.IsNullOrWhiteSpace(apnsToken))
                {
                    body.Add(new KeyValuePair<string, string>("apsId", apnsToken));
                }

                Post<WebServiceError>(string.Format(WebServices.PostRegisterDevice, fmToken), body.ToArray(), "RegisterFmDevice");
            }
        }
    }
}
