/*
 * Places a local view and remote views inside an Android ViewGroup, using frames computed by the
 * base LayoutManager. A transparent RelativeLayout is added to the container and holds all managed
 * views; InitializeLayout sizes it to the container and moves it to the origin. A global layout
 * listener runs InitializeLayout until the container has a real size and then removes itself. A
 * layout-change listener reruns Layout whenever the container's bounds change. Layout positions
 * each view with SetX/SetY and sets its width and height from the computed frames.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using VALMEBEX.LiveSwitch.Android.Events;

namespace VALMEBEX.LiveSwitch.Android
{
    public class LayoutManager : LayoutManager<View>
    {
        ViewGroup container;
        ViewGroup innerContainer;

        public ViewGroup Container
        {
            get { return container; }
        }

        /// <summary>
        /// Inline mode throws here; every other mode passes through to the base.
        /// </summary>
        public override LayoutMode Mode
        {
            get
            {
                return base.Mode;
            }
            set
            {
                if (value == LayoutMode.Inline)
                {
                    throw new Exception("Inline overflow mode is not supported on this platform.");
                }
                base.Mode = value;
            }
        }

        public LayoutManager(ViewGroup container) : this(container, null) { }

        public LayoutManager(ViewGroup container, LayoutPreset preset) : base(preset)
        {
            this.container = container;

            innerContainer = new RelativeLayout(container.Context);
            innerContainer.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            container.AddView(innerContainer);

            // Layout runs only when at least one edge has changed, not on every layout pass.
            container.AddOnLayoutChangeListener(new OnLayoutChangeListenerDelegate((v, left, top, right, bottom, oldLeft, oldTop, oldRight, oldBottom) =>
            {
                if (left != oldLeft || top != oldTop || right != oldRight || bottom != oldBottom)
                {
                    Layout();
                }
            }));

            // Registered after the listener above, so the inner container is sized on the first
            // global layout with a measured container.
            InitializeOnGlobalLayout();
        }

        protected override void AddView(View view)
        {
            innerContainer.AddView(view);
        }

        protected override void RemoveView(View view)
        {
            innerContainer.RemoveView(view);
        }

        /// <summary>
        /// Adapts the base's two-argument callback to Utility's parameterless dispatch by capturing
        /// both arguments.
        /// </summary>
        protected override void DispatchToMainThread(Action2<object, object> action, object arg1, object arg2)
        {
            Utility.DispatchToMainThread(() =>
            {
                action(arg1, arg2);
            });
        }

        /// <summary>
        /// Resizes the inner container first, so the size read next matches the container.
        /// </summary>
        public override void Layout()
        {
            // initialize layout
            InitializeLayout();

            // get the container size
            var innerLayoutParameters = innerContainer.LayoutParameters;
            var containerWidth = innerLayoutParameters.Width;
            var containerHeight = innerLayoutParameters.Height;
            // Skips layout until a positive pixel size is set; Android's match-parent and
            // wrap-content constants are negative, so unset sizes fail this check.
            if (containerWidth > 0 && containerHeight > 0)
            {
                // get the local and remote view
                View localView = GetLocalView();
                string[] remoteViewIds = GetRemoteViewIds();
                List<View> remoteViews = GetRemoteViews(remoteViewIds);

                // get the layout
                Layout layout;
                try {
                    // Any exception from the layout calculation is logged and the pass is
                    // abandoned, leaving views where they were.
                    layout = GetLayout(containerWidth, containerHeight, localView != null, remoteViews.Count, remoteViewIds);
                }
                catch (Exception ex)
                {
                    Log.Error("Could not get layout.", ex);
                    return;
                }

                // layout the local view
                if (localView != null)
                {
                    var localFrame = layout.LocalFrame;
                    localView.SetX(localFrame.X);
                    localView.SetY(localFrame.Y);
                    var localViewLayoutParameters = localView.LayoutParameters;
                    localViewLayoutParameters.Width = localFrame.Width;
                    localViewLayoutParameters.Height = localFrame.Height;
                    localView.LayoutParameters = localViewLayoutParameters;
                    // In FloatLocal mode the local view is raised above the remote views.
                    // FloatRemote raises each remote view in turn, so the later ones end on top.
                    if (Mode == LayoutMode.FloatLocal)
                    {
                        localView.BringToFront();
                    }
                }

                // layout the remote views
                var remoteFrames = layout.RemoteFrames;
                // remoteFrames and remoteViews are matched by index, and GetLayout was given
                // remoteViews.Count.
                for (var i = 0; i < remoteFrames.Length; i++)
                {
                    var remoteFrame = remoteFrames[i];
                    var remoteView = remoteViews[i];
                    remoteView.SetX(remoteFrame.X);
                    remoteView.SetY(remoteFrame.Y);
                    var remoteViewLayoutParameters = remoteView.LayoutParameters;
                    remoteViewLayoutParameters.Width = remoteFrame.Width;
                    remoteViewLayoutParameters.Height = remoteFrame.Height;
                    remoteView.LayoutParameters = remoteViewLayoutParameters;
                    if (Mode == LayoutMode.FloatRemote)
                    {
                        remoteView.BringToFront();
                    }
                }

                // redraw the container
                innerContainer.Invalidate();
            }
        }

        protected void InitializeOnGlobalLayout()
        {
            container.ViewTreeObserver.AddOnGlobalLayoutListener(new OnGlobalLayoutListenerDelegate((sender) =>
            {
                // remove the global layout listener
                if (InitializeLayout())
                {
                    var viewTreeObserver = container.ViewTreeObserver;
                    try
                    {
                        // Below API 16 only the older remove method exists.
                        if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBean)
                        {
                            viewTreeObserver.RemoveGlobalOnLayoutListener(sender);
                        }
                        else
                        {
                            // fallback to old method if NoSuchMethodError is thrown.
                            // would fail on tablets and other devices using API 16+
                            try
                            {
                                viewTreeObserver.RemoveOnGlobalLayoutListener(sender);
                            }
                            catch (Java.Lang.NoSuchMethodError)
                            {
                                viewTreeObserver.RemoveGlobalOnLayoutListener(sender);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // If removal fails, the listener keeps running; repeating InitializeLayout
                        // changes nothing once the size and position already match.
                        Log.Error("Could not remove global layout listener.", ex);
                    }
                }
            }));
        }

        protected bool InitializeLayout()
        {
            // get the container size
            var parentWidth = container.Width;
            var parentHeight = container.Height;
            // Returns true once the container has a nonzero size, after making the inner container
            // the same size at 0,0; otherwise it returns false and changes nothing.
            if (parentWidth > 0 && parentHeight > 0)
            {
                // adjust the inner container to match size
                var innerLayoutParameters = innerContainer.LayoutParameters;
                // Layout parameters are reassigned only on a change, so an unchanged size does not
                // request a new layout.
                if (parentWidth != innerLayoutParameters.Width || parentHeight != innerLayoutParameters.Height)
                {
                    innerLayoutParameters.Width = parentWidth;
                    innerLayoutParameters.Height = parentHeight;
                    innerContainer.LayoutParameters = innerLayoutParameters;
                }
                // adjust the inner container to origin
                if(innerContainer.GetX() != 0 || innerContainer.GetY() != 0)
                {
                    innerContainer.SetX(0);
                    innerContainer.SetY(0);
                }
                return true;
            }
            return false;
        }
    }
}
