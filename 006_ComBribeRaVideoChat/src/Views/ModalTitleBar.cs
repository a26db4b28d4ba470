/*
 * Lays out a 50-unit-high bar as a three-column grid: a cancel button on the left, a bold centred
 * title in the middle and a done button on the right. The title text, the done text and the cancel
 * button's visibility come from bindable properties whose callbacks write straight into the child
 * controls. Cancel pops the modal page by itself, while Done only raises DoneTapped and leaves the
 * outcome to whoever listens.
 */
using System;
using Com.BribeRa.VideoChat.Resources;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Views
{
    /// <summary>
    /// The title bar of a modal page: a cancel button that closes the page, the title, and a done
    /// button that raises DoneTapped.
    /// </summary>
    public class ModalTitleBar : ContentView
    {
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText),
            typeof(string), typeof(ModalTitleBar), "", propertyChanged: (bindable, oldValue, newValue) => ((ModalTitleBar)bindable).Title.Text = (string)newValue);

        /// <summary>
        /// The Done button is created without text and the default is empty, so the right column
        /// holds a blank, transparent button until DoneText is set.
        /// </summary>
        public static readonly BindableProperty DoneTextProperty = BindableProperty.Create(nameof(DoneText),
            typeof(string), typeof(ModalTitleBar), "", propertyChanged: (bindable, oldValue, newValue) => ((ModalTitleBar)bindable).Done.Text = (string)newValue);

        /// <summary>
        /// Defaults to true, matching the Cancel button's initial visibility. Setting it false
        /// hides the button but keeps its column, so the title stays centred.
        /// </summary>
        public static readonly BindableProperty ShowCancelProperty = BindableProperty.Create(nameof(ShowCancel),
            typeof(bool), typeof(ModalTitleBar), true, propertyChanged: (bindable, oldValue, newValue) => ((ModalTitleBar)bindable).Cancel.IsVisible = (bool)newValue);

        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public string DoneText
        {
            get { return (string)GetValue(DoneTextProperty); }
            set { SetValue(DoneTextProperty, value); }
        }

        public bool ShowCancel
        {
            get { return (bool)GetValue(ShowCancelProperty); }
            set { SetValue(ShowCancelProperty, value); }
        }

        public event EventHandler DoneTapped;

        private readonly Button Cancel;
        private readonly Label Title;
        private readonly Button Done;

        public ModalTitleBar()
        {
            Cancel = new Button { Text = AppResources.Cancel, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Start };
            // Uses this view's own Navigation to pop the top modal page; no event is raised for
            // cancelling.
            Cancel.Clicked += async (sender, e) => await Navigation.PopModalAsync();

            Title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            Done = new Button { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.End };
            Done.Clicked += (sender, e) => DoneTapped?.Invoke(this, EventArgs.Empty);

            var grid = new Grid { Padding = new Thickness(8, 0), HeightRequest = 50 };
            // The middle column gets half the width left after padding and spacing, and each side
            // column gets a quarter. With 372 usable units that gives 93, 186 and 93, so the title
            // stays centred whatever the button widths.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.Children.Add(Cancel, 0, 0);
            grid.Children.Add(Title, 1, 0);
            grid.Children.Add(Done, 2, 0);
            Content = grid;
        }
    }
}
