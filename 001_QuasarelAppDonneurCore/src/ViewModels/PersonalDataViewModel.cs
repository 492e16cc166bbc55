/*
 * Records the user's consent for analytics, diagnostics and content personalization as one
 * PersonalDataSettings object through the settings service, then runs the post-validation action
 * carried by the navigation parameter. The accept-all and deny-all commands both pass through
 * ProcessDataLoad into SaveAsync with all three flags set to the same value. The personalize and
 * partners-list commands both open the customization view model and forward that same
 * post-validation action, so that screen can finish the flow. Initialization loads nothing.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class PersonalDataViewModel : QuasarelViewModelBase<PersonalDataViewModelParameter>
    {
        private readonly ISettingsService _settingsService;
        private bool _isExtraTrackingTextVisible;

        public PersonalDataViewModel(ILogProvider logProvider, 
            INavigationService navigation,
            ISettingsService settingsService) : base(logProvider, navigation)
        {
            _settingsService = settingsService;
        }

        public override string Title => Labels.PersonalDataTitle;
        public bool IsExtraTrackingTextVisible
        {
            get => _isExtraTrackingTextVisible;
            set => SetProperty(ref _isExtraTrackingTextVisible, value);
        }
        /// <summary>
        /// The property is expression-bodied, so each read builds a new Command; the same holds for
        /// the other three commands below.
        /// </summary>
        public ICommand AccepAllCommand => new Command(async () => await ProcessDataLoad(async () =>
        {
            await SaveAsync(true, true, true);
        }, true));

        public ICommand DenyAllCommand => new Command(async () => await ProcessDataLoad(async () =>
        {
            await SaveAsync(false, false, false);
        }, true));

        /// <summary>
        /// PersonalizeCommand and PartnersListCommand behave identically: both open the
        /// customization screen.
        /// </summary>
        public ICommand PersonalizeCommand => new Command(async () =>
        {
            await NavigateToCustomizationView();
        });

        public ICommand PartnersListCommand => new Command(async () =>
        {
            await NavigateToCustomizationView();
        });

        public override async Task InitializeAfterNavigationAsync()
        {
            await ProcessDataLoad(LoadDataAsync, true);
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        private Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }

        private async Task SaveAsync(bool enableAnalytics, bool enableDiagnstics, bool enableContentPersonalization)
        {
            await _settingsService.SavePersonalDataSettings(new PersonalDataSettings()
            {
                IsAnalyicsEnabled = enableAnalytics,
                IsContentPersonalizationEnabled = enableContentPersonalization,
                IsDiagnosticsEnabled = enableDiagnstics
            });

            // With no parameter or no action, this awaits Task.CompletedTask and saving still
            // completes normally; the action runs only after the settings save has finished.
            await (Parameter?.PostValidationAction?.Invoke() ?? Task.CompletedTask);
        }

        private async Task NavigateToCustomizationView()
        {
            // Only the post-validation action is forwarded, and it may be null.
            var parameter = new PersonalDataCustomizeViewModelParameter()
            {
                PostValidationAction = Parameter?.PostValidationAction
            };

            await NavigationService.NavigateToAsync<PersonalDataCustomizeViewModel, PersonalDataCustomizeViewModelParameter>(parameter);
        }
    }
}
