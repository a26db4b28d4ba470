using System;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Pages
{
    /// <summary>
    /// Use to search the data
    /// </summary>
    public class SearchPage : ContentPage
    {
        public static readonly BindableProperty SearchTextProperty =
            BindableProperty.Create("SearchText", typeof(string), typeof(SearchPage), "", validateValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnSearchTextChanged
                );

        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }


        /// <summary>
        /// The event which is fired when the search text is changed
        /// </summary>
        public event EventHandler<string> SearchBarTextChanged;

        public SearchPage()
        {

        }


        /// <summary>
        /// Fires the search bar text changed event
        /// </summary>
        public void OnSearchBarTextChanged(string text)
        {
            SearchBarTextChanged?.Invoke(this, text);
        }         


        private static void OnSearchTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SearchPage page = bindable as SearchPage;

            page.OnSearchBarTextChanged((string)newValue);
            
        }
    }
}
