using System;
using System.Globalization;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ValueConverters
{
    /// <summary>
    /// True when the text has a value, so that empty fields stay hidden.
    /// </summary>
    public class EmptyStringValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
