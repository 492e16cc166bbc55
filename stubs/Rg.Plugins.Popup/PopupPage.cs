// Stands in for Rg.Plugins.Popup.Pages.PopupPage (Rg.Plugins.Popup is not served here).
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A page shown above the current one by <see cref="PopupNavigation"/>.</summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>Returning true keeps the page open after a tap outside its content.</summary>
        protected virtual bool OnBackgroundClicked() => false;

        /// <summary>What the platform calls on a tap outside the content: the page leaves the stack when CloseWhenBackgroundIsClicked.</summary>
        public void SendBackgroundClick()
        {
            if (!OnBackgroundClicked() && CloseWhenBackgroundIsClicked)
                PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
