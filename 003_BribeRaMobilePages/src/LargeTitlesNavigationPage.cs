/*
 * Abstract navigation page that turns off iOS large titles and then calls the subclass's SetTheme,
 * in both its empty form and the one built with a root page.
 */
using Xamarin.Forms;

namespace BribeRa.Mobile.Pages {
    public abstract class LargeTitlesNavigationPage : NavigationPage {
        
        public LargeTitlesNavigationPage() {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.NavigationPage.SetPrefersLargeTitles(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            SetTheme();
        }

        public LargeTitlesNavigationPage(Page page) : base(page) {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.NavigationPage.SetPrefersLargeTitles(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            SetTheme();
        }

        /// <summary>
        /// Runs from the base constructor, so an override executes before the subclass constructor
        /// body and cannot rely on fields that body sets.
        /// </summary>
        public abstract void SetTheme();
    }
}
