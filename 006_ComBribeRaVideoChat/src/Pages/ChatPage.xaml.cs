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
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class ChatPage : ViewDidLoadAwarePage
    {
        private ChatPageViewModel ViewModel;
        private bool attachmentPreview = false;
        private List<string> attachments = new List<string> ();
        private string direction;
        private int PreviousItemId = -1;

        public ChatPage (UserFriend friend)
        {
            InitializeComponent ();
            AnalyticsHelper.SetScreenName (GetType ().Name, GetType ()?.ToString () + ".cs");
            AnalyticsHelper.JustLog ("ChatPageInitializing");

            setPlatformSpecifics ();

            ViewModel = ChatRoomsPageViewModel.ChatViewModel;
            ViewModel.ConversationCreated += () =>
            {
                BindingContext = ViewModel;
                init ();
            };
            ViewModel.ChatWithContact (friend);

            BindingContext = ViewModel;

            AnalyticsHelper.JustLog ("ChatPageInitialized");
        }

        public ChatPage (ChatRoom chatRoom)
        {
            InitializeComponent ();
            AnalyticsHelper.SetScreenName (GetType ().Name, GetType ()?.ToString () + ".cs");
            AnalyticsHelper.JustLog ("ChatPageInitializing");

            setPlatformSpecifics ();

            ViewModel = ChatRoomsPageViewModel.ChatViewModel;
            ViewModel.ChatWithGroup (chatRoom);

            BindingContext = ViewModel;

            init ();
            AnalyticsHelper.JustLog ("ChatPageInitialized");
        }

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

        private void setPlatformSpecifics()
        {
            On<iOS> ().SetLargeTitleDisplay (LargeTitleDisplayMode.Never);
            On<iOS> ().SetUseSafeArea (true);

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

            Gallery.GalleryClosed += (sender, e) =>
            {
                setupToolbarItems ();
            };
        }

        protected override void OnAppearing ()
        {
            base.OnAppearing ();
            ViewModel.ChatShowing = true;
            ViewModel.UpdatePageTitle ();
            MessagingCenter.Subscribe<ChatRoomsPageViewModel, string> (this, "remove.from.chatroom", removeFromChatRoom);
            MessagingCenter.Subscribe<ChatRoomsPageViewModel, string> (this, "chatroom.deleted", chatRoomDeleted);
            MessagingCenter.Subscribe<ChatRoomsPageViewModel, string> (this, "chatroom.participants.update", chatRoomParticipantsUpdated);

            scrollToBottom ();
            ViewModel.UsingPhotoPicker = false;

            ViewModel.UnsubscribeFromFcm ();
        }

        protected override void OnDisappearing ()
        {
            base.OnDisappearing ();
            ViewModel.ChatShowing = false;
            MessagingCenter.Unsubscribe<ChatRoomsPageViewModel, string> (this, "remove.from.chatroom");
            MessagingCenter.Unsubscribe<ChatRoomsPageViewModel, string> (this, "chatroom.deleted");
            MessagingCenter.Unsubscribe<ChatRoomsPageViewModel, string> (this, "chatroom.participants.update");
        }

        protected override bool OnBackButtonPressed ()
        {
            if (FullSizePreview.IsVisible)
            {
                hideImagePreview ();
                return true;
            }
            else
            {
                ViewModel.SubscribeToFcm ();
                return base.OnBackButtonPressed ();
            }
        }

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

        private void init ()
        {
            ViewDidLoadCalled += (object sender, EventArgs e) =>
            {
                ListMessages.PrescrollContent ();
            };

            EntryMessage.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                bool enabled = e.NewTextValue.Length > 0 || hasAttachments ();
                ImageSend.Opacity = enabled ? 1.0 : 0.2;
            };

            ViewModel.Messages.CollectionChanged += (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
            {
                Device.BeginInvokeOnMainThread (() =>
                {
                    if (ViewModel.Messages.Count > 0 &&
                        System.Collections.Specialized.NotifyCollectionChangedAction.Add.Equals (e.Action))
                    {
                        ViewModel.Database.ClearNewMessage (ViewModel.ChatRoom.Id);

                        if (Device.RuntimePlatform.Equals ("iOS"))
                        {
                            ListMessages.ScrollTo (ViewModel.GetLastMessage (), ScrollToPosition.End, false);
                        }
                    }
                });
            };

            EntryMessage.Completed += (object sender, EventArgs e) =>
            {
                OnSendTapped (EntryMessage, new EventArgs ());
                EntryMessage.Focus ();
            };

            setupToolbarItems ();

            NavigationPage.SetBackButtonTitle (this, "");

            ViewModel.LeaveChat += (string message) =>
            {
                Device.BeginInvokeOnMainThread (async () =>
                {
                    await DisplayAlert (null, message, AppResources.Ok);
                    await Navigation.PopAsync ();
                });
            };
        }

        private void setupToolbarItems()
        {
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

            if ("Android".Equals (Device.RuntimePlatform))
            {
                if (TargetIdiom.Phone.Equals (Device.Idiom) &&
                    !ViewModel.GroupChat)
                {
                    ToolbarItems.Add (new ToolbarItem (AppResources.NewVideoChat, "ic_call_white_24dp", OnNewAudioCall, ToolbarItemOrder.Primary));
                    ToolbarItems.Add (new ToolbarItem (AppResources.NewVideoChat, "ic_videocam_white_24dp", OnNewVideoCall, ToolbarItemOrder.Primary));
                }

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

                ToolbarItems.Add (new ToolbarItem (AppResources.ViewGallery, "", showGallery, ToolbarItemOrder.Secondary));

                if (ViewModel.CanLeave)
                {
                    ToolbarItems.Add (new ToolbarItem (AppResources.Leave, "", confirmLeaveGroupChat, ToolbarItemOrder.Secondary));
                }
            }
            else
            {
                ToolbarItems.Add (new ToolbarItem ("", "ic_more_vert_white_24dp", showIosGroupChatOverflowMenu, ToolbarItemOrder.Primary));
            }
        }

        private async void OnNewVideoCall()
        {
            var action = new Action (async () =>
            {
                AnalyticsHelper.Track ("DirectVideoCallFromChat");
                await ViewModel.CreateDirectVideoChat (false);
            });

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

        private async void OnNewAudioCall()
        {
            var action = new Action (async () =>
            {
                AnalyticsHelper.Track ("DirectAudioChatFromChat");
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

        private void scrollDirectionHandler (object sender, ItemVisibilityEventArgs e)
        {
            var items = ListMessages.ItemsSource as System.Collections.IList;
            if (items.IndexOf (e.Item) > PreviousItemId)
            {
                direction = "Up";
            }
            else
            {
                direction = "Down";
            }

            PreviousItemId = items.IndexOf (e.Item);
        }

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

            string action = null;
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
            Navigation.PushAsync (new ChatAddPeoplePage (ViewModel.ChatRoom));
        }

        private async void archiveChat()
        {
            await ViewModel.ArchiveConversation ();
            Navigation.PopAsync ();
        }

        private void showGroupChatInfo()
        {
            Navigation.PushAsync (new GroupInfoPage (this.ViewModel.ChatRoom));
        }

        private void showGallery()
        {
            Gallery.ChatRoomId = this.ViewModel.ChatRoom.Id;
            Gallery.ShowGallery ();
            ToolbarItems.Clear ();
        }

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

        private void OnMessageSelected (object sender, EventArgs args)
        {
            ListMessages.SelectedItem = null;
        }

        private async void OnSendTapped (object sender, EventArgs args)
        {
            if (!string.IsNullOrWhiteSpace (EntryMessage.Text) || hasAttachments ())
            {
                if (hasAttachments ())
                {
                    AnalyticsHelper.Track ("AttachmentSent");
                    OnAttachmentTapped (null, null);
                    SendIndicator.IsVisible = true;
                    ImageSend.IsVisible = false;
                }

                string message = EntryMessage.Text;
                EntryMessage.Text = "";
                await ViewModel.SendMessage (message, attachments);

                SendIndicator.IsVisible = false;
                ImageSend.IsVisible = true;
            }
        }

        private void OnAttachmentTapped (object sender, EventArgs args)
        {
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

        private async void OnInsertPhotoTapped (object sender, EventArgs args)
        {
            try
            {
                if (allowMorePhotos ())
                {
                    var photoPicker = CrossMedia.Current;

                    if (await photoPicker.Initialize() && photoPicker.IsPickPhotoSupported)
                    {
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

        private void AddImagePreview (string source)
        {
            var filePreview = new ChatImagePreview ();
            filePreview.FileLocation = source;
            attachments.Add (source);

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
            ImagePreviews.Children.Insert (0, filePreview);
        }

        private async Task removeImagePreview (ChatImagePreview preview)
        {
            attachments.Remove (preview.FileLocation);

            preview.ScaleTo (0);
            await preview.FadeTo (0.0);

            Animation animation = new Animation (delegate (double duration) {
                if (duration >= 0)
                {
                    preview.WidthRequest = duration;
                }
            }, preview.Width, 1);

            animation.Commit (this, "the animation", length: 250, finished: (number, success) =>
            {
                ImagePreviews.Children.Remove (preview);
                validateForSend ();
            });
        }

        private void OnImagePreviewTapped (object sender, EventArgs args)
        {
            attachmentPreview = true;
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

        private async void scrollToBottom(bool animate = false)
        {
            if ("iOS".Equals (Xamarin.Forms.Device.RuntimePlatform))
            {
                await Task.Delay (250);
                var last = ViewModel.GetLastMessage ();
                if (last != null)
                {
                    ListMessages.ScrollTo (last, ScrollToPosition.End, animate: animate);
                }
            }
        }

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
    }
}
