/*
 * Adapts a C# action to Android's View.IOnLayoutChangeListener, so a lambda can be registered for
 * layout changes without writing a listener class.
 */
using System;
using Android.Views;

namespace VALMEBEX.LiveSwitch.Android.Events
{
    public class OnLayoutChangeListenerDelegate : View.IOnLayoutChangeListener
    {
        private readonly Action<View, int, int, int, int, int, int, int, int> layoutChange;

        public OnLayoutChangeListenerDelegate(Action<View, int, int, int, int, int, int, int, int> layoutChange)
        {
            this.layoutChange = layoutChange;
        }

        public void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
        {
            // Passes the new bounds first, then the old ones, in the platform's order.
            layoutChange(v, left, top, right, bottom, oldLeft, oldTop, oldRight, oldBottom);
        }
    }
}
