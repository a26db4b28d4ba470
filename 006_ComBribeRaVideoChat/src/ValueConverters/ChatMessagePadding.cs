using System;
using System.Globalization;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ValueConverters
{
    /// <summary>
    /// The row padding of a message from IsMe: one's own messages keep a wide margin on the left, the others' on the right.
    /// </summary>
    public class ChatMessagePadding : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isMe && isMe ? new Thickness(64, 0, 16, 0) : new Thickness(16, 0, 64, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
