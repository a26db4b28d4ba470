/*
 * Backs a page for searching users and managing the friend requests the current user has sent. A
 * search runs only when CurrentFilter has non-whitespace text. LoadUsers fetches the first page,
 * sorts it by display name and drops the current user, and LoadMoreUsers, bound through
 * LoadMoreUsersCommand, appends further pages using the shared Offset and Limit. Each full page
 * advances Offset by Limit, and a shorter page sets LimitReached. InviteUser and
 * DeleteFriendRequest post or delete requests and update UserList or SentFriendRequests on
 * success, while failures go to VideoChatApp.Error or UnhandledException instead of being thrown.
 */
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.SocketServer.Events;
using Com.BribeRa.VideoChat.Constants;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class AddFriendsPageViewModel : VideoChatWebServiceViewModel
    {
        private List<VideoChatUser> AllUsers = new List<VideoChatUser>();
        /// <summary>
        /// Page size is 20 on phones and 40 elsewhere. It is both the requested count and the test
        /// for whether another page may exist.
        /// </summary>
        private int Limit = Device.Idiom == TargetIdiom.Phone ? 20 : 40;
        /// <summary>
        /// Position of the next page to request. It is reset to 0 for a new search and advanced by
        /// Limit only after a full page.
        /// </summary>
        private int Offset;

        /// <summary>
        /// Replacing or editing this list does not notify the view. The methods that change it
        /// raise HasSentFriendRequests and SentFriendRequestCount themselves.
        /// </summary>
        public List<FriendRequest> SentFriendRequests = new List<FriendRequest>();
        private List<VideoChatUser> FilteredUsers = new List<VideoChatUser>();
        private ObservableRangeCollection<VideoChatUser> userList = new ObservableRangeCollection<VideoChatUser>();
        private string currentFilter;
        private bool limitReached;

        public ObservableRangeCollection<VideoChatUser> UserList
        {
            get => userList;
            set
            {
                userList = value;
                OnPropertyChanged(nameof(UserList));
            }
        }

        public bool HasSentFriendRequests => SentFriendRequests.Count > 0;

        public string SentFriendRequestCount => string.Format(AppResources.SentFriendRequests, SentFriendRequests.Count);

        public string CurrentFilter
        {
            get => currentFilter;
            set
            {
                // Clearing the filter resets Offset so paging restarts from 0. No PropertyChanged
                // is raised here, and no reload is started.
                currentFilter = value;
                if (string.IsNullOrWhiteSpace(currentFilter))
                {
                    Offset = 0;
                }
            }
        }

        public ICommand LoadMoreUsersCommand { get; set; }

        public bool LimitReached
        {
            get => limitReached;
            set
            {
                limitReached = value;
                OnPropertyChanged(nameof(LimitReached));
            }
        }

        public AddFriendsPageViewModel()
        {
            LoadMoreUsersCommand = new Command(async () => await LoadMoreUsers());
        }

        public async Task LoadFriendRequests()
        {
            try
            {
                ListResponse<FriendRequest> result = await GetList<FriendRequest>(WebServices.GetUserFriendRequests, "LoadFriendRequests");
                if (!result.IsError)
                {
                    // Only requests whose RequestorId equals Settings.UserId are kept, so requests
                    // received from others are dropped.
                    SentFriendRequests = result.Items.ToList().FindAll(x => x.RequestorId == Settings.UserId);
                }
                else
                {
                    VideoChatApp.Error(result.Message);
                }
                // These are raised on the error path too, so the view re-reads the unchanged list.
                OnPropertyChanged(nameof(HasSentFriendRequests));
                OnPropertyChanged(nameof(SentFriendRequestCount));
            }
            catch (Exception e)
            {
                VideoChatApp.UnhandledException(e);
            }
        }

        public async Task LoadUsers()
        {
            try
            {
                // An empty or whitespace filter clears the results without calling the web
                // service. LimitReached keeps its previous value.
                if (string.IsNullOrWhiteSpace(CurrentFilter))
                {
                    UserList = new ObservableRangeCollection<VideoChatUser>();
                    Offset = 0;

                    return;
                }

                Offset = 0;
                LimitReached = false;
                string url = string.Format(WebServices.GetUsers, Limit, Offset, CurrentFilter);
                ListResponse<VideoChatUser> result = await GetList<VideoChatUser>(url, "LoadUsers");
                if (!result.IsError)
                {
                    UserList = new ObservableRangeCollection<VideoChatUser>();
                    if (result.Items.Count > 0)
                    {
                        // The full-page check runs before the current user is removed, so dropping
                        // self cannot make a full page look short. For example, with Limit 20, a
                        // reply of 20 items moves Offset to 20, while 13 items set LimitReached.
                        List<VideoChatUser> filteredUsers = result.Items.OrderBy(x => x.DisplayName).ToList();
                        if (filteredUsers.Count == Limit)
                        {
                            Offset += Limit;
                        }
                        else
                        {
                            LimitReached = true;
                        }
                        VideoChatUser self = filteredUsers.Find(x => x.Id == Settings.UserId);
                        if (self != null)
                        {
                            filteredUsers.Remove(self);
                        }
                        // A new collection is assigned rather than the old one being filled, so
                        // the UserList setter raises PropertyChanged for the binding.
                        UserList = new ObservableRangeCollection<VideoChatUser>(filteredUsers);
                    }
                }
                else
                {
                    VideoChatApp.Error(result.Message);
                }
            }
            catch (Exception e)
            {
                VideoChatApp.UnhandledException(e);
            }
        }

        public async Task LoadMoreUsers()
        {
            try
            {
                string url = string.Format(WebServices.GetUsers, Limit, Offset, CurrentFilter);
                ListResponse<VideoChatUser> result = await GetList<VideoChatUser>(url, "LoadMoreUsers");
                if (!result.IsError)
                {
                    // This uses the same rule as LoadUsers. A full page moves Offset forward, and
                    // anything shorter marks the end of the results.
                    if (result.Items.Count == Limit)
                    {
                        Offset += Limit;
                    }
                    else
                    {
                        LimitReached = true;
                    }
                    // Later pages are appended in server order, without the sorting or
                    // self-removal that LoadUsers applies.
                    UserList.AddRange(result.Items, NotifyCollectionChangedAction.Add);
                }
                else
                {
                    VideoChatApp.Error(result.Message);
                }
            }
            catch (Exception e)
            {
                VideoChatApp.UnhandledException(e);
            }
        }

        public async Task<bool> InviteUser(VideoChatUser invitee)
        {
            try
            {
                bool success = true;
                // The request body carries a single form pair, requesteeId, taken from the
                // invitee's Id.
                KeyValuePair<string, string>[] data = new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("requesteeId", $"{invitee.Id}")
                };
                FriendRequest result = await Post<FriendRequest>(WebServices.PostUserFriendRequests, data, "InviteUser");
                if (result.IsError)
                {
                    VideoChatApp.Error(result.Message);
                    success = false;
                }
                else
                {
                    // On success, the invitee leaves the search results and a "send" socket event
                    // built from a FriendRequestEvent for that user is emitted.
                    UserList.Remove(invitee);
                    VideoChatApp.SocketServer.Emit("send", new FriendRequestEvent(invitee).ToJObject());
                }
                return success;
            }
            catch (Exception e)
            {
                VideoChatApp.UnhandledException(e);
            }
            // This is reached only after an exception has been reported.
            return false;
        }

        public async Task<bool> DeleteFriendRequest(int requestId)
        {
            try
            {
                bool success = true;
                // The reply is read as a WebServiceError, and its IsError flag alone decides
                // success.
                WebServiceError response = await Delete<WebServiceError>(string.Format(WebServices.DeleteUserFriendRequest, requestId), "DeleteFriendRequest");
                if (response.IsError)
                {
                    VideoChatApp.Error(response.Message);
                    success = false;
                }
                else
                {
                    // The local entry is removed only if one with this Id is held. The count
                    // properties are raised either way.
                    FriendRequest request = SentFriendRequests.Find(x => x.Id == requestId);
                    if (request != null)
                    {
                        SentFriendRequests.Remove(request);
                    }
                    OnPropertyChanged(nameof(HasSentFriendRequests));
                    OnPropertyChanged(nameof(SentFriendRequestCount));
                }
                return success;
            }
            catch (Exception e)
            {
                VideoChatApp.UnhandledException(e);
            }
            return false;
        }
    }
}
