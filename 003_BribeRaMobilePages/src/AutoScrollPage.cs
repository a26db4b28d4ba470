/*
 * Abstract page base whose four constructors pass their arguments straight to the matching
 * BaseContentPage constructor, adding nothing else; any iOS status bar, large title or safe area
 * setup happens in BaseContentPage.
 */
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BribeRa.Mobile.Pages {
    public abstract class AutoScrollPage : BaseContentPage {
        public AutoScrollPage() : base() {
        }
        public AutoScrollPage(LargeTitleDisplayMode largeTitleMode) : base(largeTitleMode) {
        }

        public AutoScrollPage(StatusBarHiddenMode statusBarHiddenMode, UIStatusBarAnimation statusBarAnimation, bool useSafeAreas) : base(statusBarHiddenMode, statusBarAnimation, useSafeAreas) {
        }

        public AutoScrollPage(LargeTitleDisplayMode largeTitleMode, StatusBarHiddenMode statusBarHiddenMode, UIStatusBarAnimation statusBarAnimation, bool useSafeAreas) : base(largeTitleMode, statusBarHiddenMode, statusBarAnimation, useSafeAreas) {
        }
    }
}
