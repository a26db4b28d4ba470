/*
 * Runs a password-reset screen that binds to its view model and enables the send button only while
 * the email field holds non-whitespace text. Tapping send, or completing the email entry, asks the
 * view model to send the reset and pops back to the previous page only when it reports success.
 */
using System;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class ResetPasswordPage
    {
        private ResetPasswordPageViewModel ViewModel;

        public ResetPasswordPage()
        {
            InitializeComponent();

            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");
            AnalyticsHelper.JustLog("ResetPasswordPageInitializing");

            ViewModel = new ResetPasswordPageViewModel();
            BindingContext = ViewModel;

            NavigationPage.SetHasNavigationBar(this, false);

            Email.TextChanged += (sender, e) => { toggleSendButton(); };
            // The IsEnabled check keeps the keyboard's completion from sending a blank email, and
            // the nulls are harmless because the handler ignores its arguments.
            Email.Completed += (sender, e) => { if (SendPasswordButton.IsEnabled) OnSendPasswordClicked(null, null); };

            // Sets the button's starting state, since TextChanged has not yet fired for the
            // initial text.
            toggleSendButton();

            AnalyticsHelper.JustLog("ResetPasswordPageInitialized");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Email.Focus();
        }

        private async void OnSendPasswordClicked(object sender, EventArgs args)
        {
            var success = await this.ViewModel.SendPassword();
            if (success) await Navigation.PopAsync();
        }

        private void OnBackToLoginClicked(object sender, EventArgs args)
        {
            Navigation.PopAsync();
        }

        private void toggleSendButton()
        {
            SendPasswordButton.IsEnabled = !string.IsNullOrWhiteSpace(Email.Text);
        }
    }
}
