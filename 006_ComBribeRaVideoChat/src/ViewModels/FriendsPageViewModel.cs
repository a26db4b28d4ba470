/*
 * Keeps a friends screen's data: friends come from the local database, are refreshed from the web
 * service, filtered by a search text and an online-only switch, then grouped into Friends for
 * binding. Pending friend requests are loaded, accepted or deleted, and each change re-raises the
 * request count properties. Rooms are created or joined through the web service, and the outcome
 * is reported through the VideoChat events or an app error. A socket handler registered in the
 * constructor updates online status and passes incoming friend requests and calls to the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.SocketServer.Events;
using Com.BribeRa.VideoChat.Constants;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class FriendsPageViewModel : VideoChatWebServiceViewModel
    {   
        /// <summary>
        /// Holds only requests addressed to the current user; LoadFriendRequests replaces the whole
        /// list, while accept and delete remove single entries.
        /// </summary>
        public List<FriendRequest> PendingFriendRequests = new List<FriendRequest>();
   
        public string RoomName { get; set; }
        public string RoomPassword { get; set; }
        /// <summary>
        /// A password made only of whitespace counts as no password, so the room is treated as
        /// public.
        /// </summary>
        public bool IsPrivateRoom => !string.IsNullOrWhiteSpace(RoomPassword);
        public bool AudioOnly
        {
            get => audioOnly;
            set
            {
                audioOnly = value;
                OnPropertyChanged("AudioOnly");
            }
        }
        
        public List<Models.Core.Grouping<string, UserFriend>> Friends
        {
            get => friendsByName;
            set
            {
                friendsByName = value;
                OnPropertyChanged("Friends");
            }
        }
       
        /// <summary>
        /// Changing this re-runs FilterFriends at once, so the grouped list follows the switch
        /// without another call.
        /// </summary>
        public bool OnlineContactsOnly
        {
            get => onlineContactsOnly;
            set
            {
                onlineContactsOnly = value;
                OnPropertyChanged("OnlineContactsOnly");
                FilterFriends();
            }
        }

        /// <summary>
        /// Unlike OnlineContactsOnly, setting this does not refilter; callers must call
        /// FilterFriends afterwards.
        /// </summary>
        public string CurrentFilter
        {
            get => currentFilter;
            set => currentFilter = value;
        }
        
        
        public event EventHandler VideoChatStarting;
        public event EventHandler VideoChatRoomExists;
        public event EventHandler VideoChatRoomNotFound;
        public event EventHandler FriendRequestReceived;
        
        public bool HasPendingFriendRequests => PendingFriendRequests.Count > 0;
        /// <summary>
        /// Fills the localized format string with the current count, so it must be notified again
        /// whenever PendingFriendRequests changes.
        /// </summary>
        public string PendingFriendRequestCount => string.Format(AppResources.PendingFriendRequests, PendingFriendRequests.Count);
        
        
        /// <summary>
        /// Reused buffer that FilterFriends clears and refills; sortFriends reads it to build
        /// Friends.
        /// </summary>
        List<UserFriend> filteredFriends = new List<UserFriend>();

        string currentFilter = "";
        bool audioOnly;
        List<Models.Core.Grouping<string, UserFriend>> friendsByName;
        bool onlineContactsOnly;
        /// <summary>
        /// Lets the first load that finds cached friends schedule one background refresh; later
        /// loads skip it.
        /// </summary>
        bool firstLoad = true;

        public FriendsPageViewModel()
        {
            VideoChatApp.SocketServerViewModel.AddSocketEventHandler(socketServerEventHandler);
        }

        public async Task LoadFriends(bool refresh = false)
        {
            // Checked before any fetch, so cached friends decide whether the server is called and
            // whether the one-time refresh below runs.
            var hasFriends = VideoChatApp.Database.HasFriends();
            var isError = false;
            if (!hasFriends || refresh)
            {
                // Runs when the database is empty or a refresh is asked for; the result is sorted
                // by DisplayName before saving.
                var response = await GetList<UserFriend>(WebServices.GetUserFriends, "LoadFriends");
                isError = response.IsError;
                if (response.IsError)
                    VideoChatApp.Error(response.Message);
                else
                {
                    var friendsSortedByName = response.Items.OrderBy(x => x.DisplayName).ToList();
                    Database.SaveFriends(friendsSortedByName);
                }
            }
            // After a failed fetch the list is left as it was instead of being refiltered from the
            // database.
            if (!isError)
                FilterFriends();
            // With cached data the page shows the cache first, then reloads from the server once.
            // For example, the first call finds friends, filters them, and queues
            // LoadFriends(true); that call sees firstLoad false and does not queue again.
            if (firstLoad && hasFriends)
            {
                firstLoad = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await LoadFriends(true);
                });
            }
        }

        public async Task LoadFriendRequests()
        {
            var response = await GetList<FriendRequest>(
                WebServices.GetUserFriendRequests, "LoadFriendRequests");
            // Requests the current user sent are dropped, keeping only those where the user is the
            // requestee.
            if (!response.IsError)
                PendingFriendRequests = response.Items.ToList()
                    .FindAll(x => x.RequesteeId == Settings.UserId);
            else 
                VideoChatApp.Error(response.Message);
            // Raised even after an error, so the bound count shows the list as it stands.
            OnPropertyChanged("HasPendingFriendRequests");
            OnPropertyChanged("PendingFriendRequestCount");
        }

        public async Task<bool> AcceptFriendRequest(int requestId)
        {
            var isSuccess = true;
            var response = await Put<WebServiceError>(string.Format(WebServices.PutUserFriendRequest, requestId), new KeyValuePair<string, string>[]{}, "AcceptFriendRequest");

            if (response.IsError)
            {
                VideoChatApp.Error(response.Message);
                isSuccess = false;
            }
            else
            {
                // The local entry is removed only after the server accepts; an id not in the list
                // is ignored, but notifications are still raised.
                var request = PendingFriendRequests.Find(x => x.Id == requestId);
                if (request != null)
                    PendingFriendRequests.Remove(request);
                OnPropertyChanged("HasPendingFriendRequests");
                OnPropertyChanged("PendingFriendRequestCount");
            }

            return isSuccess;
        }
        
        public async Task<bool> DeleteFriendRequest(int requestId)
        {
            var isSuccess = true;
            var response = await Delete<WebServiceError>(string.Format(WebServices.DeleteUserFriendRequest, requestId), "DeleteFriendRequest");

            if (response.IsError)
            {
                VideoChatApp.Error(response.Message);
                isSuccess = false;
            }
            else
            {
                // Same local cleanup as AcceptFriendRequest, done only after the server delete
                // succeeds.
                var request = PendingFriendRequests.Find(x => x.Id == requestId);
                if (request != null)
                    PendingFriendRequests.Remove(request);
                OnPropertyChanged("HasPendingFriendRequests");
                OnPropertyChanged("PendingFriendRequestCount");
            }

            return isSuccess;
        }
        
        /// <summary>
        /// The audioOnly parameter, not the AudioOnly property, picks the room type: "AO" when
        /// true, otherwise "N".
        /// </summary>
        public async Task CreateDirectVideoChat(UserFriend contact, bool audioOnly = false)
        {
            IsLoading = true;

            // A new GUID gives each direct call its own room name, so no name has to be entered.
            var roomName = Guid.NewGuid().ToString();

            var arguments = new []{
                new KeyValuePair<string, string>( "ownerId", VideoChatApp.VcUser.Id.ToString()),
                new KeyValuePair<string, string>( "name", roomName),
                new KeyValuePair<string, string>( "type", audioOnly ? "AO" : "N" )
            };
            var apiResponse = await Post<VideoChatRoom>(WebServices.PostRoom, arguments, "CreateDirectVideoChat");

            if (apiResponse.IsError)
                VideoChatApp.Error(apiResponse.Message);
            else
            {
                // The contact is told about the room over the socket before the local chat starts,
                // and it is addressed by contact.Id.
                VideoChatApp.SocketServer.Emit(
                    "send",
                    new DirectCallEvent(contact.Id, apiResponse).ToJObject()
                );
                
                ((VideoChatApp) Application.Current).StartVideoChatNew(apiResponse, true, contact.DisplayName);
            }

            IsLoading = false;
        }

        public async Task CreateVideoChatRoom()
        {
            
            IsLoading = true;

            // The password pair is sent only for a private room; a public room posts just owner,
            // name and type.
            KeyValuePair<string, string>[] arguments = null;

            if (IsPrivateRoom)
                arguments = new[]{
                    new KeyValuePair<string, string>( "ownerId", VideoChatApp.VcUser.Id.ToString()),
                    new KeyValuePair<string, string>( "name", RoomName),
                    new KeyValuePair<string, string>( "password", RoomPassword ),
                    new KeyValuePair<string, string>( "type", AudioOnly ? "AO" : "N" )
                };
            else
                arguments = new []{
                    new KeyValuePair<string, string>( "ownerId", VideoChatApp.VcUser.Id.ToString()),
                    new KeyValuePair<string, string>( "name", RoomName ),
                    new KeyValuePair<string, string>( "type", AudioOnly ? "AO" : "N" )
                };
            
            var response = await Post<VideoChatRoom>(WebServices.PostRoom, arguments, "CreateVideoChatRoom");

            if (response.IsError)
            {
                IsLoading = false;
                // A 409 Conflict is reported through VideoChatRoomExists so the page can handle a
                // taken name; other errors go to VideoChatApp.Error.
                if (response.Code == (int) HttpStatusCode.Conflict)
                    VideoChatRoomExists?.Invoke(this, new EventArgs());
                else
                    VideoChatApp.Error(response.Message);
            }
            else 
            { 
                ((VideoChatApp) Application.Current).StartVideoChatNew(response, false);
                // Raised after StartVideoChatNew, so listeners react once the chat has begun.
                VideoChatStarting?.Invoke(this, new EventArgs());
            }
            IsLoading = false;
        }

        public async Task JoinVideoChatRoom()
        {
            
            IsLoading = true;

            VideoChatRoom response = null;

            // Both branches post to the join endpoint built from RoomName; the private one adds
            // the password.
            if (IsPrivateRoom)
            {
                var arguments = new KeyValuePair<string, string>[] {
                    new KeyValuePair<string, string>( "name", RoomName ),
                    new KeyValuePair<string, string>( "password", RoomPassword )
                };
                response = await Post<VideoChatRoom>(string.Format(WebServices.PostJoinRoom, RoomName), arguments, "JoinVideoChatRoom");
            }
            else
            {
                var arguments = new KeyValuePair<string, string>[] {
                    new KeyValuePair<string, string>( "name", RoomName )
                };
                response = await Post<VideoChatRoom>(string.Format(WebServices.PostJoinRoom, RoomName), arguments, "JoinVideoChatRoom");
            }

            // Only a 403 Forbidden shows the server message; a null response and any other error
            // are reported as VideoChatRoomNotFound.
            if (response == null || response.IsError)
            {
                IsLoading = false;

                if (response != null && response.Code == (int) HttpStatusCode.Forbidden)
                    VideoChatApp.Error(response.Message);
                else
                    VideoChatRoomNotFound?.Invoke(this, new EventArgs());
            }
            else
            {
                ((VideoChatApp) Application.Current).StartVideoChatNew(response, false);
                VideoChatStarting?.Invoke(this, new EventArgs());
            }
            IsLoading = false;
        }

        public void FilterFriends()
        {
            // A null filter becomes empty, and lowering it together with each DisplayName makes
            // the match case-insensitive.
            var lowercaseFilter = currentFilter?.ToLower() ?? "";

            // A blank or whitespace-only filter means no text filter; only the online switch
            // applies.
            if (string.IsNullOrWhiteSpace(lowercaseFilter))
            {
                filteredFriends.Clear();
                
                // Inside this branch OnlineContactsOnly is true, so the Where keeps friends with
                // Online set.
                if (OnlineContactsOnly)
                    filteredFriends.AddRange(
                        Database.RetrieveFriends().Where(item => item.Online == OnlineContactsOnly)
                            .OrderByDescending(x => x.Favorite)
                            .ThenBy(x => x.DisplayName)
                            .ToList());
                else
                    filteredFriends.AddRange(
                        Database.RetrieveFriends().OrderByDescending(x => x.Favorite)
                            .ThenBy(x => x.DisplayName));
            }
            else
            {
                filteredFriends.Clear();
                // For example, filter "An" becomes "an" and keeps "Diana" and "Andy"; friends with
                // a null DisplayName are skipped instead of failing on ToLower.
                if (OnlineContactsOnly)
                    filteredFriends.AddRange(
                        Database.RetrieveFriends().Where(x => x.Online == OnlineContactsOnly)
                            .Where(x => x.DisplayName != null && x.DisplayName.ToLower().Contains(lowercaseFilter))
                            .OrderByDescending(x => x.Favorite)
                            .ThenBy(x => x.DisplayName)
                            .ToList());
                else
                    filteredFriends.AddRange(
                        Database.RetrieveFriends()
                            .Where(x => x.DisplayName != null &&
                                        x.DisplayName.ToLower().Contains(lowercaseFilter))
                            .OrderByDescending(x => x.Favorite)
                            .ThenBy(x => x.DisplayName)
                            .ToList());
            }
            
            // Friends is rebuilt from filteredFriends on every path, including when no friend
            // matches and the result is empty.
            sortFriends();
        }
        
        void sortFriends()
        {
            // GroupBy lists groups in the order their GroupName first appears in the sorted list,
            // and keeps each group's items in that order.
            var groups = filteredFriends
                .GroupBy(friend => friend.GroupName)
                .Select(friendsGroup => 
                    new Models.Core.Grouping<string, UserFriend>(friendsGroup.Key, friendsGroup));
            // Assigning a new list through the property raises the Friends change notification.
            Friends = new List<Models.Core.Grouping<string, UserFriend>>(groups);
        }

        void socketServerEventHandler(object sender, SocketServer.Core.EventReceivedEventArgs args)
        {
            // Every socket event is logged with its name and raw data, before the switch picks the
            // ones this page handles.
            AnalyticsHelper.JustLog("SocketEventReceivedInFriendsPage", new Dictionary<string, string>(){{"Event", GetEventName(args.Response)}, {"Data", args.Response.GetResponse().ToString()}});
            
            switch (GetEventName(args.Response))
            {
                case "user:online-status":
                    var responseData = ((JObject) args.Response.GetResponse()).ToObject<OnlineStatusChangeEvent>();
                    // The database is updated first, so the filter queued on the main thread reads
                    // the new status.
                    Database.UpdateFriendOnlineStatus(responseData.Data.UserId, responseData.Data.Status);
                    Device.BeginInvokeOnMainThread(FilterFriends);
                    break;
                
                case "user:friendRequest":
                var friendRequestEvent = ((JObject) args.Response.GetResponse()).ToObject<FriendRequestEvent>();
                // The channel's second colon-separated segment is the addressed user id; for
                // example, "user:42" matches only when VcUser.Id is 42.
                if (friendRequestEvent.Channel.Split(':')[1] == (VcUser.Id.ToString() ?? ""))
                    Device.BeginInvokeOnMainThread(() => FriendRequestReceived?.Invoke(this, new EventArgs()));
            break;
            
                case "user:call:incoming":
                    var directCall = ((JObject) args.Response.GetResponse()).ToObject<DirectCallEvent>();
                    // Room and caller are passed to the app on the main thread; events not listed
                    // in this switch are logged and then ignored.
                    Device.BeginInvokeOnMainThread(() => ((VideoChatApp) Application.Current).VideoInviteReceived(directCall.Payload.Room, directCall.Payload.User));
                    break;
            }
        }
    }
}
