/*
 * Supplies one fixed theme by overriding base-class properties with constant colors and spacing.
 * Each color getter parses its hex string again on every read through Color.FromHex. Button and
 * list group header text use Color.White, and both paddings return 16.
 */
using Xamarin.Forms;

namespace Com.BribeRa.Mobile.Theme.Models
{
    public class BribeRaCorporateTheme : BaseTheme
    {
        public BribeRaCorporateTheme()
        {
            
        }

        public override Color PrimaryColor
        {
            get { return Color.FromHex("#353B4A");}
        }

        public override Color PrimaryColorDark
        {
            get { return Color.FromHex("#2A2F3B"); }
        }

        public override Color AccentColor
        {
            get { return Color.FromHex("#389DC6"); }
        }

        public override Color PageBackgroundColor
        {
            get { return Color.FromHex("#ECF0F1"); }
        }

        public override Color HeaderTextColor
        {
            get { return Color.FromHex("#737373"); }
        }

        /// <summary>
        /// Returns the same hex value as HeaderTextColor.
        /// </summary>
        public override Color PageTextColor
        {
            get { return Color.FromHex("#737373"); }
        }

        public override Color ButtonTextColor
        {
            get { return Color.White; }
        }

        public override Color ListGroupHeaderTextColor
        {
            get { return Color.White; }
        }

        public override int InnerPadding
        {
            get { return 16; }
        }

        public override int OuterPadding
        {
            get { return 16; }
        }

        /// <summary>
        /// The gradient uses the same hex values as PrimaryColor and AccentColor, but as separate
        /// literals, so changing either of those properties does not move the gradient.
        /// </summary>
        public override Color LoginGradientStart
        {
            get { return Color.FromHex("#353B4A"); }
        }

        public override Color LoginGradientEnd
        {
            get { return Color.FromHex("#389DC6"); }
        }
    }
}
