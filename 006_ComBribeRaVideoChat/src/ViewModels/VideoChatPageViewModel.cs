/*
 * Drives an active call. It sends owner moderation commands over the shared socket, fetches a call
 * token and opens the media session, and turns incoming socket events into page events.
 * Construction has side effects: it attaches a socket handler, announces the answer when the user
 * isn't the owner, and subscribes to the room's call channel. UnscubscribeToCall undoes the
 * handler and the subscription and sets leavingCall, after which RefreshRoomMembers does nothing.
 * Toggle-media events are split into room-wide and per-user events, and a ban or kick aimed at the
 * current user becomes a MessagingCenter message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Services;
using Com.BribeRa.VideoChat.SocketServer.Core;
using Com.BribeRa.VideoChat.SocketServer.Events;
using Com.BribeRa.VideoChat.Constants;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class VideoChatPageViewModel : VideoChatWebServiceViewModel
    {
        /// <summary>
        /// The All events fire when a toggle-media event targets user id 0; MuteReceived and
        /// PauseReceived fire for any other target.
        /// </summary>
        public event EventHandler MuteAllReceived;
        public event EventHandler PauseAllReceived;
        public event EventHandler MembersRefreshed;
        public event EventHandler MuteReceived;
        public event EventHandler PauseReceived;

        public VideoChatRoom Room { get; set; }
        public bool AudioOnlyCall
        {
            get
            {
                return Room.AudioOnly;
            }
        }

        public bool DirectCall { get; set; }

        public string DirectCallName { get; set; }

        private bool showCalling;
        public bool ShowCalling { get { return showCalling; } set { showCalling = value; OnPropertyChanged(nameof(ShowCalling)); } }

        public VideoChatPageViewModel(VideoChatRoom room, bool directCall, string directCallName)
        {
            Room = room;
            // Chained assignment: DirectCall takes directCall, and the same value goes to
            // ShowCalling, which raises its change notice.
            ShowCalling = DirectCall = directCall;

            DirectCallName = directCallName;
            // Attached here and detached only in UnscubscribeToCall; until then the shared socket
            // keeps a reference to this instance.
            VideoChatApp.SocketServerViewModel.AddSocketEventHandler(socketServerEventHandler);
            CallAnswered();
            VideoChatApp.SubscribeToCall(Room.Id);
        }

        /// <summary>
        /// Two steps that stop at the first failure: the server issues a token for this room, then
        /// the platform OpenTok service opens the room's session with that token. Each failure
        /// shows its own error and returns false.
        /// </summary>
        public async Task<bool> GetOpenTokToken()
        {
            var openTokTokenCreate = await Post<OpenTokToken>(string.Format(WebServices.PostOpenTokToken, Room.Id), new System.Collections.Generic.KeyValuePair<string, string>[] { }, "GetOpenTokToken");
            if (openTokTokenCreate.IsError)
            {
                VideoChatApp.Error(AppResources.OpenTokTokenError);
                return false;
            }
            else if (!await DependencyService.Get<IOpenTokService>().CreateSession(Room.OpentokSessionId, openTokTokenCreate.Token))
            {
                VideoChatApp.Error(AppResources.OpenTokSessionError);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Sends userId, deviceId and clientId as form values to a URL built from meetingHash, and
        /// returns the response unchecked.
        /// </summary>
        private async Task<OpenTokToken> GetLiveSwitchRegisterToken(string meetingHash, string userId, string deviceId, string clientId)
        {
            var keyValues = new System.Collections.Generic.KeyValuePair<string, string>[] { new System.Collections.Generic.KeyValuePair<string, string>("userId", userId),
                                                                                            new System.Collections.Generic.KeyValuePair<string, string>("deviceId", deviceId),
                                                                                            new System.Collections.Generic.KeyValuePair<string, string>("clientId", clientId)
            };
            return await Post<OpenTokToken>(string.Format(WebServices.PostLiveSwitchRegisterToken, meetingHash), keyValues, "GetLiveSwitchRegisterToken");
        }

        public void MuteAll()
        {
            // Unlike MuteUser, no user id is passed; the socket handler in this class reads a user
            // id of 0 as a room-wide command.
            VideoChatApp.SocketServer.Emit("send", new OwnerMediaEvent(Room.Id, "audio").ToJObject());
        }

        public void PauseAll()
        {
            VideoChatApp.SocketServer.Emit("send", new OwnerMediaEvent(Room.Id, "video").ToJObject());
        }

        public void BanUser(int userId)
        {
            // Ban and kick send different event types, but the handler below treats both the same
            // way when they target the current user.
            VideoChatApp.SocketServer.Emit("send", new BanCallEvent(Room.Id, userId).ToJObject());
        }

        public void RemoveUser(int userId)
        {
            VideoChatApp.SocketServer.Emit("send", new KickCallEvent(Room.Id, userId).ToJObject());
        }

        public void MuteUser(int userId)
        {
            VideoChatApp.SocketServer.Emit("send", new OwnerMediaEvent(Room.Id, "audio", userId).ToJObject());
        }

        public void PauseUser(int userId)
        {
            VideoChatApp.SocketServer.Emit("send", new OwnerMediaEvent(Room.Id, "video", userId).ToJObject());
        }

        public void CallAnswered()
        {
            // Only participants who aren't the owner announce that they answered; the owner emits
            // nothing.
            if (!Room.IsOwner)
            {
                VideoChatApp.SocketServer.Emit("send", new AnswerCallEvent(Room.Id).ToJObject());
            }
        }

        private bool leavingCall;
        public void UnscubscribeToCall()
        {
            // Set first so that any RefreshRoomMembers call starting afterwards skips its request.
            leavingCall = true;
            VideoChatApp.SocketServerViewModel.RemoveSocketEventHandler(socketServerEventHandler);
            VideoChatApp.UnsubscribeToCall(Room.Id);
        }

        public async Task RefreshRoomMembers()
        {
            if (!leavingCall)
            {
                var callMembers = await GetList<VideoChatMember>(string.Format(WebServices.GetRoomMembers, Room.Id), "RefreshRoomMembers");
                // On a null or error result, Room.Members keeps its old list and MembersRefreshed
                // isn't raised.
                if (callMembers!=null && !callMembers.IsError)
                {
                    // Copies the items into a new list, so Room.Members doesn't share the
                    // response's collection.
                    Room.Members = new List<VideoChatMember>(callMembers.Items);
                    MembersRefreshed?.Invoke(this, new EventArgs());
                }
            }
        }

        private void socketServerEventHandler(object sender, EventReceivedEventArgs args)
        {
            // Every event is logged with its name and full payload before it's dispatched,
            // including events that no case below handles.
            AnalyticsHelper.JustLog("SocketEventReceivedInVideoChatPage", new Dictionary<string, string>
                {
                    {"Event", GetEventName(args.Response) },
                    {"Data", args.Response.GetResponse().ToString() }
                });
            switch (GetEventName(args.Response))
            {
                case "call:members:toggle-media":
                    {
                        var response = ((JObject) args.Response.GetResponse()).ToObject<OwnerMediaEvent>();
                        // Ignores events the current user requested, so an owner's own mute-all or
                        // pause-all doesn't act on their own device.
                        if (Equals(response?.Data?.RequesterId, VideoChatApp.VcUser.Id))
                        {
                            break;
                        }
                        // A user id of 0 marks a room-wide command. IsMute and IsVideo are checked
                        // separately, so one event could raise both events of its branch.
                        if (response?.Data?.UserId == 0) // ALL USERS
                        {
                            if (response.Data.IsMute())
                            {
                                MuteAllReceived?.Invoke(this, new EventArgs());
                            }
                            if (response.Data.IsVideo())
                            {
                                PauseAllReceived?.Invoke(this, new EventArgs());
                            }
                            break;
                        }
                        else
                        {
                            // Any non-zero user id reaches this branch; the id isn't compared with
                            // the current user's id before the events are raised.
                            if (response.Data.IsMute())
                            {
                                MuteReceived?.Invoke(this, new EventArgs());
                            }
                            if (response.Data.IsVideo())
                            {
                                PauseReceived?.Invoke(this, new EventArgs());
                            }
                            break;
                        }
                    }
                case "call:members:ban":
                case "call:members:kick":
                    {
                        var response = ((JObject) args.Response.GetResponse()).ToObject<BanCallEvent>();
                        // Only an event that targets the current user's id sends
                        // remove.from.video.chat; bans and kicks of other users are ignored here.
                        if (Equals(response?.Data?.UserId, VideoChatApp.VcUser.Id))
                        {
                            MessagingCenter.Send(this, "remove.from.video.chat");
                        }
                        break;
                    }
            }
        }
    }
}
