/*
 * Holds the launch parameters for the main page: a room hash from a URL and a chat room id.
 * FindRoomFromUrl fetches the room for that hash, toggles IsLoading around the call and reports
 * failures to the user. The latest instance is exposed statically.
 */
using System.Net;
using System.Threading.Tasks;

using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Constants;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class MainPageViewModel : VideoChatWebServiceViewModel
    {
        /// <summary>
        /// Reassigned by each constructor call, so it refers to the most recently created instance.
        /// </summary>
        public static MainPageViewModel Current;

        public string VideoChatHash { get; set; }
        public string ChatRoomId { get; set; }
        public bool ShowFriendsPage { get; set; }

        public MainPageViewModel(string videoChatHash, string chatRoomId)
        {
            Current = this;

            VideoChatHash = videoChatHash;
            ChatRoomId = chatRoomId;
        }

        public async Task<VideoChatRoom> FindRoomFromUrl()
        {
            IsLoading = true;

            var url = string.Format(WebServices.GetRoom, VideoChatHash);
            var room = await Get<VideoChatRoom>(url, nameof(FindRoomFromUrl));

            // A null result and an error result both return null. Only a 403 code gets the
            // password-required error; any other failure shows the room-not-found message.
            if (room == null || room.IsError)
            {
                if (room != null && room.Code == (int)HttpStatusCode.Forbidden)
                {
                    VideoChatApp.Error(AppResources.RoomRequiresPassword);
                }
                else
                {
                    VideoChatApp.Message(AppResources.UrlLaunchRoomNotFound);
                }

                // IsLoading is reset on both the failure path and the success path.
                IsLoading = false;
                return null;
            }

            IsLoading = false;
            return room;
        }

        /// <summary>
        /// True only when the room hash is non-blank; LoadConversation does the same check for
        /// ChatRoomId.
        /// </summary>
        public bool LoadFromUrl() => !string.IsNullOrWhiteSpace(VideoChatHash);

        public bool LoadConversation() => !string.IsNullOrWhiteSpace(ChatRoomId);
    }
}
