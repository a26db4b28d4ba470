/*
 * Runs four demonstrations in order on one context, each printing numbered results to the console.
 * The first captures from a camera source for two seconds. The second draws a hand-built 2x2 RGBA
 * frame into an image-view sink. The third arranges one local and two remote views under a layout
 * manager in several modes, and the fourth routes log messages through a provider set to Info.
 * Capture blocks on each asynchronous call before going on. Draw dispatches an empty action to the
 * main thread before reading the view, and LayOut does all its work inside one dispatched action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using VALMEBEX.LiveSwitch;
using VALMEBEX.LiveSwitch.Android;
using AndroidLog = Android.Util.Log;
using Camera = Android.Hardware.Camera;
using Log = VALMEBEX.LiveSwitch.Log;
using LogProvider = VALMEBEX.LiveSwitch.Android.LogProvider;
using RelativeLayout = Android.Widget.RelativeLayout;

namespace Examples
{
    /// <summary>
    /// 001: camera frames captured and drawn, views laid out, log lines written.
    /// </summary>
    public static class LiveSwitchExample
    {
        public static void Run()
        {
            var context = new Context(global::Android.Manifest.Permission.Camera);
            Capture(context);
            Draw(context);
            LayOut(context);
            WriteLog();
        }

        private static void Capture(Context context)
        {
            Console.WriteLine("1. CameraSource, target 640x480 at 15 fps");
            var source = new CameraSource(new CameraPreview(context), new VideoConfig(640, 480, 15));
            // Result blocks until the input list is ready; each camera input is printed with its
            // id and name.
            foreach (var input in source.GetInputs().AsTask().Result)
            {
                Console.WriteLine($"   input {input.Id}: {input.Name}");
            }
            var frames = 0;
            string last = null;
            // Frames are counted with Interlocked.Increment and only the latest description is
            // kept; both are read after Stop.
            source.OnRaiseFrame += frame =>
            {
                var buffer = frame.Buffer;
                // Reads the byte at the buffer's Index rather than at 0, because the data can
                // start partway into its array.
                last = $"{buffer.Width}x{buffer.Height} {buffer.Format.Name}, {buffer.DataBuffer.Length} bytes, orientation {buffer.Orientation}, first luma byte {buffer.DataBuffer.Data[buffer.DataBuffer.Index]}";
                Interlocked.Increment(ref frames);
            };
            source.Start().AsTask().Wait();
            var config = source.Config;
            Console.WriteLine($"   started on {source.Input.Name}: {config.Size.Width}x{config.Size.Height}, camera range middle {config.FrameRate} fps, preview turned {source.Preview.CameraRotation} degrees");
            Thread.Sleep(2000);
            source.Stop().AsTask().Wait();
            Console.WriteLine($"   frames raised in 2 s: {frames}; last: {last}");
            // Opening and at once releasing the camera by the input's id checks that Stop handed
            // the device back; Android's Camera.Open throws while another holder keeps it.
            Camera.Open(int.Parse(source.Input.Id)).Release();
            Console.WriteLine($"   stopped: camera released (source holds none: {source.Camera == null}; opens again)");
        }

        private static void Draw(Context context)
        {
            Console.WriteLine("2. ImageViewSink, a 2x2 RGBA frame (red, green, blue, half-transparent white), scale Cover, mirrored");
            var sink = new ImageViewSink(context) { ViewScale = LayoutScale.Cover, ViewMirror = true };
            // Takes 16 bytes from the pool, 2x2 pixels at 4 bytes each, written from the buffer's
            // Index onward.
            var data = DataBufferPool.GetTracer(typeof(LiveSwitchExample)).Take(16);
            new byte[] { 255, 0, 0, 255, 0, 255, 0, 255, 0, 0, 255, 255, 255, 255, 255, 128 }.CopyTo(data.Data, data.Index);
            sink.ProcessFrame(new VideoFrame(new VideoBuffer(2, 2, data, VideoFormat.Rgba)));
            // The bytes go back to the pool right after the frame has been handed to the sink.
            data.Free();
            Utility.DispatchToMainThread(() => { }, true);
            var view = sink.View;
            var bitmap = ((BitmapDrawable)view.Drawable).Bitmap;
            // Reads pixels at (0,0), (1,0), (0,1) and (1,1) and prints each Android colour int as
            // eight hex digits in ARGB order.
            var pixels = string.Join(" ", new[] { bitmap.GetPixel(0, 0), bitmap.GetPixel(1, 0), bitmap.GetPixel(0, 1), bitmap.GetPixel(1, 1) }.Select(p => p.ToString("X8")));
            Console.WriteLine($"   bitmap {bitmap.Width}x{bitmap.Height}, pixels (ARGB) {pixels}; scale type {view.GetScaleType()}, scale x {view.ScaleX}");
        }

        private static void LayOut(Context context)
        {
            Console.WriteLine("3. LayoutManager, a local and two remote views");
            Utility.DispatchToMainThread(() =>
            {
                var container = new RelativeLayout(context);
                var manager = new VALMEBEX.LiveSwitch.Android.LayoutManager(container);
                // Print looks up each view's label by reference; views[0] to views[2] are taken
                // from these keys for the three calls below.
                var names = new Dictionary<View, string> { { new View(context), "local" }, { new View(context), "remote-1" }, { new View(context), "remote-2" } };
                var views = names.Keys.ToArray();
                manager.SetLocalView(views[0]);
                manager.AddRemoteView("remote-1", views[1]);
                manager.AddRemoteView("remote-2", views[2]);

                // Laying the container out by hand gives the manager a size to work with; the
                // first print shows the manager's starting mode.
                container.Layout(0, 0, 640, 480);
                Print("FloatLocal, container 640x480", container, names);
                manager.Mode = LayoutMode.FloatRemote;
                // Layout is called explicitly after the mode change; the later resize to 480x640
                // is printed without another call.
                manager.Layout();
                Print("FloatRemote, container 640x480", container, names);
                container.Layout(0, 0, 480, 640);
                Print("FloatRemote, container turned to 480x640", container, names);
                // Any exception from setting Inline is printed and the run goes on.
                try
                {
                    manager.Mode = LayoutMode.Inline;
                }
                catch (Exception exception)
                {
                    Console.WriteLine($"   Inline: {exception.Message}");
                }
            }, true);
        }

        private static void Print(string title, ViewGroup container, Dictionary<View, string> names)
        {
            // Takes the container's first child as the group holding the views; its last child
            // draws in front of the others.
            var inner = (ViewGroup)container.GetChildAt(0);
            var frames = names.Select(pair => $"{pair.Value} {pair.Key.LayoutParameters.Width}x{pair.Key.LayoutParameters.Height} at ({pair.Key.GetX()},{pair.Key.GetY()})");
            Console.WriteLine($"   {title}: {string.Join(", ", frames)}; in front: {names[inner.GetChildAt(inner.ChildCount - 1)]}");
        }

        private static void WriteLog()
        {
            Console.WriteLine("4. LogProvider at level Info, SDK events at each level and one long message of three lines");
            // The provider is given Info as its level, so the Debug call below shows whether lower
            // levels get through.
            Log.RegisterProvider(new LogProvider(LogLevel.Info));
            Log.Debug("camera opening");
            // The {0} is passed with no arguments.
            Log.Info("camera opened {0}");
            Log.Warn("frame dropped");
            Log.Error("could not raise frame", new Exception("buffer lost"));
            // One message of three lines, each "line n " plus 900 dots, 907 characters, joined
            // with CRLF into 2725 characters.
            Log.Info(string.Join("\r\n", Enumerable.Range(1, 3).Select(i => $"line {i} " + new string('.', 900))));
            foreach (var line in AndroidLog.Lines)
            {
                // A line over 90 characters prints its first 90 and its length, so a 907-character
                // line ends with "... (907 chars)".
                Console.WriteLine("   " + (line.Length > 90 ? line.Substring(0, 90) + "... (" + line.Length + " chars)" : line));
            }
        }
    }
}
