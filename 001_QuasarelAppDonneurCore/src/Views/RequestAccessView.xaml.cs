/*
 * Displays a request-access page whose input fields come from the view model's form. Once the view
 * model is attached, the page pops itself off the navigation stack when the view model raises
 * ShowPreviousView, and it installs a form-ready interaction whose handler, CreateForm, rebuilds
 * the field container.
 */
using System;
using Quasarel.AppDonneur.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestAccessView : Dorbetor.Prileno.Framework.Xamarin.Views.ViewBase<RequestAccessViewModel, Controls.RootViewControl>
    {
        #region Interactions

        IInteraction _formReadyInteraction;
        public IInteraction FormReadyInteraction
        {
            get => _formReadyInteraction;
            // Passes the view-model selector and CreateForm to SetInteraction, so CreateForm is
            // tied to this interaction.
            set => SetInteraction(ref _formReadyInteraction, vm => vm.FormReadyInteraction, value, CreateForm);
        }

        #endregion

        public RequestAccessView()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();

            ViewModel.ShowPreviousView += ShowPreviousView;

            // Assigned through the property rather than the field so the setter's SetInteraction
            // call runs, after ViewModel exists.
            FormReadyInteraction = new Interaction();
        }

        async void ShowPreviousView(object sender, EventArgs e)
            => await Navigation.PopAsync();

        void CreateForm(object sender, EventArgs e)
        {
            // Clearing first keeps a repeated trigger from stacking duplicate field views.
            ContainerFields.Children.Clear();

            for(var i = 0; i < ViewModel.Form.Fields.Count; i++)
            {
                // One view per index from 0 to Count-1, in order; GetView's out value is
                // discarded.
                var field = ViewModel.Form.GetView(i, out var _);
                ContainerFields.Children.Add(field);
            }
        }
    }
}
