/*
 * Code-behind of the About page, typed through ViewBase to AboutViewModel and hosted in a
 * RootViewControl.
 */
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutView : ViewBase<AboutViewModel, RootViewControl>
    {
        public AboutView()
        {
            // On iOS, the page is padded so its content stays inside the safe area insets.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            InitializeComponent();
        }
    }
}
