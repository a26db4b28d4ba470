using System;

namespace Com.BribeRa.VideoChat.ViewModels
{
    /// <summary>
    /// Delegate used when changes are made within a chatroom for updating the conversation list entry.
    /// </summary>
	public delegate void NewConversationCreatedHandler();

    /// <summary>
    /// Delegate used when the user leaves the conversation.
    /// </summary>
	public delegate void LeaveChatHandler(String message);
}
