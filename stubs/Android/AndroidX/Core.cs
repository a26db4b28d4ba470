// Stand-in for androidx.core.app and androidx.core.content: the compat notification builder and its actions, the compat notification manager posting to the device's, and the compat colour lookup.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Uri = Android.Net.Uri;

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        public const int PriorityMax = 2;

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; private set; }
            public string Title { get; private set; }
            public PendingIntent ActionIntent { get; private set; }

            public class Builder : Java.Lang.Object
            {
                private readonly Action action;

                public Builder(int icon, string title, PendingIntent intent)
                {
                    action = new Action(icon, title, intent);
                }

                public Action Build()
                {
                    return action;
                }
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();
            private readonly List<Notification.Action> actions = new List<Notification.Action>();

            /// <summary>
            /// The context is ignored, and only the channel id is kept.
            /// </summary>
            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetPriority(int priority)
            {
                notification.Priority = priority;
                return this;
            }

            public Builder SetCategory(string category)
            {
                notification.Category = category;
                return this;
            }

            public Builder SetLargeIcon(Bitmap icon)
            {
                notification.LargeIcon = icon;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.SmallIcon = icon;
                return this;
            }

            public Builder SetColor(int argb)
            {
                notification.Color = argb;
                return this;
            }

            public Builder SetDefaults(int defaults)
            {
                notification.Defaults = defaults;
                return this;
            }

            public Builder SetTimeoutAfter(long durationMs)
            {
                notification.TimeoutAfter = durationMs;
                return this;
            }

            public Builder SetSound(Uri sound)
            {
                notification.Sound = sound;
                return this;
            }

            public Builder SetVibrate(long[] pattern)
            {
                notification.Vibrate = pattern;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetTicker(string tickerText)
            {
                notification.TickerText = tickerText;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            /// <summary>
            /// The highPriority flag is ignored and only the intent is kept.
            /// </summary>
            public Builder SetFullScreenIntent(PendingIntent intent, bool highPriority)
            {
                notification.FullScreenIntent = intent;
                return this;
            }

            public Builder AddAction(Action action)
            {
                actions.Add(new Notification.Action(action.Icon, action.Title, action.ActionIntent));
                return this;
            }

            /// <summary>
            /// Every call returns the same Notification, so setter calls made after Build also
            /// change notifications that were already built, whereas Android builds a new one on
            /// each call.
            /// </summary>
            public Notification Build()
            {
                notification.Actions = actions.ToArray();
                return notification;
            }
        }
    }

    public sealed class NotificationManagerCompat
    {
        private readonly NotificationManager manager;

        private NotificationManagerCompat(NotificationManager manager)
        {
            this.manager = manager;
        }

        public static NotificationManagerCompat From(Context context)
        {
            return new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));
        }

        public void Notify(int id, Notification notification)
        {
            manager.Notify(id, notification);
        }

        public void Cancel(int id)
        {
            manager.Cancel(id);
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id)
        {
            return context.Resources.GetColor(id);
        }
    }
}
