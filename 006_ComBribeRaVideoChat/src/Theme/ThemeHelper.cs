/*
 * Builds the app's ResourceDictionary. It creates the BribeRaVideoChatTheme, stores it in the
 * static Theme property, takes the theme's base dictionary and adds extra styles on top. Most
 * styles are implicit and registered by target type, while the secondary button and the video chat
 * button are keyed. iOS gets three more styles that other platforms never receive.
 */
using Com.BribeRa.VideoChat.Controls;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Theme
{
    public static class ThemeHelper
    {
        public const string VideoChatButtonKey = "VideoChatButton";

        /// <summary>
        /// Null until InitializeTheme runs; each call replaces it with a new theme instance.
        /// </summary>
        public static ITheme Theme { get; set; }

        public static ResourceDictionary InitializeTheme()
        {
            Theme = new BribeRaVideoChatTheme();
            ResourceDictionary resourceDictionary = Theme.InitializeTheme();
            // Light grey background with page-colored text; Thickness(15, 5, 15, 5) gives 15 on
            // the left and right and 5 on the top and bottom.
            Style secondaryStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter {Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#F3F3F3")},
                    new Setter {Property = Button.TextColorProperty, Value = Theme.PageTextColor},
                    new Setter {Property = Button.PaddingProperty, Value = new Thickness(15, 5, 15, 5)},
                }
            };

            // ResourceDictionary.Add throws on an existing key, so any SecondaryButton from the
            // base dictionary is removed first; Remove on a missing key does nothing.
            resourceDictionary.Remove("SecondaryButton");
            resourceDictionary.Add("SecondaryButton", secondaryStyle);

            Style checkBoxStyle = new Style(typeof(CheckBox))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = CheckBox.ColorProperty,
                        Value = Theme.AccentColor
                    },
                }
            };
            // Add(Style) registers an implicit style, which applies to every CheckBox that sets no
            // Style of its own.
            resourceDictionary.Add(checkBoxStyle);

            Style LabelWithLinksStyle = new Style(typeof(LabelWithLinks))
            {
                Setters =
                {
                    new Setter
                    {
                        // Text uses the page text color and the theme font size, which is 16 in
                        // BribeRaVideoChatTheme.
                        Property = Label.TextColorProperty,
                        Value = Theme.PageTextColor
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = Theme.FontSize
                    }
                }
            };
            resourceDictionary.Add(LabelWithLinksStyle);

            // The background uses the same hex as BribeRaVideoChatTheme.IosToolbarColor, given
            // here as a string.
            Style baseSearchBarStyle = new Style(typeof(SearchBar))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = SearchBar.CancelButtonColorProperty,
                        Value = Theme.PageTextColor
                    },
                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = "#F9F9F9"
                    }
                }
            };
            resourceDictionary.Add(baseSearchBarStyle);

            // Implicit styles match the exact target type unless ApplyToDerivedTypes is set, so
            // CancelableSearchBar needs its own copy of the SearchBar style.
            Style customSearchBarStyle = new Style(typeof(CancelableSearchBar))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = SearchBar.CancelButtonColorProperty,
                        Value = Theme.PageTextColor
                    },
                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = "#F9F9F9"
                    }
                }
            };
            resourceDictionary.Add(customSearchBarStyle);

            // Device.iOS is compared with the runtime platform, so on Android and other platforms
            // none of the following styles exist.
            if (Device.iOS.Equals(Device.RuntimePlatform))
            {
                Style roundButtonStyle = new Style(typeof(RoundButton))
                {
                    Setters =
                    {
                        new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = Theme.AccentColor,
                        },
                    }
                };
                // Every RoundButton on iOS gets the accent color as its background.
                resourceDictionary.Add(roundButtonStyle);

                // Added under VideoChatButtonKey rather than implicitly, so only controls that
                // reference that key get a transparent fill with a white border of width 1.
                Style videoChatButtonStyle = new Style(typeof(RoundButton))
                {
                    Setters =
                    {
                        new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = Color.Transparent,
                        },
                        new Setter
                        {
                            Property = Button.BorderWidthProperty,
                            Value = 1
                        },
                        new Setter
                        {
                            Property = Button.BorderColorProperty,
                            Value = Color.White
                        }
                    }
                };

                resourceDictionary.Add(VideoChatButtonKey, videoChatButtonStyle);

                // Entries of this type get font size 18 on iOS, larger than the theme's entry size
                // of 16.
                Style entryStyle = new Style(typeof(EntryWithFontAdjust))
                {
                    Setters =
                    {
                        new Setter {Property = Entry.FontSizeProperty, Value = 18}
                    }
                };
                resourceDictionary.Add(entryStyle);
            }

            return resourceDictionary;
        }
    }
}
