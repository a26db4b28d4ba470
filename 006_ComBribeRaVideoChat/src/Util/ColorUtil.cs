using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Util
{
    public static class ColorUtil
    {
        /// <summary>
        /// The color as #AARRGGBB.
        /// </summary>
        public static string ColorToHex(Color color)
        {
            return color.ToHex();
        }
    }
}
