/*
 * Captures NV21 preview frames from an Android camera and raises them as video frames. The
 * constructor checks the preview and the camera permission, then hooks an orientation listener to
 * setRotation, which keeps the camera, the preview and the orientation stamped on each buffer in
 * step with the display. DoStart runs on a managed thread: it picks an input, opens the camera,
 * chooses the closest preview size and frame-rate range, and registers ten callback buffers and a
 * preview callback. That callback throttles frames, copies each one into a pooled buffer and
 * raises it on a second dispatch. DoStop clears isCapturing, waits for any in-flight raise to
 * finish, then releases the camera. The camera field is released, nulled and used under the
 * managedCondition lock, so a late callback or rotation change never touches a released camera.
 */
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Java.Util;
using VALMEBEX.LiveSwitch.Android.Events;
using VALMEBEX.LiveSwitch.Android.UnmarshaledCamera;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Camera = Android.Hardware.Camera;

namespace VALMEBEX.LiveSwitch.Android
{                                       
    public class CameraSource : CameraSourceBase
    {
        /// <summary>
        /// Shared pool for per-frame copies; each buffer taken in the preview callback is freed
        /// after its frame is raised.
        /// </summary>
        private static IDataBufferPool _DataBufferPool = DataBufferPool.GetTracer(typeof(CameraSource));

        private Camera camera;
        private CameraPreview preview;
        /// <summary>
        /// Elapsed-realtime milliseconds of the last frame that passed the throttle; -1 means there
        /// is none yet, so the first frame always passes.
        /// </summary>
        private long lastTimestamp = -1;
        /// <summary>
        /// Minimum milliseconds between raised frames, set in DoStart from TargetFrameRate; at 30
        /// fps it is 1000 / 30, about 33.3.
        /// </summary>
        private float desiredFrameDuration;
        private DataBuffer threadData;
        private OrientationEventListener orientationEventListener;
        private Display defaultDisplay;
        private int selectedWidth;
        private int selectedHeight;
        /// <summary>
        /// Rotation in degrees stamped on each raised buffer, computed in setRotation before the
        /// front-camera mirror compensation.
        /// </summary>
        private int bufferOrientation;
        private int cameraId;
        /// <summary>
        /// Last display rotation handled by setRotation; -1 forces the next call to recompute.
        /// </summary>
        private int lastRotation = -1;
        /// <summary>
        /// Gates the preview callback: frames are dropped while it is false, and it is set only
        /// after DoStart succeeds.
        /// </summary>
        private volatile bool isCapturing;
        /// <summary>
        /// True from the moment a frame is accepted until its dispatched raise finishes; DoStop
        /// waits on it before releasing the camera.
        /// </summary>
        private volatile bool isRaising;
		private ManagedCondition managedCondition = new ManagedCondition();

        public Camera Camera
        {
            get { return camera; }
        }

        public CameraPreview Preview
        {
            get { return preview; }
        }

        /// <summary>
        /// Lists every camera index as an input whose Id is the index as a string, and resolves the
        /// promise before returning it.
        /// </summary>
        public override Future<SourceInput[]> GetInputs()
        {
            var promise = new Promise<SourceInput[]>();

            var inputs = new List<SourceInput>();

            var info = new Camera.CameraInfo();
            for (var i = 0; i < Camera.NumberOfCameras; i++)
            {
                Camera.GetCameraInfo(i, info);
                inputs.Add(SourceInputFromCameraInfo(info, i));
            }
            promise.Resolve(inputs.ToArray());

            return promise;
        }

        /// <summary>
        /// Returns the first front-facing camera by index, or null if the device has none;
        /// BackInput does the same for back-facing cameras.
        /// </summary>
        public SourceInput FrontInput
        {
            get
            {
                var info = new Camera.CameraInfo();
                for (var i = 0; i < Camera.NumberOfCameras; i++)
                {
                    Camera.GetCameraInfo(i, info);
                    if (info.Facing == CameraFacing.Front)
                    {
                        return SourceInputFromCameraInfo(info, i);
                    }
                }
                return null;
            }
        }

        public SourceInput BackInput
        {
            get
            {
                var info = new Camera.CameraInfo();
                for (var i = 0; i < Camera.NumberOfCameras; i++)
                {
                    Camera.GetCameraInfo(i, info);
                    if (info.Facing == CameraFacing.Back)
                    {
                        return SourceInputFromCameraInfo(info, i);
                    }
                }
                return null;
            }
        }

