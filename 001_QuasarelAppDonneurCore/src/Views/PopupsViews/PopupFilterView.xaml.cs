/*
 * Filter popup that, when dismissed through its button, pops itself and hands the bound view
 * model's Filter to Callback.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.ViewModels.Popups;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views.PopupsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupFilterView : Controls.PopupPage
    {
        public Action<Filter> Callback { get; set; }

        public PopupFilterView()
        {
            InitializeComponent();            
        }

        private async void HidePopup_Clicked(object sender, EventArgs e)
        {
            // If BindingContext is not a PopupFilterViewModel, the popup still closes but Callback
            // is never invoked.
            var vm = BindingContext as PopupFilterViewModel;
            // Callback runs only after this pop has completed.
            await PopupNavigation.Instance.PopAsync(true);
            
            if(vm != null)
            Callback?.Invoke(vm.Filter);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if(Device.RuntimePlatform == Device.iOS)
            {
                // Adds 40 to the current rendered width, so each appearance widens the button
                // again.
                _closeButton.WidthRequest = _closeButton.Width + 40;
            }
        }
    }
}
