/*
 * Shows a group chat's details page, built on a view model made from the given chat room and bound
 * to both the page and its header. While visible, the page listens for messages that carry a chat
 * room id. When the message names this page's room as deleted, or says the user was removed from
 * it, it returns to the navigation root and shows a notice. Removing a participant first asks the
 * user to confirm.
 */
using System;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.ViewModels;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class GroupInfoPage : BaseContentPage
    {
        private GroupInfoPageViewModel ViewModel;


        public GroupInfoPage(ChatRoom chatRoom) : base(LargeTitleDisplayMode.Never)
        {
            InitializeComponent();

            AnalyticsHelper.JustLog("GroupInfoPageInitializing");

            ViewModel = new GroupInfoPageViewModel(chatRoom);

            BindingContext = ViewModel;
            HeaderLayout.BindingContext = ViewModel;


            AnalyticsHelper.JustLog("GroupInfoPageInitialized");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscriptions exist only while the page is visible, because OnDisappearing removes
            // them, so a hidden page never reacts to these messages.
            MessagingCenter.Subscribe<ChatRoomsPageViewModel, string>(this, "remove.from.chatroom", removeFromChatRoom);

            MessagingCenter.Subscribe<ChatRoomsPageViewModel, string>(this, "chatroom.deleted", chatRoomDeleted);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ChatRoomsPageViewModel, string>(this, "remove.from.chatroom");
            MessagingCenter.Unsubscribe<ChatRoomsPageViewModel, string>(this, "chatroom.deleted");
        }

        private void OnParticipantSelected(object sender, EventArgs e)
        {
            // Clearing the selection right away keeps a tapped row from staying highlighted.
            ListParticipants.SelectedItem = null;
        }

        private async void OnDeleteParticipantTapped(object sender, EventArgs e)
        {
            GroupParticpantWrapper participant = ((TappedEventArgs)e).Parameter as GroupParticpantWrapper;

            // DisplayAlert returns true only for the Yes button, so No or dismissing the alert
            // leaves the participant in place.
            if (await DisplayAlert(AppResources.RemoveParticipantTitle, string.Format(AppResources.RemoveParticipantMessage, participant.DisplayName), AppResources.Yes, AppResources.No))
            {
                ViewModel.RemoveParticipant(participant);
            }
        }

        private void chatRoomDeleted(object sender, string chatRoomId)
        {
            // Messages about other rooms are ignored; Object.Equals also copes with a null id on
            // either side.
            if (Object.Equals(ViewModel.ChatRoom.Id, chatRoomId))
            {
                // Navigation and the notice are posted to the main thread.
                Device.BeginInvokeOnMainThread(() => {
                    Navigation.PopToRootAsync();
                    VideoChatApp.Message(AppResources.ConversationDeleted);
                });
            }
        }

        private void removeFromChatRoom(object sender, string chatRoomId)
        {
            if (Object.Equals(ViewModel.ChatRoom.Id, chatRoomId))
            {
                Device.BeginInvokeOnMainThread(() => {
                    Navigation.PopToRootAsync();
                    VideoChatApp.Message(AppResources.RemovedFromConversation);
                });
            }
        }
    }
}
