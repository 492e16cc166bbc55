/*
 * Shows frequently asked questions split over three fixed tabs. After navigation the FAQ is
 * fetched from the FAQ service, then TabClicked("0") fills ItemsSource with the first tab's list.
 * TabCommand, created once and reused, receives the tab position as a string. It records
 * SelectedTitlePosition and swaps ItemsSource to the matching list of the loaded FAQ.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class FAQViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IFAQService _FAQService;
        private FAQ _frequentlyAskedQuestion;
        private ObservableCollection<QuestionAnswer> _itemsSource;
        private int _selectedTitlePosition = 0;
        private Command<string> _tabCommand;

        public IInteraction DataUpdate { get; set; }

        public FAQViewModel(INavigationService navigationService,
                            IFAQService FAQService, ILogProvider logProvider)
                : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _FAQService = FAQService;
        }

        public FAQ FrequentlyAskedQuestion
        {
            get { return _frequentlyAskedQuestion; }

            set
            {
                _frequentlyAskedQuestion = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<QuestionAnswer> ItemsSource
        {
            get { return _itemsSource; }

            set
            {
                _itemsSource = value;
                NotifyPropertyChanged();
            }
        }

        public int SelectedTitlePosition
        {
            get { return _selectedTitlePosition; }

            set
            {
                _selectedTitlePosition = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Created on first read and cached in _tabCommand, so every later read returns the same
        /// command instance.
        /// </summary>
        public Command<string> TabCommand => _tabCommand = _tabCommand ?? new Command<string>(TabClicked);

        public override string Title => string.Empty;

        private void TabClicked(string tabPositionString)
        {
            // The command parameter is the position as text, e.g. "1", and int.Parse throws on
            // non-numeric text. Positions other than 0, 1 and 2 still update SelectedTitlePosition
            // but leave ItemsSource unchanged.
            var tabPosition = int.Parse(tabPositionString);
            SelectedTitlePosition = tabPosition;

            if (tabPosition == 0)
            {
                // Position 0 maps to MainCriterion, 1 to StateOfHealth and 2 to WayOfLife; each
                // pick wraps that list in a new collection.
                ItemsSource = new ObservableCollection<QuestionAnswer>(FrequentlyAskedQuestion?.MainCriterion);
            }
            else if (tabPosition == 1)
            {
                ItemsSource = new ObservableCollection<QuestionAnswer>(FrequentlyAskedQuestion?.StateOfHealth);
            }
            else if (tabPosition == 2)
            {
                ItemsSource = new ObservableCollection<QuestionAnswer>(FrequentlyAskedQuestion?.WayOfLife);
            }
        }

        public override async Task InitializeAfterNavigationAsync()
        {
            FrequentlyAskedQuestion = await _FAQService.GetFAQ();
            await _FAQService.GetNewFAQ();
            // Selects the first tab once the FAQ is loaded, so the list is filled when the page
            // opens.
            TabClicked("0");
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }
    }
}
