/*
 * Hosts the four app tabs and, each time the page appears, follows one start path chosen by the
 * view model: join the room found from the link after a video permission check, show the chat
 * rooms tab, or show the friends tab. Each tab switch updates the page title and reports the tab's
 * type name to analytics.
 */
using System;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Permissions;
using Com.BribeRa.VideoChat.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class MainPage : TabbedPage
    {
        ViewModels.MainPageViewModel ViewModel;

        public MainPage(string videoChatHashFromUrl, string chatRoomId)
        {
            InitializeComponent();
            ViewModel = new ViewModels.MainPageViewModel(videoChatHashFromUrl, chatRoomId);
            // The add order fixes the indexes OnAppearing relies on: 0 is FriendsPage and 1 is
            // ChatRoomsPage.
            Children.Add(new FriendsPage());
            Children.Add(new ChatRoomsPage(false, chatRoomId));
            Children.Add(new CallHistoryPage());
            Children.Add(new SettingsPage());
            CurrentPageChanged += (sender, e) =>
            {
                Title = CurrentPage.Title;
                AnalyticsHelper.SetScreenName(CurrentPage.GetType().Name, CurrentPage.GetType()?.ToString() + ".cs");

            };
            // The change handler runs only on a switch, so the title of the first tab,
            // FriendsPage, is set here.
            Title = AppResources.ContactsTitle;
            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (ViewModel.LoadFromUrl())
            {
                var room = await ViewModel.FindRoomFromUrl();
                if (room != null)
                {
                    await PermissionUtil.CheckVideoPermission(() =>
                    {
                        ((VideoChatApp)Application.Current).StartVideoChatNew(room, false);
                        // Cleared only inside the callback, so the hash stays set if the
                        // permission check never runs it.
                        ViewModel.VideoChatHash = null;
                    });
                }

            }
            else if (ViewModel.LoadConversation())
            {
                CurrentPage = Children[1];
                AnalyticsHelper.SetScreenName(CurrentPage.GetType().Name, CurrentPage.GetType()?.ToString() + ".cs");
            }
            else if(ViewModel.ShowFriendsPage)
            {
                CurrentPage = Children[0];
                AnalyticsHelper.SetScreenName(CurrentPage.GetType().Name, CurrentPage.GetType()?.ToString() + ".cs");
            }
            else
            {
                // No tab was switched here, so the tab already shown is reported directly.
                AnalyticsHelper.SetScreenName(CurrentPage.GetType().Name, CurrentPage.GetType()?.ToString() + ".cs");
            }
        }
    }
}
