/*
 * Code-behind for a compiled XAML page that keeps its content inside the iOS safe area, then
 * builds the layout declared in its XAML.
 */
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritePlaceView
    {
        public FavoritePlaceView()
        {
            // Takes effect only on iOS, where it insets content away from the notch, status bar
            // and home indicator.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            InitializeComponent();
        }

    }
}
