/*
 * Applies iOS page settings at construction and tracks the page's allocated size so subclasses get
 * a landscape or portrait callback when it changes. Every constructor funnels into one private
 * setup method, filling in defaults for whatever it does not take: status bar shown, no status bar
 * animation, large titles never shown, safe areas on. Layout then drives the orientation hooks
 * through OnSizeAllocated, which keeps the last size in the two private fields.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace BribeRa.Mobile.Pages {
    public abstract class BaseContentPage : ContentPage {
        /// <summary>
        /// Both start at zero, so IsLandscape is false and IsPortrait true until the first real
        /// size arrives.
        /// </summary>
        private double width;
        private double height;

        public bool IsLandscape => width > height;
        public bool IsPortrait => !IsLandscape;

        public BaseContentPage() {
            init(StatusBarHiddenMode.False, UIStatusBarAnimation.None, LargeTitleDisplayMode.Never, true);
        }

        public BaseContentPage(LargeTitleDisplayMode largeTitleMode) {
            init(StatusBarHiddenMode.False, UIStatusBarAnimation.None, largeTitleMode, true);
        }

        public BaseContentPage(StatusBarHiddenMode statusBarHiddenMode, UIStatusBarAnimation statusBarAnimation, bool useSafeAreas) {
            init(statusBarHiddenMode, statusBarAnimation, LargeTitleDisplayMode.Never, useSafeAreas);
        }

        public BaseContentPage(LargeTitleDisplayMode largeTitleMode, StatusBarHiddenMode statusBarHiddenMode, UIStatusBarAnimation statusBarAnimation, bool useSafeAreas) {
            init(statusBarHiddenMode, statusBarAnimation, largeTitleMode, useSafeAreas);
        }

        private void init(StatusBarHiddenMode statusBarMode, UIStatusBarAnimation statusBarAnimation, LargeTitleDisplayMode largeTitlesMode, bool useSafeAreas) {
            // The hidden-status-bar call returns the platform element, which is chained straight
            // into the animation setter.
            Page.SetPreferredStatusBarUpdateAnimation(Page.SetPrefersStatusBarHidden(On<Xamarin.Forms.PlatformConfiguration.iOS>(), statusBarMode), statusBarAnimation);
            Page.SetLargeTitleDisplay(On<Xamarin.Forms.PlatformConfiguration.iOS>(), largeTitlesMode);
            Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), useSafeAreas);
        }

        /// <summary>
        /// Only undoes status bar hiding; the animation, large title and safe area settings are
        /// left as they were.
        /// </summary>
        public void RestoreStatusBar() {
            Page.SetPrefersStatusBarHidden(On<Xamarin.Forms.PlatformConfiguration.iOS>(), StatusBarHiddenMode.False);
        }

        public virtual void ConfigureForLandscape() {
        }

        public virtual void ConfigureForPortrait() {
        }

        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);

            // NaN sizes are skipped and neither the stored size nor either hook changes.
            if (!double.IsNaN(width) && !double.IsNaN(height)) {
                // Hooks run only when the size really changes, so repeated layout passes at the
                // same size do not reconfigure the page.
                if (!Equals(this.width, width) || !Equals(this.height, height)) {
                    this.width = width;
                    this.height = height;

                    // A square size counts as portrait: 800 by 600 calls ConfigureForLandscape,
                    // 600 by 600 calls ConfigureForPortrait.
                    if (width > height) {
                        ConfigureForLandscape();
                    } else {
                        ConfigureForPortrait();
                    }
                }
            }
        }
    }
}
