using System;
using System.Globalization;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Resources;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ValueConverters
{
    /// <summary>
    /// The header of a friends group: the favourites' group "*" (see <see cref="UserFriend.GroupName"/>) by its name, the others by their letter.
    /// </summary>
    public class GroupNameValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, "*") ? AppResources.Favorites : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
