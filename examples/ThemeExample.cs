/*
 * Asks ThemeProvider for the theme of each ThemeType value, builds its resource dictionary and
 * prints how many resources it holds, four colour entries and the left outer padding.
 */
using System;
using Com.BribeRa.Mobile.Theme;
using Com.BribeRa.Mobile.Theme.Models;
using Com.BribeRa.Mobile.Theme.Provider;
using Xamarin.Forms;
using Xamarin.Forms.TextScreen;

namespace Examples
{
    /// <summary>
    /// 004: each theme's resource dictionary, built by the theme itself.
    /// </summary>
    public static class ThemeExample
    {
        public static void Run()
        {
            TextPlatform.Init();
            // Enum.GetValues covers every declared ThemeType, so a newly added theme gets printed
            // too.
            foreach (ThemeType type in Enum.GetValues(typeof(ThemeType)))
            {
                var theme = ThemeProvider.GetTheme(type);
                var resources = theme.InitializeTheme();
                Console.WriteLine($"{type}: {theme.GetType().Name}, {resources.Count} resources");
                foreach (var key in new[] { ThemeConstants.PrimaryColorKey, ThemeConstants.AccentColorKey, ThemeConstants.BackgroundColorKey, ThemeConstants.OverlayOpaqueColorKey })
                {
                    // The cast requires each of these keys to hold a Color in every theme's
                    // dictionary.
                    Console.WriteLine($"  {key} = {((Color)resources[key]).ToHex()}");
                }
                // Only the Left side of the padding Thickness is printed.
                Console.WriteLine($"  {ThemeConstants.OuterPaddingKey} = {((Thickness)resources[ThemeConstants.OuterPaddingKey]).Left}");
            }
        }
    }
}
