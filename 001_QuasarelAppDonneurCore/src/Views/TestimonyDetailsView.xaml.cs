/*
 * Code-behind for a build-time-compiled XAML page, typed through ViewBase with
 * TestimonyDetailsViewModel and RootViewControl.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestimonyDetailsView : ViewBase<TestimonyDetailsViewModel, RootViewControl>
    {
        public TestimonyDetailsView()
        {
            // Builds the element tree declared in the XAML markup; without this call the page
            // stays empty.
            InitializeComponent();
        }
    }
}
