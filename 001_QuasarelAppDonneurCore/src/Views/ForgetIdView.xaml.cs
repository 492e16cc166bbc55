/*
 * Builds this page's input fields at runtime from the view model's form and keeps its validation
 * state current while the user types. When the view model is attached, the page registers a
 * handler for the view model's form-ready interaction. That handler fills the field container from
 * the form, then hooks both form field changes and entry text changes so each edit calls the view
 * model's CanValidate. The scroll root is then faded in.
 */
using System;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ViewBase = Dorbetor.Prileno.Framework.Xamarin.Views.ViewBase<Quasarel.AppDonneur.Core.ViewModels.ForgetIdViewModel, Quasarel.AppDonneur.Core.Controls.RootViewControl>;

namespace Quasarel.AppDonneur.Core.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class  ForgetIdView : ViewBase
{
    private IInteraction _formReadyInteraction;

    public ForgetIdView()
    {
        On<iOS>().SetUseSafeArea(true);
        InitializeComponent();
    }


    protected override void OnAppearing()
    {
        base.OnAppearing();

    }

    private void RefreshButton(object sender, EventArgs e)
    {
        ViewModel.CanValidate();
    }
    


    
    
    public override void OnViewModelAttached()
    {
        base.OnViewModelAttached();
        // CreateForm runs when the view model raises FormReadyInteraction.
        SetInteraction(ref _formReadyInteraction, vm => vm.FormReadyInteraction, new Interaction(), CreateForm);
        
    }

    private  async void CreateForm(object sender, EventArgs e)
    {
        // Clearing first stops a rebuilt form from adding its field views twice.
        ContainerFields.Children.Clear();


        ViewModel.Form.OnFieldChanged += RefreshButton;
        for (int i = 0; i < ViewModel.Form.Fields.Count; i++)
        {
            var view = ViewModel.Form.GetView(i, out var viewType);
            // Only MaterialEntry views get a per-keystroke hook; other fields rely on
            // OnFieldChanged.
            if (view is MaterialEntry entry)
            {
                entry.TextChanged += Entry_TextChanged;
            }

            ContainerFields.Children.Add(view);

        }
        // Runs validation once after the fields are built, so its state matches their starting
        // values.
        ViewModel.CanValidate();
        // Fades the scroll root to full opacity over 250 ms once the fields are in place.
        await scrollRoot.FadeTo(1,250);
    }

    private void Entry_TextChanged(object sender, TextChangedEventArgs e)
    {
        ViewModel.CanValidate();
    }
}
