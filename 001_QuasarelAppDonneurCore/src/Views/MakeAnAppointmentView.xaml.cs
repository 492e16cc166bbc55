/*
 * Each time the page appears, it asks its view model to build the form's fields and fills the
 * ContainerFields layout with one view per field, in index order. The constructor enables the iOS
 * safe area.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Quasarel.AppDonneur.Core.ViewModels;
using Xamarin.Essentials;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Quasarel.AppDonneur.Core.Controls;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MakeAnAppointmentView : ViewBase<MakeAnAppointmentViewModel, RootViewControl>
    {
        public MakeAnAppointmentView()
        {
            // On iOS this keeps the page content clear of the status bar and notch.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel.GenerateFormFieds();
            // OnAppearing runs again whenever the page returns, so clearing first stops field
            // views from being added twice.
            ContainerFields.Children.Clear();
            for (int i = 0; i < ViewModel.Form.Fields.Count; i++)
            {
                var control = ViewModel.Form.GetView(i, out Type t);
                ContainerFields.Children.Add(control);
            }
        }
    }
}
