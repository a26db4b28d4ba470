/*
 * Defines a theme as a set of colors, font sizes and paddings, then turns them into a
 * Xamarin.Forms ResourceDictionary of named colors, thicknesses and styles. Subclasses must supply
 * the abstract colors and paddings, and may override the virtual font sizes and list header
 * colors. InitializeTheme reads all of them through their getters, so overrides flow into the
 * styles it builds. Some entries differ by platform through Device.OnPlatform and Device.OS. Later
 * entries look up earlier ones by key, so the order in which keys are added matters.
 */
using Xamarin.Forms;

namespace Com.BribeRa.Mobile.Theme.Models
{
  public abstract class BaseTheme : ITheme
  {
    public abstract Color PrimaryColor { get; }
    public abstract Color PrimaryColorDark { get; }
    public abstract Color AccentColor { get; }
    public abstract Color PageBackgroundColor { get; }
    public abstract Color HeaderTextColor { get; }
    public abstract Color PageTextColor { get; }
    public abstract Color ButtonTextColor { get; }

    /// <summary>
    /// Defaults to PrimaryColor, read when InitializeTheme runs, so a subclass that changes
    /// PrimaryColor changes the group header text too unless it also overrides this property.
    /// </summary>
    public virtual Color ListGroupHeaderTextColor
    {
      get { return PrimaryColor; }
    }

    public virtual Color ListGroupHeaderBackgroundColor
    {
      get {
        var color = Color.FromHex("#F9F9F9");
        // OnPlatform takes the iOS action first and the Android action second; passing null first
        // keeps the initial value on iOS, and only Android replaces it.
        Device.OnPlatform(null, () => color = Color.FromHex("#E9E9E9"));
        return color;
      }
    }

    public virtual int EntryLabelFontSize
    {
      get { return 14; }
    }

    public virtual int EntryFontSize
    {
      get { return 14; }
    }

    public virtual int FontSize
    {
      get { return 16; }
    }

    public virtual int PageHeaderFontSize
    {
      get { return 18; }
    }

    public virtual int CopyrightFontSize
    {
      get { return 10; }
    }

    /// <summary>
    /// Both paddings become uniform Thickness values, so 16 gives 16 on the left, top, right and
    /// bottom.
    /// </summary>
    public abstract int InnerPadding { get; }
    public abstract int OuterPadding { get; }
    public abstract Color LoginGradientStart { get; }
    public abstract Color LoginGradientEnd { get; }

