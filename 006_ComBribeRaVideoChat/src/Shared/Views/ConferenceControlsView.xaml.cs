/*
 * Shows the call control bar for a video chat and keeps its toggle state (muted, paused, speaker)
 * in its own ConferenceControlsViewModel. User actions are reported to the host page through
 * events instead of acting on the call directly. The bindable properties AudioOnlyCall, RoomId and
 * AllowMuteAll copy their values into that view model through static change callbacks. At
 * construction, init wires the button commands and subscribes to a MessagingCenter message from
 * VideoChatPageViewModel that ends the call as a removal. Both the leave path and the removal path
 * unsubscribe from that message before raising Leave.
 */
using System;
using System.Collections.Generic;
using Com.BribeRa.VideoChat.ViewModels;
using Com.BribeRa.VideoChat.Theme;
using Com.BribeRa.VideoChat.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Messaging;
using Com.BribeRa.VideoChat.Controls;

namespace Com.BribeRa.VideoChat.Shared.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConferenceControlsView : ContentView
    {

        public event LeaveRoomEventHandler Leave;
        /// <summary>
        /// For the three toggle events, StateEventArgs.State carries the state after the flip, not
        /// before it.
        /// </summary>
        public event EventHandler<StateEventArgs> ToggleMute;
        public event EventHandler<StateEventArgs> TogglePause;
        public event EventHandler<StateEventArgs> ToggleSpeakerPhone;
        public event EventHandler ToggleMuteAll;
        public event EventHandler TogglePauseAll;
        public event EventHandler ToggleParticipants;
        public event EventHandler ShowCallMembers;

        /// <summary>
        /// Two-way and false by default. The change callback stores the value in the view model and
        /// reapplies the speaker button look.
        /// </summary>
        public static readonly BindableProperty AudioOnlyCallProperty = BindableProperty.Create(
            nameof(AudioOnlyCall),
            typeof(bool),
            typeof(ConferenceControlsView),
            false,
            BindingMode.TwoWay,
            null,
            new BindableProperty.BindingPropertyChangedDelegate(OnAudioOnlyCallChanged));
        public bool AudioOnlyCall
        {
            get { return (bool)GetValue(AudioOnlyCallProperty); }
            set { SetValue(AudioOnlyCallProperty, value); }
        }

        public static readonly BindableProperty RoomIdProperty = BindableProperty.Create(
            nameof(RoomId), typeof(string), typeof(ConferenceControlsView), null, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnRoomIdChanged));
        public string RoomId
        {
            get { return (string)GetValue(RoomIdProperty); }
            set { SetValue(RoomIdProperty, value); }
        }

        public static readonly BindableProperty AllowMuteAllProperty = BindableProperty.Create(
            nameof(AllowMuteAll), typeof(bool), typeof(ConferenceControlsView), false, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnAllowMuteAllChanged));
        public bool AllowMuteAll
        {
            get { return (bool)GetValue(AllowMuteAllProperty); }
            set { SetValue(AllowMuteAllProperty, value); }
        }

        /// <summary>
        /// Created once per instance and also used as the BindingContext, so the XAML bindings and
        /// the static property callbacks share this one object.
        /// </summary>
        ConferenceControlsViewModel ViewModel;
        public ConferenceControlsView()
        {
            InitializeComponent();
            ViewModel = new ConferenceControlsViewModel();
            BindingContext = ViewModel;
            // Runs after InitializeComponent because it uses the named buttons that the XAML
            // creates.
            init();
        }

        /// <summary>
        /// Sets mute state and icon from outside without raising ToggleMute, so callers can sync
        /// the control to a known state without getting an event back.
        /// </summary>
        public void Muted(bool mute = true)
        {
            ViewModel.Muted = mute;
            MuteAudioButton.ImageSource = mute ? "ic_mic_off_white_24dp" : "ic_mic_white_24dp";
        }

        public void Paused(bool pause = true)
        {
            ViewModel.Paused = pause;
            PauseVideoButton.ImageSource = pause ? "ic_videocam_off_white_24dp" : "ic_videocam_white_24dp";
        }

        private void OnMuteClicked()
        {
            // The icon is picked from the old state before the flip. If Muted is true, the plain
            // mic icon is shown, Muted becomes false, and ToggleMute reports State false.
            if (ViewModel.Muted)
            {
                MuteAudioButton.ImageSource = "ic_mic_white_24dp";
            }
            else
            {
                MuteAudioButton.ImageSource = "ic_mic_off_white_24dp";
            }

            ViewModel.Muted = !ViewModel.Muted;
            ToggleMute?.Invoke(this, new StateEventArgs() { State = ViewModel.Muted });
        }

        private void OnMuteAllClicked()
        {
            ToggleMuteAll?.Invoke(this, EventArgs.Empty);
        }

        private void OnPauseAllClicked()
        {
            TogglePauseAll?.Invoke(this, EventArgs.Empty);
        }

        private void OnPausedClicked()
        {
            // Same pattern as OnMuteClicked: the icon follows the old value, and the event carries
            // the new one.
            if (ViewModel.Paused)
            {
                PauseVideoButton.ImageSource = "ic_videocam_white_24dp";
            }
            else
            {
                PauseVideoButton.ImageSource = "ic_videocam_off_white_24dp";
            }

            ViewModel.Paused = !ViewModel.Paused;
            TogglePause?.Invoke(this, new StateEventArgs() { State = ViewModel.Paused });
        }

        private void OnSpeakerClicked()
        {
            // Here the flip happens first and the styling follows the new value: a filled black
            // button while the speaker is on, transparent while it is off.
            ViewModel.Speaker = !ViewModel.Speaker;

            if (ViewModel.Speaker)
            {
                SpeakerButton.IsTransparent = false;
                SpeakerButton.ButtonColor = Color.Black;
            }
            else
            {
                SpeakerButton.IsTransparent = true;
                SpeakerButton.ButtonColor = Color.Transparent;
            }

            ToggleSpeakerPhone?.Invoke(this, new StateEventArgs() { State = ViewModel.Speaker });
        }

        private void OnLeaveClicked()
        {
            // Unsubscribing first stops a later removal message from raising Leave a second time
            // for the same call.
            MessagingCenter.Unsubscribe<VideoChatPageViewModel>(this, "remove.from.video.chat");
            Leave?.Invoke(this, new LeaveRoomEventArgs());
        }

        /// <summary>
        /// Handles the removal message sent by VideoChatPageViewModel. It ends the call the same
        /// way as the leave button but marks it as a removal.
        /// </summary>
        void OnRemoved(object sender)
        {
            MessagingCenter.Unsubscribe<VideoChatPageViewModel>(this, "remove.from.video.chat");
            if (Leave != null)
            {
                // Leave is posted to the main thread because the message handler may run on
                // whatever thread sent it. Removed = true lets handlers tell a removal apart from
                // a voluntary leave.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Leave(this, new LeaveRoomEventArgs() { Removed = true });
                });
            }
        }

        void init()
        {
            CallMembersButton.Command = new Command(showCallMembers);
            ParticipantsButton.Command = new Command(toggleParticipants);

            SpeakerButton.Command = new Command(OnSpeakerClicked);
            PauseVideoButton.Command = new Command(OnPausedClicked);
            MuteAudioButton.Command = new Command(OnMuteClicked);
            EndCallButton.Command = new Command(OnLeaveClicked);

            EndCallButton.ButtonColor = ThemeHelper.Theme.AccentColor;

            // On iOS, four buttons get the shared VideoChatButton style from the application
            // resources, and the speaker toggle is hidden.
            if ("iOS".Equals(Device.RuntimePlatform))
            {
                CallMembersButton.Style = (Style)Application.Current.Resources["VideoChatButton"];
                ParticipantsButton.Style = (Style)Application.Current.Resources["VideoChatButton"];
                PauseVideoButton.Style = (Style)Application.Current.Resources["VideoChatButton"];
                MuteAudioButton.Style = (Style)Application.Current.Resources["VideoChatButton"];

                SpeakerButton.IsVisible = false;
            }

            // The subscription stays active until the user leaves or a removal message arrives;
            // both paths unsubscribe.
            MessagingCenter.Subscribe<VideoChatPageViewModel>(this, "remove.from.video.chat", OnRemoved);
        }

        /// <summary>
        /// Builds the action sheet menu. Email and link are always offered, SMS only when the
        /// device reports it can send SMS, and the mute-all, pause-all and participants entries
        /// only when AllowMuteAll is true.
        /// </summary>
        async void OnMoreOptionsTapped(object sender, EventArgs args)
        {
            var buttons = new List<string>
            {
                AppResources.InviteByEmail
            };

            var smsTask = CrossMessaging.Current.SmsMessenger;
            if (smsTask.CanSendSms)
                buttons.Add(AppResources.InviteBySms);

            buttons.Add(AppResources.InviteByLink);


            if (AllowMuteAll)
            {
                buttons.Add(AppResources.MuteAllParticipants);
                buttons.Add(AppResources.PauseAllParticipants);
                buttons.Add(AppResources.Participants);
            }

            // The chosen option comes back as its display text, so each branch below compares it
            // to the same resource strings used to build the list. Cancel or dismissing the sheet
            // matches no branch and does nothing.
            string action = await Application.Current.MainPage.DisplayActionSheet("", AppResources.Cancel, null, buttons.ToArray());

            if (Equals(action, AppResources.InviteByEmail))
            {
                // No recipient is given; the invite text is formatted with the room's RoomHashUrl.
                CrossMessaging.Current.EmailMessenger.SendEmail(null, AppResources.InviteSubject, string.Format(AppResources.InviteMessage, ViewModel.RoomHashUrl));
            }
            else if (Equals(action, AppResources.InviteBySms))
            {
                smsTask.SendSms(null, string.Format(AppResources.InviteMessage, ViewModel.RoomHashUrl));

            }
            else if (Equals(action, AppResources.InviteByLink))
            {
                // The clipboard write is not awaited, so it may finish after this method returns.
                Clipboard.SetTextAsync(ViewModel.RoomHashUrl);
            }
            else if (Equals(action, AppResources.MuteAllParticipants))
            {
                OnMuteAllClicked();
            }
            else if (Equals(action, AppResources.PauseAllParticipants))
            {
                OnPauseAllClicked();
            }
            else if (Equals(action, AppResources.Participants))
            {
                toggleParticipants();
            }
        }

        private void showCallMembers()
        {
            ShowCallMembers?.Invoke(this, EventArgs.Empty);
        }

        private void toggleParticipants()
        {
            ToggleParticipants?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Uses an as cast, so it relies on the property only being set on a
        /// ConferenceControlsView. The speaker look is rebuilt from the current Speaker value,
        /// using the same two styles as OnSpeakerClicked.
        /// </summary>
        private static void OnAudioOnlyCallChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as ConferenceControlsView;
            instance.ViewModel.AudioOnlyCall = (bool)newValue;

            if (instance.ViewModel.Speaker)
            {
                instance.SpeakerButton.IsTransparent = false;
                instance.SpeakerButton.ButtonColor = Color.Black;
            }
            else
            {
                instance.SpeakerButton.IsTransparent = true;
                instance.SpeakerButton.ButtonColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Only copies the value into the view model; nothing else in this view reacts to it.
        /// </summary>
        private static void OnRoomIdChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as ConferenceControlsView;
            instance.ViewModel.RoomId = (string)newValue;
        }

        /// <summary>
        /// Mirrors the flag into the view model; OnMoreOptionsTapped reads the bindable property
        /// itself when building the menu.
        /// </summary>
        private static void OnAllowMuteAllChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as ConferenceControlsView;
            instance.ViewModel.AllowMuteAll = (bool)newValue;
        }
    }
}
