/*
 * A Xamarin.Forms stack layout whose XAML markup is compiled at build time.
 */
namespace Quasarel.AppDonneur.Core.DataTemplates
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DonationDatePresenter : global::Xamarin.Forms.StackLayout
    {
        
        public DonationDatePresenter()
        {
            // Builds the child views declared in the paired XAML; without this call the layout
            // stays empty.
            this.InitializeComponent();
        }
    }
}
