/*
 * Draws a numbered, horizontal progress stepper for the quiz and keeps it in line with the view
 * model. When the view model attaches, two interactions are created and registered through
 * SetInteraction. A step list then rebuilds the stepper, with one control per step. A current-step
 * value recolors every control and separator relative to that index. Colors are read by key from
 * Application.Current.Resources, so "MidnightBlue", "LightGrey" and "DonorBlue" have to be present
 * there.
 */
using System;
using System.Collections.Generic;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorbetor.Prileno.Framework.Xamarin.Core;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Quasarel.AppDonneur.Core.Models.QuizDonation;


namespace Quasarel.AppDonneur.Core.Views
{
    public partial class QuizDonationView : ViewBase<QuizDonationViewModel, RootViewControl>
    {
        private IInteraction<List<QuizStep>> _interactionQuizStep;
        private IInteraction<Tuple<int, IList<QuizQuestion>>> _currentStepIndexInteraction;

        public QuizDonationView()
        {

            InitializeComponent();
        }


        public IInteraction<List<QuizStep>> QuizStepsInteraction
        {
            get => _interactionQuizStep;
            // Registers OnStepsChanged with the view model's QuizStepInteraction, which is how a
            // step list reaches BuildStepper.
            set => SetInteraction(ref _interactionQuizStep, vm => vm.QuizStepInteraction, value,
                                  OnStepsChanged);
        }
        public IInteraction<Tuple<int, IList<QuizQuestion>>> CurrentStepIndexInteraction
        {
            get => _currentStepIndexInteraction;
            // Same wiring as above, so a new current-step value reaches ChangeStepperIndex.
            set => SetInteraction(ref _currentStepIndexInteraction, vm => vm.CurrentStepIndexInteraction, value,
                                  OnCurrentStepChanged);
        }


        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();
            // Created after the base call, so both interactions are wired only once a view model
            // is attached.
            QuizStepsInteraction = new Interaction<List<QuizStep>>();
            CurrentStepIndexInteraction = new Interaction<Tuple<int, IList<QuizQuestion>>>();
        }
        private void OnStepsChanged(object sender, ValueEventArgs<List<QuizStep>> steps)
        {
            // Only the count is used, so the stepper reflects how many steps there are, not what
            // they contain.
            BuildStepper(steps.Value.Count);
        }
        private void OnCurrentStepChanged(object sender, ValueEventArgs<Tuple<int, IList<QuizQuestion>>> currentStep)
        {
            // Only Item1, the step index, matters here; the question list in Item2 is ignored.
            ChangeStepperIndex(currentStep.Value.Item1);
        }


        /// <summary>
        /// Expects the layout BuildStepper produces: every child is a StackLayout holding a step
        /// control, optionally followed by a separator. The default index 0 marks the first step
        /// active.
        /// </summary>
        public static void ChangeStepperIndex(FlexLayout container, int currentStepActive = 0)
        {
            for (int i = 0; i < container.Children.Count; i++)
            {
                var stepsContainer = container.Children[i] as StackLayout;
                for (int j = 0; j < stepsContainer.Children.Count; j++)
                {
                    var step = stepsContainer.Children[j] as QuizStepperControl;
                    if (step != null)
                    {
                        // With currentStepActive = 2, steps 1 and 2 (i = 0, 1) are filled as done,
                        // step 3 is outlined as active, and steps 4 onward are faded to 0.6.
                        if (i < currentStepActive)
                        {
                            step.BorderColor = (Color)Application.Current.Resources["MidnightBlue"];
                            step.BackgroundColor = (Color)Application.Current.Resources["MidnightBlue"];
                            step.ForegroundColor = Color.White;
                            step.Opacity = 1;
                        }
                        else if (i == currentStepActive)
                        {
                            step.BorderColor = (Color)Application.Current.Resources["LightGrey"];
                            step.ForegroundColor = (Color)Application.Current.Resources["MidnightBlue"];
                            step.BackgroundColor = Color.White;
                            step.Opacity = 1;
                        }
                        else if (i > currentStepActive)
                        {
                            step.BorderColor = (Color)Application.Current.Resources["LightGrey"];
                            step.ForegroundColor = (Color)Application.Current.Resources["LightGrey"];
                            step.BackgroundColor = Color.White;
                            step.Opacity = .6;
                        }
                    }
                    else
                    {
                        // Box View
                        var sep = stepsContainer.Children[j] as BoxView;
                        if (sep != null)
                        {
                            // Separators sit at j = 1, so the j != 0 test always holds for them. A
                            // separator is fully opaque only after a completed step. With
                            // currentStepActive = 1, the line after step 1 is 1 and every later
                            // line is 0.4.
                            sep.Opacity = ((i >= currentStepActive) && (i != currentStepActive || j != 0))
                                      ? 0.4 : 1;
                        }
                    }
                }
            }
        }
        public static void BuildStepper(FlexLayout container, int totalStepsCount)
        {
            // Clearing first makes a rebuild replace the stepper instead of appending to it. A
            // count of zero leaves it empty.
            container.Children.Clear();
            for (int i = 0; i < totalStepsCount; i++)
            {
                var step = new QuizStepperControl()
                {
                    ForegroundColor = (Color)Application.Current.Resources["LightGrey"],
                    TextNumber = (i + 1).ToString()
                };
                var sep = new BoxView
                {
                    Margin = new Thickness(3, 0),
                    WidthRequest = 30,
                    BackgroundColor = (Color)Application.Current.Resources["DonorBlue"],
                    HeightRequest = 4,
                    CornerRadius = 2,
                    VerticalOptions = LayoutOptions.Center
                };
                var stepContainer = new StackLayout()
                {
                    HeightRequest = 20,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.Start
                };
                stepContainer.Children.Add(step);
                // The last step gets no trailing line, so n steps produce n - 1 separators.
                if (i < totalStepsCount - 1) //Si non je ne met pas de séparateur
                {
                    stepContainer.Children.Add(sep);
                }

                container.Children.Add(stepContainer);
            }

        }

        private void ChangeStepperIndex(int currentStepActive = 0)
        {
            // Binds the static logic to the progressStepperContainer layout declared in the view's
            // XAML.
            ChangeStepperIndex(progressStepperContainer, currentStepActive);
        }
        private void BuildStepper(int totalStepsCount)
        {
            BuildStepper(progressStepperContainer, totalStepsCount);
        }
    }
}
