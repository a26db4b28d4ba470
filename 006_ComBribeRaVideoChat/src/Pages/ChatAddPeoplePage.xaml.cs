/*
 * Lets the user pick contacts either to start a new chat room or to add them to an existing one.
 * The constructor builds the view model from the optional room and binds it. Taps and checkbox
 * toggles change the view model's SelectedCount, then refresh the room-name field and the toolbar.
 * The toolbar gets a Done item only when the view model allows it. Done either creates a room and
 * swaps this page for its chat page, or adds the people and pops back.
 */
using System;
using BribeRa.Mobile.Pages;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.ViewModels;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Resources;

namespace Com.BribeRa.VideoChat.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChatAddPeoplePage : BaseContentPage
	{
		ChatAddPeoplePageViewModel ViewModel;
		public ChatAddPeoplePage (ChatRoom chatRoom = null) : base(Xamarin.Forms.PlatformConfiguration.iOSSpecific.LargeTitleDisplayMode.Never) {
			InitializeComponent ();
			AnalyticsHelper.SetScreenName (GetType ().Name, GetType ()?.ToString () + ".cs");
			AnalyticsHelper.JustLog ("ChatAddPeoplePageInitializing");
			ViewModel = new ChatAddPeoplePageViewModel (conversation: chatRoom);
			BindingContext = ViewModel;
			NavigationPage.SetBackButtonTitle (this, "");
			setupToolbarItems ();
			AnalyticsHelper.JustLog ("ChatAddPeoplePageInitialized");
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			Search.Focus ();
		}

		void OnContactTapped(object sender, ItemTappedEventArgs args) {
			// Select Contact
			var contact = args.Item as WrappedSelection<VideoChatUser>;
			// The count is changed before IsSelected flips, so the old value tells which way to
			// move it.
			if (!contact.IsSelected) {
				ViewModel.SelectedCount += 1;
			} else {
				ViewModel.SelectedCount -= 1;
			}
			toggleChatRoomNameVisibility ();
			contact.IsSelected = !contact.IsSelected;
			// Clearing the list's own selection leaves IsSelected as the only selection state.
			ListContacts.SelectedItem = null;
			setupToolbarItems ();
		}

		async void OnStartConversation()
		{
			if (ViewModel.NewConversation) {
				var chatRoom = await ViewModel.StartConversation ();
				if (!chatRoom.IsError) {
					await (Navigation.PushAsync (new ChatPage (chatRoom: chatRoom)));
					// Removing this page after the push means going back from the chat page skips
					// the picker.
					Navigation.RemovePage (this);
				}
			}
			else {
				ViewModel.AddPeopleToChatRoom ();
				await (Navigation.PopAsync ());
			}
		}

		void FilterContacts (Object e, EventArgs args)
		{
			var control = e as SearchBar;
			// Null text becomes an empty filter.
			var text = control.Text != null ? control.Text.ToLower () : "";
			ViewModel.FilterContacts (filter: text);
		}

		void CheckboxToggled(object sender, CheckedChangedEventArgs args) {
			if (((CheckBox)sender).IsChecked) {
				ViewModel.SelectedCount += 1;
			} else {
				ViewModel.SelectedCount -= 1;
			}
			toggleChatRoomNameVisibility ();
			setupToolbarItems ();
		}

		void setupToolbarItems() {
			// Clearing first means each call leaves at most one Done item.
			ToolbarItems.Clear ();
			if (ViewModel.AllowStartConversation) {
				if ("Android".Equals (Device.RuntimePlatform) == true) {
					ToolbarItems.Add (new ToolbarItem (
						AppResources.Done,
						"ic_done_white_24dp",
						OnStartConversation,
						order: ToolbarItemOrder.Primary));
				} else {
					ToolbarItems.Add (new ToolbarItem (
						"",
						"ic_done_white_24dp",
						OnStartConversation,
						order: ToolbarItemOrder.Primary));	
				}
			}
		}

		void toggleChatRoomNameVisibility() {
			// For example, a count of 1 hides the name field and a count of 2 shows it.
			ChatRoomName.IsVisible = ViewModel.SelectedCount > 1;
		}
	}
}
