/*
 * Abstract page, built on AutoScrollForListViewPage with the same four constructor forms, that
 * exposes a ViewDidLoad method and an event so listeners can be told when it is called. The method
 * only raises the event and keeps no state about whether it has already run.
 */
using System;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BribeRa.Mobile.Pages {
    public abstract class ViewDidLoadAwarePage : AutoScrollForListViewPage {
        public event EventHandler ViewDidLoadCalled;

        public ViewDidLoadAwarePage() : base() {
        }
        public ViewDidLoadAwarePage(LargeTitleDisplayMode largeTitleMode) : base(largeTitleMode) {
        }

        public ViewDidLoadAwarePage(StatusBarHiddenMode statusBarHiddenMode, UIStatusBarAnimation statusBarAnimation, bool useSafeAreas) : base(statusBarHiddenMode, statusBarAnimation, useSafeAreas) {
        }

        public ViewDidLoadAwarePage(LargeTitleDisplayMode largeTitleMode, StatusBarHiddenMode statusBarHiddenMode, UIStatusBarAnimation statusBarAnimation, bool useSafeAreas) : base(largeTitleMode, statusBarHiddenMode, statusBarAnimation, useSafeAreas) {
        }

        /// <summary>
        /// Each call raises ViewDidLoadCalled with the page as sender and empty event args; with no
        /// subscribers the null-conditional makes the call do nothing.
        /// </summary>
        public void ViewDidLoad() {
            ViewDidLoadCalled?.Invoke(this, new EventArgs());
        }
    }
}
