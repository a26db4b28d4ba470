using System;
using Plugin.Media;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Com.BribeRa.VideoChat.Events;

using BribeRa.Mobile.Pages;
using Com.BribeRa.VideoChat.Helpers.UI;
using Com.BribeRa.VideoChat.ViewModels;
using Plugin.Messaging;
using Microsoft.AppCenter.Crashes;
using FFImageLoading.Transformations;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Controls;
using Com.BribeRa.VideoChat.Helpers;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class ChatPage : ViewDidLoadAwarePage
    {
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
            return true;
        }

        /// <summary>
        /// Indicates if there are photos tethered to a sending message.
        /// </summary>
        /// <returns><c>true</c>, if photos is present, <c>false</c> otherwise.</returns>
        private bool hasAttachments()
        {
            return attachments.Count > 0;
        }

        /// <summary>
        /// Determines whether text is present or a updated image is ready for sending.
        /// </summary>
        /// <returns><c>true</c> if this instance is ready for sending; otherwise, <c>false</c>.</returns>
        private bool validateForSend()
        {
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
            int initialHeight = 0;
            int finalHeight = 0;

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

            if (PictureIcons.IsVisible)
            {
                HideAttachmentsLayout(initialHeight , finalHeight);
            }
            else
            {
                ShowAttachmentsLayout(finalHeight , initialHeight);
            }
        }

        private void ShowAttachmentsLayout(int start , int finish) {

            Animation animation = new Animation(
           (double duration) =>
           {
               if(duration >= 0)
               {
                   EntryRow.Height = duration;
                   GridEntry.HeightRequest = duration;
               }
           }, start, finish, Easing.Linear);

            PictureIcons.IsVisible = true;
            animation.Commit(this, "the animation", 16, 250, null, (double number, bool sucess) =>
            {
            });
            scrollToBottom(true);
        }

        private void HideAttachmentsLayout(int start , int finish) {
            Animation animation = new Animation(
            (double duration) =>
            {
                if (duration >= 0)
                {
                    EntryRow.Height = duration;
                    GridEntry.HeightRequest = duration;
                }
            }, start, finish, Easing.Linear);

            animation.Commit(this, "the animation", 16, 250, null, (double number, bool success) =>
            {
                PictureIcons.IsVisible = false;
                ImagePreviews.Children.Clear();

            });
        }

        private void showImagePreview()
        {
            FullSizePreview.Opacity = 0;
            FullSizePreview.IsVisible = true;

            Animation animation = new Animation(
            (double duration) =>
            {
                if (duration >= 0)
                {
                    FullSizePreview.Opacity = duration;
                }
            }, 0, 1, Easing.Linear);

            animation.Commit(this, "the animation", 16, 250);
        }

        private void hideImagePreview()
        {
            Animation animation = new Animation(
            (double duration) =>
            {
                if (duration >= 0)
                {
                    FullSizePreview.Opacity = duration;
                }
            }, 1, 0, Easing.Linear);

            animation.Commit(this, "the animation", 16, 250, null, (double d, bool b) =>
            {
                FullSizePreview.IsVisible = false;
                FullSizeImage.Source = null;
                attachmentPreview = false;
            });
        }
    }
}
