/*
 * Page for changing the user's password, bound to a ChangePasswordViewModel. Each keystroke in any
 * of the three entries rebuilds the toolbar, so a Save item shows only while validate passes. Save
 * calls the view model; on success the page clears the fields, shows a confirmation and pops
 * itself.
 */
using System;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.ViewModels;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : BaseContentPage
    {
        private ChangePasswordViewModel ViewModel;
        private string currentPasswordErrorText;
        private string passwordErrorText;
        private string confirmPasswordErrorText;

        public ChangePasswordPage() : base(LargeTitleDisplayMode.Never)
        {
            InitializeComponent();

            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");

            ViewModel = new ChangePasswordViewModel();
            BindingContext = ViewModel;

            setupEntryFields();

            currentPasswordErrorText = AppResources.CurrentPasswordRequired;
            passwordErrorText = string.Format(AppResources.PasswordTooShort, 8);
            confirmPasswordErrorText = AppResources.PasswordsMismatch;
        }

        private void setupEntryFields()
        {
            // The handlers re-check validation on every text change, so Save appears or disappears
            // as the user types.
            CurrentPassword.TextChanged += (sender, e) =>
            {
                setupToolbarItems();
                return;
            };
            NewPassword.TextChanged += (sender, e) =>
            {
                setupToolbarItems();
            };
            ConfirmNewPassword.TextChanged += (sender, e) =>
            {
                setupToolbarItems();
                return;
            };
        }

        private void OnShowPasswordTapped(object sender, EventArgs args)
        {
            ViewModel.ShowPassword = !ViewModel.ShowPassword;
        }

        private bool validate()
        {
            // Trimmed length 0 counts as valid here, so an empty new password passes this check,
            // while "abc" (length 3) fails.
            bool newPasswordInvalid = NewPassword.Text?.Trim().Length > 0 && NewPassword?.Text.Trim().Length < 8;
            // object.Equals treats two null texts as equal, but null and "" do not match.
            bool confirmPasswordMatches = object.Equals(NewPassword.Text?.Trim(), ConfirmNewPassword.Text?.Trim());
            return !string.IsNullOrWhiteSpace(CurrentPassword.Text) && !newPasswordInvalid && confirmPasswordMatches;
        }

        private void setupToolbarItems()
        {
            // Clearing first keeps at most one Save item and removes it once the input turns
            // invalid.
            ToolbarItems.Clear();

            if (validate())
            {
                ToolbarItems.Add(new ToolbarItem(AppResources.Save, "ic_save_white_24dp", changePassword, ToolbarItemOrder.Primary));
            }
        }

        private async void changePassword()
        {
            // On a false result nothing changes, so the fields and Save item remain for another
            // try.
            var result = await ViewModel.ChangePassword();

            if (result)
            {
                ToolbarItems.Clear();
                // Setting the texts fires the TextChanged handlers; with a blank current password,
                // validate fails and no Save item is re-added.
                CurrentPassword.Text = NewPassword.Text = ConfirmNewPassword.Text = "";

                VideoChatApp.Message(AppResources.PasswordChanged);

                Navigation.PopAsync();
            }
        }
    }
}
