/*
 * Splits a call's member list into the room owner and everyone else for a members page. The
 * constructor and RefreshList apply the same OwnerId filter, keeping all non-matching members and
 * only the first match as Owner. Only RefreshList raises change notices, and it raises them for
 * all three properties.
 */
using System.Collections.Generic;
using System.Linq;
using Com.BribeRa.VideoChat.Models;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class VideoChatCallMembersPageViewModel : VideoChatWebServiceViewModel
    {
        public List<VideoChatMember> Members { get; set; }
        public VideoChatMember Owner { get; set; }
        public bool ShowOwner { get; set; }
        private int OwnerId;
        public VideoChatCallMembersPageViewModel(int ownerId, List<VideoChatMember> members)
        {
            OwnerId = ownerId;
            Members = members.Where(x => !Equals(x.OwnerId, ownerId)).ToList();
            Owner = members.Where(x => Equals(x.OwnerId, ownerId)).FirstOrDefault();
            // False when no member matches the owner id, so the page hides the owner entry.
            ShowOwner = Owner != null;
        }

        public void RefreshList(List<VideoChatMember> members)
        {
            Members = members.Where(x => !Equals(x.OwnerId, OwnerId)).ToList();
            Owner = members.Where(x => Equals(x.OwnerId, OwnerId)).FirstOrDefault();
            ShowOwner = Owner != null;
            OnPropertyChanged(nameof(Members));
            OnPropertyChanged(nameof(Owner));
            OnPropertyChanged(nameof(ShowOwner));
        }
    }
}
