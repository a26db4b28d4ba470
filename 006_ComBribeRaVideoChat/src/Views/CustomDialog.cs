/*
 * Builds a modal overlay in code: a semi-transparent grid fills the view and holds a white frame
 * with a bold title, a slot for caller-supplied content and an end-aligned row of two buttons.
 * Each bindable property has a property-changed callback that writes the new value straight into
 * the matching child control, so the controls follow the bound values. ShowDialog and
 * DismissDialog only switch the view's own visibility. Button taps come back out as the dialog's
 * own events, with the dialog as sender.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Views
{
    /// <summary>
    /// A dialog drawn over the page: a title, the DialogContent, and a negative and a positive
    /// button that raise NegativeClick and PositiveClick. It stays hidden until ShowDialog.
    /// </summary>
    public class CustomDialog : ContentView
    {
        /// <summary>
        /// The default is an empty string and the title label starts hidden. A dialog that never
        /// gets a title shows no blank bold row, and OnTitleTextChanged keeps the label's
        /// visibility in step with later text.
        /// </summary>
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText),
            typeof(string), typeof(CustomDialog), "", propertyChanged: OnTitleTextChanged);

        public static readonly BindableProperty PositiveTextProperty = BindableProperty.Create(nameof(PositiveText),
            typeof(string), typeof(CustomDialog), "", propertyChanged: (bindable, oldValue, newValue) => ((CustomDialog)bindable).PositiveButton.Text = (string)newValue);

        public static readonly BindableProperty NegativeTextProperty = BindableProperty.Create(nameof(NegativeText),
            typeof(string), typeof(CustomDialog), "", propertyChanged: (bindable, oldValue, newValue) => ((CustomDialog)bindable).NegativeButton.Text = (string)newValue);

        /// <summary>
        /// Replaces the view held in ContentHolder; setting null empties the slot.
        /// </summary>
        public static readonly BindableProperty DialogContentProperty = BindableProperty.Create(nameof(DialogContent),
            typeof(View), typeof(CustomDialog), null, propertyChanged: (bindable, oldValue, newValue) => ((CustomDialog)bindable).ContentHolder.Content = (View)newValue);

        /// <summary>
        /// Only Top changes the layout; any other value centres the frame vertically, as the
        /// constructor already does.
        /// </summary>
        public static readonly BindableProperty DialogPositionProperty = BindableProperty.Create(nameof(DialogPosition),
            typeof(DialogPosition), typeof(CustomDialog), DialogPosition.Center, propertyChanged: OnDialogPositionChanged);

        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public string PositiveText
        {
            get { return (string)GetValue(PositiveTextProperty); }
            set { SetValue(PositiveTextProperty, value); }
        }

        public string NegativeText
        {
            get { return (string)GetValue(NegativeTextProperty); }
            set { SetValue(NegativeTextProperty, value); }
        }

        public View DialogContent
        {
            get { return (View)GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }

        public DialogPosition DialogPosition
        {
            get { return (DialogPosition)GetValue(DialogPositionProperty); }
            set { SetValue(DialogPositionProperty, value); }
        }

        /// <summary>
        /// Raised by ShowDialog right after IsVisible is set to true.
        /// </summary>
        public event EventHandler Showing;
        public event EventHandler PositiveClick;
        public event EventHandler NegativeClick;

        /// <summary>
        /// Created once in the constructor; the static callbacks cast the bindable back to
        /// CustomDialog and write into these fields.
        /// </summary>
        private readonly Frame DialogFrame;
        private readonly Label Title;
        private readonly ContentView ContentHolder;
        private readonly DialogButton PositiveButton;
        private readonly DialogButton NegativeButton;

        public CustomDialog()
        {
            // Starts hidden; ShowDialog makes the overlay visible and DismissDialog hides it
            // again.
            IsVisible = false;

            Title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 18, TextColor = Color.Black, IsVisible = false };
            ContentHolder = new ContentView();

            NegativeButton = new DialogButton();
            // The button's own sender is replaced by the dialog, so handlers attached to the
            // dialog never receive the inner buttons.
            NegativeButton.Clicked += (sender, e) => NegativeClick?.Invoke(this, EventArgs.Empty);
            PositiveButton = new DialogButton();
            PositiveButton.Clicked += (sender, e) => PositiveClick?.Invoke(this, EventArgs.Empty);

            // Negative is added before positive, so in the end-aligned row the positive button
            // sits on the right.
            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
            buttons.Children.Add(NegativeButton);
            buttons.Children.Add(PositiveButton);

            var body = new StackLayout { Spacing = 16 };
            body.Children.Add(Title);
            body.Children.Add(ContentHolder);
            body.Children.Add(buttons);

            // VerticalOptions starts as Center, matching the DialogPosition default;
            // OnDialogPositionChanged rewrites it.
            DialogFrame = new Frame { BackgroundColor = Color.White, HasShadow = true, VerticalOptions = LayoutOptions.Center, Content = body };

            // The grid covers the whole view behind the frame and insets it by 40 at the top and
            // 20 on the left, right and bottom.
            Content = new Grid
            {
                BackgroundColor = Color.FromHex("#AA939393"),
                Padding = new Thickness(20, 40, 20, 20),
                Children = { DialogFrame }
            };
        }

        /// <summary>
        /// Returns an already completed task, so awaiting it waits for nothing beyond setting
        /// visibility and raising Showing.
        /// </summary>
        public Task ShowDialog()
        {
            IsVisible = true;
            Showing?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task DismissDialog()
        {
            IsVisible = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only the positive button can be switched here; nothing in this class disables the
        /// negative one.
        /// </summary>
        public void TogglePositiveButton(bool enabled)
        {
            PositiveButton.IsEnabled = enabled;
        }

        private static void OnTitleTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var dialog = (CustomDialog)bindable;
            dialog.Title.Text = (string)newValue;
            // A null, empty or whitespace title hides the label, so the body's 16-unit spacing is
            // not spent on an empty row.
            dialog.Title.IsVisible = !string.IsNullOrWhiteSpace((string)newValue);
        }

        /// <summary>
        /// Equals on the boxed new value tests the enum without a cast. Top aligns the frame to the
        /// top padding, and any other value centres it.
        /// </summary>
        private static void OnDialogPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomDialog)bindable).DialogFrame.VerticalOptions = DialogPosition.Top.Equals(newValue) ? LayoutOptions.Start : LayoutOptions.Center;
        }
    }
}
