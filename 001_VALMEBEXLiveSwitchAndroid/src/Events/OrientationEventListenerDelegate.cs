/*
 * Lets a lambda receive device orientation readings: the base OrientationEventListener samples the
 * sensor at the given rate once enabled, and each reading goes straight to the stored action.
 */
using System;
using Android.Content;
using Android.Hardware;
using Android.Views;

namespace VALMEBEX.LiveSwitch.Android.Events
{
    public class OrientationEventListenerDelegate : OrientationEventListener
    {
        private readonly Action<int> orientationChanged;

        public OrientationEventListenerDelegate(Context context, SensorDelay rate, Action<int> orientationChanged) : base(context, rate)
        {
            this.orientationChanged = orientationChanged;
        }

        public override void OnOrientationChanged(int orientation)
        {
            orientationChanged(orientation);
        }
    }
}
