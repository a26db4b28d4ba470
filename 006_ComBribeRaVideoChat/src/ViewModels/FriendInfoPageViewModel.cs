/*
 * Backs a friend's detail page, exposing text, icon and email visibility from Friend and running
 * the favorite, remove and call actions. Each action calls the web service first and touches
 * Friend and the local Database only when no error comes back, reporting failures through
 * VideoChatApp.Error. CreateDirectVideoChat creates a room on the server, tells the friend about
 * it over the socket, then opens the call locally.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.SocketServer;
using Com.BribeRa.VideoChat.SocketServer.Events;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Constants;

namespace Com.BribeRa.VideoChat.ViewModels
{
public class FriendInfoPageViewModel : VideoChatWebServiceViewModel
{
    public UserFriend Friend { get; set; }

    public string FavoriteText
    {
        get
        {
            // Shows the action a tap would perform, so a non-favorite reads "add" and a favorite
            // reads "remove".
            if (!Friend.Favorite)
                return AppResources.AddToFavorites;
            return AppResources.RemoveFromFavorites;
        }
    }

    public string FavoriteIcon
    {
        get
        {
            if (!Friend.Favorite)
                return "ic_star_border_black_24dp";
            return "ic_star_black_24dp";
        }
    }

    public bool ShowEmail
    {
        get
        {
            return !string.IsNullOrWhiteSpace(Friend.Email);
        }
    }

    /// <summary>
    /// Friend must not be null, because every display getter dereferences it.
    /// </summary>
    public FriendInfoPageViewModel (UserFriend friend)
	{
        Friend = friend;
	}

    public async void ChangeFavoriteStatus()
    {
        // The flipped value is only sent at first; Friend and the database are updated after the
        // server accepts it, so a failed request leaves both unchanged. The value is sent as
        // "True" or "False".
        var favorite = !Friend.Favorite;
        KeyValuePair<string, string>[] properties = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("isFavorite", favorite.ToString())
        };

        var error = await Put<WebServiceError>(string.Format(WebServices.PutUserFriends, Friend.FriendId), properties);

        if (error.IsError)
        {
            VideoChatApp.Error(error.Message);
            return;
        }

        Friend.Favorite = favorite;
        // The server request was keyed by FriendId, while the local record is keyed by Id.
        Database.SetFriendFavorite(Friend.Id, Friend.Favorite);
        OnPropertyChanged("FavoriteIcon");
        OnPropertyChanged("FavoriteText");
    }

    /// <summary>
    /// Returns false when the server reports an error; the local record is deleted only on success.
    /// </summary>
    public async Task<bool> RemoveFriend()
    {
        var successfull = true;
        var error = await Delete<WebServiceError>(string.Format(WebServices.DeleteUserFriends, Friend.FriendId));

        if (error.IsError)
        {
            VideoChatApp.Error(error.Message);
            successfull = false;
        }
        else
        {
            Database.DeleteFriend(Friend);
        }

        return successfull;
    }

    public async Task CreateDirectVideoChat(bool audioOnly = false)
    {
        IsLoading = true;
        // A fresh GUID is used as the room name, so each direct call gets its own room.
        var callIdString = Guid.NewGuid().ToString();
        KeyValuePair<string, string>[] properties = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("ownerId", VideoChatApp.VcUser.Id.ToString()),
            new KeyValuePair<string, string>("name", callIdString),
            new KeyValuePair<string, string>("type", audioOnly ? "AO" :"N")
        };

        var room = await Post<VideoChatRoom>(WebServices.PostRoom, properties);

        if (room.IsError)
        {
            VideoChatApp.Error(AppResources.CreateGuestRoomError);
        }
        else
        {
            // The friend is notified through the socket before the local call screen opens.
            VideoChatApp.SocketServer.Emit("send", new DirectCallEvent(Friend.Id, room).ToJObject());
            ((VideoChatApp)Xamarin.Forms.Application.Current).StartVideoChatNew(room, true, Friend.DisplayName);
        }

        IsLoading = false;
    }
}
}
