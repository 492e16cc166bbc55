using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorbetor.Prileno.Framework.Xamarin.Extensions
{
    /// <summary>
    /// XAML {Translate Key}: the text of Key in the resources given to Init, or the key itself when missing.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        private static ResourceManager _resourceManager;

        public string Text { get; set; }

        /// <summary>
        /// T is a resource class with a static ResourceManager property (public or not).
        /// </summary>
        public static void Init<T>()
        {
            _resourceManager = (ResourceManager)typeof(T)
                .GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .GetValue(null);
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return _resourceManager?.GetString(Text, CultureInfo.CurrentUICulture) ?? Text;
        }
    }
}
