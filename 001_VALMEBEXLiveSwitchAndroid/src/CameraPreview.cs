using Android.Content;
using Android.Views;
using Camera = Android.Hardware.Camera;

namespace VALMEBEX.LiveSwitch.Android
{
    /// <summary>
    /// Shows a camera's preview: starts the preview of the camera it is given and stops the one it had.
    /// </summary>
    public class CameraPreview : ViewGroup
    {
        private Camera camera;

        public CameraPreview(Context context) : base(context) { }

        /// <summary>
        /// The degrees the preview is turned clockwise to show upright.
        /// </summary>
        public int CameraRotation { get; private set; }

        public void SetCamera(Camera camera)
        {
            if (this.camera != null)
            {
                this.camera.StopPreview();
            }
            this.camera = camera;
            if (camera != null)
            {
                camera.StartPreview();
            }
        }

        public void SetCameraRotation(int rotation)
        {
            CameraRotation = rotation;
        }
    }
}
