#region Directives
using System;
using Quasarel.AppDonneur.Core.ViewModels;
using Quasarel.AppDonneur.Core.Controls;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using MediaManager;
#endregion

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class PersonalInformationView : ViewBase<PersonalInformationViewModel, RootViewControl>
    {
        #region Fields
        private IInteraction _formReadyInteraction;
        #endregion

        #region Properties
        /// <summary>
        /// Tells the view the form is ready to be displayed
        /// </summary>
        public IInteraction FormReadyInteraction 
        {
            get => _formReadyInteraction;
            // CreateForm is the handler given here. It clears the container before adding each
            // field view, so firing the interaction more than once rebuilds the form without
            // duplicating views.
            set => SetInteraction(ref _formReadyInteraction, vm => vm.FormReadyInteraction, value, CreateForm);
        }
        #endregion
    
        #region Constructors
        public PersonalInformationView()
        {
            // Keeps the content inside the iOS safe area so it is not drawn under the status bar.
            // This platform call has no effect on other platforms.
            this.On<iOS>().SetUseSafeArea(true);
            InitializeComponent();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Appelé lorsque le ViewModel est lié à la vue
        /// </summary>
        public override void OnViewModelAttached()
        {
            // Laisse à la classe de base parente le soin de traiter l'info
            base.OnViewModelAttached();
            // The view model asks for back navigation through this event, and the view performs
            // the pop on its own navigation stack.
            ViewModel.ShowPreviousView += ShowPreviousView;
            
            // Initialize the interaction
            FormReadyInteraction = new Interaction();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Show the previous page
        /// </summary>
        private async void ShowPreviousView(object sender, EventArgs e)
        {
            // The handler is async void to fit the event signature, so the code raising the event
            // does not wait for the pop or see its exceptions.
            await Navigation.PopAsync();
        }
        
        /// <summary>
        /// Called when the form is ready
        /// </summary>
        private void CreateForm(object sender, EventArgs e)
        {
            // Clean up the container fields
            ContainerFields.Children.Clear();
            
            // Browse the fields
            for (var i=0; i< ViewModel.Form.Fields.Count; i++)
            {
                // Set the view to the container field
                ContainerFields.Children.Add(ViewModel.Form.GetView(i, out _));
            }
        }
        #endregion
    }
}
