using System;
using System.Globalization;
using Com.BribeRa.VideoChat.Theme;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ValueConverters
{
    /// <summary>
    /// The bubble color of a message from IsMe: the accent color for one's own (white text), white for the others' (black text).
    /// </summary>
    public class ChatMessageBackgroundColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isMe && isMe ? ThemeHelper.Theme.AccentColor : Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
