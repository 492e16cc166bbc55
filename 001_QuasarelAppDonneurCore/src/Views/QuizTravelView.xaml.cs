/*
 * Shows a quiz travel page: once its view model is attached, it builds a progress stepper inside
 * progressStepperContainer with TotalSteps steps and then moves it to CurrentStep.
 */
using Quasarel.AppDonneur.Core.ViewModels;
using Quasarel.AppDonneur.Core.Controls;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuizTravelView : ViewBase<QuizTravelViewModel, RootViewControl>
    {
        public QuizTravelView()
        {
            InitializeComponent();
        }

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();

            // The stepper is built with its full step count before the current step index is
            // applied to it.
            QuizDonationView.BuildStepper(this.progressStepperContainer, ViewModel.Parameter.TotalSteps);
            QuizDonationView.ChangeStepperIndex(this.progressStepperContainer, ViewModel.Parameter.CurrentStep);
        }

    }
}
