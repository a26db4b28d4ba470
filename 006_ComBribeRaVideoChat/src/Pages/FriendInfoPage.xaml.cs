/*
 * Shows one friend's details and turns taps into actions on that friend. The constructor wraps the
 * given friend in a view model and binds it, and every handler reads the friend through that view
 * model. Audio and video calls go ahead only for an associated user; otherwise the link-account
 * dialog is shown. Both call paths and the chat path take this page off the navigation stack once
 * they have started, so the user does not return to it.
 */
using System;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Permissions;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.ViewModels;
using Plugin.Messaging;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace Com.BribeRa.VideoChat.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendInfoPage : BaseContentPage
    {
        /// <summary>
        /// Set once in the constructor; every handler reads the friend through this field.
        /// </summary>
        FriendInfoPageViewModel ViewModel;

        public FriendInfoPage(UserFriend user) : base(LargeTitleDisplayMode.Never)
        {
            InitializeComponent();

            // The screen name is the short class name; the second argument is the fully qualified
            // type name with ".cs" appended.
            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");
            AnalyticsHelper.JustLog("ContactInfoPageInitializing");

            ViewModel = new FriendInfoPageViewModel(user);
            BindingContext = ViewModel;

            // The empty title leaves only the arrow on the back button of pages pushed above this
            // one.
            NavigationPage.SetBackButtonTitle(this, "");

            AnalyticsHelper.JustLog("ContactInfoPageInitialized");
        }

        async void OnAudioCallTapped(object sender, EventArgs args)
        {
            // Users who are not associated still go through the permission check, but they get the
            // link-account dialog instead of a call.
            if (VideoChatApp.VcUser.Associate)
            {
                AnalyticsHelper.Track("DirectAudioChat");

                await PermissionUtil.CheckVideoPermission(async () =>
                {
                    // True asks for an audio-only chat; the video handler passes false. This page
                    // is removed after the chat is created.
                    await ViewModel.CreateDirectVideoChat(true);
                    Navigation.RemovePage(this);
                });
            }
            else
            {
                await PermissionUtil.CheckVideoPermission(() =>
                {
                    LinkAccountDialog.IsVisible = true;
                });
            }
        }

        async void OnVideoCallTapped(object sender, EventArgs args)
        {
            if (VideoChatApp.VcUser.Associate)
            {
                AnalyticsHelper.Track("DirectVideoCall");

                await PermissionUtil.CheckVideoPermission(async () =>
                {
                    await ViewModel.CreateDirectVideoChat(false);
                    Navigation.RemovePage(this);
                });
            }
            else
            {
                await PermissionUtil.CheckVideoPermission(() =>
                {
                    LinkAccountDialog.IsVisible = true;
                });
            }
        }

        async void OnChatTapped(object sender, EventArgs args)
        {
            // The chat page is pushed before this page is removed, so a page is always on screen.
            // Going back from the chat lands on the page below this one.
            await Navigation.PushAsync(new ChatPage(ViewModel.Friend));
            Navigation.RemovePage(this);
        }

        async void OnPhoneTapped(object sender, EventArgs args)
        {
            // Only a phone that can dial gets the confirmation prompt; on other devices the tap
            // does nothing.
            if (Device.Idiom.Equals(TargetIdiom.Phone) && CrossMessaging.Current.PhoneDialer.CanMakePhoneCall)
            {
                var confirmDialer = await DisplayAlert(AppResources.PhoneCallTitle,
                    string.Format(AppResources.PhoneCallMessage, ViewModel.Friend.Phone), AppResources.Ok,
                    AppResources.Cancel);

                if (confirmDialer)
                {
                    CrossMessaging.Current.PhoneDialer.MakePhoneCall(ViewModel.Friend.Phone,
                        ViewModel.Friend.DisplayName);
                }
            }
        }

        void OnEmailTapped(object sender, EventArgs args)
        {
            CrossMessaging.Current.EmailMessenger.SendEmail(ViewModel.Friend.Email);
        }

        void OnFavoriteTapped(object sender, EventArgs args)
        {
            ViewModel.ChangeFavoriteStatus();
        }

        void OnWebsiteTapped(object sender, EventArgs args)
        {
            var website = ViewModel.Friend.Website;
            Device.OpenUri(new Uri(website.Contains("://") ? website : "http://" + website));
        }

        void OnFacebookTapped(object sender, EventArgs args)
        {
            // The stored handle is appended to the site's base address.
            Device.OpenUri(new Uri(@"https://www.facebook.com/" + ViewModel.Friend.Facebook));
        }

        void OnTwitterTapped(object sender, EventArgs args)
        {
            Device.OpenUri(new Uri(@"https://www.twitter.com/" + ViewModel.Friend.Twitter));
        }

        void OnLinkedInTapped(object sender, EventArgs args)
        {
            Device.OpenUri(new Uri(@"https://www.linkedin.com/in/" + ViewModel.Friend.LinkedIn));
        }

        async void OnRemoveFriendTapped(object sender, EventArgs args)
        {
            if (await DisplayAlert(AppResources.RemoveFriend,
                string.Format(AppResources.RemoveFriendMessage, ViewModel.Friend.DisplayName),
                AppResources.Remove, AppResources.Cancel))
            {
                // The page is popped only when removal reports success; otherwise it stays open.
                if(await ViewModel.RemoveFriend())
                {
                    await Navigation.PopAsync();
                }
            }
        }
    }
}
