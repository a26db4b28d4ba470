// Stand-in for the media SDK core's layout manager: keeps the local and remote views and works out their frames in the container's size.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALMEBEX.LiveSwitch
{
    /// <summary>
    /// Keeps one local view and a list of remote views stored with their ids. Each change is handed
    /// to the subclass's main-thread dispatch and followed by its Layout. GetLayout works frames
    /// out from the preset's scale and margins. In the grid case it uses ceil(sqrt(n)) columns, so
    /// 5 remote views fill 3 columns and 2 rows.
    /// </summary>
    public delegate void Action2<T1, T2>(T1 p1, T2 p2);

    public enum LayoutMode
    {
        FloatLocal,
        FloatRemote,
        Inline
    }

    public class LayoutPreset
    {
        public LayoutMode Mode { get; set; } = LayoutMode.FloatLocal;

        /// <summary>
        /// A floating view's share of the container's width and of its height.
        /// </summary>
        public double FloatScale { get; set; } = 0.25;
        public int FloatMargin { get; set; } = 10;
        public int BlockMargin { get; set; } = 5;
    }

    public class LayoutFrame
    {
        public LayoutFrame(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class Layout
    {
        public LayoutFrame LocalFrame { get; set; }
        public LayoutFrame[] RemoteFrames { get; set; }
    }

    public abstract class LayoutManager<T>
    {
        private readonly LayoutPreset preset;
        private readonly List<KeyValuePair<string, T>> remoteViews = new List<KeyValuePair<string, T>>();
        private LayoutMode mode;
        private T localView;

        protected LayoutManager(LayoutPreset preset)
        {
            this.preset = preset ?? new LayoutPreset();
            mode = this.preset.Mode;
        }

        public virtual LayoutMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public void SetLocalView(T view)
        {
            DispatchToMainThread((newView, unused) =>
            {
                if (localView != null)
                {
                    RemoveView(localView);
                }
                localView = (T)newView;
                AddView(localView);
                Layout();
            }, view, null);
        }

        public void AddRemoteView(string id, T view)
        {
            DispatchToMainThread((remoteId, newView) =>
            {
                remoteViews.Add(new KeyValuePair<string, T>((string)remoteId, (T)newView));
                AddView((T)newView);
                Layout();
            }, id, view);
        }

        protected T GetLocalView()
        {
            return localView;
        }

        protected string[] GetRemoteViewIds()
        {
            return remoteViews.Select(pair => pair.Key).ToArray();
        }

        protected List<T> GetRemoteViews(string[] ids)
        {
            return ids.Select(id => remoteViews.First(pair => pair.Key == id).Value).ToList();
        }

        protected abstract void AddView(T view);

        protected abstract void RemoveView(T view);

        protected abstract void DispatchToMainThread(Action2<object, object> action, object arg1, object arg2);

        public abstract void Layout();

        /// <summary>
        /// FloatRemote: the local view fills the container and the remote views float in a row at its bottom right.
        /// Otherwise the remote views share the container in a grid and the local view floats at its bottom right (or fills it alone).
        /// </summary>
        public Layout GetLayout(int width, int height, bool localViewExists, int remoteViewsCount, string[] remoteViewIds)
        {
            var layout = new Layout();
            if (Mode == LayoutMode.FloatRemote && localViewExists)
            {
                layout.LocalFrame = new LayoutFrame(0, 0, width, height);
                layout.RemoteFrames = Enumerable.Range(0, remoteViewsCount).Select(i => FloatFrame(i, width, height)).ToArray();
            }
            else
            {
                layout.LocalFrame = remoteViewsCount == 0 ? new LayoutFrame(0, 0, width, height) : FloatFrame(0, width, height);
                layout.RemoteFrames = BlockFrames(remoteViewsCount, width, height);
            }
            return layout;
        }

        private LayoutFrame FloatFrame(int index, int width, int height)
        {
            var floatWidth = (int)(width * preset.FloatScale);
            var floatHeight = (int)(height * preset.FloatScale);
            var margin = preset.FloatMargin;
            return new LayoutFrame(width - (index + 1) * (floatWidth + margin), height - floatHeight - margin, floatWidth, floatHeight);
        }

        private LayoutFrame[] BlockFrames(int count, int width, int height)
        {
            var frames = new LayoutFrame[count];
            if (count == 0)
            {
                return frames;
            }
            var margin = preset.BlockMargin;
            var columns = (int)Math.Ceiling(Math.Sqrt(count));
            var rows = (count + columns - 1) / columns;
            var cellWidth = (width - (columns - 1) * margin) / columns;
            var cellHeight = (height - (rows - 1) * margin) / rows;
            for (var i = 0; i < count; i++)
            {
                frames[i] = new LayoutFrame(i % columns * (cellWidth + margin), i / columns * (cellHeight + margin), cellWidth, cellHeight);
            }
            return frames;
        }
    }
}
