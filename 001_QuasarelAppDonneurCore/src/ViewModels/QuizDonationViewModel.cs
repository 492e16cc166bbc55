/*
 * Runs a blood-donation eligibility quiz as a chain of pages, each backed by this view model. A
 * page opened with no parameter shows the donation-type choice. Picking a type opens a page
 * carrying that type, which loads the steps from the question service. Each Next opens another
 * page that carries the same Steps collection and the following index. Answer clicks reach the
 * page through the current step's OnAnswerSelected event, which is attached only while the page is
 * visible. The last step switches to the finish view and clears the back stack, and two
 * interactions push the step list and the current index with its questions to the view.
 */
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Enums;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Models.QuizDonation;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Quasarel.AppDonneur.Core.Views.PopupsViews;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class QuizDonationViewModel : QuasarelViewModelBase<QuizDonationViewModelParameter>
    {
        private readonly IQuestionService _questionService;
        private readonly IPopupService _popupService;

        public override string Title => string.Empty;

        private QuizStep _currentStep = null;
        private bool _isBusy = false;
        /// <summary>
        /// Set only in OnNextStepAsync on the last step; together with _isBusy it decides whether
        /// the stepper or the finish view is shown.
        /// </summary>
        private bool _isQuizFinished = false;
        /// <summary>
        /// Stays null until a "sexe" question is answered; the value is then passed to every step.
        /// </summary>
        private GenderQuestion? _genderQuestionSelected;
        private ObservableCollection<QuizStep> _steps;
        private bool _isDataAvailable;
        /// <summary>
        /// Starts filled with every donation type, so the type choice can be shown without waiting
        /// for a load.
        /// </summary>
        private ObservableCollection<TypeDon> _typeDons = new ObservableCollection<TypeDon>(TypeDon.AllTypes);
        private bool _isTypeDonationVisible;

        public QuizDonationViewModel(INavigationService navigationService,
                                     ILogProvider logProvider,
                                     IQuestionService questionService,
                                     IPopupService popupService)
                                    : base(logProvider, navigationService)
        {
            _questionService = questionService;
            _popupService = popupService;

            // Created here so the Steps and CurrentStep setters can raise them as soon as they
            // first run.
            QuizStepInteraction = new Interaction<List<QuizStep>>();
            CurrentStepIndexInteraction = new Interaction<Tuple<int, IList<QuizQuestion>>>();
        }

        public string LabelWhereToGive => Labels.WhereToGive;

        /// <summary>
        /// Overridden because ShouldDisplayQuizzStepper and ShouldDisplayFinishSuccess read
        /// _isBusy, so the view must be told when it changes.
        /// </summary>
        public override bool IsBusy
        {
            get => _isBusy;
            set
            {
                if(SetProperty(ref _isBusy, value))
                {
                    NotifyPropertyChanged(nameof(ShouldDisplayQuizzStepper));
                    NotifyPropertyChanged(nameof(ShouldDisplayFinishSuccess));
                }
            }
        }

        public bool IsDataAvailable
        {
            get => _isDataAvailable;
            set => SetProperty(ref _isDataAvailable, value);
        }

        /// <summary>
        /// While busy, neither view is shown; otherwise exactly one of this and
        /// ShouldDisplayFinishSuccess is true.
        /// </summary>
        public bool ShouldDisplayQuizzStepper => !_isBusy && !_isQuizFinished;

        public bool ShouldDisplayFinishSuccess => !_isBusy && _isQuizFinished;

        public GenderQuestion? GenderQuestionSelected
        {
            get { return _genderQuestionSelected; }
            // Private: it changes only from answer handling, and each change is pushed to all
            // steps.
            private set
            {
                if(SetProperty(ref _genderQuestionSelected, value))
                {
                    UpdateGenderQuestions();
                }
            }
        }

        public ObservableCollection<TypeDon> TypeDons
        {
            get => _typeDons;
            set => SetProperty(ref _typeDons, value);
        }

        public ObservableCollection<QuizStep> Steps
        {
            get => _steps;
            set
            {
                if(SetProperty(ref _steps, value))
                {
                    // Sends a new list copy of the steps to the view; HasPreviousStep depends on
                    // the first element, so it is refreshed as well.
                    QuizStepInteraction.Raise(_steps.ToList());
                    NotifyPropertyChanged(nameof(HasPreviousStep));
                    NotifyPropertyChanged(nameof(PreviousButtonOpacity));
                }
            }
        }

        public QuizStep CurrentStep
        {
            get => _currentStep;
            set
            {
                // Detaches the outgoing step before the swap, so clicks from a step that is no
                // longer current stop reaching this page.
                if(_currentStep != null)
                {
                    _currentStep.OnAnswerSelected -= OnAnswerSelected;
                }

                if(SetProperty(ref _currentStep, value))
                {
                    NotifyPropertyChanged(nameof(StepTitle));
                    NotifyPropertyChanged(nameof(HasPreviousStep));
                    NotifyPropertyChanged(nameof(NextButtonOpacity));
                    NotifyPropertyChanged(nameof(PreviousButtonOpacity));

                    if(_currentStep != null)
                    {
                        _currentStep.OnAnswerSelected += OnAnswerSelected;
                        // Sends the new step's position and questions to the view; for example,
                        // setting the third of five steps raises (2, its questions).
                        CurrentStepIndexInteraction.Raise(new Tuple<int, IList<QuizQuestion>>(_steps.IndexOf(value), _currentStep?.Questions));
                        AnalyticsService.LogEvent("Etape Questionnaire", new Dictionary<string, string> { { "Etape", CurrentStep?.Titre } });
                    }
                }
            }
        }

        public string StepTitle => _currentStep?.Titre;

        /// <summary>
        /// False on the first step; it is also false when both Steps and the current step are null,
        /// because FirstOrDefault then compares null with null.
        /// </summary>
        public bool HasPreviousStep => _currentStep != Steps?.FirstOrDefault();

        /// <summary>
        /// The Next button stays at half opacity until the step reports that it can go forward.
        /// </summary>
        public double NextButtonOpacity => CurrentStep?.CanGoNext == true ? 1 : 0.5;
        
        public double PreviousButtonOpacity => HasPreviousStep ? 1 : 0.5;

        public bool IsTypeDonationVisible
        {
            get => _isTypeDonationVisible; 
            set => SetProperty(ref _isTypeDonationVisible, value);
        }

        /// <summary>
        /// Each read of a command property builds a new Command that wraps the async handler.
        /// </summary>
        public ICommand OnNextStepCommand => new Command(async () => await OnNextStepAsync());

        public ICommand OnPreviousStepCommand => new Command(async () => await OnPreviousStep());

        public ICommand OnRestartQuizzCommand => new Command(async () => await OnRestartQuizAsync());

        public ICommand OnNavigateToWhereToGiveCommand => new Command(async () => await OnNavigateToWhereToGive());
        
        /// <summary>
        /// The bound parameter is cast to TypeDon; all type-selection commands end in
        /// GoToNextStepAfterTypeSelection.
        /// </summary>
        public ICommand TypeDonationSelectedCommand => new Command<object>(async (typeDonation) => await GoToNextStepAfterTypeSelection((typeDonation as TypeDon).DonationType));

        public ICommand BloodSelectedCommand => new Command(async () => await GoToNextStepAfterTypeSelection(Models.Donation.EDonationType.Sang));

        public ICommand PlasmaSelectedCommand => new Command(async () => await GoToNextStepAfterTypeSelection(Models.Donation.EDonationType.Plasma));

        public ICommand PlateletsSelectedCommand => new Command(async () => await GoToNextStepAfterTypeSelection(Models.Donation.EDonationType.Plaquettes));

        public IInteraction<List<QuizStep>> QuizStepInteraction { get; set; }

        public IInteraction<Tuple<int, IList<QuizQuestion>>> CurrentStepIndexInteraction { get; set; }

        public override async Task InitializeAfterNavigationAsync()
        {
            // Data is loaded only after navigation, because it depends on the navigation
            // Parameter.
            await LoadData();
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Hack pour forcer à rafraîchir le bouton SUIVANT une fois les réponses chargées (bug de la lib carousel view)
            NotifyPropertyChanged(nameof(NextButtonOpacity));

            // The step is shared with the other step pages: only the page on screen answers its clicks.
            if(_currentStep != null)
            {
                // Removing before adding leaves exactly one subscription, even if the handler was
                // still attached when the page reappears.
                _currentStep.OnAnswerSelected -= OnAnswerSelected;
                _currentStep.OnAnswerSelected += OnAnswerSelected;
            }
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();

            if(_currentStep != null)
            {
                // While another page is on top, this page stops reacting to answer events.
                _currentStep.OnAnswerSelected -= OnAnswerSelected;
            }
        }

        public async Task OnAnswerClickAsync(QuizQuestion quizQuestion, QuizAnswer quizAnswer)
        {
            // For the sex question, any answer other than "Sexe_homme" is treated as Female.
            if(quizQuestion.Titre.Equals("sexe", StringComparison.OrdinalIgnoreCase))
            {
                GenderQuestionSelected = quizAnswer.Entity.Titre_reponse == "Sexe_homme" ? GenderQuestion.Male : GenderQuestion.Female;
            }

            // This travel answer is handed to a dedicated travel page instead of being selected
            // here.
            if(quizQuestion.Titre.Equals("voyages", StringComparison.OrdinalIgnoreCase) && quizAnswer.Entity.Titre_reponse == "CIV")
            {
                var currentStep = Steps?.IndexOf(CurrentStep);
                var totalSteps = Steps?.Count;

                var parameter = new QuizTravelViewModelParameter()
                {
                    TravelQuestion = quizQuestion,
                    TravelSelectedAnswer = quizAnswer,
                    CurrentStep = currentStep.GetValueOrDefault(),
                    TotalSteps = totalSteps.GetValueOrDefault()
                };

                await NavigationService.NavigateToInsideParentAsync<QuizTravelViewModel, QuizTravelViewModelParameter>(parameter);
            } 
            // Question normale
            else
            {
                // An answer that makes the donor ineligible shows the exclusion dialog, with one
                // link button per entry of the question's link list.
                if(!quizAnswer.IsEligibleIfSelected)
                {
                    await _popupService.ShowDialogLinkButtons(quizAnswer.Entity.Titre_exclusion, (Color)Application.Current.Resources["MidnightBlue"],quizAnswer.Entity.Texte_exclusion,
                            quizQuestion.Entity.Block_lien_list.Select(bl => new LinkButton(bl.Value.Lien, bl.Value.Titre)).ToList());

                    // Une réponse entraînant la non-éligibilité était sélectionnée, la liste des réponses sélectionnées doit être nettoyée
                    foreach(var answer in quizQuestion.Answers)
                    {
                        // Clearing every answer leaves the question unanswered, so OnNextStepAsync
                        // will refuse to continue.
                        answer.SetSelected(false);
                    }
                }
                else
                {
                    // Single choice: only the clicked answer stays selected.
                    foreach(var answer in quizQuestion.Answers)
                    {
                        if(answer != quizAnswer)
                        {
                            answer.SetSelected(false);
                        }
                        else
                        {
                            answer.SetSelected(true);
                        }
                    }

                    // Affichage du popup si la réponse en a un
                    if(quizAnswer.HasPopUpTitle && quizAnswer.HasPopUpText)
                    {
                        await _popupService.ShowDialogLinkButtons(
                            quizAnswer.PopUpTitle,
                            (Color)Application.Current.Resources["DonorRed"],
                            quizAnswer.PopUpText,
                            quizQuestion.Entity.Block_lien_list.Select(bl => new LinkButton(bl.Value.Lien, bl.Value.Titre)).ToList());
                    }
                }

                // Après avoir sélectionné une réponse, actualisation du bouton suivant
                NotifyPropertyChanged(nameof(NextButtonOpacity));
            }
            
        }

        public async Task OnRestartQuizAsync()
        {
            AnalyticsService.LogEvent("Action fin questionnaire", new Dictionary<string, string> { { "Action", "Recommencer" } });
            // Opens a fresh page with no parameter, which shows the type choice again, then drops
            // the back stack so Back cannot return to the old answers.
            await NavigationService.NavigateToInsideParentAsync<QuizDonationViewModel>();
            await NavigationService.RemoveBackStackAsync();
        }

        public async Task OnNavigateToWhereToGive()
        {
            AnalyticsService.LogEvent("Action fin questionnaire", new Dictionary<string, string> { { "Action", "Carte" } });
            // Leaves the quiz for the map tab of the app's tabbed page.
            await (Application.Current as App).NavigateIntoTabbedPage(TabbedPageItems.Map);
        }

        public async Task OnInformationClickAsync(EzQuestion question)
        {
            await _popupService.ShowPopup($"Information {question?.Titre_question}", question?.Texte_information, null, "OK");
        }

        /// <summary>
        /// Each QuizStep receives its own information command, which opens a popup with the
        /// question's title and information text.
        /// </summary>
        public Command InformationCommandFactory()
        {
            return new Command<EzQuestion>(async (question) => await OnInformationClickAsync(question));
        }

        public override bool OnBackKeyPressed(Dorbetor.Prileno.Framework.Xamarin.Core.Enums.BackKeyPressedSource source, object parameter = null)
        {
            // Returning true marks the back key as handled by stepping back one page; false leaves
            // the default behaviour in place.
            if(HasPreviousStep)
            {
                OnPreviousStepCommand.Execute(null);
                return true;
            }
            else
            {
                return false;
            }
        }

        private async Task LoadData()
        {
            IsBusy = true;

            // No parameter means this is the entry page, so only the donation-type choice is
            // shown.
            if(Parameter == null)
            {
                AnalyticsService.LogNavigation("Questionnaire");
                IsTypeDonationVisible = true;
            }
            else if(Steps == null && Parameter.DonnationType.HasValue)
            {
                // The page opened right after a type pick fetches the steps; Steps is still null
                // there.
                await LoadQuestionAnswers(Parameter.DonnationType);
            }
            else
            {
                await Task.Delay(150);

                // Step pages reuse the Steps collection passed by the previous page; SelectedIndex
                // must be a valid index into it.
                Steps = Parameter.Steps;
                CurrentStep = Parameter.Steps[Parameter.SelectedIndex];
            }
            IsBusy = false;
            // Set even when loading failed, once IsBusy has been cleared.
            IsDataAvailable = true;
        }

        private async Task OnNextStepAsync()
        {
            // Every question of the step needs at least one selected answer; a null CurrentStep
            // also counts as incomplete. For example, a step with three questions and two answered
            // shows the warning.
            if(!(CurrentStep?.Questions.Aggregate(true, (any, val) => any && val.Answers.Any(a => a.IsSelected)) ?? false))
            {
                await _popupService.ShowPopup("ATTENTION", Labels.QuizDonationStepIncomplete);
                return;
            }

            // Derniere etape
            if(_currentStep == _steps.Last())
            {
                // The finish view is shown instead of the stepper.
                _isQuizFinished = true;

                NotifyPropertyChanged(nameof(ShouldDisplayQuizzStepper));
                NotifyPropertyChanged(nameof(ShouldDisplayFinishSuccess));

                // Raises an index one past the last step with no questions; with five steps it
                // raises (5, null).
                CurrentStepIndexInteraction.Raise(new Tuple<int, IList<QuizQuestion>>(Steps.IndexOf(CurrentStep) + 1, null));

                // Clears the back stack so Back cannot reopen finished steps.
                await NavigationService.RemoveBackStackAsync();
            }
            // Sinon simple étape intermediaire de questions-réponses
            else
            {
                // Passes the same Steps and the next index; from index 1 the new page opens step
                // 2.
                var parameter = new QuizDonationViewModelParameter()
                {
                    Steps = Steps,
                    SelectedIndex = Steps.IndexOf(CurrentStep) + 1
                };

                await NavigationService.NavigateToInsideParentAsync<QuizDonationViewModel, QuizDonationViewModelParameter>(parameter);
            }
        }

        private async Task OnPreviousStep()
        {
            // The previous step is the page underneath, so going back returns to it.
            await NavigationService.GoBackAsync();
        }

        private void UpdateGenderQuestions()
        {
            foreach(var step in Steps)
            {
                // Copies the chosen gender into every step, including steps that are not shown
                // yet.
                step.SelectedGender = GenderQuestionSelected;
            }
        }

        private async void OnAnswerSelected(object sender, QuizAnswer e)
        {
            // Uses the QuizQuestion stored on the answer, so the handler needs nothing from the
            // sender.
            await OnAnswerClickAsync(e.QuizQuestion, e);
        }

        /// <summary>
        /// Permet de changer de page après le click sur l'un des types de don proposés.
        /// </summary>
        private async Task GoToNextStepAfterTypeSelection(Models.Donation.EDonationType? donnationType)
        {
            // Kept busy while the next page is being opened, then cleared once navigation returns.
            IsBusy = true;
            var parameter = new QuizDonationViewModelParameter()
            {
                DonnationType = donnationType
            };

            await NavigationService.NavigateToInsideParentAsync<QuizDonationViewModel, QuizDonationViewModelParameter>(parameter);
            IsBusy = false;
        }

        private async Task LoadQuestionAnswers(Models.Donation.EDonationType? donnationType)
        {
            IsBusy = true;

            try
            {
                var quizSteps = await _questionService.GetQuestionsDonation(donnationType);
                // Wraps each loaded step with an information command and the gender known at this
                // point.
                Steps = new ObservableCollection<QuizStep>(quizSteps.Select(qs => new QuizStep(qs, InformationCommandFactory(), GenderQuestionSelected)));
                // An empty result makes First throw, which falls into the catch and shows the
                // error popup.
                CurrentStep = Steps.First();

                CurrentStepIndexInteraction.Raise(new Tuple<int, IList<QuizQuestion>>(0, _currentStep?.Questions));

                // The type choice is hidden only when loading succeeds.
                IsTypeDonationVisible = false;
            }
            catch (Exception ex)
            {
                Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);

                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
            }
            // Cleared in every case, including after an error.
            IsBusy = false;
        }
    }
}
