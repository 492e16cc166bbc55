/*
 * Code-behind for a Xamarin.Forms page that keeps its content inside the iOS safe area and passes
 * each selection change of the HomeOfDonnationsComboBox to the view model as a HomeOfDonation.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin;
using System;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Dorbetor.Prileno.Framework.Xamarin.Services;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class ContactUsView : ViewBase<ContactUsViewModel, RootViewControl>
    {
        public ContactUsView()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            InitializeComponent();

            // This subscription has to come after InitializeComponent, because the named combo box
            // field is only set once the XAML loads.
            this.HomeOfDonnationsComboBox.SelectedItemChanged += ItemSelectedChanged;
        }

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void ItemSelectedChanged(object sender, EventArgs e)
        {
           // The `as` cast gives null when nothing is selected or the item isn't a HomeOfDonation,
           // so SelectedIndexChanged can receive null.
           ViewModel.SelectedIndexChanged(HomeOfDonnationsComboBox.SelectedItem as HomeOfDonation);
        }
    }
}
