#region

using System;

#endregion

namespace Com.BribeRa.VideoChat.ViewModels
{
    /// <summary>
    /// Deletegate used when a room needs to be deleted from the conversation list.
    /// </summary>
	public delegate void ChatRoomDeletedHandler(String conversationHash);
}
