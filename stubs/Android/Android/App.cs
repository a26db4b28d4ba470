// Stand-in for android.app: services and activities, pending intents that start their activity when sent, notifications, channels, and the device's notification manager keeping what is posted.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Uri = Android.Net.Uri;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; private set; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string DataHost { get; set; }
    }

    public class Service : Context
    {
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Only sets the flag; Android also goes on to destroy the activity and call OnDestroy,
        /// which never happens in this stub.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
        }

        /// <summary>
        /// Calls OnCreate alone, with a null bundle; Android follows onCreate with onStart and
        /// onResume, which this stub never calls.
        /// </summary>
        internal void Create(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        CancelCurrent = 0x10000000
    }

    /// <summary>
    /// An intent handed to another party (the notification shade) to be sent later as its creator.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Context context;

        private PendingIntent(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            this.context = context;
            RequestCode = requestCode;
            Intent = intent;
            Flags = flags;
        }

        public int RequestCode { get; private set; }
        public Intent Intent { get; private set; }
        public PendingIntentFlags Flags { get; private set; }

        /// <summary>
        /// Always returns a new object and stores the flags without acting on them, unlike Android,
        /// which hands back a matching existing PendingIntent and, with CancelCurrent, cancels it
        /// first.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, requestCode, intent, flags);
        }

        /// <summary>
        /// Starts the activity on every send even with OneShot set; on Android a one-shot intent is
        /// cancelled after its first send, and later sends throw CanceledException.
        /// </summary>
        public void Send()
        {
            context.StartActivity(Intent);
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        All = -1,
        Sound = 1,
        Vibrate = 2,
        Lights = 4
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public string TickerText { get; internal set; }
        public string Category { get; internal set; }
        public int Priority { get; internal set; }
        public int SmallIcon { get; internal set; }
        public Bitmap LargeIcon { get; internal set; }
        public int Color { get; internal set; }
        public int Defaults { get; internal set; }
        public Uri Sound { get; internal set; }
        public long[] Vibrate { get; internal set; }
        public long TimeoutAfter { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public PendingIntent FullScreenIntent { get; internal set; }
        public Action[] Actions { get; internal set; }

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent actionIntent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = actionIntent;
            }

            public int Icon { get; private set; }
            public string Title { get; private set; }
            public PendingIntent ActionIntent { get; private set; }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public NotificationImportance Importance { get; private set; }
    }

    /// <summary>
    /// The device's notification service: its channels, and the notifications posted and not cancelled, by id.
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Device = new NotificationManager();

        private readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        private readonly SortedDictionary<int, Notification> posted = new SortedDictionary<int, Notification>();

        public IDictionary<int, Notification> Posted
        {
            get
            {
                lock (posted)
                {
                    return new SortedDictionary<int, Notification>(posted);
                }
            }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (posted)
            {
                channels[channel.Id] = channel;
            }
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (posted)
            {
                return channels.TryGetValue(channelId, out var channel) ? channel : null;
            }
        }

        /// <summary>
        /// Since Android 8 a notification on a channel that was never created is not shown.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (posted)
            {
                if (!channels.ContainsKey(notification.ChannelId ?? ""))
                {
                    Log.Error("NotificationService", "No Channel found for notification " + id + " on channel " + notification.ChannelId);
                    return;
                }
                posted[id] = notification;
            }
        }

        public void Cancel(int id)
        {
            lock (posted)
            {
                posted.Remove(id);
            }
        }
    }
}
