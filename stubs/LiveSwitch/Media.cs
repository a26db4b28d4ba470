// Stand-in for the media SDK core's video pipeline: formats, pooled buffers, frames, the camera source base and the view sink base.
using System;
using System.Collections.Generic;
using System.Threading;

namespace VALMEBEX.LiveSwitch
{
    /// <summary>
    /// A camera source raises frames to every sink built on it. The sink base passes each frame to
    /// DoProcessFrame, whose body here is empty unless a subclass overrides it. Frame data lives in
    /// counted buffers, whose arrays go back into one static pool per length once freed.
    /// </summary>
    public class Size
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class VideoConfig
    {
        public VideoConfig(int width, int height, double frameRate)
        {
            Size = new Size(width, height);
            FrameRate = frameRate;
        }

        public Size Size { get; private set; }
        public double FrameRate { get; private set; }
    }

    public class VideoFormat
    {
        public const string RgbaName = "RGBA";

        public static readonly VideoFormat Nv21 = new VideoFormat("NV21");
        public static readonly VideoFormat Rgba = new VideoFormat(RgbaName);
        public static readonly VideoFormat Argb = new VideoFormat("ARGB");

        private VideoFormat(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class SourceInput
    {
        public SourceInput(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
    }

    public interface IDataBufferPool
    {
        DataBuffer Take(int length);
    }

    /// <summary>
    /// Arrays of one length, handed out again once their buffers are freed.
    /// </summary>
    public class DataBufferPool : IDataBufferPool
    {
        private static readonly Dictionary<int, Stack<byte[]>> free = new Dictionary<int, Stack<byte[]>>();

        public static IDataBufferPool GetTracer(Type type)
        {
            return new DataBufferPool();
        }

        public DataBuffer Take(int length)
        {
            lock (free)
            {
                Stack<byte[]> arrays;
                if (free.TryGetValue(length, out arrays) && arrays.Count > 0)
                {
                    return new DataBuffer(arrays.Pop());
                }
            }
            return new DataBuffer(new byte[length]);
        }

        internal static void Return(byte[] data)
        {
            lock (free)
            {
                Stack<byte[]> arrays;
                if (!free.TryGetValue(data.Length, out arrays))
                {
                    free[data.Length] = arrays = new Stack<byte[]>();
                }
                arrays.Push(data);
            }
        }
    }

    /// <summary>
    /// A pooled array, counted: taken once, kept by each further holder, back in the pool when each has freed it.
    /// </summary>
    public class DataBuffer
    {
        private int references = 1;

        internal DataBuffer(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
        /// <summary>
        /// Here a buffer always covers its whole array: Index is fixed at 0 and Length is the
        /// array's length, unlike LiveSwitch, whose data buffers can also be subsets of an array.
        /// </summary>
        public int Index { get { return 0; } }
        public int Length { get { return Data.Length; } }

        public void Keep()
        {
            Interlocked.Increment(ref references);
        }

        public void Free()
        {
            if (Interlocked.Decrement(ref references) == 0)
            {
                DataBufferPool.Return(Data);
            }
        }
    }

    public class VideoBuffer
    {
        public VideoBuffer(int width, int height, DataBuffer dataBuffer, VideoFormat format)
        {
            Width = width;
            Height = height;
            DataBuffer = dataBuffer;
            Format = format;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public DataBuffer DataBuffer { get; private set; }
        public VideoFormat Format { get; private set; }
        public int Orientation { get; set; }

        public void Keep()
        {
            DataBuffer.Keep();
        }

        public void Free()
        {
            DataBuffer.Free();
        }
    }

    public class VideoFrame
    {
        public VideoFrame(VideoBuffer buffer)
        {
            Buffer = buffer;
        }

        public VideoBuffer Buffer { get; private set; }
    }

    public interface IVideoOutput
    {
        VideoFormat OutputFormat { get; }

        event Action<VideoFrame> OnRaiseFrame;
    }

    public abstract class CameraSourceBase : IVideoOutput
    {
        private readonly VideoConfig targetConfig;

        protected CameraSourceBase(VideoFormat outputFormat, VideoConfig targetConfig)
        {
            OutputFormat = outputFormat;
            this.targetConfig = targetConfig;
        }

        public event Action<VideoFrame> OnRaiseFrame;

        public VideoFormat OutputFormat { get; private set; }
        public Size TargetSize { get { return targetConfig.Size; } }
        public double TargetFrameRate { get { return targetConfig.FrameRate; } }

        /// <summary>
        /// The size and rate the source captures at, once started.
        /// </summary>
        public VideoConfig Config { get; protected set; }
        public SourceInput Input { get; set; }
        public abstract string Label { get; }

        public abstract Future<SourceInput[]> GetInputs();

        public Future<object> Start()
        {
            return DoStart();
        }

        public Future<object> Stop()
        {
            return DoStop();
        }

        protected abstract Future<object> DoStart();

        protected abstract Future<object> DoStop();

        protected void RaiseFrame(VideoFrame frame)
        {
            var handler = OnRaiseFrame;
            if (handler != null)
            {
                handler(frame);
            }
        }
    }

    public enum LayoutScale
    {
        Contain,
        Cover,
        Stretch
    }

    public abstract class ViewSink<T>
    {
        protected ViewSink(VideoFormat inputFormat)
        {
            InputFormat = inputFormat;
        }

        protected ViewSink(IVideoOutput input) : this(new[] { input }) { }

        protected ViewSink(IVideoOutput[] inputs) : this(inputs[0].OutputFormat)
        {
            foreach (var input in inputs)
            {
                input.OnRaiseFrame += ProcessFrame;
            }
        }

        public VideoFormat InputFormat { get; private set; }
        public abstract T View { get; }
        public abstract LayoutScale ViewScale { get; set; }
        public abstract bool ViewMirror { get; set; }
        public abstract string Label { get; }

        public void ProcessFrame(VideoFrame frame)
        {
            DoProcessFrame(frame, frame.Buffer);
        }

        protected virtual void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
        {
        }

        protected abstract void RenderBuffer(VideoBuffer buffer);
    }
}
