/*
 * Navigation container that turns off large titles on iOS from either constructor. On iOS only, it
 * sets the bar background to the theme's toolbar colour and the bar text to the accent colour.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Com.BribeRa.VideoChat.Theme;

namespace Com.BribeRa.VideoChat.Pages
{
    public class LargeTitleNavigationPage : NavigationPage
    {
        public LargeTitleNavigationPage()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.NavigationPage.SetPrefersLargeTitles(On<iOS>(), false);
            setTheme();
        }

        public LargeTitleNavigationPage(Page page) : base(page)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.NavigationPage.SetPrefersLargeTitles(On<iOS>(), false);
            setTheme();
        }

        private void setTheme()
        {
            // Other platforms keep the default bar colours.
            if ("iOS".Equals(Device.RuntimePlatform))
            {
                BarBackgroundColor = Color.FromHex(BribeRaVideoChatTheme.IosToolbarColor);
                BarTextColor = ThemeHelper.Theme.AccentColor;
            }
        }
    }
}
