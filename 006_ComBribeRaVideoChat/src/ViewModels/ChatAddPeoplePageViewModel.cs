/*
 * Builds the list of friends to pick from when starting a new chat room or adding people to an
 * existing one, and acts on the picked users. Each friend is wrapped once in a selection holder
 * cached by user id, so loading or filtering the list reuses holders and keeps their selected
 * state. Starting a conversation posts the selected members to the web service, then copies the
 * server's room data into the held room, invites every participant over the socket and saves the
 * room. Adding people to an existing room sends one socket event naming the selected users.
 */
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.SocketServer.Events;
using Com.BribeRa.VideoChat.Constants;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class ChatAddPeoplePageViewModel : VideoChatWebServiceViewModel
    {


        private ChatRoom ChatRoom { get; set; }

        private int count = 0;
        /// <summary>
        /// Setting the count also notifies the two properties derived from it, so the name field
        /// and start button refresh.
        /// </summary>
        public int SelectedCount { get { return count; } set { count = value; OnPropertyChanged("ShowChatRoomName"); OnPropertyChanged(); OnPropertyChanged("AllowStartConversation"); } }

        public string Name { get { return ChatRoom.Name; } set { ChatRoom.Name = value; } }

        public bool AllowStartConversation { get { return SelectedCount > 0; } }
        /// <summary>
        /// A room without an owner id is treated as not yet created on the server.
        /// </summary>
        public bool NewConversation { get { return ChatRoom.OwnerId == 0; } }

        public bool EditConversation { get { return !NewConversation; } }

        public string PageTitle { get { return NewConversation ? AppResources.ChoosePeople : AppResources.AddPeople; } }

        /// <summary>
        /// Matches the rule in createChatRoom that only sends a name when more than one member is
        /// selected.
        /// </summary>
        public bool ShowChatRoomName { get { return NewConversation && SelectedCount > 1; } }

        public List<WrappedSelection<VideoChatUser>> ContactList { get; set; } = new List<WrappedSelection<VideoChatUser>>();

        // Every contact shown so far, so a filter keeps what was chosen.
        private readonly Dictionary<int, WrappedSelection<VideoChatUser>> contacts = new Dictionary<int, WrappedSelection<VideoChatUser>>();

        public ChatAddPeoplePageViewModel(ChatRoom conversation = null)
        {
            ChatRoom = conversation == null ? new ChatRoom() : conversation;
            LoadFriends();
        }


        public void LoadFriends()
        {
            List<VideoChatUser> friends = Database.RetrieveFriendsAsUsers();
            if (EditConversation)
            {
                foreach (ChatRoomParticipant participant in ChatRoom.Participants)
                {
                    // Removes people already in the room so they cannot be added twice; a
                    // participant with no matching friend leaves the list unchanged.
                    friends.Remove(participant);
                }
            }
            ContactList = friends.Select(wrap).ToList();
            OnPropertyChanged("ContactList");
        }

        /// <summary>
        /// Returns the cached holder for a known id, so a user chosen before a filter is still
        /// marked when shown again.
        /// </summary>
        private WrappedSelection<VideoChatUser> wrap(VideoChatUser item)
        {
            if (!contacts.TryGetValue(item.Id, out var contact))
            {
                contacts[item.Id] = contact = new WrappedSelection<VideoChatUser> { Item = item, IsSelected = false };
            }
            return contact;
        }

        /// <summary>
        /// Reads the whole cache rather than ContactList, so users hidden by the current filter
        /// still count as selected.
        /// </summary>
        private List<VideoChatUser> getSelection()
        {
            return contacts.Values.Where(item => item.IsSelected).Select(wrappedItem => wrappedItem.Item).ToList();
        }

        private List<int> getSelectedIds()
        {
            return contacts.Values.Where(item => item.IsSelected)
                .Select(wrappedItem => wrappedItem.Item).Select(x => x.Id).ToList();
        }


        public async Task<ChatRoom> StartConversation()
        {
            // Participants are rebuilt from the current selection, so repeated calls do not pile
            // up entries.
            ChatRoom.Participants.Clear();
            var selection = getSelection();
            foreach (VideoChatUser user in selection)
            {
                ChatRoom.Participants.Add(new ChatRoomParticipant(ChatRoom.Id, user));
            }
            return await createChatRoom();
        }

        public void AddPeopleToChatRoom()
        {
            var selection = getSelection();
            List<ChatRoomParticipant> joining = new List<ChatRoomParticipant>();

            foreach (VideoChatUser user in selection)
            {
                var chatRoomParticipant = new ChatRoomParticipant(ChatRoom.Id, user);
                joining.Add(chatRoomParticipant);

            }

            // The event is given the selected users, and the server is expected to apply the
            // change.
            VideoChatApp.SocketServer.Emit("send", new AddUserToChatRoomEvent(ChatRoom.Id, selection).ToJObject());


        }

        async private Task<ChatRoom> createChatRoom()
        {
            IsLoading = true;
            var paramList = new List<KeyValuePair<string,string>>();

            var chatMembers = getSelection();
            // For example, with two members and the name "Team" the name is sent; with one member
            // it is dropped even if set.
            if (!string.IsNullOrWhiteSpace(ChatRoom.Name) && chatMembers.Count() > 1) { paramList.Add(new KeyValuePair<string, string>("name", ChatRoom.Name)); }
            // Participants hold only the selected users here, since the current user is added
            // after the post, so one pick makes a "DM" and two or more make a "G".
            paramList.Add(new KeyValuePair<string, string>("type", ChatRoom.Participants.Count == 1 ? "DM" : "G"));
            paramList.Add(new KeyValuePair<string, string>("members", JsonConvert.SerializeObject(chatMembers.Select(x => x.Id).ToList())));
            
            ChatRoom chatRoom = await Post<ChatRoom>(WebServices.PostChatRoom, paramList.ToArray(), onlyOnceId: "createChatRoom");
            if (!chatRoom.IsError)
            {
                ChatRoom.Id = chatRoom.Id;
                ChatRoom.Name = chatRoom.Name;
                ChatRoom.Created = chatRoom.Created;
                ChatRoom.LastMessageDate = DateTime.MinValue;
                ChatRoom.OwnerId = chatRoom.OwnerId;
                ChatRoom.RoomType = chatRoom.RoomType;
                VideoChatApp.SubscribeToGroupChatRoom(ChatRoom.Id);
                // The current user joins the room after the server call and is invited along with
                // the others.
                ChatRoom.Participants.Add(new ChatRoomParticipant(chatRoom.Id, VcUser));
                foreach (ChatRoomParticipant participant in ChatRoom.Participants)
                {
                    participant.ChatRoomId = ChatRoom.Id;
                    VideoChatApp.SocketServer.Emit("send", new InviteUserToChatRoomEvent(ChatRoom.Id, participant).ToJObject());
                }
                ChatRoomsPageViewModel.AddChatRoom(ChatRoom);
                Database.SaveChatRoom(ChatRoom);
            }
            else
            {
                // On error the held room is returned unchanged, still without a server id.
                VideoChatApp.Error(AppResources.CreateConversationsError);
            }
            IsLoading = false;
            return ChatRoom;
        }


        public void FilterContacts(string filter)
        {
            // A blank filter shows the full list again.
            if (string.IsNullOrWhiteSpace(filter))
            {
                LoadFriends();
                return;
            }
            var lowerFilter = filter.ToLower();
            // Matching is case-insensitive and by substring, and friends without a display name
            // never match a non-blank filter.
            var friends = Database.RetrieveFriendsAsUsers().Where(x => x.DisplayName != null && x.DisplayName.ToLower().Contains(lowerFilter)).ToList();
            if (EditConversation)
            {
                foreach (ChatRoomParticipant participant in ChatRoom.Participants)
                {
                    friends.Remove(participant);
                }
            }
            // Only the list is replaced; the cache keeps every holder and its selection.
            ContactList.Clear();
            ContactList = friends.Select(wrap).ToList();
            OnPropertyChanged("ContactList");

        }
    }
}
