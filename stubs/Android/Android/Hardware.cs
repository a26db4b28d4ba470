// Stand-in for android.hardware.Camera: a back (0) and a front (1) device whose preview thread hands NV21 test-pattern frames, at the size and top fps set, to the preview callback.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Graphics;

namespace Android.Hardware
{
    public enum CameraFacing
    {
        Back = 0,
        Front = 1
    }

    public enum SensorDelay
    {
        Normal = 3
    }

    public class Camera : Java.Lang.Object
    {
        private static readonly CameraFacing[] facings = { CameraFacing.Back, CameraFacing.Front };
        private static readonly int[] orientations = { 90, 270 };
        private static readonly bool[] opened = new bool[2];

        private readonly int cameraId;
        private Parameters parameters = new Parameters();
        private volatile IPreviewCallback previewCallback;
        private volatile bool previewing;
        private Thread previewThread;

        private Camera(int cameraId)
        {
            this.cameraId = cameraId;
        }

        public static int NumberOfCameras
        {
            get { return facings.Length; }
        }

        public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo)
        {
            cameraInfo.Facing = facings[cameraId];
            cameraInfo.Orientation = orientations[cameraId];
        }

        public static Camera Open(int cameraId)
        {
            lock (opened)
            {
                if (opened[cameraId])
                {
                    throw new Exception("Fail to connect to camera service");
                }
                opened[cameraId] = true;
            }
            return new Camera(cameraId);
        }

        public Parameters GetParameters()
        {
            return parameters.Copy();
        }

        public void SetParameters(Parameters parameters)
        {
            // Every value is taken as given, where Android throws on a size, fps range or focus
            // mode the camera does not support.
            this.parameters = parameters.Copy();
        }

        public void SetDisplayOrientation(int degrees)
        {
            // turns only what the preview surface shows; the frames stay as the sensor gives them
        }

        public void SetPreviewCallback(IPreviewCallback callback)
        {
            previewCallback = callback;
        }

        public void StartPreview()
        {
            if (!previewing)
            {
                previewing = true;
                previewThread = new Thread(Preview) { IsBackground = true, Name = "Camera " + cameraId };
                previewThread.Start();
            }
        }

        public void StopPreview()
        {
            previewing = false;
            if (previewThread != null && previewThread != Thread.CurrentThread)
            {
                previewThread.Join();
            }
            previewThread = null;
        }

        public void Release()
        {
            StopPreview();
            lock (opened)
            {
                opened[cameraId] = false;
            }
        }

        private void Preview()
        {
            var width = parameters.PreviewSize.Width;
            var height = parameters.PreviewSize.Height;
            // Fps values are scaled by 1000, as in Android: a top of 30000 gives ceil(1000000 /
            // 30000) = 34 ms between frames.
            var frameDuration = (int)Math.Ceiling(1000000.0 / parameters.PreviewFpsMaximum);
            // NV21 at 12 bits per pixel: 640x480 gives 460800 bytes, with the last 153600 bytes of
            // chroma set once to 128 (grey).
            var data = new byte[width * height * ImageFormat.GetBitsPerPixel(parameters.PreviewFormat) / 8];
            Array.Fill(data, (byte)128, width * height, data.Length - width * height);
            for (var frameNumber = 0; previewing; frameNumber++)
            {
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        data[y * width + x] = (byte)(x + y + frameNumber);
                    }
                }
                var callback = previewCallback;
                if (callback != null)
                {
                    // The same array is rewritten in place and passed for every frame, where
                    // Android's SetPreviewCallback hands each frame a new array.
                    callback.OnPreviewFrame(data, this);
                }
                Thread.Sleep(frameDuration);
            }
        }

        public class CameraInfo : Java.Lang.Object
        {
            public CameraFacing Facing { get; set; }
            public int Orientation { get; set; }
        }

        public class Size : Java.Lang.Object
        {
            public Size(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; private set; }
            public int Height { get; private set; }
        }

        public class Parameters : Java.Lang.Object
        {
            private int[] previewFpsRange = { 15000, 30000 };

            public ImageFormatType PreviewFormat { get; set; } = ImageFormatType.Nv21;
            public Size PreviewSize { get; private set; } = new Size(640, 480);
            public IList<Size> SupportedPreviewSizes { get; } = new[] { new Size(320, 240), new Size(640, 480), new Size(1280, 720) };
            public IList<int[]> SupportedPreviewFpsRange { get; } = new[] { new[] { 15000, 30000 }, new[] { 30000, 30000 } };
            public IList<string> SupportedFocusModes { get; } = new[] { "auto", "continuous-video" };
            public string FocusMode { get; set; } = "auto";

            internal int PreviewFpsMaximum
            {
                get { return previewFpsRange[1]; }
            }

            public void SetPreviewSize(int width, int height)
            {
                PreviewSize = new Size(width, height);
            }

            public void SetPreviewFpsRange(int min, int max)
            {
                previewFpsRange = new[] { min, max };
            }

            internal Parameters Copy()
            {
                return (Parameters)MemberwiseClone();
            }
        }

        public interface IPreviewCallback
        {
            void OnPreviewFrame(byte[] data, Camera camera);
        }
    }
}
