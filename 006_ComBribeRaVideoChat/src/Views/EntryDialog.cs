/*
 * Builds a dialog that shows a caption label above a single text entry and exposes the typed text
 * through CurrentText. Bindable properties hold the caption, placeholder, password mode, length
 * limit, empty-input rule and keyboard. Their change callbacks push each value onto the label or
 * entry built in the constructor. Typing re-evaluates whether the positive button is enabled, and
 * showing the dialog focuses the entry. Both buttons dismiss the dialog and drop focus, and the
 * negative one also clears the text.
 */
using System;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Views
{
    public class EntryDialog : CustomDialog
    {
        public Label LabelText;
        public Entry EntryText;

        /// <summary>
        /// Each property-changed callback below copies the new value onto the matching LabelText or
        /// EntryText setting. Callbacks fire only when a value changes, not for the defaults, so the
        /// constructor copies the default length limit itself.
        /// </summary>
        public static readonly BindableProperty DialogTextProperty = BindableProperty.Create("DialogText", typeof(string), typeof(EntryDialog), "", propertyChanged: OnDialogTextChanged);
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create("PlaceholderText", typeof(string), typeof(EntryDialog), "", propertyChanged: OnPlaceholderTextChanged);
        public static readonly BindableProperty PasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(EntryDialog), false, propertyChanged: OnIsPasswordChanged);
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create("MaxLength", typeof(int), typeof(EntryDialog), 25, propertyChanged: OnMaxLengthChanged);
        public static readonly BindableProperty AllowEmptyTextProperty = BindableProperty.Create("AllowEmptyText", typeof(bool), typeof(CustomDialog), false, propertyChanged: OnAllowEmptyTextChanged);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(CustomDialog), Keyboard.Text, propertyChanged: OnKeyboardChanged);

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        public string DialogText
        {
            get { return (string)GetValue(DialogTextProperty); }
            set { SetValue(DialogTextProperty, value); }
        }
        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }
        public bool IsPassword
        {
            get { return (bool)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }
        public bool AllowEmptyText
        {
            get { return (bool)GetValue(AllowEmptyTextProperty); }
            set { SetValue(AllowEmptyTextProperty, value); }
        }
        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }
        /// <summary>
        /// Reads and writes the entry directly, so it still holds what the user typed after a
        /// positive click and is empty after a negative one.
        /// </summary>
        public string CurrentText
        {
            get { return EntryText.Text; }
            set { EntryText.Text = value; }
        }

        public EntryDialog()
        {
            // Focusing the entry each time the dialog shows lets the user type at once.
            Showing += (sender, e) =>
            {
                EntryText.Focus();
            };
            PositiveClick += (sender, e) =>
            {
                DismissDialog();
                EntryText.Unfocus();
            };
            // Clearing the text also fires TextChanged, which disables the positive button again
            // unless AllowEmptyText is set.
            NegativeClick += (sender, e) =>
            {
                DismissDialog();
                EntryText.Unfocus();
                EntryText.Text = "";
            };

            DialogPosition = DialogPosition.Top;

            StackLayout body = new StackLayout();
            body.Padding = new Thickness(0);
            body.Spacing = 8;

            LabelText = new Label();
            LabelText.TextColor = Color.Black;
            // DialogText still holds its default here, and later changes reach the label through
            // OnDialogTextChanged.
            LabelText.Text = DialogText;
            if (Device.RuntimePlatform.Equals(Device.iOS))
                LabelText.FontSize = 14;

            EntryText = new Entry();
            EntryText.Keyboard = Keyboard;
            EntryText.MaxLength = MaxLength;
            EntryText.TextChanged += (sender, e) =>
            {
                // Whitespace-only input counts as empty: "  " trims to length 0 and disables the
                // button, while " ab " trims to length 2 and enables it. AllowEmptyText skips this
                // check.
                TogglePositiveButton(AllowEmptyText || (e.NewTextValue != null && e.NewTextValue.Trim().Length > 0));
            };

            body.Children.Add(LabelText);
            body.Children.Add(EntryText);
            DialogContent = body;
            // Sets the positive button's starting state before any text has been typed.
            TogglePositiveButton(AllowEmptyText || !String.IsNullOrWhiteSpace(EntryText.Text));
        }

        private static void OnDialogTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EntryDialog dialog = (EntryDialog)bindable;
            dialog.LabelText.Text = (string)newValue;
        }

        private static void OnPlaceholderTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EntryDialog dialog = (EntryDialog)bindable;
            dialog.EntryText.Placeholder = (string)newValue;
        }

        private static void OnIsPasswordChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EntryDialog dialog = (EntryDialog)bindable;
            dialog.EntryText.IsPassword = (bool)newValue;
        }

        private static void OnMaxLengthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EntryDialog dialog = (EntryDialog)bindable;
            // Removes every behavior attached to the entry, not only length-related ones, before
            // the entry's own MaxLength is set.
            dialog.EntryText.Behaviors.Clear();
            dialog.EntryText.MaxLength = (int)newValue;
        }

        private static void OnAllowEmptyTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EntryDialog dialog = (EntryDialog)bindable;
            dialog.TogglePositiveButton((bool)newValue || !String.IsNullOrWhiteSpace(dialog.EntryText.Text));
        }

        private static void OnKeyboardChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EntryDialog dialog = (EntryDialog)bindable;
            dialog.EntryText.Keyboard = (Keyboard)newValue;
        }
    }
}
