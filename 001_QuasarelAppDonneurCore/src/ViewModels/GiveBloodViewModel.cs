/*
 * Runs the blood-donation eligibility questionnaire as a screen with three stages: a gender
 * choice, the questions one at a time, and an end view. IsFirstQuestionVisible, IsDataAvailable
 * and IsEndVisible switch between the stages. Choosing a gender loads all questions and keeps
 * those marked NotApplicable or matching the choice, starting at the index passed as the
 * navigation parameter. Each answer either shows its message in a popup and stays on the question,
 * or moves to the next one. The back key steps to the previous question or returns to the gender
 * choice.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Resources;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dorbetor.Prileno.Framework.Xamarin.Core.Enums;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class GiveBloodViewModel : ViewModelBase<int>
    {
        private readonly IQuestionService _questionService;
        private readonly IPopupService _popupService;

        private ObservableCollection<Question> _questionnaire;
        /// <summary>
        /// -1 means no question is selected; CurrentQuestion returns null for it.
        /// </summary>
        private int _numberCurrentQuestion = -1;
        private bool _isDataAvailable;
        private bool _isDataError;
        private bool _isFirstQuestionVisible = true;
        private bool _isEndVisible;
        private GenderQuestion _genderQuestionSelected;

        public GiveBloodViewModel(IQuestionService questionService,
            IPopupService popupService,
            ILogProvider logProvider,
            INavigationService navigationService) : base(logProvider, navigationService)
        {
            _questionService = questionService;
            _popupService = popupService;

            GoToNextQuestion = new Command<int>(NextQuestion);
            ReloadDataCommand = new Command(async () => await LoadQuestion());
            RestartCommand = new Command(Restart);

            WomanClickCommand = new Command(
                async () => await LoadQuestionForWoman());

            ManClickCommand = new Command(
                async () => await LoadQuestionForMan());
        }

        public int NumberCurrentQuestion
        {
            get => _numberCurrentQuestion;
            set
            {
                // Dependent properties are re-announced only when SetProperty returns true, i.e.
                // the index actually changed.
                if (SetProperty(ref _numberCurrentQuestion, value))
                {
                    NotifyPropertyChanged(nameof(CurrentQuestion));
                    NotifyPropertyChanged(nameof(ProgressionLabel));
                    NotifyPropertyChanged(nameof(HasNavigationBar));
                    NotifyPropertyChanged(nameof(IsBackVisible));
                }
            }
        }

        public ObservableCollection<Question> Questionnaire
        {
            get => _questionnaire;
            set
            {
                if(SetProperty(ref _questionnaire, value))
                {
                    NotifyPropertyChanged(nameof(CurrentQuestion));
                    NotifyPropertyChanged(nameof(ProgressionLabel));
                    NotifyPropertyChanged(nameof(HasNavigationBar));
                    NotifyPropertyChanged(nameof(IsBackVisible));
                }
            }
        }

        /// <summary>
        /// Bounds-checked so that a missing or empty list, the initial -1 or an index past the end
        /// all give null instead of throwing.
        /// </summary>
        public Question CurrentQuestion =>
            Questionnaire != null
            && Questionnaire.Count > 0
            && Questionnaire.Count > NumberCurrentQuestion
            && NumberCurrentQuestion >= 0
                ? Questionnaire[NumberCurrentQuestion]
                : null;

        /// <summary>
        /// Shows the index one-based over the total: index 2 in a list of 10 gives "3/10".
        /// </summary>
        public string ProgressionLabel =>
            _questionnaire != null ? $"{_numberCurrentQuestion + 1}/{_questionnaire.Count()}" : null;

        public bool HasNavigationBar => IsBackVisible;

        public bool IsDataAvailable
        {
            get => _isDataAvailable;
            set => SetProperty(ref _isDataAvailable, value);
        }

        public bool IsDataError
        {
            get => _isDataError;
            set => SetProperty(ref _isDataError, value);
        }

        public bool IsFirstQuestionVisible
        {
            get => _isFirstQuestionVisible;
            set
            {
                if (SetProperty(ref _isFirstQuestionVisible, value))
                {
                    NotifyPropertyChanged(nameof(IsBackVisible));
                    NotifyPropertyChanged(nameof(HasNavigationBar));
                }
            }
        }
        
        public bool IsEndVisible
        {
            get => _isEndVisible;
            set
            {
                if (SetProperty(ref _isEndVisible, value))
                {
                    NotifyPropertyChanged(nameof(IsBackVisible));
                    NotifyPropertyChanged(nameof(HasNavigationBar));
                }
            }
        }
        public GenderQuestion  GenderQuestionSelected
        {
            get => _genderQuestionSelected;
            set => SetProperty(ref _genderQuestionSelected, value);
        }

        public Command<int> GoToNextQuestion { get; private set; }

        public Command ReloadDataCommand { get; private set; }

        public Command RestartCommand { get; private set; }

        public override string Title => string.Empty;

        /// <summary>
        /// Back is offered only while questions are being answered, never on the gender choice or
        /// on the end view; HasNavigationBar follows this value.
        /// </summary>
        public override bool IsBackVisible => !IsFirstQuestionVisible && !IsEndVisible;

        public Command WomanClickCommand { get; private set; }

        public Command ManClickCommand { get; private set; }

        public override Task InitializeAfterNavigationAsync()
        {
            return Task.CompletedTask;
        }

        private async Task LoadQuestion()
        {
            // The gender choice is hidden before the service call, so the busy state shows in its
            // place.
            IsFirstQuestionVisible = false;
            IsBusy = true;
            try
            {
                // Keeps the questions that apply to everyone plus those for the selected gender;
                // choosing Woman drops questions marked Man.
                var questionnaire = (await _questionService.GetAllQuestions()).Where(q => q.GenderQuestion == GenderQuestion.NotApplicable || q.GenderQuestion == GenderQuestionSelected);

                Questionnaire = new ObservableCollection<Question>(questionnaire);
                // Parameter, the navigation argument of ViewModelBase<int>, sets the starting
                // question index.
                NumberCurrentQuestion = Parameter;
                // A filter that leaves no questions is shown as a load error, the same as a thrown
                // exception.
                if (Questionnaire != null && Questionnaire.Any())
                {
                    IsDataAvailable = true;
                    IsDataError = false;
                }
                else
                {
                    IsDataAvailable = false;
                    IsDataError = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);

                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, "OK", TextAlignment.Center);
                IsDataAvailable = false;
                IsDataError = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task LoadQuestionForMan()
        {
            GenderQuestionSelected = GenderQuestion.Man;
            await LoadQuestion();    
        }

        private async Task LoadQuestionForWoman()
        {
            GenderQuestionSelected = GenderQuestion.Woman;
            await LoadQuestion();
        }

        /// <summary>
        /// Async void because Command&lt;int&gt; takes an action; sender is the index of the chosen
        /// answer within the current question's Answers.
        /// </summary>
        private async void NextQuestion(int sender)
        {
            // When the current question is the last one, the end view replaces the questions; the
            // answer's message check below still runs.
            if(_numberCurrentQuestion+1 >= _questionnaire.Count())
            {                
                IsEndVisible = true;
                IsDataAvailable = false;
                IsFirstQuestionVisible = false;
            }

            // An answer with a message shows it and keeps the user on the same question; only
            // answers without a message advance, and never past the last index.
            if (_questionnaire.ElementAt(_numberCurrentQuestion).Answers[sender].DisplayMessage)
            {
                Answer answerCurrent = _questionnaire.ElementAt(_numberCurrentQuestion).Answers[sender];

                await _popupService.ShowPopup(answerCurrent.TitleMessage, (Color)Application.Current.Resources["DonorRed"], answerCurrent.Message, null, Labels.IUnderstand);
            }
            else if (_numberCurrentQuestion + 1 < _questionnaire.Count())
            {
                ++NumberCurrentQuestion;
            }
        }

        /// <summary>
        /// Returns to the gender choice without clearing the questionnaire; the next gender click
        /// reloads it and resets the index.
        /// </summary>
        private void Restart()
        {
            IsEndVisible = false;
            IsDataAvailable = false;
            IsFirstQuestionVisible = true;
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always returns true, so the back key is consumed here: from index 3 it goes to 2, and
        /// from index 0 it returns to the gender choice.
        /// </summary>
        public override bool OnBackKeyPressed(BackKeyPressedSource source, object parameter = null)
        {
            if (NumberCurrentQuestion > 0)
            {
                NumberCurrentQuestion--;
            }
            else
            {
                IsDataAvailable = false;
                IsDataError = false;
                IsFirstQuestionVisible = true;
            }
            return true;
        }
    }
}
