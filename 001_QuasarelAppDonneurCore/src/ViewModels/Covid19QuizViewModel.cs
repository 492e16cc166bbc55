/*
 * Runs a step-by-step questionnaire. Questions are fetched from the question service after
 * navigation, and the int navigation parameter picks the starting index. The view shows the
 * question at NumberCurrentQuestion with an "n/total" label. Each answer either raises a popup and
 * keeps the current question, or moves forward until the last question switches the view to its
 * end state. Back moves one question earlier, Restart returns to the first question, and the end
 * state can hand off to the map tab. NumberCurrentQuestion, Questionnaire and IsEndVisible drive
 * every derived property, so their setters raise change notices for those properties.
 */
using Quasarel.AppDonneur.Core.Enums;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Core.Enums;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class Covid19QuizViewModel :
        ViewModelBase<int>
    {
        #region Constructors

        public Covid19QuizViewModel(
            IQuestionService questionService,
            IPopupService popupService,
            ILogProvider logProvider,
            INavigationService navigationService)
            : base(logProvider, navigationService)
        {
            _questionService = questionService;
            _popupService = popupService;
        }

        #endregion

        #region Properties

        private readonly IQuestionService _questionService;
        private readonly IPopupService _popupService;

        /// <summary>
        /// Starts at -1, so CurrentQuestion is null and IsBackVisible is false until LoadQuestions
        /// copies the navigation parameter in.
        /// </summary>
        private int _numberCurrentQuestion = -1;
        public int NumberCurrentQuestion
        {
            get => _numberCurrentQuestion;
            set
            {
                // CurrentQuestion, ProgressionLabel, HasNavigationBar and IsBackVisible are all
                // computed from the index, so they are re-announced only when the value actually
                // changed.
                if (SetProperty(ref _numberCurrentQuestion, value))
                {
                    NotifyPropertyChanged(nameof(CurrentQuestion));
                    NotifyPropertyChanged(nameof(ProgressionLabel));
                    NotifyPropertyChanged(nameof(this.HasNavigationBar));
                    NotifyPropertyChanged(nameof(IsBackVisible));
                }
            }
        }

        private ObservableCollection<Question> _questionnaire;
        public ObservableCollection<Question> Questionnaire
        {
            get => _questionnaire;
            set
            {
                // A new list changes the same derived values as a new index, so the same four
                // notices follow.
                if (SetProperty(ref _questionnaire, value))
                {
                    NotifyPropertyChanged(nameof(CurrentQuestion));
                    NotifyPropertyChanged(nameof(ProgressionLabel));
                    NotifyPropertyChanged(nameof(this.HasNavigationBar));
                    NotifyPropertyChanged(nameof(IsBackVisible));
                }
            }
        }

        public Question CurrentQuestion
        {
            get
            {
                if (Questionnaire == null)
                {
                    return null;
                }

                // Returns null for an empty list or for an index outside 0..Count-1, such as the
                // initial -1, so the view can bind before data arrives or when there is none.
                return Questionnaire.Count > 0 &&
                    Questionnaire.Count > NumberCurrentQuestion &&
                    NumberCurrentQuestion >= 0
                    ? Questionnaire[NumberCurrentQuestion]
                    : null;
            }
        }
        public string ProgressionLabel
        {
            get
            {
                if (this._questionnaire == null)
                {
                    return null;
                }

                // Shows the index as a 1-based position: index 2 in a list of 5 gives "3/5". An
                // index of -1 with a loaded list gives "0/5".
                return $"{_numberCurrentQuestion + 1}/{(_questionnaire.Count)}";
            }
        }

        public bool HasNavigationBar
        {
            // Mirrors IsBackVisible, which is why every setter that affects IsBackVisible also
            // notifies this property.
            get => IsBackVisible;
        }

        private bool _isEndVisible = false;
        public bool IsEndVisible
        {
            get => _isEndVisible;
            set
            {
                if (SetProperty(ref _isEndVisible, value))
                {
                    // IsBackVisible depends on this flag, so showing or hiding the end state must
                    // re-announce it.
                    NotifyPropertyChanged(nameof(IsBackVisible));
                    NotifyPropertyChanged(nameof(this.HasNavigationBar));
                }
            }
        }

        private bool _isDataAvailable;
        public bool IsDataAvailable
        {
            get => _isDataAvailable;
            set => SetProperty(ref _isDataAvailable, value);
        }

        private bool _isDataError;
        public bool IsDataError
        {
            get => _isDataError;
            set => SetProperty(ref _isDataError, value);
        }
        #endregion

        #region ViewModelBase properties

        public override string Title
        {
            get => string.Empty;
        }

        public override bool IsBackVisible
        {
            // Hidden on the first question (index 0 or below) and on the end screen. For example,
            // index 3 with IsEndVisible false shows it.
            get => NumberCurrentQuestion > 0 && !IsEndVisible;
        }


        #endregion

        #region Commands

        private ICommand _goToNextQuestionCommand;
        public ICommand GoToNextQuestionCommand
        {
            get
            {
                // Created once and cached. The command parameter is the answer index as a string,
                // parsed with int.Parse before NextQuestion uses it to pick from Answers.
                return this._goToNextQuestionCommand = _goToNextQuestionCommand ??
                    new Command<string>(async (sender) => await NextQuestion(int.Parse(sender)));
            }
        }

        public ICommand ReloadDataCommand
        {
            // Each read builds a new Command that re-runs LoadQuestions.
            get => new Command(async () => await LoadQuestions());
        }

        public ICommand RestartCommand
        {
            get => new Command(() => Restart());
        }

        public ICommand GoToWhereToGiveCommand
        {
            get => new Command(async () => await GoToWhereToGive());
        }
        #endregion

        #region ViewModelBase methods

        public async override Task InitializeAfterNavigationAsync()
        {
            await LoadQuestions();
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }


        /// <summary>
        /// At the first question, the data and error flags are both cleared instead of moving the
        /// index. Both paths return true.
        /// </summary>
        public override bool OnBackKeyPressed(BackKeyPressedSource source, object parameter = null)
        {
            if (NumberCurrentQuestion > 0)
            {
                NumberCurrentQuestion--;
            }
            else
            {
                this.IsDataAvailable = false;
                this.IsDataError = false;
            }

            return true;
        }
        #endregion


        private async Task LoadQuestions()
        {

            IsBusy = true;

            try
            {
                // A null result makes the ObservableCollection constructor throw, and the catch
                // below turns that into the error state.
                var questionnaire = await _questionService.GetCovid19Questions();
                Questionnaire = new ObservableCollection<Question>(questionnaire);
                // Questionnaire is assigned before the index, so CurrentQuestion already sees the
                // new list when the index change notifies it. The int navigation parameter becomes
                // the starting index, for example 0 for the first question.
                NumberCurrentQuestion = Parameter;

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
                // Any loading failure is logged, shows the generic error popup and leaves the view
                // in the error state. IsBusy is reset in finally either way.
                Logger.Log(LogLevel.Error, null, ex);

                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);

                IsDataAvailable = false;
                IsDataError = true;

            }

            finally
            {
                IsBusy = false;
            }
        }

        private async Task NextQuestion(int sender)
        {
            // An answer flagged DisplayMessage keeps the user on the same question and shows its
            // message, with a link button when DisplayLink is set. Only other answers advance or
            // end the quiz.
            if (this._questionnaire.ElementAt(this._numberCurrentQuestion).Answers[sender].DisplayMessage)
            {
                var answer = this._questionnaire.ElementAt(this._numberCurrentQuestion).Answers[sender];
                if (answer.DisplayLink)
                {
                    // The callback receives whether the link button was chosen and opens
                    // answer.Link only when it was.
                    await _popupService.ShowDialogPopup(answer.TitleMessage, answer.Message, answer.TitleLink, Labels.Back, (result) => PopupLinkCallBack(result, answer.Link));
                }
                else
                {
                    await _popupService.ShowPopup(answer.TitleMessage, (Color)Application.Current.Resources["DonorRed"], answer.Message, null, Labels.IUnderstand);
                }
            }

            else if (this._numberCurrentQuestion + 1 < this._questionnaire.Count())
                NumberCurrentQuestion++;

            else if (NumberCurrentQuestion + 1 >= Questionnaire.Count())
            {
                // Reached on the last question. With 5 questions, index 4 gives 4+1 >= 5, so the
                // end screen replaces the questions and IsDataAvailable becomes false. Indexes
                // 0..3 just advance by one.
                IsEndVisible = true;
                IsDataAvailable = false;
            }
        }

        private void Restart()
        {
            // IsEndVisible is cleared first. Its notices, followed by resetting the index to 0,
            // leave IsBackVisible false on the restarted first question.
            IsEndVisible = false;
            IsDataAvailable = true;
            NumberCurrentQuestion = 0;
        }

        private async Task GoToWhereToGive()
        {
            // Application.Current is cast to App to reach its tab navigation, so the cast fails if
            // the running application is a different type.
            await ((App)Application.Current).NavigateIntoTabbedPage(TabbedPageItems.Map);


        }

        #region popup callbacks
        /// <summary>
        /// Declared async void because it is passed as a plain callback. Nothing awaits it, so
        /// failures from building the Uri or opening it must be caught here.
        /// </summary>
        private async void PopupLinkCallBack(bool result, string link)
        {
            if (result)
            {
                try
                {
                    Device.OpenUri(new System.Uri(link));
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, null, ex);

                    await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
                }
            }
        }

        #endregion
    }

}
