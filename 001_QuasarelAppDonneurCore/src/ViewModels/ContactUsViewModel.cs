/*
 * Shows the HomeOfDonation entries from the CMS service, sorted by title, and lets the user pick
 * one to show its details or phone the number. Loading runs after navigation and again on refresh;
 * a failure sets IsDataError instead of throwing, and IsBusy brackets each load. Selecting an
 * entry records an analytics event carrying its title.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class ContactUsViewModel : QuasarelViewModelBase
    {
        #region Fields
        private readonly INavigationService _navigationService;
        private readonly ICMSService _CMSService;

        private HomeOfDonation _currentItemSelected;
        private bool _detailsIsVisible = false;
        private bool _isDataError;
        private ObservableCollection<HomeOfDonation> _listHomeDonation = new ObservableCollection<HomeOfDonation>();

        public ContactUsViewModel(INavigationService navigationService,
                                     ICMSService cmsService,
                                     ILogProvider logProvider)
            : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _CMSService = cmsService;
        }

        #endregion

        #region BaseViewModel override
        public override string AnalyticsViewName => "Contactez nous";
        #endregion
        #region Properties & Commands

        /// <summary>
        /// The setter always raises the change notification, even when the same item is set again.
        /// </summary>
        public HomeOfDonation CurrentItemSelected
        {
            get => _currentItemSelected;

            set
            {
                _currentItemSelected = value;
                NotifyPropertyChanged("CurrentItemSelected");
            }
        }

        public ObservableCollection<HomeOfDonation> ListHomeDonation
        {
            get => _listHomeDonation;
            set => SetProperty(ref _listHomeDonation, value);
        }

        public bool DetailsIsVisible
        {
            get => _detailsIsVisible;

            set
            {
                _detailsIsVisible = value;
                NotifyPropertyChanged("DetailsIsVisible");
            }
        }

        public bool IsDataError
        {
            get => _isDataError;
            set => SetProperty(ref _isDataError, value);
        }

        public override string Title
        {
            get => Resources.Labels.ContactUsTitle;
        }

        /// <summary>
        /// Each read of these properties builds a new Command; the call action logs an analytics
        /// event before opening the dialer.
        /// </summary>
        public ICommand CommandCallQUASAREL => new Command(async () =>
        {
            await CallQUASAREL();
        });

        public ICommand RefreshCommand => new Command(async () =>
                          await LoadHomeOfDonations());

        #endregion

        #region Override Methods
        public override async Task InitializeAfterNavigationAsync()
        {
            await LoadHomeOfDonations();
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Details are shown even when selected is null, but the analytics event, which reads
        /// selected.Title, is only logged for a non-null selection.
        /// </summary>
        public void SelectedIndexChanged(HomeOfDonation selected)
        {
            CurrentItemSelected = selected;
            DetailsIsVisible = true;

            if (CurrentItemSelected != null)
            {
                AnalyticsService.LogEvent("Contact QUASAREL sélection département", new Dictionary<string, string> { { "Département", selected.Title } });
            }
        }

        /// <summary>
        /// Replaces the whole collection rather than editing it, so the binding sees a single
        /// property change. A failure, including a null result that OrderBy rejects, keeps the
        /// previous list and sets IsDataError.
        /// </summary>
        private async Task LoadHomeOfDonations()
        {
            IsBusy = true;
            try
            {
                var homeOfDonations = await _CMSService.GetHomeDonation();

                // Example: titles B, A, C come back in that order and are shown as A, B, C.
                ListHomeDonation = new ObservableCollection<HomeOfDonation>(homeOfDonations.OrderBy(hod => hod.Title));

                IsDataError = false;
            }
            catch (Exception ex)
            {
                IsDataError = true;
                Logger.Log(LogLevel.Error, ex: ex);
            }

            // Cleared after the try/catch, so the busy state ends on both success and failure.
            IsBusy = false;
        }

        /// <summary>
        /// Opens the tel: URI through Xamarin.Essentials, which hands it to the device's dialer.
        /// </summary>
        private async Task CallQUASAREL()
        {
            AnalyticsService.LogEvent("Contact QUASAREL clic numero vert");

            await Launcher.OpenAsync(new Uri("tel://0800000000"));
        }

        #endregion
    }
}
