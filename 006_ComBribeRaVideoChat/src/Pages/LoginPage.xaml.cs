/*
 * Sign-in page. The constructor binds a view model that carries any chat and conversation hash
 * from a link, subscribes the given login handler and shows a prior session error or a timeout
 * notice. It enables the login button only while both fields hold text. Pressing login or
 * finishing the password field checks the input and runs the view model's login with a spinner
 * shown. When a token comes back, it raises the login event with the stored hashes. Other taps
 * open the reset, sign-up, terms and privacy pages.
 */
using System;
using Xamarin.Forms;
using Com.BribeRa.VideoChat.Analytics;
using System.Collections.Generic;
using Com.BribeRa.VideoChat.ViewModels;
using Com.BribeRa.VideoChat.Resources;
using Xamarin.Forms.Xaml;
using Com.BribeRa.VideoChat.Models.Core;
namespace Com.BribeRa.VideoChat.Pages
{

    public partial class LoginPage : ContentPage
    {
        private LoginPageViewModel ViewModel = new LoginPageViewModel();

        /// <summary>
        /// Raised only after a login yields a token; the handler passed to the constructor is
        /// attached to it.
        /// </summary>
        public event LoginHandler LoginResult;

        public LoginPage(LoginHandler loginHandler, bool timeout = false, string chatHashFromUrl = null, string conversationHash = null)
        {
            InitializeComponent();
            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");
            AnalyticsHelper.JustLog("LoginPageInitializing");
            ViewModel.ChatHashFromUrl = chatHashFromUrl;
			ViewModel.ConversationHash = conversationHash;
			BindingContext = ViewModel;
            LoginResult += loginHandler;

			NavigationPage.SetHasNavigationBar(this, false);

            //If user exit because of an error (error, unauthorized etc) show the error     
            if (ViewModel.VcUser != null && ViewModel.VcUser.IsError)
            {
                // The stored error message is logged and also shown through the bound error text.
                AnalyticsHelper.JustLog("LoginPageShowingError", new Dictionary<string, string> { { "Error", ViewModel.VcUser.Message } });
                ViewModel.ErrorMsg = ViewModel.VcUser.Message;
            }

            if (timeout)
            {
                VideoChatApp.Message(AppResources.SessionTimeout);
            }

            CopyrightLabel.Text = string.Format(AppResources.Copyright, DateTime.Now.Year);
            // Each handler combines the changed field's new text with the other field's current
            // text, so typing "a" while the password is empty keeps the button disabled.
            Username.TextChanged += (sender, e) => toggleLogin(e.NewTextValue.Length > 0 && hasPassword());
            Password.TextChanged += (sender, e) => toggleLogin(e.NewTextValue.Length > 0 && hasUsername());
            // Finishing the password entry submits as if the button were pressed, passing no event
            // args.
            Password.Completed += (sender, e) => OnLoginButtonClicked(this, null);
            AnalyticsHelper.JustLog("LoginPageInitialized");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // The spinner is cleared when the page is left so it is not still showing on return.
            ActivityIndicator.IsVisible = false;
			base.OnDisappearing();
        }

        void OnKeepMeLoggedInTapped(object sender, EventArgs args)
        {
            CheckboxKeepLoggedin.IsChecked = !CheckboxKeepLoggedin.IsChecked;
        }

        async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            // Input made only of spaces counts as missing here, although the button enables on any
            // non-empty text.
            if (string.IsNullOrWhiteSpace(Username.Text) || string.IsNullOrWhiteSpace(Password.Text))
            {
                ViewModel.ErrorMsg = AppResources.Error_Missing_Invalid;
            }
            else
            {
                AnalyticsHelper.JustLog("LoginButtonClicked");
                // The old error is cleared before the attempt; a result without a token raises no
                // event.
                ViewModel.ErrorMsg = "";
                ActivityIndicator.IsVisible = true;
                await ViewModel.Login(Username.Text, Password.Text);
                ActivityIndicator.IsVisible = false;
                if (ViewModel.Token != null)
                {
                    LoginResult.Invoke(this, new LoginEventArgs(ViewModel.ChatHashFromUrl, ViewModel.ConversationHash));
                };
            }
        }

        void OnResetPasswordButtonClicked(object sender, EventArgs e)
        {
            AnalyticsHelper.JustLog("ResetPasswordButtonClicked");
            Navigation.PushAsync(new ResetPasswordPage());
        }

        void OnSignUpClicked(object sender, EventArgs args)
        {
            var SignUpPage = new SignUpPage(null);
            // A successful sign-up fills its username into this page's field.
            SignUpPage.SignUpSuccess += (sender2, e) => Username.Text = e.Username;
            Navigation.PushAsync(SignUpPage);
        }

        bool hasUsername()
        {
            // Non-empty means at least one character, spaces included.
            return Username.Text != null && Username.Text.Length > 0;
        }

        bool hasPassword()
        {
            return Password.Text != null && Password.Text.Length > 0;
        }

        void toggleLogin(bool value)
        {
            LoginBtn.IsEnabled = value;
        }

        void OnTermsTapped(object sender, EventArgs args)
        {
            Navigation.PushAsync(new PrivacyPolicyPage(AppResources.TermsConditions, "https://signup.example/legal/Conditions-en.html"));
        }

        void OnPrivacyTapped(object sender, EventArgs args)
        {
            
            Navigation.PushAsync(new PrivacyPolicyPage(AppResources.PrivacyPolicy, "https://signup.example/legal/Privacy-EN.pdf"));
        }
    }

    public class LoginEventArgs : EventArgs
    {
        /// <summary>
        /// Not set by the constructor; it stays null unless assigned later.
        /// </summary>
        public Member Member { get; set; }
        public string VideoChatHash { get; set; }
        public string ConversationHash { get; set; }

        public LoginEventArgs(string videoChatHash = null, string conversationHash = null)
        {
            VideoChatHash = videoChatHash;
            ConversationHash = conversationHash;
        }
    }
}
