/*
 * Declares what a theme exposes: a method that builds a ResourceDictionary, plus read-only colors,
 * paddings and font sizes.
 */
using Xamarin.Forms;

namespace Com.BribeRa.Mobile.Theme.Models
{
    public interface ITheme
    {
        ResourceDictionary InitializeTheme();
        Color PrimaryColor { get; }
        Color PrimaryColorDark { get; }
        Color AccentColor { get; }

        Color PageBackgroundColor { get; }

        //Text Colors
        Color HeaderTextColor { get; }
        Color PageTextColor { get; }
        Color ButtonTextColor { get; }
        Color ListGroupHeaderTextColor { get; }
        Color ListGroupHeaderBackgroundColor { get;}

        /// <summary>
        /// Paddings and font sizes are plain ints, so their unit is left to the code that applies
        /// them.
        /// </summary>
        int InnerPadding { get; }

        int OuterPadding { get; }

        Color LoginGradientStart { get; }
        Color LoginGradientEnd { get; }
        int EntryLabelFontSize { get; }
        int EntryFontSize { get; }
        int FontSize { get; }

    }
}
