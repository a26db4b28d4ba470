/*
 * Event arguments carrying a single settable Removed flag.
 */
using System;

namespace Com.BribeRa.VideoChat.Shared.Views
{
    public class LeaveRoomEventArgs : EventArgs
    {
        public bool Removed { get; set; }
    }
}
