/*
 * Copies the room's members into an observable list when built, with an absent list giving an
 * empty one, so later changes to room.Members are not seen here. MuteAll and PauseAll call Mute or
 * Pause on every member except the current user, and RemoveUser only drops the member from this
 * list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Com.BribeRa.VideoChat.Models;

namespace Com.BribeRa.VideoChat.ViewModels
{
    /// <summary>
    /// The call's members as the owner manages them. The page sends the requests; this shows their
    /// effect on the list.
    /// </summary>
    public class VideoChatParticipantsViewModel : VideoChatWebServiceViewModel
    {
        public ObservableCollection<VideoChatMember> Members { get; }

        public bool VideoCall => !Room.AudioOnly;

        private readonly VideoChatRoom Room;

        public VideoChatParticipantsViewModel(VideoChatRoom room)
        {
            Room = room;
            Members = new ObservableCollection<VideoChatMember>(room.Members ?? new List<VideoChatMember>());
        }

        public void MuteAll()
        {
            foreach (var member in Members.Where(x => x.IsNotCurrentUser))
            {
                member.Mute();
            }
        }

        public void PauseAll()
        {
            foreach (var member in Members.Where(x => x.IsNotCurrentUser))
            {
                member.Pause();
            }
        }

        public void RemoveUser(VideoChatMember member)
        {
            Members.Remove(member);
        }
    }
}
