/*
 * A view that holds playback settings and passes init, stop, release, mute, pause and orientation
 * commands to callbacks assigned from outside; the view does no media work itself. IsPlaying
 * guards Init, so the init callback runs once until Stop or Release clears the flag.
 */
using System;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Controls
{
    public class OpenTokPlayer : View
    {
        public bool IsPlaying { get; set; }

        public string RoomId { get; set; }

        public bool AudioOnly { get; set; }

        public Action InitAction;

        public Action StopAction;

        public Action ReleaseAction;

        public Action OrientationChange;

        public Action<bool> MuteAction;

        public Action<bool> PauseAction;

        public OpenTokPlayer()
        {
        }

        public void Init()
        {
            // If no init callback is assigned yet, nothing happens and IsPlaying stays false, so a
            // later call can still start playback.
            if (InitAction != null && !IsPlaying)
            {
                IsPlaying = true;
                InitAction();
            }
        }

        public void Stop()
        {
            IsPlaying = false;
            StopAction?.Invoke();
        }

        public void OrientationChanged()
        {
            OrientationChange?.Invoke();
        }

        public void Release()
        {
            IsPlaying = false;
            ReleaseAction?.Invoke();
        }

        public void Mute(bool mute)
        {
            MuteAction?.Invoke(mute);
        }

        public void Pause(bool pause)
        {
            PauseAction?.Invoke(pause);
        }
    }
}
