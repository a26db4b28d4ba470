/*
 * Shows a room's participants in a modal list and turns taps into local updates plus events for a
 * subscriber to act on. The constructor builds the view model from the room and binds the page to
 * it. Where a handler changes the view model or the tapped member, it does so before raising its
 * event, so subscribers see the updated state. Removing or blocking asks the user to confirm first
 * and does nothing if they decline.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Controls;
using Com.BribeRa.VideoChat.ViewModels;
using Com.BribeRa.VideoChat.Resources;

namespace Com.BribeRa.VideoChat.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoChatParticipantsPage : ContentPage
    {
        /// <summary>
        /// Built once in the constructor; it is the page's binding context and takes the bulk mute
        /// and pause calls and participant removals.
        /// </summary>
        VideoChatParticipantsViewModel ViewModel;

        /// <summary>
        /// Bulk events carry no data, while the participant events below carry the affected member.
        /// </summary>
        public event EventHandler MuteAll;
        public event EventHandler UnmuteAll;
        public event EventHandler PauseAll;
        public event EventHandler UnpauseAll;
        public event EventHandler<VideoChatMember> MuteParticipant;
        public event EventHandler<VideoChatMember> PauseParticipant;
        public event EventHandler<VideoChatMember> RemoveParticipant;
        public event EventHandler<VideoChatMember> BlockParticipant;

        public VideoChatParticipantsPage(VideoChatRoom room)
        {
            InitializeComponent();

            ViewModel = new VideoChatParticipantsViewModel(room);
            BindingContext = ViewModel;
        }

        void OnMemberTapped(object sender, EventArgs args)
        {
            // Clearing the selection after each tap keeps the tapped row from staying highlighted.
            ListMembers.SelectedItem = null;
        }

        async void OnDoneTapped(object sender, EventArgs args)
        {
            // Closes by popping the modal stack, so the page must have been pushed modally.
            await Navigation.PopModalAsync();
        }

        void OnMuteAllClicked(object sender, EventArgs args)
        {
            ViewModel.MuteAll();
            MuteAll?.Invoke(this, new EventArgs());
        }

        void OnUnmuteAllClicked(object sender, EventArgs args)
        {
            UnmuteAll?.Invoke(this, new EventArgs());
        }

        void OnPauseAllClicked(object sender, EventArgs args)
        {
            ViewModel.PauseAll();
            PauseAll?.Invoke(this, new EventArgs());
        }

        void OnUnpauseAllClicked(object sender, EventArgs args)
        {
            UnpauseAll?.Invoke(this, new EventArgs());
        }

        void OnParticipantMuteTapped(object sender, EventArgs args)
        {
            // The tapped icon's binding context is its row's member; the toggle runs before the
            // event so subscribers see the new state.
            VideoChatMember member = (sender as ColorImage).BindingContext as VideoChatMember;
            member.ToggleMute();
            MuteParticipant?.Invoke(this, member);
        }

        void OnParticipantPauseTapped(object sender, EventArgs args)
        {
            VideoChatMember member = (sender as ColorImage).BindingContext as VideoChatMember;
            member.TogglePause();
            PauseParticipant?.Invoke(this, member);
        }

        async void OnRemoveParticipantTapped(object sender, EventArgs args)
        {
            VideoChatMember member = (sender as ColorImage).BindingContext as VideoChatMember;

            // The member's display name fills the message, and the removal goes ahead only when
            // the user picks Yes.
            var result = await DisplayAlert(AppResources.RemoveParticipantTitle, String.Format(AppResources.RemoveVideoParticipant, member.DisplayName), AppResources.Yes, AppResources.No);
            if (result)
            {
                ViewModel.RemoveUser(member);
                RemoveParticipant?.Invoke(this, member);
            }
        }

        async void OnBlockParticipantTapped(object sender, EventArgs args)
        {
            VideoChatMember member = (sender as ColorImage).BindingContext as VideoChatMember;

            var result = await DisplayAlert(AppResources.BlockParticipant, String.Format(AppResources.BlockVideoParticipant, member.DisplayName), AppResources.Yes, AppResources.No);
            if (result)
            {
                // Blocking also drops the member from the list; the separate event lets the
                // subscriber tell a block apart from a removal.
                ViewModel.RemoveUser(member);
                BlockParticipant?.Invoke(this, member);
            }
        }
    }
}
