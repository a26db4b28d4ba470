/*
 * A view that records publishing state (muted, paused, speaker, audio-only) and passes start,
 * stop, toggle, speaker, orientation and camera-switch commands to callbacks set from outside.
 * Start runs its callback once until Stop clears IsStreaming. The stored camera direction lets
 * SwitchCamera alternate between front and rear.
 */
using System;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Controls
{
    public class OpenTokStreamer : View
    {
        public bool IsStreaming { get; private set; }

        public string RoomId { get; set; }

        public bool AudioOnly { get; set; }

        public bool Speaker { get; set; }

        public bool Muted { get; set; }

        public bool Paused { get; set; }

        public Action StartAction;

        public Action StopAction;

        public Action<bool> ToggleAudioAction;

        public Action<bool> ToggleVideoAction;

        public Action<bool> SpeakerPhoneAction;

        public Action OrientationChange;

        public Action<CameraDirection> ChangeCameraAction;

        /// <summary>
        /// Starts at the enum's default value; unless that default is Front, the first switch
        /// selects Front.
        /// </summary>
        private CameraDirection CameraDirection;

        public OpenTokStreamer()
        {

        }

        public void Start()
        {
            // Without a start callback the call is ignored and IsStreaming stays false.
            if (StartAction != null && !IsStreaming)
            {
                IsStreaming = true;
                StartAction();
            }
        }

        public void Stop()
        {
            IsStreaming = false;
            StopAction?.Invoke();
        }

        public void OrientationChanged()
        {
            OrientationChange?.Invoke();
        }

        public void ToggleAudio(bool mute)
        {
            Muted = mute;
            ToggleAudioAction?.Invoke(mute);
        }

        public void ToggleVideo(bool pause)
        {
            // Audio-only streams ignore video toggles: neither Paused nor the callback changes.
            if (!AudioOnly)
            {
                Paused = pause;
                ToggleVideoAction?.Invoke(pause);
            }
        }

        public void UseSpeakerPhone(bool speaker)
        {
            Speaker = speaker;
            SpeakerPhoneAction?.Invoke(speaker);
        }

        public void SwitchCamera()
        {
            if (ChangeCameraAction != null)
            {
                // Example: after a switch to Rear, the next call sends Front. The direction is
                // stored only after the callback returns, so a callback that throws leaves it
                // unchanged.
                if (CameraDirection.Front.Equals(CameraDirection))
                {
                    ChangeCameraAction(CameraDirection.Rear);
                    CameraDirection = CameraDirection.Rear;
                }
                else
                {
                    ChangeCameraAction(CameraDirection.Front);
                    CameraDirection = CameraDirection.Front;
                }
            }
        }
    }
}
