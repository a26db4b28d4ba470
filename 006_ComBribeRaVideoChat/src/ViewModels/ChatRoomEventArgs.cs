/*
 * Event data carrying a chat room and its hash.
 */
using System;
using Com.BribeRa.VideoChat.Models;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class ChatRoomEventArgs : EventArgs
    {
        public ChatRoom ChatRoom { get; set; }

        public string Hash { get; set; }
    }
}
