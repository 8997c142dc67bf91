/*
 * XAML markup extension returning the resource string whose key is Text. On iOS and Android the
 * culture comes from the registered localize service at construction; elsewhere ci stays null, so
 * lookups use the current UI culture.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Localization
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly System.Globalization.CultureInfo ci;
        const string ResourceId = "BelleVex.SA.Localization.AppResources";
        /// <summary>
        /// Built on the first lookup and shared by all instances.
        /// </summary>
        static readonly Lazy<System.Resources.ResourceManager> ResMgr =
            new Lazy<System.Resources.ResourceManager>(() => new System.Resources.ResourceManager(ResourceId,
                typeof(TranslateExtension).GetTypeInfo().Assembly));

        public string Text { get; set; }

        public TranslateExtension()
        {
            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
            { 
                ci = DependencyService.Get<Services.Localization.ILocalizeService>().GetCurrentCultureInfo();
            }
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            var translation = ResMgr.Value.GetString(Text, ci);
            // An unknown key displays the key itself.
            if (translation == null)
                translation = this.Text;
            return translation;
        }
    }
}
