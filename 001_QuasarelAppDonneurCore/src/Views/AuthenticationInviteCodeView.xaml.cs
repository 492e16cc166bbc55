/*
 * Code-behind for a XAML page that passes its view-model and root-control types to the generic
 * ViewBase, with the markup compiled at build time.
 */
namespace Quasarel.AppDonneur.Core.Views
{
    using Quasarel.AppDonneur.Core.Controls;
    using Quasarel.AppDonneur.Core.ViewModels;
    using Dorbetor.Prileno.Framework.Xamarin.Views;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationInviteCodeView : ViewBase<AuthenticationInviteCodeViewModel, RootViewControl>
    {
        public AuthenticationInviteCodeView()
        {
            // Builds the page from its compiled XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
