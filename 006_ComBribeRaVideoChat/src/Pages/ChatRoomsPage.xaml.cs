/*
 * Shows a list of chat rooms, either active or archived depending on the constructor flag, and
 * binds to a ChatRoomsPageViewModel. The constructor wires the list cells, pull-to-refresh, the
 * new-chat button and the view model's LoadChatRoom event, which opens a ChatPage for a hash.
 * After the rooms load, the active list gets a footer with the archived count. Tapping that footer
 * pushes an archived instance of this page, whose ChatRoomRestored event makes this page reload
 * and rebuild its footer. Edit, delete, archive and unarchive come from menu items whose
 * CommandParameter is the ChatRoom.
 */
using Com.BribeRa.VideoChat.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BribeRa.Mobile.Pages;
using Com.BribeRa.VideoChat.Theme;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Shared.Cells;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Analytics;

namespace Com.BribeRa.VideoChat.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatRoomsPage : BaseContentPage
    {
        private ChatRoomsPageViewModel ViewModel;
        /// <summary>
        /// Set by OnEditClicked before the dialog opens, then read when the dialog's positive click
        /// calls editGroupChatName.
        /// </summary>
        private ChatRoom conversationToEdit;
        /// <summary>
        /// The first OnAppearing only sets this flag; later appearances, such as returning from a
        /// pushed page, check the conversation count unless the photo picker is in use.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Raised by an archived instance after an unarchive, so the active page that pushed it can
        /// reload.
        /// </summary>
        public event EventHandler ChatRoomRestored;

        public ChatRoomsPage(bool archivedChats, string conversationHash = null)
        {
            InitializeComponent();
            AnalyticsHelper.JustLog("ChatRoomsPageInitializing");
            ViewModel = new ChatRoomsPageViewModel(archivedChats, conversationHash);
            BindingContext = ViewModel;
            if ("iOS".Equals(Device.RuntimePlatform))
            {
                Icon = (FileImageSource)"ic_chat_bubble_outline_black_24dp";
            }
            // LoadChatRooms is async void, so the constructor goes on before loading finishes; the
            // footer is built only once the load completes.
            LoadChatRooms();
            EditNameDialog.PositiveClick += (sender, e) => editGroupChatName();
            // Archived cells get only the unarchive action, while active cells get delete, edit
            // and archive.
            ListChatRooms.ItemTemplate = new DataTemplate(() =>
            {
                if (ViewModel.ArchivedChats)
                {
                    return new ChatRoomViewCell(ViewModel.VcUser.Id, OnUnArchiveClicked);
                } else
                {
                    return new ChatRoomViewCell(ViewModel.VcUser.Id, OnDeleteClicked, OnEditClicked, OnArchiveClicked);
                }
            });
            setupListRefresh();
            NewChatRoomButton.ButtonColor = ThemeHelper.Theme.AccentColor;
            NewChatRoomButton.Command = new Command(() => OnNewConversation(null, null));
            // Navigation to the ChatPage runs through the main thread whatever thread raises the
            // event.
            ViewModel.LoadChatRoom += (sender, e) => Device.BeginInvokeOnMainThread(() =>
            {
                var page = new ChatPage(e.Hash);
                Navigation.PushAsync(page);
            });
            AnalyticsHelper.JustLog("ChatRoomsPageInitialized");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");
            if (!initialized)
            {
                initialized = true;
            }
            else if (!ViewModel.ChatPageViewModel.UsingPhotoPicker)
            {
                ViewModel.VerifyCurrentConversationCount();
            }
            // Runs on every appearance, including the first.
            ViewModel.ResubscribeToFcm();
        }

        private async void LoadChatRooms()
        {
            await ViewModel.LoadChatRooms();
            buildListViewFooter();
        }

        private void buildListViewFooter()
        {
            // Archived pages never get a footer.
            if (!ViewModel.ArchivedChats)
            {
                var archivedChatRoomCount = ViewModel.GetArchivedChatRoomCount();
                // With 3 archived rooms, the ViewArchivedChats text is formatted with 3; a count
                // of 0 removes any earlier footer.
                if (archivedChatRoomCount > 0)
                {
                    var label = new Label()
                    {
                        Text = string.Format(AppResources.ViewArchivedChats, archivedChatRoomCount),
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = ThemeHelper.Theme.AccentColor
                    };
                    var stackLayout = new StackLayout() { Padding = new Thickness(8) };
                    stackLayout.Children.Add(label);
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.NumberOfTapsRequired = 1;
                    tapGestureRecognizer.Tapped += (sender, e) =>
                    {
                        var chatRoomsPage = new ChatRoomsPage(true);
                        // Restores made in the archived page refresh this page's list and its
                        // archived count.
                        chatRoomsPage.ChatRoomRestored += async (sender2, e2) =>
                        {
                            await ViewModel.LoadChatRooms();
                            buildListViewFooter();
                        };
                        Navigation.PushAsync(chatRoomsPage);
                    };
                    stackLayout.GestureRecognizers.Add(tapGestureRecognizer);
                    ListChatRooms.Footer = stackLayout;
                }
                else
                {
                    ListChatRooms.Footer = null;
                }
            }
        }

        private void OnNewConversation(object sender, EventArgs args)
        {
            Navigation.PushAsync(new ChatAddPeoplePage());
        }

        private void OnChatRoomTapped(object sender, ItemTappedEventArgs args)
        {
            // Taps in the archived list do nothing, so rooms open only from the active list, which
            // also clears their NewMessage flag.
            if (!ViewModel.ArchivedChats)
            {
                var chatRoom = args.Item as ChatRoom;
                chatRoom.NewMessage = false;
                var chatPage = new ChatPage(chatRoom);
                Navigation.PushAsync(chatPage);
            }
        }

        private void OnItemSelected(object sender, EventArgs args)
        {
            ListChatRooms.SelectedItem = null;
        }

        private void OnEditClicked(object sender, EventArgs args)
        {
            conversationToEdit = ((MenuItem)sender).CommandParameter as ChatRoom;
            EditNameDialog.ShowDialog();
        }

        private void editGroupChatName()
        {
            ViewModel.EditChatRoom(conversationToEdit, EditNameDialog.CurrentText);
        }

        private void OnDeleteClicked(object sender, EventArgs args)
        {
            var chatRoom = ((MenuItem)sender).CommandParameter as ChatRoom;
            ViewModel.DeleteChatRoom(chatRoom);
        }

        private async void OnArchiveClicked(object sender, EventArgs args)
        {
            var chatRoom = ((MenuItem)sender).CommandParameter as ChatRoom;
            await ViewModel.ArchiveConversation(chatRoom);
            // Rebuilding after the archive finishes updates the archived count in the footer.
            buildListViewFooter();
        }

        private async void OnUnArchiveClicked(object sender, EventArgs args)
        {
            var chatRoom = ((MenuItem)sender).CommandParameter as ChatRoom;
            await ViewModel.UnarchiveConversation(chatRoom);
            // Raised only after the unarchive is awaited, so the listener reloads data that
            // already includes the change.
            ChatRoomRestored?.Invoke(this, new EventArgs());
        }

        private void setupListRefresh()
        {
            // Pull-to-refresh is turned off for archived lists.
            ListChatRooms.IsPullToRefreshEnabled = !ViewModel.ArchivedChats;
            ListChatRooms.IsRefreshing = false;
            ListChatRooms.Refreshing += async (sender, e) =>
            {
                await ViewModel.LoadChatRooms(true);
                buildListViewFooter();
                // The refresh spinner stops only after the reload and the footer rebuild.
                ListChatRooms.IsRefreshing = false;
            };
        }
    }
}
