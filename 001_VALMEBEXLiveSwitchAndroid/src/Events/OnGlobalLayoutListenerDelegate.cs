using System;
using Android.Views;

namespace VALMEBEX.LiveSwitch.Android.Events
{
    /// <summary>
    /// Hands itself to the action, so the action can remove it.
    /// </summary>
    public class OnGlobalLayoutListenerDelegate : ViewTreeObserver.IOnGlobalLayoutListener
    {
        private readonly Action<ViewTreeObserver.IOnGlobalLayoutListener> globalLayout;

        public OnGlobalLayoutListenerDelegate(Action<ViewTreeObserver.IOnGlobalLayoutListener> globalLayout)
        {
            this.globalLayout = globalLayout;
        }

        public void OnGlobalLayout()
        {
            globalLayout(this);
        }
    }
}
