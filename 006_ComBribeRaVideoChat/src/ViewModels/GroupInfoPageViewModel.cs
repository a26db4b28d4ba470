/*
 * Shows a group chat's other participants and lets the room owner remove them. The constructor
 * wraps every room participant except the signed-in user in a GroupParticpantWrapper, which
 * carries an edit flag for the view. RemoveParticipant then removes one participant from the bound
 * list, the room model and the local database, and emits a kick event over the socket server.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.SocketServer.Events;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class GroupInfoPageViewModel : VideoChatWebServiceViewModel
    {
        public ChatRoom ChatRoom { get; set; }

        public ObservableCollection<GroupParticpantWrapper> Participants { get; set; }

        /// <summary>
        /// Evaluated on each read, so it is true only while the signed-in user's id equals the
        /// room's owner id.
        /// </summary>
        public bool AllowEdit => VcUser.Id.Equals(ChatRoom.OwnerId);

        public string Name => ChatRoom.DisplayName;

        public GroupInfoPageViewModel(ChatRoom chatRoom)
        {
            ChatRoom = chatRoom;
            Participants = new ObservableCollection<GroupParticpantWrapper>();

            // Filtering on the signed-in user's id keeps the viewer out of their own participant
            // list.
            var wrappedParticipants = ChatRoom.Participants
                .Where(x => !x.Id.Equals(VcUser.Id))
                .ToList();

            foreach (VideoChatUser participant in wrappedParticipants)
            {
                // Each wrapper takes a snapshot of AllowEdit at construction and does not follow
                // later changes to the owner.
                Participants.Add(new GroupParticpantWrapper(participant, AllowEdit));
            }
        }

        public void RemoveParticipant(GroupParticpantWrapper contact)
        {
            Participants.Remove(contact);
            // The same wrapper instance is removed from both the bound collection and the room
            // model's list.
            ChatRoom.Participants.Remove(contact);

            Database.DeleteChatRoomParticipant(ChatRoom.Id, contact.Id);

            // Raised so that bindings re-read ChatRoom.DisplayName after the participant list
            // changes.
            OnPropertyChanged("Name");

            VideoChatApp.SocketServer.Emit("send", new KickRoomEvent(ChatRoom.Id, contact).ToJObject());
        }
    }


    /// <summary>
    /// Copies a user's identity and image fields into a ChatRoomParticipant and adds a per-row edit
    /// flag for binding.
    /// </summary>
    public class GroupParticpantWrapper : ChatRoomParticipant
    {
        public bool AllowEdit { get; set; }

        public GroupParticpantWrapper(VideoChatUser user, bool allowEdit)
        {
            AllowEdit = allowEdit;

            Id              = user.Id;
            Name            = user.Name;
            Email           = user.Email;
            Username        = user.Username;
            ProfileImageUrl = user.ProfileImageUrl;
        }
    }
}
