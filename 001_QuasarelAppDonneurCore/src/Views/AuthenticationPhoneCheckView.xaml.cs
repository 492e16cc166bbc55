/*
 * Declares a page with compiled XAML, typed through ViewBase over
 * AuthenticationPhoneCheckViewModel and RootViewControl; its constructor does nothing beyond
 * loading the markup.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationPhoneCheckView : ViewBase<AuthenticationPhoneCheckViewModel, RootViewControl>
    {
        public AuthenticationPhoneCheckView()
        {
            // Builds the controls from the matching XAML file; any named elements stay null until
            // this call returns.
            InitializeComponent();
        }
    }
}
