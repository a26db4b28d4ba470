/*
 * Resolves XAML text keys to localized strings by looking up each Text in the AppResources
 * resource set embedded in this assembly. It uses the culture the localize service reports when
 * the extension is constructed, so a later culture change affects only extensions created
 * afterwards.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Com.BribeRa.VideoChat.Services;


namespace Com.BribeRa.VideoChat.Extensions
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly CultureInfo ci;
        /// <summary>
        /// Evaluates to Com.BribeRa.VideoChat.Resources.AppResources, which must equal the embedded
        /// resource's full name for lookups to succeed.
        /// </summary>
        const string ResourceId = nameof(Com) + "." + nameof(BribeRa) + "."+nameof(VideoChat) + "." + "Resources" +"." + "AppResources";

        public TranslateExtension()
        {
            ci = DependencyService.Get<ILocalizeService>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }

            ResourceManager resourceManager = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            var translation = resourceManager.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }

            return translation;
        }
    }
}
