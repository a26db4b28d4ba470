// The ids of Resources/ (drawable, raw, values), as the Android build generates them.
[assembly: global::Android.Runtime.ResourceDesignerAttribute("Com.BribeRa.VideoChat.Droid.Notifications.Resource", IsApplication = false)]

namespace Com.BribeRa.VideoChat.Droid.Notifications
{
    public partial class Resource
    {
        public partial class Color
        {
            public const int colorPrimary = 0x7f010000;
        }

        public partial class Drawable
        {
            public const int ic_call_notification_build_android = 0x7f020000;
            public const int ic_notification_small = 0x7f020001;
        }

        public partial class Raw
        {
            public const int sharp = 0x7f030000;
        }

        public partial class String
        {
            public const int call_notification_decline_button = 0x7f040000;
            public const int call_notification_open_button = 0x7f040001;
            public const int default_chat_channel_id = 0x7f040002;
            public const int default_chat_channel_name = 0x7f040003;
            public const int default_friend_request_channel_id = 0x7f040004;
            public const int default_friend_request_channel_name = 0x7f040005;
            public const int default_video_channel_id = 0x7f040006;
            public const int default_video_channel_name = 0x7f040007;
        }
    }
}
