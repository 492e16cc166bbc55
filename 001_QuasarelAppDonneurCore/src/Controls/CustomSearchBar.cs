/*
 * Hides the platform cancel button by painting it transparent, and IsCancelVisible switches the
 * color between transparent and Color.Default.
 */
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// Pill-shaped search bar; IsCancelVisible shows the platform cancel button.
    /// </summary>
    public class CustomSearchBar : SearchBar
    {
        public static readonly BindableProperty IsCancelVisibleProperty = BindableProperty.Create(nameof(IsCancelVisible), typeof(bool), typeof(CustomSearchBar), false,
            propertyChanged: (b, o, n) => ((SearchBar)b).CancelButtonColor = (bool)n ? Color.Default : Color.Transparent);

        public CustomSearchBar()
        {
            // Needed because the property's default of false never fires its change handler, so
            // the hidden state has to be set here.
            CancelButtonColor = Color.Transparent;
        }

        public bool IsCancelVisible { get => (bool)GetValue(IsCancelVisibleProperty); set => SetValue(IsCancelVisibleProperty, value); }
    }
}
