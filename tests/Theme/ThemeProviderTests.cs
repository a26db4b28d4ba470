/*
 * Checks that two theme types each build their own resource dictionary. The green theme and the
 * default theme must differ in primary colour. The green theme must also hold an overlay colour, a
 * frame shadow flag set to true and an outer padding of 16.
 */
using Com.BribeRa.Mobile.Theme;
using Com.BribeRa.Mobile.Theme.Models;
using Com.BribeRa.Mobile.Theme.Provider;
using Xamarin.Forms;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.Theme
{
    public class ThemeProviderTests
    {
        [Fact]
        public void EachThemeTypeBuildsItsOwnColoursWithTheAndroidValues()
        {
            TextPlatform.Init();

            var green = ThemeProvider.GetTheme(ThemeType.BribeRaGreen).InitializeTheme();
            var corporate = ThemeProvider.GetTheme(ThemeType.Default).InitializeTheme();

            Assert.Equal(Color.FromHex("#24B3A6"), green[ThemeConstants.PrimaryColorKey]);
            Assert.Equal(Color.FromHex("#353B4A"), corporate[ThemeConstants.PrimaryColorKey]);
            Assert.Equal(Color.FromHex("#99000000"), green[ThemeConstants.OverlayOpaqueColorKey]);
            Assert.Equal(true, green[ThemeConstants.FrameHasShadowKey]);
            // A Thickness built from one number puts 16 on all four sides, so the expected padding
            // is uniform.
            Assert.Equal(new Thickness(16), green[ThemeConstants.OuterPaddingKey]);
        }
    }
}
