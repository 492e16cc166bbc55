/*
 * Drives a travel questionnaire in three steps: the user picks a country, then a region, then a
 * return date, and the view model looks up the contraindications that are still running at that
 * date. Choosing a country runs CountrySelectedCommand, which reloads the region list through
 * ProcessDataLoad. The visibility flags are derived from the current selections, so the view
 * reveals each step in turn. ShowResultAsync appends one QuizTravelAnswer for each journey
 * checked, and the back handlers remove the last one. GoNextAsync combines all stored answers into
 * one yes/no, writes it onto the navigation parameter's selected answer, navigates back, and on a
 * negative result shows a popup with the latest eligibility date.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Models.QuizDonation;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class QuizTravelViewModel : QuasarelViewModelBase<QuizTravelViewModelParameter>
    {
        private readonly IPopupService _popupService;
        private readonly INavigationService _navigationService;
        private readonly IContreIndicationService _contreIndicationService;
        private readonly IEmbeddedResourcesService _embeddedResourcesService;

        private ObservableCollection<ContreIndicationCountry> _contreIndicationCountryList;
        private ContreIndicationCountry _selectedContreIndicationCountry;
        private ObservableCollection<ContreIndicationRegion> _contreIndicationRegionList;
        private ContreIndicationRegion _selectedContreIndicationRegion;
        private ObservableCollection<ContreIndication> _contreIndicationsList;
        /// <summary>
        /// The return date starts at midnight today; OtherJourneyCommand later resets it to
        /// DateTime.Now, which includes the time of day.
        /// </summary>
        private DateTime _selectedDateTime = DateTime.Now.Date;

        private bool _isResultVisible;
        private bool _isAnswerOK;
        /// <summary>
        /// Starts as an empty collection so that ShowResultAsync, the back handlers and GoNextAsync
        /// can add, remove and query it without a null check. No code here clears it, so the
        /// answers from every checked journey accumulate.
        /// </summary>
        private ObservableCollection<QuizTravelAnswer> _quizTravelAnswerList = new ObservableCollection<QuizTravelAnswer>();

        public QuizTravelViewModel(ILogProvider logProvider, INavigationService navigationService, IContreIndicationService contreIndicationService,
            IPopupService popupService, IEmbeddedResourcesService embeddedResourcesService) : base(logProvider, navigationService)
        {
            _popupService = popupService;
            _navigationService = navigationService;
            _contreIndicationService = contreIndicationService;
            _embeddedResourcesService = embeddedResourcesService;
        }

        public override string AnalyticsViewName => "Questionnaire voyages";

        /// <summary>
        /// Liste des pays à contre-indications en soi
        /// </summary>
        public ObservableCollection<ContreIndicationCountry> ContreIndicationCountryList
        {
            get => _contreIndicationCountryList;
            set => SetProperty(ref _contreIndicationCountryList, value);
        }

        /// <summary>
        /// Pays à contre-indications en soi selectionné
        /// </summary>
        public ContreIndicationCountry SelectedContreIndicationCountry
        {
            get => _selectedContreIndicationCountry;
            set
            {
                // Acts only on a real change. The region picker's visibility is re-evaluated and
                // the regions for the new country are requested. The command is started without
                // being awaited, so the setter returns before the region list arrives.
                if (SetProperty(ref _selectedContreIndicationCountry, value))
                {
                    NotifyPropertyChanged(nameof(IsRegionSelectVisible));
                    CountrySelectedCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Liste des régions à contre-indications d'un pays
        /// </summary>
        public ObservableCollection<ContreIndicationRegion> ContreIndicationRegionList
        {
            get => _contreIndicationRegionList;
            set
            {
                // Passes RegionListChanged as the collection handler, so adding or removing items
                // also refreshes IsRegionSelectVisible, not just replacing the whole list.
                if (SetINotifyCollectionChangedProperty(ref _contreIndicationRegionList, value, RegionListChanged))
                {
                    NotifyPropertyChanged(nameof(IsRegionSelectVisible));
                }
            }
        }

        /// <summary>
        /// Région à contre-indications sélectionnée
        /// </summary>
        public ContreIndicationRegion SelectedContreIndicationRegion
        {
            get => _selectedContreIndicationRegion;
            set
            {
                // A new or cleared region shows or hides the date step, because
                // IsDateSelectVisible depends only on this selection.
                if (SetProperty(ref _selectedContreIndicationRegion, value))
                {
                    NotifyPropertyChanged(nameof(IsDateSelectVisible));
                }
            }
        }

        /// <summary>
        /// Date de retour
        /// </summary>
        public DateTime SelectedDateTime
        {
            get => _selectedDateTime;
            set
            {
                if (SetProperty(ref _selectedDateTime, value))
                {
                }
            }
        }

        /// <summary>
        /// Holds the filtered result of the latest ShowResultAsync call; LoadCountryList resets it
        /// to null.
        /// </summary>
        public ObservableCollection<ContreIndication> ContreIndicationsList
        {
            get => _contreIndicationsList;
            set
            {
                if (SetProperty(ref _contreIndicationsList, value))
                {
                }
            }
        }

        /// <summary>
        /// Liste des réponses
        /// </summary>
        public ObservableCollection<QuizTravelAnswer> QuizTravelAnswerList
        {
            get => _quizTravelAnswerList;
            set => SetProperty(ref _quizTravelAnswerList, value);
        }

        /// <summary>
        /// Region select visible
        /// </summary>
        public bool IsRegionSelectVisible => SelectedContreIndicationCountry != null && ContreIndicationRegionList != null && ContreIndicationRegionList.Any();

        /// <summary>
        /// Date select visible
        /// </summary>
        public bool IsDateSelectVisible => SelectedContreIndicationRegion != null;

        /// <summary>
        ///  Visibilité du resultat
        /// </summary>
        public bool IsResultVisible
        {
            get => _isResultVisible;
            set => SetProperty(ref _isResultVisible, value);
        }

        /// <summary>
        ///  Validation du formulaire
        /// </summary>
        public bool IsAnswerOK
        {
            get => _isAnswerOK;
            set
            {
                // ResultImageSource is derived from this flag, so its change is raised here.
                if (SetProperty(ref _isAnswerOK, value))
                {
                    NotifyPropertyChanged(nameof(ResultImageSource));
                }
            }
        }

        /// <summary>
        /// Titre de la page
        /// </summary>
        public override string Title => Labels.QuizTravelTitle;

        /// <summary>
        /// Message d'erreure
        /// </summary>
        public override string DataLoadErrorMessage => Labels.ContreIndicationsNoData;

        public string ResultImageSource
        {
            // Shows the checkmark icon when IsAnswerOK is true and the warning icon otherwise.
            get { return IsAnswerOK ? "ic_checkmark_yes_donar_blue.png" : "ic_warning.png"; }
        }


        /// <summary>
        /// Validation du pays
        /// </summary>
        public ICommand CountrySelectedCommand
        => new Command(async () => await LoadCountryRegionsAsync());

        /// <summary>
        /// Validation de l'analyse 
        /// </summary>
        public ICommand ShowResultCommand
        => new Command(async () => await ProcessDataLoad(ShowResultAsync));

        /// <summary>
        /// Retour
        /// </summary>
        public ICommand NextCommand
        => new Command(async () => await GoNextAsync());


        /// <summary>
        /// Retour sur la partie select
        /// </summary>
        public ICommand BackCommand
        => new Command(() =>
        {
            // Undoes the last ShowResultAsync call by dropping its answer, so a corrected journey
            // can be checked again. The guard matters because Last() throws on an empty list.
            if (QuizTravelAnswerList.Any())
            {
                QuizTravelAnswerList.Remove(QuizTravelAnswerList.Last());
            }

            IsResultVisible = false;
        });

        /// <summary>
        /// Starts a new journey without clearing QuizTravelAnswerList, so the answer already shown
        /// still counts in GoNextAsync.
        /// </summary>
        public ICommand OtherJourneyCommand
        => new Command(() =>
        {
            SelectedDateTime = DateTime.Now;
            // This setter runs CountrySelectedCommand; with a null country,
            // LoadCountryRegionsInternalAsync only clears the region selection and loads nothing.
            SelectedContreIndicationCountry = null;
            SelectedContreIndicationRegion = null;
            IsResultVisible = false;
        });

        public override async Task InitializeAfterNavigationAsync()
        {
            // Loads the countries once the page has been navigated to, wrapped by the base class's
            // ProcessDataLoad.
            await ProcessDataLoad(LoadCountryList);
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Chargement des régions associées à un pays séléctionné
        /// </summary>
        public async Task LoadCountryRegionsAsync()
        {
            await ProcessDataLoad(LoadCountryRegionsInternalAsync);
        }

        /// <summary>
        /// Gestion du back (retour dans le quiz et retrait de la dernière réponse pour permettre de revenir sur une réponse erronée)
        /// </summary>
        public override bool OnBackKeyPressed(Dorbetor.Prileno.Framework.Xamarin.Core.Enums.BackKeyPressedSource source, object parameter = null)
        {
            // While a result is on screen, the back key returns to the selection step instead of
            // leaving the page. It removes that result's answer the same way BackCommand does and
            // returns true; otherwise it defers to the base behaviour.
            if (IsResultVisible)
            {
                if (QuizTravelAnswerList.Any())
                {
                    QuizTravelAnswerList.Remove(QuizTravelAnswerList.Last());
                }

                IsResultVisible = false;
                return true;
            }
            else
            {
                return base.OnBackKeyPressed(source, parameter);
            }
        }


        /// <summary>
        /// Chargement des pays
        /// </summary>
        private async Task LoadCountryList()
        {
            // The selections and the previous result are cleared first, so the visibility flags
            // reset before the new country list replaces the old one.
            SelectedContreIndicationCountry = null;
            SelectedContreIndicationRegion = null;
            ContreIndicationsList = null;
            ContreIndicationCountryList = new ObservableCollection<ContreIndicationCountry>(await _contreIndicationService.GetCountryListAsync());
        }

        /// <summary>
        /// Chargement des régions
        /// </summary>
        private async Task LoadCountryRegionsInternalAsync()
        {
            // Clearing the region first hides the date step while the new country's regions load.
            SelectedContreIndicationRegion = null;
            if (SelectedContreIndicationCountry != null)
            {
                var regionList = new ObservableCollection<ContreIndicationRegion>(await _contreIndicationService.GetCountryRegionListAsync(SelectedContreIndicationCountry.CountryCode));
                // An empty result from the service becomes a single AllRegions entry, which is
                // selected at once so the date step opens straight away. Otherwise OtherRegions is
                // placed ahead of the returned regions and nothing is pre-selected.
                if (regionList == null || !regionList.Any())
                {
                    ContreIndicationRegionList = new ObservableCollection<ContreIndicationRegion>()
                    {
                        ContreIndicationRegion.AllRegions
                    };
                    SelectedContreIndicationRegion = ContreIndicationRegionList[0];
                }
                else
                {
                    regionList.Insert(0, ContreIndicationRegion.OtherRegions);
                    ContreIndicationRegionList = regionList;
                }
            }
        }

        private void RegionListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(IsRegionSelectVisible));
        }

        /// <summary>
        /// Affichage du résultat
        /// </summary>
        private async Task ShowResultAsync()
        {
            // The current time is read once, so every item in the filter is compared with the same
            // instant.
            DateTime now = DateTime.Now;

            // Queries by country code when no region is selected or the region has no RegionCode,
            // and by region code otherwise. It then keeps only the contraindications whose delay,
            // counted from the return date, reaches now or later. Example: with a return 10 days
            // ago, a 28-day delay ends 18 days from now and is kept, while a 7-day delay ended 3
            // days ago and is dropped.
            ContreIndicationsList = new ObservableCollection<ContreIndication>((SelectedContreIndicationRegion?.RegionCode == null ? await _contreIndicationService.GetContreIndicationListAsync(SelectedContreIndicationCountry.CountryCode)
                : await _contreIndicationService.GetContreIndicationListAsync(SelectedContreIndicationRegion.RegionCode)).
                Where(ci => SelectedDateTime + ci.DelayTimeSpan >= now));

            // Each call appends one answer that carries its filtered list; GoNextAsync checks
            // these lists later, and the back handlers remove the last answer.
            QuizTravelAnswerList.Add(new Models.QuizDonation.QuizTravelAnswer()
            {
                Country = SelectedContreIndicationCountry,
                Region = SelectedContreIndicationRegion,
                ReturnDate = SelectedDateTime,
                ContreIndications = ContreIndicationsList
            });

            // The journey passes only when no contraindication remains after filtering.
            if (ContreIndicationsList == null || !ContreIndicationsList.Any())
            {
                IsAnswerOK = true;
            }
            else
            {
                IsAnswerOK = false;
            }

            IsResultVisible = true;
        }

        /// <summary>
        /// Valide les réponses du quiz
        /// </summary>
        private async Task GoNextAsync()
        {
            // The final result is true only if the last result shown was OK and every stored
            // answer has no contraindications. Example: the first journey has one contraindication
            // and the second has none; IsAnswerOK is true after the second, but All fails, so the
            // result becomes false.
            IsAnswerOK = IsAnswerOK && QuizTravelAnswerList.All(qta => qta.ContreIndications == null || !qta.ContreIndications.Any());
            // Every other answer of the travel question is deselected, and then the chosen answer
            // is marked selected only when the result is OK.
            foreach (var q in Parameter?.TravelQuestion.Answers.Where(q => q != Parameter?.TravelSelectedAnswer))
            {
                q.SetSelected(false);
            }

            Parameter?.TravelSelectedAnswer.SetSelected(IsAnswerOK);

            // The popup is shown only after returning to the previous page.
            await NavigationService.GoBackAsync();

            if (!IsAnswerOK)
            {
                // Takes the latest EligibilityDate among all stored answers and formats it into
                // QuizTravelKOText.
                DateTime maxReturnDate = QuizTravelAnswerList.Max(qta => qta.EligibilityDate);
                await _popupService.ShowPopup(
                    Labels.QuizTravelKOTitle,
                    (Color)Application.Current.Resources["DonorRed"],
                    string.Format(Labels.QuizTravelKOText, maxReturnDate),
                    null,
                    Labels.OK);
            }
        }
    }
}
