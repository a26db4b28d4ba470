using Com.BribeRa.Mobile.Theme.Models;

namespace Com.BribeRa.Mobile.Theme.Provider
{
  /// <summary>
  ///     Provides access to themes.
  /// </summary>
  public class ThemeProvider
  {
    private ThemeProvider() { }

    /// <summary>
    ///     Returns the default theme
    /// </summary>
    /// <returns>ITheme of default theme</returns>
    public static ITheme GetTheme()
    {
      return new BribeRaCorporateTheme();
    }

    /// <summary>
    ///     Returns the matching theme for the provided ThemeType
    /// </summary>
    /// <param name="type"></param>
    /// <returns>ITheme of appropriate type</returns>
    public static ITheme GetTheme(ThemeType type)
    {
      ITheme theme = null;

      switch (type) {
        case ThemeType.Default:
          theme = new BribeRaCorporateTheme();
          break;
        case ThemeType.BribeRaCorporate:
          theme = new BribeRaCorporateTheme();
          break;
        case ThemeType.BribeRaGreen:
          theme = new BribeRaGreenTheme();
          break;
      }

      return theme;
    }
  }
}
