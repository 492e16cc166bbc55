using Xamarin.Forms;

namespace Dorbetor.Prileno.Framework.Xamarin.Controls
{
    /// <summary>
    /// Root control of a page: holds the page content and the navigation bar.
    /// </summary>
    public interface IRootViewControl
    {
        void SetContent(View view);

        void SetHasNavigationBar(bool value);
    }
}
