/*
 * Shows an activity indicator with a text line over its parent's content, driven by two bindable
 * properties whose static change callbacks copy each new value into the named XAML children
 * ProgressDialog and ProgressText. Binding or setting a value updates those children directly, and
 * the text callback also switches the text element's visibility.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Views
{
    /// <summary>
    /// Displays an activity indicator (progress bar) with a message over the content of the parent page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityIndicatorOverlay : ContentView
    {
        /// <summary>
        /// Text displayed next to the indicator. 
        /// </summary>
        public static readonly BindableProperty ProgressTextProperty =
            BindableProperty.Create("ProgressText", typeof(string), typeof(ActivityIndicatorOverlay), "",
                propertyChanged: OnProgressTextChanged);

        /// <summary>
        /// Color of the indicator.
        /// </summary>
        public static readonly BindableProperty IndicatorColorProperty =
            BindableProperty.Create(nameof(IndicatorColor), typeof(Color),
                typeof(ActivityIndicatorOverlay), Color.Red, propertyChanged: OnColorChanged);

        public ActivityIndicatorOverlay()
        {
            InitializeComponent();

            // On Android only, both size requests of the indicator are fixed at 30; the chained
            // assignment sets WidthRequest first, then HeightRequest to the same value.
            if (Device.RuntimePlatform == Device.Android)
            {
                //Because of the https://bugzilla.xamarin.com/show_bug.cgi?id=58792 bug
                ProgressDialog.HeightRequest = ProgressDialog.WidthRequest = 30;
            }
        }

        public Color IndicatorColor
        {
            get { return (Color)GetValue(IndicatorColorProperty); }
            set
            {
                SetValue(IndicatorColorProperty, value);
                // SetValue raises PropertyChanged only when the value actually changes, while this
                // call raises it for IndicatorColor every time the setter runs.
                OnPropertyChanged(nameof(IndicatorColor));
            }
        }

        private static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var overlay = (ActivityIndicatorOverlay)bindable;
            if (overlay != null)
            {
                // Skips the update if the named indicator has not yet been assigned by
                // InitializeComponent.
                if (overlay.ProgressDialog != null)
                {
                    overlay.ProgressDialog.Color = (Color)newValue;
                }
            }
        }

        /// <summary>
        /// Copies the text into the ProgressText element and shows it only when the text contains a
        /// non-whitespace character, so "Loading" is shown while null, "" or "  " hides it.
        /// </summary>
        private static void OnProgressTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ActivityIndicatorOverlay).ProgressText.Text = (string)newValue;

            (bindable as ActivityIndicatorOverlay).ProgressText.IsVisible = !String.IsNullOrWhiteSpace((string)newValue);
        }
    }
}
