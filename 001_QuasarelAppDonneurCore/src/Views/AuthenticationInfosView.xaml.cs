/*
 * Builds the form's field controls: after the view model attaches, a new interaction is assigned
 * to FormReadyInteraction, whose setter passes CreateForm to SetInteraction, and CreateForm then
 * fills ContainerFields with one view per form field.
 */
using System;

namespace Quasarel.AppDonneur.Core.Views
{
    using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
    using Dorbetor.Prileno.Framework.Xamarin.Views;
    using Xamarin.Forms;
    using Quasarel.AppDonneur.Core.ViewModels;
    using Xamarin.Forms.Xaml;
	using Quasarel.AppDonneur.Core.Controls;

	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationInfosView : ViewBase<AuthenticationInfosViewModel, RootViewControl>
    {
        private IInteraction _formReadyInteraction;
        public IInteraction FormReadyInteraction
        {
            get => _formReadyInteraction;
            set => SetInteraction(ref _formReadyInteraction, vm => vm.FormReadyInteraction, value, CreateForm);
        }

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();
            FormReadyInteraction = new Interaction();
        }

        public AuthenticationInfosView()
        {
            InitializeComponent();
        }

        private void CreateForm(object sender, EventArgs e)
        {
            // Clearing first means a repeated call replaces the field controls instead of
            // appending duplicates.
            ContainerFields.Children.Clear();

            for (int i = 0; i < ViewModel.Form.Fields.Count; i++)
            {
                Type fieldType;
                // Views are added in field index order, so three fields become children 0, 1 and
                // 2.
                View control = ViewModel.Form.GetView(i, out fieldType);

                ContainerFields.Children.Add(control);
            }
        }
    }
}
