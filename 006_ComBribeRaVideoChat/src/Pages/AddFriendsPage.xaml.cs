/*
 * Builds a page that lists users to invite and, above that list, a header showing the friend
 * requests the user has sent, each with a tap-to-remove icon. On each appearance the view model
 * reloads the sent requests, and a row is built for any request Id not yet in
 * FriendRequestLayouts. The shared header is created along with the first row. Removing a request
 * asks for confirmation, deletes it through the view model, then fades and shrinks its row;
 * removing the last row also takes the header away and clears RequestContainer so a later build
 * recreates it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Com.BribeRa.VideoChat.ViewModels;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Views;
using Com.BribeRa.VideoChat.Controls;
using BribeRa.Mobile.Pages;
using Com.BribeRa.VideoChat.Analytics;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class AddFriendsPage : BaseContentPage
    {
        private AddFriendsPageViewModel ViewModel;
        /// <summary>
        /// Rows already on screen, keyed by friend request Id; it stops a row being built twice and
        /// gives removeFriendRequest the layout to animate.
        /// </summary>
        private Dictionary<int, StackLayout> FriendRequestLayouts;
        /// <summary>
        /// Outer header holding the count label and RequestContainer; this is what fades out when
        /// the last request is removed.
        /// </summary>
        private StackLayout ListViewHeader;
        /// <summary>
        /// Null whenever no header is shown; buildSentRequestHeader treats that null as its signal
        /// to create one.
        /// </summary>
        private StackLayout RequestContainer;

        /// <summary>
        /// Asks the base page never to show an iOS large title.
        /// </summary>
        public AddFriendsPage() : base(Xamarin.Forms.PlatformConfiguration.iOSSpecific.LargeTitleDisplayMode.Never)
        {
            InitializeComponent();

            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");
            AnalyticsHelper.JustLog("AddFriendsPageInitializing");

            ViewModel = new AddFriendsPageViewModel();
            // Bindings in the XAML, and the header label's SentFriendRequestCount binding, resolve
            // against this view model.
            BindingContext = ViewModel;

            // An empty title means pages pushed from here show no text beside the back arrow.
            NavigationPage.SetBackButtonTitle(this, "");

            AnalyticsHelper.JustLog("AddFriendsPageInitialized");
        }

        private void OnUserTapped(object sender, ItemTappedEventArgs args)
        {
            // An ItemTapped event is raised when embedded button is taped.
            // We need to clear the Listview seletion here.
            ListUsers.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Not awaited because it is async void, so the search field takes focus before the
            // requests finish loading.
            buildSentFriendRequests();


            Search.Focus();
        }

        private void buildSentRequestHeader()
        {
            // Builds at most once per header lifetime; after the last request is removed,
            // RequestContainer goes back to null and the next new request rebuilds the header.
            if (RequestContainer == null)
            {
                ListViewHeader = new StackLayout { Orientation = StackOrientation.Vertical };
                StackLayout headerContainer = new StackLayout
                {
                    Spacing = 8,
                    Padding = new Thickness(16, 8),
                    Style = (Style)Application.Current.Resources["ListGroupHeader"]
                };
                Label header = new Label();
                header.SetBinding(Label.TextProperty, "SentFriendRequestCount");
                headerContainer.Children.Add(header);
                ListViewHeader.Children.Add(headerContainer);
                RequestContainer = new StackLayout
                {
                    Padding = new Thickness(16, 0, 16, 8),
                    Spacing = 0
                };
                ListViewHeader.Children.Add(RequestContainer);

                // Placing the requests in the ListView header makes them scroll together with the
                // user list.
                ListUsers.Header = ListViewHeader;
            }
        }
        private async void buildSentFriendRequests()
        {
            if (FriendRequestLayouts == null)
            {
                FriendRequestLayouts = new Dictionary<int, StackLayout>();
            }

            // Rows are only added here; a request missing from the reload keeps its row until it
            // is removed through removeFriendRequest.
            await ViewModel.LoadFriendRequests();
            
            foreach (FriendRequest each in ViewModel.SentFriendRequests)
            {
                if (!FriendRequestLayouts.ContainsKey(each.Id))
                {
                    // Called only when a new row is needed, so with no sent requests no header
                    // appears.
                    buildSentRequestHeader();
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
                        ProfilePicture = each.Requestee.ProfileImageUrl,
                        OnlineStatus = each.Requestee.Online,
                        InitialsText = each.Requestee.Initials,
                        InitialsFontSize = 16
                    };
                    // Android gets a 55-unit image and other platforms 45; the radius always
                    // equals the size.
                    if (Device.RuntimePlatform.Equals("Android"))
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
                        Text = each.Requestee.DisplayName,
                        TextColor = Color.Black,
                        FontSize = 16,
                        FontAttributes = FontAttributes.Italic,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    ColorImage remove = new ColorImage
                    {
                        ImageColor = Color.Red,
                        Source = "ic_remove_circle_outline_black_24dp",
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.EndAndExpand
                    };
                    TapGestureRecognizer removeGesture = new TapGestureRecognizer();
                    removeGesture.NumberOfTapsRequired = 1;
                    // Each iteration has its own each variable, so every handler removes its own
                    // request.
                    removeGesture.Tapped += (sender, e) =>
                    {
                        removeFriendRequest(each.Id, each.Requestee.DisplayName);
                    };
                    remove.GestureRecognizers.Add(removeGesture);
                    newLayout.Children.Add(image);
                    newLayout.Children.Add(name);
                    newLayout.Children.Add(remove);

                    FriendRequestLayouts[each.Id] = newLayout;
                    RequestContainer?.Children.Add(newLayout);
                }
            }
        }

        private async void removeFriendRequest(int requestId, string name)
        {
            // Nothing is deleted unless the user confirms the dialog.
            bool deleteRequest = await DisplayAlert(AppResources.RequestorFriendRequestDeleteTitle, string.Format(AppResources.RequestorFriendRequestDeleteMessage, name), AppResources.Ok, AppResources.Cancel);
            if (deleteRequest)
            {
                bool result = await ViewModel.DeleteFriendRequest(requestId);
                if (result)
                {
                    // The Id is still present here, because entries leave the dictionary only in
                    // the animation completion callbacks.
                    StackLayout layoutToRemove = FriendRequestLayouts[requestId];
                    
                    // When this is the last row, the whole header goes: first the header fades,
                    // then the row, and then the header's height shrinks.
                    if (FriendRequestLayouts.Count == 1) // last friend request
                    {
                        await ListViewHeader.FadeTo(0, 250); // remove header
                        await layoutToRemove.FadeTo(0, 250);
                        // Animates HeightRequest from the current height down to 1 over 250 ms,
                        // one step per 16 ms. For example, an 80-unit header steps linearly
                        // through about 75, 70 and so on down to 1. The guard ignores any negative
                        // value.
                        var heightAnimation = new Animation(
                            height =>
                            {
                                if (height >= 0)
                                {
                                    ListViewHeader.HeightRequest = height;
                                }
                            }, ListViewHeader.Height, 1, Easing.Linear);
                        // Once the shrink ends, the header is detached and RequestContainer
                        // cleared, so buildSentRequestHeader makes a fresh header for any later
                        // request.
                        heightAnimation.Commit(this, "the animation", 16, 250, null, (number, success2) =>
                        {
                            RequestContainer?.Children.Remove(layoutToRemove);
                            FriendRequestLayouts.Remove(requestId);
                            ListUsers.Header = null;
                            RequestContainer = null;
                        });
                    }
                    else
                    {
                        // Not awaited, so here the fade and the row's height shrink run together,
                        // unlike the last-row path.
                        layoutToRemove.FadeTo(0, 250);
                        var heightAnimation = new Animation(
                            height =>
                            {
                                if (height >= 0)
                                {
                                    layoutToRemove.HeightRequest = height;
                                }
                            }, layoutToRemove.Height, 1, Easing.Linear);
                        heightAnimation.Commit(this, "the animation", 16, 250, null, (number, success2) =>
                        {
                            // The row leaves both the container and the dictionary only after its
                            // shrink finishes.
                            RequestContainer?.Children.Remove(layoutToRemove);
                            FriendRequestLayouts.Remove(requestId);
                        });
                    }
                    
                }
            }
        }

        private async void OnInviteFriends()
        {
        }

        /// <summary>
        /// No filtering happens here; every call simply asks the view model to load users again.
        /// </summary>
        private void FilterUsers(object e, EventArgs args)
        {
            ViewModel.LoadUsers();
        }

        private async void OnInviteFriendTapped(object sender, EventArgs args)
        {
            // The tapped user arrives as the gesture's command parameter; the as cast gives null
            // if it is not a VideoChatUser.
            VideoChatUser user = ((TappedEventArgs)args).Parameter as VideoChatUser;
            bool result = await ViewModel.InviteUser(user);
            if (result)
            {
                // Only after a successful invite are the sent requests reloaded, so the new
                // request's row appears in the header.
                buildSentFriendRequests();
            }
        }
    }
}
