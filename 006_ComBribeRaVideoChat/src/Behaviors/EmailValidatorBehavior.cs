/*
 * Validates an Entry's text as an e-mail address each time it changes and exposes the result in
 * IsValid.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Behaviors
{
    /// <summary>
    /// Tells whether the entry's text is an e-mail address; set each time the text changes.
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public bool IsValid { get; private set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // The text is trimmed first, so surrounding spaces pass; IsValid stays false until the
            // first change.
            IsValid = e.NewTextValue != null && EmailPattern.IsMatch(e.NewTextValue.Trim());
        }
    }
}
