/*
 * Exercises the Android pieces of the LiveSwitch layer: camera capture, drawing frames into an
 * ImageView, laying out local and remote views, and the log provider. Every test shares one
 * Context created with the camera permission. Checks that touch views are made only after a
 * Utility.DispatchToMainThread call with true as its second argument.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using VALMEBEX.LiveSwitch;
using VALMEBEX.LiveSwitch.Android;
using Xunit;
using AndroidLog = Android.Util.Log;
using Camera = Android.Hardware.Camera;
using LayoutManager = VALMEBEX.LiveSwitch.Android.LayoutManager;
using Log = VALMEBEX.LiveSwitch.Log;
using LogProvider = VALMEBEX.LiveSwitch.Android.LogProvider;

namespace Tests.LiveSwitch
{
    public class LiveSwitchTests
    {
        private readonly Context context = new Context(global::Android.Manifest.Permission.Camera);

        [Fact]
        public async Task CameraSourceRaisesFramesAtTargetSizeAndRateAndStopReleasesTheCamera()
        {
            // Asks for 320x240 frames at 15 fps.
            var source = new CameraSource(new CameraPreview(context), new VideoConfig(320, 240, 15));
            Assert.Equal(new[] { "Back-Facing Camera", "Front-Facing Camera" }, (await source.GetInputs().AsTask()).Select(input => input.Name));
            var stopwatch = Stopwatch.StartNew();
            var times = new ConcurrentQueue<double>();
            var frames = new ConcurrentQueue<string>();
            // Each frame records its size, format, buffer length and its time on the stopwatch,
            // for the checks made after Stop.
            source.OnRaiseFrame += frame =>
            {
                frames.Enqueue($"{frame.Buffer.Width}x{frame.Buffer.Height} {frame.Buffer.Format.Name} {frame.Buffer.DataBuffer.Length}");
                times.Enqueue(stopwatch.Elapsed.TotalMilliseconds);
            };

            await source.Start().AsTask();
            // Waits for 8 frames, giving up after 10 seconds. The count is asserted later, so a
            // short run fails showing how many frames arrived.
            while (times.Count < 8 && stopwatch.ElapsedMilliseconds < 10000)
            {
                await Task.Delay(50);
            }
            await source.Stop().AsTask();

            Assert.Equal("Front-Facing Camera", source.Input.Name);
            Assert.Equal(22.0, source.Config.FrameRate); // middle of the 15-30 fps range the camera was set to
            // NV21 uses 1.5 bytes per pixel: 320 x 240 x 1.5 = 115200.
            Assert.All(frames, frame => Assert.Equal("320x240 NV21 115200", frame));
            Assert.True(times.Count >= 8, "frames raised: " + times.Count);
            // The gaps between consecutive frames are sorted so the middle element is the median,
            // and a single late frame does not move it.
            var intervals = times.Zip(times.Skip(1), (earlier, later) => later - earlier).OrderBy(interval => interval).ToArray();
            // At 15 fps the gap is about 67 ms.
            Assert.InRange(intervals[intervals.Length / 2], 50, 134); // 15 fps from a camera running at 30
            Assert.Null(source.Camera);
            // Opening camera 1 again and releasing it checks that Stop let go of the camera.
            Camera.Open(1).Release();
        }

        [Fact]
        public void ImageViewSinkDrawsRgbaFramesWithScaleAndMirror()
        {
            var sink = new ImageViewSink(context) { ViewScale = LayoutScale.Cover, ViewMirror = true };
            // The 8 bytes hold two RGBA pixels: opaque red, then blue at alpha 128.
            var data = DataBufferPool.GetTracer(GetType()).Take(8);
            new byte[] { 255, 0, 0, 255, 0, 0, 255, 128 }.CopyTo(data.Data, data.Index);

            sink.ProcessFrame(new VideoFrame(new VideoBuffer(2, 1, data, VideoFormat.Rgba)));
            Utility.DispatchToMainThread(() => { }, true);

            var bitmap = ((BitmapDrawable)sink.View.Drawable).Bitmap;
            // GetPixel returns ARGB, so red reads 0xFFFF0000 and the half-transparent blue reads
            // 0x800000FF. The mirror is applied as ScaleX -1 on the view, so the bitmap keeps the
            // pixel order.
            Assert.Equal(new[] { 0xFFFF0000, 0x800000FF }, new[] { (uint)bitmap.GetPixel(0, 0), (uint)bitmap.GetPixel(1, 0) });
            Assert.Same(ImageView.ScaleType.CenterCrop, sink.View.GetScaleType());
            Assert.Equal(-1, sink.View.ScaleX);

            // A round trip through a buffer and back must keep both pixels unchanged.
            bitmap = ImageUtility.BufferToBitmap(ImageUtility.BitmapToBuffer(bitmap));
            Assert.Equal(new[] { 0xFFFF0000, 0x800000FF }, new[] { (uint)bitmap.GetPixel(0, 0), (uint)bitmap.GetPixel(1, 0) });
        }

        [Fact]
        public void LayoutManagerPlacesViewsForEachModeAndAgainWhenTheBoundsChange()
        {
            Utility.DispatchToMainThread(() =>
            {
                var container = new RelativeLayout(context);
                var manager = new LayoutManager(container);
                View local = new View(context), remote = new View(context);
                Func<string> frames = () => string.Join(" ", new[] { local, remote }.Select(view => $"{view.LayoutParameters.Width}x{view.LayoutParameters.Height}@{view.GetX()},{view.GetY()}"));
                manager.SetLocalView(local);
                manager.AddRemoteView("remote", remote);

                // At 400x300 the remote view fills the container. The local view is 100x75 at
                // 290,215, which is 400-100-10 and 300-75-10: 10 pixels from the bottom-right
                // corner.
                container.Layout(0, 0, 400, 300);
                Assert.Equal("100x75@290,215 400x300@0,0", frames());
                manager.Mode = LayoutMode.FloatRemote;
                // After FloatRemote and a turn to 300x400 the roles swap: the local view fills,
                // and the remote is 75x100 at 215,290, again 10 pixels in from the corner.
                container.Layout(0, 0, 300, 400);
                Assert.Equal("300x400@0,0 75x100@215,290", frames());
                Assert.Throws<Exception>(() => manager.Mode = LayoutMode.Inline);
            }, true);
        }

        [Fact]
        public void LogProviderWritesEventsAtTheirLevelsAndLongMessagesLineByLine()
        {
            Log.RegisterProvider(new LogProvider(LogLevel.Info));
            // Only lines written after this count are checked, since the log lines are shared
            // across tests.
            var written = AndroidLog.Lines.Length;

            Log.Debug("debug");
            // The braces stay as text, so a message without arguments is not formatted.
            Log.Info("info {0}");
            Log.Warn("warn");
            Log.Error("error", new Exception("cause"));
            // 1500 a's and 1500 b's joined by CRLF must come out as two separate lines.
            Log.Info(new string('a', 1500) + "\r\n" + new string('b', 1500));

            // The bracketed part after the tag is cut out, so a line reads as its level, the tag
            // and the message. The debug line is missing because the provider's level is Info.
            var lines = AndroidLog.Lines.Skip(written).Select(line => Regex.Replace(line, @": \[[^\]]*\] ", ": "));
            var tag = "/" + Log.Tag + ": ";
            Assert.Equal(new[] { "I" + tag + "info {0}", "W" + tag + "warn", "E" + tag + "error", "I" + tag + new string('a', 1500), "I" + tag + new string('b', 1500) }, lines);
        }
    }
}
