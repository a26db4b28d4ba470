/*
 * Supplies the app's theme values to BaseTheme: colors built from hex strings, plus paddings and
 * font sizes.
 */
using Com.BribeRa.Mobile.Theme.Models;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Theme
{
    public class BribeRaVideoChatTheme : BaseTheme, ITheme
    {
        /// <summary>
        /// Public constants let the hex strings be used without a theme instance.
        /// </summary>
        public const string PrimaryColorHex = "#303840";
        public const string IosToolbarColor = "#F9F9F9";

        /// <summary>
        /// Each getter builds a new Color from its hex string on every read.
        /// </summary>
        public override Color PrimaryColor { get { return Color.FromHex(PrimaryColorHex); } }
        public override Color PrimaryColorDark { get { return Color.FromHex("#090B0C"); } }
        public override Color AccentColor { get { return Color.FromHex("#5660f2"); } }
        public override Color PageBackgroundColor { get { return Color.FromHex("#ECF0F1"); } }
        public override Color HeaderTextColor { get { return Color.FromHex("#737373"); } }
        public override Color PageTextColor { get { return Color.FromHex("#737373"); } }
        public override Color ButtonTextColor { get { return Color.White; } }
        /// <summary>
        /// Inner and outer padding are both 16, the same as the body and entry font sizes.
        /// </summary>
        public override int InnerPadding { get { return 16; } }
        public override int OuterPadding { get { return 16; } }
        public override Color LoginGradientStart { get { return Color.FromHex("#bb64ff"); } }
        public override Color LoginGradientEnd { get { return Color.FromHex("#381E4C"); } }
        public override int EntryFontSize { get { return 16; } }
        /// <summary>
        /// Entry labels use 14, two points smaller than entry text at 16.
        /// </summary>
        public override int EntryLabelFontSize { get { return 14; } }
        public override int FontSize { get { return 16; } }
    }
}
