/*
 * Code-behind for the news details page: the constructor turns on iOS safe-area insets before
 * building the XAML-compiled layout, and the view-model hook keeps only the base behaviour.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Converters;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetailsView
    {
        public NewsDetailsView()
        {
            // This takes effect only on iOS, where it keeps the page content clear of the notch
            // and home indicator.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            InitializeComponent();
        }
        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();
        }
    }
}
