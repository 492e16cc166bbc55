/*
 * Code-behind for a XAML page typed through ViewBase to MustUpgradeViewModel and RootViewControl,
 * with its markup compiled at build time.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MustUpgradeView : ViewBase<MustUpgradeViewModel, RootViewControl>
    {
        public MustUpgradeView()
        {
            // Builds the controls declared in the paired XAML file; without this call the page
            // shows nothing.
            InitializeComponent();
        }
    }
}
