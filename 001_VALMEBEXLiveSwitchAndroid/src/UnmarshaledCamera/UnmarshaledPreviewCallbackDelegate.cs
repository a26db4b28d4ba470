using System;
using Java.Interop;

namespace VALMEBEX.LiveSwitch.Android.UnmarshaledCamera
{
    /// <summary>
    /// Receives each preview frame as the reference of the Java byte array that holds it.
    /// </summary>
    public class UnmarshaledPreviewCallbackDelegate
    {
        private readonly Action<JniObjectReference> previewFrame;

        public UnmarshaledPreviewCallbackDelegate(Action<JniObjectReference> previewFrame)
        {
            this.previewFrame = previewFrame;
        }

        public void OnPreviewFrame(JniObjectReference data)
        {
            previewFrame(data);
        }
    }
}
