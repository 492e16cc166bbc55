/*
 * Code-behind for a XAML view typed by ViewBase to AuthenticationEmailViewModel and
 * RootViewControl, with its markup compiled at build time.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationEmailView : ViewBase<AuthenticationEmailViewModel, RootViewControl>
    {
        public AuthenticationEmailView()
        {
            // Builds the controls declared in the paired XAML; without this call the view shows
            // nothing.
            InitializeComponent();
        }
    }
}