		/// <summary>
		/// The label depends only on facing, so two cameras facing the same way share a label and
		/// differ only by Id.
		/// </summary>
		private static SourceInput SourceInputFromCameraInfo(Camera.CameraInfo cameraInfo, int index)
		{
			var label = cameraInfo.Facing == CameraFacing.Front ? "Front-Facing Camera" : "Back-Facing Camera";
			return (new SourceInput(index.ToString(), label));
		}

		public override string Label
        {
            get
            {
                return "Android Camera Source";
            }
        }
                              
        /// <summary>
        /// Frames are declared NV21, which matches the preview format DoStart sets on the camera.
        /// </summary>
        public CameraSource(CameraPreview preview, VideoConfig targetConfig) : base(VideoFormat.Nv21, targetConfig)
        {
            if(preview == null)
            {
                throw new Exception("Preview cannot be null.");
            }

            var context = preview.Context;
            if (context.CheckCallingOrSelfPermission(global::Android.Manifest.Permission.Camera) != global::Android.Content.PM.Permission.Granted)
            {
                throw new Exception("Video capture permission has not been granted. Please add android.permission.CAMERA to your application manifest.");
            }
            this.preview = preview;

            // The default display's rotation drives setRotation; the listener below rechecks it on
            // each sensor orientation event.
            var windowManager = context.GetSystemService("window").JavaCast<IWindowManager>();
            defaultDisplay = windowManager.DefaultDisplay;

            // cameraId still holds its default 0 here, so this first pass uses camera 0's info;
            // DoStart recomputes once the chosen camera is open.
            setRotation(defaultDisplay);
            orientationEventListener = new OrientationEventListenerDelegate(context.ApplicationContext, SensorDelay.Normal, (o) => {
                setRotation(defaultDisplay);
            });
        }

        /// <summary>
        /// Returns false with no side effects if the display rotation matches the last one handled,
        /// and true after updating the orientations.
        /// </summary>
        public bool setRotation(Display display)
        {
            var rotation = display.Rotation;
            if ((int)rotation == lastRotation)
            {
                return false;
            }
            lastRotation = (int)rotation;

            var info = new Camera.CameraInfo();
            Camera.GetCameraInfo(cameraId, info);
            var degrees = 0;
            switch (rotation)
            {
                case SurfaceOrientation.Rotation0: degrees = 0; break;
                case SurfaceOrientation.Rotation90: degrees = 90; break;
                case SurfaceOrientation.Rotation180: degrees = 180; break;
                case SurfaceOrientation.Rotation270: degrees = 270; break;
            }

            int displayOrientation;
            // Example: a front camera mounted at 270 with the display at 0 gives (270 + 0) % 360 =
            // 270 for the buffer and (360 - 270) % 360 = 90 for the display, because the front
            // preview is mirrored.
            if (info.Facing == CameraFacing.Front)
            {
                displayOrientation = (info.Orientation + degrees) % 360;
                bufferOrientation = displayOrientation;
                displayOrientation = (360 - displayOrientation) % 360;// compensate the mirror
            }
            else
            {
                // Example: a back camera mounted at 90 with the display rotated 90 gives (90 - 90
                // + 360) % 360 = 0; adding 360 keeps the result non-negative.
                displayOrientation = (info.Orientation - degrees + 360) % 360;
                bufferOrientation = displayOrientation;
            }

			// The lock keeps this from racing DoStop or a failed DoStart, which release the camera
			// and set it to null.
			lock (managedCondition) {
				if (camera != null)
				{
					camera.SetDisplayOrientation(displayOrientation);
				}
			}
			preview.SetCameraRotation(displayOrientation);

			return true;
        }

