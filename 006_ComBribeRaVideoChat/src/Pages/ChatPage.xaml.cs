/*
 * Runs a chat conversation screen that shows the message list, lets the user type a message,
 * attach photos from the camera or library, and start audio or video calls. All three constructors
 * bind the page to the view model held in ChatRoomsPageViewModel.ChatViewModel, then call init to
 * wire up text, message-list and leave-chat handlers and to build the toolbar. OnAppearing and
 * OnDisappearing add and remove the MessagingCenter subscriptions and view-model events, so the
 * page reacts to room deletion, removal and participant changes only while it is on screen. Picked
 * photo paths collect in the attachments list until OnSendTapped hands them to the view model with
 * the text. The controls and the four message cell templates are built in code by
 * InitializeComponent and the Create...Cell factories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Controls;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Permissions;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.ViewModels;
using Com.BribeRa.VideoChat.Views;
using Plugin.Media;
using Plugin.Media.Abstractions;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Com.BribeRa.VideoChat.Effects;
using Com.BribeRa.VideoChat.Extensions;
using Com.BribeRa.VideoChat.TemplateSelector;
using Com.BribeRa.VideoChat.ValueConverters;
using Plugin.Messaging;
using Microsoft.AppCenter.Crashes;
using Application = Xamarin.Forms.Application;
using Cell = Xamarin.Forms.Cell;
using NavigationPage = Xamarin.Forms.NavigationPage;
using ScrollView = Xamarin.Forms.ScrollView;
using VisualElement = Xamarin.Forms.VisualElement;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class ChatPage : ViewDidLoadAwarePage
    {
        /// <summary>
        /// Shared view model taken from ChatRoomsPageViewModel.ChatViewModel; every constructor
        /// assigns it before anything else reads it.
        /// </summary>
        private ChatPageViewModel ViewModel;
        /// <summary>
        /// True while a full-size image preview is open; rotation handlers skip scrolling to the
        /// bottom while it is set, and hideImagePreview clears it.
        /// </summary>
        private bool attachmentPreview = false;
        /// <summary>
        /// File paths of photos staged for the next message; hasAttachments, OnSendTapped and the
        /// preview remove handler all read or change this one list.
        /// </summary>
        private List<string> attachments = new List<string> ();
        /// <summary>
        /// Set to "Up" or "Down" by scrollDirectionHandler from the index of the item that just
        /// became visible.
        /// </summary>
        private string direction;
        /// <summary>
        /// Index of the last item reported by scrollDirectionHandler; -1 means no item has been
        /// reported yet.
        /// </summary>
        private int PreviousItemIndex = -1;
        /// <summary>
        /// Held in a field so OnAppearing and OnDisappearing can detach exactly the delegate that
        /// init attached. It stays null until init runs.
        /// </summary>
        private System.Collections.Specialized.NotifyCollectionChangedEventHandler messagesChanged;
        /// <summary>
        /// Held in a field for the same reason as messagesChanged, so the LeaveChat subscription
        /// can be removed and added again.
        /// </summary>
        private LeaveChatHandler leaveChat;

        /// <summary>
        /// Opens a one-to-one chat with a contact. The conversation may not exist yet, so init is
        /// deferred until the view model raises ConversationCreated.
        /// </summary>
        public ChatPage (UserFriend friend)
        {
            InitializeComponent ();
            AnalyticsHelper.SetScreenName (GetType ().Name, GetType ()?.ToString () + ".cs");
            AnalyticsHelper.JustLog ("ChatPageInitializing");

            setPlatformSpecifics ();

            ViewModel = ChatRoomsPageViewModel.ChatViewModel;
            // The handler is declared as null first so the lambda can refer to itself when it
            // unsubscribes.
            NewConversationCreatedHandler conversationCreated = null;
            conversationCreated = () =>
            {
                // One-shot handler: it detaches itself so a later ConversationCreated does not run
                // init a second time and duplicate handlers and toolbar items.
                ViewModel.ConversationCreated -= conversationCreated;
                BindingContext = ViewModel;
                init ();
            };
            ViewModel.ConversationCreated += conversationCreated;
            // Subscribing before ChatWithContact matters, because the event would otherwise be
            // missed if the view model raised it during this call.
            ViewModel.ChatWithContact (friend);

            // The binding context is set here as well so the title and list bind at once, before
            // the conversation has been created.
            BindingContext = ViewModel;

            AnalyticsHelper.JustLog ("ChatPageInitialized");
        }

        /// <summary>
        /// Opens an existing group chat room; init can run straight away because the room is
        /// already known.
        /// </summary>
        public ChatPage (ChatRoom chatRoom)
        {
            InitializeComponent ();
            AnalyticsHelper.SetScreenName (GetType ().Name, GetType ()?.ToString () + ".cs");
            AnalyticsHelper.JustLog ("ChatPageInitializing");

            setPlatformSpecifics ();

            ViewModel = ChatRoomsPageViewModel.ChatViewModel;
            // The room is selected before BindingContext and init, because setupToolbarItems reads
            // GroupChat, IsMine and CanLeave from the view model.
            ViewModel.ChatWithGroup (chatRoom);

            BindingContext = ViewModel;

            init ();
            AnalyticsHelper.JustLog ("ChatPageInitialized");
        }

        /// <summary>
        /// Opens a conversation identified by its hash string, following the same steps as the
        /// chat-room constructor.
        /// </summary>
        public ChatPage (string conversationHash)
        {
            InitializeComponent ();
            AnalyticsHelper.SetScreenName (GetType ().Name, GetType ()?.ToString () + ".cs");
            AnalyticsHelper.JustLog ("ChatPageInitializing");

            setPlatformSpecifics ();

            ViewModel = ChatRoomsPageViewModel.ChatViewModel;
            ViewModel.ChatWithGroup (conversationHash);

            BindingContext = ViewModel;

            init ();
            AnalyticsHelper.JustLog ("ChatPageInitialized");
        }

        /// <summary>
        /// Keeps the iOS title compact and inside the safe area, and hides the navigation bar and
        /// status bar while the gallery shows a full-size image.
        /// </summary>
        private void setPlatformSpecifics()
        {
            On<iOS> ().SetLargeTitleDisplay (LargeTitleDisplayMode.Never);
            On<iOS> ().SetUseSafeArea (true);

            // The gallery's full preview takes over the whole screen, so the navigation bar and
            // status bar are hidden; HidingFullPreview restores both.
            Gallery.ShowingFullPreview += (object sender, EventArgs e) =>
            {
                NavigationPage.SetHasNavigationBar (this, false);
                On<iOS>().SetPrefersStatusBarHidden (StatusBarHiddenMode.True);
                On<iOS>().SetPreferredStatusBarUpdateAnimation (UIStatusBarAnimation.Slide);
            };

            Gallery.HidingFullPreview += (object sender, EventArgs e) =>
            {
                NavigationPage.SetHasNavigationBar (this, true);
                On<iOS>().SetPrefersStatusBarHidden (StatusBarHiddenMode.False);
                On<iOS>().SetPreferredStatusBarUpdateAnimation (UIStatusBarAnimation.Slide);
            };

            // showGallery clears the toolbar, so the items are rebuilt here when the gallery
            // closes.
            Gallery.GalleryClosed += (sender, e) =>
            {
                setupToolbarItems ();
            };
        }

        /// <summary>
        /// Marks the chat as showing and attaches subscriptions that are valid only while the page
        /// is on screen.
        /// </summary>
        protected override void OnAppearing ()
        {
            base.OnAppearing ();
            ViewModel.ChatShowing = true;
            ViewModel.UpdatePageTitle ();
            // Each message carries a chat room id; the handlers act only when it matches the
            // current room.
            MessagingCenter.Subscribe<ChatRoomsPageViewModel, string> (this, "remove.from.chatroom", removeFromChatRoom);
            MessagingCenter.Subscribe<ChatRoomsPageViewModel, string> (this, "chatroom.deleted", chatRoomDeleted);
            MessagingCenter.Subscribe<ChatRoomsPageViewModel, string> (this, "chatroom.participants.update", chatRoomParticipantsUpdated);
            // Removing before adding leaves exactly one subscription even though init already
            // attached this handler. If init has not run yet the delegate is null and both lines
            // do nothing.
            ViewModel.Messages.CollectionChanged -= messagesChanged;
            ViewModel.Messages.CollectionChanged += messagesChanged;
            ViewModel.LeaveChat -= leaveChat;
            ViewModel.LeaveChat += leaveChat;

            // On iOS, scrollToBottom waits 250 ms and then scrolls to the last message; on other
            // platforms it does nothing.
            scrollToBottom ();
            // Coming back from the photo picker also raises OnAppearing, so the flag set before
            // the picker opened is cleared here.
            ViewModel.UsingPhotoPicker = false;

            // Push notifications are switched off for this view model while the chat is open;
            // OnBackButtonPressed switches them back on.
            ViewModel.UnsubscribeFromFcm ();
        }

        /// <summary>
        /// Undoes what OnAppearing attached, so a hidden page no longer reacts to room events or
        /// new messages.
        /// </summary>
        protected override void OnDisappearing ()
        {
            base.OnDisappearing ();
            ViewModel.ChatShowing = false;
            MessagingCenter.Unsubscribe<ChatRoomsPageViewModel, string> (this, "remove.from.chatroom");
            MessagingCenter.Unsubscribe<ChatRoomsPageViewModel, string> (this, "chatroom.deleted");
            MessagingCenter.Unsubscribe<ChatRoomsPageViewModel, string> (this, "chatroom.participants.update");
            ViewModel.Messages.CollectionChanged -= messagesChanged;
            ViewModel.LeaveChat -= leaveChat;
        }

        /// <summary>
        /// Returning true consumes the back press, so while a full-size image is open the back
        /// button only closes the preview.
        /// </summary>
        protected override bool OnBackButtonPressed ()
        {
            if (FullSizePreview.IsVisible)
            {
                hideImagePreview ();
                return true;
            }
            else
            {
                // Push notifications are switched back on before the page leaves, undoing the
                // unsubscribe done in OnAppearing.
                ViewModel.SubscribeToFcm ();
                return base.OnBackButtonPressed ();
            }
        }

        /// <summary>
        /// After rotation the list is scrolled to the bottom, unless a full-size image preview is
        /// open.
        /// </summary>
        public override void ConfigureForLandscape ()
        {
            if (!attachmentPreview)
            {
                scrollToBottom ();
            }
        }

        public override void ConfigureForPortrait ()
        {
            if (!attachmentPreview)
            {
                scrollToBottom ();
            }
        }

        /// <summary>
        /// Wires up the handlers that need a ready conversation. It must run exactly once per page,
        /// which the constructors and the one-shot ConversationCreated handler ensure.
        /// </summary>
        private void init ()
        {
            // Once the native view has loaded, the reversed message list is pre-scrolled.
            ViewDidLoadCalled += (object sender, EventArgs e) =>
            {
                ListMessages.PrescrollContent ();
            };

            EntryMessage.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                // The send icon is fully opaque when any text, including spaces, or at least one
                // attachment is present, and dimmed to 0.2 otherwise.
                bool enabled = e.NewTextValue.Length > 0 || hasAttachments ();
                ImageSend.Opacity = enabled ? 1.0 : 0.2;
            };

            // Collection events can arrive off the UI thread, so the work is posted to the main
            // thread before the list or database is touched.
            messagesChanged = (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
            {
                Device.BeginInvokeOnMainThread (() =>
                {
                    // Only additions count; removals, resets or an empty list leave the
                    // new-message flag and the scroll position alone.
                    if (ViewModel.Messages.Count > 0 &&
                        System.Collections.Specialized.NotifyCollectionChangedAction.Add.Equals (e.Action))
                    {
                        // The user is looking at this room, so its new-message marker in the
                        // database is cleared as each message arrives.
                        ViewModel.Database.ClearNewMessage (ViewModel.ChatRoom.Id);

                        // On iOS the list is moved to the newest message without animation; on
                        // other platforms the list is left where it is.
                        if (Device.RuntimePlatform.Equals ("iOS"))
                        {
                            ListMessages.ScrollTo (ViewModel.GetLastMessage (), ScrollToPosition.End, false);
                        }
                    }
                });
            };
            ViewModel.Messages.CollectionChanged += messagesChanged;

            // Pressing return on the keyboard sends the message, then focus is put back in the
            // entry so the user can keep typing.
            EntryMessage.Completed += (object sender, EventArgs e) =>
            {
                OnSendTapped (EntryMessage, new EventArgs ());
                EntryMessage.Focus ();
            };

            // Must run after the conversation is known, because the toolbar items depend on
            // GroupChat, IsMine and CanLeave.
            setupToolbarItems ();

            NavigationPage.SetBackButtonTitle (this, "");

            // Raised by the view model with a message to show; the alert is awaited first, then
            // the page is popped.
            leaveChat = (string message) =>
            {
                Device.BeginInvokeOnMainThread (async () =>
                {
                    await DisplayAlert (null, message, AppResources.Ok);
                    await Navigation.PopAsync ();
                });
            };
            ViewModel.LeaveChat += leaveChat;
        }

        /// <summary>
        /// Adds toolbar items without clearing existing ones, so callers must start from an empty
        /// toolbar. Android gets separate secondary-menu entries; any other platform gets one
        /// overflow icon that opens showIosGroupChatOverflowMenu.
        /// </summary>
        private void setupToolbarItems()
        {
            // On a tablet, a one-to-one chat gets audio and video call buttons on every platform.
            if (TargetIdiom.Tablet.Equals (Device.Idiom) &&
                !ViewModel.GroupChat)
            {
                ToolbarItems.Add (new ToolbarItem (AppResources.NewVideoChat,
                                                   "ic_call_white_24dp",
                                                   OnNewAudioCall,
                                                   ToolbarItemOrder.Primary));
                ToolbarItems.Add (new ToolbarItem (AppResources.NewVideoChat,
                                                   "ic_videocam_white_24dp",
                                                   OnNewVideoCall,
                                                   ToolbarItemOrder.Primary));
            }

            // On an Android phone the same call buttons are added; for a one-to-one chat on an
            // Android tablet the block above has already added them.
            if ("Android".Equals (Device.RuntimePlatform))
            {
                if (TargetIdiom.Phone.Equals (Device.Idiom) &&
                    !ViewModel.GroupChat)
                {
                    ToolbarItems.Add (new ToolbarItem (AppResources.NewVideoChat, "ic_call_white_24dp", OnNewAudioCall, ToolbarItemOrder.Primary));
                    ToolbarItems.Add (new ToolbarItem (AppResources.NewVideoChat, "ic_videocam_white_24dp", OnNewVideoCall, ToolbarItemOrder.Primary));
                }

                // Adding people and archiving are offered only when the view model reports IsMine.
                if (ViewModel.IsMine)
                {
                    ToolbarItems.Add (new ToolbarItem (AppResources.AddPeople, "", addPeople, ToolbarItemOrder.Secondary));
                }

                if (ViewModel.IsMine)
                {
                    ToolbarItems.Add (new ToolbarItem (AppResources.ArchiveChat, "", archiveChat, ToolbarItemOrder.Secondary));
                }

                if (ViewModel.GroupChat)
                {
                    ToolbarItems.Add (new ToolbarItem (AppResources.GroupInfo, "", showGroupChatInfo, ToolbarItemOrder.Secondary));
                }

                // The gallery entry is always shown on Android, whatever the chat type.
                ToolbarItems.Add (new ToolbarItem (AppResources.ViewGallery, "", showGallery, ToolbarItemOrder.Secondary));

                if (ViewModel.CanLeave)
                {
                    ToolbarItems.Add (new ToolbarItem (AppResources.Leave, "", confirmLeaveGroupChat, ToolbarItemOrder.Secondary));
                }
            }
            else
            {
                // Every platform other than Android gets this single primary icon, and its action
                // sheet rebuilds the options on each tap.
                ToolbarItems.Add (new ToolbarItem ("", "ic_more_vert_white_24dp", showIosGroupChatOverflowMenu, ToolbarItemOrder.Primary));
            }
        }

        /// <summary>
        /// Starts a direct video call once the video permission check passes. A user without a
        /// linked account sees the link dialog first, and the call starts only after LinkSuccess
        /// fires.
        /// </summary>
        private async void OnNewVideoCall()
        {
            // The call is wrapped in an Action so both branches can run the same steps; the lambda
            // is async, so Invoke returns before the call has been created.
            var action = new Action (async () =>
            {
                AnalyticsHelper.Track ("DirectVideoCallFromChat");
                await ViewModel.CreateDirectVideoChat (false);
            });

            // Associate decides whether the call can start at once or must wait until the account
            // is linked.
            if (VideoChatApp.VcUser.Associate)
            {
                await PermissionUtil.CheckVideoPermission(
                    delegate {
                        action.Invoke();
                    }
                );
            }
            else
            {
                // Here the permission callback only shows the link dialog; the call itself waits
                // for the dialog's LinkSuccess event.
                await PermissionUtil.CheckVideoPermission(
                   delegate {
                       LinkAccountDialog.IsVisible = true;
                       LinkAccountDialog.LinkSuccess += (object sender, EventArgs e) =>
                       {
                           action.Invoke();
                       };
                   }
               );
            }
        }

        /// <summary>
        /// Same flow as OnNewVideoCall, including the video permission check; the only difference
        /// is the true argument, which asks for an audio call.
        /// </summary>
        private async void OnNewAudioCall()
        {
            var action = new Action (async () =>
            {
                AnalyticsHelper.Track ("DirectAudioChatFromChat");
                // The argument true selects audio; OnNewVideoCall passes false.
                await ViewModel.CreateDirectVideoChat (true);
            });

            if (VideoChatApp.VcUser.Associate)
            {
                await PermissionUtil.CheckVideoPermission (
                    delegate {
                        action.Invoke();
                    }
                );
            }
            else
            {
                await PermissionUtil.CheckVideoPermission (
                   delegate {
                       LinkAccountDialog.IsVisible = true;
                       LinkAccountDialog.LinkSuccess += (object sender, EventArgs e) =>
                       {
                           action.Invoke();
                       };
                   }
               );
            }
        }

        /// <summary>
        /// Tracks scroll direction from item visibility. For example, with PreviousItemIndex at 10
        /// and item 12 appearing, direction becomes "Up" and the stored index becomes 12.
        /// </summary>
        private void scrollDirectionHandler (object sender, ItemVisibilityEventArgs e)
        {
            var items = ListMessages.ItemsSource as System.Collections.IList;
            // IndexOf returns -1 for an item not in the list, and -1 is never greater than the
            // stored index, so that case gives "Down".
            if (items.IndexOf (e.Item) > PreviousItemIndex)
            {
                direction = "Up";
            }
            else
            {
                direction = "Down";
            }

            // The new index is stored so the next event compares against it.
            PreviousItemIndex = items.IndexOf (e.Item);
        }

        /// <summary>
        /// Builds the overflow menu for platforms other than Android. The choice is matched by its
        /// localized label, so every label shown here must also appear in the comparisons below.
        /// </summary>
        private async void showIosGroupChatOverflowMenu()
        {
            var items = new List<string> ();

            if (ViewModel.IsMine)
            {
                items.Add (AppResources.AddPeople);
            }

            items.Add (AppResources.ArchiveChat);

            if (TargetIdiom.Phone.Equals (Device.Idiom) && !ViewModel.GroupChat)
            {
                items.Add (AppResources.AudioCall);
            }

            if (ViewModel.GroupChat)
            {
                items.Add (AppResources.GroupInfo);
            }

            if (TargetIdiom.Phone.Equals (Device.Idiom) && !ViewModel.GroupChat)
            {
                items.Add (AppResources.VideoCall);
            }

            items.Add (AppResources.ViewGallery);

            string action;
            // When the user can leave, Leave is passed as the action sheet's destructive button
            // instead of a normal entry.
            if (ViewModel.CanLeave)
            {
                action = await DisplayActionSheet (null,
                                                   AppResources.Cancel,
                                                   AppResources.Leave,
                                                   items.ToArray ());
            }
            else
            {
                action = await DisplayActionSheet (null,
                                                   AppResources.Cancel,
                                                   null,
                                                   items.ToArray ());
            }

            // DisplayActionSheet returns the chosen label, or the cancel text or null.
            // Object.Equals handles null, and a result that matches nothing does nothing.
            if (Object.Equals (AppResources.AddPeople, action))
            {
                addPeople ();
            }
            else if (Object.Equals (AppResources.ArchiveChat, action))
            {
                archiveChat ();
            }
            else if (Object.Equals (AppResources.GroupInfo, action))
            {
                showGroupChatInfo ();
            }
            else if (Object.Equals (AppResources.Leave, action))
            {
                confirmLeaveGroupChat ();
            }
            else if (Object.Equals (AppResources.AudioCall, action))
            {
                OnNewAudioCall ();
            }
            else if (Object.Equals (AppResources.VideoCall, action))
            {
                OnNewVideoCall ();
            }
            else if (Object.Equals (AppResources.ViewGallery, action))
            {
                showGallery ();
            }
        }

        private void addPeople()
        {
            // Pushes the add-people page for the current room; the push is not awaited.
            Navigation.PushAsync (new ChatAddPeoplePage (ViewModel.ChatRoom));
        }

        /// <summary>
        /// The page is popped only after the archive call completes.
        /// </summary>
        private async void archiveChat()
        {
            await ViewModel.ArchiveConversation ();
            Navigation.PopAsync ();
        }

        private void showGroupChatInfo()
        {
            Navigation.PushAsync (new GroupInfoPage (this.ViewModel.ChatRoom));
        }

        /// <summary>
        /// The gallery shows images for the current room id. The toolbar is emptied while it is
        /// open and rebuilt by the GalleryClosed handler.
        /// </summary>
        private void showGallery()
        {
            Gallery.ChatRoomId = this.ViewModel.ChatRoom.Id;
            Gallery.ShowGallery ();
            ToolbarItems.Clear ();
        }

        /// <summary>
        /// Leaves only after the user confirms, then pops back out of the chat.
        /// </summary>
        private async void confirmLeaveGroupChat()
        {
            if (await DisplayAlert (
                AppResources.LeaveConfirmTitle,
                AppResources.LeaveConfirmMessage,
                AppResources.Ok,
                AppResources.Cancel))
            {
                ViewModel.LeaveGroupChat ();
                await Navigation.PopAsync ();
            }
        }

        /// <summary>
        /// Clearing the selection straight away stops messages from staying highlighted after a
        /// tap.
        /// </summary>
        private void OnMessageSelected (object sender, EventArgs args)
        {
            ListMessages.SelectedItem = null;
        }

        /// <summary>
        /// Sends when there is non-blank text or at least one attachment. A whitespace-only entry
        /// with no attachments is not sent.
        /// </summary>
        private async void OnSendTapped (object sender, EventArgs args)
        {
            if (!string.IsNullOrWhiteSpace (EntryMessage.Text) || hasAttachments ())
            {
                // While photos go out, the send icon is swapped for the spinner, and the
                // attachment panel is toggled through OnAttachmentTapped.
                if (hasAttachments ())
                {
                    AnalyticsHelper.Track ("AttachmentSent");
                    // Called with null arguments, it hides the attachment panel if it is visible
                    // and shows it otherwise.
                    OnAttachmentTapped (null, null);
                    SendIndicator.IsVisible = true;
                    ImageSend.IsVisible = false;
                }

                // The text is captured before the entry is cleared, so the user can type again
                // while SendMessage is still running.
                string message = EntryMessage.Text;
                EntryMessage.Text = "";
                // The attachments list itself is passed, together with the captured text.
                await ViewModel.SendMessage (message, attachments);

                SendIndicator.IsVisible = false;
                ImageSend.IsVisible = true;
            }
        }

        /// <summary>
        /// Toggles the attachment panel; when the panel is being closed the send icon state is
        /// refreshed first.
        /// </summary>
        private void OnAttachmentTapped (object sender, EventArgs args)
        {
            // PictureIcons being visible means the panel is open and this tap closes it.
            if (this.PictureIcons.IsVisible)
            {
                AnalyticsHelper.Track ("AttachmentsToggled");
                validateForSend ();
                toggleAttachmentLayout ();
            }
            else
            {
                toggleAttachmentLayout ();
            }
        }

        /// <summary>
        /// Lets the user pick a library photo and stages it as an attachment. Any failure,
        /// including plugin initialisation, is reported to analytics and not rethrown.
        /// </summary>
        private async void OnInsertPhotoTapped (object sender, EventArgs args)
        {
            try
            {
                if (allowMorePhotos ())
                {
                    var photoPicker = CrossMedia.Current;

                    if (await photoPicker.Initialize() && photoPicker.IsPickPhotoSupported)
                    {
                        // Set before the picker opens; OnAppearing clears it again when the page
                        // shows after the picker closes.
                        ViewModel.UsingPhotoPicker = true;
                        var photo = await photoPicker.PickPhotoAsync ();
                        if (photo != null)
                        {
                            AddImagePreview (photo.Path);
                            validateForSend ();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // The exception is reported under a fixed label and the tap ends without staging a
                // photo.
                AnalyticsHelper.Report ("Pick photo problem", ex);
            }
        }

        private async void OnTakePhotoTapped (object sender, EventArgs args)
        {
            try
            {
                if (allowMorePhotos ())
                {
                    var photoPicker = CrossMedia.Current;

                    if (await photoPicker.Initialize() && photoPicker.IsTakePhotoSupported)
                    {
                        ViewModel.UsingPhotoPicker = true;
                        // Photos are stored at medium size with JPEG quality 92; whether they also
                        // go to the camera roll depends on the SavePicturesToCameraRoll setting.
                        var photo = await photoPicker.TakePhotoAsync (new Plugin.Media.Abstractions.StoreCameraMediaOptions
                            {
                                Directory = "BribeRa",
                                SaveToAlbum = Settings.SavePicturesToCameraRoll,
                                PhotoSize = PhotoSize.Medium,
                                CompressionQuality = 92
                            }
                        );
                        if (photo != null)
                        {
                            AddImagePreview (photo.Path);
                            validateForSend ();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Report ("Take photo problem", ex);
            }
        }

        /// <summary>
        /// Stages a photo by adding its path to attachments and showing a thumbnail that can be
        /// removed.
        /// </summary>
        private void AddImagePreview (string source)
        {
            var filePreview = new ChatImagePreview ();
            filePreview.FileLocation = source;
            // The path is recorded before the thumbnail exists, so hasAttachments is already true
            // when validateForSend runs next.
            attachments.Add (source);

            // Android thumbnails get a fixed 125 by 125 size; other platforms keep the control's
            // own size.
            if (Object.Equals ("Android", Device.RuntimePlatform))
            {
                filePreview.WidthRequest = 125;
                filePreview.HeightRequest = 125;
            }

            filePreview.PreviewImage = source;
            filePreview.RemoveImage += async (object sender, EventArgs e) =>
            {
                ChatImagePreview preview = sender as ChatImagePreview;
                await removeImagePreview (preview);
            };
            // Inserting at index 0 puts the newest photo leftmost in the horizontal strip.
            ImagePreviews.Children.Insert (0, filePreview);
        }

        /// <summary>
        /// Removes a staged photo. Its path leaves attachments at once, while the thumbnail
        /// shrinks, fades and narrows before it is taken out of the layout.
        /// </summary>
        private async Task removeImagePreview (ChatImagePreview preview)
        {
            // List.Remove drops only the first matching path, so a photo staged twice leaves one
            // copy behind.
            attachments.Remove (preview.FileLocation);

            // The scale runs at the same time as the awaited fade; the width animation starts only
            // once the fade has finished.
            preview.ScaleTo (0);
            await preview.FadeTo (0.0);

            // The width goes from its current value down to 1 over 250 ms; the guard ignores
            // negative values.
            Animation animation = new Animation (delegate (double width) {
                if (width >= 0)
                {
                    preview.WidthRequest = width;
                }
            }, preview.Width, 1);

            // When the width animation finishes, the thumbnail is taken out of the strip and the
            // send icon state is recalculated.
            animation.Commit (this, "the animation", length: 250, finished: (number, success) =>
            {
                ImagePreviews.Children.Remove (preview);
                validateForSend ();
            });
        }

        /// <summary>
        /// Opens a message image full screen. The tap's CommandParameter is bound to "." in the
        /// cell templates, so Parameter is the Message behind the tapped cell.
        /// </summary>
        private void OnImagePreviewTapped (object sender, EventArgs args)
        {
            attachmentPreview = true;
            // The as cast gives null for a parameter that is not a Message.
            var message = ((TappedEventArgs)args).Parameter as Message;
            FullSizeImage.Source = message.FileUrl;
            NavigationPage.SetHasNavigationBar (this, false);

            On<iOS> ().SetPrefersStatusBarHidden (StatusBarHiddenMode.True);
            On<iOS> ().SetPreferredStatusBarUpdateAnimation (UIStatusBarAnimation.Slide);

            showImagePreview ();
        }

        private void OnFullSizePreviewTapped (object sender, EventArgs args)
        {
            On<iOS> ().SetPrefersStatusBarHidden (StatusBarHiddenMode.False);
            On<iOS> ().SetPreferredStatusBarUpdateAnimation (UIStatusBarAnimation.Slide);
            NavigationPage.SetHasNavigationBar (this, true);

            hideImagePreview ();
        }

        /// <summary>
        /// async void, so callers do not wait for it. Only iOS scrolls; other platforms do nothing.
        /// </summary>
        private async void scrollToBottom(bool animate = false)
        {
            if ("iOS".Equals (Xamarin.Forms.Device.RuntimePlatform))
            {
                // The last message is read after the 250 ms delay, so messages added during the
                // wait are taken into account.
                await Task.Delay (250);
                var last = ViewModel.GetLastMessage ();
                if (last != null)
                {
                    ListMessages.ScrollTo (last, ScrollToPosition.End, animated: animate);
                }
            }
        }

        /// <summary>
        /// Handles "chatroom.deleted" for the room shown here: it pops the page and shows a notice
        /// on the main thread.
        /// </summary>
        private void chatRoomDeleted(object sender, string chatRoomId)
        {
            if (Object.Equals (ViewModel.ChatRoom.Id, chatRoomId))
            {
                Device.BeginInvokeOnMainThread (() =>
                {
                    Navigation.PopAsync ();
                    VideoChatApp.Message (AppResources.ConversationDeleted);
                });
            }
        }

        /// <summary>
        /// Handles "remove.from.chatroom" the same way, but with the removed-from-conversation
        /// notice.
        /// </summary>
        private void removeFromChatRoom(object sender, string chatRoomId)
        {
            if (object.Equals(ViewModel.ChatRoom.Id, chatRoomId))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigation.PopAsync();
                    VideoChatApp.Message(AppResources.RemovedFromConversation);
                });
            }
        }

        /// <summary>
        /// Refreshes the title when the participants of this room change; other room ids are
        /// ignored.
        /// </summary>
        private void chatRoomParticipantsUpdated(object sender, string chatRoomId)
        {
            if (object.Equals(ViewModel.ChatRoom.Id, chatRoomId))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ViewModel.UpdatePageTitle();
                });
            }
        }

        /// <summary>
        /// Indicates whether the ChatPage is ready to handle more attachments.
        /// </summary>
        /// <returns><c>true</c>, if more photos is allowed, <c>false</c> otherwise.</returns>
        private bool allowMorePhotos()
        {
            // Returns true unconditionally, so the photo handlers always go on to the picker.
            return true;
        }

        /// <summary>
        /// Indicates if there are photos tethered to a sending message.
        /// </summary>
        /// <returns><c>true</c>, if photos is present, <c>false</c> otherwise.</returns>
        private bool hasAttachments()
        {
            // Staged photos are the only attachments counted; an empty list means a text-only
            // send.
            return attachments.Count > 0;
        }

        /// <summary>
        /// Determines whether text is present or a updated image is ready for sending.
        /// </summary>
        /// <returns><c>true</c> if this instance is ready for sending; otherwise, <c>false</c>.</returns>
        private bool validateForSend()
        {
            // Null or empty text with no attachments dims the icon to 0.2; spaces count as text
            // here, as in the TextChanged handler.
            bool textOrMedia = false;
            if ((EntryMessage.Text != null && EntryMessage.Text.Length > 0) || hasAttachments())
            {
                textOrMedia = true;
            }

            if (textOrMedia)
            {
                ImageSend.Opacity = 1;
                return true;
            }
            else
            {
                ImageSend.Opacity = .2;
                return false;
            }
        }



        /// <summary>
        /// Toggles the attachment layout.
        /// </summary>
        private void toggleAttachmentLayout()
        {
            // initialHeight is the expanded panel height and finalHeight the collapsed entry
            // height; the collapsed values match the EntryRow heights set in InitializeComponent.
            int initialHeight;
            int finalHeight;

            // Android uses 205 expanded and 55 collapsed, other platforms 169 and 45. For example,
            // opening on iOS animates the row from 45 to 169.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                initialHeight = 205;
                finalHeight = 55;
            }
            else
            {
                initialHeight = 169;
                finalHeight = 45;
            }

            // A visible PictureIcons means the panel is open, so the heights run from expanded to
            // collapsed; otherwise they run the other way.
            if (PictureIcons.IsVisible)
            {
                HideAttachmentsLayout(initialHeight , finalHeight);
            }
            else
            {
                ShowAttachmentsLayout(finalHeight , initialHeight);
            }
        }

        /// <summary>
        /// Grows the entry row and its stack together from start to finish, frame by frame, with
        /// linear easing.
        /// </summary>
        private void ShowAttachmentsLayout(int start , int finish) {

            Animation animation = new Animation(
           (double height) =>
           {
               if(height >= 0)
               {
                   EntryRow.Height = height;
                   GridEntry.HeightRequest = height;
               }
           }, start, finish, Easing.Linear);

            // The icons are shown before the row starts growing so they appear as the space opens
            // up.
            PictureIcons.IsVisible = true;
            // Runs at a 16 ms frame rate for 250 ms; nothing happens when it finishes.
            animation.Commit(this, "the animation", 16, 250, null, (double number, bool sucess) =>
            {
            });
            // Called right away, while the row is still growing, with animation turned on.
            scrollToBottom(true);
        }

        /// <summary>
        /// Shrinks the row; the icons and thumbnails stay until the animation ends so they do not
        /// vanish from a row that is still tall.
        /// </summary>
        private void HideAttachmentsLayout(int start , int finish) {
            Animation animation = new Animation(
            (double height) =>
            {
                if (height >= 0)
                {
                    EntryRow.Height = height;
                    GridEntry.HeightRequest = height;
                }
            }, start, finish, Easing.Linear);

            // When the animation ends the panel is hidden and every thumbnail is removed from the
            // strip; the attachments list is not touched here.
            animation.Commit(this, "the animation", 16, 250, null, (double number, bool success) =>
            {
                PictureIcons.IsVisible = false;
                ImagePreviews.Children.Clear();

            });
        }

        /// <summary>
        /// Fades the full-size preview in over 250 ms. Opacity is set to 0 before IsVisible so the
        /// overlay does not flash at full strength.
        /// </summary>
        private void showImagePreview()
        {
            FullSizePreview.Opacity = 0;
            FullSizePreview.IsVisible = true;

            Animation animation = new Animation(
            (double opacity) =>
            {
                if (opacity >= 0)
                {
                    FullSizePreview.Opacity = opacity;
                }
            }, 0, 1, Easing.Linear);

            animation.Commit(this, "the animation", 16, 250);
        }

        /// <summary>
        /// Fades the preview out over 250 ms and only then hides it, releases the image and clears
        /// the flag that blocks scrolling on rotation.
        /// </summary>
        private void hideImagePreview()
        {
            Animation animation = new Animation(
            (double opacity) =>
            {
                if (opacity >= 0)
                {
                    FullSizePreview.Opacity = opacity;
                }
            }, 1, 0, Easing.Linear);

            // Until this callback runs, attachmentPreview stays true, so rotating during the fade
            // does not scroll.
            animation.Commit(this, "the animation", 16, 250, null, (double d, bool b) =>
            {
                FullSizePreview.IsVisible = false;
                FullSizeImage.Source = null;
                attachmentPreview = false;
            });
        }

        /// <summary>
        /// Controls created by InitializeComponent; EntryRow is also resized by the attachment
        /// animations.
        /// </summary>
        private RowDefinition EntryRow;
        private ReverseListView ListMessages;
        private StackLayout GridEntry;
        private EntryWithKeyboardControl EntryMessage;
        private ThemeImage ImageSend;
        private Xamarin.Forms.ActivityIndicator SendIndicator;
        private StackLayout PictureIcons;
        private ThemeImage CameraImage;
        private ThemeImage PhotoImage;
        private StackLayout ImagePreviews;
        private StackLayout FullSizePreview;
        private CachedImage FullSizeImage;
        private LinkAccountDialog LinkAccountDialog;
        private GalleryView Gallery;
        private ActivityIndicatorOverlay ActivityIndicator;

        /// <summary>
        /// Builds the page in code. Resources are added before the template selector reads them,
        /// and GridMain children are added in stacking order, so the preview, link dialog, gallery
        /// and loading overlay each sit above what comes before.
        /// </summary>
        private void InitializeComponent()
        {
            this.Resources = new ResourceDictionary();
            this.Resources.Add("MessageColor", new ChatMessageBackgroundColor());
            this.Resources.Add("MessagePadding", new ChatMessagePadding());
            this.Resources.Add("messageNotMeWithImage", new DataTemplate(CreateMessageNotMeWithImageCell));
            this.Resources.Add("messageNotMeWithText", new DataTemplate(CreateMessageNotMeWithTextCell));
            this.Resources.Add("messageIsMeWithImage", new DataTemplate(CreateMessageIsMeWithImageCell));
            this.Resources.Add("messageIsMeWithText", new DataTemplate(CreateMessageIsMeWithTextCell));

            // Setup our datatemplates
            ChatDataTemplateSelector SelectorTemplate = new ChatDataTemplateSelector();
            SelectorTemplate.MessageIsMeWithImageTemplate = (DataTemplate)this.Resources["messageIsMeWithImage"];
            SelectorTemplate.MessageIsMeWithTextTemplate = (DataTemplate)this.Resources["messageIsMeWithText"];
            SelectorTemplate.MessageNotMeWithImageTemplate = (DataTemplate)this.Resources["messageNotMeWithImage"];
            SelectorTemplate.MessageNotMeWithTextTemplate = (DataTemplate)this.Resources["messageNotMeWithText"];
            this.Resources.Add("chatDataTemplateSelector", SelectorTemplate);

            // background color of current page
            this.BackgroundColor = Color.FromHex("#F4F5F7");

            // set orientation
            var TitleViewLayout = new StackLayout();
            TitleViewLayout.Orientation = StackOrientation.Horizontal;
            TitleViewLayout.VerticalOptions = LayoutOptions.Center;
            TitleViewLayout.HorizontalOptions = LayoutOptions.Start;
            TitleViewLayout.Spacing = 8;

            // Profile picture and initials
            var TitleViewProfilePicture = new ProfileImage();
            TitleViewProfilePicture.Radius = 25;
            TitleViewProfilePicture.SetBinding(ProfileImage.ProfilePictureProperty, new Binding("PageTitleProfile"));
            TitleViewProfilePicture.SetBinding(ProfileImage.InitialsTextProperty, new Binding("PageTitleInitials"));
            TitleViewLayout.Children.Add(TitleViewProfilePicture);

            // title bar which displays the users profile name
            var label = new Label() { FontSize = (Device.RuntimePlatform == Device.iOS) ? 16 : 18 };
            label.SetBinding(Label.TextProperty, new Binding("PageTitle"));
            label.FontAttributes = FontAttributes.Bold;
            label.SetBinding(Label.TextColorProperty, new Binding("PageTitleColor"));
            label.VerticalTextAlignment = TextAlignment.Center;
            label.HorizontalOptions = LayoutOptions.Start;
            TitleViewLayout.Children.Add(label);
            NavigationPage.SetTitleView(this, TitleViewLayout);

            var GridMain = new Grid();
            GridMain.Padding = new Thickness(0);

            var GridContent = new Grid();
            GridContent.HorizontalOptions = LayoutOptions.FillAndExpand;
            GridContent.VerticalOptions = LayoutOptions.FillAndExpand;
            GridContent.Padding = new Thickness(0,0,0,0);            
            GridContent.RowSpacing = 0;

            GridContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            EntryRow = new RowDefinition();
            EntryRow.Height = (Device.RuntimePlatform == Device.iOS) ? new GridLength(45) : new GridLength(55);
            GridContent.RowDefinitions.Add(EntryRow);

            ListMessages = new ReverseListView(ListViewCachingStrategy.RetainElement);
            ListMessages.VerticalOptions = LayoutOptions.FillAndExpand;
            ListMessages.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("Messages"));
            ListMessages.ItemSelected += OnMessageSelected;
            ListMessages.HasUnevenRows = true;
            ListMessages.SeparatorVisibility = SeparatorVisibility.None;
            ListMessages.BackgroundColor = Color.Transparent;
            ListMessages.ItemTemplate =(DataTemplate)Resources["chatDataTemplateSelector"];
            Grid.SetRow(ListMessages, 0);
            GridContent.Children.Add(ListMessages);
            
            GridEntry = new StackLayout();
            GridEntry.Orientation = StackOrientation.Vertical;
            GridEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            GridEntry.VerticalOptions = LayoutOptions.EndAndExpand;
            GridEntry.BackgroundColor = Color.White;
            GridEntry.Padding = new Thickness(8, 12, 8, 8);
            Grid.SetRow(GridEntry, 1);

            var AttachButtonContainer = new StackLayout();
            AttachButtonContainer.Orientation = StackOrientation.Horizontal;
            AttachButtonContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
            AttachButtonContainer.VerticalOptions = LayoutOptions.StartAndExpand;

            var ImageAttach = new ThemeImage();
            ImageAttach.Source = "ic_attach_file_black_24dp";         
            var GestureAttach = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            GestureAttach.Tapped+=OnAttachmentTapped;
            ImageAttach.GestureRecognizers.Add(GestureAttach);
            AttachButtonContainer.Children.Add(ImageAttach);

            EntryMessage = new EntryWithKeyboardControl();
            EntryMessage.HorizontalOptions = LayoutOptions.FillAndExpand;

            //placeholder text for chat entry field
            const string message = "ChatPlaceholder";
            EntryMessage.Placeholder = (string)new TranslateExtension { Text = message }.ProvideValue(null);
            EntryMessage.Effects.Add(new EntryStyleEffect());
            AttachButtonContainer.Children.Add(EntryMessage);

            ImageSend = new ThemeImage();
            ImageSend.Source = "ic_send_black_24dp";
            ImageSend.Opacity = 0.2;
            ImageSend.HorizontalOptions = LayoutOptions.End;
            var GestureSend = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            GestureSend.Tapped += OnSendTapped;
            ImageSend.GestureRecognizers.Add(GestureSend);
            AttachButtonContainer.Children.Add(ImageSend);

            SendIndicator = new Xamarin.Forms.ActivityIndicator();
            SendIndicator.HorizontalOptions = LayoutOptions.End;
            SendIndicator.Color = (Color)Application.Current .Resources["PrimaryColor"];
            SendIndicator.IsRunning = true;
            SendIndicator.IsVisible = false;
            AttachButtonContainer.Children.Add(SendIndicator);

            GridEntry.Children.Add(AttachButtonContainer);

            PictureIcons = new StackLayout();
            PictureIcons.Orientation = StackOrientation.Horizontal;
            PictureIcons.Spacing = 0;
            PictureIcons.Padding = new Thickness(0);
            PictureIcons.HorizontalOptions = LayoutOptions.Start;
            PictureIcons.VerticalOptions = LayoutOptions.StartAndExpand;
            PictureIcons.IsVisible = false;

            var CameraImageContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Spacing = 16
            };

            CameraImage = new ThemeImage()
            {
                Source = "ic_photo_camera_black_36dp",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(CameraImage, 0);

            var gestureOpenCamera = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            gestureOpenCamera.Tapped += OnTakePhotoTapped;
            CameraImage.GestureRecognizers.Add(gestureOpenCamera);
            CameraImageContainer.Children.Add(CameraImage);

            PhotoImage = new ThemeImage()
            {
                Source= "ic_photo_black_36dp",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(PhotoImage, 1);
            var gestureiInsertPhoto = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            gestureiInsertPhoto.Tapped += OnInsertPhotoTapped;
            PhotoImage.GestureRecognizers.Add (gestureiInsertPhoto);
            CameraImageContainer.Children.Add(PhotoImage);

            PictureIcons.Children.Add(CameraImageContainer);

            var ScrollViewImages = new ScrollView();
            ScrollViewImages.Orientation = ScrollOrientation.Horizontal;            
            ScrollViewImages.HorizontalOptions = LayoutOptions.StartAndExpand;
            ScrollViewImages.VerticalOptions = LayoutOptions.FillAndExpand;
            ImagePreviews = new StackLayout();
            ImagePreviews.VerticalOptions = LayoutOptions.FillAndExpand;
            ImagePreviews.Orientation = StackOrientation.Horizontal;
            ImagePreviews.Padding = new Thickness(8);
            ImagePreviews.Spacing = 8;
            ScrollViewImages.Content = ImagePreviews;
            PictureIcons.Children.Add(ScrollViewImages);

            GridEntry.Children.Add(PictureIcons);
            GridContent.Children.Add(GridEntry);

            //divider line
            var boxView = new BoxView();
            boxView.HorizontalOptions = LayoutOptions.FillAndExpand;
            boxView.VerticalOptions = LayoutOptions.Start;
            boxView.HeightRequest = 1;
            boxView.Color = new Color (0, 0, 0, 1);
            boxView.Opacity = 0.1;
            Grid.SetRow(boxView, 1);
            GridContent.Children.Add(boxView);
            GridMain.Children.Add(GridContent);

            FullSizePreview = new StackLayout();
            FullSizePreview.BackgroundColor = Color.Black;
            FullSizePreview.HorizontalOptions = LayoutOptions.FillAndExpand;
            FullSizePreview.VerticalOptions = LayoutOptions.FillAndExpand;
            FullSizePreview.Padding = new Thickness(8);
            FullSizePreview.IsVisible = false;
            FullSizePreview.Opacity = 0;

            var GestureFullSize = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            GestureFullSize.Tapped += OnFullSizePreviewTapped;
            FullSizePreview.GestureRecognizers.Add(GestureFullSize);

            FullSizeImage = new CachedImage();
            FullSizeImage.DownsampleToViewSize = true;
            FullSizeImage.BitmapOptimizations = false;
            FullSizeImage.HorizontalOptions = LayoutOptions.FillAndExpand;
            FullSizeImage.VerticalOptions = LayoutOptions.FillAndExpand;
            FullSizeImage.Aspect = Aspect.AspectFit;

            FullSizePreview.Children.Add(FullSizeImage);
            GridMain.Children.Add(FullSizePreview);

            LinkAccountDialog = new LinkAccountDialog();
            LinkAccountDialog.IsVisible = false;
            GridMain.Children.Add(LinkAccountDialog);

            Gallery = new GalleryView();
            Gallery.IsVisible = false;
            GridMain.Children.Add(Gallery);

            ActivityIndicator = new ActivityIndicatorOverlay();
            ActivityIndicator.StyleId = "ActivityIndicator";
            ActivityIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
            GridMain.Children.Add(ActivityIndicator);

            this.Content = GridMain;
        }

        /// <summary>
        /// Builds the cell for an image from another user: an optional sender name, a rounded image
        /// sized by idiom, and an optional timestamp.
        /// </summary>
        ViewCell CreateMessageNotMeWithImageCell()
        {
            ViewCell cell = new ViewCell();

            // Indexing Resources directly throws if the key is missing, whereas FindConverter
            // returns null in that case.
            var messagePaddingRes = (IValueConverter)Resources["MessagePadding"];

            StackLayout topSl = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Row padding comes from the IsMe flag through the padding converter.
            topSl.SetBinding(StackLayout.PaddingProperty, new Binding
            {
                Path = "IsMe",
                Converter = messagePaddingRes
            });
            StackLayout vrtSl = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Orientation = StackOrientation.Vertical
            };
            StackLayout secondSl = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
            };
            // The sender name row is shown only when the message's ShowProfileName is true.
            secondSl.SetBinding(StackLayout.IsVisibleProperty, new Binding
            {
                Path = "ShowProfileName"
            });
            Label userName = new Label();
            userName.SetBinding(Label.TextProperty, new Binding("SenderName"));
            userName.FontSize = 14;
            userName.HorizontalTextAlignment = TextAlignment.Start;
            secondSl.Children.Add(userName);
            vrtSl.Children.Add(secondSl);

            StackLayout attachedImgSl = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0)
            };
            var attachedImg = new FFImageLoading.Forms.CachedImage
            {
                DownsampleToViewSize = true,
                LoadingPlaceholder =
                    (ImageSource)new ImageSourceConverter()
                        .ConvertFromInvariantString("ic_placeholder_gray_48dp")
            };

            attachedImg.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("FileUrl"));
            attachedImg.Aspect = Aspect.AspectFill;
            // Image width and height both come from GetImageSize; on idioms other than phone and
            // tablet this is -1, the unset default.
            attachedImg.HeightRequest = GetImageSize();
            attachedImg.WidthRequest = GetImageSize();
            attachedImg.Transformations.Add(new RoundedTransformation());

            var tap = new TapGestureRecognizer();
            tap.Tapped += OnImagePreviewTapped;
            // Binding to "." passes the whole message as the tap parameter, which is what
            // OnImagePreviewTapped reads.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding
            {
                Path = "."
            });
            tap.NumberOfTapsRequired = 1;
            attachedImg.GestureRecognizers.Add(tap);

            attachedImgSl.Children.Add(attachedImg);
            vrtSl.Children.Add(attachedImgSl);
            StackLayout timeSl = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 8)
            };
            timeSl.SetBinding(StackLayout.IsVisibleProperty, new Binding("ShowTimestamp"));
            Label time = new Label();
            time.SetBinding(Label.TextProperty, new Binding("Timestamp"));
            time.FontSize = 14;
            time.HorizontalTextAlignment = TextAlignment.Start;
            timeSl.Children.Add(time);

            vrtSl.Children.Add(timeSl);
            topSl.Children.Add(vrtSl);
            cell.View = topSl;
            return cell;
        }


		/// <summary>
		/// Builds the cell for a text message from another user: an optional sender name, a
		/// coloured bubble with link-aware text, and an optional timestamp.
		/// </summary>
		ViewCell CreateMessageNotMeWithTextCell() {
			{
				var senderLabel = new Label {
					FontSize = 14,
					HorizontalTextAlignment = TextAlignment.Start
				};
				senderLabel.SetBinding(Label.TextProperty, "SenderName");

				var senderLayout = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0)
				};
				senderLayout.SetBinding(IsVisibleProperty, "ShowProfileName");
				senderLayout.Children.Add(senderLabel);

				var messageLabel = new LabelWithLinks {
					TextColor = Color.Black,
					FontSize = 16,
					HorizontalOptions = LayoutOptions.Fill,
					HorizontalTextAlignment = TextAlignment.Start
				};
				messageLabel.SetBinding(Label.TextProperty, "Text");

				var messageFrame = new Frame {
					HorizontalOptions = LayoutOptions.Fill,
					HasShadow = false,
					OutlineColor = Color.Transparent,
					Padding = new Thickness(16, 8, 16, 8),
					Content = messageLabel
				};
				// The bubble colour comes from IsMe through the MessageColor converter; if the key
				// is missing the converter is null and the raw value is bound.
				messageFrame.SetBinding(BackgroundColorProperty,
					new Binding("IsMe", converter: FindConverter("MessageColor")));

				var timestampLabel = new Label {
					FontSize = 14,
					HorizontalTextAlignment = TextAlignment.Start
				};
				timestampLabel.SetBinding(Label.TextProperty, "Timestamp");

				var timestampLayout = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0, 0, 0, 8)
				};
				timestampLayout.SetBinding(IsVisibleProperty, "ShowTimestamp");
				timestampLayout.Children.Add(timestampLabel);

				var messageLayout = new StackLayout {
					VerticalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0),
					Orientation = StackOrientation.Vertical
				};
				messageLayout.Children.Add(senderLayout);
				messageLayout.Children.Add(messageFrame);
				messageLayout.Children.Add(timestampLayout);

				var rowLayout = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// Row padding also depends on IsMe, using the same converter as the image cell.
				rowLayout.SetBinding(Xamarin.Forms.Layout.PaddingProperty,
					new Binding("IsMe", converter: FindConverter("MessagePadding")));
				rowLayout.Children.Add(messageLayout);

				return new ViewCell { View = rowLayout };
			}
		}

		/// <summary>
		/// Looks up a converter in the page resources first, then in the application resources. A
		/// missing key or a value that is not an IValueConverter gives null.
		/// </summary>
		IValueConverter FindConverter(string key) {
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value as IValueConverter;
			// The out variable declared in the first lookup is reused here for the
			// application-level lookup.
			if (Application.Current?.Resources != null
				&& Application.Current.Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			return null;
		}

        /// <summary>
        /// Builds the cell for the user's own image: a right-aligned rounded image that opens full
        /// size when tapped, followed by an optional timestamp.
        /// </summary>
        private ViewCell CreateMessageIsMeWithImageCell()
        {
            {
                var image = new CachedImage
                {
                    DownsampleToViewSize = true,
                    LoadingPlaceholder = ImageSource.FromFile("ic_placeholder_gray_48dp"),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = GetImageSize(),
                    WidthRequest = GetImageSize()
                };
                image.SetBinding(CachedImage.SourceProperty, "FileUrl");
                image.Transformations.Add(new RoundedTransformation());

                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.Tapped += OnImagePreviewTapped;
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                image.GestureRecognizers.Add(tap);

                var imageLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(0)
                };
                imageLayout.Children.Add(image);

                var timestampLabel = new Label
                {
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.End
                };
                timestampLabel.SetBinding(Label.TextProperty, "Timestamp");

                var timestampLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Padding = new Thickness(0, 0, 0, 8)
                };
                timestampLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowTimestamp");
                timestampLayout.Children.Add(timestampLabel);

                var messageLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(0)
                };
                messageLayout.Children.Add(imageLayout);
                messageLayout.Children.Add(timestampLayout);

                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                rowLayout.SetBinding(Xamarin.Forms.Layout.PaddingProperty,
                    new Binding("IsMe", converter: FindConverter("MessagePadding")));
                // The whole row is visible only when IsMe is true, so a message that is not the
                // user's own renders as a hidden row in this template.
                rowLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMe");
                rowLayout.Children.Add(messageLayout);

                return new ViewCell { View = rowLayout };
            }
        }

        /// <summary>
        /// Thumbnail size by device idiom: phone 150, tablet 200.
        /// </summary>
        private static double GetImageSize()
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return 150;
                case TargetIdiom.Tablet:
                    return 200;
                default:
                    // -1 is the Xamarin.Forms default for WidthRequest and HeightRequest, so other
                    // idioms leave the image at its natural size.
                    return -1;
            }
        }

        /// <summary>
        /// Builds the cell for the user's own text message: a right-aligned bubble with white
        /// link-aware text and an optional timestamp beneath it.
        /// </summary>
        private ViewCell CreateMessageIsMeWithTextCell()
        {
            var messageLabel = new LabelWithLinks
            {
                TextColor = Color.White,
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            messageLabel.SetBinding(Label.TextProperty, "Text");

            var messageContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 1, 0, 1)
            };
            messageContent.Children.Add(messageLabel);

            var messageFrame = new Frame
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HasShadow = false,
                OutlineColor = Color.Transparent,
                Padding = new Thickness(8),
                Margin = new Thickness(0),
                Content = messageContent
            };
            messageFrame.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("IsMe", converter: FindConverter("MessageColor")));

            var timestampLabel = new Label
            {
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.End
            };
            timestampLabel.SetBinding(Label.TextProperty, "Timestamp");

            var timestampLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, 0, 0, 8)
            };
            timestampLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowTimestamp");
            timestampLayout.Children.Add(timestampLabel);

            var bubbleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0)
            };
            bubbleLayout.Children.Add(messageFrame);
            bubbleLayout.Children.Add(timestampLayout);

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            rowLayout.SetBinding(Xamarin.Forms.Layout.PaddingProperty,
                new Binding("IsMe", converter: FindConverter("MessagePadding")));
            // As in the own-image cell, the row is shown only when IsMe is true.
            rowLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMe");
            rowLayout.Children.Add(bubbleLayout);

            return new ViewCell { View = rowLayout };
        }
    }
}
