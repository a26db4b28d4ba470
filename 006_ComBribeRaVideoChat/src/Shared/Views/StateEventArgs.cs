/*
 * Event arguments carrying a single settable boolean State.
 */
using System;

namespace Com.BribeRa.VideoChat.Shared.Views
{
    public class StateEventArgs : EventArgs
    {
        public bool State { get; set; }
    }
}
