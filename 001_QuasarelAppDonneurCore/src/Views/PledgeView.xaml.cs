/*
 * Xamarin.Forms page that builds its form from the view model once the form-ready interaction
 * fires, adding one child view per field in field order. Field views at positions 20 to 22 are
 * shown only while the switch at position 19 is on, both when the form is built and on each later
 * toggle. When the view model raises ShowPreviousView, the page pops itself off the navigation
 * stack.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.ViewModels;
using Quasarel.AppDonneur.Core.Views;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PledgeView : ViewBase<PledgeViewModel, RootViewControl>
    {
        IInteraction _formReadyInteraction;

        public PledgeView()
        {
            // Turns on safe-area insets for iOS, set before the XAML content is built.
            On<iOS>().SetUseSafeArea(true);

            InitializeComponent();
        }

        public IInteraction FormReadyInteraction
        {
            get => _formReadyInteraction;
            set => SetInteraction(ref _formReadyInteraction, vm => vm.FormReadyInteraction, value, CreateForm);
        }

        void CreateForm(object sender, EventArgs e)
        {
            // Clearing first means a second trigger rebuilds the form rather than appending
            // duplicate views.
            ContainerFields.Children.Clear();
            for (int i = 0; i < ViewModel.Form.Fields.Count; i++)
            {
                var view = ViewModel.Form.GetView(i, out var fieldType);

                if (fieldType == typeof(FieldEntry))
                {
                    ((MaterialEntry)view).TextChanged += RefreshButton;
                }
                
                // The initial visibility of fields 20 to 22 follows field 19's IsToggled; if field
                // 19 is not a FieldSwitch, the null falls back to false and they start hidden.
                if (i == 20 || i == 21 || i == 22)
                {
                    view.IsVisible = (ViewModel.Form.Fields[19] as FieldSwitch)?.IsToggled ?? default;
                }

                ContainerFields.Children.Add(view);
            }
            ((FieldSwitchView)ContainerFields.Children[19]).PropertyChanged += PledgeView_PropertyChanged;
        }

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();
            ViewModel.ShowPreviousView += ShowPreviousView;
            // Created only after the view model is attached, since the setter binds to the view
            // model's FormReadyInteraction.
            FormReadyInteraction = new Interaction();
        }

        void PledgeView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsToggled changes matter; for example, turning switch 19 on sets children 20,
            // 21 and 22 visible, and turning it off hides them.
            if (e.PropertyName.Equals(FieldSwitchView.IsToggledProperty.PropertyName))
            {
                ContainerFields.Children[20].IsVisible = ((FieldSwitchView)sender).IsToggled;
                ContainerFields.Children[21].IsVisible = ((FieldSwitchView)sender).IsToggled;
                ContainerFields.Children[22].IsVisible = ((FieldSwitchView)sender).IsToggled;
            }
        }

        public void RefreshButton(object sender, TextChangedEventArgs e)
        {
        }

        async void ShowPreviousView(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
