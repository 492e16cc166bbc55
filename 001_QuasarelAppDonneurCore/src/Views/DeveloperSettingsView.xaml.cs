/*
 * Code-behind for a XAML page, compiled ahead of time, typed through ViewBase by
 * DeveloperSettingsViewModel and RootViewControl.
 */
using Xamarin.Forms.Xaml;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeveloperSettingsView : ViewBase<DeveloperSettingsViewModel, RootViewControl>
    {
        public DeveloperSettingsView()
        {
            // Builds the controls declared in the XAML, which are unavailable before this call.
            InitializeComponent();
        }
    }
}
