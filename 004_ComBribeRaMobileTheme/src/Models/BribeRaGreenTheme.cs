/*
 * Supplies a concrete theme for BaseTheme: fixed hex colors for primary, accent, background and
 * text, white button text, and 16-unit inner and outer padding, which InitializeTheme turns into
 * resources. It also overrides the group header text color.
 */
using Xamarin.Forms;
using Com.BribeRa.Mobile.Theme.Models;

namespace Com.BribeRa.Mobile.Theme.Models
{
  public class BribeRaGreenTheme : BaseTheme
  {
    public BribeRaGreenTheme()
    {
    }

    public override Color PrimaryColor
  {
      get { return Color.FromHex("#24B3A6"); }
    }

    public override Color PrimaryColorDark
  {
      get { return Color.FromHex("#21A397"); }
    }

    public override Color AccentColor
  {
      get { return Color.FromHex("#8CE8E0"); }
    }

    public override Color PageBackgroundColor
  {
      get { return Color.FromHex("#ECF0F1"); }
    }

    public override Color HeaderTextColor
  {
      get { return Color.FromHex("#737373"); }
    }

    public override Color PageTextColor
  {
      get { return Color.FromHex("#737373"); }
    }

    public override Color ButtonTextColor
  {
      get { return Color.White; }
    }

    /// <summary>
    /// Replaces the base default of PrimaryColor with white, while the header background still uses
    /// BaseTheme's platform-dependent value.
    /// </summary>
    public override Color ListGroupHeaderTextColor
  {
      get { return Color.White; }
    }

    public override int InnerPadding
  {
      get { return 16; }
    }

    public override int OuterPadding
  {
      get { return 16; }
    }

    public override Color LoginGradientStart
    {
      get { return Color.FromHex("#3bd7c9"); }
    }

    public override Color LoginGradientEnd
    {
      get { return Color.FromHex("#166b64"); }
    }
  }
}
