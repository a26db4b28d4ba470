/*
 * Runs a friends screen. The contact list is bound to a FriendsPageViewModel, each pending friend
 * request gets a hand-built row with accept and decline icons, and dialogs let the user create or
 * join a video chat room. The constructor wires view model events, the toolbar, pull-to-refresh
 * and input validation before the page first appears. OnAppearing then reloads friends on every
 * appearance but builds the request rows only the first time. Calls and room creation pass through
 * a video permission check, and users whose VcUser.Associate is false first see the link-account
 * dialog, with the action deferred until its LinkSuccess event.
 */
using System;
using System.Collections.Generic;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;

using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Controls;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Permissions;
using Com.BribeRa.VideoChat.Theme;
using Com.BribeRa.VideoChat.ViewModels;
using Com.BribeRa.VideoChat.Views;

using static Com.BribeRa.VideoChat.Resources.AppResources;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class FriendsPage : BaseContentPage
    {
        /// <summary>
        /// Created once per page in the constructor and also used as the BindingContext, so
        /// bindings and code-behind share one instance.
        /// </summary>
        FriendsPageViewModel ViewModel;
        /// <summary>
        /// Set after the first OnAppearing builds the request rows; later rebuilds come only from
        /// pull-to-refresh or FriendRequestReceived.
        /// </summary>
        bool loaded;
        /// <summary>
        /// Maps a friend request id to its row so accept or decline can remove just that row;
        /// replaced with a new dictionary on every rebuild.
        /// </summary>
        Dictionary<int, StackLayout> FriendRequestLayouts;

        public FriendsPage()
        {
            InitializeComponent();

            AnalyticsHelper.JustLog("FriendsPageInitializing");

            ViewModel = new FriendsPageViewModel();
            // Room-dialog handlers are attached here exactly once, since the constructor runs once
            // per page instance.
            setupViewModelEvents();
            BindingContext = ViewModel;
            
            if (Device.RuntimePlatform == Device.iOS)
            {
                Icon = new FileImageSource { File = "ic_person_outline_black_24dp" };
            }
            setupToolbarItems();
            setupListRefresh();

            // Every keystroke in either field re-runs validate, which decides whether Join and
            // Create are enabled.
            RoomName.TextChanged += (sender, e) => { validate(); };

            Password.TextChanged += (sender, e) => { validate(); };

            // A new incoming request triggers a full rebuild of the request rows rather than an
            // insert.
            ViewModel.FriendRequestReceived += (sender, e) =>
            {
                buildPendingFriendRequests();
            };

            InviteFriendsButton.ButtonColor = ThemeHelper.Theme.AccentColor;
            InviteFriendsButton.Command = new Command(() => { OnNewFriend(); });

            AnalyticsHelper.JustLog("FriendsPageInitialized");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The first argument is the short type name; the second is the full type name with
            // ".cs" appended.
            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");
            ChatRoomsPageViewModel.Current?.ResubscribeToFcm();
            // loadFriends is async void and is not awaited, so OnAppearing returns before the list
            // is filled. It passes false, while the accept and refresh paths pass true.
            loadFriends();

            if (!loaded)
            {
                buildPendingFriendRequests();
                loaded = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clears the view model's IsLoading flag whenever the page leaves the screen.
            ViewModel.IsLoading = false;
        }

        async void buildPendingFriendRequests()
        {
            // Requests are fetched before the container is cleared, so the old rows stay visible
            // until the new data has arrived.
            await ViewModel.LoadFriendRequests();

            // A fresh dictionary keeps ids from the previous build from pointing at rows that are
            // no longer in the container.
            FriendRequestLayouts = new Dictionary<int, StackLayout>();
            SentFriendsContainer.Children.Clear();

            foreach (var each in ViewModel.PendingFriendRequests)
            {
                StackLayout newLayout = new StackLayout
                {
                    Padding = 0,
                    Spacing = 8,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                ProfileImage image = new ProfileImage
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 8, 0),
                    BackgroundColor = Color.Transparent,
                    ProfilePicture = each.Requestor.ProfileImageUrl,
                    OnlineStatus = each.Requestor.Online,
                    InitialsText = each.Requestor.Initials,
                    InitialsFontSize = 16
                };
                
                // Android rows use 55-unit avatars and other platforms use 45; the radius always
                // equals the size.
                if (Device.RuntimePlatform == Device.Android)
                {
                    image.HeightRequest = 55;
                    image.WidthRequest = 55;
                    image.Radius = 55;
                }
                else
                {
                    image.HeightRequest = 45;
                    image.WidthRequest = 45;
                    image.Radius = 45;
                }

                Label name = new Label
                {
                    Text = each.Requestor.DisplayName,
                    TextColor = Color.Black,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Italic,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };

                // EndAndExpand on the accept icon takes the spare width, which pushes both icons
                // to the right end of the row.
                ColorImage acceptIcon = new ColorImage
                {
                    ImageColor = Color.Green,
                    Source = "ic_add_circle_outline_black_24dp",
                    Margin = new Thickness(0, 0, 8, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };

                TapGestureRecognizer tapAccept = new TapGestureRecognizer();
                tapAccept.NumberOfTapsRequired = 1;
                // The foreach variable is scoped per iteration, so each handler keeps its own
                // request's Id and display name.
                tapAccept.Tapped += (sender, e) => {
                    acceptFriendRequest(each.Id, each.Requestor.DisplayName);
                };

                acceptIcon.GestureRecognizers.Add(tapAccept);

                ColorImage declineIcon = new ColorImage
                {
                    ImageColor = Color.Red,
                    Source = "ic_remove_circle_outline_black_24dp",
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End
                };

                TapGestureRecognizer tapDecline = new TapGestureRecognizer();
                tapDecline.NumberOfTapsRequired = 1;
                tapDecline.Tapped += (sender, e) => {
                    declineFriendRequest(each.Id, each.Requestor.DisplayName);
                };

                declineIcon.GestureRecognizers.Add(tapDecline);

                newLayout.Children.Add(image);
                newLayout.Children.Add(name);
                newLayout.Children.Add(acceptIcon);
                newLayout.Children.Add(declineIcon);

                // The indexer overwrites on a duplicate id instead of throwing; the earlier row
                // then stays in the container but can no longer be reached through the dictionary.
                FriendRequestLayouts[each.Id] = newLayout;

                SentFriendsContainer.Children.Add(newLayout);
            }
        }

        async void acceptFriendRequest(int requestId, string name)
        {
            // Tracking happens before the confirmation, so the event is logged even when the user
            // cancels.
            AnalyticsHelper.Track("FriendRequestAccepted");
            if (await DisplayAlert(RequesteeFriendRequestAcceptTitle, string.Format(RequesteeFriendRequestAcceptMessage, name), Accept, Cancel))
            {
                // The row is removed only when the server call reports success. The friends list
                // is then reloaded with true so the new friend shows up.
                if (await ViewModel.AcceptFriendRequest(requestId))
                {
                    SentFriendsContainer.Children.Remove(FriendRequestLayouts[requestId]);
                    ViewModel.LoadFriends(true);
                }
            }
        }

        async void declineFriendRequest(int requestId, string name)
        {
            AnalyticsHelper.Track("FriendRequestDeclined");
            if (await DisplayAlert(RequesteeFriendRequestDeclineTitle, string.Format(RequesteeFriendRequestDeclineMessage, name), Decline, Cancel))
            {
                // A decline removes the row but, unlike accept, does not reload the friends list.
                if (await ViewModel.DeleteFriendRequest(requestId))
                {
                    SentFriendsContainer.Children.Remove(FriendRequestLayouts[requestId]);
                }
            }
        }

        void validate()
        {
            bool enabled = false;

            // A public room always passes, while a private room needs a non-blank password. For
            // example, a private room with password "  " fails this check.
            if ((ViewModel.IsPrivateRoom && !string.IsNullOrWhiteSpace(ViewModel.RoomPassword)) ||
                (!ViewModel.IsPrivateRoom))
            {
                enabled = true;
            }

            // Both buttons also need a non-blank room name, and Create simply mirrors Join's
            // state.
            JoinButton.IsEnabled = (enabled && !string.IsNullOrWhiteSpace(RoomName.Text));
            CreateButton.IsEnabled = (JoinButton.IsEnabled);
        }

        async void loadFriends()
        {
            await ViewModel.LoadFriends(false);
        }

        void OnNewFriend()
        {
            // PushAsync is not awaited, so navigation completes after this method returns.
            Navigation.PushAsync(new AddFriendsPage());
        }

        void OnFriendTapped(object sender, ItemTappedEventArgs args)
        {
            // The cast uses as, so an item that is not a UserFriend reaches FriendInfoPage as
            // null.
            var user = args.Item as UserFriend;
            Navigation.PushAsync(new FriendInfoPage(user));
        }

        /// <summary>
        /// Clears the selection right after it is made, so no row stays selected.
        /// </summary>
        void OnItemSelected(object sender, EventArgs args)
        {
            ((ListView)sender).SelectedItem = null;
        }

        async void OnNewVideoCall(object sender, EventArgs args)
        {
            // The lambda is async but is stored as an Action, so Invoke returns before the call is
            // created. The friend comes from the tap gesture's parameter.
            Action action = new Action(async () =>
            {
                AnalyticsHelper.Track("DirectVideoCall");
                var user = (args as TappedEventArgs).Parameter as UserFriend;
                await ViewModel.CreateDirectVideoChat(user, false);
            });

            // Associated users go straight to the call once permission is granted; others must
            // link an account first.
            if (VideoChatApp.VcUser.Associate)
            {
                await PermissionUtil.CheckVideoPermission(() => { action.Invoke(); });
            }
            else {
                await PermissionUtil.CheckVideoPermission(() => {
                    LinkAccountDialog.IsVisible = true;

                    // A new handler is added on each pass and none is removed here, so every
                    // subscription added earlier also runs on a later LinkSuccess.
                    LinkAccountDialog.LinkSuccess += (sender2, e) =>
                    {
                        action.Invoke();
                    };
                });
            }
        }

        async void OnNewAudioCall(object sender, EventArgs args)
        {
            Action action = new Action(async () =>
            {
                AnalyticsHelper.Track("DirectAudioChat");
                var user = (args as TappedEventArgs).Parameter as UserFriend;
                // Audio calls use the same method as video calls, with true instead of false as
                // the second argument.
                await ViewModel.CreateDirectVideoChat(user, true);
            });

            if (VideoChatApp.VcUser.Associate)
            {
                // Audio calls go through the video permission check as well.
                await PermissionUtil.CheckVideoPermission(() => { action.Invoke(); });
            }
            else
            {
                await PermissionUtil.CheckVideoPermission(() => {
                    LinkAccountDialog.IsVisible = true;

                    LinkAccountDialog.LinkSuccess += (sender2, e) =>
                    {
                        action.Invoke();
                    };
                });
            }
        }

        void OnNewChat(object sender, EventArgs args)
        {
            AnalyticsHelper.Track("DirectChat");
            // Text chat skips both the permission check and the link-account requirement.
            var user = (args as TappedEventArgs).Parameter as UserFriend;
            Navigation.PushAsync(new ChatPage(user));
        }
        
        void OnOnlineChekboxChanged(CheckBox checkbox)
        {
            // The checkbox state is copied to the view model flag on every change.
            ViewModel.OnlineContactsOnly = checkbox.IsChecked;
        }

        private void OnAudioOnlyTapped(object sender, EventArgs args)
        {
            // Tapping the label flips the checkbox, which makes the whole row act as a toggle.
            AudioOnlyCheckbox.IsChecked = !AudioOnlyCheckbox.IsChecked;
        }

        void setupToolbarItems()
        {
            // Android shows the localized NewVideoChat text next to the icon, while other
            // platforms show the icon only.
            if (Device.RuntimePlatform == Device.Android)
            {
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = NewVideoChat,
                    Icon = "ic_video_call_white_24dp",
                    Command = new Command(() => {
                        newVideoChatRoom();
                    }),
                    Order = ToolbarItemOrder.Primary,
                    Priority = 0
                });
            }
            else
            {
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = "",
                    Icon = "ic_video_call_white_24dp",
                    Command = new Command(() => {
                        newVideoChatRoom();
                    }),
                    Order = ToolbarItemOrder.Primary,
                    Priority = 0
                });
            }
        }

        void newVideoChatRoom()
        {
            AnalyticsHelper.JustLog("VideoChatRoomDialog");
            // Opening the dialog only makes it visible; room name and password keep their earlier
            // values unless VideoChatStarting cleared them.
            NewVideoChatRoomDialog.IsVisible = true;
        }

        void FilterFriends(object e, EventArgs args)
        {
            ViewModel.FilterFriends();
        }

        void setupListRefresh()
        {
            // Starts with the refresh indicator off; only the Refreshing handler turns it off
            // again.
            ListContacts.IsRefreshing = false;

            ListContacts.Refreshing += async (sender, e) =>
            {
                // The rebuild is async void and not awaited, so the spinner may stop after friends
                // load while request rows are still being fetched.
                buildPendingFriendRequests();
                await ViewModel.LoadFriends(true);
                ListContacts.IsRefreshing = false;
            };
        }

        async void OnCreateChat(object sender, EventArgs args)
        {
            Action action = new Action(async () =>
            {
                AnalyticsHelper.Track("CreateVideoChatRoom");
                await ViewModel.CreateVideoChatRoom();
            });

            if (VideoChatApp.VcUser.Associate)
            {
                await PermissionUtil.CheckVideoPermission(() => { action.Invoke(); });
            }
            else
            {
                await PermissionUtil.CheckVideoPermission(() => {
                    LinkAccountDialog.IsVisible = true;

                    LinkAccountDialog.LinkSuccess += (sender2, e) =>
                    {
                        action.Invoke();
                    };
                });
            }
        }

        async void OnJoinChat(object sender, EventArgs args)
        {
            AnalyticsHelper.Track("JoinVideoChatRoom");
            // Joining skips the Associate check that creating a room requires; only the video
            // permission is checked.
            await PermissionUtil.CheckVideoPermission(async () => { await ViewModel.JoinVideoChatRoom(); });
        }

        void OnCloseClicked(object sender, EventArgs args)
        {
            NewVideoChatRoomDialog.IsVisible = false;
        }

        void OnCloseDialogClicked(object sender, EventArgs args)
        {
            LinkAccountDialog.IsVisible = false;
        }

        void setupViewModelEvents()
        {
            // Clearing both fields raises TextChanged, so validate runs again and disables Join
            // and Create for the next dialog use.
            ViewModel.VideoChatStarting += (sender, e) =>
            {
                NewVideoChatRoomDialog.IsVisible = false;
                RoomName.Text = "";
                Password.Text = "";
            };

            ViewModel.VideoChatRoomExists += async (sender, e) =>
            {
                // When the room name is already taken, the user is offered to join it, still
                // behind the permission check.
                if (await DisplayAlert(GuestRoomExistsTitle,
                                       string.Format(GuestRoomExistsMessage, ViewModel.RoomName),
                                       Yes,
                                       No))
                {
                    await PermissionUtil.CheckVideoPermission(async () => 
                    {
                        await ViewModel.JoinVideoChatRoom();
                    });
                }
            };

            ViewModel.VideoChatRoomNotFound += async (sender, e) =>
            {
                // When a join finds no room, the user is offered to create one under the same
                // name.
                if (await DisplayAlert(GuestRoomJoinErrorTitle,
                                       string.Format(GuestRoomJoinErrorMessage, ViewModel.RoomName),
                                       Yes,
                                       No))
                {
                    await PermissionUtil.CheckVideoPermission(async () =>
                    {
                        await ViewModel.CreateVideoChatRoom();
                    });
                }
            };
        }
    }
}
