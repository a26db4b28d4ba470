/*
 * Checks that a BaseContentPage subclass is configured once per orientation change when the text
 * screen is resized. OrientationPage records each configure call together with IsLandscape at that
 * moment, so the list shows both the order of calls and the flag each call saw.
 */
using System.Collections.Generic;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.Pages
{
    public class BaseContentPageTests
    {
        private class OrientationPage : BaseContentPage
        {
            public List<string> Configured { get; } = new List<string>();

            public override void ConfigureForLandscape() => Configured.Add("landscape " + IsLandscape);

            public override void ConfigureForPortrait() => Configured.Add("portrait " + IsLandscape);
        }

        [Fact]
        public void TurningTheScreenConfiguresThePageForEachOrientationOnce()
        {
            var page = new OrientationPage();
            // Sized portrait before the start, so the first configure call is for portrait.
            Screen.Resize(360, 640);
            Screen.Start(() => new Application { MainPage = page });

            Screen.Resize(640, 360);
            // The same size set twice must add only one landscape entry.
            Screen.Resize(640, 360);
            Screen.Resize(360, 640);

            Assert.Equal(new[] { "portrait False", "landscape True", "portrait False" }, page.Configured);
            Assert.True(page.IsPortrait);
        }
    }
}
