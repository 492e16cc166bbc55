/*
 * A Label with a bindable IsUnderline flag. When the flag changes, its callback sets
 * TextDecorations to Underline or None; since false is the default, the callback runs only once
 * the value first changes.
 */
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    public class CustomLabel : Label
    {
        /// <summary>
        /// Underlines the text when true.
        /// </summary>
        public static readonly BindableProperty IsUnderlineProperty = BindableProperty.Create(nameof(IsUnderline), typeof(bool), typeof(CustomLabel), false,
            propertyChanged: (b, o, n) => ((Label)b).TextDecorations = (bool)n ? TextDecorations.Underline : TextDecorations.None);

        public bool IsUnderline { get => (bool)GetValue(IsUnderlineProperty); set => SetValue(IsUnderlineProperty, value); }
    }
}
