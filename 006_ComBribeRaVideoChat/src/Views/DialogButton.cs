/*
 * Defines a dialog button whose background is transparent on Android and white on every other
 * platform. It also carries a bindable IsDestructive flag, which defaults to false, for callers to
 * read.
 */
using System;

using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Views
{
    public class DialogButton : Button
    {
        public bool IsDestructive
        {
            get { return (bool)GetValue(IsDestructiveProperty); }
            set { SetValue(IsDestructiveProperty, value); }
        }

        public DialogButton()
        {
            if (Device.RuntimePlatform.Equals(Device.Android))
                BackgroundColor = Color.Transparent;
            else
                BackgroundColor = Color.White;
        }

        public static readonly BindableProperty IsDestructiveProperty = BindableProperty.Create("IsDestructive", typeof(bool), typeof(DialogButton), false);
    }
}
