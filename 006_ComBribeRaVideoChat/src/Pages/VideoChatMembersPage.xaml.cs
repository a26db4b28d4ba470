/*
 * Shows a video chat's member list in a page bound to a view model built from the owner id and
 * members. Callers push later member lists through RefreshList, and Done closes the page from the
 * modal stack.
 */
using System;
using System.Collections.Generic;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoChatMembersPage : ContentPage
    {
        VideoChatCallMembersPageViewModel ViewModel;

        public VideoChatMembersPage(int ownerId, List<VideoChatMember> members)
        {
            InitializeComponent();

            ViewModel = new VideoChatCallMembersPageViewModel(ownerId, members);
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            BindingContext = ViewModel;
        }

        void OnMemberTapped(object sender, EventArgs args)
        {
            // Clearing the selection drops the row highlight after each tap.
            ListMembers.SelectedItem = null;
        }

        public void RefreshList(List<VideoChatMember> members)
        {
            // The view model holds the list, so updates go through it rather than the page.
            ViewModel.RefreshList(members);
        }

        void OnDoneTapped(object sender, EventArgs args)
        {
            Navigation.PopModalAsync();
        }
    }
}
