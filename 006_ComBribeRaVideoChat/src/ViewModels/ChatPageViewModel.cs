/*
 * Drives one chat conversation screen: it binds a ChatRoom to the view, opens it from a contact, a
 * room object or a hash, and sends, archives or leaves it. Opening a contact with no stored
 * direct-message room creates one on the server, copies the response into the local room, saves it
 * and raises ConversationCreated. Messages and room actions go out as "send" events over the app's
 * socket server. Attachments, archiving, room creation and call rooms go through web service posts
 * and puts. Most members read ChatRoom directly, so it must be set, usually by a ChatWith method,
 * before they are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.SocketServer.Events;
using Com.BribeRa.VideoChat.Theme;
using Com.BribeRa.VideoChat.Constants;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class ChatPageViewModel : VideoChatWebServiceViewModel
    {
        public event LeaveChatHandler LeaveChat;
        public event NewConversationCreatedHandler ConversationCreated;
        public Models.ChatRoom ChatRoom { get; set; }

        /// <summary>
        /// Reads and writes through ChatRoom, so ChatRoom must be non-null; the setter replaces the
        /// room's list and raises a change for Messages.
        /// </summary>
        public TrulyObservableCollection<Models.Message> Messages
        {
            get => ChatRoom.Messages;
            set
            {
                ChatRoom.Messages = value;
                OnPropertyChanged(nameof(Messages));
            }
        }

        /// <summary>
        ///     Selected count
        /// </summary>
        /// <value>The selected count.</value>
        public int SelectedCount { get; set; }

        public bool GroupChat => !ChatRoom.DirectMessage;

        public string PageTitle => ChatRoom.DisplayName;

        /// <summary>
        /// On Android the title is white; on every other platform it takes the theme's accent
        /// color.
        /// </summary>
        public Color PageTitleColor => "Android".Equals(Device.RuntimePlatform) ?
                Color.White : ThemeHelper.Theme.AccentColor;

        public string PageTitleProfile => ChatRoom.DirectMessage ?
            ChatRoom.FirstNotMeProfileImage : "";

        /// <summary>
        /// Direct messages show the other person's initials; groups show "+" and the participant
        /// count minus one, so 4 participants give "+3".
        /// </summary>
        public string PageTitleInitials => ChatRoom.DirectMessage ?
                    ChatRoom.FirstNotMeInitials : "+" + (ChatRoom.Participants.Count - 1);

        public bool IsMine => Equals(ChatRoom.OwnerId, VcUser.Id);

        public bool CanLeave => GroupChat;
        public bool ChatShowing { get; set; }
        public bool UsingPhotoPicker { get; set; }
        /// <summary>
        /// Set by UnsubscribeFromFcm and cleared by SubscribeToFcm, so the two calls alternate; it
        /// starts false, so the first one that has effect is an unsubscribe.
        /// </summary>
        public bool NeedsFcmResubscribe { get; set; }


        /// <summary>
        ///     Chat with user
        ///     Opens the direct message room with the user, creating it when none exists.
        /// </summary>
        /// <param name="user">User.</param>
        public void ChatWithContact(Models.VideoChatUser user)
        {
            // Finds the stored direct-message room id for the user, then the in-memory room it
            // maps to.
            string chatRoomId = Database.RetrieveDirectMessageChatRoomId(user.Id);
            ChatRoom = ChatRoomsPageViewModel.GetChatRoom(chatRoomId);
            if (ChatRoom == null)
            {
                ChatRoom = new Models.ChatRoom();

                // The new room holds only the other user, with an empty room id; createChatRoom
                // adds the current user after the server answers.
                ChatRoom.Participants.Add(new Models.ChatRoomParticipant("", user));
                ChatRoom.RoomType = "DM";
                // Not awaited, so this method returns before the server responds, and
                // ConversationCreated fires later, only on success.
                createChatRoom();
            }
            else
            {
                // For an existing room, the unread flag is cleared in memory and in the database,
                // and ConversationCreated is raised at once.
                ChatRoom.NewMessage = false;
                Database.ClearNewMessage(ChatRoom.Id);
                ConversationCreated?.Invoke();
            }
        }

        public void ChatWithGroup(Models.ChatRoom chatRoom)
        {
            ChatRoom = chatRoom;
            ChatRoom.NewMessage = false;
            Database.ClearNewMessage(chatRoom.Id);
        }

        public void ChatWithGroup(string hash)
        {
            // If no room matches the hash, ChatRoom becomes null and nothing is cleared.
            ChatRoom = ChatRoomsPageViewModel.GetChatRoom(hash);
            if (ChatRoom != null)
            {
                ChatRoom.NewMessage = false;
                Database.ClearNewMessage(hash);
            }
        }

        /// <summary>
        ///     Uploads any attachments and sends the message over the socket.
        /// </summary>
        /// <param name="text">The text.</param>
        public async System.Threading.Tasks.Task SendMessage(string text, List<string> attachments)
        {
            // Drops the oldest message when more than 100 are held, one per call.
            if (Messages.Count > 100)
                Messages.RemoveAt(0);

            // Upload and emit run on a background task; with no attachments, responses stays null
            // and the event carries null.
            await System.Threading.Tasks.Task.Run(async () =>
            {
                List<Models.MessageAttachment> responses = null;
                if (attachments != null)
                    responses = await UploadFile(attachments);

                VideoChatApp.SocketServer.Emit("send",
                new SendMessageEvent(ChatRoom.Id, text, responses).ToJObject());
            });
        }

        private async System.Threading.Tasks.Task<List<Models.MessageAttachment>> UploadFile(List<string> attachments)
        {
            List<Models.MessageAttachment> responses = new List<Models.MessageAttachment>();
            foreach (string filePath in attachments)
            {
                // Each file is opened read-only and disposed after its upload; a ".png" extension
                // in any case sends "image/png", and any other extension, such as ".gif", sends
                // "image/jpeg".
                using (var fileStream = System.IO.File.OpenRead(filePath))
                {
                    var response = await PostFile<Models.MessageAttachment>(
                        string.Format(WebServices.PostChatRoomAttachments, ChatRoom.Id), filePath, fileStream,
                        ".png".Equals(System.IO.Path.GetExtension(filePath), StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg");
                    // Failed uploads are left out, so the message goes with whichever attachments
                    // succeeded.
                    if (!response.IsError)
                        responses.Add(response);
                }
            }

            // Empties the caller's list once all files are posted.
            attachments.Clear();

            return responses;
        }

        public Models.Message GetLastMessage() => ChatRoom.Messages.LastOrDefault();

        public void LeaveGroupChat()
        {
            // Delete from Db
            Database.DeleteChatRoom(ChatRoom.Id);

            // The local copy is deleted before the server is told, then the group subscription is
            // dropped.
            VideoChatApp.SocketServer.Emit("send",
                new LeaveChatRoomEvent(ChatRoom.Id).ToJObject());

            VideoChatApp.UnsubscribeToGroupChatRoom(ChatRoom.Id);
        }

        public async System.Threading.Tasks.Task ArchiveConversation()
        {
            // The PUT carries no fields; the room id is in the address.
            var response = await Put<WebServiceError>(
                string.Format(WebServices.PutChatRoomArchive, ChatRoom.Id),
                new KeyValuePair<string, string>[0]);

            // Archive in Db once the server has
            if (response.IsError)
                VideoChatApp.Error(response.Message);
            else
                Database.ArchiveChatRoom(ChatRoom.Id, true);
        }

        public void DeleteRoom(string chatRoomId)
        {
            // Closes the page only when it is showing and the deleted room is the open one,
            // passing the room-deleted text to LeaveChat.
            if (ChatShowing && Equals(chatRoomId, ChatRoom.Id))
                LeaveChat?.Invoke(AppResources.RoomDeleted);
        }

        public void UpdateConversationName(string newName)
        {
            if (ChatRoom != null)
            {
                ChatRoom.Name = newName;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        public void SubscribeToFcm()
        {
            if (ChatRoom != null && NeedsFcmResubscribe)
            {
                VideoChatApp.SocketServer.Emit("send",
                    new FcmSubscribeEvent(ChatRoom.Id).ToJObject());
                NeedsFcmResubscribe = false;
            }
        }

        public void UnsubscribeFromFcm()
        {
            if (ChatRoom != null && !NeedsFcmResubscribe)
            {
                VideoChatApp.SocketServer.Emit("send",
                    new FcmUnsubscribeEvent(ChatRoom.Id).ToJObject());
                NeedsFcmResubscribe = true;
            }
        }

        /// <summary>
        ///     Unsubscribes the current room from push notifications without changing the resubscribe flag.
        /// </summary>
        public void UnsubscribeFromFcmOnResume()
        {
            // Unlike UnsubscribeFromFcm, this emits whenever a room is set and leaves
            // NeedsFcmResubscribe as it is.
            if (ChatRoom != null)
                VideoChatApp.SocketServer.Emit("send",
                    new FcmUnsubscribeEvent(ChatRoom.Id).ToJObject());
        }

        private async System.Threading.Tasks.Task<bool> createChatRoom()
        {
            // IsLoading stays true for the whole request and is reset on both outcomes.
            IsLoading = true;
            var fields = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrWhiteSpace(ChatRoom.Name))
                fields.Add(new KeyValuePair<string, string>("name", ChatRoom.Name));
            // The current user is not yet a participant, so one participant means a direct
            // message: with a single contact the type is "DM", with three it is "G".
            fields.Add(new KeyValuePair<string, string>("type",
                ChatRoom.Participants.Count == 1 ? "DM" : "G"));

            // Members go as a JSON array of participant ids.
            fields.Add(new KeyValuePair<string, string>("members",
                JsonConvert.SerializeObject(ChatRoom.Participants.Select(x => x.Id).ToList())));

            var chatRoom = await Post<
                Models.ChatRoom>(
                WebServices.PostChatRoom,
                fields.ToArray());

            if (!chatRoom.IsError)
            {
                // Server values are copied onto the existing object instead of replacing it, so
                // its participants and messages are kept.
                ChatRoom.Id = chatRoom.Id;
                ChatRoom.Name = chatRoom.Name;
                ChatRoom.Created = chatRoom.Created;
                ChatRoom.OwnerId = chatRoom.OwnerId;
                ChatRoom.RoomType = chatRoom.RoomType;

                VideoChatApp.SubscribeToGroupChatRoom(ChatRoom.Id);
                // Every participant gets the new room id before the current user is added with
                // that id.
                foreach (var participant in ChatRoom.Participants)
                    participant.ChatRoomId = ChatRoom.Id;
                ChatRoom.Participants.Add(new Models.ChatRoomParticipant(chatRoom.Id, VcUser));
                ChatRoomsPageViewModel.AddChatRoom(ChatRoom);
                Database.SaveChatRoom(ChatRoom);
                ConversationCreated?.Invoke();
            }
            else
            {
                VideoChatApp.Error(AppResources.CreateConversationsError);
            }

            IsLoading = false;
            // Returns true when creation failed, not when it succeeded.
            return chatRoom.IsError;
        }

        public async System.Threading.Tasks.Task CreateDirectVideoChat(bool audioOnly = false)
        {
            IsLoading = true;
            // The other party is the first participant who is not the current user; if there is
            // none, no room is posted.
            Models.ChatRoomParticipant other =
                ChatRoom.Participants.Find(x => !Equals(x.Id, VideoChatApp.VcUser.Id));
            if (other != null)
            {
                // Each call gets a fresh random room name; type "AO" asks for audio only, "N"
                // otherwise.
                var roomName = Guid.NewGuid().ToString();
                var fields = new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("ownerId", VideoChatApp.VcUser.Id.ToString()),
                    new KeyValuePair<string, string>("name", roomName),
                    new KeyValuePair<string, string>("type", audioOnly ? "AO" : "N")
                };
                var room =
                    await Post<Models.VideoChatRoom>(
                        WebServices.PostRoom, fields);

                if (room.IsError)
                {
                    VideoChatApp.Error(room.Message);
                }
                else
                {
                    // The other user is sent the call event before the call starts locally.
                    VideoChatApp.SocketServer.Emit("send",
                        new DirectCallEvent(other.Id, room).ToJObject());
                    ((VideoChatApp)Application.Current).StartVideoChatNew(room, true, other.DisplayName);
                }
            }

            IsLoading = false;
        }

        public void UpdatePageTitle() => OnPropertyChanged(nameof(PageTitle));
    }
}
