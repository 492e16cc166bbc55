/*
 * Blocking screen shown when the app must be updated or is in maintenance; the navigation
 * parameter's InMaintenance flag decides which. After navigation it sets the title and exactly one
 * of the two visibility flags, and back navigation stays hidden. The update command opens the
 * store page for the app on the current platform.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class MustUpgradeViewModel : ViewModelBase<MustUpgradeViewModelParameter>
    {
        private readonly IAppInfoService _appInfoService;
        private bool _isMustUpgradeVisible;
        private bool _isInMaintenanceVisible;
        /// <summary>
        /// Backing field for Title, which has no setter, so every change to it must be followed by
        /// a manual notification.
        /// </summary>
        private string _title;
        
        public MustUpgradeViewModel(INavigationService navigationService, ILogProvider logProvider, 
            IAppInfoService appInfoService) : base(logProvider, navigationService)
        {
            _appInfoService = appInfoService;
        }
        public override string Title => _title;
        public override bool IsBackVisible => false;

        public bool IsMustUpgradeVisible
        {
            get => _isMustUpgradeVisible;
            set => SetProperty(ref _isMustUpgradeVisible, value);
        }

        public bool IsInMaintenanceVisible
        {
            get => _isInMaintenanceVisible;
            set => SetProperty(ref _isInMaintenanceVisible, value);
        }

        #region Command
        public ICommand UpdateCommand => new Command(async () => await GoToUpdate());
        #endregion

        #region Configure methods
        public override Task InitializeAfterNavigationAsync()
        {
            // Parameter is read without a null check, so navigating here requires a parameter.
            if (Parameter.InMaintenance)
            {
                _title = Labels.IsInMaintenanceTitle;
                IsInMaintenanceVisible = true;
                IsMustUpgradeVisible = false;
            }
            else
            {
                _title = Labels.MustUpgradeTitle;
                IsMustUpgradeVisible = true;
                IsInMaintenanceVisible = false;
            }
            // Needed because _title is assigned directly rather than through a notifying setter.
            NotifyPropertyChanged(nameof(Title));
            return Task.CompletedTask;
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }
        #endregion

        #region Private methods
        private async Task GoToUpdate()
        {
            if (Device.RuntimePlatform == "Android")
            {
                string packageName = _appInfoService.GetPackageId();
                try
                {
                    // First tries the store app's market scheme with the package id from the app
                    // info service; if opening it throws, the web store page is opened with the
                    // same id.
                    await Launcher.OpenAsync("market://details?id=" + packageName);
                }
                catch
                {
                    await Launcher.OpenAsync("http://play.google.com/store/apps/details?id=" + packageName);
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                // iOS opens a fixed store address; any other platform does nothing.
                await Launcher.OpenAsync("https://apps.apple.com/fr/app/don-de-sang/id<APP_STORE_ID>");
            }
        }

        #endregion
    }
}
