/*
 * Builds a form page whose fields come from the view model's Form, once the view model's
 * FormReadyInteraction fires after attachment. Each field view is added to ContainerFields, and
 * field changes and entry text edits all call ViewModel.CanValidate. The scroll area then fades
 * in.
 */
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgetPasswordView : ViewBase<ViewModels.ForgetPasswordViewModel, Controls.RootViewControl>
    {
        IInteraction _formReadyInteraction;
        public ForgetPasswordView()
        {
            On<iOS>().SetUseSafeArea(true);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void RefreshButton(object sender, EventArgs e)
        {
            ViewModel.CanValidate();
        }

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();

            // CreateForm runs whenever the view model raises FormReadyInteraction.
            SetInteraction(ref _formReadyInteraction, vm => vm.FormReadyInteraction, new Interaction(), CreateForm);
        }

        async void CreateForm(object sender, EventArgs e)
        {
            // Clearing first keeps a repeated interaction from stacking duplicate field views.
            ContainerFields.Children.Clear();
            ViewModel.Form.OnFieldChanged += RefreshButton;

            for (int i = 0; i < ViewModel.Form.Fields.Count; i++)
            {
                var view = ViewModel.Form.GetView(i, out var viewType);
                // Only MaterialEntry views get a text hook, so typing revalidates without waiting
                // for the form's own field-change event.
                if (view is MaterialEntry entry)
                {
                    entry.TextChanged += Entry_TextChanged;
                }
                ContainerFields.Children.Add(view);
            }
            // Sets the initial validation state before any input.
            ViewModel.CanValidate();
            // Fades the scroll area to full opacity over 250 ms.
            await scrollRoot.FadeTo(1, 250);
        }

        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.CanValidate();
        }
    }

}
