/*
 * Turns the search bar's focus and text events into two settable callbacks: both focus events pass
 * the new focus state to one callback, and any text change that leaves the box empty fires the
 * other.
 */
using System;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Controls
{
    public class CancelableSearchBar : SearchBar
    {
        public Action<bool> FocusAction { get; set; }

        public Action ClearTextAction { get; set; }

        public CancelableSearchBar()
        {
            Focused += (object sender, FocusEventArgs e) =>
            {
                FocusAction?.Invoke(e.IsFocused);
            };

            Unfocused += (object sender, FocusEventArgs e) =>
            {
                FocusAction?.Invoke(e.IsFocused);
            };

            TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                // Any edit that empties the text triggers this, not only an explicit clear.
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    ClearTextAction?.Invoke();
                }
            };
        }
    }
}