        protected override Future<object> DoStart()
        {
            var promise = new Promise<object>();
            
            ManagedThread.Dispatch(() =>
            {
                try
                {
					// Throttle interval in milliseconds, taken from the requested rate rather than
					// the range chosen below.
					desiredFrameDuration = 1000 / (float)TargetFrameRate;
                    if (orientationEventListener.CanDetectOrientation())
                    {
                        orientationEventListener.Enable();
                    }
                    else
                    {
                        Log.Error("Orientation event listener cannot detect orientation changes!");
                    }

                    // An explicitly set Input wins; otherwise the first front camera is used, then
                    // the first back camera.
                    var input = Input ?? FrontInput ?? BackInput;
                    if (input == null)
                    {
                        throw new Exception("Device has no available cameras.");
                    }

                    // get the camera
                    cameraId = ParseAssistant.ParseIntegerValue(input.Id);
                    camera = Camera.Open(cameraId);

                    // set up the parameters
                    var parameters = camera.GetParameters();

                    // this could be a lot smarter if we could look up the camera's supported modes
                    parameters.PreviewFormat = ImageFormatType.Nv21;

                    // chose a preview size
                    Camera.Size selectedSize = null;
                    // -1 marks that nothing is chosen yet. Sizes are scored by the sum of the
                    // absolute width and height differences, and a later size replaces the choice
                    // only if it is strictly closer, so ties keep the earlier one. Example: a
                    // 640x480 target scores 640x480 as 0 and 1280x720 as 640 + 240 = 880.
                    int selectedSizeDifference = -1;
                    foreach (var size in parameters.SupportedPreviewSizes)
                    {
                        var diffWidth = Math.Abs(size.Width - TargetSize.Width);
                        var diffHeight = Math.Abs(size.Height - TargetSize.Height);
                        var diff = diffWidth + diffHeight;
                        if (selectedSizeDifference == -1 || diff < selectedSizeDifference)
                        {
                            selectedSize = size;
                            selectedSizeDifference = diff;
                        }
                    }
                    if (selectedSize == null)
                    {
                        throw new Exception("No supported preview size.");
                    }
                    selectedWidth = selectedSize.Width;
                    selectedHeight = selectedSize.Height;
                    parameters.SetPreviewSize(selectedWidth, selectedHeight);

                    // chose a frame rate
                    int[] selectedFrameRate = null;
                    int selectedFrameRateDifference = -1;
                    // Stays at the requested rate if the camera reports no ranges, in which case
                    // no range is set on the parameters.
                    int selectedFrameRateValue = (int)TargetFrameRate;
                    foreach (var range in parameters.SupportedPreviewFpsRange)
                    {
                        // Ranges are in thousandths of a frame per second, so the target is scaled
                        // by 1000. Example at 30 fps: [15000, 30000] scores 15000 + 0 = 15000 and
                        // [30000, 30000] scores 0, so the fixed range wins.
                        var diffMinimum = (int)Math.Abs(range[0] - TargetFrameRate * 1000);
                        var diffMaximum = (int)Math.Abs(range[1] - TargetFrameRate * 1000);
                        var diff = diffMinimum + diffMaximum;
                        if (selectedFrameRateDifference == -1 || diff < selectedFrameRateDifference)
                        {
                            selectedFrameRate = range;
                            selectedFrameRateDifference = diff;
                            // Midpoint of the range in whole frames per second, using integer
                            // division: [15000, 30000] gives (15000 + 7500) / 1000 = 22.
                            selectedFrameRateValue = (selectedFrameRate[0] + (selectedFrameRate[1] - selectedFrameRate[0]) / 2) / 1000;
                        }
                    }
                    if (selectedFrameRate != null)
                    {
                        parameters.SetPreviewFpsRange(selectedFrameRate[0], selectedFrameRate[1]);
                    }

                    // Only "continuous-video" is looked for; if the camera lacks it, the current
                    // focus mode is kept.
                    string focusMode = null;
                    foreach (var value in parameters.SupportedFocusModes)
                    {
                        if (value.Equals("continuous-video"))
                        {
                            focusMode = value;
                        }
                    }
                    if (focusMode != null)
                    {
                        parameters.FocusMode = focusMode;
                    }

                    // Config reports the size and rate actually selected, which can differ from
                    // the target.
                    Config = new VideoConfig(selectedWidth, selectedHeight, selectedFrameRateValue);
                    camera.SetParameters(parameters);

                    // configure the buffer pool
                    var cameraSize = parameters.PreviewSize.Width * parameters.PreviewSize.Height * ImageFormat.GetBitsPerPixel(parameters.PreviewFormat) / 8;
                    // Buffer size comes from the preview format's bits per pixel; NV21 uses 12, so
                    // 640x480 needs 640 * 480 * 12 / 8 = 460800 bytes. Each of the ten buffers is
                    // handed back in the callback's finally block so the camera can reuse it.
                    for (uint i = 0; i < 10; i++)
                    {
                        camera.AddCallbackBuffer(Java.Interop.JniEnvironment.Arrays.NewByteArray(cameraSize));
                    }
                    camera.SetUnmarshaledPreviewCallback(new UnmarshaledPreviewCallbackDelegate((cameraData) =>
                    {
                        try
                        {
                            // short-circuit if re-entrant
                            if (isRaising)
                            {
                                // Frames that arrive while an earlier one is still being raised
                                // are dropped; the finally block still hands their buffer back.
                                return;
                            }
                            isRaising = true;

                            // short-circuit if stopped
                            if (!isCapturing)
                            {
                                isRaising = false;
                                return;
                            }

                            // frame throttle
                            long timestamp = SystemClock.ElapsedRealtime();
                            // Example at 30 fps: a frame 20 ms after the last accepted one is
                            // dropped, while one 34 ms after is kept and becomes the new reference
                            // time.
                            if (lastTimestamp != -1 && (timestamp - lastTimestamp) < desiredFrameDuration)
                            {
                                isRaising = false;
                                return;
                            }
                            lastTimestamp = timestamp;

                            // get the data and prepare it
                            bool isCameraDataCopy;
                            unsafe
                            {
                                // Reads the Java array's bytes through JNI and copies them into a
                                // pooled buffer so the camera buffer can be returned at once. It
                                // then releases with Abort, which skips any write-back because the
                                // bytes were only read.
                                var cameraDataPointer = Java.Interop.JniEnvironment.Arrays.GetByteArrayElements(cameraData, &isCameraDataCopy);
                                IntPtr cameraDataIntPtr = new IntPtr(cameraDataPointer);
                                var dataBuffer = _DataBufferPool.Take(Java.Interop.JniEnvironment.Arrays.GetArrayLength(cameraData));
                                Marshal.Copy(cameraDataIntPtr, dataBuffer.Data, dataBuffer.Index, dataBuffer.Length);
                                Java.Interop.JniEnvironment.Arrays.ReleaseByteArrayElements(cameraData, cameraDataPointer, Java.Interop.JniReleaseArrayElementsMode.Abort);
                                ManagedThread.Dispatch(() =>
								{
									try
									{
										// Runs after the callback has returned and reads
										// bufferOrientation at raise time. isRaising is cleared
										// only in this task's finally, which is what DoStop's wait
										// relies on.
										var videoBuffer = new VideoBuffer(selectedWidth, selectedHeight, dataBuffer, VideoFormat.Nv21);
										videoBuffer.Orientation = bufferOrientation;
										RaiseFrame(new VideoFrame(videoBuffer));
									}
									catch (Exception ex)
									{
										Log.Error("Could not raise camera image.", ex);
									}
									finally
									{
										isRaising = false;
										// Frees the pooled copy whether or not RaiseFrame threw.
										dataBuffer.Free();
									}
								});
                            }
                        }
                        finally
						{
							// Skipped once the camera is released, so no buffer is queued on a
							// released camera.
							lock (managedCondition)
							{
								if (camera != null)
								{
									camera.AddCallbackBuffer(cameraData);
								}
							}
						}
                    }));

                    // set the source input
                    Input = input;

                    // set preview
                    preview.SetCamera(camera);

                    // apply proper rotation
                    lastRotation = -1;
                    // lastRotation is reset above so setRotation cannot return early, and it
                    // recomputes using the opened camera's cameraId.
                    setRotation(defaultDisplay);

                    // set capture state
                    isCapturing = true;

                    //success
                    promise.Resolve(null);
                }
                catch (Exception exception)
                {
                    // On any failure the opened camera is released under the lock and the promise
                    // is rejected; isCapturing is not set, so callbacks drop frames.
                    if (camera != null)
                    {
                        lock (managedCondition)
                        {
                            camera.Release();
                            camera = null;
                        }
                    }
                    promise.Reject(exception);
                }
            });

            return promise;
        }

        protected override Future<object> DoStop()
        {
            var promise = new Promise<object>();

			ManagedThread.Dispatch(() =>
            {
                try
                {
                    // set capture state
                    isCapturing = false;

                    // wait for any pending or current raise frame to complete
                    while (isRaising)
                    {
                        // Polls every 10 ms until the current frame's raise finishes; isCapturing
                        // was cleared first, so the callback starts no new raise.
                        ManagedThread.Sleep(10);
                    }

                    // reset preview
                    preview.SetCamera(null);

                    // the camera was started successfully, so stop and release it
                    if (camera != null)
                    {
                        // The callback is detached before release; the release and the null
                        // assignment share the lock with callback-buffer returns and setRotation.
                        camera.SetPreviewCallback(null);
                        lock (managedCondition)
                        {
                            camera.Release();
                            camera = null;
                        }
                    }

                    // release the orientation event listener
                    if (orientationEventListener != null)
                    {
                        // Disabling stops further setRotation calls from sensor events, and the
                        // listener object is kept for a later DoStart.
                        orientationEventListener.Disable();
                    }

                    // success
                    promise.Resolve(null);
                }
                catch (Exception exception)
                {
                    promise.Reject(exception);
                }
            });

            return promise;
        }
    }
}
