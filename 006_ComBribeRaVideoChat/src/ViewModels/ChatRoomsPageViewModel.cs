/*
 * The main (not archived) instance becomes the static Current when built, takes over the socket
 * handler from the previous one and makes a fresh shared ChatPageViewModel; archived instances
 * only read the database. LoadChatRooms writes the server's rooms and messages to the database,
 * then rebuilds ChatRooms from it, newest SortDate first. Socket events whose name starts with
 * "chatRoom:" are moved to the main thread and dispatched by name; each handler changes the
 * in-memory room, the database and the list together, and some also tell chat pages through
 * MessagingCenter. Room lookups go through findChatRoom, so when the chat page shows a room, its
 * object is the one that gets changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Com.BribeRa.VideoChat.Constants;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.SocketServer.Core;
using Com.BribeRa.VideoChat.SocketServer.Events;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ViewModels
{
    /// <summary>
    /// Keeps the chat rooms list, with the local database and the server, and handles the chat
    /// room socket events: it stores new messages, follows the room changes others make and tells
    /// the open chat pages through MessagingCenter.
    /// </summary>
    public class ChatRoomsPageViewModel : VideoChatWebServiceViewModel
    {
        /// <summary>
        /// The view model of the main (not archived) chat rooms list.
        /// </summary>
        public static ChatRoomsPageViewModel Current { get; private set; }

        /// <summary>
        /// The one view model every chat page shows.
        /// </summary>
        public static ChatPageViewModel ChatViewModel { get; private set; }

        /// <summary>
        /// Raised by CheckForChatRoomToLoad with the found room and its id as Hash. It fires at
        /// most once for each ChatRoomId that is set, because the id is cleared first.
        /// </summary>
        public event EventHandler<ChatRoomEventArgs> LoadChatRoom;

        /// <summary>
        /// loadFromDatabase swaps in a whole new collection through the setter, which raises
        /// PropertyChanged; single rooms are moved, replaced or removed in place, and the
        /// collection reports those changes itself.
        /// </summary>
        private ObservableCollection<ChatRoom> chatRooms = new ObservableCollection<ChatRoom>();
        public ObservableCollection<ChatRoom> ChatRooms
        {
            get => chatRooms;
            set
            {
                chatRooms = value;
                OnPropertyChanged(nameof(ChatRooms));
            }
        }

        /// <summary>
        /// Fixed at construction: an archived list has no socket handler, never calls the server in
        /// LoadChatRooms and never becomes Current.
        /// </summary>
        public bool ArchivedChats { get; }

        /// <summary>
        /// The room to open once it is known.
        /// </summary>
        public string ChatRoomId { get; set; }

        public string PageTitle => ArchivedChats ? AppResources.Archive : AppResources.Chat;

        public bool AllowNewChatRooms => !ArchivedChats;

        /// <summary>
        /// Gives the static ChatViewModel to anything that only holds this instance.
        /// </summary>
        public ChatPageViewModel ChatPageViewModel => ChatViewModel;

        /// <summary>
        /// Lets LoadChatRooms make its extra refreshing pass only on its first call.
        /// </summary>
        private bool firstLoad = true;

        /// <summary>
        /// Only one instance handles socket events at a time: the previous Current's handler is
        /// removed before this one's is added, so no event is handled twice. Each new main list
        /// also replaces the shared ChatPageViewModel.
        /// </summary>
        public ChatRoomsPageViewModel(bool archivedChats, string conversationHash = null)
        {
            ArchivedChats = archivedChats;
            ChatRoomId = conversationHash;
            if (!archivedChats)
            {
                if (Current != null)
                {
                    VideoChatApp.SocketServerViewModel.RemoveSocketEventHandler(Current.socketServerEventHandler);
                }
                Current = this;
                ChatViewModel = new ChatPageViewModel();
                VideoChatApp.SocketServerViewModel.AddSocketEventHandler(socketServerEventHandler);
            }
        }

        /// <summary>
        /// Before any main list exists, only the database is asked; otherwise findChatRoom checks
        /// the chat page's room, the list and then the database, and may return null.
        /// </summary>
        public static ChatRoom GetChatRoom(string chatRoomId)
        {
            return Current != null ? Current.findChatRoom(chatRoomId) : VideoChatApp.Database.RetrieveChatRoom(chatRoomId);
        }

        public static void AddChatRoom(ChatRoom chatRoom)
        {
            // Does nothing when no main list exists or the room is already in it; index 0 is the
            // top, where the newest room sorts.
            if (Current != null && !Current.ChatRooms.Contains(chatRoom))
            {
                Current.ChatRooms.Insert(0, chatRoom);
            }
        }

        /// <summary>
        /// Shows the rooms stored on the device. The main list reads them from the server first
        /// when none are stored or on refresh; on its first load it refreshes after showing them.
        /// </summary>
        public async Task LoadChatRooms(bool refresh = false)
        {
            // Read before any fetch, because it decides both the spinner and the extra refresh
            // below. Trace: a first call with rooms stored and refresh false skips the server,
            // shows the stored rooms, then calls itself with refresh true to fetch without a
            // spinner; a first call with nothing stored fetches at once with the spinner and makes
            // no second pass.
            var hasChatRooms = Database.HasChatRooms();
            if (!ArchivedChats && (!hasChatRooms || refresh))
            {
                // The spinner shows only when there is nothing stored to look at; on a refresh the
                // stored list stays in view.
                IsLoading = !hasChatRooms;
                var response = await GetList<JObject>(WebServices.GetChatRooms, nameof(LoadChatRooms));
                if (response.IsError)
                {
                    // On error nothing is saved, and the stored rooms are still shown below.
                    VideoChatApp.Error(response.Message);
                }
                else
                {
                    var loadedChatRooms = response.Items.Select(readChatRoom).ToList();
                    // Rooms are saved before their messages, and the room subscriptions are
                    // renewed only after everything is stored.
                    Database.SaveChatRooms(loadedChatRooms);
                    foreach (var chatRoom in loadedChatRooms)
                    {
                        Database.SaveMessages(chatRoom.Id, chatRoom.Messages);
                    }
                    VideoChatApp.SubscribeToAllRooms();
                }
                IsLoading = false;
            }

            // Runs whether the fetch worked, failed or was skipped.
            loadFromDatabase();
            // A room asked for by ChatRoomId may only be known after this load.
            CheckForChatRoomToLoad();

            if (firstLoad)
            {
                firstLoad = false;
                // Runs at most once: firstLoad is already false when the nested call gets here,
                // and it is skipped when the server was just read or this is the archive.
                if (hasChatRooms && !refresh && !ArchivedChats)
                {
                    await LoadChatRooms(true);
                }
            }
        }

        /// <summary>
        /// Opens the room that ChatRoomId names, once the room is known.
        /// </summary>
        public void CheckForChatRoomToLoad()
        {
            // GetChatRoom goes through Current, so an archive instance finds rooms through the
            // main list or the database.
            var chatRoom = string.IsNullOrWhiteSpace(ChatRoomId) ? null : GetChatRoom(ChatRoomId);
            if (chatRoom != null)
            {
                // Cleared before the event is queued, so a later call does not open the room
                // again.
                ChatRoomId = null;
                // Sent from the main thread's queue, so a page still being built gets it.
                Device.BeginInvokeOnMainThread(() => LoadChatRoom?.Invoke(this, new ChatRoomEventArgs { ChatRoom = chatRoom, Hash = chatRoom.Id }));
            }
        }

        /// <summary>
        /// Reads the list again when a chat page left, archived or deleted a room.
        /// </summary>
        public void VerifyCurrentConversationCount()
        {
            // Only a change in count reloads; an edit that leaves the count the same is not picked
            // up here.
            if (Database.ChatRoomCount(ArchivedChats) != ChatRooms.Count)
            {
                loadFromDatabase();
            }
        }

        public int GetArchivedChatRoomCount() => Database.ChatRoomCount(true);

        public void EditChatRoom(ChatRoom chatRoom, string newName)
        {
            // The change is sent to the server and shown locally at once, without waiting for a
            // reply. If the same change comes back as a chatRoom:update event, renameChatRoom only
            // sets the same name again.
            VideoChatApp.SocketServer.Emit("send", new EditRoomEvent(chatRoom.Id, newName).ToJObject());
            renameChatRoom(chatRoom.Id, newName);
        }

        public void DeleteChatRoom(ChatRoom chatRoom)
        {
            VideoChatApp.SocketServer.Emit("send", new DeleteRoomEvent(chatRoom.Id).ToJObject());
            // removeChatRoom takes the room off the list, deletes it from the database and ends
            // its subscription.
            removeChatRoom(chatRoom.Id);
        }

        public async Task ArchiveConversation(ChatRoom chatRoom)
        {
            await setArchived(chatRoom, WebServices.PutChatRoomArchive, true);
        }

        public async Task UnarchiveConversation(ChatRoom chatRoom)
        {
            await setArchived(chatRoom, WebServices.PutChatRoomUnarchive, false);
        }

        /// <summary>
        /// Push notifications come back for the room the chat page showed (the app is in the
        /// background, or the page is closed).
        /// </summary>
        public void ResubscribeToFcm()
        {
            ChatViewModel.SubscribeToFcm();
        }

        public void UnsubscribeFromFcmOnResume()
        {
            if (ChatViewModel.ChatShowing)
            {
                ChatViewModel.UnsubscribeFromFcmOnResume();
            }
        }

        private async Task setArchived(ChatRoom chatRoom, string url, bool archived)
        {
            IsLoading = true;
            // The room id fills the url's first placeholder, the body is empty, and the caller
            // name passed is that of the public method.
            var response = await Put<WebServiceError>(string.Format(url, chatRoom.Id), new KeyValuePair<string, string>[0], archived ? nameof(ArchiveConversation) : nameof(UnarchiveConversation));
            if (response.IsError)
            {
                VideoChatApp.Error(response.Message);
            }
            else
            {
                // The database and the list change only after the server agreed. The room leaves
                // this list only; the other list finds it in the database on its next load.
                Database.ArchiveChatRoom(chatRoom.Id, archived);
                ChatRooms.Remove(chatRoom);
            }
            IsLoading = false;
        }

        private void loadFromDatabase()
        {
            // A null result from the database counts as no rooms.
            var storedChatRooms = Database.RetrieveChatRooms(ArchivedChats) ?? new List<ChatRoom>();
            // The room on the chat page stays the same object, so the page sees what arrives.
            ChatRooms = new ObservableCollection<ChatRoom>(storedChatRooms
                .Select(x => Equals(x.Id, ChatViewModel?.ChatRoom?.Id) ? ChatViewModel.ChatRoom : x)
                .OrderByDescending(x => x.SortDate));
        }

        /// <summary>
        /// The chat page's room is checked first, so changes land on the object the page shows. A
        /// room found only in the database is a separate object that is not in ChatRooms. Returns
        /// null when no source has the id.
        /// </summary>
        private ChatRoom findChatRoom(string chatRoomId)
        {
            if (ChatViewModel?.ChatRoom != null && Equals(ChatViewModel.ChatRoom.Id, chatRoomId))
            {
                return ChatViewModel.ChatRoom;
            }
            return ChatRooms.FirstOrDefault(x => Equals(x.Id, chatRoomId)) ?? Database.RetrieveChatRoom(chatRoomId);
        }

        /// <summary>
        /// A room as the server sends it; its messages become the rows the chat page shows.
        /// </summary>
        private ChatRoom readChatRoom(JObject json)
        {
            // The messages are taken out before ToObject, so the room is built without them and
            // they are added as rows below.
            var messages = json["messages"] as JArray;
            json.Remove("messages");
            var chatRoom = json.ToObject<ChatRoom>();
            foreach (var participant in chatRoom.Participants)
            {
                participant.ChatRoomId = chatRoom.Id;
            }
            if (messages != null)
            {
                // Sorted oldest first, so runs of one sender are found in time order and
                // LastMessageDate ends as the newest SentAt. Trace for A (u1, 10:00), B (u1,
                // 10:01), C (u2, 10:02): A shows the name and loses its time to B, B shows only
                // the time, and C shows both name and time.
                foreach (var message in messages.ToObject<List<SendWrapper>>().OrderBy(x => x.SentAt))
                {
                    appendMessages(chatRoom, toMessages(chatRoom.Id, message));
                    chatRoom.LastMessageDate = message.SentAt;
                }
            }
            return chatRoom;
        }

        /// <summary>
        /// One row for the text and one for each attachment.
        /// </summary>
        private List<Message> toMessages(string chatRoomId, SendWrapper sent)
        {
            var rows = new List<Message>();
            // An empty text gives no text row; a message with neither text nor attachments gives
            // no rows at all.
            if (!string.IsNullOrEmpty(sent.Message))
            {
                rows.Add(newMessage(chatRoomId, sent));
            }
            foreach (var attachment in sent.Attachments ?? new List<MessageAttachment>())
            {
                // Attachment rows also carry the message's text, since newMessage copies it into
                // every row.
                var row = newMessage(chatRoomId, sent);
                row.FileUrl = attachment.Url;
                row.FileMimeType = attachment.MimeType;
                rows.Add(row);
            }
            return rows;
        }

        private Message newMessage(string chatRoomId, SendWrapper sent)
        {
            // All rows of one sent message share its Id, so the duplicate check in messageReceived
            // covers them all with one id; IsMe compares the sender with the current user.
            return new Message
            {
                ChatRoomId = chatRoomId,
                Id = sent.Id,
                UserId = sent.User.Id,
                CreateDate = sent.SentAt,
                Text = sent.Message,
                SenderName = sent.User.DisplayName,
                ProfileUrl = sent.User.ProfileImageUrl,
                IsMe = Equals(sent.User.Id, VcUser.Id)
            };
        }

        /// <summary>
        /// A run of messages from one sender shows the name on its first message (not for one's
        /// own) and the time on its last.
        /// </summary>
        private void appendMessages(ChatRoom chatRoom, List<Message> rows)
        {
            // The rows of one sent message have one sender, so its text and attachments form a
            // single run, with the name on the first row and the time on the last.
            foreach (var row in rows)
            {
                // The previous row, which may be one added earlier in this same loop.
                var last = chatRoom.Messages.LastOrDefault();
                var sameSender = last != null && Equals(last.UserId, row.UserId);
                row.ShowProfileName = !row.IsMe && !sameSender;
                row.ShowTimestamp = true;
                if (sameSender)
                {
                    // Only the in-memory row changes here; messageReceived stores this change for
                    // rooms that were already loaded.
                    last.ShowTimestamp = false;
                }
                chatRoom.Messages.Add(row);
            }
        }

        private void socketServerEventHandler(object sender, EventReceivedEventArgs args)
        {
            // The name from the payload's eventName, else the socket event type.
            var eventName = GetEventName(args.Response);
            if (eventName != null && eventName.StartsWith("chatRoom:"))
            {
                // The handlers change ChatRooms, which the UI is bound to, so the work is queued
                // on the main thread.
                var json = (JObject)args.Response.GetResponse();
                Device.BeginInvokeOnMainThread(async () => await chatRoomEventReceived(eventName, json));
            }
        }

        private async Task chatRoomEventReceived(string eventName, JObject json)
        {
            // A channel "chatRoom:abc" gives the id "abc"; a missing or different channel gives
            // null.
            var channel = json["channel"]?.Value<string>() ?? "";
            var chatRoomId = channel.StartsWith("chatRoom:") ? channel.Substring("chatRoom:".Length) : null;
            var payload = json["payload"] as JObject;

            switch (eventName)
            {
                case "chatRoom:message:add":
                    await messageReceived(payload.ToObject<SendWrapper>(), chatRoomId);
                    break;

                case "chatRoom:invite":
                    var invite = payload.ToObject<InviteUserWrapper>();
                    // Only an invite of this user to a room not known yet reads the whole list
                    // again; the room id in the payload comes before the channel's.
                    if (Equals(invite.User?.Id, VcUser.Id) && findChatRoom(invite.ChatRoom?.Id ?? chatRoomId) == null)
                    {
                        await LoadChatRooms(true);
                    }
                    break;

                case "chatRoom:members:invite":
                    // An unknown room is read with the whole list, which holds its members.
                    var chatRoom = findChatRoom(chatRoomId);
                    if (chatRoom == null)
                    {
                        await LoadChatRooms(true);
                    }
                    else
                    {
                        // Users who are already participants are skipped, so a repeated event adds
                        // nobody twice and only the newcomers are stored.
                        var joining = payload.ToObject<AddUserWrapper>().Users
                            .Where(user => !chatRoom.Participants.Any(x => Equals(x.Id, user.Id)))
                            .Select(user => new ChatRoomParticipant(chatRoom.Id, user))
                            .ToList();
                        chatRoom.Participants.AddRange(joining);
                        Database.AddChatRoomParticipants(chatRoom.Id, joining);
                        participantsChanged(chatRoom);
                    }
                    break;

                case "chatRoom:member:kick":
                    // A kick of this user also tells the chat page through "remove.from.chatroom".
                    memberRemoved(chatRoomId, payload.ToObject<KickPayload>().User, "remove.from.chatroom");
                    break;

                case "chatRoom:member:leave":
                    // Leaving oneself was done by the chat page.
                    memberRemoved(chatRoomId, payload?.ToObject<LeaveChatRoomWrapper>().User, null);
                    break;

                case "chatRoom:update":
                    var room = payload.ToObject<EditRoomWrapper>().Room;
                    // The id in the payload comes before the channel's.
                    renameChatRoom(room.Id ?? chatRoomId, room.NewName);
                    break;

                case "chatRoom:delete":
                    removeChatRoom(chatRoomId);
                    // Sent after the room is gone from the list and the database.
                    MessagingCenter.Send(this, "chatroom.deleted", chatRoomId);
                    break;
            }
        }

        /// <summary>
        /// A message comes on the room's channel and on the members' own ones: it is kept once. A
        /// message from someone else for a room that is not on screen marks the room and raises a
        /// local notification.
        /// </summary>
        private async Task messageReceived(SendWrapper sent, string chatRoomId)
        {
            // The id in the payload comes before the channel's.
            chatRoomId = sent.ChatRoomId ?? chatRoomId;
            var chatRoom = findChatRoom(chatRoomId);
            var isNew = chatRoom == null;
            // isNew starts true for a room that had to be loaded. If that load already brought
            // this message, the check below skips it, but the date, mark and notification steps
            // still run.
            if (chatRoom == null)
            {
                // A room this user was just added to: the server's list holds it and its messages.
                await LoadChatRooms(true);
                chatRoom = findChatRoom(chatRoomId);
                if (chatRoom == null)
                {
                    return;
                }
            }

            var isMe = Equals(sent.User.Id, VcUser.Id);
            var showing = ChatViewModel.ChatShowing && Equals(ChatViewModel.ChatRoom?.Id, chatRoomId);
            var markAsNew = !isMe && !showing;
            // The check by Id keeps a message that arrives on two channels from being stored
            // twice.
            if (!chatRoom.Messages.Any(x => Equals(x.Id, sent.Id)))
            {
                isNew = true;
                // Taken before the append: if appendMessages hid its time because the same sender
                // continues, its stored row is updated too.
                var last = chatRoom.Messages.LastOrDefault();
                var rows = toMessages(chatRoomId, sent);
                appendMessages(chatRoom, rows);
                if (last != null && !last.ShowTimestamp)
                {
                    Database.UpdateMessageProfileVisibility(last);
                }
                Database.SaveNewMessages(chatRoomId, rows);
            }
            // A copy of a known message stops here, so the room is not moved or notified twice.
            if (!isNew)
            {
                return;
            }

            chatRoom.LastMessageDate = sent.SentAt;
            // The mark is only set here, never cleared: a message of one's own, or one on screen,
            // leaves an earlier mark in place.
            chatRoom.NewMessage = chatRoom.NewMessage || markAsNew;
            Database.UpdateChatRoomMessageDate(chatRoomId, chatRoom.NewMessage, sent.SentAt);
            // A room found only in the database is not in the list (index -1), so it is not moved.
            var index = ChatRooms.IndexOf(chatRoom);
            if (index >= 0)
            {
                ChatRooms.RemoveAt(index);
                ChatRooms.Insert(0, chatRoom);
            }

            if (markAsNew)
            {
                // Not awaited; a message without text, such as one with only attachments, is shown
                // with the Picture text.
                _ = VideoChatApp.ShowLocalMessageNotification(sent.User.DisplayName, string.IsNullOrEmpty(sent.Message) ? AppResources.Picture : sent.Message, chatRoomId);
            }
        }

        private void memberRemoved(string chatRoomId, VideoChatUser user, string messageToMe)
        {
            // A member event without a user, such as a leave with no payload, is ignored.
            if (user == null)
            {
                return;
            }
            if (Equals(user.Id, VcUser.Id))
            {
                // When this user is the one removed, the room is dropped from the list and the
                // database and its subscription ends.
                removeChatRoom(chatRoomId);
                if (messageToMe != null)
                {
                    MessagingCenter.Send(this, messageToMe, chatRoomId);
                }
            }
            else
            {
                var chatRoom = findChatRoom(chatRoomId);
                if (chatRoom != null)
                {
                    // Every participant entry with that id is removed.
                    chatRoom.Participants.RemoveAll(x => Equals(x.Id, user.Id));
                    Database.DeleteChatRoomParticipant(chatRoomId, user.Id);
                    participantsChanged(chatRoom);
                }
            }
        }

        private void participantsChanged(ChatRoom chatRoom)
        {
            refreshChatRoom(chatRoom);
            // Chat pages get the room id with the message.
            MessagingCenter.Send(this, "chatroom.participants.update", chatRoom.Id);
        }

        private void renameChatRoom(string chatRoomId, string name)
        {
            var chatRoom = findChatRoom(chatRoomId);
            if (chatRoom != null)
            {
                chatRoom.Name = name;
                Database.UpdateChatRoomName(chatRoomId, name);
                // The open chat page's title follows only when the page shows this room.
                if (Equals(ChatViewModel.ChatRoom?.Id, chatRoomId))
                {
                    ChatViewModel.UpdateConversationName(name);
                }
                refreshChatRoom(chatRoom);
            }
        }

        private void removeChatRoom(string chatRoomId)
        {
            // Searches the list only: the database delete and the unsubscribe run even when the
            // room is not listed.
            var chatRoom = ChatRooms.FirstOrDefault(x => Equals(x.Id, chatRoomId));
            if (chatRoom != null)
            {
                ChatRooms.Remove(chatRoom);
            }
            Database.DeleteChatRoom(chatRoomId);
            VideoChatApp.UnsubscribeToGroupChatRoom(chatRoomId);
        }

        /// <summary>
        /// Binds the room's row again, so it shows the room's new state.
        /// </summary>
        private void refreshChatRoom(ChatRoom chatRoom)
        {
            var index = ChatRooms.IndexOf(chatRoom);
            if (index >= 0)
            {
                // Setting the same object at its index raises a Replace change, so the row is
                // drawn again.
                ChatRooms[index] = chatRoom;
            }
        }
    }
}
