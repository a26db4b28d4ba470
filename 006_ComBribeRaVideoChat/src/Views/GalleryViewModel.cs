/*
 * Fetches a chat room's attachments from a web service, keeps only the images, sorted newest
 * first, and exposes flags for the empty and non-empty states. IsLoading starts true and is set
 * false after each load, even a failed one, so neither flag is true before then. Reset returns to
 * that state. ChatRoomId must be set first because it is formatted into the request.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.ViewModels;
using Com.BribeRa.VideoChat.Constants;


namespace Com.BribeRa.VideoChat.Views
{
    public class GalleryViewModel : VideoChatWebServiceViewModel
    {
        public string ChatRoomId { get; set; }

        ObservableCollection<MessageAttachment> attachments;
        public ObservableCollection<MessageAttachment> Attachments {
            get => attachments;
            set {
                attachments = value;
                OnPropertyChanged ("Attachments");
            }
        }

        public bool EmptyList {
            // A null collection counts as empty.
            get => !IsLoading && (Attachments?.Count ?? 0) == 0;
        }

        public bool NotEmptyList {
            get => !IsLoading && !EmptyList;
        }

        public GalleryViewModel ()
        {
            IsLoading = true;
        }

        public void Reset ()
        {
            IsLoading = true;
            Attachments = null;
            // Both flags are computed, so their changes must be announced explicitly.
            OnPropertyChanged ("EmptyList");
            OnPropertyChanged ("NotEmptyList");
        }

        public async Task LoadAttachments ()
        {
            IsLoading = true;

            var response = await GetList<MessageAttachment> (string.Format(WebServices.GetChatRoomAttachments, ChatRoomId),
                              nameof (LoadAttachments));
            // On error Attachments keeps its previous value, so after Reset it stays null and
            // EmptyList becomes true.
            if (response.IsError) {
                VideoChatApp.Error (response.Message);
            } else {
                var imagesOnly = new System.Collections.Generic.List<MessageAttachment> ();
                foreach (var item in response.Items) {
                    if (item.IsImage) {
                        imagesOnly.Add (item);
                    }
                }
                // Images dated day 1 and day 3 end up as day 3, then day 1.
                Attachments = new ObservableCollection<MessageAttachment> (imagesOnly.OrderByDescending (x => x.CreateDate));
            }
            IsLoading = false;

            OnPropertyChanged ("EmptyList");
            OnPropertyChanged ("NotEmptyList");
        }
    }
}
