/*
 * Code-behind for a XAML page whose markup is compiled ahead of time, typed by its base to a view
 * model and root control.
 */
using Quasarel.AppDonneur.Core.ViewModels;
using Quasarel.AppDonneur.Core.Controls;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalDataCustomizeView : ViewBase<PersonalDataCustomizeViewModel, RootViewControl>
    {
        public PersonalDataCustomizeView()
        {
            // Builds the elements declared in the compiled XAML, so it must run before any of them
            // are used.
            InitializeComponent();
        }
    }
}
