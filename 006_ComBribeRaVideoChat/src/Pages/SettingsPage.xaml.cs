/*
 * Runs the settings screen: it binds the page to a new SettingsPageViewModel, wires two dialogs
 * that turn a personalized room on or off, and handles taps for video quality, legal pages,
 * profile editing and logout. Video quality is stored in Settings as one of the keys "high",
 * "medium" or "low", and is shown through localized text that both directions of the mapping take
 * from the same AppResources strings. The personalized-room flag on the view model changes only
 * through these dialogs' positive buttons and the changed handler, while the switch events only
 * decide which dialog to open.
 */
using System;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.ViewModels;
using Xamarin.Essentials;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Com.BribeRa.VideoChat.Helpers;

namespace Com.BribeRa.VideoChat.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        /// <summary>
        /// Created once in the constructor and also used as the BindingContext; the dialog and
        /// toggle handlers read and write its flags.
        /// </summary>
        SettingsPageViewModel ViewModel;

        public SettingsPage()
        {
            InitializeComponent();

            AnalyticsHelper.JustLog("SettingsPageInitializing", null);

            ViewModel = new SettingsPageViewModel();
            BindingContext = ViewModel;

            setupPersonalizedRoomDialog();
            setupDisablePersonalizedRoomDialog();

            // If the stored key is not one of the three known values, the label shows the format
            // with an empty quality text.
            VideoQualityLabel.Text = string.Format(AppResources.MyVideoQuality, getVideoQualityText(Settings.VideoQuality));

            if (Device.RuntimePlatform.Equals(Device.iOS))
            {
                IconImageSource = "ic_settings_black_24dp";
            }
            AnalyticsHelper.JustLog("SettingsPageInitialized", null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not just the first; the null-conditional skips the
            // call when no current chat rooms view model exists.
            ChatRoomsPageViewModel.Current?.ResubscribeToFcm();
            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");
        }

        void setupPersonalizedRoomDialog()
        {
            // The positive button starts disabled because both fields begin empty; the TextChanged
            // handlers below enable it once the input is valid.
            PersonalizedRoomDialog.TogglePositiveButton(false);
            PersonalizedRoomDialog.NegativeClick += async (sender, args) =>
            {
                await PersonalizedRoomDialog.DismissDialog();
                // Clearing the fields makes the next open start blank, and their TextChanged
                // handlers disable the positive button again.
                RoomName.Text = "";
                RoomPassword.Text = "";
            };

            PersonalizedRoomDialog.PositiveClick += async (sender, args) =>
            {
                // The room name and password are left in their fields here; only this handler sets
                // the flag to true.
                ViewModel.EnablePersonalizedRoom = true;
                await PersonalizedRoomDialog.DismissDialog();
            };

            RoomName.TextChanged += (sender, e) =>
            {
                PersonalizedRoomDialog.TogglePositiveButton(validatePersonalizedRoom());
            };

            RoomPassword.TextChanged += (sender, e) =>
            {
                PersonalizedRoomDialog.TogglePositiveButton(validatePersonalizedRoom());
            };
        }

        bool validatePersonalizedRoom()
        {
            // Both fields must hold a non-whitespace character, so a name of "Team" with a
            // password of "   " still returns false.
            return !string.IsNullOrWhiteSpace(RoomName.Text) && !string.IsNullOrWhiteSpace(RoomPassword.Text);
        }

        void setupDisablePersonalizedRoomDialog()
        {
            DisablePersonalizedRoomDialog.NegativeClick += (sender, args) =>
            {
                DisablePersonalizedRoomDialog.DismissDialog();
            };

            DisablePersonalizedRoomDialog.PositiveClick += (sender, args) =>
            {
                ViewModel.EnablePersonalizedRoom = false;
                DisablePersonalizedRoomDialog.DismissDialog();
            };
        }

        void OnSaveToCameraRollToggled(object sender, EventArgs args)
        {
            // The stored value is flipped, not read from the switch, so it relies on each toggle
            // event meaning exactly one change.
            ViewModel.SavePicturesToAlbum = !ViewModel.SavePicturesToAlbum;
        }

        void OnEnablePersonalizedRoomToggled(object sender, EventArgs args)
        {
            // When the room is enabled this asks whether to disable it, and otherwise it opens the
            // entry dialog; the flag itself is left to the dialogs.
            if (ViewModel.EnablePersonalizedRoom)
            {
                DisablePersonalizedRoomDialog.ShowDialog();
            }
            else
            {
                PersonalizedRoomDialog.ShowDialog();
            }
        }

        void OnEnablePersonalizedRoomChanged(object sender, EventArgs args)
        {
            // The flag is flipped first, so the dialog is picked from the new value rather than
            // the old one.
            ViewModel.EnablePersonalizedRoom = !ViewModel.EnablePersonalizedRoom;

            if (ViewModel.EnablePersonalizedRoom)
            {
                DisablePersonalizedRoomDialog.ShowDialog();
            }
            else
            {
                PersonalizedRoomDialog.ShowDialog();
            }
        }

        async void OnVideoQualityTapped(object sender, EventArgs args)
        {
            string action = await DisplayActionSheet(AppResources.VideoQuality, AppResources.Cancel, null, AppResources.VideoQualityHigh, AppResources.VideoQualityMedium, AppResources.VideoQualityLow);

            // The sheet returns the tapped localized label, so it is matched against the same
            // resources and turned into a key that does not depend on the language; Cancel matches
            // nothing and keeps the old setting, though the label is still refreshed.
            if (string.Equals(AppResources.VideoQualityHigh, action))
            {
                Settings.VideoQuality = "high";
            }
            else if (string.Equals(AppResources.VideoQualityMedium, action))
            {
                Settings.VideoQuality = "medium";
            }
            else if (string.Equals(AppResources.VideoQualityLow, action))
            {
                Settings.VideoQuality = "low";
            }

            VideoQualityLabel.Text = string.Format(AppResources.MyVideoQuality, getVideoQualityText(Settings.VideoQuality));
        }

        void OnVideoQualityInfoTapped(object sender, EventArgs args)
        {
            DisplayAlert("", AppResources.VideoQualityInfo, AppResources.Ok);
        }

        void OnPrivacyPolicyTapped(object sender, EventArgs args)
        {
            Navigation.PushAsync(new PrivacyPolicyPage(AppResources.SettingsPolicy, "https://ssl.videochat.example/join/app_resources/docs/policies.html"));
        }

        void OnTermsTapped(object sender, EventArgs args)
        {
            Navigation.PushAsync(new PrivacyPolicyPage(AppResources.TermsConditions, "https://signup.videochat.example/join/legal/Conditions-en.html"));
        }

        void OnPrivacyTapped(object sender, EventArgs args)
        {
            Navigation.PushAsync(new PrivacyPolicyPage(AppResources.PrivacyPolicy, "https://signup.videochat.example/join/legal/Privacy-EN.pdf"));
        }

        async void OnLogoutClicked(object sender, EventArgs args)
        {
            if (await DisplayAlert("", AppResources.LogoutMessage, AppResources.Ok, AppResources.Cancel))
            {
                // The cast expects the running application to be VideoChatApp.
                VideoChatApp app = (VideoChatApp)Application.Current;
                app.Logout(false);
            }
        }

        void OnEditProfileTapped(object sender, EventArgs args)
        {
            var profilePage = new ProfilePage();
            // The handler is attached before the push so that edits saved on the profile page
            // refresh this view model.
            profilePage.ProfileUpdated += (sender2, e) =>
            {
                ViewModel.ProfileUpdated();
            };
            Navigation.PushAsync(profilePage);
        }

        /// <summary>
        /// Reverses the mapping in OnVideoQualityTapped and returns an empty string for null or any
        /// other key.
        /// </summary>
        string getVideoQualityText(string key)
        {
            string result = "";

            if (string.Equals(key, "high"))
            {
                result = AppResources.VideoQualityHigh;
            }
            else if (string.Equals(key, "medium"))
            {
                result = AppResources.VideoQualityMedium;
            }
            else if (string.Equals(key, "low"))
            {
                result = AppResources.VideoQualityLow;
            }

            return result;
        }
    }
}
