/*
 * Abstract page base that forwards each of its four constructors unchanged to the matching
 * BaseContentPage constructor and adds no behavior of its own, so the status bar, large title and
 * safe area settings all come from BaseContentPage.
 */
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BribeRa.Mobile.Pages {
    public abstract class AutoScrollForListViewPage : BaseContentPage {
        public AutoScrollForListViewPage() : base() {
        }
        public AutoScrollForListViewPage(LargeTitleDisplayMode largeTitleMode) : base(largeTitleMode) {
        }

        public AutoScrollForListViewPage(StatusBarHiddenMode statusBarHiddenMode, UIStatusBarAnimation statusBarAnimation, bool useSafeAreas) : base(statusBarHiddenMode, statusBarAnimation, useSafeAreas) {
        }

        public AutoScrollForListViewPage(LargeTitleDisplayMode largeTitleMode, StatusBarHiddenMode statusBarHiddenMode, UIStatusBarAnimation statusBarAnimation, bool useSafeAreas) : base(largeTitleMode, statusBarHiddenMode, statusBarAnimation, useSafeAreas) {
        }
    }
}
