using System;
using Com.BribeRa.VideoChat.Models.Core;

namespace Com.BribeRa.VideoChat.Pages
{
    public class LoginEventArgs : EventArgs
    {
        public Member Member { get; set; }
        public string VideoChatHash { get; set; }
        public string ConversationHash { get; set; }

        public LoginEventArgs(string videoChatHash = null, string conversationHash = null)
        {
            VideoChatHash = videoChatHash;
            ConversationHash = conversationHash;
        }
    }
}
