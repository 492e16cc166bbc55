/*
 * Shows one FAQ section as a row of category tabs, with the questions of the selected tab below
 * them. After navigation, LoadData turns the categories of the section passed in the parameter
 * into tabs, each wired to TabCommand, then marks the first tab selected and makes it the current
 * category. Picking a tab goes through OnTabSelect. It moves the selected flag, sets
 * CurrentCategory (whose setter rebuilds Questions and refreshes HasQuestion) and raises
 * CategoryChangedInteraction with the tab's index for the view. Failures while loading, switching
 * tabs or going back are logged and reported with a generic error popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class FAQSectionViewModel:QuasarelViewModelBase<FAQSectionViewModelParameter>
    {
        private readonly IPopupService _popupService;
        private readonly INavigationService _navigationService;
        private readonly IFAQService _FAQService;
        private ObservableCollection<FaqCategoryTab> _categories;
        private ObservableCollection<FaqQuestion> _questions;
        private FaqCategory _currentCategory;

        public FAQSectionViewModel(INavigationService navigationService, ILogProvider logProvider,
            IPopupService popupService, IFAQService fAQService) : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _popupService = popupService;
            _FAQService = fAQService;
            CategoryChangedInteraction = new Interaction<int>();
        }

        public override string Title { get => Labels.FAQTitle; }

        public override string AnalyticsViewName {get => "FAQ détail section";}

        public string LabelSection { get => Parameter.Section.Titre; }
        public string SectionImagePath { get => Parameter.Section.ImagePath; }
        public bool HasQuestion
        {
            // Null-conditional access makes this a lifted comparison: a null category or question
            // list gives null, and null > 0 is false, so HasQuestion reads false instead of
            // throwing.
            get => CurrentCategory?.Questions?.Count() > 0;
        }

        public ObservableCollection<FaqCategoryTab> Categories
        {
            get { return _categories; }
            set
            {
                if (SetProperty(ref _categories, value))
                {
                }
            }
        }
        public ObservableCollection<FaqQuestion> Questions
        {
            get { return _questions; }
            set
            {
                if (SetProperty(ref _questions, value))
                {
                }
            }
        }
        public FaqCategory CurrentCategory { 
            get => _currentCategory;
            set { 
                if(SetProperty(ref _currentCategory, value))
                {
                    // Questions becomes a new copy of the new category's questions, so the bound
                    // list is replaced on each change. HasQuestion depends on CurrentCategory, so
                    // it must be re-announced by hand.
                    Questions = new ObservableCollection<FaqQuestion>(value.Questions);
                    NotifyPropertyChanged(nameof(HasQuestion));
                }
            }
        }

        public async Task OnBackPressed()
        {
            try
            {
                // Going back is tried only when there is a page to return to; otherwise the press
                // does nothing.
                if (NavigationService.CanGoBack)
                {
                    await NavigationService.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, null, ex);
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, "OK");
            }
        }

        public override async Task InitializeAfterNavigationAsync()
        {
            await ProcessDataLoad(() => LoadData(), true);
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }
        public async Task OnTabSelect(FaqCategoryTab categoryTab)
        {
            IsBusy = true;
            try
            {
                // Clearing the previous flag first keeps at most one tab marked as selected. If no
                // tab is flagged yet, the null check skips this step.
                var selectedCategoryVm = _categories.FirstOrDefault(c=> c.IsSelectedTab);
                if (selectedCategoryVm != null)
                {
                    selectedCategoryVm.IsSelectedTab = false;
                }
                categoryTab.IsSelectedTab = true;
                CurrentCategory = categoryTab;
                // The index is the tab's position in Categories, e.g. 2 for the third tab, so the
                // view can follow the selection.
                CategoryChangedInteraction.Raise(Categories.IndexOf(categoryTab));
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, null, ex);
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public System.Windows.Input.ICommand TabCommand
        {
            // A new Command is built on each read; LoadData hands one to every tab it creates.
            get => new Command<FaqCategoryTab>(async (cat) => await OnTabSelect(cat));
        }

        public System.Windows.Input.ICommand OnBackCommand { get => new Command(async ()=> await OnBackPressed()); }
        public IInteraction<int> CategoryChangedInteraction { get; set; }

        private async Task LoadData()
        {
            try
            {
                // One tab per category of the section, each carrying TabCommand so that tapping it
                // leads to OnTabSelect.
                ObservableCollection<FaqCategoryTab> categories = new ObservableCollection<FaqCategoryTab>(Parameter.Section.Categories.Select(c => new FaqCategoryTab(c, TabCommand)));
                // With no categories nothing is assigned, and Categories, CurrentCategory and
                // Questions stay unset.
                if (categories != null && categories.Any())
                {
                    // The first tab starts selected, both by its flag and as CurrentCategory,
                    // matching what OnTabSelect does for later picks.
                    var firstCategory = categories.FirstOrDefault();
                    firstCategory.IsSelectedTab = true;
                    Categories = categories;
                    CurrentCategory = firstCategory;
                    
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, null, ex);
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, "OK");
            }
        }
    }
}
