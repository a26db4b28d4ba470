/*
 * Runs a Xamarin.Forms sign-up form. The constructor binds a new view model, wires field handlers
 * and runs validation once. Each text change in the four fields re-runs validate, which enables
 * the sign-up button only for a complete, consistent form. A successful sign-up raises
 * SignUpSuccess, shows a confirmation and pops the page.
 */
using System;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Behaviors;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : ContentPage
    {
        public event EventHandler<SignUpEventArgs> SignUpSuccess;

        NewUserSignUpPageViewModel ViewModel;
        EmailValidatorBehavior EmailValidator;
        string PasswordErrorText;
        string confirmPasswordErrorText;

        public SignUpPage(string chatHashFromUrl = null)
        {
            InitializeComponent();

            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");
            AnalyticsHelper.JustLog("SignUpPageInitializing");

            ViewModel = new NewUserSignUpPageViewModel();
            ViewModel.ChatHashFromUrl = chatHashFromUrl;
            BindingContext = ViewModel;

            // Must run before validate, which reads EmailValidator.IsValid; calling validate first
            // would dereference a null EmailValidator.
            setupFormFields();

            NavigationPage.SetHasNavigationBar(this, false);


            // Sets the initial button state, so empty fields start with a disabled, pale button.
            validate();

            AnalyticsHelper.JustLog("SignUpPageInitialized");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Username.Focus();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        void setupFormFields()
        {
            EmailValidator = new EmailValidatorBehavior();
            Email.Behaviors.Add(EmailValidator);

            PasswordErrorText = string.Format(AppResources.PasswordTooShort, 8);
            confirmPasswordErrorText = AppResources.PasswordsMismatch;

            Username.TextChanged += (sender, e) =>
            {
                validate();
            };

            Email.TextChanged += (sender, e) =>
            {
                validate();
            };

            Password.TextChanged += (sender, e) =>
            {
                var isPasswordValid = e.NewTextValue.Trim().Length > 0 && e.NewTextValue.Trim().Length < 8 ? false : true;

                validate();
            };

            ConfirmPassword.TextChanged += (sender, e) =>
            {
                // Trimmed comparison, so "abc " matches "abc"; two null texts also count as
                // matching because Equals(null, null) is true.
                var isPasswordMatching = Equals(Password.Text?.Trim(), ConfirmPassword.Text?.Trim());
                ConfirmPasswordError.Text = isPasswordMatching ? null : confirmPasswordErrorText;

                validate();
            };


            ConfirmPassword.Completed += (object sender, EventArgs e) =>
            {
                // Pressing return in the confirm field submits only when validation has already
                // enabled the button.
                if(SignUpButton.IsEnabled)
                {
                    OnSignUpClicked(this, null);
                }
            };

        }

        async void OnSignUpClicked(object sender, EventArgs args)
        {

            bool isSignedUp = await ViewModel.SignUpNewUser();
            if (isSignedUp)
            {
                // Subscribers are notified before the alert, and the page is popped only after the
                // alert is dismissed.
                if (SignUpSuccess != null)
                {
                    SignUpSuccess(this, new SignUpEventArgs { Username = ViewModel.Username });
                }
                await DisplayAlert("", string.Format(AppResources.UserCreationSuccessful, ViewModel.Username), AppResources.Ok);

                await Navigation.PopAsync();
            }

        }

        async void OnCancelClicked(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }


        void validate()
        {
            // A null Text gives a null length, and a comparison with null is false. "  abcdefg "
            // trims to 7 characters, so it also fails.
            var validPassword = Password.Text?.Trim().Length >= 8;
            var isPasswordMatching = Equals(Password.Text?.Trim(), ConfirmPassword.Text?.Trim());

            // Email validity comes from the attached behavior, but the field must also be
            // non-blank.
            SignUpButton.IsEnabled = (!string.IsNullOrWhiteSpace(Username.Text) && !string.IsNullOrWhiteSpace(Email.Text) && EmailValidator.IsValid) && validPassword && isPasswordMatching;

            // Color mirrors the enabled state: saturated when enabled, pale when disabled.
            if (SignUpButton.IsEnabled)
            {
                SignUpButton.BackgroundColor = Color.FromHex("#5660f2");
            }
            else
            {
                SignUpButton.BackgroundColor = Color.FromHex("#b1b6f9");
            }
        }

    }
}