    /// <summary>
    ///     Generate a resource dictionary containing all the theme's appropriate themes
    /// </summary>
    public ResourceDictionary InitializeTheme()
    {
      // A fresh dictionary is built on every call, so it reflects the getters at that moment;
      // ResourceDictionary.Add throws on a key that already exists, so each key must be added only
      // once.
      var dictionary = new ResourceDictionary();
      dictionary.Add("PrimaryColor", PrimaryColor);
      dictionary.Add("PrimaryDarkColor", PrimaryColorDark);
      dictionary.Add("AccentColor", AccentColor);
      dictionary.Add("PageBackground", PageBackgroundColor);
      dictionary.Add("HeaderText", HeaderTextColor);
      dictionary.Add("PageText", PageTextColor);
      dictionary.Add("ButtonText", ButtonTextColor);
      dictionary.Add("OverlaySolid", Color.FromHex("#939393"));
      // Only iOS and Android actions are supplied, so the first action runs on iOS and the second
      // on Android, each adding its own OverlayOpaque value.
      Device.OnPlatform(
        () => dictionary.Add("OverlayOpaque", Color.FromHex("#66000000")),
        () => dictionary.Add("OverlayOpaque", Color.FromHex("#99000000")));
      dictionary.Add("ListViewSeparatorColor", Color.FromHex("#E7E7E7"));
      dictionary.Add("InnerPadding", new Thickness(InnerPadding));
      dictionary.Add("OuterPadding", new Thickness(OuterPadding));
      // Device.OS sets three entries at once: on iOS a silver frame outline, no shadow and 20
      // units of top padding for modal pages; on every other platform a transparent outline, a
      // shadow and zero padding. These keys are read back by index when the modal and frame styles
      // are built, so this block must stay above them.
      if (TargetPlatform.iOS.Equals(Device.OS)) {
        dictionary.Add("FrameOutlineColor", Color.Silver);
        dictionary.Add("FrameHasShadow", false);
        dictionary.Add("ModelTopPadding", new Thickness(0, 20, 0, 0));
      } else {
        dictionary.Add("FrameOutlineColor", Color.Transparent);
        dictionary.Add("FrameHasShadow", true);
        dictionary.Add("ModelTopPadding", new Thickness(0));
      }

      var modalPageStyle = new Style(typeof (Page))
      {
        Setters =
        {
          new Setter {Property = VisualElement.BackgroundColorProperty, Value = PageBackgroundColor},
          new Setter {Property = Page.PaddingProperty, Value = dictionary["ModelTopPadding"]}
        }
      };
      // Named styles like this apply only where a view sets its Style to that key; the modal
      // padding comes from the platform branch above.
      dictionary.Add("ModalPage", modalPageStyle);

      var navigationPageStyle = new Style(typeof (Page))
      {
        Setters =
        {
          new Setter {Property = VisualElement.BackgroundColorProperty, Value = PageBackgroundColor}
        }
      };
      dictionary.Add("NavigationPage", navigationPageStyle);

      // The scroll and stack containers use OuterPadding on all sides and fill both directions,
      // while PageFrameContent and PageStackContent below use InnerPadding instead.
      var pageScrollContainerStyle = new Style(typeof (ScrollView))
      {
        Setters =
        {
          new Setter {Property = Layout.PaddingProperty, Value = new Thickness(OuterPadding)},
          new Setter {Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand},
          new Setter {Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand}
        }
      };
      dictionary.Add("PageScrollContainer", pageScrollContainerStyle);

      var pageStackContainer = new Style(typeof (StackLayout))
      {
        Setters =
        {
          new Setter {Property = Layout.PaddingProperty, Value = new Thickness(OuterPadding)},
          new Setter {Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand},
          new Setter {Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand}
        }
      };
      dictionary.Add("PageStackContainer", pageStackContainer);

      // The frame outline and shadow come from the platform-specific values stored earlier, so
      // this style follows the iOS or non-iOS branch.
      var pageFrameContent = new Style(typeof (Frame))
      {
        Setters =
        {
          new Setter {Property = Layout.PaddingProperty, Value = new Thickness(InnerPadding)},
          new Setter {Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand},
          new Setter {Property = View.VerticalOptionsProperty, Value = LayoutOptions.Fill},
          new Setter {Property = Frame.OutlineColorProperty, Value = dictionary["FrameOutlineColor"]},
          new Setter {Property = Frame.HasShadowProperty, Value = dictionary["FrameHasShadow"]}
        }
      };
      dictionary.Add("PageFrameContent", pageFrameContent);

      var pageStackContent = new Style(typeof (StackLayout))
      {
        Setters =
        {
          new Setter {Property = Layout.PaddingProperty, Value = new Thickness(InnerPadding)}
        }
      };
      dictionary.Add("PageStackContent", pageStackContent);

      var sectionText = new Style(typeof (Label))
      {
        Setters =
        {
          new Setter {Property = Label.TextColorProperty, Value = HeaderTextColor},
          new Setter {Property = Label.FontSizeProperty, Value = FontSize}
        }
      };
      dictionary.Add("SectionText", sectionText);

      var pageHeaderText = new Style(typeof (Label))
      {
        Setters =
        {
          new Setter {Property = Label.TextColorProperty, Value = PageTextColor},
          new Setter {Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
          new Setter {Property = Label.FontSizeProperty, Value = PageHeaderFontSize}
        }
      };
      dictionary.Add("PageHeaderText", pageHeaderText);

      var primaryColorText = new Style(typeof (Label))
      {
        Setters =
        {
          new Setter {Property = Label.TextColorProperty, Value = PrimaryColor},
          new Setter {Property = Label.FontSizeProperty, Value = FontSize}
        }
      };
      dictionary.Add("PrimaryColorText", primaryColorText);

      var primaryColorBackground = new Style(typeof (StackLayout))
      {
        Setters =
        {
          new Setter {Property = VisualElement.BackgroundColorProperty, Value = PrimaryColor}
        }
      };
      dictionary.Add("PrimaryColorBackground", primaryColorBackground);

      var navHeaderText = new Style(typeof (Label))
      {
        Setters =
        {
          new Setter {Property = Label.TextColorProperty, Value = HeaderTextColor},
          new Setter {Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
          new Setter {Property = Label.FontSizeProperty, Value = FontSize}
        }
      };
      dictionary.Add("NavHeaderText", navHeaderText);

      var copyrightText = new Style(typeof (Label))
      {
        Setters =
        {
          new Setter {Property = Label.TextColorProperty, Value = Color.White},
          new Setter {Property = Label.FontSizeProperty, Value = CopyrightFontSize},
          new Setter {Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap},
          new Setter {Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center}
        }
      };
      dictionary.Add("CopyrightText", copyrightText);

      var errorText = new Style(typeof (Label))
      {
        Setters =
        {
          new Setter {Property = Label.TextColorProperty, Value = Color.Red},
          new Setter {Property = Label.FontSizeProperty, Value = FontSize}
        }
      };
      dictionary.Add("ErrorText", errorText);

      // List group headers get 16 units of padding on the left and right and 8 on the top and
      // bottom. Their background comes from the virtual ListGroupHeaderBackgroundColor, so it
      // follows that property's platform choice.
      var listGroupHeader = new Style(typeof (StackLayout))
      {
        Setters =
        {
          new Setter {Property = VisualElement.BackgroundColorProperty, Value = ListGroupHeaderBackgroundColor},
          new Setter {Property = Layout.PaddingProperty, Value = new Thickness(16, 8, 16, 8)}
        }
      };
      dictionary.Add("ListGroupHeader", listGroupHeader);

      var listGroupHeaderText = new Style(typeof (Label))
      {
        Setters =
        {
          new Setter {Property = Label.TextColorProperty, Value = ListGroupHeaderTextColor},
          new Setter {Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand},
          new Setter {Property = Label.FontSizeProperty, Value = FontSize}
        }
      };
      dictionary.Add("ListGroupHeaderText", listGroupHeaderText);

      var entryLabelText = new Style(typeof (Label))
      {
        Setters =
        {
          new Setter {Property = Label.FontSizeProperty, Value = EntryLabelFontSize}
        }
      };
      dictionary.Add("EntryLabel", entryLabelText);

      // The two secondary button styles share the same fixed background and differ only in text
      // color: PrimaryColor here, red for the destructive variant.
      var secondaryButtonStyle = new Style(typeof (Button))
      {
        Setters =
        {
          new Setter {Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("F0F0F0")},
          new Setter {Property = Button.TextColorProperty, Value = PrimaryColor}
        }
      };
      dictionary.Add("SecondaryButton", secondaryButtonStyle);

      var secondaryButtonDestructive = new Style(typeof (Button))
      {
        Setters =
        {
          new Setter {Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("F0F0F0")},
          new Setter {Property = Button.TextColorProperty, Value = Color.Red}
        }
      };
      dictionary.Add("SecondaryButtonDestructive", secondaryButtonDestructive);

      var switchLabel = new Style(typeof (Label))
      {
        Setters =
        {
          new Setter {Property = Label.TextColorProperty, Value = PageTextColor},
          new Setter {Property = Label.FontSizeProperty, Value = FontSize}
        }
      };
      // Adding a Style without a key makes it implicit, keyed by its target type, so it applies to
      // every Label in scope that has no explicit style, not only to switch labels.
      dictionary.Add(switchLabel);

      var buttonStyle = new Style(typeof (Button))
      {
        Setters =
        {
          new Setter {Property = VisualElement.BackgroundColorProperty, Value = PrimaryColor},
          new Setter {Property = Button.TextColorProperty, Value = ButtonTextColor}
        }
      };
      // This implicit Button style gives every unstyled button a PrimaryColor background and
      // ButtonTextColor text; a second implicit Button style would repeat the same type key and
      // make Add throw.
      dictionary.Add(buttonStyle);

      var primaryFrameStyle = new Style(typeof (Frame))
      {
        Setters =
        {
          new Setter {Property = Frame.OutlineColorProperty, Value = dictionary["FrameOutlineColor"]},
          new Setter {Property = Frame.HasShadowProperty, Value = dictionary["FrameHasShadow"]}
        }
      };
      // Like PageFrameContent, this implicit Frame style reads the platform outline and shadow
      // values, so frames with no explicit style still match the platform.
      dictionary.Add(primaryFrameStyle);

      var listViewStyle = new Style(typeof (ListView))
      {
        Setters =
        {
          new Setter {Property = ListView.SeparatorColorProperty, Value = dictionary["ListViewSeparatorColor"]}
        }
      };
      // The separator color is read from the ListViewSeparatorColor entry, so that key must be
      // added before this lookup.
      dictionary.Add(listViewStyle);

      var entryStyle = new Style(typeof (Entry))
      {
        Setters =
        {
          new Setter {Property = Entry.FontSizeProperty, Value = EntryFontSize}
        }
      };
      dictionary.Add(entryStyle);

      // The returned dictionary holds the named entries plus five implicit styles, one each for
      // Label, Button, Frame, ListView and Entry.
      return dictionary;
    }
  }
}
