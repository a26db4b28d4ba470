/*
 * Holds the state and derived visibility flags for the in-call control bar. Setting AudioOnlyCall
 * or AllowMuteAll raises change notifications for each computed flag that depends on it, because
 * those getter-only properties raise none of their own. Muted, Paused, Speaker and RoomId are
 * plain auto-properties, so bindings are not told when they change.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.SocketServer;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.SocketServer.Events;

namespace Com.BribeRa.VideoChat.ViewModels
{
public class ConferenceControlsViewModel : VideoChatViewModel
{
    public ConferenceControlsViewModel ()
	{
	}

    bool audioOnly;
    bool allowMuteAll;

    public bool AudioOnlyCall
    {
        get
        {
            return audioOnly;
        }
        set
        {
            audioOnly = value;
            // Audio-only turns Speaker off and a video call turns it on; no notification is raised
            // for Speaker here.
            Speaker = !value;
            OnPropertyChanged("AudioOnlyCall");
            OnPropertyChanged("AllowVideoPause");
            OnPropertyChanged("AllowSpeakerPhone");
            OnPropertyChanged("ShowAudioParticipants");
        }
    }
    public bool Muted { get; set; }
    public bool Paused { get; set; }
    public bool Speaker { get; set; }
    public string RoomId { get; set; }

    public bool AllowVideoPause
    {
        get
        {
            return !AudioOnlyCall;
        }
    }

    public bool AllowSpeakerPhone
    {
        get
        {
            // True only on Android during an audio-only call; every other platform and every video
            // call hides the speakerphone control.
            return "Android".Equals(Device.RuntimePlatform) && AudioOnlyCall;
        }
    }

    public bool AllowMuteAll
    {
        get
        {
            return allowMuteAll;
        }
        set
        {
            allowMuteAll = value;
            OnPropertyChanged("AllowMuteAll");
            OnPropertyChanged("ShowAudioParticipants");
        }
    }

    public string RoomHashUrl
    {
        get
        {
            // Built from RoomId on each read, so RoomId "abc" gives ".../call/abc"; a null RoomId
            // leaves the segment empty.
            return string.Format("https://video-chat.example/#/call/{0}", RoomId);
        }
    }

    public bool ShowAudioParticipants
    {
        get
        {
            // The two participant lists are mutually exclusive: with AllowMuteAll true,
            // ShowOwnerParticipants wins even in an audio-only call.
            return AudioOnlyCall && !AllowMuteAll;
        }
    }

    public bool ShowOwnerParticipants
    {
        get
        {
            return AllowMuteAll;
        }
    }

    public ObservableCollection<Message> Messages = new ObservableCollection<Message>();
}
}
