/*
 * Renders RGBA video frames into an Android ImageView. Each frame's buffer is kept, converted to a
 * bitmap on the main thread and then freed. RenderBitmap applies the scale and mirror settings
 * only when they have changed since the last frame, then sets the bitmap. The constructors either
 * wrap a given view or build a new ImageView on the main thread.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace VALMEBEX.LiveSwitch.Android
{
    public class ImageViewSink : ViewSink<ImageView>
    {
		/// <summary>
		/// Requested settings that can be changed at any time and are read on each render; the
		/// _last fields record what was last applied to the view.
		/// </summary>
		private LayoutScale _viewScale = LayoutScale.Contain;
		private bool _viewMirror;
		private ImageView _view;

		private LayoutScale _lastViewScale;
		private bool _lastViewMirror;

		public override ImageView View
        {
            get
            {
                return _view;
            }
        }

        public override LayoutScale ViewScale
        {
            get
            {
				return _viewScale;
            }
            set
            {
                _viewScale = value;
            }
        }

        public override bool ViewMirror
        {
            get
            {
                return _viewMirror;
            }
            set
            {
                _viewMirror = value;
            }
        }

		public override string Label
        {
            get 
            { 
                return "Android ImageView Sink"; 
            }
        }

        public ImageViewSink(global::Android.Content.Context context) : base(VideoFormat.Rgba)
        {
            Initialize(context);
        }

        public ImageViewSink(global::Android.Content.Context context, IVideoOutput input) : base(input)
        {
            Initialize(context);
        }

        public ImageViewSink(global::Android.Content.Context context, IVideoOutput[] inputs) : base(inputs)
        {
            Initialize(context);
        }

		public ImageViewSink(ImageView view) : base(VideoFormat.Rgba)
		{
			Initialize(view);
		}

		public ImageViewSink(ImageView view, IVideoOutput input) : base(input)
		{
			Initialize(view);
		}

		public ImageViewSink(ImageView view, IVideoOutput[] inputs) : base(inputs)
		{
            Initialize(view);
        }

        /// <summary>
        /// Creates the ImageView on the main thread, then runs the same checks as the view
        /// overload.
        /// </summary>
        private void Initialize(global::Android.Content.Context context){
			Utility.DispatchToMainThread(() =>
			{
				Initialize(new ImageView(context));
			}, true);
        }

        private void Initialize(ImageView view){
            // Inputs set up by the base constructor must be RGBA, because
            // ImageUtility.BufferToBitmap accepts only that format.
            if (InputFormat.Name != VideoFormat.RgbaName)
            {
                throw new Exception("Input format must be Rgba.");
            }
            if (view == null)
            {
                throw new Exception("View cannot be null.");
            }
            _view = view;
        }

        protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
        {
            base.DoProcessFrame(frame, inputBuffer);
            RenderBuffer(inputBuffer);
        }

        protected override void RenderBuffer(VideoBuffer buffer)
		{
			// Keep holds the buffer past this call until the main-thread work has converted it;
			// the Free afterwards balances it.
			buffer.Keep();

			Utility.DispatchToMainThread(() =>
			{
				RenderBitmap(ImageUtility.BufferToBitmap(buffer));
				buffer.Free();
			});
		}

        public void RenderBitmap(Bitmap bitmap)
        {
            // A null bitmap is ignored, so the previous image stays shown.
            if (bitmap != null)
            {
				#region Process Layout Change

				LayoutScale viewScale = _viewScale;
				// Changes to ViewScale or ViewMirror take effect on the next rendered frame. A
				// scale not matched below leaves the scale type as it was but is still recorded.
				if (viewScale != _lastViewScale)
				{
					if (viewScale == LayoutScale.Contain)
					{
						_view.SetScaleType (ImageView.ScaleType.FitCenter);
					}
					else if (viewScale == LayoutScale.Cover)
					{
						_view.SetScaleType (ImageView.ScaleType.CenterCrop);
					}
					else if (viewScale == LayoutScale.Stretch)
					{
						_view.SetScaleType (ImageView.ScaleType.FitXy);
					}
					_lastViewScale = viewScale;
				}

				bool viewMirror = _viewMirror;
				if (viewMirror != _lastViewMirror)
				{
					if(viewMirror) {
						// A horizontal scale of -1 flips the whole view left to right.
						_view.ScaleX = -1;
					} else {
						_view.ScaleX = 1;
					}
					_lastViewMirror = viewMirror;
				}
				#endregion

				_view.SetImageBitmap(bitmap);
            }
        }
    }
}
