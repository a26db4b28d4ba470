// Stand-in for android.view: views with bounds, layout parameters, position, scale and z-order; view groups; the tree observer; an upright display; an orientation listener that hears no turns.
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Runtime;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private readonly List<IOnLayoutChangeListener> layoutChangeListeners = new List<IOnLayoutChangeListener>();
        private int left, top, right, bottom;
        private float translationX, translationY;
        internal ViewGroup parent;

        public View(Context context)
        {
            Context = context;
            // Each view gets its own observer, where Android shares one observer across all views
            // in a window.
            ViewTreeObserver = new ViewTreeObserver();
        }

        public Context Context { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewTreeObserver ViewTreeObserver { get; private set; }
        public int Width { get { return right - left; } }
        public int Height { get { return bottom - top; } }
        public float ScaleX { get; set; } = 1;

        public float GetX()
        {
            return left + translationX;
        }

        public float GetY()
        {
            return top + translationY;
        }

        public void SetX(float x)
        {
            translationX = x - left;
        }

        public void SetY(float y)
        {
            translationY = y - top;
        }

        public void SetBackgroundColor(Color color)
        {
            // nothing is drawn here
        }

        public void Invalidate()
        {
            // nothing is drawn here
        }

        public void BringToFront()
        {
            if (parent != null)
            {
                parent.BringChildToFront(this);
            }
        }

        public void AddOnLayoutChangeListener(IOnLayoutChangeListener listener)
        {
            layoutChangeListeners.Add(listener);
        }

        /// <summary>
        /// Gives the view its bounds, as the window's layout pass does, then tells the layout change and global layout listeners.
        /// </summary>
        public void Layout(int l, int t, int r, int b)
        {
            // Listeners are told on every call, even when the bounds stay the same, and this
            // view's own observer fires the global layout at once, rather than once per layout
            // pass of the whole window.
            int oldLeft = left, oldTop = top, oldRight = right, oldBottom = bottom;
            left = l;
            top = t;
            right = r;
            bottom = b;
            foreach (var listener in layoutChangeListeners.ToArray())
            {
                listener.OnLayoutChange(this, l, t, r, b, oldLeft, oldTop, oldRight, oldBottom);
            }
            ViewTreeObserver.DispatchOnGlobalLayout();
        }

        public interface IOnLayoutChangeListener
        {
            void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount
        {
            get { return children.Count; }
        }

        public View GetChildAt(int index)
        {
            return children[index];
        }

        public void AddView(View child)
        {
            // A child that already has a parent is added again without error, where Android throws
            // IllegalStateException.
            children.Add(child);
            child.parent = this;
            if (child.LayoutParameters == null)
            {
                child.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            }
        }

        public void RemoveView(View view)
        {
            children.Remove(view);
            view.parent = null;
        }

        internal void BringChildToFront(View child)
        {
            children.Remove(child);
            children.Add(child);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> globalLayoutListeners = new List<IOnGlobalLayoutListener>();

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            globalLayoutListeners.Add(listener);
        }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            globalLayoutListeners.Remove(listener);
        }

        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener listener)
        {
            globalLayoutListeners.Remove(listener);
        }

        internal void DispatchOnGlobalLayout()
        {
            foreach (var listener in globalLayoutListeners.ToArray())
            {
                listener.OnGlobalLayout();
            }
        }

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }
    }

    public enum SurfaceOrientation
    {
        Rotation0,
        Rotation90,
        Rotation180,
        Rotation270
    }

    public class Display : Java.Lang.Object
    {
        public SurfaceOrientation Rotation
        {
            get { return SurfaceOrientation.Rotation0; }
        }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public abstract class OrientationEventListener : Java.Lang.Object
    {
        protected OrientationEventListener(Context context, SensorDelay rate) { }

        public bool CanDetectOrientation()
        {
            return true;
        }

        public void Enable() { }

        public void Disable() { }

        public abstract void OnOrientationChanged(int orientation);
    }
}
