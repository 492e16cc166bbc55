/*
 * XAML-compiled page tied to InstructionsAfterDonationViewModel through ViewBase, keeping its
 * content inside the iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Quasarel.AppDonneur.Core.Controls;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstructionsAfterDonationView : ViewBase<InstructionsAfterDonationViewModel, RootViewControl>
    {
        public InstructionsAfterDonationView()
        {
            // Pads the page so content stays clear of the iOS status bar and home indicator; other
            // platforms ignore this.
            On<iOS>().SetUseSafeArea(true);
            InitializeComponent();
        }
    }
}
