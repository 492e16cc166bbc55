/*
 * Loads the FAQ after navigation, keeps only visible sections, and wraps each one in a FaqSection
 * bound to OnFaqSectionCommand. That command logs an analytics event and opens the section screen
 * inside the parent page. Sections are flagged even or odd by position, and IsDataAvailable
 * follows Sections through the setter's change notice. Autocomplete suggestions are fetched on
 * demand for the current TextSearch value. Both loads log failures and show a generic error popup.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;


using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Models.Parameters;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class FAQHomeViewModel : QuasarelViewModelBase
    {
        private readonly IPopupService _popupService;
        private readonly INavigationService _navigationService; 
        private readonly IFAQService _FAQService;

        public override string Title => Labels.FAQTitle;

        public FAQHomeViewModel(INavigationService navigationService, ILogProvider logProvider, IPopupService popupService, IFAQService fAQService)
            : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _popupService = popupService;
            _FAQService = fAQService;
        }

        public override async Task InitializeAfterNavigationAsync()
        {
            await LoadFAQ();
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        private async Task LoadFAQ()
        {
            IsBusy = true;

            try
            {
                // The raw list is kept in _ezSections, while Sections holds only the visible,
                // wrapped copies.
                _ezSections = await _FAQService.GetNewFAQ();

                // The command is passed to each wrapper here. OnFaqSectionCommand builds a new
                // Command on each read, so every section gets its own instance.
                var sections = _ezSections
                            .Where(s => s.Visible)
                            .Select(s => new FaqSection(s, OnFaqSectionCommand));

                Sections = new ObservableCollection<FaqSection>(sections);

                // Counting from 1, every second visible section gets IsEven. With four sections,
                // the 2nd and 4th are flagged and the 1st and 3rd keep their default.
                int sectionIndex = 1;

                foreach (FaqSection section in Sections)
                {
                    if (sectionIndex % 2 == 0)
                    {
                        section.IsEven = true;
                    }

                    sectionIndex++;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);

               await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
            }

            finally
            {
                IsBusy = false;
            }
        }

        public async Task LoadAutocompleteSuggestions()
        {
            try
            {
                // Uses the stored _textSearch, so TextSearch must be set before calling. The
                // results replace the whole suggestion list.
                var suggestions = await _FAQService.GetFaqAutocompleteSuggestions(_textSearch);

                AutoCompleteSuggestions = new ObservableCollection<FaqAutocompleteSuggestion>(suggestions);
            }
            catch (Exception ex)
            {
                Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);

                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
            }
        }

        public async Task OpenFaqSection(FaqSection faqSection)
        {
            // The null-conditional only protects the analytics title; faqSection itself is passed
            // unchanged into the navigation parameter.
            AnalyticsService.LogEvent("FAQ clic section", new Dictionary<string, string> { { "Section", faqSection?.Titre } });

            await NavigationService.NavigateToInsideParentAsync<FAQSectionViewModel, FAQSectionViewModelParameter>(new FAQSectionViewModelParameter(faqSection));
        }

        public override string AnalyticsViewName => "FAQ";

        private string _textSearch;
        public string TextSearch
        {
            get => _textSearch;
            set
            {
                SetProperty(ref _textSearch, value);
            }
        }

        public string LabelSearchBar
        {
            get => Labels.FAQSearchBar;
        }

        private ObservableCollection<FaqSection> _sections;
        public ObservableCollection<FaqSection> Sections
        {
            get => _sections;
            set
            {
                if (SetProperty(ref _sections, value))
                {
                    // IsDataAvailable is computed from Sections, so a new list must re-announce
                    // it.
                    NotifyPropertyChanged(nameof(IsDataAvailable));
                }
            }
        }



        /// <summary>
        /// Starts as an empty list so bindings have a collection before the first search.
        /// </summary>
        private ObservableCollection<FaqAutocompleteSuggestion> _autoCompleteSuggestions = new ObservableCollection<FaqAutocompleteSuggestion>();
        public ObservableCollection<FaqAutocompleteSuggestion> AutoCompleteSuggestions
        {
            get => _autoCompleteSuggestions;
            set
            {
                SetProperty(ref _autoCompleteSuggestions, value);
            }
        }

        private IList<EZFAQSection> _ezSections;

        public bool IsDataAvailable
        {
            get => Sections != null && Sections.Any();
        }
                
        public ICommand OnFaqSectionCommand
        {
            get => new Command<FaqSection>(async (FaqSection section) => await OpenFaqSection(section));
        }
    }
}
