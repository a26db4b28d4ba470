/*
 * Event data derived from EventArgs, carrying one settable username string, null until assigned.
 */
using System;

namespace Com.BribeRa.VideoChat
{
    public class SignUpEventArgs : EventArgs
    {
        public string Username { get; set; }
    }
}
