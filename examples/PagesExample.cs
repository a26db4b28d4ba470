/*
 * Shows a BaseContentPage subclass on the text screen and resizes the screen twice; each
 * orientation override writes its name and the IsLandscape value into the one label, so each
 * printout shows which override ran.
 */
using System;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;
using Xamarin.Forms.TextScreen;

namespace Examples
{
    /// <summary>
    /// 003: a page derived from BaseContentPage, shown on the text screen, turned to landscape and back.
    /// </summary>
    public static class PagesExample
    {
        private class OrientationPage : BaseContentPage
        {
            private readonly Label layout = new Label();

            public OrientationPage()
            {
                Title = "Orientation";
                Content = new StackLayout { Children = { layout } };
            }

            /// <summary>
            /// Both overrides only set the label's text, with IsLandscape as the base class holds
            /// it when the override runs.
            /// </summary>
            public override void ConfigureForLandscape()
            {
                layout.Text = "side-by-side layout (landscape: " + IsLandscape + ")";
            }

            public override void ConfigureForPortrait()
            {
                layout.Text = "stacked layout (landscape: " + IsLandscape + ")";
            }
        }

        public static void Run()
        {
            // Start takes a factory for the Application; Render prints the page once before either
            // resize.
            Screen.Start(() => new Application { MainPage = new OrientationPage() });
            Screen.Render();
            Console.WriteLine("turned to 640x360:");
            Screen.Resize(640, 360);
            Console.WriteLine("turned to 360x640:");
            Screen.Resize(360, 640);
        }
    }
}
