/*
 * Screen for choosing which uses of personal data are allowed: analytics, content personalization
 * and diagnostics. After navigation it loads the saved settings into three toggle properties, and
 * the save command writes them back as one PersonalDataSettings object; loading and saving both
 * run through the base class's ProcessDataLoad. After saving, an action supplied in the navigation
 * parameter replaces the default back navigation.
 */
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class PersonalDataCustomizeViewModel : QuasarelViewModelBase<PersonalDataCustomizeViewModelParameter>
    {
        private readonly ISettingsService _settingsService;
        private readonly IPopupService _popUpService;
        private bool _isAnalyicsToogled;
        private bool _isContentPersonalizationToogled;
        private bool _isDiagnosticsToogled;
        private bool _isPartnersVisible;

        public PersonalDataCustomizeViewModel(ILogProvider logProvider, INavigationService navigation, ISettingsService settingsService,
            IPopupService popUpService) : base(logProvider, navigation)
        {
            _settingsService = settingsService;
            _popUpService = popUpService;
        }

        public override string Title => Labels.PersonalDataTitle;

        public bool IsAnalyicsToogled
        {
            get => _isAnalyicsToogled;
            set => SetProperty(ref _isAnalyicsToogled, value);
        }

        public bool IsContentPersonalizationToogled
        {
            get => _isContentPersonalizationToogled;
            set => SetProperty(ref _isContentPersonalizationToogled, value);
        }

        public bool IsDiagnosticsToogled
        {
            get => _isDiagnosticsToogled;
            set => SetProperty(ref _isDiagnosticsToogled, value);
        }

        public bool IsPartnersVisible
        {
            get => _isPartnersVisible;
            set => SetProperty(ref _isPartnersVisible, value);
        }

        #region "Commands"
        public ICommand SaveCommand => new Command(async () =>
        {
            // SaveAsync is passed as a delegate, so saving goes through the same base-class
            // wrapper as loading.
            await ProcessDataLoad(SaveAsync);
        });

        /// <summary>
        /// Only flips the visibility of the partners section; this flag is never saved.
        /// </summary>
        public ICommand PartnersCommand => new Command(() => IsPartnersVisible = !IsPartnersVisible);
        #endregion

        #region "Methods"
        public override async Task InitializeAfterNavigationAsync()
        {
            await ProcessDataLoad(LoadDataAsync);
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        async Task LoadDataAsync()
        {
            var settings = await _settingsService.GetPersonalDataSettings();
            // With no stored settings, all three toggles default to on, so saving without changing
            // them stores all three as enabled.
            if (settings != null)
            {
                IsAnalyicsToogled = settings.IsAnalyicsEnabled;
                IsContentPersonalizationToogled = settings.IsContentPersonalizationEnabled;
                IsDiagnosticsToogled = settings.IsDiagnosticsEnabled;
            }
            else
            {
                IsAnalyicsToogled = true;
                IsContentPersonalizationToogled = true;
                IsDiagnosticsToogled = true;
            }
        }

        async Task SaveAsync()
        {
            await _settingsService.SavePersonalDataSettings(new Models.PersonalDataSettings()
            {
                IsAnalyicsEnabled = IsAnalyicsToogled,
                IsContentPersonalizationEnabled = IsContentPersonalizationToogled,
                IsDiagnosticsEnabled = IsDiagnosticsToogled
            });

            // A supplied action takes over post-save navigation entirely; the screen goes back
            // only when no action is given.
            if (Parameter?.PostValidationAction != null)
            {
                await Parameter?.PostValidationAction?.Invoke();
            }
            else
            {
                await NavigationService.GoBackAsync();
            }
        }
        #endregion
    }
}
